/*
 * A consumable inventory item that counts its uses and applies effects when consumed. Consuming
 * runs either a list of effect assets held by the item or a complex effect resolved through the
 * player's PlayerComplexEffects, which keeps one shared instance per ID. OnInstantiate and
 * HandleLoad give each non-complex instance its own clones of the template's effect assets, so
 * running effects never touches the shared templates. The use count travels through
 * ConsumableSaveData, not through HandleLoad.
 */
using System;
using System.Collections.Generic;
using GALRANIA.Audio;
using UnityEngine;
using UnityEngine.Serialization;

namespace GALRANIA.Items
{
    /// <summary>
    /// An item that can be consumed by the player for one or more effects.
    /// </summary>
    [Serializable]
    public class ConsumableItem : InventoryItem
    {
        /// <summary>
        /// When false the item counts as depleted after exactly one use, and maxUses and
        /// unlimitedUses are ignored.
        /// </summary>
        [SerializeField]
        private bool multiUse;

        /// <summary>
        /// Only read when multiUse is true and unlimitedUses is false; the inspector limits it to 2
        /// through 999.
        /// </summary>
        [SerializeField, Range(2, 999)]
        private int maxUses;

        [SerializeField]
        private bool unlimitedUses;

        [SerializeField]
        private ConsumeValidator validator;

        [SerializeField]
        private string _cantConsumeMessage = "You can't currently use this.";

        [SerializeField]
        private SoundEventData _consumeSound;

        [SerializeField]
        private List<EffectAction> consumeEffects;

        #region Cache

        /// <summary>
        /// Raised only by a successful ConsumeItem and restored by
        /// ConsumableSaveData.CreateInstance; HandleLoad does not copy it.
        /// </summary>
        private int timesUsed;

        public string cantConsumeMessage
        {
            get { return _cantConsumeMessage; }
        }

        public SoundEventData consumeSound
        {
            get { return _consumeSound; }
        }

        /// <summary>
        /// Example: multiUse with maxUses 3 gives 2 &lt; 3 after two uses, so not depleted, and 3
        /// &lt; 3 is false after the third, so depleted; a single-use item is depleted once
        /// timesUsed equals 1.
        /// </summary>
        public bool isDepleted
        {
            get
            {
                if (!multiUse)
                {
                    return (timesUsed == 1);
                }
                else
                {
                    if (unlimitedUses) return false;
                    else return !(timesUsed < maxUses);
                }
            }
        }

        #endregion

        /// <summary>
        /// Each read builds a new ConsumeAction and stores it in the base field, so the stored
        /// option is replaced on every access.
        /// </summary>
        public override ItemOption defaultItemOption
        {
            get
            {
                _defaultItemOption = new ConsumeAction();
                return _defaultItemOption;
            }
        }
        /// <summary>
        /// A new list is built on every read, so callers may change it freely; consume comes before
        /// drop.
        /// </summary>
        public override List<ItemOption> InventoryUseActions
        {
            get
            {
                return new List<ItemOption>()
                {
                new ConsumeAction(),
                new DropAction()
                };
            }
        }

        /// <summary>
        /// Returns true in every case, so ConsumeItem never takes its early false return.
        /// </summary>
        public bool CanConsume()
        {
            return true;
        }

        [SerializeField]
        private bool isComplex;

        /// <summary>
        /// Resolved on each use through the player's PlayerComplexEffects, so any state the effect
        /// keeps lives in that shared instance and not on this item.
        /// </summary>
        [SerializeField]
        private ComplexConsumableReference complexEffect;
        public bool ConsumeItem()
        {
            if (!CanConsume()) return false;

            // The complex path and the effect list are exclusive: a complex item never runs
            // consumeEffects, and a simple item runs each cloned effect in list order.
            if (isComplex)
            {
                Engine.player.playerComplexEffects.GetConsumableEffect(complexEffect).OnConsume();
            }
            else
            {
                for (int i = 0; i < consumeEffects.Count; i++)
                {
                    consumeEffects[i].Do();
                }
            }

            // The use is counted only after the effects have run.
            timesUsed++;
            return true;
        }

        public override string ItemTypeLabel()
        {
            return "Consumable";
        }

        /// <summary>
        /// Runs on each clone the item database hands out; replacing the list with fresh instances
        /// means Do acts on per-item copies.
        /// </summary>
        public override void OnInstantiate()
        {
            base.OnInstantiate();
            if (!isComplex)
            {
                //Clone all the effects in the consume list.
                List<EffectAction> clones = new List<EffectAction>();
                for (int i = 0; i < consumeEffects.Count; i++)
                {
                    clones.Add(UnityEngine.Object.Instantiate(consumeEffects[i]));
                }
                consumeEffects = clones;
            }
        }

        protected override void HandleLoad(Item defaultItem)
        {
            base.HandleLoad(defaultItem);
            ConsumableItem consumableDefault = defaultItem as ConsumableItem;
            // OnInstantiate runs before this copy, so the template's effect assets are cloned here
            // for non-complex items.
            consumeEffects = consumableDefault.consumeEffects;
            // For complex items the template's list reference is kept as is; ConsumeItem never
            // runs it on that path.
            if (!consumableDefault.isComplex)
            {
                consumeEffects = new List<EffectAction>();
                for (int i = 0; i < consumableDefault.consumeEffects.Count; i++)
                {
                    consumeEffects.Add(UnityEngine.Object.Instantiate(consumableDefault.consumeEffects[i]));
                }
            }
            // These settings come from the template, while timesUsed is left to the save data.
            _consumeSound = consumableDefault._consumeSound;
            complexEffect = consumableDefault.complexEffect;
            isComplex = consumableDefault.isComplex;
            maxUses = consumableDefault.maxUses;
            unlimitedUses = consumableDefault.unlimitedUses;
            multiUse = consumableDefault.multiUse;
        }

        public override Item.SaveData GetSaveData()
        {
            return new ConsumableSaveData(this);
        }

        /// <summary>
        /// Scripable save data that tracks what this item's state is.
        /// </summary>
        [Serializable]
        public class ConsumableSaveData : Item.SaveData
        {
            /// <summary>
            /// The only per-instance state this save data adds on top of the base item data.
            /// </summary>
            public int timesUsed;

            /// <summary>
            /// Parameterless constructor for building the object before its fields are filled.
            /// </summary>
            public ConsumableSaveData(){}

            /// <summary>
            /// The as cast gives null for an item that is not a ConsumableItem, so the read below
            /// would then throw.
            /// </summary>
            public ConsumableSaveData(Item item) : base(item)
            {
                timesUsed = (item as ConsumableItem).timesUsed;
            }

            /// <summary>
            /// Example: a three-use item saved after two uses comes back with timesUsed 2, so one
            /// use remains.
            /// </summary>
            public override Item CreateInstance()
            {
                Item item = base.CreateInstance();
                (item as ConsumableItem).timesUsed = timesUsed;
                return item;
            }
        }
    }
}
