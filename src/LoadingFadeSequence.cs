/*
 * Plays the configured LoadingFade steps in list order each time the object is enabled, after an
 * initial delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

//Runs the loading fades one after another
public class LoadingFadeSequence : MonoBehaviour
{
    [SerializeField]
    private float initialDelay;
    [SerializeField]
    [FormerlySerializedAs("sequenecObjects")]
    private List<LoadingFade> sequenceObjects;

    private void OnEnable()
    {
        StartCoroutine("StartSequence");
    }

    public IEnumerator StartSequence()
    {
        yield return new WaitForSeconds(initialDelay);

        foreach (LoadingFade fade in sequenceObjects)
        {
            // Waiting on the nested coroutine spaces the steps by their delays: initialDelay 1 and
            // delays of 0.5 start fades at 1 s, 1.5 s and 2 s.
            yield return StartCoroutine(fade.Fade());
        }
    }
}
