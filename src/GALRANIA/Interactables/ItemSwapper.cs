/*
 * Lets the player swap one item for another in a slot. While the slot is in HasItemToTake, a click
 * picks the old item up and, one frame later, marks the slot Empty. While it is Empty, a click
 * consumes the required new item from the player's inventory, disables further interaction and
 * fires onNewItemInserted; without the item, a hint is shown instead. GetInteractionData picks the
 * prompt that matches the current state.
 */
using UnityEngine;
using GALRANIA.Interactables.Components;
using GALRANIA.Messages;
using MEC;
using System.Collections.Generic;

namespace GALRANIA.Interactables
{
    public class ItemSwapper : ClickableObject
    {
        [SerializeField]
        private ItemReference _oldItem;
        public ItemReference oldItem => _oldItem;

        [SerializeField]
        private ItemReference _newItem;
        public ItemReference newItem => _newItem;

        [SerializeField]
        private InteractionData _newItemInteractionData;

        [SerializeField]
        [Tooltip("Display this text when you are missing an item")]
        private HintMessageReference _missingItemHint;

        private InteractionData __oldInteractionData;
        /// <summary>
        /// Built lazily on first use and then cached. The label text comes from the old item's name
        /// in the item database, so the database must be ready before the prompt is first needed.
        /// </summary>
        private InteractionData oldInteractionData
        {
            get
            {
                if(__oldInteractionData == null)
                {                    
                    __oldInteractionData = new InteractionData("Remove item", GameServices.assetCaches.databaseStore.itemDatabase.GetItem(_oldItem).itemName);
                }

                return __oldInteractionData;
            }
        }

        public ItemRemovedAction onOldItemRemoved;
        public ItemInsertedAction onNewItemInserted;

        [SerializeField]
        private ItemSwapperState _currentState;
        public ItemSwapperState currentState => _currentState;

        /// <summary>
        /// True from a successful pickup until the coroutine marks the slot Empty. This stops a
        /// second click in that gap from picking up the item again.
        /// </summary>
        private bool removingItem = false;

        public override void OnClick()
        {
            base.OnClick();

            if(removingItem)
            {
                return;
            }

            if(_currentState == ItemSwapperState.HasItemToTake)
            {
                RemoveItem();                
            }
            else if(_currentState == ItemSwapperState.Empty)
            {
                TryToTakeItem();
            }            
        }

        private void RemoveItem()
        {
            // Nothing changes unless the pickup reports success, so a refused pickup leaves the
            // slot in HasItemToTake and clickable.
            if(GameServices.pickupFactory.GetItem(_oldItem).OnPickup())
            {
                removingItem = true;
                onOldItemRemoved.Invoke();
                Timing.RunCoroutine(_OnItemRemoved());
            }                                           
        }

        /// <summary>
        /// In MEC, yielding float.NegativeInfinity waits one frame, so the state turns Empty on the
        /// next frame rather than during the click that removed the item.
        /// </summary>
        private IEnumerator<float> _OnItemRemoved()
        {
            yield return float.NegativeInfinity;

            _currentState = ItemSwapperState.Empty;
            removingItem = false;
                        
        }

        /// <summary>
        /// On success one instance of the required item is used up. Interaction is disabled, so the
        /// slot cannot be clicked again.
        /// </summary>
        private void TryToTakeItem()
        {
            if(Engine.player.items.HasItem(_newItem))
            {
                Engine.player.items.RemoveInstanceOfItem(_newItem);
                DisableInteraction();
                onNewItemInserted.Invoke();
            }
            else
            {
                var hint = GameServices.assetCaches.databaseStore.hintMessageDatabase.GetMessage(_missingItemHint);
                GameServices.ui.hud.hintDisplay.DisplayMessage(hint);
            }
        }               

        /// <summary>
        /// Sets the state directly, with no pickup, event or interaction change. Use it to restore
        /// or script a slot's state.
        /// </summary>
        public void SetState(ItemSwapperState state)
        {
            _currentState = state;
        }

        public override InteractionData GetInteractionData()
        {
            if(_currentState == ItemSwapperState.HasItemToTake)
            {
                return oldInteractionData;
            }
            else if(_currentState == ItemSwapperState.Empty)
            {
                return _newItemInteractionData;
            }

            // Any state other than HasItemToTake or Empty has no prompt.
            return null;
        }        
    }
}
