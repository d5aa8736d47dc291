/*
 * Runs a roaming AI that moves between three behaviors: wander, commune and attack. Wander walks
 * to random points until communeTimer is done, and then switches to commune. Commune stands still
 * for communeDuration and then goes back to wander. The player entering the trigger sphere during
 * commune, being inside it when commune begins, or touching the body switches to attack. Attack
 * chases the player at run speed, runs the AttackTarget coroutine when close enough, and returns
 * to commune once DoDamage finds the receiver dead. The trigger callbacks and OnCommuneBegin share
 * playerInCommuneRange.
 */
using System.Collections;
using Pathfinding;
using UnityEngine;
using GALRANIA.Timers;
using GALRANIA.Messages;
using GALRANIA.Utils;
using GALRANIA.Audio;


namespace GALRANIA.AI
{
    public class SCP1499 : AIActor
    {
        #region parameters
        /// <summary>
        /// Attack compares this against the distance from this transform to the target, while
        /// damageDistance is measured from attackPoint instead.
        /// </summary>
        public float attackDistance = 2.5f;
        public float damageDistance = 3.5f;
        public float attackCooldown = 1f;
        public int attackDamage = 10;
        [SerializeField]
        private float walkSpeed = 2;
        [SerializeField]
        private float runSpeed = 3;
        /// <summary>
        /// Initialize copies this into the trigger sphere's radius, so it sets how close the player
        /// must be to count as in commune range.
        /// </summary>
        public float attackTriggerDistance = 7f;
        [SerializeField]
        private AttackerData _attackerData;
        #endregion
        public SphereCollider attackTriggerCollider;
        public Transform attackPoint;
        /// <summary>
        /// Wander asks for a new random point only when no request is pending and the agent has
        /// arrived or has no path, so a walk in progress is not replaced every frame.
        /// </summary>
        protected bool canGetNewPath
        {
            get
            {
                return !_pathfinder.pathPending && (_pathfinder.reachedEndOfPath || !_pathfinder.hasPath);
            }
        }

        [SerializeField] private AIPath _pathfinder;
        [SerializeField] private Animator animator;
        float currentSpeed;
        AIBehavior wander;
        AIBehavior attack;
        AIBehavior commune;
        RandomVariableBehaviorTimer communeTimer;
        VariableBehaviorTimer communeDuration;

        string currentAnimation;
        /// <summary>
        /// The trigger enter callback sets this outside commune, and trigger exit or a kill in
        /// DoDamage clears it; OnCommuneBegin reads it to go straight to attack.
        /// </summary>
        bool playerInCommuneRange;
        /// <summary>
        /// Stays true while AttackTarget runs, so Attack neither starts a second coroutine nor
        /// chases during a swing.
        /// </summary>
        bool isAttacking;
        WaitForSeconds attackCooldownWait;
        WaitForSeconds attackAnimationWait;
        WaitForSeconds afterAttackWait;

        [SerializeField] SoundEventData _damageSound;
        protected override void Initialize()
        {
            currentSpeed = walkSpeed;
            attackCooldownWait = new WaitForSeconds(0.25f);
            attackAnimationWait = new WaitForSeconds(27f / 16f);
            afterAttackWait = new WaitForSeconds(9f / 16f);

            // Forcing trigger mode makes the sphere raise OnTriggerEnter and OnTriggerExit rather
            // than physical collisions.
            attackTriggerCollider.isTrigger = true;
            attackTriggerCollider.radius = attackTriggerDistance;
            BehaviorActions wanderBehavior = new BehaviorActions();
            wanderBehavior.behavior = Wander;
            wanderBehavior.onBegin = OnWanderBegin;
            wanderBehavior.onEnd = OnWanderEnd;
            wander = new AIBehavior("SCP-1499-1 wander", wanderBehavior);

            BehaviorActions attackBehavior = new BehaviorActions();
            attackBehavior.behavior = Attack;
            attackBehavior.onBegin = OnAttackBegin;
            attack = new AIBehavior("SCP-1499-1 attack", attackBehavior);

            BehaviorActions communeBehavior = new BehaviorActions();
            communeBehavior.behavior = Commune;
            communeBehavior.onBegin = OnCommuneBegin;
            communeBehavior.onEnd = OnCommuneEnd;
            commune = new AIBehavior("SCP-1499-1 commune", communeBehavior);

            // Both timers are built before SwitchBehavior(wander) because OnWanderBegin starts
            // communeTimer at once.
            communeTimer = new RandomVariableBehaviorTimer("Commune Timer", 12f, 7f, 18f, 25, gameObject);
            communeDuration = new VariableBehaviorTimer("Commune Duration", 12f, 8f, 15f, gameObject);
            // Keeps the duration idle until OnCommuneBegin starts it.
            communeDuration.StopAndReset();

            SwitchBehavior(wander);
        }

