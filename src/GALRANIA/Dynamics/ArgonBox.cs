/*
 * Runs a canister-swap puzzle box through its states: depleted canister removed, new canister
 * inserted, pressurized, unlocked and opened. An action on the tank receiver, the screen or the
 * handle sets a transitional state and plays an animation. When that animation's state exits,
 * HandleAnimatorStateExit sets the settled state and turns the right interactions back on. Every
 * assignment to currentState is written to the save cache, and OnChunkLoaded restores it through
 * SetInitialState. Pressurizing waits for the chamber door to close, then tweens
 * pressurizationAmount from its current value to 1 over 12.5 seconds, raising onPressureChange on
 * every step.
 */
using System.Collections.Generic;
using GALRANIA.Audio;
using GALRANIA.Interactables;
using GALRANIA.Streaming;
using DG.Tweening;
using MEC;
using UnityEngine;

namespace GALRANIA.Dynamics
{
    public delegate void ArgonCanisterInsertedEvent();
    public delegate void PressurizationBeginEvent();
    public delegate void PressurizationEndEvent();
    /// <summary>
    /// normalizedPressure is the current pressurizationAmount, which the tween moves from its
    /// current value (0 unless already set) up to maxPressurizationAmount (1).
    /// </summary>
    public delegate void PressureChangeEvent(float normalizedPressure);
    public delegate void ArgonBoxDoorOpenEvent();

    public class ArgonBox : SimpleStreamableObject
    {
        /// <summary>
        /// Key in the game saver's cached file under which the settled box state is stored.
        /// </summary>
        private const string SAVE_KEY = "ArgonBoxState";

        [SerializeField]
        private ItemSwapper _argonTankReceiver;

        [SerializeField]
        private InteractableScreen _argonScreen;

        [SerializeField]
        private ActionDrivenClickable _openHandle;

        [SerializeField]
        private Animator _boxAnimator;

        [SerializeField]
        private SECTR_Member _doorMember;

        [SerializeField]
        private Door _chamberDoor;

        private AnimatorNotifier animatorNotifier;

        private CoroutineHandle pressurizeRoutine;
        private CoroutineHandle openRoutine;

        public ArgonBoxState currentState
        {
            get
            {
                return __currentState;
            }
            private set
            {
                __currentState = value;
                
                // If we write the current state out while these states are active, we need adjust
                // to their final state, which requires behavior stemming from outside this script

                var stateToSave = __currentState;

                // Transitional states are saved as the state they lead to, so a reload never
                // resumes half-way through an animation. For example, Pressurizing is saved as
                // Pressurized, which skips the tween after loading. Opening is saved as Unlocked
                // rather than Open, so the handle is usable again after a reload.
                switch (__currentState)
                {
                    case ArgonBoxState.RemovingDepletedCanister:
                        stateToSave = ArgonBoxState.NoCanister;
                        break;
                    case ArgonBoxState.InsertingCanister:
                        stateToSave = ArgonBoxState.ReadyToPressurize;
                        break;
                    case ArgonBoxState.Pressurizing:
                        stateToSave = ArgonBoxState.Pressurized;
                        break;
                    case ArgonBoxState.Unlocking:
                        stateToSave = ArgonBoxState.Unlocked;
                        break;
                    case ArgonBoxState.Opening:
                        stateToSave = ArgonBoxState.Unlocked;
                        break;
                }
                
                GameServices.gameSaver.cachedFile.Save(SAVE_KEY, stateToSave);
            }
        }
        /// <summary>
        /// Backing field, serialized so a starting state can be set in the inspector.
        /// SetInitialState writes it directly, which avoids saving again what was just loaded.
        /// </summary>
        [SerializeField] private ArgonBoxState __currentState;

        /// <summary>
        /// Set true while a state animation or the pressurization runs, and cleared when the
        /// settled state is reached.
        /// </summary>
        private bool isChangingState;

        private float maxPressurizationAmount = 1.0f;
        [Range(0.0f, 1.0f)]
        [Tooltip("How pressurized the box is between 0 and 1")]
        private float _pressurizationAmount;

        /// <summary>
        /// Each write raises onPressureChange, including every tween step, so a handler must be
        /// attached before pressurizing starts.
        /// </summary>
        public float pressurizationAmount
        {
            get
            {
                return _pressurizationAmount;
            }
            private set
            {
                _pressurizationAmount = value;
                onPressureChange(_pressurizationAmount);
            }
        }
        
