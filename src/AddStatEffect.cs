/*
 * Each Do call builds a new FloatModifier from the serialized amount and type, adds it to the
 * player stat named _statName, and keeps it in a list. DecreaseModifiersByOne takes back the
 * oldest one first. The list is rebuilt in OnEnable, so modifierCount counts the Do calls since
 * the asset was last enabled. For example, three Do calls then one decrease leave a count of 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddStatEffect : EffectAction
{
    [SerializeField]
    private string _statName;
    [SerializeField]
    private ModifierType _modifierType;
    [SerializeField]
    private float _amount;
    [SerializeField]
    private bool _useModifierId;
    [SerializeField]
    private string _modifierId;

    /// <summary>
    /// Holds the modifiers in the order they were applied, so index 0 is always the oldest.
    /// </summary>
    private List<FloatModifier> appliedModifiers;

    public int modifierCount
    {
        get
        {
            return appliedModifiers.Count;
        }
    }

    private void OnEnable()
    {
        appliedModifiers = new List<FloatModifier>();
    }

    public override void Do()
    {
        // The modifier gets an id only when _useModifierId is set; otherwise it gets null.
        FloatModifier addedModifier = new FloatModifier(_amount, _modifierType, _useModifierId ? _modifierId : null);
        Engine.player.playerStats.AddStatModifier(_statName, addedModifier);
        appliedModifiers.Add(addedModifier);
    }

    public void DecreaseModifiersByOne()
    {
        // With nothing applied, this logs an error and leaves the stat as it is.
        if (appliedModifiers.Count == 0)
        {
            Debug.LogError("AddStatEffect: Cannot remove modifiers when the list is empty.");
            return;
        }

        FloatModifier modifierToRemove = appliedModifiers[0];
        appliedModifiers.RemoveAt(0);
        Engine.player.playerStats.RemoveStatModifier(_statName, modifierToRemove);
    }
}
