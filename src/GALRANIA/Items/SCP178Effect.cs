/*
 * Drives the visual and musical state of a wearable item while it is equipped, and passes equip
 * changes on to the SCP178EntityController singleton. Initialize links to the singleton at once if
 * a game is running, or otherwise after the game-load event. The link copies the controller's
 * aggravation flag and replays OnEquip if the item was restored as worn. Equipping adds two camera
 * filters and sets music cue parameters, and unequipping destroys the filters and resets the
 * wearing parameter. Entity contact fades the filters toward zero over the remaining interaction
 * time, a finished fade turns entities hostile, and ending contact fades them back.
 */
namespace GALRANIA.Items
{
    using GALRANIA.Audio;
    using GALRANIA.AI;
    using GALRANIA.Messages;
    using DG.Tweening;
    using UnityEngine;

    public class SCP178Effect : ComplexEffect, IComplexEquippable
    {
        /// <summary>
        /// Total seconds of entity contact allowed before entities turn hostile. Contact time
        /// builds up across separate interactions in timeInteracted.
        /// </summary>
        [SerializeField] private float maxInteractTime = 2.0f;
        [SerializeField] private SoundEventData equipSound;
        [SerializeField] private MusicCueData wearingCue;
        [SerializeField] private string cueID;
        [SerializeField] private string wearingParam;
        [SerializeField] private string aggressiveParam;
        [SerializeField] private string spawnedParam;
        [SerializeField] private string timeLeftParam;

        private CameraFilterPack_Color_Chromatic_Aberration chromatic3DEffect;
        private CameraFilterPack_Colors_Adjust_ColorRGB colors3DEffect;
        /// <summary>
        /// Mirrors the controller's flag at hookup and is set by MakeEntitiesHostile. It selects
        /// the filter setup and the aggressive cue value on equip.
        /// </summary>
        private bool entitiesAggravated;
        private float timeInteracted;
        private bool isEquipped;
        private bool cueEnding;
        private Sequence interactSequence;
        
        public string CueID { get { return cueID; } }
        public string WearingParam { get { return wearingParam; } }
        public string AggressiveParam { get { return aggressiveParam; } }
        public string SpawnedParam { get { return spawnedParam; } }
        public string TimeLeftParam { get { return timeLeftParam; } }

        public override void Initialize()
        {
            base.Initialize();
            
            // Before a game is running, linking to the singleton waits for the GameLoadComplete
            // message.
            if (Engine.GameInProgress)
            {
                HookUpSingleton();
            }
            else
            {
                Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
            }
        }

        private void OnGameLoadComplete()
        {
            // The listener is removed before hooking up, so later load events do not repeat the
            // hookup.
            Messenger.RemoveListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);
            HookUpSingleton();
        }

        private void HookUpSingleton()
        {
            entitiesAggravated = SCP178EntityController.S.entitiesAggravated;
            SCP178EntityController.S.SetEffectController(this);
            // isEquipped can already be true here when OnLoad restored it. Replaying OnEquip
            // rebuilds the filters and cue state, which the save data does not hold.
            if (isEquipped) OnEquip();
        }

        #region ACCESSORS
        public void OnEquip()
        {
            isEquipped = true;
            // The aggravated setup gives the colour filter no Blue value. This matches the state
            // MakeEntitiesHostile leaves after Blue has faded to zero.
            if (!entitiesAggravated) CreateStandardEffect();
            else CreateAggravatedEffect();
            equipSound.StoreParameter("item_equip", 1.0f, true, false);
            equipSound.Play(null, true, null);
            
            // The cue is started only if it is not already playing, so re-equipping updates
            // parameters on the running cue rather than restarting it.
            if (!GameServices.musicController.IsCuePlaying(cueID))
            {
                GameServices.musicController.PlayCue(cueID, wearingCue, null, true);
            }
            GameServices.musicController.SetCueParameter(cueID, wearingParam, 1.0f);
            GameServices.musicController.SetCueParameter(cueID, spawnedParam, 10.0f);
            GameServices.musicController.SetCueParameter(cueID, aggressiveParam, entitiesAggravated ? 1.0f : 0.0f);
            Engine.player.PlayerCamera.ShowLayer("178");

            SCP178EntityController.S.GlassesPutOn();
        }
        
        public void OnUnequip()
        {            
            isEquipped = false;
            // A running tween is killed before the filters are destroyed, because its setters
            // write to those components.
            if (interactSequence != null && !interactSequence.IsComplete()) interactSequence.Kill();
            Destroy(chromatic3DEffect);
            Destroy(colors3DEffect);
            equipSound.StoreParameter("item_equip", 0.0f, true, false);
            equipSound.Play(null, true, null);
            GameServices.musicController.SetCueParameter(cueID, wearingParam, 0.0f);

            Engine.player.PlayerCamera.HideLayer("178");
            
            // Once entities are aggravated, the spawned parameter keeps its value after the
            // glasses come off.
            if (!entitiesAggravated) GameServices.musicController.SetCueParameter(cueID, spawnedParam, 0.0f);
            SCP178EntityController.S.GlassesTakenOff();
        }
        #endregion

