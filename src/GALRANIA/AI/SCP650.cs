/*
 * Runs a single SCP-650 actor. After it is first observed, it waits until nothing observes it and
 * the player is not blinking, then jumps about two units behind its target. Observation events
 * from the look object set the target and start the main behavior. MainUpdate then polls three
 * timers: one starts teleport attempts, one flips between high and low activity, and one lets the
 * actor hide after it has been seen. Teleport attempts run as a MEC coroutine that retries every
 * 0.25 seconds until a walkable node is found. A state-store flag is set on the first player
 * sighting and four flags are saved, so the actor can be rebuilt after a load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Animancer;
using GALRANIA.AI;
using GALRANIA.Audio;
using GALRANIA.LookObjects;
using GALRANIA.Timers;
using GALRANIA.Utils;
using GALRANIA.WorldGen;
using MEC;
using Pathfinding;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GALRANIA.AI {
    /// <summary>
    /// Only one instance may exist; it is reachable through Instance. It registers itself with the
    /// game saver so its flags are written on every save.
    /// </summary>
    public class SCP650 : AIActor, ISerializeOnGameSave {

        [SerializeField]
        private LookObject lookObject;

        [SerializeField] private float _horrorCueInterval = 30f;
        /// <summary>
        /// Not saved, so after a load only StartFollowingPlayer sets it again.
        /// </summary>
        private bool hasBeenSeenByPlayerOnce;
        AIBehavior main;
        VariableBehaviorTimer teleportTimer;
        BehaviorTimer switchActivityTimer;
        BehaviorTimer disappearTimer;
        bool hasTeleportedAtLeastOnce;
        /// <summary>
        /// Together with lastCueTime, this paces the horror sound in OnObserved.
        /// </summary>
        float timeLastSpotted;
        float lastCueTime;
        bool highActivity;
        /// <summary>
        /// Set while a teleport coroutine is retrying, so MainUpdate does not start a second one.
        /// </summary>
        bool tryingToTeleport;
        bool isDespawned;
        int timesTeleported;

        [SerializeField] private AnimancerComponent animationController;
        [SerializeField] private AnimationClip[] _poses;
        [SerializeField] private GameObject mesh650;
        [SerializeField] private Collider collider650;

        [SerializeField]
        private SoundEventData _firstSpottedSound;


        [SerializeField]
        private SoundEventData _horrorSound;
        private CoroutineHandle teleportRoutine;
        public const string STATE_FLAG_NAME = "650active";
        public const string SAVE_DATA_NAME = "SCP650SaveData";
        
        /// <summary>
        /// Armed by a sighting after the first teleport and cleared by Hide, so the actor only
        /// hides after it has been seen since its last reveal.
        /// </summary>
        bool canDespawn;

        public static SCP650 Instance;

        public override void Spawn() {
        }

        protected override void Initialize() {

            // A second instance reports its own despawn to the map and destroys itself before
            // building any timers or registering for saves.
            if (Instance == null) {
                Instance = this;
            } else {
                Debug.Log("SCP650: There can only be one!");
                Engine.world.currentMap.OnEntityDespawn(gameObject);
                Destroy(gameObject);
                return;
            }

            BehaviorActions actions = new BehaviorActions();
            actions.behavior = MainUpdate;
            actions.onBegin = OnMainBegin;
            actions.onEnd = OnMainEnd;

            main = new AIBehavior("Main 650 routine", actions);

            teleportTimer = new VariableBehaviorTimer("Time until next teleport", 5f, 10f, 120f, gameObject, false);
            switchActivityTimer = new BehaviorTimer("Time until switching activity", 60f, gameObject, false);
            disappearTimer = new BehaviorTimer("Time 650 despawns after being sceen", 1f, gameObject, false);
            // Load runs here, so saved flags are restored before the first observation or behavior
            // switch reads them.
            GameServices.gameSaver.AddObjectToSerialize(this);
            Load();
        }

        private void Start() {
            lookObject.onBecomeVisible += OnObserved;
        }

        private void OnObserved(LookDetector detector) {

            // An empty target means the actor has not been observed since spawning, so only the
            // first sighting starts the main behavior.
            if (!target) {
                Debug.Log("Previously not observed, setting target");

                // Only the first player sighting binds the actor to the player, sets the persisted
                // flag and plays the sound. Any other detector makes the actor target its own
                // transform.
                if (!hasBeenSeenByPlayerOnce && detector.isPlayer) {
                    Debug.Log("Detected by player");
                    GameServices.stateStore.SetBool(STATE_FLAG_NAME, true);
                    target = Engine.player.transform;
                    _firstSpottedSound.Play();
                    hasBeenSeenByPlayerOnce = true;
                    // Starting in high activity gives the short 3–5 teleport range as soon as
                    // UpdateTeleportTimer next runs.
                    highActivity = true;
                } else {
                    target = transform;
                }

                timeLastSpotted = Time.time;
                lastCueTime = Time.time;
                SwitchBehavior(main);
                
            }


            // After the first teleport, each sighting restarts the teleport and disappear timers,
            // so being watched delays both.
            if (hasTeleportedAtLeastOnce) {
                teleportTimer.Reset();
                disappearTimer.Reset();
                canDespawn = true;

                // The check uses the previously recorded sighting. Example with an interval of 30:
                // last cue at 100 and the prior sighting at 135. A sighting at 140 gives 35 ≥ 30,
                // so the sound plays, lastCueTime becomes 140 and timeLastSpotted becomes 100. The
                // next sighting then only records its own time.
                if (timeLastSpotted - lastCueTime >= _horrorCueInterval) {
                    _horrorSound.Play();
                    timeLastSpotted = lastCueTime;
                    lastCueTime = Time.time;
                } else {
                    timeLastSpotted = Time.time;
                }
                
            }
        }

        /// <summary>
        /// Used after a game load. Load restores only the isDespawned flag, so Hide is called again
        /// to actually switch off the mesh, collider and look object.
        /// </summary>
        public void StartFollowingPlayer() {
            target = Engine.player.transform;
            hasBeenSeenByPlayerOnce = true;
            timeLastSpotted = Time.time;
            lastCueTime = Time.time;
            UpdateTeleportTimer();
            if (isDespawned) {
                Hide();
            }
            SwitchBehavior(main);
        }

        /// <summary>
        /// Each attempt waits 0.25 seconds first. The loop only ends on a successful teleport, and
        /// only then is tryingToTeleport cleared.
        /// </summary>
        private IEnumerator<float> _TryToTeleport() {
            bool success = false;
            while (!success) {
                yield return Timing.WaitForSeconds(0.25f);
                if (!lookObject.IsObserved && !Engine.player.IsBlinking) {
                    success = TeleportBehindTarget();
                }
            }
            tryingToTeleport = false;
        }

        private bool TeleportBehindTarget() {
            // Example: a target at the origin facing +z gives (0, 0, -2), which is then snapped to
            // the nearest node of the player pathfinding graph.
            Vector3 startPosition = target.position - (target.forward * 2f);

            GraphNode potentialTeleportLocation = Engine.world.currentMap.GetMapService<PathfindingGridService>().playerGraph.GetNearest(startPosition).node;

            if (potentialTeleportLocation != null && potentialTeleportLocation.Walkable) {
                transform.position = (Vector3)potentialTeleportLocation.position;
                hasTeleportedAtLeastOnce = true;
                // The new activity range is applied before the timer is reset, so the next
                // countdown uses it. Show runs last because the actor may have been hidden.
                UpdateTeleportTimer();
                DoPose();
                teleportTimer.Reset();
                Show();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The ranges change only when this runs (on teleport and in StartFollowingPlayer), not at
        /// the moment highActivity flips.
        /// </summary>
        private void UpdateTeleportTimer() {
            if (highActivity) {
                teleportTimer.UpdateVariableTimes(3f, 5f);
            } else {
                teleportTimer.UpdateVariableTimes(85f, 145f);
            }
        }

        private void DoPose() {
            // The integer Random.Range excludes its maximum, so any index fits; _poses must not be
            // empty.
            int randomIndex = Random.Range(0, _poses.Length);
            animationController.Play(_poses[randomIndex]);
            transform.LookAt(target.transform.position);
            // Pitch is zeroed after LookAt, so the actor only turns about its vertical axis and
            // stays upright.
            Vector3 euler = transform.eulerAngles;
            euler.x = 0;
            
            transform.eulerAngles = euler;
        }

        private void Show() {
            lookObject.enabled = true;
            collider650.enabled = true;
            mesh650.SetActive(true);
            isDespawned = false;
        }

        /// <summary>
        /// Clearing canDespawn means the actor must be revealed and seen again before the next
        /// hide.
        /// </summary>
        private void Hide() {
            lookObject.enabled = false;
            collider650.enabled = false;
            mesh650.SetActive(false);
            canDespawn = false;
            isDespawned = true;
        }

        private void OnMainBegin() {
            teleportTimer.Start(false);
            switchActivityTimer.Start(false);
            disappearTimer.Start(false);
        }

        private void OnMainEnd() {
            // Only the teleport timer is also reset. The other two keep their progress when
            // stopped.
            teleportTimer.StopAndReset();
            switchActivityTimer.Stop(false);
            disappearTimer.Stop(false);
        }

        private void MainUpdate() {
            // The teleport timer stays done until a successful teleport resets it, so the flag
            // keeps the coroutine from restarting every frame. Overwrite replaces any coroutine
            // still held in teleportRoutine.
            if (teleportTimer.Done() && !tryingToTeleport) {
                teleportRoutine = Timing.RunCoroutineSingleton(_TryToTeleport(), teleportRoutine, SingletonBehavior.Overwrite);
                tryingToTeleport = true;
                
            }

            if (switchActivityTimer.Done()) {

                // The duration chosen here is for the phase about to begin. Leaving high activity
                // starts a low phase of 240–359, and leaving low activity starts a high phase of
                // 30–59.
                if (highActivity) {
                    switchActivityTimer.UpdateDuration(Random.Range(240, 360));
                } else {
                    switchActivityTimer.UpdateDuration(Random.Range(30, 60));
                }
                switchActivityTimer.Reset();

                highActivity = !highActivity;
            }

            // Hiding needs low activity, no observer, an open-eyed player and a sighting since the
            // last teleport.
            if (disappearTimer.Done() && !highActivity && !lookObject.IsObserved && !Engine.player.IsBlinking && canDespawn) {
                Hide();
            }
        }

        public override void SpawnWithParams(EntitySpawnParams spawnParams) {
        }

        public override void Despawn() {
        }

        public void Save(ES3File cachedFile) {
            // Only these four flags are saved. Timers, the target and hasBeenSeenByPlayerOnce are
            // not.
            SCP650State stateData = new SCP650State {
                highActivity = highActivity,
                canDespawn = canDespawn,
                isDespawned = isDespawned,
                hasTeleportedAtLeastOnce = hasTeleportedAtLeastOnce,
            };
            
            cachedFile.Save(SAVE_DATA_NAME, stateData);

            //Reset the time before highActivity every time we save and becomes false
            if (!highActivity) {
                // While in low activity, each save restarts the low phase with a new 240–359
                // duration.
                switchActivityTimer.UpdateDuration(Random.Range(240, 360));
                switchActivityTimer.Reset();
            }
        }

        private void Load() {
            // When no entry exists the default is null, and the fields keep their initial values.
            SCP650State loadedState = GameServices.gameSaver.cachedFile.Load<SCP650State>(SAVE_DATA_NAME, null);

            if (loadedState != null) {
                Debug.Log("After loading SCP650, highActivity is: " + highActivity);
                highActivity = loadedState.highActivity;
                canDespawn = loadedState.canDespawn;
                isDespawned = loadedState.isDespawned;
                hasTeleportedAtLeastOnce = loadedState.hasTeleportedAtLeastOnce;
            }
        }
    }
}
