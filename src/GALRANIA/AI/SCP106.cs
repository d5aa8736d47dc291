/*
 * Runs a hostile roaming actor as a set of switchable behaviors: it stays hidden while despawned,
 * spawns near the player when its roaming entity allows, hunts over the A* graph, strikes or fires
 * a corrosion wave when close, and teleports to a wall or floor node when it falls behind or loses
 * its path. Initialize builds every behavior and hooks the roaming, player-death and save events,
 * and the active behavior's per-frame loop picks the next switch. Animation end callbacks and
 * named animation events move the cycle on, so spawn, teleport, cannon and damage steps wait on
 * their clips. The despawn timer's progress is written to the game save and restored from it under
 * one key.
 */
using Animancer;
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Timers;
using LlockhamIndustries.Decals;
using LlockhamIndustries.Decals.Actions;
using MEC;
using Pathfinding;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.AI
{
    /// <summary>
    /// Incoming Attack calls lower _health, which OnDespawnEnd resets to 100000. InstaKill does not
    /// remove the object; it sends it to the despawn behavior, from which it can spawn again.
    /// </summary>
    public class SCP106 : AIActor, IDamageReceiver, ISerializeOnGameSave
    {
        #region Inspector Variables
        [SerializeField]
        private AttackerData _attackerData;
        /// <summary>
        /// Range from attackPoint at which hunting switches to attacking. attackReach is added when
        /// the damage event checks range, so with both at 1 a hit still lands on a target up to 2
        /// units away.
        /// </summary>
        [SerializeField]
        private float _attackDistance = 1f;
        [SerializeField]
        private float attackReach = 1f;
        /// <summary>
        /// Used while the target is within 6 units; _runSpeed applies beyond that.
        /// </summary>
        [SerializeField]
        private float _walkSpeed = 2f;
        [SerializeField]
        private float _runSpeed = 5f;
        /// <summary>
        /// Measured from the last spawn: past this many seconds the hunt ends if the target is more
        /// than 8 units away, and past _forceDespawnTime it ends at any distance.
        /// </summary>
        [SerializeField]
        private float _maxAliveTime = 40f;
        [Tooltip("Force 106 to despawn")]
        [SerializeField]
        private float _forceDespawnTime = 45f;
        /// <summary>
        /// Seconds the attack behavior waits, summed from frame deltas, before returning to the
        /// hunt.
        /// </summary>
        [SerializeField]
        private float _attackRecoveryTime = 3f;
        /// <summary>
        /// Regular hits draw a float uniformly between this and _maxAttackDamage, for example 25 to
        /// 35.
        /// </summary>
        [SerializeField]
        private float _minAttackDamage = 25f;
        [SerializeField]
        private float _maxAttackDamage = 35f;
        /// <summary>
        /// Compared with timeWithNoPath, which goes back to 0 on any frame where a path exists, so
        /// the no-path seconds must be consecutive.
        /// </summary>
        [SerializeField]
        [Tooltip("How long 106 will wait before teleporting when he has no path to the player")]
        private float _noPathTeleportDelay = 3f;

        [SerializeField]
        public Transform attackPoint;
        [SerializeField]
        public BetterTimerReference despawnTimer;

        [SerializeField]
        private SCP106Cannon corrosionCannon;
        #endregion

        #region Protected Variables
        #endregion

        #region Music
        [SerializeField]
        public string musicChaseID;
        [SerializeField]
        public string mixerBus106;
        [SerializeField]
        public MusicCueData music106;
        #endregion

        /// <summary>
        /// Cue handed to the music controller on spawn and on resuming the hunt; spawn params may
        /// replace it, and hiding sets it back to music106.
        /// </summary>
        private MusicCueData musicToPlay;

        #region AI Behaviors
        /// <summary>
        /// Each behavior object is created once in Initialize, and checks such as IsDead compare
        /// currentBehavior against these instances.
        /// </summary>
        private AIBehavior spawn;
        private AIBehavior despawn;
        private AIBehavior hunt;
        private AIBehavior attack;
        private AIBehavior teleport;

        private AIBehavior instaTeleport;
        private AIBehavior trapTeleport;
        private AIBehavior fireCannon;
        #endregion

        /// <summary>
        /// Straight-line distance past which the hunt teleports at once; it is also compared with
        /// the pathfinder's remaining distance when no path exists.
        /// </summary>
        private float maxDistanceBeforeTeleport = 20f;

        private int _health = 100000;

        #region SFX
        [SerializeField]
        private SoundEventData _breathingSound;

        #region Spawn
        [SerializeField]
        private SoundEventData _spawnSound;
        #endregion

        #region Teleport
        [SerializeField]
        private SoundEventData _teleportSound;
        #endregion

        #region Despawn
        [SerializeField]
        private SoundEventData _despawnSound;
        #endregion

        #region Attack
        [SerializeField]
        private SoundEventData _laughSound;

        [SerializeField]
        private SoundEventData _attackSound;
        #endregion

        #region Corrosion Wave
        [SerializeField]
        private SoundEventData _corrosionWaveSound;
        #endregion

        [SerializeField]
        private SoundEventData _yeetSound;
        #endregion

        #region Attack
        /// <summary>
        /// Set in SpawnIn, so timeAttackingSoFar counts seconds since the last spawn rather than
        /// since the last strike.
        /// </summary>
        private float timeAttackBegan;
        /// <summary>
        /// Reset when an attack begins and advanced each frame by WhileAttacking.
        /// </summary>
        private float attackRecoverTimeCount;
        private float timeAttackingSoFar => Time.time - timeAttackBegan;
        #endregion


        #region AI Components
        [SerializeField]
        private Collider _mainCollider;
        [SerializeField]
        private AnimancerComponent _animancer;

        [Header("Animancer Animations")]
        [SerializeField]
        private ClipState.Transition _attackAnimation;
        [SerializeField]
        private ClipState.Transition _wallTeleportAnimation;
        [SerializeField]
        private ClipState.Transition _spawnAnimation;
        [SerializeField]
        private ClipState.Transition _floorTeleportAnimation;
        [SerializeField]
        private ClipState.Transition _despawnAnimation;
        [SerializeField]
        private ClipState.Transition _despawnOnDeathAnimation;
        [SerializeField]
        private ClipState.Transition _idleAnimation;
        [SerializeField]
        private ClipState.Transition _fireCannonAnimation;

        [SerializeField]
        private MovingUnitAnimator _movingUnitAnimator;
        /// <summary>
        /// Toggled together so the actor can be hidden and shown without deactivating the
        /// GameObject and its running behavior loop.
        /// </summary>
        [SerializeField]
        private Renderer[] _unitRenderers;

        /// <summary>
        /// Disabled while hidden and enabled again when despawn ends.
        /// </summary>
        [SerializeField]
        public List<Printer> corrosionPrinters;
        [SerializeField]
        public Printer spawnCorrosionPrinter;
        [SerializeField]
        public Printer attackCorrosionPrinter;

        [SerializeField]
        private AIPath _pathfinder;
        [SerializeField]
        private RoamingEntity _roamingEntity;
        #endregion

        #region Init Vars
        private bool initialized = false;

        /// <summary>
        /// Filled lazily by the playerController property on first use.
        /// </summary>
        private UnityEngine.CharacterController __playerController;
        #endregion

        /// <summary>
        /// Set to 0 on each spawn and raised by 5 on each teleport; CalculateChanceToDespawn rolls
        /// against it.
        /// </summary>
        private int despawnChance;
        private bool offGrid;
        /// <summary>
        /// Used by HandleTeleport to delay a teleport when the remaining path is long; stopped and
        /// reset when the hunt ends.
        /// </summary>
        private BehaviorTimer teleportTimer;
        private bool _noRouteExists;

        private const string wallTeleportAnimation = "WallTeleport";
        private const string floorTeleportAnimation = "FloorTeleport";
        private const string spawnAnimation = "Spawn";
        private const string timerSaveKey = "SCP106DespawnTimer";

        /// <summary>
        /// Consumed by the next OnSpawnBegin and cleared there, so each set of params applies to
        /// one spawn.
        /// </summary>
        private EntitySpawnParams nextSpawnParams;
        private float lastSpawnTime;
        /// <summary>
        /// Seconds in a row that MoveToAttackTarget found no connected path to the target.
        /// </summary>
        private float timeWithNoPath;

        /// <summary>
        /// Grows by the frame delta while the player is within cheeseDistance but unreachable, and
        /// shrinks at the same rate, floored at 0, otherwise; at maxCheeseTime (3 s) the yeet is
        /// ready.
        /// </summary>
        private float cheeseTimer;
        private CoroutineHandle cheeseCheckRoutine;
        private float maxCheeseTime = 3f;
        private float cheeseDistance = 4f;

        /// <summary>
        /// False until the first OnSpawnBegin, so the despawn run by Initialize hides the actor at
        /// once instead of playing the despawn clip, sounds and chase-end broadcast.
        /// </summary>
        private bool hasSpawned;

        #region Corrosion Cannon Vars
        /// <summary>
        /// Set by the cannon clip's animation event and cleared when the cannon behavior ends.
        /// </summary>
        private bool cannonHasFired;
        private float timeCorrosionLastFired;
        private float corrosionDelayBeginTime;
        /// <summary>
        /// Seconds after the cannon behavior begins before WhileFiringCannon starts turning toward
        /// the target.
        /// </summary>
        private float corrosionDelay = 0.35f;
        [SerializeField]
        [Tooltip("Minimum time between corrosion waves")]
        private float corrosionWaveRechargeTime = 5f;
        /// <summary>
        /// A fraction from 0 to 1 applied in ShouldFireCorrosionWave.
        /// </summary>
        [SerializeField]
        private float corrosionWaveChance = 0.25f;
        /// <summary>
        /// The wave is only considered when the distance to the target lies between this and
        /// maxCannonDistance, both ends included.
        /// </summary>
        [SerializeField]
        private float minCannonDistance = 3f;
        [SerializeField]
        private float maxCannonDistance = 8f;
        #endregion

        #region Props
        /// <summary>
        /// Looks up the player's CharacterController once and reuses the cached reference after
        /// that.
        /// </summary>
        private UnityEngine.CharacterController playerController
        {
            get
            {
                if (__playerController == null)
                {
                    __playerController = Engine.player.GetComponent<UnityEngine.CharacterController>();
                }

                return __playerController;
            }
        }

        public bool CanBeAttacked => true;
        public bool IsPlayer => false;

        /// <summary>
        /// Being despawned counts as dead, so callers that check IsDead on a receiver treat the
        /// hidden actor as dead.
        /// </summary>
        public bool IsDead => currentBehavior == despawn;

        public string Name => "SCP106";
        public Transform receiverTransform => transform;

        private bool noRouteExists
        {
            get
            {
                return _noRouteExists;
            }
            set
            {
                _noRouteExists = value;
            }
        }

        /// <summary>
        /// With the defaults 40 and 45: at 42 s a target 10 units away gives true and one 5 units
        /// away gives false, and from 45 s on it is true whatever the distance.
        /// </summary>
        private bool shouldDespawnAtDistance
        {
            get
            {
                if (timeAttackingSoFar > _forceDespawnTime)
                {
                    return true;
                }
                return timeAttackingSoFar > _maxAliveTime && Vector3.Distance(transform.position, target.position) > 8f;
            }
        }
        private float timeSinceLastSpawned
        {
            get
            {
                return Time.time - lastSpawnTime;
            }
        }
        private bool yeetReady
        {
            get
            {
                return cheeseTimer >= maxCheeseTime;
            }
        }
        #endregion

        #region Methods

        #region Behavior Switching Methods
        /// <summary>
        /// The guard leaves an actor that is already despawned as it is; the same check appears
        /// before each switch to despawn.
        /// </summary>
        private void DespawnImmediately()
        {
            if (currentBehavior != despawn)
            {
                SwitchBehavior(despawn);
            }
        }
        #endregion

        #region Init methods
        /// <summary>
        /// The first switch to despawn runs while initialized is still false, so OnDespawnBegin
        /// skips StopMoving on that pass. The roaming hooks are added after that switch, and the
        /// saved timer is restored before the object registers for saving.
        /// </summary>
        protected override void Initialize()
        {
            hunt = new AIBehavior("106's Hunt", new BehaviorActions
            {
                behavior = WhileHunting,
                onBegin = OnHuntBegin,
                onEnd = OnHuntEnd,
                onPause = OnHuntPause,
                onResume = OnHuntResume
            });

            attack = new AIBehavior("106's Attack", new BehaviorActions
            {
                behavior = WhileAttacking,
                onBegin = OnAttackBegin,
                onEnd = OnAttackEnd
            });

            despawn = new AIBehavior("Despawn 106", new BehaviorActions
            {
                behavior = WhileDespawned,
                onBegin = OnDespawnBegin,
                onEnd = OnDespawnEnd
            });

            spawn = new AIBehavior("Spawn 106", new BehaviorActions
            {
                behavior = WhileSpawning,
                onBegin = OnSpawnBegin,
                onEnd = OnSpawnEnd
            });

            teleport = new AIBehavior("Teleport 106", new BehaviorActions
            {
                behavior = WhileTeleporting,
                onBegin = OnTeleportBegin,
                onEnd = () => { }
            });

            // All its work happens in Yeet, which switches to another behavior before returning,
            // so its loop is empty.
            instaTeleport = new AIBehavior("Yeet on the cheesing player", new BehaviorActions
            {
                behavior = EmptyBehaviorLoop,
                onBegin = Yeet
            });

            // Has no begin hook: TrapWallTriggered switches to it and starts the wall teleport
            // itself, and the end of that clip returns to the hunt.
            trapTeleport = new AIBehavior("Teleport to trap wall", new BehaviorActions
            {
                behavior = EmptyBehaviorLoop
            });

            fireCannon = new AIBehavior("Fire the corrosion cannon", new BehaviorActions()
            {
                behavior = WhileFiringCannon,
                onBegin = OnBeginFireCannon,
                onEnd = OnEndFireCannon
            });

            teleportTimer = new BehaviorTimer("Teleport tick timer", 5f, gameObject, false);

            musicToPlay = music106;

            // Removed again in OnDestroy.
            Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);

            // No gravity while hidden at the parking height; OnDespawnEnd switches to
            // PROJECT_GRAVITY.
            _pathfinder.gravity = NO_GRAVITY;
            spawnCorrosionPrinter.enabled = false;
            attackCorrosionPrinter.enabled = false;
            _movingUnitAnimator.StopAnimating();

            SwitchBehavior(despawn);

            // The roaming entity can end the chase from outside; any behavior other than despawn
            // is dropped.
            _roamingEntity.onRoamerDespawn += delegate
            {
                if (currentBehavior != despawn)
                {
                    SwitchBehavior(despawn);
                }
            };

            // Spawning from this event is accepted only while despawned.
            _roamingEntity.onRoamerSpawn += delegate
            {
                if (currentBehavior == despawn)
                {
                    SwitchBehavior(spawn);
                }
            };

            // Losing permission to spawn forces a despawn; regaining it is left to WhileDespawned
            // polling canSpawn.
            _roamingEntity.onStatusChange += delegate (bool roamerIsEnabled, bool canSpawn)
            {
                if (!canSpawn)
                {
                    if (currentBehavior != despawn)
                    {
                        SwitchBehavior(despawn);
                    }
                }
            };

            // Restores the despawn timer's ticked time and duration if an earlier save stored
            // them.
            if (GameServices.gameSaver.cachedFile.KeyExists(timerSaveKey))
            {
                SCP106TimerData scp106TimerData = GameServices.gameSaver.cachedFile.Load<SCP106TimerData>(timerSaveKey);
                despawnTimer.timer.ManuallySetTimer(scp106TimerData.timeTicked, scp106TimerData.duration);
            }

            GameServices.gameSaver.AddObjectToSerialize(this);

            initialized = true;
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);
        }
        #endregion

        #region Corrosion Cannon
        /// <summary>
        /// Starts the clip, the sound and the delay clock; the shot itself comes later from
        /// OnFireCannonAnimationEvent.
        /// </summary>
        private void OnBeginFireCannon()
        {
            _animancer.Play(_fireCannonAnimation);
            _corrosionWaveSound.Play();

            corrosionDelayBeginTime = Time.time;
        }

        /// <summary>
        /// For the first 0.35 s nothing happens. After that the actor faces the target each frame
        /// until the animation event sets cannonHasFired, then waits for the cannon to stop firing
        /// before it returns to the hunt.
        /// </summary>
        private void WhileFiringCannon()
        {
            if (Time.time - corrosionDelayBeginTime >= corrosionDelay)
            {
                if (!cannonHasFired)
                {
                    LookAtTarget();
                }
                else
                {
                    if (cannonHasFired && !corrosionCannon.isFiring)
                    {
                        SwitchBehavior(hunt);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the yaw of the look rotation, with pitch and roll set to 0, so the actor
        /// stays upright when the target is above or below it.
        /// </summary>
        private void LookAtTarget()
        {
            Quaternion targetRot = Quaternion.LookRotation(target.position - transform.position, Vector3.up);
            Vector3 euler = targetRot.eulerAngles;
            euler.x = 0f;
            euler.z = 0f;
            targetRot = Quaternion.Euler(euler);

            transform.rotation = targetRot;
        }

        /// <summary>
        /// Clears the fired flag for the next shot and starts the recharge window that
        /// ShouldFireCorrosionWave measures.
        /// </summary>
        private void OnEndFireCannon()
        {
            cannonHasFired = false;
            timeCorrosionLastFired = Time.time;
        }

        /// <summary>
        /// Called by the cannon clip's animation event; besides firing, it lets WhileFiringCannon
        /// move on to waiting for the cannon to finish.
        /// </summary>
        public void OnFireCannonAnimationEvent()
        {
            cannonHasFired = true;
            corrosionCannon.FireAt(target);
        }
        #endregion

        #region Hunt
        /// <summary>
        /// A player who is not on the pathfinding grid ends the hunt at once. Otherwise the
        /// teleport timer, the no-path counter, walking and the cheese check start together;
        /// OnHuntEnd undoes each of them.
        /// </summary>
        private void OnHuntBegin()
        {
            if (!Engine.world.currentMap.GetMapService<GALRANIA.WorldGen.PathfindingGridService>().IsPlayerOnGrid())
            {
                Debug.LogWarning("Error: player is not on a grid. Despawning 106.");
                SwitchBehavior(despawn);
                return;
            }

            teleportTimer.Start(false);

            timeWithNoPath = 0f;

            StartMoving();

            cheeseCheckRoutine = Timing.RunCoroutine(_CheckPlayerCheesing());
        }
        /// <summary>
        /// Turns off path search, which MoveToAttackTarget turns on again each hunting frame, and
        /// stops the cheese coroutine so it cannot keep adding to cheeseTimer.
        /// </summary>
        private void OnHuntEnd()
        {
            teleportTimer.StopAndReset();
            StopMoving();
            timeWithNoPath = 0f;
            _pathfinder.canSearch = false;
            cheeseCheckRoutine.IsRunning = false;
            cheeseTimer = 0f;
        }

        private void StopRendering()
        {
            for (int i = 0; i < _unitRenderers.Length; i++)
            {
                _unitRenderers[i].enabled = false;
            }
        }

        private void StartRendering()
        {
            for (int i = 0; i < _unitRenderers.Length; i++)
            {
                _unitRenderers[i].enabled = true;
            }
        }
        /// <summary>
        /// Stops the chase cue and fades out every event on the actor's mixer bus, then removes its
        /// collider and renderers, so a paused hunt leaves it silent, invisible and unhittable;
        /// OnHuntResume restores all of this.
        /// </summary>
        private void OnHuntPause()
        {
            GameServices.musicController.StopCue(musicChaseID, true);
            FMODUnity.RuntimeManager.GetBus(mixerBus106).stopAllEvents(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

            _mainCollider.enabled = false;
            StopRendering();
        }

        private void OnHuntResume()
        {
            GameServices.musicController.PlayCue(musicChaseID, musicToPlay);
            _breathingSound.Play();
            _mainCollider.enabled = true;
            StartRendering();
        }

        /// <summary>
        /// Order matters: the despawn check runs first, then the attack range. The cannon roll is
        /// repeated on each frame out of range, so once recharged and within 3 to 8 units a 0.25
        /// chance usually succeeds within a few frames.
        /// </summary>
        private void WhileHunting()
        {
            if (shouldDespawnAtDistance)
            {
                SwitchBehavior(despawn);
                return;
            }

            if (!CanAttackTarget(false))
            {
                if (ShouldFireCorrosionWave())
                {
                    SwitchBehavior(fireCannon);
                }
                else
                {
                    MoveToAttackTarget();
                }
            }
            else
            {
                SwitchBehavior(attack);
            }
        }

        /// <summary>
        /// Points the pathfinder at the target, records whether the two nodes are connected, and
        /// sets speed. A target 7 units away gives run speed 5, and 25 units away gives an
        /// immediate teleport. With no path, a ready yeet comes first; otherwise a long remaining
        /// path goes through the teleport timer, and a target more than 4 units away with over 3 s
        /// of no path teleports.
        /// </summary>
        private void MoveToAttackTarget()
        {
            _pathfinder.canSearch = true;
            _pathfinder.destination = target.position;

            bool hasPath = PathToTargetPoint(transform.position, target.position);
            if (hasPath)
            {
                timeWithNoPath = 0f;
            }
            else
            {
                timeWithNoPath += Time.deltaTime;
            }

            if (Vector3.Distance(transform.position, target.position) > 6f)
            {
                _pathfinder.maxSpeed = _runSpeed;
            }
            else
            {
                _pathfinder.maxSpeed = _walkSpeed;
            }

            float distance = Vector3.Distance(transform.position, target.position);
            if (distance > maxDistanceBeforeTeleport)
            {
                SwitchBehavior(teleport);
                return;
            }

            if (!hasPath)
            {
                if (yeetReady)
                {
                    SwitchBehavior(instaTeleport);
                    return;
                }

                if (_pathfinder.remainingDistance > maxDistanceBeforeTeleport)
                {
                    HandleTeleport();
                }
                else if (distance > cheeseDistance && timeWithNoPath > _noPathTeleportDelay)
                {
                    SwitchBehavior(teleport);
                }
            }
        }

        /// <summary>
        /// Snaps both points to their nearest graph nodes and only asks whether those nodes are
        /// connected; no path is built. A missing node on either end counts as unreachable.
        /// </summary>
        private bool PathToTargetPoint(Vector3 thisPoint, Vector3 targetPoint)
        {
            GraphNode startNode = AstarPath.active.GetNearest(thisPoint).node;
            GraphNode targetNode = AstarPath.active.GetNearest(targetPoint).node;

            if (startNode == null || targetNode == null)
            {
                return false;
            }

            return PathUtilities.IsPathPossible(startNode, targetNode);
        }

        /// <summary>
        /// The first call starts the timer; later calls teleport once it is done and reset it for
        /// the next time.
        /// </summary>
        private void HandleTeleport()
        {
            if (teleportTimer.isActive)
            {
                if (teleportTimer.Done())
                {
                    teleportTimer.Reset();
                    SwitchBehavior(teleport);
                }
            }
            else
            {
                teleportTimer.Start(false);
            }
        }

        /// <summary>
        /// A routine that checks whether the player is cheesing the AI.
        /// </summary>
        IEnumerator<float> _CheckPlayerCheesing()
        {
            while (true)
            {
                Vector3 targetPoint = new Vector3(target.position.x, transform.position.y, target.position.z);

                if (Vector3.Distance(transform.position, targetPoint) <= cheeseDistance && !PathToTargetPoint(transform.position, targetPoint))
                {
                    cheeseTimer += Time.deltaTime;
                }
                else
                {
                    cheeseTimer -= Time.deltaTime;
                    cheeseTimer = Mathf.Max(cheeseTimer, 0f);
                }

                yield return Timing.WaitForOneFrame;
            }
        }

        /// <summary>
        /// Holds the actor in place by aiming the pathfinder at its own position with zero speed.
        /// </summary>
        protected override void StopMoving()
        {
            _pathfinder.destination = transform.position;
            _pathfinder.maxSpeed = 0;
            _movingUnitAnimator.StopAnimating();
        }

        /// <summary>
        /// Starts at walk speed; MoveToAttackTarget picks walk or run from then on.
        /// </summary>
        protected void StartMoving()
        {
            _pathfinder.destination = target.transform.position;
            _pathfinder.maxSpeed = _walkSpeed;
            _movingUnitAnimator.PlayState("walking");
        }
        #endregion

        #region Attack
        /// <summary>
        /// Only stops and plays the strike; damage comes later from OnAttackAnimationDamageEvent,
        /// and WhileAttacking ends the behavior after the recovery time.
        /// </summary>
        private void OnAttackBegin()
        {
            attackRecoverTimeCount = 0f;
            StopMoving();
            AttackTarget();
        }

        /// <summary>
        /// Runs as the begin hook of instaTeleport. It puts the actor one unit in front of the
        /// player and forces an instakill that skips the range check. It then despawns if the
        /// player died, or goes back to hunting if not.
        /// </summary>
        private void Yeet()
        {
            Debug.Log("SCP106: YEETING");
            _teleportSound.Play();
            _yeetSound.Play();
            GameServices.musicController.StopCue(musicChaseID);
            // 106 is placed one unit in front of the player.
            transform.position = target.transform.position + target.transform.forward;
            DoInstakill(true);
            cheeseTimer = 0f;

            if (Engine.player.IsDead)
            {
                SwitchBehavior(despawn);
            }
            else
            {
                SwitchBehavior(hunt);
            }
        }

        private void EmptyBehaviorLoop()
        {

        }

        private void WhileAttacking()
        {
            attackRecoverTimeCount += Time.deltaTime;
            if (attackRecoverTimeCount >= _attackRecoveryTime)
            {
                SwitchBehavior(hunt);
            }
        }
        /// <summary>
        /// Turns off the strike's corrosion printer in case the attack ends before
        /// _PrintAttackCorrosion does.
        /// </summary>
        private void OnAttackEnd()
        {
            if (attackCorrosionPrinter.enabled)
            {
                attackCorrosionPrinter.enabled = false;
            }
        }
        #endregion

        #region Despawn
        /// <summary>
        /// Before any spawn the actor is hidden at once. After one, a throwaway object places the
        /// despawn sound where the actor stood; Destroy only takes effect at the end of the frame,
        /// so the object still exists when Play is called. The trap listener from OnSpawnBegin is
        /// removed, and hiding waits for the despawn clip to end. lastSpawnTime is stamped in both
        /// cases.
        /// </summary>
        private void OnDespawnBegin()
        {
            if (!hasSpawned)
            {
                HideEntityOnDespawn();
            }
            else
            {
                GameObject despawnSource = new GameObject("despawnSource");
                despawnSource.transform.position = transform.position;
                _despawnSound.Play(despawnSource);
                Destroy(despawnSource);

                _breathingSound.Stop();
                GameServices.musicController.StopCue(musicChaseID, true);
                Messenger.RemoveListener<SpawnWall>(GameEvents.SCP106TrapTriggered, TrapWallTriggered);

                AnimancerState despawnAnim = _animancer.Play(_despawnAnimation);
                despawnAnim.Events.OnEnd += OnDespawnAnimationEvent;
                Messenger.Broadcast(GameEvents.ChaseSequenceEnd);
            }

            _roamingEntity.Despawn();
            _mainCollider.enabled = false;

            if (initialized)
            {
                StopMoving();
            }

            lastSpawnTime = Time.time;
        }
        /// <summary>
        /// Readies the actor for the next spawn: health, gravity, collider and corrosion printers
        /// come back here, while the renderers return in SpawnIn.
        /// </summary>
        private void OnDespawnEnd()
        {
            _health = 100000;
            _pathfinder.gravity = PROJECT_GRAVITY;
            _mainCollider.enabled = true;

            foreach (Printer printer in corrosionPrinters)
            {
                printer.enabled = true;
            }
        }
        /// <summary>
        /// Checks every frame while despawned, so a spawn follows as soon as the roaming entity
        /// allows one.
        /// </summary>
        private void WhileDespawned()
        {
            if (_roamingEntity.canSpawn)
            {
                SwitchBehavior(spawn);
            }
        }
        /// <summary>
        /// Called when the despawn clip ends; the hasSpawned check matches the branch that added
        /// it.
        /// </summary>
        private void OnDespawnAnimationEvent()
        {
            if (hasSpawned)
            {
                HideEntityOnDespawn();
            }
        }
        /// <summary>
        /// Parks the actor at height 9999 with no gravity, collider, renderers or corrosion
        /// printers, and puts the default music back for the next spawn.
        /// </summary>
        private void HideEntityOnDespawn()
        {
            _mainCollider.enabled = false;
            _pathfinder.gravity = NO_GRAVITY;
            StopRendering();

            musicToPlay = music106;

            foreach (Printer printer in corrosionPrinters)
            {
                printer.enabled = false;
            }

            transform.position = new Vector3(0f, 9999f, 0f);
        }
        #endregion

        /// <summary>
        /// Checks distance from attackPoint first, using the extended reach when asked. It then
        /// casts from attackPoint, toward the target as seen from the actor's root, against all
        /// layers while ignoring triggers. The target counts as reachable when nothing is hit
        /// within that distance or the first hit is the target itself.
        /// </summary>
        private bool CanAttackTarget(bool extended)
        {
            float dist = extended ? _attackDistance + attackReach : _attackDistance;
            float d = Vector3.Distance(attackPoint.position, target.position);
            if (d > dist)
            {
                return false;
            }
            Ray ray = new Ray(attackPoint.position, target.position - transform.position);
            RaycastHit raycastHit;
            return !Physics.Raycast(ray, out raycastHit, d, -1, QueryTriggerInteraction.Ignore) || raycastHit.transform.gameObject == target.gameObject;
        }

        /// <summary>
        /// The recharge window runs from the end of the last cannon behavior, or from the spawn if
        /// the cannon has not fired since.
        /// </summary>
        private bool ShouldFireCorrosionWave()
        {
            bool recharge = (Time.time - timeCorrosionLastFired) >= corrosionWaveRechargeTime;
            float dist = Vector3.Distance(transform.position, target.position);
            bool inRange = dist >= minCannonDistance && dist <= maxCannonDistance;

            // corrosionWaveChance (0.25 by default) is the share of the 100 whole-number rolls
            // 0..99 that fire the wave.
            return recharge && inRange && UnityEngine.Random.Range(0, 100) < corrosionWaveChance * 100;
        }

        /// <summary>
        /// The strike only plays when the target has a damage receiver that is alive and can be
        /// attacked; otherwise the behavior just runs out its recovery time.
        /// </summary>
        private void AttackTarget()
        {
            IDamageReceiver damageReceiver = target.GetComponent<IDamageReceiver>();

            if (damageReceiver != null && !damageReceiver.IsDead && damageReceiver.CanBeAttacked)
            {
                _animancer.Play(_attackAnimation, 0f, FadeMode.FromStart);
                _attackSound.Play();
                _movingUnitAnimator.StopAnimating();
            }
        }
        private void DoInstakill(bool forceDeath)
        {
            DealDamage(true, forceDeath);
        }

        /// <summary>
        /// Regular hits need the target within extended reach, while forceDeath skips that check.
        /// An instakill also stops the breathing loop first.
        /// </summary>
        private void DealDamage(bool instakill = false, bool forceDeath = false)
        {
            if (CanAttackTarget(true) || forceDeath)
            {
                IDamageReceiver damageReceiver = target.GetComponent<IDamageReceiver>();

                if (instakill)
                {
                    _breathingSound.Stop();
                    damageReceiver.InstaKill(_attackerData);
                }
                else
                {
                    float dmg = UnityEngine.Random.Range(_minAttackDamage, _maxAttackDamage);
                    damageReceiver.Attack(dmg, _attackerData);
                }
            }
        }

        /// <summary>
        /// Handles the player-death message by stopping and despawning, then disables the
        /// component, which makes OnDisable call Despawn as well; the guard there turns that second
        /// call into a no-op.
        /// </summary>
        private void OnPlayerDeath(AttackerData attackerData)
        {
            StopMoving();
            if (currentBehavior != despawn)
            {
                SwitchBehavior(despawn);
            }

            enabled = false;
        }

        /// <summary>
        /// The damage is truncated to an int, so 12.9 removes 12.
        /// </summary>
        public void Attack(float damage, AttackerData data)
        {
            _health -= (int)damage;
        }

        /// <summary>
        /// Sends the actor to the despawn behavior rather than destroying it.
        /// </summary>
        public void InstaKill(AttackerData data)
        {
            Debug.Log("SCP-106 has been killed.");
            Despawn();
        }

        public override void Despawn()
        {
            if (currentBehavior != despawn)
            {
                SwitchBehavior(despawn);
            }
        }

        private void OnDisable()
        {
            Despawn();
        }

        #region Spawning
        /// <summary>
        /// Ignored while hunting; from any other behavior, including despawn or attack, it restarts
        /// the spawn.
        /// </summary>
        public override void Spawn()
        {
            if (currentBehavior != hunt)
            {
                SwitchBehavior(spawn);
            }
        }

        /// <summary>
        /// The params are only stored when the request is accepted, so a request made during a hunt
        /// is dropped whole.
        /// </summary>
        public override void SpawnWithParams(EntitySpawnParams spawnParams)
        {
            if (currentBehavior != hunt)
            {
                nextSpawnParams = spawnParams;
                SwitchBehavior(spawn);
            }
        }

        /// <summary>
        /// Sets the player as target and starts listening for trap walls until the next despawn.
        /// Params give a fixed spawn point and, optionally, their music; otherwise a random node
        /// near the player is used, and finding none reports a failed spawn and despawns.
        /// </summary>
        private void OnSpawnBegin()
        {
            target = Engine.player.transform;

            hasSpawned = true;

            Messenger.AddListener<SpawnWall>(GameEvents.SCP106TrapTriggered, TrapWallTriggered);

            Vector3 spawnPos;

            if (nextSpawnParams != null)
            {
                spawnPos = nextSpawnParams.spawnLocation.position;

                if (nextSpawnParams.playMusic)
                {
                    musicToPlay = nextSpawnParams.musicClip;
                }

                nextSpawnParams = null;
            }
            else
            {
                GraphNode node = GetNodeToSpawnAt(Engine.player.transform.position);

                if (node == null)
                {
                    Debug.LogWarning("Error, could not find a grid for SCP106 to spawn on.");
                    _roamingEntity.FailedToSpawn();
                    SwitchBehavior(despawn);
                    return;
                }

                spawnPos = node.RandomPointOnSurface();
            }

            SpawnIn(spawnPos);
            _spawnSound.Play();
        }

        /// <summary>
        /// Puts the animated child back at the root's origin before moving, shows the actor, resets
        /// despawnChance and the alive and cannon clocks, and hands control to hunting when the
        /// spawn clip ends.
        /// </summary>
        private void SpawnIn(Vector3 position)
        {
            _roamingEntity.Spawn();

            _animancer.transform.localPosition = Vector3.zero;

            transform.position = position;

            AnimancerState spawnAnim = _animancer.Play(_spawnAnimation);
            spawnCorrosionPrinter.enabled = true;
            StartRendering();
            despawnChance = 0;
            timeAttackBegan = Time.time;
            timeCorrosionLastFired = Time.time;

            GameServices.musicController.PlayCue(musicChaseID, musicToPlay);
            _breathingSound.Play();

            spawnAnim.Events.OnEnd += OnSpawnAnimationEnd;
            lastSpawnTime = Time.time;

            Messenger.Broadcast(GameEvents.ChaseSequenceBegin);
        }

        /// <summary>
        /// Picks a random walkable node from the player's graph inside the box around pos; a null
        /// result means none was found, and callers treat it as a failed spawn or teleport.
        /// </summary>
        private GraphNode GetNodeToSpawnAt(Vector3 pos, float maxDistanceFromPlayer = 6f)
        {
            // The search box is 12 by 3 by 12 units centred on the player. Bounds takes full size,
            // so the reach is 6 units each way horizontally and 1.5 vertically.
            Vector3 spawnBounds = new Vector3(maxDistanceFromPlayer * 2, 3f, maxDistanceFromPlayer * 2);

            return GALRANIA.Utils.PathfindingUtilities.GetRandomWalkableNode(Engine.world.currentMap.GetMapService<GALRANIA.WorldGen.PathfindingGridService>().playerGraph.GetNodesInRegion(new Bounds(pos, spawnBounds)));
        }

        /// <summary>
        /// Keeps the node's random horizontal point but replaces its height with the terrain
        /// height, queried from the player's current height.
        /// </summary>
        private Vector3 GetSpawnFloorPos(GraphNode node)
        {
            Vector3 spawnPos = node.RandomPointOnSurface();

            spawnPos.y = GALRANIA.Utils.Utilities.GetTerrainHeightAtPos(Engine.player.transform.position.y, spawnPos);

            return spawnPos;
        }

        private void WhileSpawning()
        {
        }

        /// <summary>
        /// Called when the spawn clip ends; stops the spawn corrosion, switches to idle and begins
        /// the hunt.
        /// </summary>
        private void OnSpawnAnimationEnd()
        {
            spawnCorrosionPrinter.enabled = false;

            _animancer.Play(_idleAnimation);
            SwitchBehavior(hunt);
        }
        private void OnSpawnEnd()
        {
        }
        #endregion

        #region Teleport
        /// <summary>
        /// Prefers the nearest spawn wall of the player's current location and otherwise a floor
        /// node near the player. With neither, it despawns before despawnChance is raised.
        /// </summary>
        private void OnTeleportBegin()
        {
            StopMoving();

            WorldGen.ILocation currentLocation = Engine.world.currentMap.GetPlayerLocationService().playerLocation;

            List<SpawnWall> playerWalls = currentLocation != null ? currentLocation.spawnWalls : new List<SpawnWall>();

            if (playerWalls.Count > 0)
            {
                TeleportToWall(GetClosestWall(playerWalls));
            }
            else
            {
                GraphNode node = GetNodeToSpawnAt(Engine.player.transform.position);
                if (node == null)
                {
                    Debug.LogWarning("SCP106: Cannot find a node to teleport to");
                    SwitchBehavior(despawn);
                    return;
                }
                TeleportToFloorSpot(node);
            }

            despawnChance += 5;
        }

        /// <summary>
        /// Linear scan by distance from the player's feet; on a tie the earlier wall is kept. The
        /// caller makes sure the list is not empty.
        /// </summary>
        private SpawnWall GetClosestWall(List<SpawnWall> walls)
        {
            SpawnWall closestWall = walls[0];

            if (walls.Count > 1)
            {
                for (int i = 1; i < walls.Count; i++)
                {
                    if (Vector3.Distance(GALRANIA.Utils.Utilities.GetPlayerFootPosition(), closestWall.transform.position) > Vector3.Distance(GALRANIA.Utils.Utilities.GetPlayerFootPosition(), walls[i].transform.position))
                    {
                        closestWall = walls[i];
                    }
                }
            }

            return closestWall;
        }

        /// <summary>
        /// The capsule diameter is handed to the wall so the spawn position accounts for the
        /// actor's width. Only yaw is taken from the wall. A roll of 36 to 99 plays the laugh,
        /// which is 64 chances in 100.
        /// </summary>
        private void TeleportToWall(SpawnWall spawnWall)
        {
            Debug.Log("SCP106: Teleporting to a wall");
            _breathingSound.SetParameter("106_teleport", 1f, false);
            CapsuleCollider capsule = _mainCollider as CapsuleCollider;
            float diameter = capsule.radius * 2f;
            transform.position = spawnWall.GetSpawnPos(diameter);
            float rot = spawnWall.GetSpawnAngle();
            Vector3 newRot = new Vector3(0, rot, 0);

            Quaternion transformRot = transform.rotation;
            transformRot.eulerAngles = newRot;

            transform.rotation = transformRot;

            if (UnityEngine.Random.Range(0, 100) > 35)
            {
                _laughSound.Play();
            }
            _teleportSound.Play();

            AnimancerState teleportAnim = _animancer.Play(_wallTeleportAnimation, 0.5f, FadeMode.FixedSpeed);

            Debug.Log("SCP106: Wall teleport initated at " + Time.time);
            teleportAnim.Events.OnEnd += OnTeleportAnimationEnd;
        }

        /// <summary>
        /// The clip starts from the beginning at full weight before the actor moves, so the floor
        /// teleport animation plays from its first frame at the new spot.
        /// </summary>
        private void TeleportToFloorSpot(GraphNode node)
        {
            Debug.Log("SCP106: Teleporting to floor spot");
            _breathingSound.SetParameter("106_teleport", 1f, false);
            AnimancerState teleportAnim = _animancer.Play(_floorTeleportAnimation, 0f, FadeMode.FromStart);
            teleportAnim.Weight = 1f;
            transform.position = GetSpawnFloorPos(node);

            teleportAnim.Events.OnEnd += OnTeleportAnimationEnd;

            _teleportSound.Play();
        }

        private void WhileTeleporting()
        {
        }

        /// <summary>
        /// Next(100) gives 0 to 99 and the test is inclusive, so a despawnChance of 0 still
        /// succeeds 1 time in 100, and 5 succeeds 6 times in 100.
        /// </summary>
        private bool CalculateChanceToDespawn()
        {
            return new System.Random().Next(100) <= despawnChance;
        }

        public void DebugTeleport()
        {
            if (currentBehavior != teleport)
            {
                SwitchBehavior(teleport);
            }
        }

        /// <summary>
        /// Ends both the normal teleport and the trap teleport by returning to the hunt.
        /// </summary>
        private void OnTeleportAnimationEnd()
        {
            Debug.Log("Teleport animation ended at " + Time.time);
            SwitchBehavior(hunt);
        }

        /// <summary>
        /// Reacts only while hunting. The actor is held in place while the trap wall teleport
        /// plays.
        /// </summary>
        private void TrapWallTriggered(SpawnWall wall)
        {
            if (currentBehavior != hunt)
            {
                return;
            }

            SwitchBehavior(trapTeleport);
            StopMoving();
            TeleportToWall(wall);
        }
        #endregion

        /// <summary>
        /// Writes the despawn timer's progress under the same key that Initialize reads back.
        /// </summary>
        public void Save(ES3File cachedFile)
        {
            SCP106TimerData dat = new SCP106TimerData
            {
                timeTicked = despawnTimer.timer.timeTicked,
                duration = despawnTimer.timer.duration
            };

            cachedFile.Save(timerSaveKey, dat);
        }

        #region Animation Events
        /// <summary>
        /// Called by the strike clip's animation event; the decal is printed by a coroutine so the
        /// printer can stay on for a few frames.
        /// </summary>
        public void OnAttackAnimationCorrosionEvent()
        {
            Timing.RunCoroutine(_PrintAttackCorrosion());
        }

        /// <summary>
        /// Keeps the strike's corrosion printer enabled for two frames, then turns it off again.
        /// </summary>
        IEnumerator<float> _PrintAttackCorrosion()
        {
            if (!attackCorrosionPrinter.enabled)
            {
                attackCorrosionPrinter.enabled = true;
            }

            yield return Timing.WaitForOneFrame;
            yield return Timing.WaitForOneFrame;

            attackCorrosionPrinter.enabled = false;
        }

        /// <summary>
        /// Called by the strike clip's animation event at the moment of impact; the range is
        /// checked again here with the extended reach.
        /// </summary>
        public void OnAttackAnimationDamageEvent()
        {
            DealDamage();
        }

        #endregion

        #endregion
    }
}
