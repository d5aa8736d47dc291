/*
 * Builds a 20 by 20 grid graph that is scanned with one wall collider as an obstacle, puts the
 * SCP173Lerp mover on an object with a Seeker, and records the mover's begin, end and update
 * events. Each test can then check the order of those events, the total distance moved and whether
 * any step landed inside the wall.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>
/// SCP-173's mover: it lerps along the Seeker's path to its destination, round the wall on its grid, and every move begin
/// is followed by a move end.
/// </summary>
public class SCP173Tests : GameTest
{
    private readonly SCP173Lerp mover;
    private readonly BoxCollider wall;
    private readonly List<string> moves = new List<string>();
    private float distanceMoved;
    private bool updatesMatchTheirPositions = true;
    private bool throughTheWall;

    public SCP173Tests()
    {
        var graph = (GridGraph)new GameObject("A*").AddComponent<AstarPath>().data.AddGraph(typeof(GridGraph));
        graph.SetDimensions(20, 20, 1f);
        wall = new GameObject("Wall") { layer = 8 }.AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(0f, 1f, 2f);
        wall.size = new Vector3(6f, 2f, 0.5f);
        // The mask takes only layer 8, which is the wall's layer. Scan comes after the wall and
        // the mask are set up, so the graph built for the mover's path treats the wall as an
        // obstacle.
        graph.collision.mask = 1 << 8;
        graph.Scan();

        var scp173 = new GameObject("SCP-173");
        scp173.AddComponent<Seeker>();
        mover = scp173.AddComponent<SCP173Lerp>();
        mover.onMoveBegin += () => moves.Add("begin");
        mover.onMoveEnd += () => moves.Add("end");
        mover.onMoveUpdate += (distance, before, after) =>
        {
            // Each update's distance has to match the gap between its before and after positions
            // to within 1e-4. A single mismatch clears the flag for good, because &= never sets it
            // back to true.
            updatesMatchTheirPositions &= Mathf.Abs(distance - Vector3.Distance(before, after)) < 1e-4f;
            distanceMoved += distance;
            // The check uses y = 1, the wall's centre height, so only x and z decide whether a
            // step counts as inside the wall.
            throughTheWall |= wall.bounds.Contains(new Vector3(after.x, 1f, after.z));
        };
    }

    [Fact]
    public void GoesRoundTheWallToThePlayerBehindIt()
    {
        IAstarAI ai = mover;
        ai.maxSpeed = 5f;
        ai.destination = new Vector3(0f, 1f, 4f); // the player's centre

        Assert.True(UnityPlayer.StepUntil(() => moves.Contains("end"), 200));

        Assert.Equal(new[] { "begin", "end" }, moves);
        Assert.False(throughTheWall);
        Assert.True(distanceMoved > 10f);
        Assert.True(updatesMatchTheirPositions);
        Assert.Equal(0f, Vector3.Distance(new Vector3(0f, 0f, 4f), mover.transform.position), 3); // on the ground at their feet
        Assert.True(ai.reachedDestination);
    }

    [Fact]
    public void AMoveEndsWhenHeldOrDisabledMidPath()
    {
        IAstarAI ai = mover;
        ai.destination = new Vector3(8f, 0f, 0f);
        UnityPlayer.Step(10);

        // The two frames let the mover come to rest before its position is sampled. After that,
        // ten more frames with canMove off must leave it exactly where it was.
        ai.canMove = false;
        UnityPlayer.Step(2);
        Vector3 held = mover.transform.position;
        UnityPlayer.Step(10);
        Assert.Equal(held, mover.transform.position);

        ai.canMove = true;
        UnityPlayer.Step(2);
        mover.enabled = false;
        UnityPlayer.Step(10);

        // Holding the mover ends a move and resuming starts a new one, and disabling the mover
        // ends that second move too.
        Assert.Equal(new[] { "begin", "end", "begin", "end" }, moves);
        Assert.False(ai.reachedEndOfPath);
    }
}
