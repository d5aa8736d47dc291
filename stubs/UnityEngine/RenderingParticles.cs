// Stand-in for Unity's particle system (UnityEngine.ParticleSystem and its modules): draws nothing, keeps its settings and its playing state and time.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool _playing;
        private float _playedAt;
        private float _duration = 5f;
        private MinMaxCurve _startLifetime = 5f;
        private MinMaxCurve _startSpeed = 5f;
        private bool _emissionEnabled = true;
        private MinMaxCurve _rateOverTime = 10f;
        private float _velocityXMultiplier = 1f;

        public bool isPlaying => _playing;

        /// <summary>Seconds into the current loop of duration, in scaled time.</summary>
        public float time => _playing ? (Time.time - _playedAt) % Math.Max(_duration, 1e-4f) : 0f;

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (!system._playing)
                {
                    system._playing = true;
                    system._playedAt = Time.time;
                }
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                // This only clears the playing flag, so time reads 0 from then on; Unity's Stop
                // also takes a stop behaviour, whose default ends emission and lets live particles
                // finish.
                system._playing = false;
            }
        }

        private ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                constantMin = constant;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get => _system._duration;
                set => _system._duration = value;
            }

            public MinMaxCurve startLifetime
            {
                get => _system._startLifetime;
                set => _system._startLifetime = value;
            }

            public MinMaxCurve startSpeed
            {
                get => _system._startSpeed;
                set => _system._startSpeed = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get => _system._emissionEnabled;
                set => _system._emissionEnabled = value;
            }

            public MinMaxCurve rateOverTime
            {
                get => _system._rateOverTime;
                set => _system._rateOverTime = value;
            }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem _system;

            internal VelocityOverLifetimeModule(ParticleSystem system)
            {
                _system = system;
            }

            public float xMultiplier
            {
                get => _system._velocityXMultiplier;
                set => _system._velocityXMultiplier = value;
            }
        }
    }
}
