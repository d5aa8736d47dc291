// Stand-in for Unity's legacy input and cursor (UnityEngine.Input, KeyCode, Cursor): answered from an input state that the host and tests set with SetKey and SetAxis; the mouse stays at the origin.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32,
        BackQuote = 96,
        E = 101,
        Q = 113,
        F11 = 292,
        Mouse0 = 323,
        Mouse1 = 324
    }

    /// <summary>
    /// A press made with SetKey shows as Down during the next frame the player loop runs
    /// (Time.frameCount + 1 at the time of the call), and only then, as keys reach Unity between frames.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, int> DownFrame = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        static Input()
        {
            UnityPlayer.onReset += Clear;
        }

        public static Vector3 mousePosition => Vector3.zero;

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && Held.Add(key))
            {
                DownFrame[key] = Time.frameCount + 1;
            }
            else if (!pressed)
            {
                Held.Remove(key);
            }
        }

        public static void SetAxis(string axisName, float value) => Axes[axisName] = value;

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => DownFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float value) ? value : 0f;

        /// <summary>Button 0 and 1: the left and right mouse buttons (KeyCode.Mouse0 and Mouse1).</summary>
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        private static void Clear()
        {
            Held.Clear();
            DownFrame.Clear();
            Axes.Clear();
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        static Cursor()
        {
            UnityPlayer.onReset += Clear;
        }

        public static CursorLockMode lockState { get; set; }

        public static bool visible { get; set; } = true;

        private static void Clear()
        {
            lockState = CursorLockMode.None;
            visible = true;
        }
    }
}
