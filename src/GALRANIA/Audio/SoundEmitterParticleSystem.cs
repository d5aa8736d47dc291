/*
 * Restarts a sound event in step with a particle system's loop, so each cycle of the effect gets a
 * fresh sound. While streamed in, it polls the particle system every frame, plays the sound at the
 * start of each cycle, and stops it when the object streams out. Play applies optional volume and
 * attenuation overrides to each new instance. When selected in the editor, it draws spheres for
 * the minimum distance, maximum distance and sound size, taken from the event description or from
 * the overrides.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using FMODUnity;
using FMOD.Studio;
using GALRANIA.Audio;
using GALRANIA.Streaming;
namespace GALRANIA.Audio
{
    [AddComponentMenu("GALRANIA Audio/GALRANIA Particle Sound Emitter")]
    public class SoundEmitterParticleSystem : SimpleStreamableObject
    {
        [SerializeField]
        private SoundEventData _soundEvent;
        public SoundEventData SoundEvent => _soundEvent;

        [SerializeField]
        private bool overrideVolume;

        [SerializeField]
        [Range(-80, 0)]
        private float volumeInDecibels;
        /// <summary>
        /// Maps the -80 to 0 slider linearly onto 0 to 1; for example, -20 gives (-20 + 80) / 80 =
        /// 0.75.
        /// </summary>
        float volumeInPercent
        {
            get
            {
                return (volumeInDecibels + 80f) / 80f;
            }
        }

        [SerializeField]
        private bool overrideAttenuation;

        /// <summary>
        /// The -1 defaults lie outside the slider range; the distances are used only when
        /// overrideAttenuation is set.
        /// </summary>
        [SerializeField]
        [Range(0, 10000)]
        private float overrideMinDistance = -1;

        [SerializeField]
        [Range(0, 10000)]
        private float overrideMaxDistance = -1;

        [SerializeField]
        private ParticleSystem particleSystem;

        [SerializeField]
        private bool preloadSamples;

        /// <summary>
        /// Filled from the event description, and only while gizmos are drawn.
        /// </summary>
        private float minDistance;
        private float maxDistance;
        private float soundSize;

        /// <summary>
        /// Set once the sound has started for the current cycle, so Play runs once per cycle
        /// instead of on every frame of the first second.
        /// </summary>
        private bool atBeginning;
        private bool working;
        /// <summary>
        /// Particle time from the previous frame, used to notice when loops shorter than one second
        /// wrap around.
        /// </summary>
        private float lastTime;

        bool hasPlaybackObject => _soundEvent.PlaybackObject != null;
        /// <summary>
        /// Preloading happens in Awake, before the object streams in, so sample data is loaded
        /// ahead of the first play.
        /// </summary>
        void Awake()
        {
            if (preloadSamples)
            {
                _soundEvent.PreloadSamples();
            }
        }
        public override void OnStreamableEnable(IStreamableParent parent)
        {
            // Without a particle system the component stays idle, because Update checks working
            // before it touches particleSystem.
            if (particleSystem == null)
            {
                return;
            }

            working = true;
        }

        public override void OnStreamableDisable()
        {
            working = false;
            Stop();
        }
        void Update()
        {
            if (working)
            {
                // A paused or stopped system neither plays the sound nor resets atBeginning, so
                // that state carries over until the system runs again.
                if (!particleSystem.isPlaying)
                {
                    return;
                }

                // True during the whole first second of each cycle. For example, with a 5 s
                // duration, times 10.0 to 10.99 match. A duration below 1 always matches, and a
                // new cycle is found when the time wraps back.
                float time = particleSystem.time;
                // Truncated to whole seconds, so a 2.7 s duration acts as 2 s and a 0.5 s duration
                // acts as 0.
                int loopSeconds = (int)particleSystem.main.duration;
                if (loopSeconds == 0 && time < lastTime)
                {
                    atBeginning = false;
                }
                lastTime = time;
                if (loopSeconds == 0 || (int)time % loopSeconds == 0)
                {
                    if (atBeginning == false)
                    {
                        Play();
                        atBeginning = true;
                    }
                }
                else
                {
                    atBeginning = false;
                }
            }

        }

        public void Play()
        {
            // Stopping first keeps this emitter to one playing instance, so loops do not stack
            // overlapping sounds.
            _soundEvent.Stop(true);
            _soundEvent.Play(gameObject, false);
            // The overrides are applied after Play, so they act on the instance that has just
            // started.
            if (overrideVolume)
            {
                _soundEvent.SetVolume(volumeInPercent);
            }
            if (overrideAttenuation)
            {
                _soundEvent.SetMinDistance(overrideMinDistance);
                _soundEvent.SetMaxDistance(overrideMaxDistance);
            }
        }
        public void Stop()
        {
            _soundEvent.Stop(true);
        }


        void OnDrawGizmos()
        {
            Gizmos.DrawIcon(hasPlaybackObject ? _soundEvent.PlaybackObject.transform.position : transform.position
            , "CBComponents/SoundEmitter.png", true);
        }
        void OnDrawGizmosSelected()
        {
            // Draws only when the event description is valid, since the distances are read from
            // it. White marks the minimum distance, grey the maximum distance and cyan the sound
            // size.
            if (_soundEvent.EventDescription.isValid())
            {
                _soundEvent.EventDescription.getMinimumDistance(out minDistance);
                _soundEvent.EventDescription.getMaximumDistance(out maxDistance);
                _soundEvent.EventDescription.getSoundSize(out soundSize);
                Gizmos.color = Color.white;
                Gizmos.DrawWireSphere(
                    hasPlaybackObject ? _soundEvent.PlaybackObject.transform.position : transform.position
                    , overrideAttenuation ? overrideMinDistance : minDistance);
                Gizmos.color = Color.grey;
                Gizmos.DrawWireSphere(
                    hasPlaybackObject ? _soundEvent.PlaybackObject.transform.position : transform.position
                    , overrideAttenuation ? overrideMaxDistance : maxDistance);
                Gizmos.color = Color.cyan;
                Gizmos.DrawWireSphere(
                    hasPlaybackObject ? _soundEvent.PlaybackObject.transform.position : transform.position
                    , soundSize);
            }
        }
    }
}
