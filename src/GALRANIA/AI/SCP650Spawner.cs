/*
 * Spawns SCP650 once at a set pose when the player enters a trigger, but only while the state flag
 * is unset. The spawned entity is deactivated and reactivated as this object streams out and back
 * in.
 */
using GALRANIA.Messages;
using GALRANIA.Utils;
using UnityEngine;
using GALRANIA.Streaming;

namespace GALRANIA.AI
{
    public class SCP650Spawner : SimpleStreamableObject
    {
        [SerializeField]
        private Transform spawnTransform;

        [SerializeField]
        private EventTrigger spawnTrigger;

        bool hasSpawned;

        GameObject spawnedEntity;

        /// <summary>
        /// Blocks a second spawn once the flag is set, this spawner has already fired, or its
        /// entity still exists.
        /// </summary>
        bool canSpawn {
            get{ return !SCP650Controller.S.is650Active && !hasSpawned && spawnedEntity == null; }
        }

        const string ENTITY_NAME = "SCP650";

        public override void OnStreamableEnable(IStreamableParent parent) {
            base.OnStreamableEnable(parent);

            if (!SCP650Controller.S.is650Active) {
                spawnTrigger.onEnterTrigger += SpawnOnTrigger;
                // If the player is already inside when the spawner streams in, no enter event will
                // come, so the spawn is tried directly.
                if (spawnTrigger.PlayerInCollider(out var playerCollider)) {
                    SpawnOnTrigger(playerCollider);
                }

                if (spawnedEntity != null) {
                    spawnedEntity.SetActive(true);
                }
            }
        }

        public override void OnStreamableDisable() {
            base.OnStreamableDisable();
            // Once the flag is set, the entity is left active, so it keeps existing when this area
            // streams out.
            if (!SCP650Controller.S.is650Active && spawnedEntity != null) {
                spawnedEntity.SetActive(false);
            }
        }

        private void SpawnOnTrigger(Collider collider) {
            if (canSpawn && Utilities.IsColliderPlayer(collider)) {
                spawnedEntity = GameServices.entityGenerator.GenerateEntity(ENTITY_NAME, spawnTransform.position);
                spawnedEntity.transform.rotation = spawnTransform.rotation;
                hasSpawned = true;
            }
        }
    }
}
