using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;

/// <summary>
/// A character's reaction to an update: the decorated portrait as it was when the update happened,
/// and below it a strip with the change of happiness, the emotions felt and the moral and status
/// tokens the character earned. Layout is given in a 128×160 reference space. The reaction is of
/// a past update, so nothing here follows galaxy updates.
/// </summary>
internal class ReactionCharacterCardController : ExtendedBehaviour
{
    private static readonly Vector2 RefSize = new Vector2(128f, 160f);
    public static readonly float AspectRatio = RefSize.x / RefSize.y;
    private static readonly Rect RefRect = new Rect(0f, 0f, RefSize.x, RefSize.y);
    private static readonly Rect PortraitRefRect = new Rect(0f, RefSize.y - RefSize.x, RefSize.x, RefSize.x);
    /// <summary>
    /// The strip under the portrait: happiness on the left, emotions above the moral and status
    /// tokens on the right.
    /// </summary>
    private static readonly Rect HappinessRefRect = new Rect(0f, 0f, 40f, PortraitRefRect.y);
    private static readonly Rect EmotionsRefRect = new Rect(HappinessRefRect.xMax, PortraitRefRect.y * 0.5f, RefSize.x - HappinessRefRect.xMax, PortraitRefRect.y * 0.5f);
    private static readonly Rect OutcomesRefRect = new Rect(HappinessRefRect.xMax, 0f, RefSize.x - HappinessRefRect.xMax, PortraitRefRect.y * 0.5f);

    private DecoratedPortraitController Portrait;
    private TextRenderer HappinessText;
    private TokenRow EmotionTokens;
    private CombinedOutcomeStatusEventControl OutcomeTokens;
    private TooltipController TooltipController;

    private GameManager InitializedFor;

    private void Awake()
    {
        name = "Reaction Card";

        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        TooltipController = gameObject.AddComponent<TooltipController>();

        Portrait = UIFactory.CreateWithComponent<DecoratedPortraitController>(gameObject);
        Portrait.gameObject.SetCustomStretch(RefRect, PortraitRefRect);

        HappinessText = TextRenderer.CreateWithinContainer(gameObject);
        HappinessText.ContainerObject.SetCustomStretch(RefRect, HappinessRefRect);

        EmotionTokens = UIFactory.CreateWithComponent<TokenRow>(gameObject);
        EmotionTokens.gameObject.SetCustomStretch(RefRect, EmotionsRefRect);

        OutcomeTokens = UIFactory.CreateWithComponent<CombinedOutcomeStatusEventControl>(gameObject);
        OutcomeTokens.gameObject.SetCustomStretch(RefRect, OutcomesRefRect);
    }

    /// <summary>
    /// The flags are the decorated portrait's. Call once the card has its size: the token rows are
    /// laid out in real units.
    /// </summary>
    public void InitializeReactionCharacterCardController(GameManager gameManager, bool isTooltipped, bool isClickable, bool isHoverSensitive, bool isShowingApproval)
    {
        TooltipController.InitializeTooltipController(gameManager);

        // The portrait subscribes to the game when initialized; rows that are reused initialize
        // their cards again (with the same flags), so it is done once per game.
        if (InitializedFor != gameManager)
        {
            InitializedFor = gameManager;
            Portrait.InitializeDecoratedPortraitController(gameManager, isTooltipped, isClickable, isHoverSensitive, isShowingApproval);
        }

        HappinessText.InitializeTextRenderer(gameManager, TextType.SmallText, TextAlignmentOptions.Center);

        // The rows scale with the card: e.g. a 64-high card is half the reference size, so its rows
        // are 44×8.
        float scale = ((RectTransform)transform).rect.height / RefSize.y;
        Vector2 rowSize = new Vector2(EmotionsRefRect.width * scale, EmotionsRefRect.height * scale);
        EmotionTokens.InitializeTokenRow(rowSize, rowSize.y, TokenRow.AlignmentType.Left, true);
        OutcomeTokens.InitializeCombinedOutcomeStatusEventControl(gameManager, rowSize, rowSize.y, false);
    }

    /// <summary>
    /// happiness is the change the update made, from -1 to 1. The portrait shows the character at
    /// atTime.
    /// </summary>
    public void Set(CharacterView character, WorldTime atTime, float happiness, IReadOnlyList<ITextElement> emotions, IList<MoralActOutcomeView> outcomes, IList<SocialStatusEventView> statusEvents)
    {
        name = "Reaction Card (" + character.GetName() + ")";

        Portrait.Set(character, null, atTime);

        LazyText happinessText = LazyText.Get().AppendColorCoded((float)Math.Round(happiness * 100f));
        HappinessText.SetText(happinessText);
        TooltipController.SetTooltipText(HappinessText.ContainerObject, LazyText.Get(Parameters.GetString("CharacterPanel.DetailsSubPanel.Happiness.Title"), ": ").Append(happinessText));

        // One token per emotion; the tooltip lists them, each with its own explanation.
        EmotionTokens.PrepTokens(emotions.Count);
        LazyText emotionsTooltip = LazyText.Get();
        for (int i = 0; i < emotions.Count; i++)
        {
            EmotionTokens.SetToken(i, emotions[i].Image);
            if (i > 0)
                emotionsTooltip.Append(Environment.NewLine);
            emotionsTooltip.Append(emotions[i]);
        }
        EmotionTokens.gameObject.SetActive(emotions.Count > 0);
        TooltipController.SetTooltipText(EmotionTokens.gameObject, emotionsTooltip);

        OutcomeTokens.Set(outcomes, statusEvents);
    }
}
