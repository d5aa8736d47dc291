// Stand-in for Unity's legacy input and cursor (UnityEngine.Input, KeyCode, Cursor): answered from an input state that the host and tests set with SetKey, SetAxis and SetMousePosition.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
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

        public static Vector3 mousePosition { get; private set; }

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

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => DownFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float value) ? value : 0f;

        /// <summary>Button 0, 1, 2: the left, right and middle mouse buttons (KeyCode.Mouse0 to Mouse2).</summary>
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        private static void Clear()
        {
            Held.Clear();
            DownFrame.Clear();
            Axes.Clear();
            mousePosition = Vector3.zero;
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
