/*
 * Exposes the master, sound-effect and music volumes as properties that read from and write
 * straight to FMOD mixer buses through RuntimeManager, plus a plain subtitles flag. The buses hold
 * the real state, and the backing fields only mirror the last value read or written. Because of
 * that, each getter queries FMOD again. LoadDefaults sets each volume to 1 and turns subtitles on.
 */
using FMODUnity;
using MK.Toon;
using UnityEngine;

namespace GALRANIA.Settings
{
    public class AudioSettings : SettingsData
    {
        private float _audioVolume;

        private float _sfxVolume;

        private float _musicVolume;

        public float audioVolume
        {
            get
            {
                // getVolume writes into the backing field through its out parameter, so the getter
                // returns the bus's current volume rather than a stored copy.
                RuntimeManager.GetBus("bus:/").getVolume(out _audioVolume);
                return _audioVolume;
            }
            set
            {
                _audioVolume = value;
                RuntimeManager.GetBus("bus:/").setVolume(value);
            }
        }
        
        public float sfxVolume
        {
            get
            {
                RuntimeManager.GetBus("bus:/2 - SFX").getVolume(out _sfxVolume);
                return _sfxVolume;
            }
            set
            {
                // One value drives two buses: the SFX and UI buses both receive it, while the
                // getter reads back only the SFX bus.
                _sfxVolume = value;
                FMOD.Studio.Bus sfx = RuntimeManager.GetBus("bus:/2 - SFX");
                FMOD.Studio.Bus ui = RuntimeManager.GetBus("bus:/3 - UI");
                
                sfx.setVolume(value);
                ui.setVolume(value);
            }
        }
        
        public float musicVolume
        {
            get
            {
                RuntimeManager.GetBus("bus:/1 - Music").getVolume(out _musicVolume);
                return _musicVolume;
            }
            set
            {
                _musicVolume = value;
                RuntimeManager.GetBus("bus:/1 - Music").setVolume(value);
            }
        }

        public bool enableSubtitles;


        public AudioSettings(SettingsCache cache) : base(cache)
        {
        }

        public override void LoadDefaults()
        {
            audioVolume = 1;

            sfxVolume = 1;

            musicVolume = 1;

            enableSubtitles = true;
        }
    }
}
