/*
 * A consumable complex effect that grows stronger with repeated use, moving through levels None,
 * Low, Medium and then either Omega or a loop that lasts until the player dies. Each use starts an
 * MEC coroutine that first plays a 12.25 second intro while camera filters tween on, then runs the
 * stage's blood printer, damage or healing, and sets the next level with its timer. OnUpdate polls
 * that timer and steps the level down when it finishes. Initialize must run before OnConsume,
 * because it creates the printer, the timer and the camera filters that the coroutines use.
 */
using System.Collections;
using System.Collections.Generic;
using Animancer;
using GALRANIA.Audio;
using GALRANIA.Messages;
using GALRANIA.Timers;
using DG.Tweening;
using LlockhamIndustries.Decals;
using MEC;
using UnityEngine;

namespace GALRANIA.Items
{
    public class SCP1079 : ComplexEffect, IComplexConsumable
    {
        /// <summary>
        /// Instantiated once under the player in Initialize; each stage turns the copy on and sets
        /// its own frequencyTime of 0.35, 0.25 or 0.125.
        /// </summary>
        [SerializeField] private Printer bubbleBloodPrinterPrefab;
        private Printer bubbleBloodPrinter;
        /// <summary>
        /// Started only by SetLowLevelTimer, SetMediumLevelTimer and the Omega stage, each with its
        /// level's effectDuration.
        /// </summary>
        private BehaviorTimer reduceEffectsTimer;

        [SerializeField]
        private SCP1079LevelData lightBubbleData;

        [SerializeField]
        private SCP1079LevelData mediumBubbleData;

        [SerializeField]
        private SCP1079LevelData heavyBubbleData;

        /// <summary>
        /// Checked once for each use made at Medium level: 0.025 sends about 1 use in 40 to Omega
        /// and the rest to the lethal loop.
        /// </summary>
        [SerializeField]
        private float powerfulEffectChance = 0.025f;

        /// <summary>
        /// Changed only by the two timer setters, the Omega stage and Reduce1079Level, so it
        /// changes only after an intro finishes or a timer expires.
        /// </summary>
        private SCP1079Level currentLevel;

        private CameraFilterPack_Blur_Steam steamFilter;
        private CameraFilterPack_Colors_Adjust_ColorRGB colorFilter;

        [SerializeField]
        private SoundEventData _buildupFirstUse;

        [SerializeField]
        private SoundEventData _buildupLowEffect;

        [SerializeField]
        private SoundEventData _buildupHighEffect;

        [SerializeField]
        private SoundEventData _buildupLoopIntro;

        [SerializeField]
        private SoundEventData _healLoop;

        [SerializeField]
        private SoundEventData _deathLoop;

        [SerializeField]
        private SoundEventData _foamingSoundLoop;

        [SerializeField]
        private AttackerData _attackerData;

        /// <summary>
        /// Picks the first-use intro sound only on the first use of this instance; OnLoad does not
        /// restore it.
        /// </summary>
        private bool hasBeenUsedOnce;
        
        /// <summary>
        /// Engine.player and its camera must exist here. Each call adds another pair of filter
        /// components to the camera, and the steam radius is set to 0 so the filter is invisible
        /// until TweenEffectOn.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            bubbleBloodPrinter = Object.Instantiate(bubbleBloodPrinterPrefab, Engine.player.transform);
            bubbleBloodPrinter.enabled = false;
            reduceEffectsTimer = new BehaviorTimer("SCP1079Timer", 0f, Engine.player.gameObject,false);
            steamFilter = Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_Blur_Steam>();
            colorFilter =
                Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_Colors_Adjust_ColorRGB>();
            steamFilter.Radius = 0;
        }

        protected override void OnUpdate()
        {
            // The timer is only restarted by the level setters and the Omega stage, so this fires
            // once for each elapsed duration.
            if (reduceEffectsTimer.Done())
            {
                Reduce1079Level();
            }
        }
        
