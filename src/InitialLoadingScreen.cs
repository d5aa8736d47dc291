/*
 * Covers startup until the asset caches finish initializing, then fades out and deactivates
 * itself. If the caches are already ready when it is enabled, it deactivates at once without
 * fading.
 */
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InitialLoadingScreen : MonoBehaviour
{
    [SerializeField]
    private float _fadeTime = 0.5f;
    [SerializeField]
    private float minimumDisplayTime = 0.5f;
    [SerializeField]
    private Image _logo;
    [SerializeField]
    private Image _background;
    [SerializeField]
    private TMP_Text _logoText;
    [SerializeField]
    private TMP_Text _loadingText;

    private CoroutineHandle waitHandle;

    private void OnEnable()
    {
        if (GameServices.assetCaches.isInitialized)
        {
            gameObject.SetActive(false);
            return;
        }

        waitHandle = Timing.RunCoroutine(_WaitForAssetLoad());
    }

    private void OnDisable()
    {
        // Stops the MEC coroutine so a screen disabled while waiting does not reach Fadeout.
        waitHandle.IsRunning = false;
    }

    private System.Collections.Generic.IEnumerator<float> _WaitForAssetLoad()
    {
        // The minimum is counted from this start, so load time counts toward it: with a 0.5 s
        // minimum, a 0.2 s load waits 0.3 s more and a 1 s load waits none.
        float startingTime = Time.time;

        while(!GameServices.assetCaches.isInitialized)
        {
            yield return Timing.WaitForOneFrame;
        }

        while(Time.time - startingTime < minimumDisplayTime)
        {
            yield return Timing.WaitForOneFrame;
        }
        
        Fadeout();
    }

    private void Fadeout()
    {
        // All four fades are inserted at time 0, so they run together and finish after _fadeTime;
        // the casts pick the Graphic fade overload for the TMP texts.
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0, _logo.DOFade(0, _fadeTime));
        sequence.Insert(0, _background.DOFade(0, _fadeTime));
        sequence.Insert(0, ((Graphic)_logoText).DOFade(0, _fadeTime));
        sequence.Insert(0, ((Graphic)_loadingText).DOFade(0, _fadeTime));
        sequence.OnComplete(() => { gameObject.SetActive(false); });
    }
}
