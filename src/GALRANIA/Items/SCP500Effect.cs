/*
 * Gives an immediate heal of 20 on consumption, then heals healAmount every quarter second until
 * the player is at full health or the healDuration timer finishes. Consuming again stops the
 * running heal coroutine and restarts the timer, so doses restart the heal rather than stack.
 */
namespace GALRANIA.Items
{

    using GALRANIA.Timers;
    using UnityEngine;
    using MEC;
    using System.Collections.Generic;

    public class SCP500Effect : ComplexEffect, IComplexConsumable
    {
        [SerializeField] private int healDuration = 45;
        [SerializeField] private int healAmount = 3;

        CoroutineHandle _HealEffectHandle;
        BehaviorTimer healTimer;

        public override void Initialize()
        {
            base.Initialize();
            healTimer = new BehaviorTimer("SCP500Timer", healDuration, Engine.player.gameObject, false);
        }

        public void OnConsume()
        {
            Timing.KillCoroutines(_HealEffectHandle);
            healTimer.StopAndReset();
            healTimer.UpdateDuration(healDuration);
            healTimer.Start(false);
            Engine.player.Heal(20);
            _HealEffectHandle = Timing.RunCoroutine(_HealEffect());
        }
        
        public override void OnLoad(ComplexEffectData data)
        {
        }

        public override ComplexEffectData OnSave()
        {
            return GetSaveData();
        }
        
        public IEnumerator<float> _HealEffect()
        {
            // Example: with healAmount 3, the loop restores 12 health per second.
            while (Engine.player.health < Engine.player.maxHealth && !healTimer.Done())
            {
                Engine.player.Heal(healAmount);
                yield return Timing.WaitForSeconds(0.25f);
            }
            // The timer is also reset when healing stops early at full health.
            healTimer.StopAndReset();
        }
    }
}
