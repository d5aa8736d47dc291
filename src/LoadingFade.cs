/*
 * Fades one text or image from transparent white to opaque, then waits delayTime before handing
 * control back to the caller's coroutine.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//Fades a single text or image in, then waits before the next one
[System.Serializable]
public class LoadingFade
{
    [SerializeField]
    private GameObject fadeObject;
    [SerializeField]
    private float fadeTime;
    [SerializeField]
    private float delayTime;

    public IEnumerator Fade()
    {
        // TMP_Text is checked before Image; an object with neither is not faded, but the delay
        // still runs.
        if (fadeObject.GetComponent<TMP_Text>() != null)
        {
            Graphic fadeText = fadeObject.GetComponent<TMP_Text>();
            fadeText.color = new Color(1f, 1f, 1f, 0f);
            fadeText.DOFade(1f, fadeTime);
        }
        else if (fadeObject.GetComponent<Image>() != null)
        {
            Image fadeImage = fadeObject.GetComponent<Image>();
            fadeImage.color = new Color(1f, 1f, 1f, 0f);
            fadeImage.DOFade(1f, fadeTime);
        }

        // The fade is not awaited, so a delay shorter than fadeTime lets the next fade start while
        // this one is still running.
        yield return new WaitForSeconds(delayTime);
    }
}
