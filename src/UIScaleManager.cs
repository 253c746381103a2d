/*
 * Holds the UI scale factor: screen-pixel positions are divided by the multiplier to get scaled UI
 * units and multiplied to go back, and extension methods route Vector2 and Vector3 through the
 * instance on MainManager. On Awake the largest allowed multiplier is derived from the screen size
 * and either the saved multiplier or a default is loaded. Set clamps, stores in Settings and
 * raises ScaleChanged.
 */
using System;
using UnityEngine;

static class UIScalingExtensions
{
    public static Vector2 Scale(this Vector2 screenPos)
    {
        return MainManager.UIScaleManager.Scale(screenPos);
    }
    /// <summary>
    /// Vector3 converts implicitly to Vector2, so z is dropped.
    /// </summary>
    public static Vector2 Scale(this Vector3 screenPos)
    {
        return MainManager.UIScaleManager.Scale(screenPos);
    }
    public static Vector2 Unscale(this Vector2 scaledScreenPos)
    {
        return MainManager.UIScaleManager.Unscale(scaledScreenPos);
    }
    public static Vector2 Unscale(this Vector3 scaledScreenPos)
    {
        return MainManager.UIScaleManager.Unscale(scaledScreenPos);
    }
}

class UIScaleManager : ExtendedBehaviour
{
    public delegate void UIScaleChanged(float scaleMultiplier);
    public event UIScaleChanged ScaleChanged;
    public float MaxScaleMultiplier { get; private set; }
    public float ScaleMultiplier { get; private set; }
    public float ScaledScreenWidth { get { return Screen.width / ScaleMultiplier; } }
    public float ScaledScreenHeight { get { return Screen.height / ScaleMultiplier; } }
    private int ScreenWidthLastFrame;
    private int ScreenHeightLastFrame;

    private void Awake()
    {
        UpdateValues();
    }
    public void Set(float scaleMultiplier)
    {
        // The range is 1 to MaxScaleMultiplier, so a request of 3 with a 1.75 maximum stores 1.75.
        scaleMultiplier = Math.Max(1, Math.Min(MaxScaleMultiplier, scaleMultiplier));

        ScaleMultiplier = scaleMultiplier;
        Settings.UI_Scale = ScaleMultiplier;
        Debug.Log("UI Scale Multiplier Changed to " + ScaleMultiplier);

        if (ScaleChanged != null)
            ScaleChanged(ScaleMultiplier);
    }
    public Vector2 Scale(Vector2 screenPos)
    {
        return screenPos / ScaleMultiplier;
    }
    public Vector2 Unscale(Vector2 scaledScreenPos)
    {
        return scaledScreenPos * ScaleMultiplier;
    }
    public void ResetToDefault()
    {
        if (ScaleMultiplier != GetDefaultScaleMultiplier())
            Set((int)MaxScaleMultiplier);
    }
    void UpdateValues()
    {
        // Ratio of the screen to a 1366x768 reference; the loop keeps the last quarter step
        // strictly below it, e.g. 2560x1440 gives 1.874 and a maximum of 1.75, and screens smaller
        // than the reference keep 1.
        float screenSize = Math.Min(Screen.width / 1366f, Screen.height / 768f);
        MaxScaleMultiplier = 1;
        for (float i = 1; i < screenSize; i += 0.25f)
            MaxScaleMultiplier = i;
        Debug.Log("Max UI Scale = " + MaxScaleMultiplier);

        //Setting is default or whatever came from settings has too high a multiplier.
        if (!Settings.IsUIScaleDefaultSet)
        {
            Settings.UI_Scale = ScaleMultiplier = GetDefaultScaleMultiplier();
            Debug.Log("Set First Time UI Scale Multiplier = " + ScaleMultiplier);
            Settings.IsUIScaleDefaultSet = true;
        }
        else
        {
            // The saved value is capped by this screen's maximum but not written back.
            ScaleMultiplier = Math.Min(MaxScaleMultiplier, Settings.UI_Scale);
            Debug.Log("UI Scale Multiplier = " + ScaleMultiplier);
        }
    }

    private float GetDefaultScaleMultiplier()
    {
        // Whole-number part of the maximum, e.g. 1.75 gives 1.
        return (int)MaxScaleMultiplier;
    }
}
