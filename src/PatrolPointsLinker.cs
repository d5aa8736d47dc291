/*
 * When an entity spawns, copies the current world positions of the configured transforms into an
 * array and hands that array to the entity's PatrolPoints as its route.
 */
using UnityEngine;

public class PatrolPointsLinker : ISpawnedEntityLinker
{
    [SerializeField] private Transform[] _patrolPoints;
    
    public void OnSpawn(GameObject spawnedEntity)
    {
        var pp = spawnedEntity.GetComponent<PatrolPoints>();
        // Positions are read once here, so moving the transforms later does not change this array.
        var points = new Vector3[_patrolPoints.Length];
        for (int i = 0 ; i < _patrolPoints.Length; i++)
        {
            points[i] = _patrolPoints[i].position;
        }
        pp.SetPatrolRoute(points);
    }
}