        [Space]
        [SerializeField]
        private SoundEventData _idleLoop;
        [SerializeField]
        private SoundEventData _pressurizeSound;
        [SerializeField]
        private SoundEventData _disconnectTankSound;
        [SerializeField]
        private SoundEventData _connectTankSound;
        [SerializeField]
        private SoundEventData _unlockDoorSound;
        [SerializeField]
        private SoundEventData _doorOpenSound;

        public ArgonCanisterInsertedEvent onArgonCanisterInserted;
        public PressurizationBeginEvent onPressurizationBegin;
        public PressurizationEndEvent onPressurizationEnd;
        public PressureChangeEvent onPressureChange;
        public ArgonBoxDoorOpenEvent onArgonBoxDoorOpen;

        /// <summary>
        /// Starts the idle sound loop each time the box is streamed in.
        /// </summary>
        public override void OnStreamableEnable(IStreamableParent parent)
        {
            _idleLoop.Play();
        }

        /// <summary>
        /// The handlers are hooked up before SetInitialState runs. After a load, the receiver, the
        /// handle and the animator notifier can then advance the restored state.
        /// </summary>
        public override void OnChunkLoaded()
        {
            _argonTankReceiver.onOldItemRemoved += OnDepletedCanisterRemove;
            _argonTankReceiver.onNewItemInserted += OnArgonCanInserted;
            _openHandle.Register(OpenArgonBox);

            // The AnimatorNotifier is a behaviour on the animator controller. Its state-exit
            // callback is the only place where animations complete a transition.
            animatorNotifier = _boxAnimator.GetBehaviour<AnimatorNotifier>();
            animatorNotifier.onStateExit += HandleAnimatorStateExit;

            SetInitialState();
        }

        /// <summary>
        /// With a save, the interactions are limited to the saved state and the animator is posed
        /// at the end of that state. For example, a saved Pressurized disables the handle, marks
        /// the receiver HasSwappedItems and locks it, then plays "CanisterInserted". Without a
        /// save, only the handle is disabled and the serialized starting state is kept.
        /// </summary>
        private void SetInitialState()
        {
            if (GameServices.gameSaver.cachedFile.KeyExists(SAVE_KEY))
            {
                __currentState = GameServices.gameSaver.cachedFile.Load<ArgonBoxState>(SAVE_KEY);

                if (currentState != ArgonBoxState.Unlocked)
                {
                    _openHandle.DisableInteraction();
                }

                if (currentState == ArgonBoxState.Open)
                {
                    _argonScreen.DisableInteraction();
                }

                // NoCanister empties the receiver. DepletedCanister leaves the receiver as
                // configured so it can still be used. Every other state has a fresh canister in
                // place, so the receiver is marked swapped and locked.
                if (currentState == ArgonBoxState.NoCanister)
                {
                    _argonTankReceiver.SetState(ItemSwapperState.Empty);
                }
                else if (currentState != ArgonBoxState.DepletedCanister)
                {
                    _argonTankReceiver.SetState(ItemSwapperState.HasSwappedItems);
                    _argonTankReceiver.DisableInteraction();
                }

                // Only settled states reach this switch, because the setter never saves a
                // transitional one. Anything else is logged as unhandled.
                switch (currentState)
                {
                    // We don't play an animation here because we are setting it to !interactable
                    // We expect the player to interact with it and then advance the state
                    case ArgonBoxState.DepletedCanister:
                        break;
                    case ArgonBoxState.NoCanister:
                        _boxAnimator.Play("CanisterRemoved");
                        break;
                    case ArgonBoxState.ReadyToPressurize:
                    case ArgonBoxState.Pressurized:
                        _boxAnimator.Play("CanisterInserted");
                        break;
                    case ArgonBoxState.Unlocked:
                        _boxAnimator.Play("Unlocked");
                        break;
                    case ArgonBoxState.Open:
                        _boxAnimator.Play("Opened");
                        break;
                    default:
                        Debug.LogError("ArgonBox: No handler for state: '" + currentState);
                        break;
                }
            }
            else
            {
                _openHandle.DisableInteraction();
            }
        }

