/*
 * Mirrors a door's state onto a SECTR portal's Closed flag. The portal opens as soon as an opening
 * begins and closes only after a close has finished, so it stays open for the whole of each move.
 * It syncs from IsOpen on Awake and whenever the door is re-enabled. The event subscriptions
 * follow this component's own enable state.
 */
using GALRANIA.Utils;
using UnityEngine;

[RequireComponent(typeof(SECTR_Portal))]
public class DoorPortal : MonoBehaviour
{
    [SerializeField]
    private Door _door;
    [SerializeField]
    private SECTR_Portal doorPortal;

    void Awake()
    {
        // Fetches the portal, adding one if it is missing, before the first sync.
        doorPortal = Utilities.FindOrCreateComponent<SECTR_Portal>(this.gameObject);
        Initialize();
    }

    private void Initialize()
    {
        if (_door.IsOpen)
        {
            Open();
        }
        else
        {
            Close();
        }
    }
    void OnEnable()
    {
        _door.onDoorStateSwitchBegin += OnDoorStateSwitchBegin;
        _door.onDoorStateSwitchEnd += OnDoorStateSwitchEnd;
        _door.onDoorEnable += OnDoorEnable;
    }

    void OnDisable()
    {
        _door.onDoorStateSwitchBegin -= OnDoorStateSwitchBegin;
        _door.onDoorStateSwitchEnd -= OnDoorStateSwitchEnd;
        _door.onDoorEnable -= OnDoorEnable;
    }

    void OnDoorEnable(Door door)
    {
        Initialize();
    }

    void OnDoorStateSwitchBegin(Door door, bool isOpening)
    {
        if (isOpening)
        {
            Open();
        }
    }

    void OnDoorStateSwitchEnd(Door door, bool isOpen)
    {
        if (!isOpen)
        {
            Close();
        }
    }

    private void Open()
    {
        doorPortal.SetFlag(SECTR_Portal.PortalFlags.Closed, false);
    }

    private void Close()
    {
        doorPortal.SetFlag(SECTR_Portal.PortalFlags.Closed, true);
    }

    public void SetFrontSector(SECTR_Sector sector)
    {
        doorPortal.FrontSector = sector;
    }

    public void SetBackSector(SECTR_Sector sector)
    {
        doorPortal.BackSector = sector;
    }
}
