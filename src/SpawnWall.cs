/*
 * Represents a wall face in the scene that things spawn from. Its width and height give its size
 * and direction gives the way it faces on the grid. BoundsIntersects tests a bounds against a box
 * at the wall's position, flat in z for up and down and flat in x for left and right. GetSpawnPos
 * picks a random point along the wall, keeping colliderWidth from each end. It pushes that point
 * along the direction by animationOffset and takes its height from the player pathfinding graph.
 * RotateOnRotateAngle turns the direction by quarter turns to follow a rotated room, and
 * GetSpawnAngle gives a yaw for the direction.
 */
using GALRANIA.WorldGen;
using Pathfinding;
using UnityEngine;

public class SpawnWall : MonoBehaviour
{
    public float width;
    public float height;
    public GridDirection direction;

    /// <summary>
    /// Filled from the direction and sizes by BoundsIntersects and OnDrawGizmosSelected.
    /// </summary>
    Vector3 wallExtents;
    /// <summary>
    /// This is a point one unit from the wall, used only as the end of the gizmo line.
    /// </summary>
    Vector3 spawnDirection;
    
    public bool BoundsIntersects(Bounds bounds)
    {
        // Example: width 4, height 3, left gives (0, 3, 4). Bounds treats this vector as its full
        // size, so the box spans 4 along z.
        wallExtents = (direction == GridDirection.left || direction == GridDirection.right) ? new Vector3(0, height, width) : new Vector3(width, height, 0);
        return bounds.Intersects(new Bounds(transform.position, wallExtents));
    }

    void OnDrawGizmosSelected()
    {
        
        // A direction outside these four cases keeps the values left by the previous call.
        switch (direction)
        {
            case GridDirection.down:
                wallExtents = new Vector3(width, height, 0);
                spawnDirection = transform.position - (-Vector3.forward);
                break;
            case GridDirection.up:
                wallExtents = new Vector3(width, height, 0);
                spawnDirection = transform.position - Vector3.forward;
                break;
            case GridDirection.left:
                wallExtents = new Vector3(0, height, width);
                spawnDirection = transform.position - Vector3.right;
                break;
            case GridDirection.right:
                wallExtents = new Vector3(0, height, width);
                spawnDirection = transform.position - (-Vector3.right);
                break;
        }

        Gizmos.DrawWireCube(transform.position, wallExtents);
        Gizmos.DrawLine(transform.position, spawnDirection);
        
    }

    public Vector3 GetSpawnPos(float colliderWidth, float animationOffset = 0f)
    {
        float wallHalfWidth = width / 2;
        Vector3 spawnPos = transform.position;
        // Example: width 4 and colliderWidth 0.5 give a half width of 2 and an offset in
        // −1.5..1.5.
        float randomPos = Random.Range(-wallHalfWidth + colliderWidth, wallHalfWidth - colliderWidth);
        float posOnNavMesh = 0;
        // The height comes from the clamped position on the nearest player-graph node to the
        // wall's centre. If there is no node, it falls back to the wall's own y.
        if(((NavGraph)Engine.world.currentMap.GetMapService<PathfindingGridService>().playerGraph).GetNearest(spawnPos).node != null)
        {
            posOnNavMesh = ((NavGraph)Engine.world.currentMap.GetMapService<PathfindingGridService>().playerGraph).GetNearest(spawnPos).clampedPosition.y;
        }
        else
        {
            posOnNavMesh = spawnPos.y;
        }
        // A direction outside these four leaves x and z at the wall's position.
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
                spawnPos += new Vector3(animationOffset, 0, randomPos);
                break;
            case GridDirection.right:
                Debug.Log("Spawning right");
                spawnPos += new Vector3(-animationOffset, 0, randomPos);
                break;
        }
        // The height is applied after the offset, but it was looked up at the wall's centre, not
        // at the final point.
        spawnPos.y = posOnNavMesh;
        return spawnPos;
    }

    /// <summary>
    /// deg0 and any other value leave the direction unchanged.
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
            default:
                return;
        }
    }

    /// <summary>
    /// One quarter turn follows the cycle down → right → up → left → down.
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
    /// Three quarter turns follow the reverse cycle, down → left → up → right → down, which undoes
    /// Rotate90.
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