        /// <summary>
        /// Both begin events are sent at once, and each stage sends EventSequenceEnd when its
        /// coroutine finishes. The level is changed only after the 12.25 second intro, so a second
        /// use during an intro still sees the old level. Example: a first use at None runs the
        /// light stage and then sets Low; another use before the Low timer expires runs the medium
        /// stage.
        /// </summary>
        public void OnConsume()
        {
            Messenger.Broadcast(SCPEvents.begin1079Effect);
            Messenger.Broadcast(GameEvents.EventSequenceBegin);
            switch (currentLevel)
            {
                case SCP1079Level.None:
                    Timing.RunCoroutine(_BubbleLight());
                    // The flag is set after the coroutine has picked its build-up, so the first
                    // use still sees false.
                    hasBeenUsedOnce = true;
                    break;
                case SCP1079Level.Low:
                    Timing.RunCoroutine(_BubbleMedium());
                    break;
                case SCP1079Level.Medium:
                    // Random.Range with floats returns a value from 0 to 1, so the share of Omega
                    // outcomes equals powerfulEffectChance.
                    if (Random.Range(0f, 1f) < powerfulEffectChance)
                    {
                        Timing.RunCoroutine(_BubbleOmega());
                    }
                    else
                    {
                        Timing.RunCoroutine(_BubbleByeBye());
                    }
                    break;
                case SCP1079Level.Omega:
                    Timing.RunCoroutine(_BubbleByeBye());
                    break;
                // Any other level gets no stage, so the sequence is ended at once to match the
                // begin broadcast.
                default:
                    Messenger.Broadcast(GameEvents.EventSequenceEnd);
                    break;
            }
        }

        /// <summary>
        /// Steps one level down: Medium to Low (with the Low timer), Low and Omega to None.
        /// </summary>
        private void Reduce1079Level()
        {
            // None has no case, so a timer that finishes at None changes nothing.
            switch (currentLevel)
            {
                case SCP1079Level.Low:
                    currentLevel = SCP1079Level.None;
                    break;
                case SCP1079Level.Medium:
                    SetLowLevelTimer();
                    break;
                case SCP1079Level.Omega:
                    currentLevel = SCP1079Level.None;
                    break;
            }
        }
        
        private IEnumerator<float> _BubbleLight()
        {
            // Waits for the whole intro. Total time is 12.25 s plus bleedDuration plus one frame,
            // with 5 damage dealt only after the bleed.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(_BubbleIntro(hasBeenUsedOnce ? _buildupLowEffect : _buildupFirstUse)));
            bubbleBloodPrinter.frequencyTime = 0.35f;
            bubbleBloodPrinter.enabled = true;
            yield return Timing.WaitForSeconds(lightBubbleData.bleedDuration);
            bubbleBloodPrinter.enabled = false;
            Engine.player.Attack(5f, _attackerData);
            SetLowLevelTimer();
            TweenEffectOff();
            // The end events are sent one frame after the tweens and timer have been started.
            yield return Timing.WaitForOneFrame;
            Messenger.Broadcast(SCPEvents.end1079Effect);
            Messenger.Broadcast(GameEvents.EventSequenceEnd);
        }

