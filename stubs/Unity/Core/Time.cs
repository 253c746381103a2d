// Stand-in for UnityEngine.Time and Screen: a fixed step of 0.05 s per frame, and a screen of a set size (1920x1080 unless set).
using System;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    public static class Time
    {
        internal const double Step = 0.05;
        internal static int FrameCount;
        private static double TimeValue;

        public static float time => (float)TimeValue;

        /// <summary>Unity's unscaled time: the same as time, as nothing scales it.</summary>
        internal static float UnscaledTime => time;

        public static float fixedTime => time;

        /// <summary>The frame's step in game time.</summary>
        public static float deltaTime => (float)Step;

        internal static void Reset()
        {
            FrameCount = 0;
            TimeValue = 0;
        }

        internal static void Advance()
        {
            FrameCount++;
            TimeValue += Step;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public override string ToString()
        {
            return width + " x " + height;
        }
    }

    /// <summary>
    /// The display is the size the runner started with; the window can be set smaller, never larger. A
    /// windowed player reads the display's size as currentResolution, a full-screen one its own.
    /// </summary>
    public static class Screen
    {
        private static readonly int[][] StandardSizes =
        {
            new[] { 800, 600 }, new[] { 1024, 768 }, new[] { 1280, 720 }, new[] { 1366, 768 }, new[] { 1600, 900 },
            new[] { 1920, 1080 }, new[] { 2560, 1440 }, new[] { 3840, 2160 }
        };

        internal static int DisplayWidth = 1920;
        internal static int DisplayHeight = 1080;

        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static bool fullScreen { get; set; }

        public static Resolution currentResolution => fullScreen ? new Resolution { width = width, height = height } : new Resolution { width = DisplayWidth, height = DisplayHeight };

        /// <summary>The standard sizes that fit the display, and the display's own size.</summary>
        public static Resolution[] resolutions => StandardSizes
            .Where(s => s[0] <= DisplayWidth && s[1] <= DisplayHeight && (s[0] != DisplayWidth || s[1] != DisplayHeight))
            .Select(s => new Resolution { width = s[0], height = s[1] })
            .Append(new Resolution { width = DisplayWidth, height = DisplayHeight })
            .ToArray();

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = Math.Min(width, DisplayWidth);
            Screen.height = Math.Min(height, DisplayHeight);
            fullScreen = fullscreen;
            SceneState.ScreenMayHaveChanged();
        }

        internal static void Reset(int displayWidth, int displayHeight)
        {
            DisplayWidth = displayWidth;
            DisplayHeight = displayHeight;
            width = displayWidth;
            height = displayHeight;
            fullScreen = false;
        }
    }
}
