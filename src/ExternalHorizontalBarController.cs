/*
 * Shows a BarController taken from MainManager.GlobalObjectPool under this game object and
 * stretched to fill it. OnDestroy gives the bar back to the pool. Set writes the bar's value.
 * SetColors and SetColor fill in the bar's colors, with each border a darkened shade of its fill.
 */
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using System.Linq;
using UnityEngine;
using Rect = UnityEngine.Rect;

internal class ExternalHorizontalBarController : ControlController<IHorizontalBarSubController>, IHorizontalBarController
{
    private BarController HorizontalBar;

    #region Constructors

    public ExternalHorizontalBarController() : base() { }

    #endregion

    #region Monobehaviour Methods

    private void Awake()
    {
        // The bar comes from the shared global pool instead of being created, so it must be
        // released back when this wrapper goes away.
        HorizontalBar = MainManager.GlobalObjectPool.Get<BarController>(gameObject);
        // Stretching across the full area means resizing the wrapper resizes the bar, so there is
        // no Rect override here.
        UIFactory.SetCustomStretch(HorizontalBar.gameObject, 0, 0, 1, 1);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Call initialize from the subcontroller.
    /// </summary>
    /// <param name="subController"></param>
    public void InitializeExternalHorizontalBarController(GameManager gameManager, IHorizontalBarSubController subController, Rect targetRect)
    {
        InitializeControlController(gameManager, subController, targetRect);
    }

    void OnDestroy()
    {
        // This runs when Unity destroys the object, including through Release, so the bar goes
        // back to the pool.
        MainManager.GlobalObjectPool.Release(HorizontalBar);
    }

    public void Set(float value)
    {
        HorizontalBar.Value = value;
    }

    public void SetColors(RGBColor positive, RGBColor neutral, RGBColor negative)
    {
        HorizontalBar.Color = positive.ToColor();
        HorizontalBar.BorderColor = positive.ToColor().Darken(0.5f);
        // The neutral color is used only for the border shown at zero, darkened like the other
        // borders.
        HorizontalBar.BorderColorIfZero = neutral.ToColor().Darken(0.5f);
        // Negative values use their own fill and border, so a bar can show the sign by color.
        HorizontalBar.ColorIfNegative = negative.ToColor();
        HorizontalBar.BorderColorIfNegative = negative.ToColor().Darken(0.5f);
    }

    public void SetColor(RGBColor color)
    {
        // All fills use this one color and all borders use its darkened shade, so the sign does
        // not change the look.
        HorizontalBar.Color = color.ToColor();
        HorizontalBar.BorderColor = color.ToColor().Darken(0.5f);
        HorizontalBar.BorderColorIfZero = color.ToColor().Darken(0.5f);
        HorizontalBar.ColorIfNegative = color.ToColor();
        HorizontalBar.BorderColorIfNegative = color.ToColor().Darken(0.5f);
    }

    #endregion
}
