/*
 * When streamed in, attaches the configured portal's front or back side to the parent's sector.
 * With a GridDoor as parent, that sector is null.
 */
using GALRANIA.Streaming;
using UnityEngine;

public class PortalAutoConnector : SimpleStreamableObject
{
    [SerializeField] private SECTR_Portal _portalToConnect;
    [SerializeField] private PortalDirection _directionToConnect;

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        if (_directionToConnect == PortalDirection.front)
        {
            _portalToConnect.FrontSector = parent.parentSector;
        }
        else
        {
            _portalToConnect.BackSector = parent.parentSector;
        }
    }

    private enum PortalDirection
    {
        front,
        back
    }
}
