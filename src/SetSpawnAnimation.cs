/*
 * Spawn linker holding an animation clip; its OnSpawn leaves the spawned entity unchanged.
 */
using UnityEngine;
using Animancer;

public class SetSpawnAnimation : ISpawnedEntityLinker
{
    [SerializeField] private AnimationClip _spawnAnimation;
    
    public void OnSpawn(GameObject spawnedEntity)
    {
    }
}
