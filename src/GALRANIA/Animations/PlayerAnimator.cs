/*
 * Positions the first-person arms and camera rig each frame, drives the headbob, and plays
 * cutscenes on the arms and camera animators. Message listeners registered in Awake turn the
 * camera animator off during pause, an open PDA, dragging, screen zoom and cluster loading, and
 * turn it back on only when the tracked flags are all clear. _state gates this: in moving state
 * the rig follows the collider and inhibitors apply, and in cutscene or disabled state they are
 * ignored. A cutscene runs StartAnimating, then PlayAnimation, then StopAnimating once both
 * animators head into CutsceneOut.
 */
using MEC;
using DG.Tweening;
using UnityEngine;
using GALRANIA.Messages;
using GALRANIA.UI;
using GALRANIA.WorldGen;
using GALRANIA.Interactables;
using System.Runtime.ExceptionServices;
using System;
using System.Collections.Generic;
using TMPro;

namespace GALRANIA.Animations
{
    public class PlayerAnimator : MonoBehaviour
    {
        public Transform cameraBone => _cameraBone;
        /// <summary>
        /// True between StartAnimating and StopAnimating, and both methods use it to ignore
        /// repeated calls.
        /// </summary>
        public bool animating { get; private set; }
        /// <summary>
        /// Set only while the camera bone tweens back from a zoomed screen, and cleared when that
        /// tween completes.
        /// </summary>
        public bool animatingCameraRotation { get; private set; }

        [SerializeField] private Transform _rigRoot;
        [SerializeField] private Animator _cameraAnimator;
        [SerializeField] private Transform _cameraBone;
        [SerializeField] private Animator _handsAnimator;
        [SerializeField] private PlayerCamera _playerCamera;
        [SerializeField] private SkinnedMeshRenderer _armsMesh;
        [SerializeField] [Tooltip("The distance between the top of the collider and the camera bone during normal movement. NOTE: must be correct or cutscenes will break shit")]
	    private float playerHeadOffset = 0.108458f; //How much higher the camera is above the top of the player collider.
        /// <summary>
        /// Distance from the collider top up to fullHeight, for example 2.3 - 1.8 = 0.5 for a 1.8
        /// high collider.
        /// </summary>
        private float totalOffset => fullHeight - Engine.player.Mover.Height;

        public void Look(Quaternion direction)
        {
            _playerCamera.transform.localRotation = direction;
        }


        /// <summary>
        /// Inhibitor flags checked by TryToEnableCameraAnimator, each set by its begin message and
        /// cleared by the matching end message. Pause has no flag, so unpausing re-enables the
        /// animator whenever these are clear.
        /// </summary>
        private bool playerDragging;
        private bool playerInteractingWithScreen;
        private bool pdaOpen;
        private bool clusterLoading;

        /// <summary>
        /// moving lets the rig follow the collider and lets inhibitors act, StartAnimating sets
        /// cutscene, and player death sets disabled, which blocks inhibitors from enabling or
        /// disabling the camera animator.
        /// </summary>
        PlayerAnimationState _state = PlayerAnimationState.moving;

        float fullHeight = 2.3f;

        /// <summary>
        /// Handle of the coroutine that waits for the current cutscene to end, used by
        /// CancelCutscene.
        /// </summary>
        private MEC.CoroutineHandle currentCutsceneRoutine;

        private void Awake()
        {
            Messenger.AddListener(GameEvents.GamePaused, OnGamePause);
            Messenger.AddListener(GameEvents.GameUnpaused, OnGameUnpause);

            Messenger.AddListener(UIEvents.PDAOpened, OnPDAOpen);
            Messenger.AddListener(UIEvents.PDAClosed, OnPDAClose);

            Messenger.AddListener(GameEvents.OnInteractableDragBegin, OnInteractableDragBegin);
            Messenger.AddListener(GameEvents.OnInteractableDragEnd, OnInteractableDragEnd);

            Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);
        
            Messenger.AddListener<ZoomableObject>(GameEvents.OnInteractableZoomBegin, OnScreenInteractBegin);
            Messenger.AddListener(GameEvents.OnInteractableZoomExitButton, OnScreenInteractEnd);

            Messenger.AddListener<RadialGridClusterBuilder>(LoadEvents.ClusterLoadBegin, OnClusterLoadBegin);
            Messenger.AddListener(LoadEvents.ClusterLoadComplete, OnClusterLoadComplete);

            // The arms start on the PlayerArms layer; StartAnimating moves them to Default for the
            // cutscene and StopAnimating moves them back.
            _armsMesh.gameObject.layer = LayerMask.NameToLayer("PlayerArms");
        }

