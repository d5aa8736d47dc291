using GALRANIA.Audio;
using GALRANIA.Utils;
using UnityEngine;

/// <summary>
/// Base for objects moved by dragging; subclasses turn each drag delta into motion.
/// </summary>
public abstract class DraggableObject : InteractableObject, IDraggable
{
    public DragBeginEvent onDragBegin;
    public DragEndEvent onDragEnd;

    public abstract void WhileDragging(Vector2 delta);

    //Overridable functions for the onDrag events. Useful for calling your own subscriber functions
    public virtual void OnDragBegin()
    {
        onDragBegin?.Invoke();
    }

    public virtual void OnDragEnd()
    {
        onDragEnd?.Invoke();
    }

}
