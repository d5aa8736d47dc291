/*
 * A numeric stat modifier that holds an amount, a ModifierType, an optional id and one change
 * callback. The owning stat attaches the callback through OnModifierAdd and clears it through
 * OnModifierRemove. Every later write to amount calls that callback so the owner can recompute.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.Serialization;

    [Serializable]
    public class FloatModifier
    {
        public string id { get { return _id; } }
        public bool overrideExistingModifiers { get { return _overrideExistingModifiers; } }

        public ModifierType modifierType;

        [SerializeField]
        private float _amount;

        public float amount
        {
            get
            {
                return _amount;
            }
            set
            {
                // The new value is stored even if no callback is attached; in that case the change
                // is only logged as an error and no stat is updated.
                _amount = value;
                if (onModifierChange != null)
                {
                    onModifierChange(_amount);
                }
                else
                {
                    Debug.LogError("Error, float modifier type = "+ modifierType + ", value = "+_amount +" has no onChangeAction");
                }
                
            }
        }

        /// <summary>
        /// FormerlySerializedAs lets data serialized under the field name id load into _id.
        /// </summary>
        [SerializeField] [FormerlySerializedAs("id")]
        private string _id;

        /// <summary>
        /// Read by PlayerStat.AddModifier: with this set, a modifier with the same id replaces the
        /// existing one instead of being rejected.
        /// </summary>
        [SerializeField]
        [Tooltip("This modifier might have the same id as another, but we want it to override the current modifier, if it exists")]
        private bool _overrideExistingModifiers;
        
        private Action<float> onModifierChange;
        
        public FloatModifier(float amount, ModifierType modifierType, string id = null)
        {
            this.modifierType = modifierType;
            // Writes the backing field directly, so building a modifier does not run the setter
            // and log a missing-callback error.
            this._amount = amount;
            this._id = id;
        }

        public void OnModifierAdd(Action<float> onModifierChange)
        {
            // Assigns rather than combines, so the modifier reports to one owner only, the last
            // one that added it.
            this.onModifierChange = onModifierChange;
        }

        public void OnModifierRemove()
        {
            onModifierChange = null;
        }

        /// <summary>
        /// Returns true if the modifier adds or subtracts a flat amount rather than scaling by a percentage.
        /// </summary>
        public static bool IsFlatModifier(FloatModifier modifier)
        {
            // Any other type counts as a percent modifier in PlayerStat.
            return modifier.modifierType == ModifierType.add || modifier.modifierType == ModifierType.subtract;
        }
    }
