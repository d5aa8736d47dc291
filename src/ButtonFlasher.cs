using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

/// <summary>
/// Causes a button to flash temporarily when attached
/// </summary>
public class ButtonFlasher : MonoBehaviour
{ 
    [SerializeField] private Image _button;

    [SerializeField] private Color _flashColor;

    [SerializeField] private float _flashDuration;

    [SerializeField]
    private int _numberOfFlashes = 4;

    private Tween flashingTween;

    private bool isFlashing;

    private Color originalColor;

    /// <summary>
    /// Ignores a second call while a flash is running. The yoyo count of 4 gives two round trips,
    /// then a 0.25 second fade back to the color captured here.
    /// </summary>
    public void Flash()
    {
        if (isFlashing)
        {
            Debug.LogError("Error, cannot flash an already flashing button.");
            return;
        }

        isFlashing = true;
        originalColor = _button.color;

        //Flash from the original color to the flash color & back, repeats as much as necessary, then leaves it at the original color at the end.
        flashingTween = DOTween.To(() => _button.color, x => _button.color = x, _flashColor, _flashDuration).SetLoops(_numberOfFlashes, LoopType.Yoyo).OnComplete(() => _button.DOColor(originalColor, 0.25f).OnComplete( () => isFlashing = false));
    }

    /// <summary>
    /// Loops until StopFlashing; isFlashing stays true, so Flash and FlashLooping are refused
    /// meanwhile.
    /// </summary>
    public void FlashLooping()
    {
        if (isFlashing)
        {
            Debug.LogError("Error, cannot flash an already flashing button.");
            return;
        }

        isFlashing = true;
        originalColor = _button.color;

        // "Infinite" number of flashes meaning it will loop forever (until manually terminated)
        flashingTween = DOTween.To(() => _button.color, x => _button.color = x, _flashColor, _flashDuration).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Kills without completing, so Flash's OnComplete does not run; the flag clears only after
    /// this fade ends.
    /// </summary>
    public void StopFlashing()
    {
        if (!isFlashing)
        {
            return;
        }

        flashingTween.Kill(false);

        _button.DOColor(originalColor, 0.25f).OnComplete(() => isFlashing = false);
    }

}
