// Stand-in for Unity's built-in components Camera (a plain pinhole projection), AudioSource, ParticleSystem, Canvas and CanvasGroup, and for RectTransformUtility.
using System;

namespace UnityEngine
{
    /// <summary>Looks along +z from its position with a fixed vertical field of view of 60 degrees, over the whole screen.</summary>
    public sealed class Camera : Behaviour
    {
        private static float FocalLength => Screen.height / 2f / (float)Math.Tan(Math.PI / 6);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float z = d.z == 0 ? float.Epsilon : d.z;
            return new Vector3(Screen.width / 2f + d.x / z * FocalLength, Screen.height / 2f + d.y / z * FocalLength, d.z);
        }

        /// <summary>The point at depth position.z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float z = position.z;
            return transform.position + new Vector3((position.x - Screen.width / 2f) * z / FocalLength, (position.y - Screen.height / 2f) * z / FocalLength, z);
        }
    }

    /// <summary>Plays nothing; keeps its settings and whether it is playing (until stopped or the clip's length has passed).</summary>
    public sealed class AudioSource : Behaviour
    {
        private float TimeValue;
        private float PlayStartedAt = -1;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1;

        public bool loop { get; set; }

        public float time
        {
            get { return isPlaying ? Math.Min(TimeValue + (Time.UnscaledTime - PlayStartedAt), clip.length) : TimeValue; }
            set { TimeValue = clip == null ? 0 : Math.Max(0, Math.Min(value, clip.length)); }
        }

        public bool isPlaying => PlayStartedAt >= 0 && clip != null && (loop || TimeValue + Time.UnscaledTime - PlayStartedAt < clip.length);

        public void Play()
        {
            PlayStartedAt = Time.UnscaledTime;
        }

        public void Stop()
        {
            PlayStartedAt = -1;
            TimeValue = 0;
        }
    }

    /// <summary>Emits nothing; keeps its seed.</summary>
    public sealed class ParticleSystem : Component
    {
        public uint randomSeed { get; set; }

        public void Play()
        {
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    /// <summary>A root screen-space canvas covers the screen: its rect is the screen size divided by scaleFactor.</summary>
    public sealed class Canvas : Behaviour
    {
        private RenderMode RenderModeValue;
        private float ScaleFactorValue = 1;

        public RenderMode renderMode
        {
            get { return RenderModeValue; }
            set { RenderModeValue = value; Host.SceneState.RectMayHaveChanged(transform); }
        }

        public int sortingOrder { get; set; }

        /// <summary>A nested canvas sorts by its own sortingOrder only when this is set.</summary>
        public bool overrideSorting { get; set; }

        /// <summary>Kept only: screen-space overlay needs no camera.</summary>
        public Camera worldCamera { get; set; }

        public float scaleFactor
        {
            get { return ScaleFactorValue; }
            set { ScaleFactorValue = value; Host.SceneState.RectMayHaveChanged(transform); }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>A null camera stands for a screen-space overlay: world positions are screen pixels.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return screenPoint.x >= corners[0].x && screenPoint.x <= corners[2].x && screenPoint.y >= corners[0].y && screenPoint.y <= corners[2].y;
        }

        /// <summary>The rect snapped to whole pixels of the canvas.</summary>
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas)
        {
            Rect r = rectTransform.rect;
            float scale = canvas == null || canvas.scaleFactor == 0 ? 1 : canvas.scaleFactor;
            float xMin = (float)Math.Round(r.xMin * scale) / scale;
            float yMin = (float)Math.Round(r.yMin * scale) / scale;
            return new Rect(xMin, yMin, (float)Math.Round(r.xMax * scale) / scale - xMin, (float)Math.Round(r.yMax * scale) / scale - yMin);
        }
    }
}
