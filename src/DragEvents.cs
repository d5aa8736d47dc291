/// <summary>
/// Raised by a DraggableObject when the player starts and stops dragging it.
/// </summary>
public delegate void DragBeginEvent();
public delegate void DragEndEvent();
