/*
 * Plain serializable record of a spawn wall's position, size and direction. It runs the spawn,
 * intersection and rotation logic from the stored pos rather than from a transform. wallExtents
 * and spawnDirection are computed on every read from direction, so they follow any rotation
 * applied with RotateOnRotateAngle.
 */
using GALRANIA.WorldGen;
using Pathfinding;
using UnityEngine;

[System.Serializable]
public class SpawnWallData
{
    public Vector3 pos;
    public float width;
    public float height;
    public GridDirection direction;
    
#region Properties

/// <summary>
/// Example: width 4, height 3, up gives (4, 3, 0). An unknown direction gives a zero-size box.
/// </summary>
public Vector3 wallExtents
{
    get
    {
        switch (direction)
        {
            case GridDirection.down:
                return new Vector3(width, height, 0);
            case GridDirection.up:
                return new Vector3(width, height, 0);
            case GridDirection.left:
                return new Vector3(0, height, width);
            case GridDirection.right:
                return new Vector3(0, height, width);
            default:
                return Vector3.zero;
        }
    }
}

/// <summary>
/// Returns the point one unit from pos on the spawn side. An unknown direction gives the world
/// origin, not pos.
/// </summary>
public Vector3 spawnDirection
{
    get
    {
        switch (direction)
        {
            case GridDirection.down:
                return pos + Vector3.forward;
            case GridDirection.up:
                return pos - Vector3.forward;
            case GridDirection.left:
                return pos - Vector3.right;
            case GridDirection.right:
                return pos + Vector3.right;
            default:
                return Vector3.zero;
        }
    }
}

#endregion

public bool BoundsIntersects(Bounds bounds)
{
    // The extents vector is passed as the Bounds size, so the box is width by height, centred on
    // pos.
    return bounds.Intersects(new Bounds(pos, wallExtents));
}

public Vector3 GetSpawnPos(float colliderWidth, float animationOffset = 0f)
{
    float wallHalfWidth = width / 2;
    // Example: width 6 and colliderWidth 1 give a random offset in −2..2 along the wall.
    float randomPos = Random.Range(-wallHalfWidth + colliderWidth, wallHalfWidth - colliderWidth);
    float posOnNavMesh = 0;
    // The nearest node is looked up at the wall's centre, and the node's position is cast to
    // Vector3 to read its height.
    GraphNode pointOnNavMesh = ((NavGraph)Engine.world.currentMap.GetMapService<PathfindingGridService>().playerGraph).GetNearest(pos).node;
    if(pointOnNavMesh != null)
        posOnNavMesh = ((Vector3)pointOnNavMesh.position).y;
    // If there is no node, posOnNavMesh stays 0: the spawn height becomes world zero, not the
    // wall's own y.
    Vector3 spawnPos = pos;
    switch (direction)
    {
        case GridDirection.down:
            Debug.Log("Spawning down");
            spawnPos += new Vector3(randomPos, 0, -animationOffset);
            break;
        case GridDirection.up:
            Debug.Log("Spawning up");
            spawnPos += new Vector3(randomPos, 0, animationOffset);
            break;
        case GridDirection.left:
            Debug.Log("Spawning left");
            // Left and right use opposite signs, like down and up.
            spawnPos += new Vector3(animationOffset, 0, randomPos);
            break;
        case GridDirection.right:
            Debug.Log("Spawning right");
            spawnPos += new Vector3(-animationOffset, 0, randomPos);
            break;
    }
    // The navmesh height replaces y after the offset is added. A direction outside the four cases
    // keeps x and z at pos.
    spawnPos.y = posOnNavMesh;
    return spawnPos;
}

/// <summary>
/// deg0 and unknown values leave direction as it is, which also leaves wallExtents and
/// spawnDirection unchanged.
/// </summary>
public void RotateOnRotateAngle(RotateAngle angle)
{
    switch (angle)
    {
        case RotateAngle.deg90:
            Rotate90();
            return;
        case RotateAngle.deg180:
            Rotate180();
            return;
        case RotateAngle.deg270:
            Rotate270();
            return;
        case RotateAngle.deg0:
            return;
        default:
            return;
    }
}

/// <summary>
/// Example: a wall facing down ends up facing right after one quarter turn, and facing up after
/// two.
/// </summary>
void Rotate90()
{
    switch (direction)
    {
        case GridDirection.down:
            direction = GridDirection.right;
            return;
        case GridDirection.up:
            direction = GridDirection.left;
            return;
        case GridDirection.left:
            direction = GridDirection.down;
            return;
        case GridDirection.right:
            direction = GridDirection.up;
            return;
        default:
            return;
    }
}
/// <summary>
/// A half turn swaps each direction with its opposite.
/// </summary>
void Rotate180()
{
    switch (direction)
    {
        case GridDirection.down:
            direction = GridDirection.up;
            return;
        case GridDirection.up:
            direction = GridDirection.down;
            return;
        case GridDirection.left:
            direction = GridDirection.right;
            return;
        case GridDirection.right:
            direction = GridDirection.left;
            return;
        default:
            return;
    }
}
/// <summary>
/// This is the inverse of Rotate90, so applying both returns the original direction.
/// </summary>
void Rotate270()
{
    switch (direction)
    {
        case GridDirection.down:
            direction = GridDirection.left;
            return;
        case GridDirection.up:
            direction = GridDirection.right;
            return;
        case GridDirection.left:
            direction = GridDirection.up;
            return;
        case GridDirection.right:
            direction = GridDirection.down;
            return;
        default:
            return;
    }
}
/// <summary>
/// Yaw in degrees: down 0, right 90, up 180, left 270. Any other direction returns 0.
/// </summary>
public float GetSpawnAngle()
{
    switch (direction)
    {
        case GridDirection.up:
            return 180f;
        case GridDirection.down:
            return 0;
        case GridDirection.right:
            return 90f;
        case GridDirection.left:
            return 270f;
        default:
            return 0;
    }
}
}
