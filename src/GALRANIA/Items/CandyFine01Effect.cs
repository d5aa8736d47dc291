/*
 * Consumable effect that, 2.5 seconds after eating, raises walk and sprint speed by 15 percent and
 * heals 10, then undoes the speed change 30 seconds later. The save-blocking event named by
 * candyFineSaveBlocker is registered with the game saver from the start of the coroutine until the
 * boost ends, about 32.5 seconds in all.
 */
using GALRANIA;
using GALRANIA.Audio;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Items
{
    public class CandyFine01Effect : ComplexEffect, IComplexConsumable
    {
        [SerializeField]
        string candyFineSaveBlocker;

        public override void Initialize()
        {
            base.Initialize();
        }

        public void OnConsume()
        {
            Timing.RunCoroutine(_SpeedBoost());
        }

        public override void OnLoad(ComplexEffectData data)
        {

        }

        public override ComplexEffectData OnSave()
        {
            return GetSaveData();
        }

        IEnumerator<float> _SpeedBoost()
        {
            GameServices.gameSaver.AddSaveBlockingEventToList(candyFineSaveBlocker);
            yield return Timing.WaitForSeconds(2.5f);

            FloatModifier sprintdModifier = new FloatModifier(1f, ModifierType.multiply, null);
            FloatModifier walkModifier = new FloatModifier(1f, ModifierType.multiply, null);

            Engine.player.playerStats.AddStatModifier("WalkSpeed", walkModifier);
            Engine.player.playerStats.AddStatModifier("SprintSpeed", sprintdModifier);

            // Both modifiers start at 1 and are raised after being added, giving a multiplier of
            // 1.15.
            walkModifier.amount += .15f;
            sprintdModifier.amount += .15f;

            Engine.player.Heal(10);
            
            yield return Timing.WaitForSeconds(30);

            Engine.player.playerStats.RemoveStatModifier("WalkSpeed", walkModifier);
            Engine.player.playerStats.RemoveStatModifier("SprintSpeed", sprintdModifier);
            // Removing the blocker last keeps it registered until both modifiers are gone.
            GameServices.gameSaver.RemoveSaveBlockingEventFromList(candyFineSaveBlocker);
        }
    }
}
