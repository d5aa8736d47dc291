/*
 * Applies an escalating penalty while a wearable item is worn. Time worn grows each active frame
 * while the item is equipped and shrinks while it is not, and its amount selects one of three
 * phases. Each phase interpolates player stat modifiers, camera blur and vignette filters and an
 * audio low-pass cutoff, and reaching deathTime kills the player. CreateEffect attaches these
 * modifiers and components, and Cleanup removes them once time worn falls below zero after
 * removal. Saving stores the equip flag and time worn, and loading recreates the effect once the
 * player presses start.
 */
namespace GALRANIA.Items
{
    using UnityEngine;
    using GALRANIA;
    using GALRANIA.Audio;
    using GALRANIA.Messages;

    public class SCP714Effect : ComplexEffect, IComplexEquippable
    {
        /// <summary>
        /// Time until the effect becomes moderate.
        /// </summary>
        private float moderateTime = 10.0f;
        /// <summary>
        /// Time until the effect becomes severe.
        /// </summary>
        private float severeTime = 80.0f;
        /// <summary>
        /// Time until the player dies.
        /// </summary>
        private float deathTime = 180.0f;
        [SerializeField] private AttackerData _attackData;
        private bool hasBeenWorn;
        /// <summary>
        /// How many seconds the player's been wearing the object
        /// </summary>
        private float timeWorn;
        /// <summary>
        /// True while no timed modifiers or filters are attached. It gates CreateEffect on equip
        /// and UpdateEffects each frame.
        /// </summary>
        private bool cleanedUp = true;
        private FloatModifier sprintSpeedModifier;
        private FloatModifier sprintRegenModifier;
        private FloatModifier walkSpeedModifier;
        private FloatModifier memeticModifier;
        private FloatModifier blinkIntervalModifier;
        private FloatModifier blinkDurationModifier;
        private CameraFilterPack_TV_WideScreenCircle darkenCornersEffect;
        private CameraFilterPack_Blur_Movie blurOverTime;
        private CameraFilterPack_Blur_GaussianBlur pulsedBlur;
        private CameraFilterPack_Colors_Adjust_ColorRGB flashGreen;
        private AudioLowPassFilter audioFilter;
        [SerializeField]
        private MusicCueData scp714Ambience;

        #region SETUP_METHODS
        public override void Initialize()
        {
            base.Initialize();
            sprintSpeedModifier = new FloatModifier(0.0f, ModifierType.subtract);
            // Unlike the other modifiers, this one has a fixed amount and is added or removed on
            // each equip change, not tied to the wear timeline.
            memeticModifier = new FloatModifier(0.9f, ModifierType.add);
            walkSpeedModifier = new FloatModifier(0.0f, ModifierType.subtract);
            sprintRegenModifier = new FloatModifier(0.0f, ModifierType.subtract);
            blinkIntervalModifier = new FloatModifier(0.0f, ModifierType.subtract);
            blinkDurationModifier = new FloatModifier(0.0f, ModifierType.add);
        }

        private void CreateEffect()
        {
            Debug.Log("Creating SCP714 effect");
            cleanedUp = false;
            // Each fresh effect starts from zero time worn; OnLoad copies the loaded value around
            // this reset.
            timeWorn = 0.0f;
            Engine.player.playerStats.AddStatModifier("SprintSpeed", sprintSpeedModifier);
            Engine.player.playerStats.AddStatModifier("WalkSpeed", walkSpeedModifier);
            Engine.player.playerStats.AddStatModifier("SprintRegenSpeed", sprintRegenModifier);
            Engine.player.playerStats.AddStatModifier("BlinkTimer", blinkIntervalModifier);
            Engine.player.playerStats.AddStatModifier("EyesClosedDuration", blinkDurationModifier);
            var mainCameraObj = Engine.player.PlayerCamera.gameObject;
            darkenCornersEffect = mainCameraObj.AddComponent<CameraFilterPack_TV_WideScreenCircle>();
            darkenCornersEffect.Smooth = 0.4f;
            darkenCornersEffect.Size = 0.737f;
            blurOverTime = mainCameraObj.AddComponent<CameraFilterPack_Blur_Movie>();
            blurOverTime.Radius = 100.0f;
            blurOverTime.Factor = 150.0f;
            blurOverTime.FastFilter = 2;
            audioFilter = mainCameraObj.AddComponent<AudioLowPassFilter>();
            // These starting values equal the mild phase at zero time worn (size 0.737, radius
            // 100, cutoff 22000), so the effect begins without a jump.
            audioFilter.cutoffFrequency = 22000.0f;
            audioFilter.lowpassResonanceQ = 1.0f;
        }
        #endregion

