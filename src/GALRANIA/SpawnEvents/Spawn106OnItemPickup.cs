/*
 * Spawns SCP106 after a delay when the player picks up one specific item instance, then records
 * this in the save so it happens once. Between OnEnable and OnDisable the component listens for
 * ItemPickedUp, and OnEnable also restores hasSpawned from the save cache. ItemInstanceData
 * decides a match by base id and event id. hasSpawned turns true only in SpawnEntity, so each
 * matching pickup that arrives during the delay starts its own coroutine.
 */
using GALRANIA.Messages;
using GALRANIA.Streaming;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.SpawnEvents
{
    [System.Serializable]
    public class ItemInstanceData
    {
        public string baseId;
        public string eventId;

        /// <summary>
        /// Both ids must match with case-sensitive Equals. For example, baseId "key" with eventId
        /// "e1" matches only an item whose BaseID is "key" and whose pickup event id is "e1".
        /// </summary>
        public bool IsItem(Items.Item item, string itemEventId)
        {
            return item.BaseID.Equals(baseId) && eventId.Equals(itemEventId);
        }
    }

    [RequireComponent(typeof(SerializedIDComponent))]
    public class Spawn106OnItemPickup : MonoBehaviour
    {

        [SerializeField] private SerializedIDComponent _id;
        /// <summary>
        /// The per-instance key combines a fixed prefix with the serialized id, so each placed
        /// instance keeps its own flag.
        /// </summary>
        private string SAVE_KEY { get { return "SpawnRoamerOnItemPickup_" + _id.id + "_hasSpawned"; } }

        [SerializeField] private ItemInstanceData targetItem;
        [SerializeField][Range(0.0f, 10.0f)] protected float _spawnDelay;
        [SerializeField] private EntitySpawnParams _spawnParams;

        private bool hasSpawned = false;

        private void OnEnable()
        {
            Messenger.AddListener<ItemActor>(GameEvents.ItemPickedUp, OnItemPickedUp);
            hasSpawned = GameServices.gameSaver.cachedFile.Load(SAVE_KEY, hasSpawned);
        }

        private void OnDisable()
        {
            Messenger.RemoveListener<ItemActor>(GameEvents.ItemPickedUp, OnItemPickedUp);
        }

        private void OnItemPickedUp(ItemActor itemActor)
        {
            // hasSpawned is tested first, so IsItem is not evaluated once the spawn has happened.
            if (!hasSpawned && targetItem.IsItem(itemActor.item, itemActor.itemEventId))
            {
                Timing.RunCoroutine(_SpawnEntityWithDelay(_spawnDelay));
            }
        }

        private void SpawnEntity()
        {
            GameServices.entityGenerator.GetEntity("SCP106").GetComponent<AI.SCP106>().SpawnWithParams(_spawnParams);
            hasSpawned = true;
            GameServices.gameSaver.cachedFile.Save(SAVE_KEY, hasSpawned);
        }

        private IEnumerator<float> _SpawnEntityWithDelay(float time)
        {
            yield return Timing.WaitForSeconds(time);
            SpawnEntity();
        }
    }
}
