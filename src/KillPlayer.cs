/*
 * An effect that kills the player instantly, passing the serialized attacker data to InstaKill.
 */
using UnityEngine;

public class KillPlayer : EffectAction
{
    [SerializeField]
    private AttackerData _attackerData;

    public override void Do()
    {
        Engine.player.InstaKill(_attackerData);
    }
}
