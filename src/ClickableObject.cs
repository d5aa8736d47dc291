/*
 * An interactable whose OnClick raises the onClick event if one is assigned, and which subclasses
 * can override.
 */
using GALRANIA.Audio;
using GALRANIA.Interactables.Components;
using GALRANIA.Utils;
using UnityEngine;

public class ClickableObject : InteractableObject, IClickable
{
    public OnClickEvent onClick;

    public virtual void OnClick()
    {
        onClick?.Invoke();
    }
}
