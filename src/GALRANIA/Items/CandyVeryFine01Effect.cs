/*
 * Consumable effect that picks one of five outcomes at random when eaten, each run as an MEC
 * coroutine built from three shared routines: a timed walk and sprint speed boost with an optional
 * heal, a vomiting sickness, and a repeated self-attack that runs until the player dies.
 * Initialize must run before any sickness outcome because it creates the vomit decal printer as a
 * disabled child of the player. Each speed boost registers the save-blocking event named by
 * candyVeryFineSaveBlocker for its duration. The save data holds only the base ID and type.
 */
using GALRANIA.Audio;
using LlockhamIndustries.Decals;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Items
{
    public class CandyVeryFine01Effect : ComplexEffect, IComplexConsumable
    {
        [SerializeField]
        Printer vomitPrinterPrefab;
        [SerializeField]
        AttackerData _attackerData;

        [SerializeField]
        SoundEventData _vomitSound;

        Printer vomitPrinter;

        [SerializeField]
        string candyVeryFineSaveBlocker;

        public override void Initialize()
        {
            base.Initialize();
            vomitPrinter = Object.Instantiate(vomitPrinterPrefab, Engine.player.transform, false);
            vomitPrinter.enabled = false;
        }

        public void OnConsume()
        {
            // Integer Random.Range excludes the upper bound, so rando is 0 to 4 and each case has
            // a one-in-five chance.
            int rando = Random.Range(0, 5);

            switch(rando)
            {
                case 0:
                    Timing.RunCoroutine(_SpeedBoost());
                    break;
                case 1:
                    Timing.RunCoroutine(_SpeedBoostDeath());
                    break;
                case 2:
                    Timing.RunCoroutine(_Sickness());
                    break;
                case 3:
                    Timing.RunCoroutine(_SpeedSickness());
                    break;
                case 4:
                    Timing.RunCoroutine(_SpeedSicknessDeath());
                    break;
            }
        }

        public IEnumerator<float> _SpeedBoost()
        {
            yield return Timing.WaitForSeconds(2.5f);
            Timing.RunCoroutine(_ModiferRoutine(1.5f, 30f, 25));
        }

        public IEnumerator<float> _SpeedBoostDeath()
        {
            yield return Timing.WaitForSeconds(2.5f);
            // Modifiers start at 1, so 2.5 gives 3.5 times speed; the death routine begins 17.5
            // seconds after eating while this boost still runs.
            Timing.RunCoroutine(_ModiferRoutine(2.5f, 30f, 25));
            yield return Timing.WaitForSeconds(15f);
            Timing.RunCoroutine(_DeathRoutine(5, .25f));
        }

        public IEnumerator<float> _Sickness()
        {
            yield return Timing.WaitForSeconds(4.5f);
            Timing.RunCoroutine(_SicknessRoutine());
            yield return Timing.WaitForSeconds(1f); 
        }

        public IEnumerator<float> _SpeedSickness()
        {
            yield return Timing.WaitForSeconds(2.5f);
            Timing.RunCoroutine(_ModiferRoutine(2f, 15f, 0));
            yield return Timing.WaitForSeconds(15f);
            Timing.RunCoroutine(_SicknessRoutine());
            yield return Timing.WaitForSeconds(1f);
        }

        public IEnumerator<float> _SpeedSicknessDeath()
        {
            yield return Timing.WaitForSeconds(2.5f);
            Timing.RunCoroutine(_ModiferRoutine(2f, 15f, 0));
            yield return Timing.WaitForSeconds(15f);
            Timing.RunCoroutine(_SicknessRoutine());
            yield return Timing.WaitForSeconds(6f);
            // Here the damage starts 23.5 seconds after eating, 5 points every 0.2 seconds.
            Timing.RunCoroutine(_DeathRoutine(5, .2f));
        }

        /// <summary>
        /// Adds multiplier to a base of 1, so 1.5 yields 2.5 times walk and sprint speed for
        /// duration seconds, and heals healAmount at the start.
        /// </summary>
        public IEnumerator<float> _ModiferRoutine(float multiplier, float duration, int healAmount)
        {
            GameServices.gameSaver.AddSaveBlockingEventToList(candyVeryFineSaveBlocker);

            FloatModifier sprintdModifier = new FloatModifier(1f, ModifierType.multiply, null);
            FloatModifier walkModifier = new FloatModifier(1f, ModifierType.multiply, null);

            Engine.player.playerStats.AddStatModifier("WalkSpeed", walkModifier);
            Engine.player.playerStats.AddStatModifier("SprintSpeed", sprintdModifier);

            walkModifier.amount += multiplier;
            sprintdModifier.amount += multiplier;

            Engine.player.Heal(healAmount);

            yield return Timing.WaitForSeconds(duration);

            Engine.player.playerStats.RemoveStatModifier("WalkSpeed", walkModifier);
            Engine.player.playerStats.RemoveStatModifier("SprintSpeed", sprintdModifier);
            GameServices.gameSaver.RemoveSaveBlockingEventFromList(candyVeryFineSaveBlocker);
        }

        public IEnumerator<float> _DeathRoutine(int attackAmount, float waitTime)
        {
            // IsDead is checked before each hit, so no further attack lands once the player is
            // dead.
            while(Engine.player.IsDead == false)
            {
                Engine.player.Attack(attackAmount, _attackerData);
                yield return Timing.WaitForSeconds(waitTime);
            }
        }

        public IEnumerator<float> _SicknessRoutine()
        {
            // Started without waiting, so the 6-second 1.15 times speed change runs alongside the
            // vomiting below.
            Timing.RunCoroutine(_ModiferRoutine(.15f, 6f, 0));
            _vomitSound.Play(Engine.player.gameObject);
            yield return Timing.WaitForSeconds(1f);
            vomitPrinter.enabled = true;
            // Seven hits of 1 damage half a second apart keep the printer on for about 3.5
            // seconds.
            for (int i = 0; i < 7; i++)
            {
                Engine.player.Attack(1f, _attackerData);
                yield return Timing.WaitForSeconds(.5f);
            }
            vomitPrinter.enabled = false;
        }

        public override ComplexEffectData OnSave()
        {
            return GetSaveData();
        }

        public override void OnLoad(ComplexEffectData data)
        {

        }
    }
}
