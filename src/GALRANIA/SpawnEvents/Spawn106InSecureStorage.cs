/*
 * Gives the player an item and later spawns SCP106, one time only, when the player finishes
 * zooming into a given interactable. OnChunkLoaded subscribes to the zoom end and restores
 * hasSpawned from the save cache. OnStreamableDisable unsubscribes. The item is handed out at
 * once, and the spawn follows after _spawnDelay through an MEC coroutine. The flag is written to
 * the save only in SpawnEntity, after that delay.
 */
using MEC;
using GALRANIA.Audio;
using GALRANIA.Interactables;
using GALRANIA.Streaming;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.SpawnEvents
{
    [RequireComponent(typeof(SerializedIDComponent))]
    public class Spawn106InSecureStorage : SimpleStreamableObject
    {
        [SerializeField] private SerializedIDComponent _id;
        /// <summary>
        /// The serialized id makes the key unique for each placed instance. For example, id "a1"
        /// gives "Spawn106InSecureStorage_a1_hasSpawned".
        /// </summary>
        private string SAVE_KEY { get { return "Spawn106InSecureStorage_" + _id.id + "_hasSpawned"; } }

        [SerializeField] private ZoomableObject _triggeringInteractable;
        [SerializeField][Range(0.0f, 10.0f)] protected float _spawnDelay;
        [SerializeField] private EntitySpawnParams _spawnParams;
        [SerializeField] protected ItemReference _itemToDrop;

        private bool hasSpawned = false;

        public override void OnChunkLoaded()
        {
            _triggeringInteractable.onZoomEnd += OnInteract;
            // Reloaded on each chunk load, so a saved true blocks the interaction after the chunk
            // streams back in.
            hasSpawned = GameServices.gameSaver.cachedFile.Load(SAVE_KEY, hasSpawned);
        }
        public override void OnStreamableDisable()
        {
            _triggeringInteractable.onZoomEnd -= OnInteract;
        }

      private void OnInteract()
      {
         if (!hasSpawned)
         {
            var itemToInstantiate = GameServices.assetCaches.databaseStore.itemDatabase.GetItem(_itemToDrop);
            // If OnPickup returns false, the item is created as a pickup actor in the world.
            // Otherwise only its pickup sound plays.
            if(!itemToInstantiate.OnPickup())
            {
               GameServices.pickupFactory.CreateActor(itemToInstantiate);
            }
            else
            {
               FMODUnity.RuntimeManager.PlayOneShot(itemToInstantiate.pickupAudio);
            }
            // hasSpawned is set before the delay, so zooming again during the delay neither gives
            // the item again nor starts another spawn.
            hasSpawned = true;
            Timing.RunCoroutine(_SpawnEntityWithDelay(_spawnDelay));
         }
      }

      private void SpawnEntity()
        {
            // Looks up the SCP106 object registered by the entity generator and hands its SCP106
            // component the serialized spawn parameters.
            GameServices.entityGenerator.GetEntity("SCP106").GetComponent<AI.SCP106>().SpawnWithParams(_spawnParams);
            hasSpawned = true;
            GameServices.gameSaver.cachedFile.Save(SAVE_KEY, hasSpawned);
        }

        private IEnumerator<float> _SpawnEntityWithDelay(float time)
        {
            // The inspector limits the delay to 0 through 10 seconds.
            yield return Timing.WaitForSeconds(time);
            SpawnEntity();
        }
    }
}
