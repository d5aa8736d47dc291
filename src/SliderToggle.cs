/*
 * Animates a toggle drawn as a slider: ToggleActivate raises onToggleActivate, then builds a tween
 * sequence toward the toggle's current isOn state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using DG.Tweening;

public class SliderToggle : MonoBehaviour
{

    [SerializeField] private Graphic toggleBackground;
    [SerializeField] private Graphic toggleHandle;
    [SerializeField] private Slider toggleSlider;
    [SerializeField] public Toggle toggle;
    [SerializeField] private Color toggleOnColor;
    [SerializeField] private Color toggleOffColor;
    [SerializeField] private Color toggleDimColor;
    [SerializeField] private float toggleTransitionTime;

    private Sequence toggleTransitionSequence;

    public SliderToggleEvent onToggleActivate;

    private Sequence DoTransitionSequence()
    {
        Sequence mySequence = DOTween.Sequence();
        // Append starts the sequence and the two Join calls run alongside it, so background
        // colour, handle colour and slider value all change over the same toggleTransitionTime.
        // isOn is read once here: on gives slider value 1 with a white handle, off gives 0 with
        // the dim colour.
        mySequence.Append(DOTween.To(() => toggleBackground.color, x => toggleBackground.color = x, toggle.isOn ? toggleOnColor : toggleOffColor, toggleTransitionTime));
        mySequence.Join(DOTween.To(() => toggleHandle.color, x => toggleHandle.color = x, toggle.isOn ? Color.white : toggleDimColor, toggleTransitionTime));
        mySequence.Join(DOTween.To(() => toggleSlider.value, x => toggleSlider.value = x, toggle.isOn ? 1 : 0, toggleTransitionTime));

        return mySequence;
    }

    public void ToggleActivate()
    {
        if(onToggleActivate != null)
        {
            onToggleActivate.Invoke();
        }

        toggleTransitionSequence = DoTransitionSequence();
    }

}
