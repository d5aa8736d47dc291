/*
 * Base class for UI controllers that show or hide their assigned canvas by toggling its
 * GameObject. canvasEnabled reads activeInHierarchy, so it is false while any parent is inactive.
 */
using UnityEngine;

public class CanvasController : MonoBehaviour
{
    protected bool canvasEnabled
    {
        get
        {
            return _thisCanvas.gameObject.activeInHierarchy;
        }
    }

    [SerializeField]
    protected Canvas _thisCanvas;

    protected void EnableCanvas()
    {
        _thisCanvas.gameObject.SetActive(true);
    }

    protected void DisableCanvas()
    {
        _thisCanvas.gameObject.SetActive(false);
    }
}
