using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>
/// SCP-173's mover: it lerps along the Seeker's path to its destination, and every move begin is
/// followed by a move end.
/// </summary>
public class SCP173Tests : GameTest
{
    private readonly SCP173Lerp mover;
    private readonly List<string> moves = new List<string>();
    private float distanceMoved;
    private bool updatesMatchTheirPositions = true;

    public SCP173Tests()
    {
        var graph = (GridGraph)new GameObject("A*").AddComponent<AstarPath>().data.AddGraph(typeof(GridGraph));
        graph.SetDimensions(20, 20, 1f);
        graph.Scan();

        var scp173 = new GameObject("SCP-173");
        scp173.AddComponent<Seeker>();
        mover = scp173.AddComponent<SCP173Lerp>();
        mover.onMoveBegin += () => moves.Add("begin");
        mover.onMoveEnd += () => moves.Add("end");
        mover.onMoveUpdate += (distance, before, after) =>
        {
            updatesMatchTheirPositions &= Mathf.Abs(distance - Vector3.Distance(before, after)) < 1e-4f;
            distanceMoved += distance;
        };
    }

    [Fact]
    public void MovesAlongThePathToTheDestination()
    {
        IAstarAI ai = mover;
        ai.maxSpeed = 5f;
        ai.destination = new Vector3(3f, 0f, 4f);

        Assert.True(UnityPlayer.StepUntil(() => moves.Contains("end"), 100));

        Assert.Equal(new[] { "begin", "end" }, moves);
        Assert.Equal(5f, distanceMoved, 3);
        Assert.True(updatesMatchTheirPositions);
        Assert.Equal(0f, Vector3.Distance(new Vector3(3f, 0f, 4f), mover.transform.position), 3);
        Assert.True(ai.reachedDestination);
    }

    [Fact]
    public void AMoveEndsWhenHeldOrDisabledMidPath()
    {
        IAstarAI ai = mover;
        ai.destination = new Vector3(8f, 0f, 0f);
        UnityPlayer.Step(10);

        ai.canMove = false;
        UnityPlayer.Step(2);
        Vector3 held = mover.transform.position;
        UnityPlayer.Step(10);
        Assert.Equal(held, mover.transform.position);

        ai.canMove = true;
        UnityPlayer.Step(2);
        mover.enabled = false;
        UnityPlayer.Step(10);

        Assert.Equal(new[] { "begin", "end", "begin", "end" }, moves);
        Assert.False(ai.reachedEndOfPath);
    }
}
