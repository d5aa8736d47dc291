/*
 * Drives an actor with an idle behavior and an attack behavior, playing clips through Animancer.
 * Idle builds up idleWalkChance to take short random walks, and otherwise plays a fidget clip when
 * timeBetweenDynamicIdles is done; DynamicIdleComplete goes back to the static idle. The actor
 * turns hostile through SetHostile, which starts attack at run speed. Attack chases the player
 * until within 2 units, then plays one of two attack clips at random. The attack methods test the
 * hands' distance to deal damage, and AttackAnimationEnd resumes the aggressive walk. The glasses
 * methods switch the collider on and off, and irritationNotifier broadcasts the start and end of
 * player contact.
 */
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Timers;
using GALRANIA.Utils;
using Pathfinding;
using Animancer;
using UnityEngine;


namespace GALRANIA.AI
{
	public class SCP178Entity : AIActor
	{
		#region parameters
		[SerializeField] float _walkSpeed = 1.5f;
		[SerializeField] float _runSpeed = 3;
		/// <summary>
		/// State names passed to _movingUnitAnimator.PlayState for idle walking and for the
		/// aggressive walk.
		/// </summary>
		[SerializeField]
		private string idleStateName = "idle", aggressiveStateName = "aggressive";
		#endregion

		#region Attackers
		[SerializeField] AttackerData _attackerData;
		[SerializeField] AIPath _pathfinder;
		[SerializeField] Seeker _pathseeker;
		#endregion

		#region Animators
		[SerializeField] AnimancerComponent _animator;
		[SerializeField] MovingUnitAnimator _movingUnitAnimator;
		[SerializeField] AnimationClip _staticIdle;
		[SerializeField] AnimationClip _fidgetIdle;
		[SerializeField] AnimationClip _walk;
		[SerializeField] AnimationClip _horizontalAttack;
		[SerializeField] AnimationClip _verticalAttack;
		[SerializeField] Collider _collider;
		#endregion

		#region Behaviors
		AIBehavior idleBehavior;
		AIBehavior attackBehavior;
		bool isExamining;
		#endregion

		#region Attacking
		[SerializeField] Transform leftHandTransform, rightHandTransform;
		#endregion

		#region Events
		[SerializeField] InstanceEventTrigger irritationNotifier;
		#endregion

		[SerializeField] SoundEventData slashSound;
		bool isWalkingToIdleSpot;
		/// <summary>
		/// Each idle frame adds deltaTime times 1 or 2, since integer Random.Range excludes its
		/// maximum. It reaches the walk threshold of 5 after about 2.5 to 5 s without interruption.
		/// </summary>
		float idleWalkChance;
		protected bool canGetNewPath
		{
			get
			{
				return !_pathfinder.pathPending && (_pathfinder.reachedEndOfPath || !_pathfinder.hasPath);
			}
		}
		/// <summary>
		/// doingDynamicIdle runs from DoDynamicIdle until DynamicIdleComplete and holds IdleUpdate
		/// still in the meantime.
		/// </summary>
		bool doingDynamicIdle, doingIdleWalk;
		/// <summary>
		/// True from Attack until AttackAnimationEnd or OnAttackResume; while it is set,
		/// WhileAttacking only faces the target.
		/// </summary>
		bool animatingAttack;
		bool hasSpottedPlayer;

		#region Time Variables
		VariableBehaviorTimer timeBetweenDynamicIdles;
		#endregion
		public override void Spawn()
		{
		}

		void OnDisable()
		{
			// Only the attack behavior is paused on disable, and OnEnable resumes it;
			// OnAttackResume then clears a swing left unfinished.
			if (currentBehavior == attackBehavior)
				attackBehavior.Pause();
		}

		void OnEnable()
		{
			if (currentBehavior == attackBehavior)
				attackBehavior.Resume();
		}

		void OnDestroy()
		{
		}

		protected override void Initialize()
		{
			// Created before SwitchBehavior(idleBehavior) because OnIdleBegin starts it.
			timeBetweenDynamicIdles = new VariableBehaviorTimer("Time between dynamic idles", 5, 5, 15, this.gameObject);
			irritationNotifier.Register(OnPlayerInteractBegin, OnPlayerInteractEnd);

			BehaviorActions idleActions = new BehaviorActions();
			idleActions.behavior = IdleUpdate;
			idleActions.onBegin = OnIdleBegin;
			idleActions.onEnd = OnIdleEnd;
			idleBehavior = new AIBehavior("178 idle", idleActions);

			BehaviorActions attackActions = new BehaviorActions();
			attackActions.onBegin = OnAttackBegin;
			attackActions.behavior = WhileAttacking;
			attackActions.onEnd = OnAttackEnd;
			attackActions.onResume = OnAttackResume;

			attackBehavior = new AIBehavior("178 attack", attackActions);
			SwitchBehavior(idleBehavior);
		}

		void OnIdleBegin()
		{
			timeBetweenDynamicIdles.Start();
		}

		void OnIdleEnd()
		{
			timeBetweenDynamicIdles.StopAndReset();
		}