        /// <summary>
        /// Completion is keyed on the exits of RemoveCanister and CloseCage, which differ from the
        /// states started by DoStateAnimation (OpenCage, InsertCanister). The controller must
        /// therefore pass through these named states, or the box stays in its transitional state.
        /// </summary>
        private void HandleAnimatorStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Arrived at end node
            if (stateInfo.IsName("RemoveCanister"))
            {
                SetStateAfterAnimation(ArgonBoxState.NoCanister);
                OnDepletedCanisterAnimationFinish();
            }
            // Arrived at beginning node
            else if (stateInfo.IsName("CloseCage"))
            {
                SetStateAfterAnimation(ArgonBoxState.ReadyToPressurize);
                onArgonCanisterInserted();
                _argonScreen.EnableInteraction();
            }
            else if (stateInfo.IsName("Unlocking"))
            {
                SetStateAfterAnimation(ArgonBoxState.Unlocked);
                _openHandle.EnableInteraction();
            }
            else if (stateInfo.IsName("Opening"))
            {
                SetStateAfterAnimation(ArgonBoxState.Open);
                onArgonBoxDoorOpen();
                // Set to Always when opening starts, and back to Static once the door has stopped
                // moving.
                _doorMember.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Static;
            }
        }

        /// <summary>
        /// Subscribed to the receiver's onOldItemRemoved. Both the receiver and the screen stay
        /// locked until the RemoveCanister state exits.
        /// </summary>
        public void OnDepletedCanisterRemove()
        {
            currentState = ArgonBoxState.RemovingDepletedCanister;
            DoStateAnimation("OpenCage");
            
            _argonTankReceiver.DisableInteraction();
            _argonScreen.DisableInteraction();
            
            _disconnectTankSound.Play();
        }

        /// <summary>
        /// Runs from the RemoveCanister exit, so a new canister can be inserted and the screen used
        /// again.
        /// </summary>
        private void OnDepletedCanisterAnimationFinish()
        {
            _argonTankReceiver.EnableInteraction();
            _argonScreen.EnableInteraction();
        }

        /// <summary>
        /// Subscribed to the receiver's onNewItemInserted. The screen is re-enabled when CloseCage
        /// exits.
        /// </summary>
        public void OnArgonCanInserted()
        {
            currentState = ArgonBoxState.InsertingCanister;
            DoStateAnimation("InsertCanister");

            _argonScreen.DisableInteraction();

            _connectTankSound.Play();
        }

        /// <summary>
        /// Only ReadyToPressurize starts the coroutine. The state changes to Pressurizing at once,
        /// so repeated calls are ignored.
        /// </summary>
        public void TryToPressurize()
        {
            if (currentState == ArgonBoxState.ReadyToPressurize)
            {
                currentState = ArgonBoxState.Pressurizing;
                Timing.RunCoroutine(_Pressurize());
            }
        }

        /// <summary>
        /// Only a fully pressurized box unlocks. The handle is enabled when the Unlocking state
        /// exits.
        /// </summary>
        public void TryToUnlock()
        {
            if (currentState == ArgonBoxState.Pressurized)
            {
                currentState = ArgonBoxState.Unlocking;
                DoStateAnimation("Unlocking");

                _unlockDoorSound.Play();
            }
        }

        /// <summary>
        /// No state check is made here. The method relies on the handle being enabled only in
        /// Unlocked.
        /// </summary>
        private void OpenArgonBox()
        {
            currentState = ArgonBoxState.Opening;
            DoStateAnimation("Opening");
            _openHandle.DisableInteraction();
            
            _doorOpenSound.Play();
            
            _argonScreen.DisableInteraction();

            _doorMember.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Always;
        }

        private void DoStateAnimation(string animationName)
        {
            _boxAnimator.Play(animationName);
            isChangingState = true;
        }

        private void SetStateAfterAnimation(ArgonBoxState statePostAnimation)
        {
            currentState = statePostAnimation;

            isChangingState = false;
        }

        /// <summary>
        /// Waits one frame, then keeps waiting while the chamber door is open, and only then starts
        /// the tween. The coroutine ends as soon as the tween is created, and the OnComplete
        /// callback finishes the state change.
        /// </summary>
        private IEnumerator<float> _Pressurize()
        {
            isChangingState = true;

            onPressurizationBegin();
            
            yield return Timing.WaitForOneFrame;

            while (_chamberDoor.IsOpen)
            {
                yield return Timing.WaitForOneFrame;
            }
            
            float pressurizationTime = 12.5f;

            _pressurizeSound.Play();

            // InQuint makes the pressure rise slowly at first and sharply at the end. Half-way, at
            // 6.25 s, the value is 0.5^5 ≈ 0.031.
            DOTween.To(() => pressurizationAmount, x => pressurizationAmount = x, maxPressurizationAmount, pressurizationTime)
                   .SetEase(Ease.InQuint)
                   .OnComplete(delegate 
                   {
                       currentState = ArgonBoxState.Pressurized;

                       onPressurizationEnd();

                       isChangingState = false;
                   }
                );
        }
    }
}
