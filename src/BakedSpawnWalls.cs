/*
 * Keeps a serialized array of SpawnWallData copied from the SpawnWall components under this
 * object, and in the editor draws each stored wall's box and a short line toward its spawn side.
 */
using UnityEngine;

public class BakedSpawnWalls : MonoBehaviour
{
    [SerializeField]
    private SpawnWallData[] _spawnWalls;

    void GetDataFromChildren()
    {
        SpawnWall[] spawnWalls = GetComponentsInChildren<SpawnWall>();
        // The array is rebuilt from scratch on each call, so walls removed from the children drop
        // out of the stored data.
        _spawnWalls = new SpawnWallData[spawnWalls.Length];
        for(int i = 0;i < spawnWalls.Length;i++)
        {
            _spawnWalls[i] = new SpawnWallData
            {
                pos = spawnWalls[i].transform.position,
                width = spawnWalls[i].width,
                height = spawnWalls[i].height,
                direction = spawnWalls[i].direction,
            };
        }
    }

    void OnDrawGizmosSelected()
    {
        for (int i = 0; i < _spawnWalls.Length; i++)
        {
            Gizmos.DrawWireCube(_spawnWalls[i].pos, _spawnWalls[i].wallExtents);
            Gizmos.DrawLine(_spawnWalls[i].pos, _spawnWalls[i].spawnDirection);
        }
    }
}
