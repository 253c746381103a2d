// Stand-in for UnityEngine.Input and KeyCode: the key the `key` command holds for one frame, and the pointer position the commands move.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();

        /// <summary>Screen pixels from the bottom left.</summary>
        public static Vector3 mousePosition { get; internal set; }

        public static bool anyKey => HeldKeys.Count > 0;

        /// <summary>No command holds a mouse button or turns the wheel across frames: clicks and drags happen between frames.</summary>
        public static Vector2 mouseScrollDelta => Vector2.zero;

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetKey(KeyCode key)
        {
            return HeldKeys.Contains(key);
        }

        /// <summary>A key held by `key` goes down and up within its one frame.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return HeldKeys.Contains(key);
        }

        internal static void Reset()
        {
            HeldKeys.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308
    }
}
