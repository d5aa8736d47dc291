/*
 * Tracks whether a roaming entity may spawn by gating a respawn timer behind its enabled flag and
 * three blocking conditions: player in a safe area, an event sequence, and an atmospheric
 * sequence. The three conditions arrive as Messenger events, which are subscribed in OnEnable and
 * removed in OnDisable. If the game has not started, the first timer start and safe-area check
 * wait for the PlayerPressedStart message instead. Despawn tries to start the timer and Spawn
 * stops it, and canSpawn is true only when every gate passes and the timer reports Done. Each gate
 * or enable change raises onStatusChange with the enabled flag and canSpawn.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.AI
{
    public class RoamingEntity : MonoBehaviour
    {
        [SerializeField] private string _roamerName;
        /// <summary>
        /// FormerlySerializedAs lets values saved under the older field name load into this field.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_canRoam")] private bool _roamerEnabled;

        /// <summary>
        /// These three flags are set and cleared only by the message handlers below, and any one of
        /// them being true blocks the timer from starting.
        /// </summary>
        private bool playerInSafeArea;
        private bool eventSequenceActive;
        private bool atmosphericSequenceActive;
        
        public RoamingStatusChangeEvent onStatusChange;
        public RoamerSpawn onRoamerSpawn;
        public RoamerDespawn onRoamerDespawn;
        
        [SerializeField] private Timers.BetterTimerReference _respawnTimer;

        [SerializeField] private bool _resetTimerOnCompletingObjective;

        public string roamerName => _roamerName;
        public bool roamerIsEnabled => _roamerEnabled;

        /// <summary>
        /// Example: enabled, but the player is in a safe area, gives false, so TryToStartSpawnTimer
        /// does nothing until OnLeaveSafeArea clears the flag.
        /// </summary>
        private bool canStartSpawnTimer => roamerIsEnabled && !playerInSafeArea && !eventSequenceActive &&
                                           !atmosphericSequenceActive;

        /// <summary>
        /// The gates alone are not enough; the respawn timer must also have finished.
        /// </summary>
        public bool canSpawn => canStartSpawnTimer && _respawnTimer.timer.Done();

        /// <summary>
        /// Defaults to false, so a new entity counts as spawned until Despawn is first called.
        /// </summary>
        public bool isDespawned { get; private set; }


        private void OnEnable()
        {
            Messages.Messenger.AddListener(Messages.GameEvents.OnEnterSafeArea, OnEnterSafeArea);
            Messages.Messenger.AddListener(Messages.GameEvents.OnLeaveSafeArea, OnLeaveSafeArea);
            Messages.Messenger.AddListener(Messages.GameEvents.EventSequenceBegin, OnEventSequenceBegin);
            Messages.Messenger.AddListener(Messages.GameEvents.EventSequenceEnd, OnEventSequenceEnd);
            Messages.Messenger.AddListener<string>(Messages.QuestEvents.ObjectiveCompleted, OnObjectiveCompleted);
            Messages.Messenger.AddListener(Messages.GameEvents.AtmosphericSequenceBegin, OnAtmosphericSequenceBegin);
            Messages.Messenger.AddListener(Messages.GameEvents.AtmosphericSequenceEnd, OnAtmosphericSequenceEnd);

            if (Engine.GameInProgress)
            {
                // The game is already playing, meaning that the player is currently 
                // playing or he's in the 2d scene
                
                if(roamerIsEnabled) _respawnTimer.timer.Start();

                var playerLocationService = Engine.world.currentMap.GetPlayerLocationService();

                if (playerLocationService.playerLocation.isSafe)
                {
                    // Sets playerInSafeArea from the current location rather than waiting for an
                    // enter message.
                    OnEnterSafeArea();
                }
            }
            else
            {
                // The game has yet to start, therefore this object is being initialized 
                // during the title screen. We need to wait for the total initialization to
                // be complete to start spawning and adding event listeners

                Messages.Messenger.AddListener(Messages.LoadEvents.PlayerPressedStart, OnPlayerPressStart);
            }
        }

        /// <summary>
        /// This runs once: it removes its own listener at the end, after the same setup that
        /// OnEnable does for a game already in progress.
        /// </summary>
        private void OnPlayerPressStart()
        {
            if(roamerIsEnabled) _respawnTimer.timer.Start();

            var playerLocationService = Engine.world.currentMap.GetPlayerLocationService();

            if (playerLocationService.playerLocation.isSafe)
            {
                OnEnterSafeArea();
            }

            Messages.Messenger.RemoveListener(Messages.LoadEvents.PlayerPressedStart, OnPlayerPressStart);
        }

        private void OnDisable()
        {
            Messages.Messenger.RemoveListener(Messages.GameEvents.OnEnterSafeArea, OnEnterSafeArea);
            Messages.Messenger.RemoveListener(Messages.GameEvents.OnLeaveSafeArea, OnLeaveSafeArea);
            Messages.Messenger.RemoveListener(Messages.GameEvents.EventSequenceBegin, OnEventSequenceBegin);
            Messages.Messenger.RemoveListener(Messages.GameEvents.EventSequenceEnd, OnEventSequenceEnd);
            Messages.Messenger.RemoveListener<string>(Messages.QuestEvents.ObjectiveCompleted, OnObjectiveCompleted);
            Messages.Messenger.RemoveListener(Messages.GameEvents.AtmosphericSequenceBegin, OnAtmosphericSequenceBegin);
            Messages.Messenger.RemoveListener(Messages.GameEvents.AtmosphericSequenceEnd, OnAtmosphericSequenceEnd);

            // The timer is stopped along with the listeners; OnEnable restarts it only through the
            // paths above.
            _respawnTimer.timer.Stop();
        }

        public void Enable()
        {
            // Acts and notifies only on an actual change, so repeated calls raise no extra events.
            if (!_roamerEnabled)
            {
                _roamerEnabled = true;
                TryToStartSpawnTimer();
                onStatusChange?.Invoke(_roamerEnabled, canSpawn);
            }
        }

        public void Disable()
        {
            if (_roamerEnabled)
            {
                // This must be cleared before Despawn, so the TryToStartSpawnTimer inside Despawn
                // sees canStartSpawnTimer as false and does not restart the timer.
                _roamerEnabled = false;
                if (!isDespawned)
                {
                    Despawn();
                    _respawnTimer.timer.Stop(true);
                }
                onStatusChange?.Invoke(_roamerEnabled, canSpawn);
            }
        }

        private void OnEventSequenceBegin()
        {
            eventSequenceActive = true;
            // Only a despawned entity's timer is stopped, because Spawn already stops it while
            // spawned.
            if (isDespawned)
            {
                _respawnTimer.timer.Stop();
            }
            onStatusChange?.Invoke(_roamerEnabled, canSpawn);
        }

        private void OnEventSequenceEnd()
        {
            eventSequenceActive = false;
            if (isDespawned)
            {
                // This can still leave the timer stopped if another gate is set, for example when
                // the event ends while the player stays in a safe area.
                TryToStartSpawnTimer();
            }
            onStatusChange?.Invoke(_roamerEnabled, canSpawn);
        }

        private void OnEnterSafeArea()
        {
            playerInSafeArea = true;
            if (isDespawned)
            {
                _respawnTimer.timer.Stop();
            }
            onStatusChange?.Invoke(_roamerEnabled, canSpawn);
        }

        private void OnLeaveSafeArea()
        {
            playerInSafeArea = false;
            if (isDespawned)
            {
                TryToStartSpawnTimer();
            }
            onStatusChange?.Invoke(_roamerEnabled, canSpawn);
        }

        /// <summary>
        /// Follows the same pattern as the event and safe-area handlers: set the flag, stop the
        /// timer if despawned, then notify.
        /// </summary>
        private void OnAtmosphericSequenceBegin()
        {
            Debug.Log("Atmospheric sequence begin");
            atmosphericSequenceActive = true;
            if (isDespawned)
            {
                _respawnTimer.timer.Stop();
            }
            onStatusChange?.Invoke(_roamerEnabled, canSpawn);
        }

        private void OnAtmosphericSequenceEnd()
        {
            Debug.Log("Atmospheric sequence end");
            atmosphericSequenceActive = false;
            if (isDespawned)
            {
                TryToStartSpawnTimer();
            }
            onStatusChange?.Invoke(_roamerEnabled, canSpawn);
        }

        private void TryToStartSpawnTimer()
        {
            if (canStartSpawnTimer)
            {
                _respawnTimer.timer.Start();
            }
        }

        /// <summary>
        /// A repeated call returns early. If a gate is blocking, the timer stays off until the
        /// matching end or leave handler calls TryToStartSpawnTimer.
        /// </summary>
        public void Despawn()
        {
            if (isDespawned)
            {
                return;
            }

            isDespawned = true;
            TryToStartSpawnTimer();
            
            onRoamerDespawn?.Invoke();
        }

        public void Spawn()
        {
            if (!isDespawned)
            {
                return;
            }

            isDespawned = false;
            
            // Stops the timer with the true argument, as Disable does.
            _respawnTimer.timer.Stop(true);

            onRoamerSpawn?.Invoke();
        }

        /// <summary>
        /// Valid only while despawned; it resets the timer and leaves isDespawned set.
        /// </summary>
        public void FailedToSpawn()
        {
            if (!isDespawned)
            {
                Debug.LogError("Error, calling failed to spawn on a spawned roaming entity");
                return;
            }

            _respawnTimer.timer.Reset();
        }

        public void ResetTimer()
        {
            _respawnTimer.timer.Reset();
        }

        /// <summary>
        /// The objective name is ignored, so every completed objective resets the timer when the
        /// flag is set.
        /// </summary>
        private void OnObjectiveCompleted(string objectiveName)
        {
            if (_resetTimerOnCompletingObjective)
            {
                _respawnTimer.timer.Reset();
            }
        }
    }
}