        #region UPDATE_EFFECTS

        private void UpdateEffects()
        {
            if (timeWorn > severeTime)
            {
                // Example: at 130 seconds, severity is (130 − 80) / 100 = 0.5. That gives sprint
                // penalty 4.5, walk 2.25, sprint regen 0.75, blink interval 5, eyes-closed 1.1,
                // blur radius 750, vignette size 0.2 and cutoff 800 Hz.
                var severity = (timeWorn - severeTime) / (deathTime - severeTime);
                sprintSpeedModifier.amount = 3 + 3 * severity;
                walkSpeedModifier.amount = 2 + 0.5f * severity;
                sprintRegenModifier.amount = 0.5f + 0.5f * severity;
                blinkIntervalModifier.amount = 3 + 4 * severity;
                // After 170 seconds, eyes-closed is 12 and the interval penalty is fixed at 8.
                // Above 150 seconds it is 3.
                if(timeWorn > (deathTime - 10.0f))
                {
                    blinkDurationModifier.amount = 12.0f;
                    blinkIntervalModifier.amount = 8.0f;
                }
                else if (timeWorn > (deathTime - 30.0f))
                {
                    blinkDurationModifier.amount = 3.0f;
                }
                else blinkDurationModifier.amount = 0.2f + 1.8f * severity;
                blurOverTime.Radius = 500.0f + 500.0f * severity;
                darkenCornersEffect.Size = 0.4f - 0.4f * severity;
                audioFilter.cutoffFrequency = 1200.0f - 800.0f * severity;
            }
            else if (timeWorn > moderateTime)
            {
                // Example: at 45 seconds, moderateSeverity is (45 − 10) / 70 = 0.5. That gives
                // sprint 2.5, walk 1.25, regen 0.275, blink interval 2, eyes-closed 0.1, vignette
                // 0.5, blur 400 and cutoff 2600 Hz.
                var moderateSeverity = (timeWorn - moderateTime) / (severeTime - moderateTime);
                sprintSpeedModifier.amount = 2 + 1 * moderateSeverity;
                walkSpeedModifier.amount = 0.5f + 1.5f * moderateSeverity;
                sprintRegenModifier.amount = 0.1f + 0.35f * moderateSeverity;
                blinkIntervalModifier.amount = 1 + 2 * moderateSeverity;
                blinkDurationModifier.amount = 0.2f * moderateSeverity;
                
                darkenCornersEffect.Size = 0.6f - 0.2f * moderateSeverity;
                blurOverTime.Radius = 300.0f + 200.0f * moderateSeverity;
                audioFilter.cutoffFrequency = 4000.0f - 2800.0f * moderateSeverity;
            }
            else
            {
                // Example: at 5 seconds, mildSeverity is 0.5. That gives sprint 1.5, walk 0.25,
                // regen 0.05, blink interval 0.5, blur 200, vignette 0.6685 and cutoff 13000 Hz;
                // eyes-closed is not changed in this phase.
                var mildSeverity = timeWorn / moderateTime;
                sprintSpeedModifier.amount = 1 + 1 * mildSeverity;
                walkSpeedModifier.amount = 0.5f * mildSeverity;
                sprintRegenModifier.amount = 0.1f * mildSeverity;
                blinkIntervalModifier.amount = 1 * mildSeverity;
                blurOverTime.Radius = 100.0f + 200.0f * mildSeverity;
                darkenCornersEffect.Size = 0.737f - 0.137f * mildSeverity;
                audioFilter.cutoffFrequency = 22000f - 18000 * mildSeverity;
            }
        }

