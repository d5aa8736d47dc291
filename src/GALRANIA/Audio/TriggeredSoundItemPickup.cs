/*
 * Plays a sound once, after a delay, when the player picks up a matching item, and records in the
 * game save that it has played. It listens for item-pickup messages while enabled, reloads the
 * played flag from the save on each enable, and checks each picked-up item against targetItem.
 */
using GALRANIA.Messages;
using GALRANIA.Utils;
using UnityEngine;
using System.Collections.Generic;
using MEC;
using GALRANIA.Streaming;
using GALRANIA.SpawnEvents;



namespace GALRANIA.Audio
{
    //Triggers a sound once when the player picks up a certain item;
    [AddComponentMenu("GALRANIA Audio/GALRANIA Trigger Sound On Item")]
    [RequireComponent(typeof(SerializedIDComponent))]
    public class TriggeredSoundItemPickup : MonoBehaviour
    {
        public SoundEventData SoundEvent => _soundEvent;
        [SerializeField]
        private SoundEventData _soundEvent;
        [SerializeField]
        private bool overrideVolume;
        [SerializeField]
        [Range(-80f,0f)]
        private float volumeInDecibels;


        [SerializeField]
        private bool overrideAttenuation;
        [SerializeField]
        [Range(0f,10000f)]
        private float overrideMinDistance = -1;
        [SerializeField]
        [Range(0f,10000f)]
        private float overrideMaxDistance = -1;

        [SerializeField]
        private SerializedIDComponent _id;

        [SerializeField]
        private ItemInstanceData targetItem;
        /// <summary>
        /// The number of whole seconds waited between the matching pickup and the sound.
        /// </summary>
        [SerializeField]
        [Range(0, 10f)] private int _playDelay;
        private bool hasPlayed;


        private float volumeInPercent => (volumeInDecibels + 80f) / 80f;

        /// <summary>
        /// The key holds the serialized id, so each instance saves its own played flag.
        /// </summary>
        private string SAVE_KEY => "TriggerdSoundItemPickup_" + _id.id + "_hasPlayed";

        private void OnEnable()
        {
            Messenger.AddListener<ItemActor>(GameEvents.ItemPickedUp, OnItemPickedUp);
            // The current hasPlayed value is the fallback, so the flag stays as it was when there
            // is no saved entry.
            hasPlayed = GameServices.gameSaver.cachedFile.Load(SAVE_KEY, hasPlayed);
        }

        private void OnDisable()
        {
            Messenger.RemoveListener<ItemActor>(GameEvents.ItemPickedUp, OnItemPickedUp);
        }

        private void OnItemPickedUp(ItemActor itemActor)
        {
            // Both the item and its event id are passed to targetItem for matching.
            if(!hasPlayed && targetItem.IsItem(itemActor.item, itemActor.itemEventId))
            {
                // The coroutine waits _playDelay seconds and then calls Play.
                Timing.RunCoroutine(_PlayWithDelay(_playDelay));
            }
        }

        private void Play()
        {
            _soundEvent.Play(gameObject, false);
            if(overrideVolume)
            {
                _soundEvent.SetVolume(volumeInPercent);
            }
            if(overrideAttenuation)
            {
                _soundEvent.SetMinDistance(overrideMinDistance);
                _soundEvent.SetMaxDistance(overrideMaxDistance);
            }
            // The flag is set and saved only once the sound starts, at the end of the delay.
            hasPlayed = true;
            GameServices.gameSaver.cachedFile.Save<bool>(SAVE_KEY, hasPlayed);
        }

        IEnumerator<float> _PlayWithDelay(float time)
        {
            yield return Timing.WaitForSeconds(time);
            Play();
        }
    }
}
