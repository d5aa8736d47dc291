/*
 * Represents one stop of a teleporting elevator. The parent elevator calls Initialize, which binds
 * every active child door button to this floor and wires the up, down, open and close buttons to
 * handlers. The up and down handlers pass the request to the parent elevator. The open and close
 * handlers toggle this floor's door directly, and both they and the call handler ignore presses
 * while the elevator is moving. The floor also exposes its ID, asset, door, bounds and the
 * rotation to give a player arriving from above or below. Initialize must run before any button is
 * pressed, because every handler reads the parent elevator.
 */
using GALRANIA.Interactables;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using UnityEngine;

[RequireComponent(typeof(SerializedIDComponent))]
public class ElevatorFloor : MonoBehaviour
{
    [SerializeField] private SerializedIDComponent _id;
    [SerializeField] private ElevatorFloorAsset _elevatorFloor;
    [SerializeField] private BoundsObject boundsObject;
    [SerializeField] private ElevatorDoor _elevatorDoor;
    public ActionDrivenButton upButton, downButton, interiorOpenButton;
    [SerializeField] private ActionDrivenButton _interiorCloseButton;
    private TeleportElevator parentElevator;
    [SerializeField] private SECTR_Sector floorSector;
    [SerializeField, Tooltip("The angle that the player should be rotated when coming from the floor below")] private RotateAngle _angleFromBelow;
    [SerializeField, Tooltip("The angle that the player should be rotated when coming from the floor above")] private RotateAngle _angleFromAbove;

    public string id => _id.id;
    public ElevatorFloorAsset elevatorFloor => _elevatorFloor;
    public string floorName => _elevatorFloor.floorName;
    public Bounds elevatorBounds => boundsObject.bounds;
    public ElevatorDoor elevatorDoor => _elevatorDoor;
    public RotateAngle angleFromBelow => _angleFromBelow;
    public RotateAngle angleFromAbove => _angleFromAbove;

    private void Reset()
    {
        // Runs when the component is added or reset in the editor, so the required ID component is
        // linked without manual assignment.
        _id = Utilities.FindOrCreateComponent<SerializedIDComponent>(gameObject);
    }

    public void Initialize(TeleportElevator parent)
    {
        parentElevator = parent;
        // GetComponentsInChildren without an argument skips inactive objects, so only door buttons
        // active at initialization get this floor.
        ElevatorDoorButton[] elevatorDoorButtons = GetComponentsInChildren<ElevatorDoorButton>();
        foreach (var elevatorButton in elevatorDoorButtons)
        {
            elevatorButton.SetFloor(this);
        }

        upButton.SetAction(UpButtonClicked);
        downButton.SetAction(DownButtonClicked);
        interiorOpenButton.SetAction(OpenFromInside);
        _interiorCloseButton.SetAction(CloseFromInside);
        // The bounds object's layer is set by name each time the floor is initialized, rather than
        // depending on how it was saved.
        boundsObject.gameObject.layer = LayerMask.NameToLayer("EventTrigger");
    }

    public void CallElevatorButtonClicked()
    {
        if (parentElevator.elevatorIsMoving) return;
        // When the elevator already sits at this floor, the door is toggled first; the call is
        // still passed on to the elevator afterwards.
        if (parentElevator.IsElevatorOnFloor(this))
        {
            _elevatorDoor.ToggleDoor(false, false);
        }

        parentElevator.CallElevator(this);
    }

    private void OpenFromInside()
    {
        if (parentElevator.elevatorIsMoving) return;
        // Open and close both use the same toggle call, so these IsOpen guards make each button
        // one-way. Without them the open button would also close an open door.
        if (_elevatorDoor.IsOpen) return;
        _elevatorDoor.ToggleDoor(false, false);
    }

    private void CloseFromInside()
    {
        if (parentElevator.elevatorIsMoving) return;
        if (!_elevatorDoor.IsOpen) return;
        _elevatorDoor.ToggleDoor(false, false);
    }

    void UpButtonClicked()
    {
        parentElevator.MoveUpButton(this);
    }

    void DownButtonClicked()
    {
        parentElevator.MoveDownButton(this);
    }

    public void UpdateFloorSector()
    {

    }
}
