/*
 * A stat asset whose current amount is computed from a base value, flat modifiers and percent
 * modifiers. Runtime copies are made from the asset and Initialize must run on each copy before
 * modifiers are added. Adding a modifier attaches a callback to it, so changing that modifier's
 * amount later recomputes the stat. Every recompute broadcasts PlayerStatChanged and then calls
 * changeAction.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using GALRANIA.Messages;
using UnityEngine;

    //CREATE ASSET IN PROJECT
    [System.Serializable]
    [CreateAssetMenu(menuName = "CB/GameAssets/PlayerStat")]
    public class PlayerStat : ScriptableObject
    {
        public string statName { get { return _statName; } }

        /// <summary>
        /// The last computed value; it is only written by Initialize and ApplyModifiers.
        /// </summary>
        public float amount { get; private set; }

        [SerializeField]
        private string _statName;

        [SerializeField]
        private float baseStat;

        private List<FloatModifier> flatModifiers;

        private List<FloatModifier> percentModifiers;
        
        public OnStatChange changeAction;

        public void Initialize()
        {
            flatModifiers = new List<FloatModifier>();
            percentModifiers = new List<FloatModifier>();
            // Both modifier lists start empty, so the amount starts at the base value.
            amount = baseStat;
        }

        public void ChangeBaseStat(float baseStat)
        {
            // The amount is not recomputed here; the new base shows up the next time a modifier is
            // added, removed or changed.
            this.baseStat = baseStat;
        }

        /// <summary>
        /// Applies every flat modifier first, then every percent modifier, in the order they were
        /// added. Example: base 10, add 5, subtract 2, multiply 1.5 gives (10 + 5 − 2) × 1.5 =
        /// 19.5. A percent modifier that is not multiply divides, so a 2 would then halve that to
        /// 9.75.
        /// </summary>
        private void ApplyModifiers()
        {
            float flatEditorAmount = baseStat;

            for (int i = 0; i < flatModifiers.Count; i++)
            {
                if (flatModifiers[i].modifierType == ModifierType.add)
                {
                    flatEditorAmount += flatModifiers[i].amount;
                }
                else
                {
                    flatEditorAmount -= flatModifiers[i].amount;
                }
            }

            for (int i = 0; i < percentModifiers.Count; i++)
            {
                if (percentModifiers[i].modifierType == ModifierType.multiply)
                {
                    flatEditorAmount *= percentModifiers[i].amount;
                }
                else
                {
                    flatEditorAmount /= percentModifiers[i].amount;
                }
            }

            amount = flatEditorAmount;
            // Listeners on the Messenger receive the stat itself, and changeAction subscribers
            // receive only the new amount.
            Messenger.Broadcast<PlayerStat>(GameEvents.PlayerStatChanged, this);

            if (changeAction != null)
            {
                changeAction(amount);
            }
            
        }

        /// <summary>
        /// Adds a stat modifier, if the stat modifier has an id, it will check for it and not add it if it already exists.
        /// </summary>
        public void AddModifier(FloatModifier modifier)
        {
            // Modifiers with a null or empty id skip the duplicate check and are always added.
            // Both lists are searched for the id whatever the new modifier's type, so the existing
            // match can sit in either list.
            if (!string.IsNullOrEmpty(modifier.id))
            {
                for (int i = 0; i < flatModifiers.Count; i++)
                {
                    if (!string.IsNullOrEmpty(flatModifiers[i].id) && flatModifiers[i].id.Equals(modifier.id))
                    {
                        // Replacing runs RemoveModifier, which recomputes and broadcasts once; the
                        // add below then recomputes and broadcasts again.
                        if (modifier.overrideExistingModifiers)
                        {
                            RemoveModifier(flatModifiers[i]);
                            break;
                        }
                        else
                        {
                            return;
                        }
                        
                    }
                }

                for (int i = 0; i < percentModifiers.Count; i++)
                {
                    if (!string.IsNullOrEmpty(percentModifiers[i].id) && percentModifiers[i].id.Equals(modifier.id))
                    {
                        if (modifier.overrideExistingModifiers)
                        {
                            RemoveModifier(percentModifiers[i]);
                            break;
                        }
                        else
                        {
                            // A matching id without the override flag rejects the new modifier
                            // silently.
                            return;
                        }
                    }
                }

            }

            if (FloatModifier.IsFlatModifier(modifier))
            {
                flatModifiers.Add(modifier);
            }
            else
            {
                percentModifiers.Add(modifier);
            }
            
            // The callback ignores the new value and recomputes the whole stat from every
            // modifier.
            modifier.OnModifierAdd(delegate (float f)
            {
                ApplyModifiers();
            });

            ApplyModifiers();
        }

        /// <summary>
        /// Removes a stat modifier.
        /// </summary>
        public void RemoveModifier(FloatModifier modifier)
        {
            // The list is chosen from the modifier's type, in the same way AddModifier chose it.
            if (FloatModifier.IsFlatModifier(modifier))
            {
                flatModifiers.Remove(modifier);
            }
            else
            {
                percentModifiers.Remove(modifier);
            }
            // After this, writing to the modifier's amount logs an error and no longer changes
            // this stat.
            modifier.OnModifierRemove();

            ApplyModifiers();
        }
    }
