/*
 * Keeps a group of SCP178-1 entities around the player while the glasses are worn or the entities
 * are aggravated, and drives the glasses effect from their collisions. Putting the glasses on
 * spawns entities if none exist and starts a loop that, every spawnTick seconds, removes entities
 * more than 25 units from the player and tops the count back up. Taking the glasses off stops that
 * loop and despawns everything after a delay, unless the entities are aggravated. Collision begin
 * and end messages are counted so the effect starts on the first contact and ends when none
 * remain. SetEffectController must be called before any collision message arrives, because
 * currentEffect is used without a null check.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using GALRANIA.Items;
using GALRANIA.Messages;
using GALRANIA.Utils;
using GALRANIA.WorldGen;
using MEC;
using Pathfinding;
using UnityEngine;

#endregion

namespace GALRANIA.AI
{
    public class SCP178EntityController : MonoBehaviour
    {
        /// <summary>
        /// Singleton assigned by the first Awake; a later instance logs an error and returns early,
        /// so its entity list and listeners are never set up.
        /// </summary>
        public static SCP178EntityController S;
        private List<SCP178Entity> activeEntities;
        private CoroutineHandle spawnRoutine;
        private CoroutineHandle despawnAllRoutine;

        /// <summary>
        /// Seconds between taking the glasses off and removing every entity.
        /// </summary>
        private int despawnAfterRemovalDelay = 8;
        private bool glassesAreOn;
        public bool entitiesAggravated { get; private set; }

        private float spawnTick = 1;

        [SerializeField] private int minActiveEntities = 1;
        [SerializeField] private int maxActiveEntities = 3;
        [SerializeField] private int maxEntitiesWhenAggravated = 5;

        private int currentlyCollidingEntities;
        private SCP178Effect currentEffect;

        private Bounds spawnBounds;
        private List<GraphNode> spawnNodes;

        private void Awake()
        {
            if (S == null)
                S = this;
            else
            {
                Debug.LogError("Error, SCP178dash1Controller already exists");
                return;
            }

            activeEntities = new List<SCP178Entity>();
            Messenger.AddListener(SCPEvents.begin178Collision, OnEntityInteractionBegin);
            Messenger.AddListener(SCPEvents.end178Collision, OnEntityInteractionEnd);
        }

        private void OnDisable()
        {
            // Both loops stop on disable; entities are cleared only when nothing keeps them alive,
            // and OnEnable restarts spawning in the other case.
            spawnRoutine.IsRunning = false;
            despawnAllRoutine.IsRunning = false;

            if (!glassesAreOn && !entitiesAggravated)
                DespawnAllEntities();
        }

        private void OnEnable()
        {
            if (glassesAreOn || entitiesAggravated)
                spawnRoutine = Timing.RunCoroutine(_SpawnRoutine());
        }

        public void SetEffectController(SCP178Effect effect)
        {
            currentEffect = effect;
        }

        public void GlassesPutOn()
        {
            glassesAreOn = true;
            if (activeEntities.Count == 0)
                TrySpawn();

            // Stops any earlier spawn loop so that repeated equips never run two loops, and
            // cancels a despawn still pending from an earlier removal.
            spawnRoutine.IsRunning = false;
            spawnRoutine = Timing.RunCoroutine(_SpawnRoutine());
            despawnAllRoutine.IsRunning = false;
            NotifyEntitiesOnEquip();
            Messenger.Broadcast(GameEvents.PlayerCanSeeLayer, "178");
        }

        public void GlassesTakenOff()
        {
            glassesAreOn = false;

            // Aggravated entities stay and keep respawning even without the glasses.
            if (!entitiesAggravated)
            {
                spawnRoutine.IsRunning = false;
                despawnAllRoutine = Timing.RunCoroutine(_DespawnAfterRemoval());
            }

            NotifyEntitiesOnRemove();
            Messenger.Broadcast(GameEvents.PlayerCantSeeLayer, "178");
        }

        private void NotifyEntitiesOnRemove()
        {
            for (var i = 0; i < activeEntities.Count; i++)
                activeEntities[i].OnPlayerUnequipGlasses();
        }

        private void NotifyEntitiesOnEquip()
        {
            for (var i = 0; i < activeEntities.Count; i++)
                activeEntities[i].OnPlayerEquipGlasses();
        }

        private IEnumerator<float> _SpawnRoutine()
        {
            while (true)
            {
                yield return Timing.WaitForSeconds(spawnTick);
                // Iterates backwards so that RemoveAt does not shift unvisited items and skip
                // them.
                for (var i = activeEntities.Count - 1; i >= 0; i--)
                    if (Vector3.Distance(activeEntities[i].transform.position, Engine.player.transform.position) > 25)
                    {
                        Destroy(activeEntities[i].gameObject);
                        activeEntities.RemoveAt(i);
                    }

                TrySpawn();
            }
        }

        public void SetEntitiesHostile()
        {
            for (var i = 0; i < activeEntities.Count; i++)
                activeEntities[i].SetHostile();

            // Nothing in this class clears this flag again.
            entitiesAggravated = true;
        }

        private void TrySpawn()
        {
            // The integer Random.Range excludes its upper bound, so with min 1 and max 3 the draw
            // is 1 or 2; with 2 already active, clamping to 0..1 gives 1 spawn.
            var maxEntities = entitiesAggravated ? maxEntitiesWhenAggravated : maxActiveEntities;
            var numberOfEntitiesToSpawn =
                Mathf.Clamp(UnityEngine.Random.Range(minActiveEntities, maxEntities), 0,
                    maxEntities - activeEntities.Count);

            if (numberOfEntitiesToSpawn > 0)
            {
                // Spawning is skipped when no pathfinding nodes lie in a 20-unit cube centred on
                // the player.
                spawnBounds = new Bounds(Engine.player.transform.position, Vector3.one * 20);
                spawnNodes = Engine.world.currentMap.GetMapService<PathfindingGridService>().playerGraph
                    .GetNodesInRegion(spawnBounds);

                if (spawnNodes.Count == 0) return;

                var spawnPoints = PathfindingUtilities.GetSpawnPointsAroundObject(Engine.player.transform,
                    Engine.world.currentMap.GetMapService<PathfindingGridService>().playerGraph,
                    numberOfEntitiesToSpawn, 5, 15, false);
                // The helper may return fewer points than requested, and one entity is created for
                // each point returned.
                if (spawnPoints == null || spawnPoints.Length == 0) return;

                for (var i = 0; i < spawnPoints.Length; i++)
                {
                    var spawnEntity =
                        GameServices.entityGenerator.GenerateEntity("SCP178-1", spawnPoints[i])
                            .GetComponent<SCP178Entity>();

                    activeEntities.Add(spawnEntity);
                    // New entities join an aggravated group already hostile, matching the entities
                    // that SetEntitiesHostile changed.
                    if (entitiesAggravated) spawnEntity.SetHostile();
                }
            }
        }

        private IEnumerator<float> _DespawnAfterRemoval()
        {
            yield return Timing.WaitForSeconds(despawnAfterRemovalDelay);
            DespawnAllEntities();
        }

        private void DespawnAllEntities()
        {
            for (var i = activeEntities.Count - 1; i >= 0; i--)
            {
                Destroy(activeEntities[i].gameObject);
                activeEntities.RemoveAt(i);
            }
        }

        private void OnEntityInteractionBegin()
        {
            // The effect starts only on the step from 0 to 1, so two overlapping entities trigger
            // it once.
            var previousNum = currentlyCollidingEntities;
            currentlyCollidingEntities++;

            if (!entitiesAggravated && previousNum == 0) currentEffect.OnEntityInteractionBegin();
        }

        private void OnEntityInteractionEnd()
        {
            // The effect ends only when the last colliding entity leaves.
            currentlyCollidingEntities--;

            if (!entitiesAggravated && currentlyCollidingEntities == 0) currentEffect.OnEntityInteractionEnd();
        }
    }
}
