using UnityEngine;

namespace GALRANIA.AI {
  [System.Serializable]
  public class EntitySpawnData {
    /// <summary>
    /// The current state of the entity
    /// </summary>
    [SerializeField] private EntitySpawnState _state;
    public EntitySpawnState state { get { return _state; } }

    /// <summary>
    /// The last Time.time the entity was spawned
    /// </summary>
    public float timeLastSpawned { get; private set; }
    /// <summary>
    /// The number of times that this entity has failed to spawn since it last spawned. 0 if the entity never failed
    /// </summary>
    public float numberOfFailedSpawns { get; private set; }

    public void OnSpawnBegin() {
      _state = EntitySpawnState.spawning;
    }

    public void OnSpawnSuccess(float time) {
      _state = EntitySpawnState.spawned;
      timeLastSpawned = time;
      numberOfFailedSpawns = 0;
    }

    public void OnSpawnFailure(float time) {
      _state = EntitySpawnState.failedToSpawn;
      // Failures overwrite timeLastSpawned too, so read it together with state.
      timeLastSpawned = time;
      numberOfFailedSpawns++;
    }

    public void OnDespawn() {
      _state = EntitySpawnState.readyToSpawn;
      // Despawn leaves timeLastSpawned as it was.
      numberOfFailedSpawns = 0;
    }
  }
}
