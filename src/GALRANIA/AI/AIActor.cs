/*
 * Abstract base component for AI entities. On Awake it gives the actor a new GUID string as
 * entityId and calls the subclass's Initialize. Each frame it runs Do on the current AIBehavior,
 * if there is one. SwitchBehavior ends the old behavior, then starts the new one with the old
 * behavior's paused flag, so a paused actor stays paused across a switch.
 */
using UnityEngine;

using Pathfinding;

namespace GALRANIA.AI {
  public abstract class AIActor: MonoBehaviour {
    public static Vector3 NO_GRAVITY = Vector3.zero;
    /// <summary>
    /// NaN in every component makes this vector compare unequal to every real vector under ==,
    /// including itself.
    /// </summary>
    public static Vector3 PROJECT_GRAVITY = new Vector3(float.NaN, float.NaN, float.NaN);

    public Transform target;

    protected Vector3 moveDestination;
    protected bool isMoving = false;

    public AIBehavior currentBehavior { get { return _currentBehavior; } }
    public string entityId { get; private set; }

    private AIBehavior _currentBehavior;

    protected abstract void Initialize();

    public abstract void Spawn();
    public abstract void Despawn();
    public abstract void SpawnWithParams(EntitySpawnParams spawnParams);

    void Awake() {
      entityId = System.Guid.NewGuid().ToString();
      Initialize();
    }

    void Update() {
      if (_currentBehavior != null) {
        _currentBehavior.Do();
      }
    }

    /// <summary>
    /// newBehavior must not be null, because OnSwitchTo is called on it without a check. When no
    /// behavior was set yet, wasPaused stays false.
    /// </summary>
    public void SwitchBehavior(AIBehavior newBehavior) {
      var wasPaused = false;
      if (_currentBehavior != null) {
        _currentBehavior.OnSwitchFrom();
        wasPaused = _currentBehavior.paused;
      }
      _currentBehavior = newBehavior;
      _currentBehavior.OnSwitchTo(wasPaused);
    }

    protected virtual void StopMoving() {
      isMoving = false;
    }


    protected virtual void Move(Path path) { }

    protected void LookAtTarget(Transform target) {
      Vector3 direction = target.position - transform.position;
      direction.y = 0;
      Quaternion rotation = Quaternion.LookRotation(direction, transform.up);
      // The blend factor depends on frame time. At 60 fps, 5 × (1/60) ≈ 0.083 of the remaining
      // turn is applied each frame.
      transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 5f * Time.deltaTime);
    }
  }
}
