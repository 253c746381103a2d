/*
 * Builds and drives the layered backdrop drawn behind a window's content. Awake creates the layers
 * as children in draw order: drop shadow, background fill, a masked sigil holding two alternative
 * images, a tiled scanline, a gradient and a darkening overlay, with a blur-material image on the
 * object itself. InitializeWindowBackgroundController must then run to give the shadow its sprite
 * and choose the sigil. The large floral sigil is refitted on every resize or alignment change by
 * cropping its texture through a UV rect.
 */
using System;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

internal class WindowBackgroundController : ExtendedBehaviour
{
    public static readonly Color DropshadowColor = new Color(0f, 0f, 0f, 0.5f);
    public const float DropshadowWidthPixels = 10;

    public static readonly Color DefaultBackgroundColor = ColorLibrary.WindowBackground.ToColor();
    public static readonly Color DefaultSigilColor = ColorLibrary.UIHighlightedDarker.ToColor().SetAlpha(0.375f);
    public static readonly Color DefaultDarkTint = ColorLibrary.WindowBackgroundDarkerTint.ToColor();
    public static readonly Color ScanlineColor = Color.white.SetAlpha(0.0125f);

    public enum SigilType
    {
        Normal = 0,
        FloralLarge = 1,
        None = 2,
    }

    public enum ShadowType
    {
        Normal = 0,
        NoDownwardShadow = 1,
    }

    private Image DropShadow;

    [AccessibleProperty]
    public Color BackgroundColor
    {
        get { return BackImg.color; }
        set { BackImg.color = value; }
    }

    [AccessibleProperty]
    public Color SigilColor
    {
        // Reads only the normal sigil, but the setter writes both images, so they always share one
        // colour.
        get { return NormalSigilImage.color; }
        set
        {
            NormalSigilImage.color = value;
            FloralLargeSigilImage.color = value;
        }
    }

    [AccessibleProperty]
    public Color DarkTintColor
    {
        get { return Darken.color; }
        set { Darken.color = value; }
    }

    private Image Darken;

    [AccessibleProperty]
    public bool IsDark
    {
        // IsActive is true only when the overlay is active in the hierarchy, so this reads false
        // while the whole window is inactive, even after it was set to true.
        get { return Darken.IsActive(); }
        set { Darken.gameObject.SetActive(value); }
    }

    private Image BackImg;

    private GameObject Sigil;
    private Image NormalSigilImage;
    private RawImage FloralLargeSigilImage;

    /// <summary>
    /// Backing field read by SetFloralLargeSigilImageDims; the property setter refits the image at
    /// once.
    /// </summary>
    private bool _IsFloralLargeSigilAlignedRight;
    [AccessibleProperty]
    public bool IsFloralLargeSigilAlignedRight
    {
        get { return _IsFloralLargeSigilAlignedRight; }
        set
        {
            _IsFloralLargeSigilAlignedRight = value;
            SetFloralLargeSigilImageDims();
        }
    }

    private void Awake()
    {
        name = "Window Background";

        // A RectTransform is added if missing, so the stretch and pixel-adjust calls below have
        // one to work with.
        if (gameObject.GetComponent<RectTransform>() == null)
        {
            gameObject.AddComponent<RectTransform>();
        }

        UIFactory.SetCustomStretch(gameObject,
            0f, 0f, 1f, 1f);

        // Created first, so it renders beneath every other child; the offsets make it 10 pixels
        // larger than the window on each side.
        DropShadow = UIFactory.CreateWithComponent<Image>("Drop-shadow", gameObject);
        DropShadow.raycastTarget = false;
        if (DropShadow.gameObject.transform is RectTransform dropshadowRectTransform)
        {
            dropshadowRectTransform.anchorMin = new Vector2(0f, 0f);
            dropshadowRectTransform.anchorMax = new Vector2(1f, 1f);
            dropshadowRectTransform.offsetMin = new Vector2(-DropshadowWidthPixels, -DropshadowWidthPixels);
            dropshadowRectTransform.offsetMax = new Vector2(DropshadowWidthPixels, DropshadowWidthPixels);
        }

        // The blur image sits on this object itself, so Unity draws it before all of the children.
        gameObject.AddComponent<Image>()
            .SetConcise(Color.white, null, MainManager.ResourceManager.GetMaterial("WindowBackgroundBlur"));

        BackImg = UIFactory.CreateWithComponent<Image>("Background", gameObject)
            .SetConcise(DefaultBackgroundColor);
        UIFactory.SetCustomStretch(BackImg.gameObject,
            0f, 0f, 1f, 1f);

        Sigil = UIFactory.CreateEmpty("Masked Sigil", gameObject);
        UIFactory.SetCustomStretch(Sigil,
            0f, 0f, 1f, 1f);
        // RectMask2D clips both sigil images to the window bounds, which matters when the floral
        // image is taller than the window.
        var mask = Sigil.AddComponent<RectMask2D>();

        NormalSigilImage = UIFactory.CreateWithComponent<Image>("Sigil", Sigil)
            .SetConcise(DefaultSigilColor, MainManager.ResourceManager.GetImage("WindowBackgroundSigil_Updated"));
        UIFactory.SetPositionInFixedParent(NormalSigilImage.gameObject,
            new Rect(-32f, -32f, 202f, 250f));

        FloralLargeSigilImage = UIFactory.CreateWithComponent<RawImage>("Floral", Sigil);
        FloralLargeSigilImage.color = DefaultSigilColor;
        FloralLargeSigilImage.texture = MainManager.ResourceManager.GetTexture("window_floral_pattern_large");
        UIFactory.SetCustomStretch(FloralLargeSigilImage.gameObject,
            0f, 0f, 1f, 1f);
        SetFloralLargeSigilImageDims();

        var scanline = UIFactory.CreateWithComponent<Image>("Scanline", gameObject);
        UIFactory.SetCustomStretch(scanline.gameObject,
            0f, 0f, 1f, 1f);
        scanline.SetConcise(ScanlineColor, MainManager.ResourceManager.GetImage("WindowScanline"), null, Image.Type.Tiled);

        var gradient = UIFactory.CreateWithComponent<Image>("Gradient", gameObject);
        UIFactory.SetCustomStretch(gradient.gameObject,
            0f, 0f, 1f, 1f);
        gradient.SetConcise(Color.white, null, MainManager.ResourceManager.GetMaterial("WindowBackgroundGradient"));

        // Created last, so it covers every other layer; it stays hidden until IsDark is set.
        Darken = UIFactory.CreateWithComponent<Image>("Darken", gameObject);
        UIFactory.SetCustomStretch(Darken.gameObject,
            0f, 0f, 1f, 1f);
        Darken.color = DefaultDarkTint;
        Darken.gameObject.SetActive(false);
    }

