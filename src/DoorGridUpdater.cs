/*
 * Keeps A* pathfinding graphs in step with a door's movement. When a close begins, the path
 * blocker is shown. While the door moves, the graphs within the door bounds update at once and
 * then every quarter second from a MEC coroutine. When the move ends, an open door hides the
 * blocker, the graph updates once more and the repeating update stops. On enable it applies the
 * door's current state immediately.
 */
using System.Collections.Generic;
using GALRANIA.Streaming;
using MEC;
using UnityEngine;
using Pathfinding;

public class DoorGridUpdater : SimpleStreamableObject
{
    [SerializeField]
    private GameObject _pathBlocker;

    [SerializeField]
    private Door _door;
    [SerializeField]
    private bool _usePathBlocker = true;

    [SerializeField, Tooltip("The bounds to update pathfinding graphs")]
    protected BoxCollider _updateGraphBoundsTrigger;

    /// <summary>
    /// Rebuilt on every read of doorUpdateObject.
    /// </summary>
    protected GraphUpdateObject __updateDoorBounds;
    private GraphUpdateObject doorUpdateObject
    {
        get
        {
            if (_updateGraphBoundsTrigger != null)
            {
                __updateDoorBounds = new GraphUpdateObject(_updateGraphBoundsTrigger.bounds);
            }
            else
            {
                // Without a bounds trigger, a 5 by 1 by 5 box centered on this object is used.
                __updateDoorBounds = new GraphUpdateObject(new Bounds(transform.position, new Vector3(5, 1, 5)));
            }
            return __updateDoorBounds;
        }
    }

    private CoroutineHandle updateRoutine;

    public void UpdateGraph()
    {
        AstarPath.active.UpdateGraphs(doorUpdateObject);
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        _door.onDoorStateSwitchBegin += OnDoorStateSwitchBegin;
        _door.onDoorStateSwitchEnd += OnDoorStateSwitchEnd;
        OnDoorStateSwitchEnd(_door, _door.IsOpen);
    }

    public override void OnStreamableDisable()
    {
        updateRoutine.IsRunning = false;
        _door.onDoorStateSwitchBegin -= OnDoorStateSwitchBegin;
        _door.onDoorStateSwitchEnd -= OnDoorStateSwitchEnd;
    }

    void OnDoorStateSwitchBegin(Door door, bool isOpening)
    {
        if (!isOpening)
        {
            TogglePathBlocker(true);
        }
        UpdateGraph();
        // Any earlier repeating update is stopped before a new one starts, so only one runs at a
        // time.
        updateRoutine.IsRunning = false;
        updateRoutine = Timing.RunCoroutine(_AsyncUpdateGraph(0.25f));
    }

    void OnDoorStateSwitchEnd(Door door, bool isOpen)
    {
        if (isOpen)
        {
            // The blocker is shown when closing begins and hidden only once opening ends, so it
            // stays up for the whole of each move.
            TogglePathBlocker(false);
        }
        UpdateGraph();
        updateRoutine.IsRunning = false;
    }

    private IEnumerator<float> _AsyncUpdateGraph(float interval)
    {
        while (true)
        {
            UpdateGraph();
            yield return Timing.WaitForSeconds(interval);
        }
    }

    public void ForceEnablePathfinding()
    {
        TogglePathBlocker(false);
    }

    public void ResetPathfindingState()
    {
        // The blocker is shown when the door is closed and hidden when it is open.
        TogglePathBlocker(!_door.IsOpen);
    }

    private void TogglePathBlocker(bool enabled)
    {
        if (_usePathBlocker && _pathBlocker != null)
        {
            _pathBlocker.SetActive(enabled);
        }
    }
}
