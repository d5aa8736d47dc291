/*
 * Wraps a UI slider with a configured range and a value label. Each time it is enabled it applies
 * min and max to the slider and shows the value with up to two decimals, e.g. 0.756 as "0.76" and
 * 3 as "3".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsSlider : MonoBehaviour
{
    public Slider slider;
    public TMP_Text sliderAmount;
    public float min;
    public float max;
    public bool wholeNumbers;


    private void OnEnable()
    {
        slider.minValue = min;
        slider.maxValue = max;
        sliderAmount.text = slider.value.ToString("0.##");
    }

    public void Initialize(UnityEngine.Events.UnityAction<float> onChangeAction)
    {
        slider.onValueChanged.AddListener(onChangeAction);
    }

    public void UpdateSliderAmount(float amount)
    {
        sliderAmount.text = amount.ToString("0.##");
    }

    private void SetWholeNumbers()
    {
        slider.wholeNumbers = wholeNumbers;
    }


    private void OnValuesChanged()
    {
        slider.minValue = min;
        slider.maxValue = max;
    }
}
