/*
 * A clickable duck that runs a timed light and particle show. OnChunkLoaded hooks the click and
 * records the duck light's resting intensity. A click while nothing is playing disables further
 * clicks and starts _DoSequence. The sequence starts a music cue and tweens the duck light and
 * every SparkleLight up over fadeInLength. It then starts the particles and, after the rest of
 * sequenceLength, calls StopEffect. StopEffect fades everything back over half a second and
 * re-enables clicking; OnStreamableDisable kills the coroutine and runs StopEffect at once.
 */
using GALRANIA.Streaming;
using MEC;
using MirzaBeig.ParticleSystems;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GALRANIA.Audio;

namespace GALRANIA.Ducks {

    /// <summary>
    /// Pairs a Unity light with a volumetric light so both move between resting and effect values
    /// together.
    /// </summary>
    [System.Serializable]
    public class SparkleLight {
        public Light light;
        public HxVolumetricLight hxLight;

        public float initialIntensity;
        public float effectIntensity;
        public float initialDensity;
        public float effectDensity;

        public void StartEffect(float duration) {
            light.DOIntensity(effectIntensity, duration);
            // Tweens from the current density rather than from initialDensity, so an interrupted
            // fade continues from wherever it stopped.
            DOTween.To(x => hxLight.Density = x, hxLight.Density, effectDensity, duration);
        }
        public void StopEffect(float duration) {
            light.DOIntensity(initialIntensity, duration);
            DOTween.To(x => hxLight.Density = x, hxLight.Density, initialDensity, duration);
        }
    }

    public class CrystalDuck : SimpleStreamableObject {

        [SerializeField] private MirzaBeig.ParticleSystems.ParticleSystems crystalSystem;
        [SerializeField] private ClickableObject _clickable;
        [SerializeField] private Light _duckLight;
        [SerializeField] private SparkleLight[] _sparkleLights;
        [SerializeField] private MusicCueData crystalSequenceMusic;

        [SerializeField] private float sequenceLength = 30f;
        [SerializeField] private float fadeInLength = 0.6f;
        /// <summary>
        /// Not serialized, so the peak duck-light intensity of 4 can only be changed here.
        /// </summary>
        float effectLightIntensity = 4.0f;

        bool isPlaying = false;
        float initialIntensity;
        CoroutineHandle sequenceHandle;

        public override void OnChunkLoaded() {
            _clickable.onClick += AddEffect;
            // Captured here and used by StopEffect as the intensity to fade back to.
            initialIntensity = _duckLight.intensity;
        }

        public override void OnStreamableDisable() {
            Timing.KillCoroutines(sequenceHandle);
            StopEffect();
        }

        void AddEffect() {
            if (isPlaying) return;
            isPlaying = true;
            _clickable.DisableInteraction();
            sequenceHandle = Timing.RunCoroutine(_DoSequence());
        }

        void StopEffect() {
            crystalSystem.stop();
            _duckLight.DOIntensity(initialIntensity, 0.5f);
            for(int i = 0; i < _sparkleLights.Length; ++i) {
                _sparkleLights[i].StopEffect(0.5f);
            }
            // After the fades are issued, this skips the flag reset and clickable access if the
            // duck has already been destroyed.
            if (this == null) return;
            isPlaying = false;
            _clickable.EnableInteraction();
        }

        IEnumerator<float> _DoSequence() {
            GameServices.musicController.PlayCue("crystalDuckLoop", crystalSequenceMusic);
            _duckLight.DOIntensity(effectLightIntensity, fadeInLength);
            for (int i = 0; i < _sparkleLights.Length; ++i) {
                _sparkleLights[i].StartEffect(fadeInLength);
            }
            yield return Timing.WaitForSeconds(fadeInLength);
            // Checks whether the duck was destroyed during the wait before touching its particles.
            if (this == null) yield break;
            crystalSystem.play();

            // Waits for the remainder so the whole show lasts sequenceLength; with the defaults
            // that is 30 - 0.6 = 29.4 seconds after the particles start.
            yield return Timing.WaitForSeconds(sequenceLength-fadeInLength);
            if (this == null) yield break;
            StopEffect();
        }
    }
}
