/*
 * Tracks whether a pointer is currently held down on this UI element: Selected is true from
 * pointer down until pointer up.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CheckSelected : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool Selected
    {
        get
        {
            return selected;
        }

    }

    private bool selected;

    public void OnPointerDown(PointerEventData eventData)
    {
        selected = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        selected = false;
    }
}