        public void OnEntityInteractionBegin()
        {

            // Example: with maxInteractTime 2 and 0.5 seconds already spent, the filters fade to
            // zero over 1.5 seconds. The OnUpdate callback adds frame time, so timeInteracted
            // reaches about 2 when the sequence completes.
            var timeLeft = maxInteractTime - timeInteracted;
            // Killing the previous sequence lets the new tweens start from the filters' current
            // values, so a fade-back in progress is reversed from where it stands.
            if (interactSequence != null && !interactSequence.IsComplete()) interactSequence.Kill();
            interactSequence = DOTween.Sequence();
            interactSequence.Insert(0, DOTween.To(() => chromatic3DEffect.Offset,
                                                  x => chromatic3DEffect.Offset = x,
                                                  0.0f, timeLeft));
            interactSequence.Insert(0, DOTween.To(() => colors3DEffect.Red,
                                                  x => colors3DEffect.Red = x,
                                                  0.0f, timeLeft));
            interactSequence.Insert(0, DOTween.To(() => colors3DEffect.Blue,
                                                  x => colors3DEffect.Blue = x,
                                                  0.0f, timeLeft));
            interactSequence.OnUpdate(delegate ()
            {
                timeInteracted += Time.deltaTime;
                wearingCue.SetParameter(timeLeftParam, maxInteractTime - timeInteracted);
            });
            // Completion is reached only if contact lasts the full remaining time; otherwise
            // OnEntityInteractionEnd kills this sequence first.
            interactSequence.OnComplete(MakeEntitiesHostile);
        }

        public void OnEntityInteractionEnd()
        {
            if (interactSequence != null && !interactSequence.IsComplete()) interactSequence.Kill();
            interactSequence = DOTween.Sequence();
            // The fade back takes as long as contact has lasted so far. After 0.5 seconds of
            // contact, the filters return to Offset 0.005, Red 0.005 and Blue 0.01 over 0.5
            // seconds while timeInteracted counts back down.
            var timeElapsed = timeInteracted;
            interactSequence.Insert(0, DOTween.To(() => chromatic3DEffect.Offset,
                                                  x => chromatic3DEffect.Offset = x,
                                                  0.005f, timeElapsed));
            interactSequence.Insert(0, DOTween.To(() => colors3DEffect.Red,
                                                  x => colors3DEffect.Red = x,
                                                  0.005f, timeElapsed));
            interactSequence.Insert(0, DOTween.To(() => colors3DEffect.Blue,
                                                  x => colors3DEffect.Blue = x,
                                                  0.01f, timeElapsed));
            interactSequence.OnUpdate(delegate ()
            {
                timeInteracted -= Time.deltaTime;
                wearingCue.SetParameter(timeLeftParam, maxInteractTime);
            });
            // The counter is forced to zero at the end, so leftover frame-time drift does not
            // carry into the next contact.
            interactSequence.OnComplete(() => timeInteracted = 0);
        }

        private void MakeEntitiesHostile()
        {
            entitiesAggravated = true;
            // Once entities are hostile, further collision events no longer reach the begin and
            // end handlers, so the filters keep the aggravated look.
            Messenger.RemoveListener(SCPEvents.begin178Collision, OnEntityInteractionBegin);
            Messenger.RemoveListener(SCPEvents.end178Collision, OnEntityInteractionEnd);
            // This runs from the completion callback of the begin sequence, so the previous
            // sequence has already finished and needs no kill.
            interactSequence = DOTween.Sequence();
            // Only Offset and Red return, over 0.2 seconds. Blue stays at zero, the same look
            // CreateAggravatedEffect builds on later equips.
            interactSequence.Insert(0, DOTween.To(() => chromatic3DEffect.Offset,
                                      x => chromatic3DEffect.Offset = x,
                                      0.005f, 0.2f));
            interactSequence.Insert(0, DOTween.To(() => colors3DEffect.Red,
                                                  x => colors3DEffect.Red = x,
                                                  0.005f, 0.2f));
            SCP178EntityController.S.SetEntitiesHostile();
            wearingCue.SetParameter(timeLeftParam, maxInteractTime);
            GameServices.musicController.SetCueParameter(cueID, aggressiveParam, 1.0f);
        }

        private void CreateStandardEffect()
        {
            // Each call adds new components to the player camera, and OnUnequip destroys the pair
            // stored in these fields.
            chromatic3DEffect = Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_Color_Chromatic_Aberration>();
            chromatic3DEffect.Offset = 0.005f;
            colors3DEffect = Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_Colors_Adjust_ColorRGB>();
            colors3DEffect.Red = 0.005f;
            colors3DEffect.Blue = 0.01f;
        }

        private void CreateAggravatedEffect()
        {
            chromatic3DEffect = Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_Color_Chromatic_Aberration>();
            chromatic3DEffect.Offset = 0.005f;
            colors3DEffect = Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_Colors_Adjust_ColorRGB>();
            colors3DEffect.Red = 0.005f;
        }

        private void CleanUpTweens()
        {
        }

        #region SAVE_LOAD_CODE

        /// <summary>
        /// OnLoad is called by the StateStore after creating the instance of SCP178Effect. We pass it the instance
        /// of serialized SCP178EffectData we saved before, so reference it here and update the state of the effect
        /// accordingly.
        /// </summary>
        public override void OnLoad(ComplexEffectData data)
        {
            // data must be an SCP178EffectData; the as-cast gives null for any other type, and the
            // next line would then throw.
            var loaded = data as SCP178EffectData;
            // Only the flag is restored. Filters and cue state are rebuilt when HookUpSingleton
            // sees the flag and calls OnEquip.
            isEquipped = loaded.isEquipped;
        }

        /// <summary>
        /// OnSave is called when the game is saved. We create a new instance of type SCP178EffectData
        /// which describes any information about the GO that is important to reconstituting it later.
        /// That instance is returned from this method.
        /// </summary>
        public override ComplexEffectData OnSave()
        {
            return GetSaveData();
        }

        protected override ComplexEffectData GetSaveData()
        {
            return new SCP178EffectData
            {
                id = ID,
                typeName = GetType().FullName,
                isEquipped = isEquipped
            };
        }

        public class SCP178EffectData : ComplexEffectData
        {
            public bool isEquipped;
        }
        #endregion
    }
}
