/*
 * A consumable effect that heals the player by 20 and runs a timed camera filter. Initialize adds
 * a steam blur and an RGB color filter to the player camera, with the blur radius at zero. Each
 * consume kills any running effect coroutine, heals the player and starts the coroutine again. The
 * coroutine tweens the blur radius and the red and blue adjustments up over cameraEffectDuration
 * seconds while it waits the same time, then tweens all three back to zero over 1.5 seconds.
 * OnLoad restores nothing.
 */
using GALRANIA.Animations;
using GALRANIA.Items;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Items
{
    public class PatronPropPickle : ComplexEffect, IComplexConsumable
    {
        private CoroutineHandle _CameraEffectHandle;
        #region ConsummeItem
        [SerializeField]
        private int cameraEffectDuration = 10;

        private CameraFilterPack_Blur_Steam steamFilter;
        private CameraFilterPack_Colors_Adjust_ColorRGB colorFilter;

        #endregion

        public override void Initialize()
        {
            base.Initialize();
            steamFilter = Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_Blur_Steam>();
            colorFilter = Engine.player.PlayerCamera.gameObject.AddComponent<CameraFilterPack_Colors_Adjust_ColorRGB>();
            steamFilter.Radius = 0f;
        }

        public void OnConsume()
        {
            if (_CameraEffectHandle != null)
            {
                // Killing the old coroutine restarts the timer, so the fade-out comes a full
                // duration after the latest consume.
                Timing.KillCoroutines(_CameraEffectHandle);
            }

            Engine.player.Heal(20);
            _CameraEffectHandle = Timing.RunCoroutine(_CameraEffect());
        }

        public override void OnLoad(ComplexEffectData data)
        {
        }

        public override ComplexEffectData OnSave()
        {
            return GetSaveData();
        }

        public IEnumerator<float> _CameraEffect()
        {
            TweenEffectOn(cameraEffectDuration);
            yield return Timing.WaitForSeconds(cameraEffectDuration);
            TweenEffectOff();
        }

        /// <summary>
        /// The 0.25 default applies only when no duration is passed; _CameraEffect always passes
        /// cameraEffectDuration.
        /// </summary>
        private void TweenEffectOn(float duration = 0.25f)
        {
            DOTween.To(() => steamFilter.Radius, x => steamFilter.Radius = x, 0.02f, duration)
                .SetEase(Ease.InCirc);
            DOTween.To(() => colorFilter.Red, x => colorFilter.Red = x, 0.02f, duration)
                .SetEase(Ease.InCirc);
            DOTween.To(() => colorFilter.Blue, x => colorFilter.Blue = x, 0.01f, duration)
                .SetEase(Ease.InCirc);
        }

        private void TweenEffectOff()
        {
            DOTween.To(() => steamFilter.Radius, x => steamFilter.Radius = x, 0f, 1.5f);
            DOTween.To(() => colorFilter.Red, x => colorFilter.Red = x, 0f, 1.5f);
            DOTween.To(() => colorFilter.Blue, x => colorFilter.Blue = x, 0f, 1.5f);
        }

    }
}
