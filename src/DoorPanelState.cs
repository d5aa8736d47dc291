/// <summary>
/// The state a door panel is moving to or resting in.
/// </summary>
public enum DoorPanelState
{
    closed,
    open
}
