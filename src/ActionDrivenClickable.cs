/*
 * Adds a plain-delegate click list beside the inherited onClick event; OnClick raises onClick
 * through the base call first, then the registered delegates.
 */
using System;

[Obsolete("Just use ClickableObject with onClick")]
public class ActionDrivenClickable : ClickableObject
{
    public delegate void ActionClickEvent();
    ActionClickEvent clickEvent;

    public void Register(ActionClickEvent evt)
    {
        clickEvent += evt;
    }

    public void Unregister(ActionClickEvent evt)
    {
        clickEvent -= evt;
    }

    public override void OnClick()
    {
        base.OnClick();
        clickEvent?.Invoke();
    }
	
}