		void IdleUpdate()
		{
			idleWalkChance += Time.deltaTime * Random.Range(1, 3);
			// While fidgeting or following a path, both the timer and the walk chance restart, so
			// the next walk or fidget needs a full new interval.
			if (doingDynamicIdle || !canGetNewPath)
			{
				timeBetweenDynamicIdles.Reset();
				idleWalkChance = 0;
				return;
			}
			else if (idleWalkChance >= 5)
			{
				idleWalkChance = 0;
				_pathfinder.destination = PathfindingUtilities.PickRandomPoint(transform, 4f);
				// Requests the path at once rather than waiting for the pathfinder's own repath.
				_pathfinder.SearchPath();
				_movingUnitAnimator.PlayState(idleStateName);
			}
			else
			{
				if (timeBetweenDynamicIdles.Done())
				{
					_movingUnitAnimator.StopAnimating();
					timeBetweenDynamicIdles.Reset();
					DoDynamicIdle();

				}
			}
		}

		void DoDynamicIdle()
		{
			_animator.Play(_fidgetIdle);
			doingDynamicIdle = true;
			// Stopped for the duration of the fidget; DynamicIdleComplete starts it again.
			timeBetweenDynamicIdles.StopAndReset();
		}

		void DynamicIdleComplete()
		{
			doingDynamicIdle = false;
			timeBetweenDynamicIdles.Start();
			_animator.Play(_staticIdle);
		}

		void CheckIfShouldStopExamining()
		{
		}

		void ExamineIdleComplete()
		{
		}



		public void OnPlayerEquipGlasses()
		{
			_collider.enabled = true;
		}

		public void OnPlayerUnequipGlasses()
		{
			_collider.enabled = false;
		}

		public void SetHostile()
		{
			// Disabling the notifier ends the contact broadcasts once the actor is hostile.
			this.irritationNotifier.enabled = false;
			SwitchBehavior(attackBehavior);
			_pathfinder.maxSpeed = _runSpeed;
		}

		void OnPlayerInteractBegin(Collider coll)
		{
			Messenger.Broadcast(SCPEvents.begin178Collision);
		}

		void OnPlayerInteractEnd(Collider coll)
		{
			Messenger.Broadcast(SCPEvents.end178Collision);
		}

		void OnAttackBegin()
		{
			target = Engine.player.transform;
			DoAggressiveWalk();
		}

		void WhileAttacking()
		{
			// Example: at 2.5 units it chases at run speed; at 1.8 units it stops and starts a
			// swing.
			if (animatingAttack)
			{
				LookAtTarget(target);
				return;
			}
			if (Vector3.Distance(target.position, transform.position) > 2) { 
				MoveToTarget(_runSpeed); 
			}
			else 
			{ 
				StopMoving(); 
				Attack(); 
			}
		}

		void OnAttackEnd()
		{
			_movingUnitAnimator.PlayState(aggressiveStateName);
		}

		void OnAttackResume()
		{
			animatingAttack = false;
			DoAggressiveWalk();
		}

		void Attack()
		{
			StopMoving();
			_movingUnitAnimator.StopAnimating();
			// Integer Range(0, 2) yields 0 or 1, so each clip has an even chance.
			int attackType = UnityEngine.Random.Range(0, 2);
			if (attackType == 0)
				_animator.Play(_horizontalAttack);
			else if (attackType == 1)
				_animator.Play(_verticalAttack);
			animatingAttack = true;
		}

		void MoveToTarget(float speed)
		{
			// Called each frame while out of range, so the destination follows the moving target.
			_pathfinder.destination = target.position;
			_pathfinder.maxSpeed = speed;
		}

		protected override void StopMoving()
		{
			_pathfinder.destination = transform.position;
			_pathfinder.maxSpeed = 0;
		}

		void DoHorizontalAttack()
		{
			IDamageReceiver damageReceiver = target.GetComponent<IDamageReceiver>();

			if (target == null || damageReceiver == null || !damageReceiver.CanBeAttacked) return;

			// Either hand within 2 units lands a hit for 10 to 19 damage, because the upper bound
			// is excluded.
			if (Vector3.Distance(leftHandTransform.position, target.position) < 2 || Vector3.Distance(rightHandTransform.position, target.position) < 2)
				DealDamage(damageReceiver, UnityEngine.Random.Range(10, 20));
		}

		void DoVerticalAttack()
		{
			IDamageReceiver damageReceiver = target.GetComponent<IDamageReceiver>();

			if (target == null || damageReceiver == null || !damageReceiver.CanBeAttacked) return;

			// Only the left hand counts for this swing, which deals 20 to 29 damage.
			if (Vector3.Distance(leftHandTransform.position, target.position) < 2)
				DealDamage(damageReceiver, UnityEngine.Random.Range(20, 30));
		}

		void DealDamage(IDamageReceiver damageReceiver, int damageAmount)
		{
			Debug.Log("SCP178-1 is dealing damage");
			damageReceiver.Attack(damageAmount, _attackerData);
			// The slash sound plays on the player object rather than on this actor.
			slashSound.Play(Engine.player.gameObject, true);
		}

		void AttackAnimationEnd()
		{
			// Clearing the flag lets WhileAttacking chase or swing again on the next frame.
			animatingAttack = false;
			DoAggressiveWalk();
		}

		void DoAggressiveWalk()
		{
			_movingUnitAnimator.PlayState(aggressiveStateName);
		}

		public override void SpawnWithParams(EntitySpawnParams spawnParams)
		{
		}

		public override void Despawn()
		{
		}

	}
}
