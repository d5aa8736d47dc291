/*
 * Shows or hides the cutscene canvas by activating its GameObject, and exposes its eyes overlay so
 * callers can run the wake-up effect.
 */
using UnityEngine;

public class CutsceneCanvas : MonoBehaviour
{
    [SerializeField] private Canvas _canvas;

    [SerializeField] private CutsceneEyesOverlay _eyesOverlay;
    public CutsceneEyesOverlay eyesOverlay
    {
        get
        {
            return _eyesOverlay;
        }
    }

    public void ShowCanvas()
    {
        _canvas.gameObject.SetActive(true);
    }

    public void HideCanvas()
    {
        _canvas.gameObject.SetActive(false);
    }
}