        /// <summary>
        /// Deals 5 damage when the bleed starts and 10 when it ends, 15 in all, then moves to
        /// Medium with that level's timer.
        /// </summary>
        private IEnumerator<float> _BubbleMedium()
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(_BubbleIntro(_buildupHighEffect)));
            bubbleBloodPrinter.frequencyTime = 0.25f;
            bubbleBloodPrinter.enabled = true;
            Engine.player.Attack(5, _attackerData);
            yield return Timing.WaitForSeconds(mediumBubbleData.bleedDuration);
            bubbleBloodPrinter.enabled = false;
            TweenEffectOff();
            Engine.player.Attack(10, _attackerData);
            SetMediumLevelTimer();
            Messenger.Broadcast(SCPEvents.end1079Effect);
            Messenger.Broadcast(GameEvents.EventSequenceEnd);
        }

        /// <summary>
        /// The level does not change here. After a one-second wait it deals 2 damage every 0.5 s, 4
        /// per second, until the player is dead, and only then ends the sequence.
        /// </summary>
        private IEnumerator<float> _BubbleByeBye()
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(_BubbleIntro(_buildupLoopIntro)));
            bubbleBloodPrinter.frequencyTime = 0.125f;
            bubbleBloodPrinter.enabled = true;
            _deathLoop.Play();
            _foamingSoundLoop.Play();
            yield return Timing.WaitForSeconds(1);
            while (!Engine.player.IsDead)
            {
                Engine.player.Attack(2, _attackerData);
                yield return Timing.WaitForSeconds(0.5f);
            }

            bubbleBloodPrinter.enabled = false;
            Messenger.Broadcast(GameEvents.EventSequenceEnd);
        }

        private IEnumerator<float> _BubbleOmega()
        {
            // The timer is stopped before the intro so that a pending Low or Medium reduction
            // cannot fire while Omega is building up.
            reduceEffectsTimer.StopAndReset();
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(_BubbleIntro(_buildupLoopIntro)));
            currentLevel = SCP1079Level.Omega;
            bubbleBloodPrinter.enabled = true;
            _healLoop.Play();
            _foamingSoundLoop.Play();
            yield return Timing.WaitForSeconds(0.5f);
            // Calls Heal(1) every 0.25 s until health reaches maxHealth; at full health the loop
            // is skipped at once.
            while (Engine.player.health < Engine.player.maxHealth)
            {
                Engine.player.Heal(1);
                yield return Timing.WaitForSeconds(0.25f);
            }

            // The Omega level lasts heavyBubbleData.effectDuration, after which Reduce1079Level
            // takes it straight to None.
            reduceEffectsTimer.UpdateDuration(heavyBubbleData.effectDuration);
            reduceEffectsTimer.Start(true);
            TweenEffectOff();
            yield return Timing.WaitForOneFrame;
            _healLoop.Stop();
            _foamingSoundLoop.Stop();
            bubbleBloodPrinter.enabled = false;
            Messenger.Broadcast(SCPEvents.end1079Effect);
            Messenger.Broadcast(GameEvents.EventSequenceEnd);
        }

        /// <summary>
        /// The filter tween runs for the same 12.25 s as the wait, so the filters reach full
        /// strength just as the stage begins.
        /// </summary>
        private IEnumerator<float> _BubbleIntro(SoundEventData sound)
        {
            const float introDuration = 12.25f;
            sound.Play();
            TweenEffectOn(introDuration);
            yield return Timing.WaitForSeconds(introDuration);
        }
        
        /// <summary>
        /// The duration is set before Start(true), so each call restarts the countdown with the Low
        /// duration.
        /// </summary>
        private void SetLowLevelTimer()
        {
            currentLevel = SCP1079Level.Low;
            reduceEffectsTimer.UpdateDuration(lightBubbleData.effectDuration);
            reduceEffectsTimer.Start(true);      
        }
        
        /// <summary>
        /// Same pattern as SetLowLevelTimer, using the medium duration.
        /// </summary>
        private void SetMediumLevelTimer()
        {
            currentLevel = SCP1079Level.Medium;
            reduceEffectsTimer.UpdateDuration(mediumBubbleData.effectDuration);
            reduceEffectsTimer.Start(true);      
        }

        /// <summary>
        /// Tweens the steam radius to 0.041, red to 0.02 and blue to 0.01 with an InCirc ease; the
        /// intro passes its own duration.
        /// </summary>
        private void TweenEffectOn(float duration = 0.25f)
        {
            DOTween.To(() => steamFilter.Radius, x => steamFilter.Radius = x, 0.041f, duration).SetEase(Ease.InCirc);
            DOTween.To(() => colorFilter.Red, x => colorFilter.Red = x, 0.02f, duration).SetEase(Ease.InCirc);
            DOTween.To(() => colorFilter.Blue, x => colorFilter.Blue = x, 0.01f, duration).SetEase(Ease.InCirc);
        }

        /// <summary>
        /// Tweens all three filter values back to 0 over 1.5 s with DOTween's default ease.
        /// </summary>
        private void TweenEffectOff()
        {
            DOTween.To(() => steamFilter.Radius, x => steamFilter.Radius = x, 0, 1.5f);
            DOTween.To(() => colorFilter.Red, x => colorFilter.Red = x, 0, 1.5f);
            DOTween.To(() => colorFilter.Blue, x => colorFilter.Blue = x, 0, 1.5f);
        }

        /// <summary>
        /// Nothing saved is restored, so a loaded instance starts with the same level, flag and
        /// timer state as a new one.
        /// </summary>
        public override void OnLoad(ComplexEffectData data)
        {
            
        }

        /// <summary>
        /// Returns only the base save data, whose type name and ID PlayerComplexEffects.Load uses
        /// to rebuild the effect.
        /// </summary>
        public override ComplexEffectData OnSave()
        {
            return GetSaveData();
        }
    }
}
