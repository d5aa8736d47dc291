/*
 * Holds a document that the player takes by clicking. The click hands the referenced item to its
 * pickup logic and, if the item is accepted, plays the holder's animation and optional sound. When
 * the animation ends, the holder is marked open, the document model is hidden, interaction is
 * disabled and the open flag is saved. On each streaming enable the saved flag is read back, and
 * an open holder goes straight to its open state, so the document can be taken only once.
 */
using GALRANIA.Animations;
using GALRANIA.Audio;
using GALRANIA.Items;
using GALRANIA.Streaming;
using UnityEngine;

namespace GALRANIA.Interactables
{
    [RequireComponent(typeof(SerializedIDComponent))]
    public class DocumentHolder : MonoBehaviour, IStreamableObject
    {
        [SerializeField]
        private ClickableObject _clickableObject;
        [SerializeField]
        private bool _hasSound;
        [SerializeField]
        private SoundEventData _sound;

        [SerializeField]
        private Animancer.AnimancerComponent _controller;
        [SerializeField]
        private AnimationData _animation;

        [SerializeField]
        private bool _hasOpenAnimation;
        [SerializeField]
        protected AnimationData _openAnimation;

        [SerializeField]
        private GameObject _documentPrefab;
        [SerializeField]
        private ItemReference _documentReference;

        private bool isAnimating;
        private bool isOpen;

        [SerializeField]
        private SerializedIDComponent _serializedID;

        /// <summary>
        /// For example, an id of "abc" gives the key "abc_DocumentHolder".
        /// </summary>
        private string SAVE_KEY => string.Format("{0}_DocumentHolder", _serializedID.id);

        public void OnFirstLoad(IStreamableParent parent)
        {
        }

        public void OnStreamableEnable(IStreamableParent parent)
        {
            _clickableObject.onClick += OnClick;
            // false is passed as the default value for this key.
            isOpen = GameServices.gameSaver.cachedFile.Load(SAVE_KEY, false);
            if (isOpen)
                OnOpen();
        }

        public void OnStreamableDisable()
        {
            // The clickable may already be destroyed when streaming disables this holder.
            if (_clickableObject != null)
                _clickableObject.onClick -= OnClick;

        }


        private void OnClick()
        {
            PlayAnimation();
        }

        private void OnAnimationComplete()
        {
            isAnimating = false;
            isOpen = true;
            OnOpen();
            // Persisting the flag lets a later enable skip straight to OnOpen.
            GameServices.gameSaver.cachedFile.Save<bool>(SAVE_KEY, isOpen);

        }

        private void OnOpen()
        {
            _clickableObject.DisableInteraction();
            _documentPrefab.SetActive(false);

            if (_hasOpenAnimation)
            {
                // The open clip is played without the speed or end event used for the take
                // animation.
                _controller.Play(_openAnimation.clip);
            }

        }

        private void PlayAnimation()
        {
            if (!isAnimating && !isOpen)
            {
                Item document = GameServices.assetCaches.databaseStore.itemDatabase.GetItem(_documentReference);
                bool isPickup = document.OnPickup();
                // A refused pickup ends the click here, and interaction stays enabled so the
                // player can try again.
                if (!isPickup)
                    return;
                isAnimating = true;
                // Interaction is turned off at once, so no second pickup can start before the
                // animation ends.
                _clickableObject.DisableInteraction();
                Animancer.AnimancerState state = _controller.Play(_animation.clip);
                state.Speed = _animation.speed;
                state.Events.OnEnd += OnAnimationComplete;
                if (_hasSound)
                {
                    _sound.Play();
                }
            }
        }

    }
}
