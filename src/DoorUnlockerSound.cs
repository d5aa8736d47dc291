/*
 * Plays an accept or reject sound when the linked door unlocker reports a key result. Each sound
 * plays only if its toggle is on and neither sound is already playing. Handlers attach when the
 * chunk loads and detach on destroy.
 */
using GALRANIA.Audio;
using GALRANIA.Interactables;
using GALRANIA.Streaming;
using UnityEngine;

public class DoorUnlockerSound : MonoBehaviour, IStreamableDependent
{
    [SerializeField]
    private DoorUnlocker _unlockerComponent;
    [SerializeField]
    private bool _playSoundOnKeyReject;
    [SerializeField]
    private SoundEventData _rejectSound;
    [SerializeField]
    private bool _playSoundOnKeyAccept;
    [SerializeField]
    private SoundEventData _acceptSound;

    public void OnChunkLoaded()
    {
        //Register events:
        if (_unlockerComponent != null)
        {
            _unlockerComponent.onKeyAccepted += PlayKeyAccepted;
            _unlockerComponent.onKeyRejected += PlayKeyRejected;
        }
    }

    void OnDestroy()
    {
        if (_unlockerComponent != null)
        {
            _unlockerComponent.onKeyAccepted -= PlayKeyAccepted;
            _unlockerComponent.onKeyRejected -= PlayKeyRejected;
        }
    }

    void PlayKeyAccepted()
    {
        if (_playSoundOnKeyAccept)
        {
            if (!AnySoundPlaying())
                _acceptSound.Play();
        }
    }

    void PlayKeyRejected()
    {
        if (_playSoundOnKeyReject)
        {
            if(!AnySoundPlaying())
                _rejectSound.Play();
        }
    }

    bool AnySoundPlaying()
    {
        // Both sounds are checked, so an accept can't start over a rejection that is still
        // playing, and the reverse.
        if (_acceptSound.IsPlaying() || _rejectSound.IsPlaying())
            return true;

        return false;
    }
}