        protected override void OnUpdate()
        {
            // Time worn only changes in the active game state, so pausing freezes the progression.
            if(Engine.GameState == GameState.active)
            {
                if (isEquipped)
                {
                    timeWorn += Time.deltaTime;
                }
                else
                {
                    timeWorn -= Time.deltaTime;
                    // Cleanup runs once, on the frame timeWorn first drops below zero. Equipping
                    // again before that keeps the existing effect and its accumulated time.
                    if(timeWorn < 0 && !cleanedUp)
                    {
                        timeWorn = 0;
                        cleanedUp = true;
                        Cleanup();
                    }
                } 

                if(timeWorn >= deathTime)
                {
                    Engine.player.InstaKill(_attackData);
                }
                else if(!cleanedUp)
                {
                    UpdateEffects();
                }
            }
            
        }
        #endregion
        #region ACCCESORS
        private bool isEquipped;

        private bool isExpired
        {
            get { return !isEquipped && timeWorn <= 0.0f; }
        }

        public void OnEquip()
        {
            Debug.Log("SCP714 OnEquip");
            isEquipped = true;
            hasBeenWorn = true;
            Engine.player.playerStats.AddStatModifier("MemeticResistance", memeticModifier);
            // Re-equipping while the effect is still winding down skips creation, so timeWorn
            // resumes from its current value instead of zero.
            if(cleanedUp == true)
            {
                CreateEffect();
                GameServices.musicController.PlayCue("714ambience", scp714Ambience, null, true);
            }
            
        }

        public void OnUnequip()
        {
            Debug.Log("SCP714 OnUnequip");
            isEquipped = false;
            // The timed modifiers and filters stay until the wind-down in OnUpdate reaches zero.
            Engine.player.playerStats.RemoveStatModifier("MemeticResistance", memeticModifier);
        }

        public void OnEffectExpired()
        {
            Cleanup();
        }
        #endregion

        #region CLEANUP

        private void Cleanup()
        {
            Debug.Log("Cleaning up SCP714 effect");
            GameServices.musicController.StopCue("714ambience", true);
            Engine.player.playerStats.RemoveStatModifier("SprintSpeed", sprintSpeedModifier);
            Engine.player.playerStats.RemoveStatModifier("WalkSpeed", walkSpeedModifier);
            Engine.player.playerStats.RemoveStatModifier("SprintRegenSpeed", sprintRegenModifier);
            Engine.player.playerStats.RemoveStatModifier("BlinkTimer", blinkIntervalModifier);
            Engine.player.playerStats.RemoveStatModifier("EyesClosedDuration", blinkDurationModifier);
            Destroy(darkenCornersEffect);
            Destroy(audioFilter);
            Destroy(blurOverTime);

        }
        #endregion

        #region SAVEDATA_STRUCT
        public class SCP714EffectData : ComplexEffectData
        {
            public bool isEquipped;

            public bool hasBeenWorn;

            public float timeWorn;
        }
        #endregion

        #region SAVE/LOAD_FUNCTIONS
        public override void OnLoad(ComplexEffectData data)
        {
            // data must be an SCP714EffectData; the as-cast gives null otherwise, and the next
            // line would then throw.
            SCP714EffectData myData = data as SCP714EffectData;
            isEquipped = myData.isEquipped;
            hasBeenWorn = myData.hasBeenWorn;
            timeWorn = myData.timeWorn;
            if (isEquipped)
            {
                // Effect creation waits for the start message. timeWorn is copied out and restored
                // because CreateEffect resets it to zero.
                Messenger.AddListener(LoadEvents.PlayerPressedStart, delegate
                {
                    var loadedTimeWorn = timeWorn;
                    CreateEffect();
                    timeWorn = loadedTimeWorn;
                    GameServices.musicController.PlayCue("714ambience", scp714Ambience, null, true);
                });
            }
            
        }

        public override ComplexEffectData OnSave()
        {
            return GetSaveData();
        }

        protected override ComplexEffectData GetSaveData()
        {
            return new SCP714EffectData
            {
                id = ID,
                typeName = this.GetType().FullName,
                isEquipped = isEquipped,
                hasBeenWorn = hasBeenWorn,
                timeWorn = timeWorn
            };
        }
        #endregion

    }
}