        private void LateUpdate()
        {
            if(_state == PlayerAnimationState.moving)
            {
            Vector3 posn = Vector3.zero;
            // The rig root drops by half the collider height plus totalOffset; with height 1.8 and
            // fullHeight 2.3 that is -(0.9 + 0.5) = -1.4, the same as -(fullHeight - height/2).
            posn.y -= (Engine.player.Mover.Height / 2 + totalOffset);
            _rigRoot.transform.localPosition = posn;

            // The headbob rate is horizontal speed over walk speed, capped at 1.75: 6 against a
            // walk speed of 4 gives 1.5, while 8 gives 2 and is clamped to 1.75.
            float headbobSpeed = Engine.player.Mover.horizontalSpeed / Engine.player.Mover.walkSpeed;
            headbobSpeed = Mathf.Clamp(headbobSpeed, 0, 1.75f);
            _cameraAnimator.SetFloat("headbobSpeed", headbobSpeed);
            }
        }

        #region Cutscene Inhibitors

        void OnGamePause()
        {
            DisableCameraAnimator();
        }

        void OnGameUnpause()
        {
            TryToEnableCameraAnimator();
        }

        void OnPDAOpen()
        {
            pdaOpen = true;
            DisableCameraAnimator();
        }

        void OnPDAClose()
        {
            pdaOpen = false;
            TryToEnableCameraAnimator();
        }

        void OnInteractableDragBegin()
        {
            DisableCameraAnimator();
            playerDragging = true;
        }

        void OnInteractableDragEnd()
        {
            playerDragging = false;
            TryToEnableCameraAnimator();
        }

        void OnScreenInteractBegin(ZoomableObject interactableScreen)
        {
            playerInteractingWithScreen = true;
            DisableCameraAnimator();
            // The bone's world pose before the tween is stored so OnScreenInteractEnd can tween
            // back to it.
            previousPos = cameraBone.position;
            previousRot = cameraBone.rotation.eulerAngles;
            // A running tween is killed without completing, so the new tween starts from wherever
            // the bone currently is.
            if (screenSequence != null && screenSequence.IsActive())
            {
                screenSequence.Kill(false);
            }
            screenSequence = DOTween.Sequence();
            // Joined tweens run together, so the position and rotation both reach the screen's
            // camera transform over one second under the sequence's OutCirc ease.
            screenSequence.Join(cameraBone.DOMove(interactableScreen.cameraTransform.position, 1));
            screenSequence.Join(cameraBone.DORotate(interactableScreen.cameraTransform.rotation.eulerAngles, 1));
            screenSequence.SetEase(Ease.OutCirc);
        }

        DG.Tweening.Sequence screenSequence;
        Vector3 previousPos;
        Vector3 previousRot;

        void OnScreenInteractEnd()
        {
            if (screenSequence != null && screenSequence.IsActive())
            {
                screenSequence.Kill(false);
            }
            screenSequence = DOTween.Sequence();
            screenSequence.Join(cameraBone.DOMove(previousPos, 1));
            screenSequence.Join(cameraBone.DORotate(previousRot, 1));
            // playerInteractingWithScreen stays true until the return tween completes, so other
            // end messages cannot re-enable the camera animator while the bone is still moving
            // back.
            animatingCameraRotation = true;
            screenSequence.OnComplete(()=>{
                playerInteractingWithScreen = false;
                animatingCameraRotation = false;
                TryToEnableCameraAnimator();
            });
        }

        void OnClusterLoadBegin(RadialGridClusterBuilder clusterBuilder)
        {
            clusterLoading = true;
            DisableCameraAnimator();
        }

        void OnClusterLoadComplete()
        {
            clusterLoading = false;
            TryToEnableCameraAnimator();
        }

        #endregion

        void TryToEnableCameraAnimator()
        {
            // The state must be moving and every tracked flag must be clear; otherwise the
            // animator stays off until the last condition ends.
            if(_state == PlayerAnimationState.moving && !playerDragging && !playerInteractingWithScreen && !pdaOpen && !clusterLoading)
            {
                _cameraAnimator.enabled = true;
            }
        }

        void DisableCameraAnimator()
        {
            // Outside moving state the animator is left as it is, so inhibitor messages cannot
            // stop a cutscene's camera animation.
            if(_state == PlayerAnimationState.moving)
            {
                _cameraAnimator.enabled = false;
            }
        }

