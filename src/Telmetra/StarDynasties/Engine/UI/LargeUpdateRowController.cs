/*
 * Builds and fills one tall row of the turn summary's update list. The row holds a primary
 * character card, a scene image, up to four smaller character cards, a summary text and a context
 * icon. Awake creates every child once at fixed rects derived from the static layout constants.
 * InitializeLargeUpdateRowController then fills those children from the row's VisibleUpdate, so
 * Awake has to run first. Clicking the row opens the update in the update panels and hides the
 * turn summary panel. Hovering the context icon opens a context panel that all rows share through
 * the turn summary controller, and places it on screen.
 */
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Evaluator;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Telmetra.StarDynasties.Engine.UI
{
    // ====================================================================
    //
    // ====================================================================
    internal class LargeUpdateRowController : PooledBehaviour
    {
        public const float BorderHeight = 1;
        public const float TextHeight = 48;

        public static readonly RectOffset Margin = new RectOffset(0, 0, 4, 4);
        public static readonly Vector2 Spacing = new Vector2(4, 4);

        /// <summary>
        /// Secondary cards are 64 tall, with their width taken from the card aspect ratio.
        /// </summary>
        private static readonly Vector2 CardSize = new Vector2(64 * ReactionCharacterCardController.AspectRatio, 64);
        /// <summary>
        /// The scene image is as tall as one text line plus one card row plus one gap, 48 + 64 + 4
        /// = 116, and 16:9 wide, about 206.2.
        /// </summary>
        private static readonly Vector2 ImageSize = new Vector2((48 + CardSize.y + Spacing.y) * 1.7777778f, 48 + CardSize.y + Spacing.y);
        /// <summary>
        /// The primary card takes the image's full 116 height, with its width set by the card
        /// aspect ratio.
        /// </summary>
        private static readonly Vector2 PrimaryCardSize = new Vector2(ImageSize.y * 1 * ReactionCharacterCardController.AspectRatio, ImageSize.y * 1);
        /// <summary>
        /// The text gets whatever width the row has left after the primary card, the image and the
        /// two gaps between them; the 20 taken off matches the row width in Size.
        /// </summary>
        private static readonly Vector2 TextSize = new Vector2(RevTurnSummaryController.UpdateListRect.width - 20 - Margin.left - Margin.right - ImageSize.x - Spacing.x - PrimaryCardSize.x - Spacing.x, TextHeight);
        private static readonly Vector2 ContextSize = new Vector2(32, 32);

        /// <summary>
        /// Row height is 4 + 116 + 4 + 1 + 4 = 129, and the row is 20 narrower than the list rect.
        /// </summary>
        public static readonly Vector2 Size = new Vector2(RevTurnSummaryController.UpdateListRect.width - 20, Margin.top + ImageSize.y + Spacing.y + BorderHeight + Margin.bottom);

        /// <summary>
        /// The rects count y up from the row's bottom: the border fills y 4 to 5, and the image,
        /// card bank and context icon start one gap above it at y 9.
        /// </summary>
        private static readonly Rect BorderRect = new Rect(Margin.left, Margin.bottom, Size.x - Margin.left - Margin.right, BorderHeight);
        /// <summary>
        /// Placed from the top, 129 - 4 - 116 = 9, so its bottom lines up with the image and card
        /// bank at y 9.
        /// </summary>
        private static readonly Rect PrimaryCardRect = new Rect(Margin.left, Size.y - Margin.top - PrimaryCardSize.y, PrimaryCardSize.x, PrimaryCardSize.y);
        private static readonly Rect ImageRect = new Rect(PrimaryCardRect.xMax + Spacing.x, BorderRect.yMax + Spacing.y, ImageSize.x, ImageSize.y);
        /// <summary>
        /// Wide enough for four cards, each followed by one gap, starting one gap to the right of
        /// the image.
        /// </summary>
        private static readonly Rect CardBankRect = new Rect(ImageRect.xMax + Spacing.x, BorderRect.yMax + Spacing.y, (CardSize.x + Spacing.x) * 4, CardSize.y);
        /// <summary>
        /// The text sits above the card bank at y 9 + 64 + 4 = 77, so its top at 125 meets the top
        /// margin.
        /// </summary>
        private static readonly Rect TextRect = new Rect(ImageRect.xMax + Spacing.x, CardBankRect.yMax + Spacing.y, TextSize.x, TextSize.y);
        private static readonly Rect ContextRect = new Rect(Size.x - ContextSize.x - Margin.right, BorderRect.yMax + Spacing.y, ContextSize.x, ContextSize.y);
        
        private GameManager GameManager;

        private RevTurnSummaryController TurnPanelController;
        private TooltipController TooltipController;
        private VisibleUpdate Update;

        private ReactionCharacterCardController PrimaryCard;
        private Image UpdateImage;
        private TextRenderer SummaryText;
        private List<ReactionCharacterCardController> CardList = new List<ReactionCharacterCardController>();
        private Image ContextImage;

        // ====================================================================
        // 
        // ====================================================================
        private void Awake()
        {
            // This name marks a row that has not been filled; initialization replaces it as its
            // last step.
            name = "Update List View Item (Uninitialized)";
            // A GameObject holds at most one transform, so a RectTransform is added only when none
            // is present.
            if (gameObject.GetComponent<RectTransform>() == null)
                gameObject.AddComponent<RectTransform>();
            UIFactory.SetSize(gameObject, Size.x, Size.y);

            // The tooltip controller gets its GameManager only later, in
            // InitializeLargeUpdateRowController.
            TooltipController = gameObject.AddComponent<TooltipController>();

            var border = UIFactory.CreateWithComponent<Image>("Border", gameObject);
            UIFactory.SetPositionInFixedParent(border.gameObject, BorderRect);
            border.SetConcise(ColorLibrary.Seperator.ToColor());

            // The primary card starts active; initialization hides it when the update has no
            // related characters.
            PrimaryCard = UIFactory.CreateWithComponent<ReactionCharacterCardController>(gameObject);
            UIFactory.SetPositionInFixedParent(PrimaryCard.gameObject, PrimaryCardRect);

            UpdateImage = UIFactory.CreateWithComponent<Image>("Update Scene Image", gameObject);
            UIFactory.SetPositionInFixedParent(UpdateImage.gameObject, ImageRect);

            SummaryText = TextRenderer.CreateWithinContainer(gameObject, ColorLibrary.TextboxLight.ToColor());
            UIFactory.SetPositionInFixedParent(SummaryText.ContainerObject, TextRect);

            // Four secondary card slots are built once and start hidden. Initialization shows
            // only as many as there are extra related characters.
            for (var i = 0; i < 4; i++)
            {
                CardList.Add(UIFactory.CreateWithComponent<ReactionCharacterCardController>(gameObject));
                UIFactory.SetPositionInFixedParent(CardList[i].gameObject, new Rect(CardBankRect.x + (i * (CardSize.x + Spacing.x)), CardBankRect.y, CardSize.x, CardSize.y));
                CardList[i].gameObject.SetActive(false);
            }

            ContextImage = UIFactory.CreateWithComponent<Image>("Context image", gameObject);
            UIFactory.SetPositionInFixedParent(ContextImage.gameObject, ContextRect);

            ContextImage.SetConcise(ColorLibrary.Seperator.ToColor(), MainManager.ResourceManager.GetImage("contexttree"));

            // The context panel opens on hover over the icon, while the update itself opens on a
            // click on the row.
            ContextImage.gameObject.AddComponent<PointerEnterHandler>().PointerEntered += ContextImage_PointerEntered;
            gameObject.GetAddComponent<PointerClickHandler>().PointerClicked += Row_PointerClicked;
        }

        // ====================================================================
        // 
        // ====================================================================
        public void InitializeLargeUpdateRowController(GameManager gameManager, RevTurnSummaryController controller, UpdateLogRow row)
        {
            // These fields are kept for the click and hover handlers, which run after
            // initialization.
            TurnPanelController = controller;
            GameManager = gameManager;
            Update = row.Update;

            TooltipController.InitializeTooltipController(GameManager);

            // The two lists are read by the same index, so character i always takes its happiness
            // and emotions from impacts[i].
            var relatedCharList = Update.RelatedCharacterViewList;
            var impacts = Update.RelatedCharacterEmotionalImpactList;

            // With no related characters the primary card is hidden, and the second loop below
            // hides all four slots too.
            if (relatedCharList.Count == 0)
                PrimaryCard.gameObject.SetActive(false);
            else
            {
                PrimaryCard.gameObject.SetActive(true);
                PrimaryCard.InitializeReactionCharacterCardController(GameManager, true, true, true, true);
                // Only moral act outcomes whose Actor is this character, and status events whose
                // Character is this character, are passed to the card.
                PrimaryCard.Set 
                ( 
                    relatedCharList[0], 
                    Update.TimeOccurred, 
                    impacts[0].AggregateHappiness, 
                    impacts[0].InitialEmotions.ToList(), 
                    Update.MoralActOutcomeList.Where(m => m.Actor == relatedCharList[0]).ToList(), 
                    Update.StatusEventList.Where(s => s.Character == relatedCharList[0]).ToList()
                );
            }

            UpdateImage.sprite = Update.GetSceneSprite();

            SummaryText.InitializeTextRenderer(GameManager, TextType.Body, TMPro.TextAlignmentOptions.TopLeft, Update.Summary, TextLinkMode.Active);
            SummaryText.margin = new Vector4(4, 4, 4, 4);

            // Characters from index 1 fill slots from 0 (slot x - 1), and the bound x <= 4 caps
            // them at four. For example, 6 characters put characters 1 to 4 in slots 0 to 3 and
            // leave character 5 out.
            for(var x = 1; x < relatedCharList.Count && x <= CardList.Count; x++)
            {
                CardList[x - 1].gameObject.SetActive(true);
                CardList[x - 1].InitializeReactionCharacterCardController(GameManager, true, true, true, false);
                CardList[x - 1].Set
                (
                    relatedCharList[x],
                    Update.TimeOccurred,
                    impacts[x].AggregateHappiness,
                    impacts[x].InitialEmotions.ToList(),
                    Update.MoralActOutcomeList.Where(m => m.Actor == relatedCharList[x]).ToList(),
                    Update.StatusEventList.Where(s => s.Character == relatedCharList[x]).ToList()
                );
            }
            // This hides every slot that got no character, starting right after the last one
            // filled. With 3 characters it starts at 2 and hides slots 2 and 3; with 0, Max keeps
            // the start at 0 and hides all four; with 6, it starts at 5 and hides none. It runs on
            // every call, so slots shown by an earlier initialization of this row are turned off.
            for (var x = Math.Max(0, relatedCharList.Count - 1); x < CardList.Count; x++)
                CardList[x].gameObject.SetActive(false);

            ContextImage.gameObject.SetActive(Update.HasContext);

            name = "Update List View Item";
        }

        // ====================================================================
        // 
        // ====================================================================
        private void Row_PointerClicked(object sender, PointerEventData eventData)
        {
            // A click that arrives before initialization finds Update null and does nothing.
            if (Update != null)
            {
                GameManager.UpdatePanelsManager.Show(Update);
                // The turn summary panel is hidden so the update panel takes its place, and the
                // tutorial is told afterwards.
                TurnPanelController.gameObject.SetActive(false);
                GameManager.Game.TutorialStateManager.Trigger(RevisedTutorial.TutorialEvent.OpenedUpdate);
            }
        }

        // ====================================================================
        // 
        // ====================================================================
        private void ContextImage_PointerEntered(object sender, PointerEventData eventData)
        {
            Debug.Log("Triggered context");
            // The panel is created once on the top-level windows canvas and kept on the turn
            // summary controller, so every row reuses and re-initializes the same panel.
            if (TurnPanelController.UpdateContextPanel == null)
                TurnPanelController.UpdateContextPanel = UIFactory.CreateWithComponent<UpdateContextPanelController>(GameManager.TopLevelWindowsCanvas);
            TurnPanelController.UpdateContextPanel.InitializeUpdateContextPanelController(GameManager, Update.Graph, Update, "Context", true);

            // The size is read after initialization so that the placement below fits the panel's
            // current contents.
            var size = TurnPanelController.UpdateContextPanel.ActualSize;

            Vector3[] corners = new Vector3[4];
            // Unity fills these in the order bottom-left, top-left, top-right, bottom-right, so
            // corners[1] is the icon's top-left corner.
            ContextImage.GetComponent<RectTransform>().GetWorldCorners(corners);

            // For x, the icon's left edge divided by the scale multiplier, less 1, is clamped to 0
            // through screen width minus panel width. With a 1920 screen, a 400 panel and an edge
            // at 1700, x is 1520. For y, the icon's top minus the main canvas height is held
            // between 0 and minus the screen height plus the panel height.
            var anchorPosition = new Vector2(Math.Max(0, Math.Min(MainManager.UIScaleManager.ScaledScreenWidth - size.x, corners[1].x / MainManager.UIScaleManager.ScaleMultiplier - 1f)), Math.Min(0, Math.Max(MainManager.UIScaleManager.ScaledScreenHeight * -1f + size.y, -1f * ((RectTransform)GameManager.MainUICanvas.transform).rect.height + (corners[1].y / MainManager.UIScaleManager.ScaleMultiplier))));
            TurnPanelController.UpdateContextPanel.GetComponent<RectTransform>().anchoredPosition = anchorPosition;
        }
    }
}
