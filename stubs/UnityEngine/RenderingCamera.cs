// Stand-in for Unity's camera, lights, probes and render settings (UnityEngine.Camera, Light, ReflectionProbe, RenderSettings, QualitySettings, Screen): stored values; Camera projects points for real.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2
    }

    public enum FogMode
    {
        /// <summary>
        /// Has no Linear value, unlike Unity's FogMode, where Linear is 1.
        /// </summary>
        Exponential = 2,
        ExponentialSquared = 3
    }

    public enum ShadowQuality
    {
        Disable,
        /// <summary>
        /// All is 1 here, but Unity's ShadowQuality puts HardOnly at 1 and All at 2, so the two
        /// give different results when cast to or from int.
        /// </summary>
        All
    }

    public enum ShadowResolution
    {
        Low,
        /// <summary>
        /// High is 1 here, but Unity's ShadowResolution has Low, Medium, High and VeryHigh, with
        /// High at 2.
        /// </summary>
        High
    }

    public enum ShadowProjection
    {
        CloseFit,
        StableFit
    }

    public enum ShadowmaskMode
    {
        Shadowmask,
        DistanceShadowmask
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public float farClipPlane { get; set; } = 1000f;

        public int cullingMask { get; set; } = -1;

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public bool allowHDR { get; set; } = true;

        public RenderTexture targetTexture { get; set; }

        /// <summary>Perspective projection from the transform and fieldOfView: x, y in 0..1 across the view, z the depth in world units.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float x = Vector3.Dot(d, t.right);
            float y = Vector3.Dot(d, t.up);
            float z = Vector3.Dot(d, t.forward);
            float aspect = targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height;
            float tanHalf = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Vector3(0.5f + 0.5f * x / (z * tanHalf * aspect), 0.5f + 0.5f * y / (z * tanHalf), z);
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;

        public Color color { get; set; } = Color.white;

        public float range { get; set; } = 10f;
    }

    public class ReflectionProbe : Behaviour
    {
        public ReflectionProbeMode mode { get; set; } = ReflectionProbeMode.Baked;

        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);

        public Texture customBakedTexture { get; set; }
    }

    public static class RenderSettings
    {
        static RenderSettings()
        {
            UnityPlayer.onReset += Clear;
            Clear();
        }

        public static bool fog { get; set; }

        public static FogMode fogMode { get; set; }

        public static Color fogColor { get; set; }

        public static float fogDensity { get; set; }

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; }

        public static Color ambientLight { get; set; }

        public static Material skybox { get; set; }

        public static Light sun { get; set; }

        private static void Clear()
        {
            fog = false;
            fogMode = FogMode.ExponentialSquared;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogDensity = 0.01f;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
            skybox = null;
            sun = null;
        }
    }

    public static class QualitySettings
    {
        private static int _level;

        static QualitySettings()
        {
            UnityPlayer.onReset += Clear;
            Clear();
        }

        /// <summary>The project's quality levels; Unity's default set unless the host sets the project's own.</summary>
        public static string[] names { get; set; }

        public static int GetQualityLevel() => _level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            // The index is clamped to the names list here, and applyExpensiveChanges is ignored;
            // in Unity that flag decides whether costly changes such as anti-aliasing are applied
            // at once.
            _level = Math.Max(0, Math.Min(index, names.Length - 1));
        }

        public static ShadowQuality shadows { get; set; }

        public static ShadowResolution shadowResolution { get; set; }

        public static ShadowProjection shadowProjection { get; set; }

        public static ShadowmaskMode shadowmaskMode { get; set; }

        public static float shadowDistance { get; set; }

        public static float shadowNearPlaneOffset { get; set; }

        public static int shadowCascades { get; set; }

        public static int vSyncCount { get; set; }

        public static int masterTextureLimit { get; set; }

        public static float streamingMipmapsMemoryBudget { get; set; }

        public static int streamingMipmapsRenderersPerFrame { get; set; }

        public static int streamingMipmapsMaxLevelReduction { get; set; }

        public static int streamingMipmapsMaxFileIORequests { get; set; }

        private static void Clear()
        {
            names = new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
            _level = names.Length - 1;
            shadows = ShadowQuality.All;
            shadowResolution = ShadowResolution.High;
            shadowProjection = ShadowProjection.StableFit;
            shadowmaskMode = ShadowmaskMode.DistanceShadowmask;
            shadowDistance = 150f;
            shadowNearPlaneOffset = 3f;
            shadowCascades = 4;
            vSyncCount = 1;
            masterTextureLimit = 0;
            streamingMipmapsMemoryBudget = 512f;
            streamingMipmapsRenderersPerFrame = 512;
            streamingMipmapsMaxLevelReduction = 2;
            streamingMipmapsMaxFileIORequests = 1024;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    /// <summary>A 1920x1080 60 Hz display; SetResolution changes the window as Unity does.</summary>
    public static class Screen
    {
        private static readonly Resolution Desktop = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        private static int _refreshRate;

        static Screen()
        {
            UnityPlayer.onReset += Clear;
            Clear();
        }

        public static int width { get; private set; }

        public static int height { get; private set; }

        public static bool fullScreen { get; set; }

        /// <summary>The display mode in full screen, the desktop otherwise.</summary>
        public static Resolution currentResolution => fullScreen ? new Resolution { width = width, height = height, refreshRate = _refreshRate } : Desktop;

        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            Desktop
        };

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // width and height take the new size at once here, whereas Unity only switches
            // resolution once the current frame has finished.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            _refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : Desktop.refreshRate;
        }

        private static void Clear()
        {
            SetResolution(Desktop.width, Desktop.height, true, Desktop.refreshRate);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }

    public enum ReflectionProbeMode
    {
        Baked,
        /// <summary>
        /// Custom is 1 here, but Unity's ReflectionProbeMode has Baked, Realtime and Custom, with
        /// Custom at 2.
        /// </summary>
        Custom
    }
}
