/*
 * Plays a sound the first time something enters the encounter trigger, and hooks the trigger only
 * when the world's loreFriendly setting is off. hasBeenEncountered keeps later entries silent for
 * this instance.
 */
using GALRANIA.Audio;
using GALRANIA.Streaming;
using UnityEngine;

public class SCP789J : MonoBehaviour
{
    private bool hasBeenEncountered;

    [SerializeField]
    private EventTrigger _encounterTrigger;
    [SerializeField]
    private SoundEventData _sound;

    private void Start()
    {
        if (Engine.world.gameParams.loreFriendly == false)
        {
            _encounterTrigger.Register(OnEncounterTriggerEnter);
        }
    }

    private void OnEncounterTriggerEnter(Collider coll)
    {
        if (!this.hasBeenEncountered)
        {
            this.hasBeenEncountered = true;
            _sound.Play();
        }
    }
}
