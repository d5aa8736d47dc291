/*
 * Dispenses an item on click, either through the item's own pickup logic or by spawning a pickup
 * near the player when that is refused. With _hasLimitedUse, the drop count is saved under an
 * ID-based key and restored when the chunk loads. Once the count reaches _numberOfUses, the
 * clickable is disabled and an optional depleted sound and clip play. Clicks are ignored while the
 * drop animation runs. Subclasses can veto drops through CanDropItem and react to the animation
 * through the begin and complete hooks.
 */
using GALRANIA.Animations;
using GALRANIA.Audio;
using GALRANIA.Items;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using UnityEngine;

namespace GALRANIA.Interactables
{
    [RequireComponent(typeof(SerializedIDComponent))]
    public class ItemDropper : SimpleStreamableObject
    {
        [SerializeField]
        protected ClickableObject _clickable;
        [SerializeField]
        protected bool _hasAnimation;
        [SerializeField]
        protected Animancer.AnimancerComponent _controller;
        [SerializeField]
        protected AnimationData _animation;
        [SerializeField]
        protected ItemReference _itemToDrop;
        [SerializeField]
        protected bool _hasSound;
        [SerializeField]
        protected SoundEventData _sound;

        [SerializeField]
        protected bool _hasLimitedUse;
        /// <summary>
        /// The limit is stored as a float. With a limit of 3, drops at counts 0, 1 and 2 go
        /// through, and the third raises itemsDropped to 3, which makes isDepleted true.
        /// </summary>
        [SerializeField, Range(1, 999)]
        private float _numberOfUses;
        [SerializeField]
        private bool _hasDepletedAnimation;
        [SerializeField]
        protected AnimationClip _depletedAnimation;
        [SerializeField]
        private bool _hasDepletedSound;
        [SerializeField]
        protected SoundEventData _depletedSound;

        public float numberOfUses => _numberOfUses;
        /// <summary>
        /// The count rises on every drop, but it is saved only when _hasLimitedUse is set.
        /// </summary>
        private float itemsDropped;
        protected bool isDropping;

        [SerializeField]
        private SerializedIDComponent _id;

        private Animancer.AnimancerState dropAnimationState;

        private bool isDepleted => (_hasLimitedUse && itemsDropped >= _numberOfUses);

        private string SAVE_KEY => string.Format("ItemDropper_{0}_itemsDropped", _id.id);


        public override void OnChunkLoaded()
        {
            _clickable.onClick += OnClicked;

            if (_hasLimitedUse)
                itemsDropped = GameServices.gameSaver.cachedFile.Load(SAVE_KEY, itemsDropped);

            // A depleted dropper is disabled again on every chunk load.
            if (isDepleted)
                OnItemDepletion();
        }

        private void OnClicked()
        {
            if (isDropping)
                return;
            DropItem();
        }

        private void OnAnimationComplete()
        {
            isDropping = false;
            this.OnItemDropAnimationComplete();
        }

        private void DropItem()
        {
            if (isDepleted)
                return;
            // A veto returns before anything is counted, so a refused drop uses none of the limit.
            if(!CanDropItem())
                return;

            Item item = GameServices.assetCaches.databaseStore.itemDatabase.GetItem(_itemToDrop);
            // When OnPickup returns false, a pickup actor is spawned at a spot by the player;
            // otherwise the item's pickup sound plays as a one-shot at the world origin.
            if (!item.OnPickup())
            {
                GameObject obj = GameServices.pickupFactory.CreateActor(item, null);
                obj.transform.position = Utilities.GetSpotToSpawnAt(Engine.player.transform, true);
            }
            else
            {
                FMODUnity.RuntimeManager.PlayOneShot(item.pickupAudio, Vector3.zero);
            }

            itemsDropped++;
            if (_hasLimitedUse)
                GameServices.gameSaver.cachedFile.Save<float>(SAVE_KEY, itemsDropped);

            // The drop that causes depletion skips the normal sound and drop animation, and only
            // the depletion path runs.
            if (isDepleted)
            {
                OnItemDepletion();
            }
            else
            {
                if (_hasSound)
                    _sound.Play(this.gameObject);

                if (_hasAnimation)
                {
                    // isDropping stays true until the clip's OnEnd calls OnAnimationComplete;
                    // without an animation, clicks are never blocked.
                    isDropping = true;
                    if(dropAnimationState != null)
                        dropAnimationState.Stop();
                    dropAnimationState = _controller.Play(_animation.clip);
                    dropAnimationState.Speed = _animation.speed;
                    dropAnimationState.Events.OnEnd += OnAnimationComplete;
                    OnItemDropAnimationBegin();
                }
            }
        }

        private void OnItemDepletion()
        {
            _clickable.DisableInteraction();
            if (_hasDepletedAnimation)
                PlayDeletedAnimation();
        }

        private void PlayDeletedAnimation()
        {
            if (_hasDepletedSound)
                _depletedSound.Play(this.gameObject);
            // The depleted clip plays only when _hasAnimation is set as well as
            // _hasDepletedAnimation.
            if (_hasAnimation)
                _controller.Play(_depletedAnimation);
        }

        /// <summary>
        /// By default every drop is allowed; an override that returns false makes a click do
        /// nothing.
        /// </summary>
        protected virtual bool CanDropItem()
        {
            return true;
        }

        protected virtual void OnItemDropAnimationBegin()
        {

        }

        protected virtual void OnItemDropAnimationComplete()
        {

        }

    }
}
