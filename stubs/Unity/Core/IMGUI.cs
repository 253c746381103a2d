// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin): records what each OnGUI pass draws; a button returns true in the pass after a `click` on its label.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Records each OnGUI call's kind and text instead of drawing it, ignoring rects, styles and
    /// colours, and a button returns true only when its label equals PendingClick, never from the
    /// mouse.
    /// </summary>
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        /// <summary>
        /// Copies only the background, alignment and wordWrap, whereas Unity's copy constructor
        /// copies the whole style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            normal.background = other.normal.background;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();

        public TextAnchor alignment { get; set; }

        public bool wordWrap { get; set; }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle box { get; set; } = new GUIStyle { alignment = TextAnchor.UpperCenter };
    }

    public static class GUI
    {
        /// <summary>What the last finished OnGUI pass drew: kind ("Box", "Label", "Button") and text.</summary>
        internal static List<(string, string)> LastPass = new List<(string, string)>();
        private static List<(string, string)> CurrentPass = new List<(string, string)>();

        /// <summary>The label of the button the next pass reports as clicked.</summary>
        internal static string PendingClick;

        public static Color backgroundColor { get; set; } = Color.white;

        public static Color contentColor { get; set; } = Color.white;

        public static GUISkin skin { get; } = new GUISkin();

        public static void Box(Rect position, string text)
        {
            CurrentPass.Add(("Box", text));
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            CurrentPass.Add(("Box", text));
        }

        public static void Label(Rect position, string text)
        {
            CurrentPass.Add(("Label", text));
        }

        public static bool Button(Rect position, string text)
        {
            return Clicked(text);
        }

        internal static bool Clicked(string text)
        {
            CurrentPass.Add(("Button", text));

            if (PendingClick != null && PendingClick == text)
            {
                PendingClick = null;
                return true;
            }

            return false;
        }

        internal static void BeginPass()
        {
            CurrentPass = new List<(string, string)>();
        }

        internal static void EndPass()
        {
            LastPass = CurrentPass;
            PendingClick = null;
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static bool Button(string text)
        {
            return GUI.Clicked(text);
        }
    }
}