        void OnWanderBegin()
        {
            animator.SetBool("startCommune", false);
            animator.SetBool("startWander", true);
            // Cleared so no stale target is kept while wandering; OnAttackBegin assigns the player
            // again.
            target = null;
            currentSpeed = walkSpeed;
            StartMoving();
            communeTimer.Start();
        }

        void Wander()
        {
            if (communeTimer.Done())
            {
                communeTimer.Reset();
                SwitchBehavior(commune);
            }
            else if (canGetNewPath)
            {
                PathfindingUtilities.WanderToRandomPoint(_pathfinder, transform, 15f, 50f);
            }

        }

        void StartMoving()
        {
            // Only restores maxSpeed from currentSpeed, which StopMoving zeroed; the destination
            // is set elsewhere.
            _pathfinder.maxSpeed = currentSpeed;
        }

        void OnWanderEnd()
        {
            StopMoving();
        }

        void Attack()
        {
            // Called every frame. In range and idle, it starts a swing; out of range and idle, it
            // chases; while a swing runs, it does nothing.
            if (CanAttackTarget() && !isAttacking)
            {
                animator.SetBool("startChasing", false);
                StartCoroutine(AttackTarget());
            }
            else if (!isAttacking)
            {
                animator.SetBool("startChasing", true);
                StartMoving();
                this.MoveToTarget();
            }
        }

        void OnAttackBegin()
        {
            target = Engine.player.transform;
            animator.SetBool("startWander", false);
            animator.SetBool("startChasing", true);
            // currentSpeed is set too, so later StartMoving calls in Attack keep run speed instead
            // of dropping back to walk speed.
            _pathfinder.maxSpeed = runSpeed;
            currentSpeed = runSpeed;
        }

        void OnCommuneBegin()
        {
            animator.SetBool("startWander", false);
            animator.SetBool("startChasing", false);
            StopMoving();
            communeTimer.StopAndReset();

            // If the player is already inside the sphere, commune turns into attack at once and
            // communeDuration is never started.
            if (playerInCommuneRange)
                SwitchBehavior(attack);
            else
            {
                animator.SetBool("startCommune", true);
                communeDuration.Start();
            }
        }

        void OnCommuneEnd()
        {
            animator.SetBool("startCommune", false);
        }

        void Commune()
        {
            if (communeDuration.Done())
            {
                communeDuration.StopAndReset();
                SwitchBehavior(wander);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.CheckColliderLayer("Player"))
            {
                // Only during commune does entering the sphere start an attack; in wander it is
                // only remembered.
                if (currentBehavior == commune)
                    SwitchBehavior(attack);
                else
                    playerInCommuneRange = true;
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.CheckColliderLayer("Player"))
            {
                playerInCommuneRange = false;
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            if (collision.CheckCollisionLayer("Player"))
            {
                // Physical contact with the player forces attack from wander or commune.
                if (currentBehavior != attack)
                {
                    Debug.Log("Switching to attack mode");
                    SwitchBehavior(attack);
                }
            }
        }

        bool CanAttackTarget()
        {
            return Vector3.Distance(transform.position, target.position) < attackDistance;
        }

        bool CanDamageTarget()
        {
            return Vector3.Distance(attackPoint.position, target.position) < damageDistance;
        }

        /// <summary>
        /// Sets the flags and stops, then waits each frame until layer 0 is in the "Attack" state,
        /// then waits that state's length. For example, a 1.5 s clip keeps isAttacking true for
        /// about 1.5 s after the state begins.
        /// </summary>
        IEnumerator AttackTarget()
        {
            isAttacking = true;
            animator.SetBool("attackTarget", true);
            StopMoving();
            while (!animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
                yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
            animator.SetBool("attackTarget", false);
            isAttacking = false;
        }

        void DoDamage()
        {
            // Damage lands only when attackPoint is within damageDistance. The death check runs
            // even on a miss; it clears playerInCommuneRange so that OnCommuneBegin does not
            // switch straight back to attack.
            IDamageReceiver damageReceiver = target.GetComponent<IDamageReceiver>();
            if (CanDamageTarget())
            {
                _damageSound.Play(gameObject);
                damageReceiver.Attack(attackDamage, _attackerData);
            }
            if (damageReceiver.IsDead)
            {
                playerInCommuneRange = false;
                SwitchBehavior(commune);
            }
        }

        void MoveToTarget()
        {
            _pathfinder.destination = target.position;
        }

        protected override void StopMoving()
        {
            // Stopping means pointing the destination at the current position and zeroing speed;
            // StartMoving restores only the speed.
            _pathfinder.destination = transform.position;
            _pathfinder.maxSpeed = 0;
        }

        void OnDisable()
        {
            // Disabling the actor resets it to wander, so it comes back wandering.
            if (currentBehavior != wander)
                SwitchBehavior(wander);
        }
        public override void Spawn()
        {

        }
        public override void Despawn()
        {
        }

        public override void SpawnWithParams(EntitySpawnParams spawnParams)
        {
        }
    }

}
