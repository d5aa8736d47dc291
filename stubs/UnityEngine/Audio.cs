// Stand-in for Unity's built-in audio components (UnityEngine.AudioListener, AudioClip, audio filters): no sound (the game plays through FMOD); they keep the values set on them.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioChorusFilter : Behaviour
    {
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;

        public float lowpassResonanceQ { get; set; } = 1f;
    }
}
