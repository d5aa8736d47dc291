/*
 * Counts how many doses of a consumable are active, keeping the count in the state store under the
 * variable reference's name. Each dose increments the count and kills the player once it reaches
 * _maxUses. Otherwise the dose heals, stacks one step of two sprint stat effects, tints the camera
 * and restarts a single wear-off coroutine. That coroutine removes one dose every _wearOffTime
 * seconds, repeating until the count is zero, and shows a hint at each step. Loading rebuilds the
 * stacks from the stored count.
 */
namespace GALRANIA.Items
{
    using GALRANIA.Messages;
    using GALRANIA.UI;
    using System.Collections.Generic;
    using UnityEngine;
    using MEC;

    public class SCP207Effect : ComplexEffect, IComplexConsumable
    {
        [SerializeField] private float _healAmount;
        [SerializeField] private int _maxUses;
        [SerializeField] private AttackerData _attackerData;
        [SerializeField] private GALRANIA.GameData.IntVariableReference _variableReference;
        [SerializeField] private AddStatEffect _sprintRegenEffect;
        [SerializeField] private AddStatEffect _sprintSpeedEffect;
        [SerializeField] private HintMessageReference endHintMessage;
        [SerializeField] private HintMessageReference fadeHintMessage;
        [SerializeField] private float _wearOffTime;

        private int currentUses;
        private CameraFilterPack_Color_BrightContrastSaturation scp207Effect;

        public void OnConsume()
        {
            // Reading the count from the store keeps the field in step with the saved value before
            // it is incremented.
            currentUses = GameServices.stateStore.GetInt(_variableReference.name).Get();
            currentUses++;
            // Example: with _maxUses 4, the third dose leaves the count at 3 and DoEffect shows
            // the warning. A fourth dose gives 4, which kills the player and is not stored.
            if (currentUses >= _maxUses)
            {
                Engine.player.InstaKill(_attackerData);
            }
            else
            {
                GameServices.stateStore.SetInt(_variableReference.name, currentUses);
                DoEffect();
            }
        }

        private void DoEffect()
        {
            Engine.player.Heal(_healAmount);
            _sprintSpeedEffect.Do();
            _sprintRegenEffect.Do();
            UpdateVisualEffect();
            // With SingletonBehavior.Overwrite, a running wear-off coroutine under this handle is
            // replaced, so each dose restarts the wait for the next wear-off step.
            wearOffHandle = Timing.RunCoroutineSingleton(_WaitAndWearOff(), wearOffHandle, SingletonBehavior.Overwrite);

            if (currentUses == (_maxUses - 1)) GameServices.ui.hud.messageDisplay.DisplayMessage(new GameInfoMessage("Drinking any more might be a bad idea...", "scp207warning"));
        }

        private CoroutineHandle wearOffHandle;
        private IEnumerator<float> _WaitAndWearOff()
        {
            if (!Engine.GameInProgress) yield return float.NegativeInfinity;
            yield return Timing.WaitForSeconds(_wearOffTime);
            currentUses--;
            GameServices.stateStore.SetInt(_variableReference.name, currentUses);
            _sprintRegenEffect.DecreaseModifiersByOne();
            _sprintSpeedEffect.DecreaseModifiersByOne();
            UpdateVisualEffect();
            // While doses remain, the coroutine schedules itself again and removes one dose per
            // interval.
            if (currentUses > 0)
            {
                HintMessageData hint = GameServices.assetCaches.databaseStore.hintMessageDatabase.GetMessage(fadeHintMessage);
                GameServices.ui.hud.hintDisplay.DisplayMessage(hint);
                wearOffHandle = Timing.RunCoroutineSingleton(_WaitAndWearOff(), wearOffHandle, SingletonBehavior.Overwrite);
            }
            else
            {
                HintMessageData hint = GameServices.assetCaches.databaseStore.hintMessageDatabase.GetMessage(endHintMessage);
                GameServices.ui.hud.hintDisplay.DisplayMessage(hint);
            }            
        }

        private void UpdateVisualEffect()
        {
            // The filter component is added once and reused; later calls only change its values.
            if (scp207Effect == null) scp207Effect = Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_Color_BrightContrastSaturation>();
            scp207Effect.Brightness = 1.0f;
            // Example: with 2 doses, contrast is 1 + 0.02 × 2 / 4 = 1.01 and saturation is 1 + 3 ×
            // 2 / 4 = 2.5. At zero doses both are 1.
            scp207Effect.Contrast = 1.0f + 0.02f * currentUses / 4.0f;
            scp207Effect.Saturation = 1.0f + 3.0f * currentUses / 4.0f;
        }
        #region SAVING/LOADING STUFF
        public override void OnLoad(ComplexEffectData data)
        {
            currentUses = GameServices.stateStore.GetInt(_variableReference.name).Get();
            // One stack of each sprint effect is applied per stored dose, so the wear-off steps
            // have modifiers to remove. The coroutine call is replaced on every pass, leaving one
            // wear-off timer.
            for (int i = 0; i < currentUses; i++)
            {
                _sprintSpeedEffect.Do();
                _sprintRegenEffect.Do();
                UpdateVisualEffect();
                wearOffHandle = Timing.RunCoroutineSingleton(_WaitAndWearOff(), wearOffHandle, SingletonBehavior.Overwrite);
            }
        }

        public override ComplexEffectData OnSave()
        {
            return GetSaveData();
        }
        #endregion
    }

}
