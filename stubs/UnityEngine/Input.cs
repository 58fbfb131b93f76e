// Plain stand-in for Unity's Input (keys, mouse, axes) whose state the host sets, so that the game's scripts run without the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The host holds or releases keys and mouse buttons (stand-in setters); GetKeyDown/GetKeyUp are
    /// true during the first frame after the change only.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new();
        private static HashSet<KeyCode> _pressed = new();
        private static HashSet<KeyCode> _released = new();
        private static HashSet<KeyCode> _down = new();
        private static HashSet<KeyCode> _up = new();

        public static Vector3 mousePosition { get; private set; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && _held.Add(key)) _pressed.Add(key);
            else if (!down && _held.Remove(key)) _released.Add(key);
        }

        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>"Horizontal" (A/D, arrows) or "Vertical" (S/W, arrows): -1, 0 or 1, without smoothing.</summary>
        public static float GetAxisRaw(string axisName)
        {
            // Only these two axis names exist here. Any other name, including Unity's default axes
            // such as Mouse X, Jump or Fire1, throws.
            return axisName switch
            {
                "Horizontal" => Axis(KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow),
                "Vertical" => Axis(KeyCode.S, KeyCode.DownArrow, KeyCode.W, KeyCode.UpArrow),
                _ => throw new System.ArgumentException($"Input Axis {axisName} is not setup.")
            };
        }

        /// <summary>
        /// Returns the raw value, so keys switch it straight between -1, 0 and 1. Unity's GetAxis
        /// eases keyboard axes toward that value using each axis's sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        private static float Axis(KeyCode neg, KeyCode negAlt, KeyCode pos, KeyCode posAlt)
        {
            float value = 0f;
            if (GetKey(pos) || GetKey(posAlt)) value += 1f;
            if (GetKey(neg) || GetKey(negAlt)) value -= 1f;
            return value;
        }

        internal static void BeginFrame()
        {
            _down = _pressed;
            _up = _released;
            _pressed = new HashSet<KeyCode>();
            _released = new HashSet<KeyCode>();
        }

        internal static void ResetState()
        {
            _held.Clear();
            _pressed.Clear();
            _released.Clear();
            _down.Clear();
            _up.Clear();
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Only a subset of Unity's KeyCode members is defined, so keys such as keypad or joystick
    /// buttons do not exist here.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
