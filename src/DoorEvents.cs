/// <summary>
/// Events a Door raises for its buttons, portals, grid updater and emissives.
/// </summary>
public delegate void DoorLockedEvent(Door door);
public delegate void DoorUnlockedEvent(Door door);
public delegate void DoorStateSwitchBegin(Door door, bool isOpening);
public delegate void DoorStateSwitchEnd(Door door, bool isOpen);
public delegate void DoorEnabledEvent(Door door);
public delegate void DoorDisabledEvent(Door door);
