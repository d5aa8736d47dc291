/*
 * Plays sting sounds when this object is spotted. PlaySounds passes the distance between the
 * observer and this object to each StingSound. A sound plays only if that distance passes its
 * configured comparison against lowerRadius and upperRadius. Once the distance qualifies, a sound
 * marked for first appearance plays on its first chance. After that, a sound plays every time if
 * alwaysPlay is set, or else only once timeBetweenSounds has passed since it last played.
 */
using GALRANIA.Audio;
using GALRANIA.LookObjects;
using GALRANIA.Utils;
using MEC;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class SoundVariation
{
    public string soundType;
    public string variation;
}

[System.Serializable]
public class StingSound
{
    public SoundEventData sound;
    public bool playOnFirstAppearance;
    public bool alwaysPlay;
    bool hasPlayedOnce;
    public float timeBetweenSounds;

    public DistanceComparator howToCompare;
  


    public float lowerRadius;
    public float upperRadius;

    private float timeLastPlayed;

    bool playOnNextAppearance;

    public void PlaySound(Transform observer, float observerDistance)
    {
        Debug.Log("Playing sound - distance: " + observerDistance);

        if (Utilities.CompareNumbers(howToCompare, observerDistance, lowerRadius, upperRadius))
        {
            // Skips the cooldown for the first play. Since timeLastPlayed starts at 0, a sound
            // without this flag first waits until Time.time reaches timeBetweenSounds.
            if (!hasPlayedOnce && playOnFirstAppearance)
            {
                Play(observer);
                return;
            }

            if (alwaysPlay || (Time.time >= timeLastPlayed + timeBetweenSounds))
            {
                Play(observer);
            }
        }
        
    }


    void Play(Transform observer)
    {
        Debug.LogWarning("Playing sound: " + sound.ToString());
        hasPlayedOnce = true;
        timeLastPlayed = Time.time;
        sound.Play();
    }

    public void SetSoundToPlay()
    {
        playOnNextAppearance = true;
    }
}

public class PlaySoundWhenSpotted : MonoBehaviour
{
    public List<StingSound> stingSounds;
    public LookObject lookObject;
    [SerializeField] bool _onlyPlayIfValidPath;
    CoroutineHandle doubleCheckRoutine;

    



    public void PlaySounds(Transform observer)
    {
        for (int i = 0; i < stingSounds.Count; i++)
        {
            Debug.LogWarning("Playing sound when spotted");
            stingSounds[i].PlaySound(transform, Vector3.Distance(observer.position, transform.position));
        }
    }
}