        void OnPlayerDeath(AttackerData attacker)
        {
            _state = PlayerAnimationState.disabled;
            // Zeroing headbobSpeed stops the bob, and LateUpdate no longer updates it because the
            // state has left moving.
            _cameraAnimator.SetFloat("headbobSpeed", 0f);
        }

        #region CutsceneController

    
        public void StartAnimating()
        {
            if (animating)
                return;
            animating = true;
            _armsMesh.enabled = true;
            _armsMesh.gameObject.layer = LayerMask.NameToLayer("Default");

            // The camera animator is forced on whatever the inhibitor flags say, and the rig is
            // snapped to its moving-state position before _state changes to cutscene, after which
            // LateUpdate stops moving it.
            _cameraAnimator.enabled = true;
        
            Vector3 posn = Vector3.zero;
            posn.y -= (Engine.player.Mover.Height / 2 + totalOffset);
            _rigRoot.transform.localPosition = posn;
            
            Messenger.Broadcast(GameEvents.OnPlayerAnimationBegin);

            _state = PlayerAnimationState.cutscene;
        }

        public void StopAnimating()
        {
            if (!animating)
                return;
            animating = false;
            _armsMesh.enabled = false;
            _armsMesh.gameObject.layer = LayerMask.NameToLayer("PlayerArms");

            // StopAnimating does not touch the camera animator's enabled state; it stays as the
            // cutscene left it until an inhibitor message arrives.
            _state = PlayerAnimationState.moving;

            Messenger.Broadcast(GameEvents.OnPlayerAnimationEnd);
        }

        public void PlaySingleCutscene(PlayerAnimation cutscene, Action onComplete)
        {
            // onComplete runs after StopAnimating, so the player is back in moving state by the
            // time the caller continues.
            StartAnimating();
            PlayAnimation(cutscene, ()=> {
                StopAnimating();
                onComplete();
            });
        }

        public void PlayAnimation(PlayerAnimation cutscene, Action onComplete)
        {
            Debug.Log("Playing a cutscene");

            if (cutscene.hasArmsAnimation)
            {
            _handsAnimator.Play(cutscene.armsStateName);
            }

            if ( cutscene.hasCameraAnimation)
            {
                _cameraAnimator.Play(cutscene.cameraStateName);
            }

            if (cutscene.hasFoley)
            {
                cutscene.foleySound.Play(null, true);
            }

            // The handle is kept for CancelCutscene; an asset with neither animation finishes as
            // soon as the coroutine runs, because its loop condition is already false.
            currentCutsceneRoutine = Timing.RunCoroutine(_WaitForCutsceneCompletion(cutscene, onComplete));
        }

        IEnumerator<float> _WaitForCutsceneCompletion(PlayerAnimation cutscene, Action onComplete)
        {
            // A part with no animation counts as finished from the start.
            bool handsAnimationComplete = !cutscene.hasArmsAnimation ? true : false;
            bool cameraAnimationComplete = !cutscene.hasCameraAnimation ? true : false;
            while(!handsAnimationComplete || !cameraAnimationComplete)
            {
                // A part is finished when layer 0 is transitioning into a state named CutsceneOut,
                // so each cutscene state must lead there or this loop keeps polling every frame.
                if(!handsAnimationComplete && _handsAnimator.IsInTransition(0))
                {
                    if(_handsAnimator.GetNextAnimatorStateInfo(0).IsName("CutsceneOut"))
                    {
                        handsAnimationComplete = true;
                    }
                }
                if(!cameraAnimationComplete && _cameraAnimator.IsInTransition(0))
                {
                    if(_cameraAnimator.GetNextAnimatorStateInfo(0).IsName("CutsceneOut"))
                    {
                        cameraAnimationComplete = true;
                    }
                }
                yield return Timing.WaitForOneFrame;
            }
        
            // Handle what happens after the cutscene.
            onComplete();
        }

        public void FreezeAnimation()
        {
            // Speeds go to 0 and back to exactly 1, so any other speed set earlier on these
            // animators is not restored.
            _handsAnimator.speed = 0;
            _cameraAnimator.speed = 0;
        }

        public void UnfreezeAnimation()
        {
            _handsAnimator.speed = 1;
            _cameraAnimator.speed = 1;
        }

    public void CancelCutscene()
    {
        // Killing the routine means the onComplete passed to PlayAnimation never runs, so the
        // StopAnimating wrapped in by PlaySingleCutscene does not run either.
        if(currentCutsceneRoutine.IsRunning)
        {
            Timing.KillCoroutines(currentCutsceneRoutine);
        }
    }

    #endregion
}
}
