/*
 * Start adds the configured modifier instance to the player stat named statName, and Stop removes
 * that same instance.
 */
using UnityEngine;

public class ModifyStatEffect : ToggledEffectAction
{
    public string statName;
    public FloatModifier statModifier;

    public override void Start()
    {
        Engine.player.playerStats.AddStatModifier(statName, statModifier);
    }

    public override void Stop()
    {
        Engine.player.playerStats.RemoveStatModifier(statName, statModifier);
    }

}
