/*
 * Builds a small please-wait banner with a drop shadow and a large header message, and fades it in
 * each time it is enabled. OnEnable records the start time and Update raises the opacity until it
 * reaches full after AnimationDelay seconds.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class PleaseWaitPanelController : ExtendedBehaviour
{
    #region Constants
    private static readonly Vector2 Size = new Vector2(200, 48);
    private const float AnimationDelay = 0.2f;
    #endregion
    
    #region Initialization
    private void Awake()
    {
        // Bookkeeping
        name = "Please Wait Message";
        UIFactory.SetSize(gameObject, Size);
        UIFactory.SetPositionFromTopMiddle(gameObject, 0, -10);

        CanvasGroup = gameObject.AddComponent<CanvasGroup>();
        // The banner never catches pointer events, so clicks pass through to whatever lies beneath
        // it.
        CanvasGroup.blocksRaycasts = false;

        // Halving the background colour darkens it but also halves its alpha, so the alpha is
        // reset to 1 to keep the banner opaque.
        gameObject.AddComponent<Image>().color = (ColorLibrary.Background.ToColor() * 0.5f).SetAlpha(1.0f);
        var dropShadow = UIFactory.CreateWithComponent<Image>("Drop Shadow", gameObject);
        RectTransform rect = dropShadow.gameObject.transform as RectTransform;
        if (rect != null)
        {
            rect.anchorMin = new Vector2(0f, 0f);
            rect.anchorMax = new Vector2(1f, 1f);
            // The shadow extends 10 units past each edge of the banner.
            rect.offsetMin = new Vector2(-10f, -10f);
            rect.offsetMax = new Vector2(10f, 10f);
        }
        dropShadow.SetConcise(WindowBackgroundController.DropshadowColor, MainManager.ResourceManager.GetImage("WindowBackgroundShadow"), null, Image.Type.Sliced);

        TextRenderer textRenderer = TextRenderer.CreateWithinContainer(gameObject);
        textRenderer.InitializeTextRenderer(
            null,
            TextType.HeaderLarge,
            TextAlignmentOptions.Center,
            LazyText.Get(Parameters.GetString("General.InGamePleaseWaitMessage"), null, null, null, null, null, null, null, null),
            TextLinkMode.Inactive,
            ColorLibrary.Header.ToColor(),
            null,
            true);
        UIFactory.SetCustomStretch(textRenderer.ContainerObject, 0, 0, 1, 1);
    }

    private void OnEnable()
    {
        // Resetting the start time makes the alpha 0 on the first enabled frame, so every
        // reappearance fades in again.
        ActiveTime = Time.time;
        CanvasGroup.alpha = Mathf.Min(1.0f, (Time.time - ActiveTime) / AnimationDelay);
    }
    #endregion

    #region Private Fields
    private CanvasGroup CanvasGroup;
    private float ActiveTime;
    #endregion
    #region Update
    private void Update()
    {
        // Elapsed time over AnimationDelay, capped at 1; 0.1 seconds after enabling gives an alpha
        // of 0.5.
        CanvasGroup.alpha = Mathf.Min(1.0f, (Time.time - ActiveTime) / AnimationDelay);
    }
    #endregion
}
