/*
 * A Button that applies its colour-tint transition to every graphic in its own list, instead of
 * only to the single target graphic.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[Serializable]
public class MultiTargetButton : Button
{
    [SerializeField]
    private Graphic[] m_graphics;

    protected Graphic[] Graphics
    {
        get { return m_graphics; }
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        Color tintColor;
        // Any state not listed here falls back to the pressed colour.
        switch (state)
        {
            case SelectionState.Normal:
                tintColor = colors.normalColor;
                break;
            case SelectionState.Highlighted:
                tintColor = colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                tintColor = colors.pressedColor;
                break;
            case SelectionState.Disabled:
                tintColor = colors.disabledColor;
                break;
            default:
                tintColor = colors.pressedColor;
                break;
        }

        if (gameObject.activeInHierarchy)
        {
            // Only the ColorTint transition is handled; with sprite swap or animation set, no
            // state change is shown, and nothing runs while the object is inactive in the
            // hierarchy.
            switch (transition)
            {
                case Transition.ColorTint:
                    StartColorTween(tintColor * colors.colorMultiplier, instant);
                    break;
            }
        }
    }
    
    private void StartColorTween(Color targetColor, bool instant)
    {
        // The base target graphic still has to be assigned for any listed graphic to be tinted.
        if (targetGraphic == null)
            return;

        foreach (Graphic targetGraphic in Graphics) 
            targetGraphic.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
    }

}