    /// <summary>
    /// Must run after Awake, since it uses the DropShadow image that Awake created. Any shadow type
    /// other than NoDownwardShadow falls back to the normal sprite, and the sprite is sliced so its
    /// borders keep their size as the window grows.
    /// </summary>
    public void InitializeWindowBackgroundController(ShadowType shadowType = ShadowType.Normal, SigilType sigilType = SigilType.Normal)
    {
        string spriteName;
        switch (shadowType)
        {
            case ShadowType.NoDownwardShadow:
                spriteName = "WindowBackgroundShadow_NoDownward";
                break;
            default:
                spriteName = "WindowBackgroundShadow";
                break;
        }
        DropShadow.SetConcise(DropshadowColor,
            MainManager.ResourceManager.GetImage(spriteName),
            null, Image.Type.Sliced);

        SetSigilType(sigilType);
    }

    private void OnRectTransformDimensionsChange()
    {
        SetFloralLargeSigilImageDims();
    }

    /// <summary>
    /// None, or any unlisted value, hides the whole masked sigil container and leaves the child
    /// images as they were.
    /// </summary>
    public void SetSigilType(SigilType sigilType)
    {
        switch (sigilType)
        {
            case SigilType.Normal:
                Sigil.SetActive(true);
                NormalSigilImage.gameObject.SetActive(true);
                FloralLargeSigilImage.gameObject.SetActive(false);
                break;
            case SigilType.FloralLarge:
                Sigil.SetActive(true);
                NormalSigilImage.gameObject.SetActive(false);
                FloralLargeSigilImage.gameObject.SetActive(true);
                break;
            default:
                Sigil.SetActive(false);
                break;
        }
    }

    private void SetFloralLargeSigilImageDims()
    {
        // The checks make this a no-op when it is called before Awake has built the image, or when
        // no texture was found.
        if (FloralLargeSigilImage != null && FloralLargeSigilImage.texture != null)
	    {
            var rectTransform = GetComponent<RectTransform>();
            if (rectTransform != null)
	        {

                var adjustedRect = RectTransformUtility.PixelAdjustRect(rectTransform, GetComponentInParent<Canvas>());

                // Full width, texture height, centred vertically: a 500-high window with a
                // 300-high texture gives y = 100, and a window shorter than the texture gives a
                // negative y, with the mask trimming the overflow.
                UIFactory.SetPositionInFixedParent(FloralLargeSigilImage.gameObject,
                    new Rect(
                        0,
                        (adjustedRect.height - FloralLargeSigilImage.texture.height) / 2f,
                        adjustedRect.width,
                        FloralLargeSigilImage.texture.height
                        ));

                // The UV width is the share of the texture that fits the window, so the pattern
                // shows at native scale rather than stretched. With a 300-wide window and a
                // 1200-wide texture, the width is 0.25: right alignment starts at 0.75 to show the
                // rightmost quarter, and left alignment starts at 0 to show the leftmost quarter.
                if (_IsFloralLargeSigilAlignedRight)
                {
                    FloralLargeSigilImage.uvRect = new Rect(1f - (adjustedRect.width / FloralLargeSigilImage.texture.width), 0f,
                        (adjustedRect.width / FloralLargeSigilImage.texture.width), 1f);
                }
                else
	            {
                    FloralLargeSigilImage.uvRect = new Rect(0, 0f,
                        (adjustedRect.width / FloralLargeSigilImage.texture.width), 1f);
                }
	        }
	    }
    }
}
