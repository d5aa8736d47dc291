/*
 * Consumable effect that heals the player by 5 and multiplies the SprintRegenSpeed stat by 1.25
 * for activeTime seconds through an MEC coroutine. OnSave reduces activeTimeLeft by the time
 * passed since the boost began, and OnLoad restarts the boost for that remainder while isActive is
 * set.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Items
{
    public class CandyEffect : ComplexEffect, IComplexConsumable
    {
        [SerializeField]
        float activeTime = 15f;

        bool isActive;
        float timeEffectApplied;
        float activeTimeLeft;

        public override void Initialize()
        {
            base.Initialize();
        }

        public void OnConsume()
        {
            Engine.player.Heal(5);
            activeTimeLeft = activeTime;
            Timing.RunCoroutine(_DoStaminaBoost(activeTime));
        }

        public override void OnLoad(ComplexEffectData data)
        {
            if (isActive)
            {
                Timing.RunCoroutine(_DoStaminaBoost(activeTimeLeft));
            }
        }

        public override ComplexEffectData OnSave()
        {
            if (isActive)
            {
                // Example: with activeTime 15 and a save 6 seconds after the boost started,
                // activeTimeLeft becomes 9.
                activeTimeLeft -= Time.time - timeEffectApplied;
            }

            return GetSaveData();
        }

        IEnumerator<float> _DoStaminaBoost(float activeTime)
        {
            isActive = true;
            timeEffectApplied = Time.time;

            FloatModifier sprintRegenModifier = new FloatModifier(1.25f, ModifierType.multiply, null);
            Engine.player.playerStats.AddStatModifier("SprintRegenSpeed", sprintRegenModifier);

            yield return Timing.WaitForSeconds(activeTime);

            // The same modifier object is passed to removal, so the stat loses exactly this
            // multiplier.
            Engine.player.playerStats.RemoveStatModifier("SprintRegenSpeed", sprintRegenModifier);

            isActive = false;
        }
    }
}
