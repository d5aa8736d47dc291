// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): a profile holds effect settings whose parameter values are kept and read back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing
        {
            None,
            FastApproximateAntialiasing,
            SubpixelMorphologicalAntialiasing,
            TemporalAntialiasing
        }

        public Antialiasing antialiasingMode;
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile { get; set; }
    }

    public class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        // The first effect of type T in the profile, or null when it holds none.
        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings setting in settings)
            {
                if (setting is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class ParameterOverride<T>
    {
        public T value;
    }

    public sealed class BoolParameter : ParameterOverride<bool>
    {
    }

    public sealed class FloatParameter : ParameterOverride<float>
    {
    }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter();
    }

    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
    }

    public sealed class Bloom : PostProcessEffectSettings
    {
    }

    public sealed class MotionBlur : PostProcessEffectSettings
    {
    }

    public sealed class ScreenSpaceReflections : PostProcessEffectSettings
    {
    }

    public sealed class Grain : PostProcessEffectSettings
    {
    }

    public sealed class DepthOfField : PostProcessEffectSettings
    {
    }

    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter postExposure = new FloatParameter();
    }
}

// Version 1 of the stack: imported, nothing in it used.
namespace UnityEngine.PostProcessing
{
}
