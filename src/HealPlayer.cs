/*
 * An effect that heals the player by a serialized amount, which the inspector limits to 0–999.
 */
using UnityEngine;

public class HealPlayer : EffectAction
{
    [SerializeField, Range(0, 999)]
    private float _amount;

    public override void Do()
    {
        Engine.player.Heal(_amount);
    }
}
