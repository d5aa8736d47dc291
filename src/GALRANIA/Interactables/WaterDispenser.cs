using UnityEngine;
using GALRANIA.Streaming;

namespace GALRANIA.Interactables
{
    /// <summary>
    /// An item dropper that charges one empty bottle per drop. CanDropItem removes the bottle when
    /// the player has one, and otherwise shows a hint and refuses. The canister object is shown
    /// only while the drop animation plays, and is hidden when the dispenser streams in.
    /// </summary>
    public class WaterDispenser : ItemDropper
    {
        [SerializeField]
        private GameObject _canister;

        [SerializeField]
        private ItemReference _emptyBottle;

        [SerializeField]
        private HintMessageReference hintMessage;

        /// <summary>
        /// The bottle is removed as part of the check, so a true result has already paid for the
        /// drop.
        /// </summary>
        protected override bool CanDropItem()
        {
            if(Engine.player.items.HasItem(_emptyBottle))
            {
                Engine.player.items.RemoveInstanceOfItem(_emptyBottle);
                return true;
            }

            var hint = GameServices.assetCaches.databaseStore.hintMessageDatabase.GetMessage(hintMessage);
            GameServices.ui.hud.hintDisplay.DisplayMessage(hint);            

            return false;      
        }

        protected override void OnItemDropAnimationBegin()
        {
            _canister.SetActive(true);
        }

        protected override void OnItemDropAnimationComplete()
        {
            _canister.SetActive(false);
        }

        /// <summary>
        /// Hides the canister on each stream-in, so it does not stay visible if streaming happened
        /// mid-animation.
        /// </summary>
        public override void OnStreamableEnable(IStreamableParent parent)
        {
            base.OnStreamableEnable(parent);

            _canister.SetActive(false);
        }


    }
}
