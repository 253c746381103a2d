/*
 * Builds and refreshes the bottom-left HUD toolbar: the player character's card, reputation and
 * happiness labels with bars, and wealth, vassal and action-point counters. Awake lays out every
 * child at fixed pixel rects computed from the static fields below.
 * InitializeBottomLeftToolbarController must then be called once with a GameManager to initialize
 * each child and subscribe to tutorial lock events. UpdateContents rereads the player character
 * from the galaxy view and rewrites every text, bar value and tooltip. Clicks on an indicator open
 * a codex topic or the domain accounts panel, and the suggestions panel stays hidden until
 * ShowSuggestions runs, directly or through the Navigate tutorial unlock.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class BottomLeftToolbarController : GalaxyUpdateLinkedBehaviour
{
    /// <summary>
    /// Overall toolbar size in pixels; Awake anchors it at the bottom-left corner (0, 0).
    /// </summary>
    public static readonly Vector2 Size = new Vector2(880, 120);
    private static readonly Vector2 Margin = new Vector2(10, 10);
    private static readonly Vector2 ControlSpacing = new Vector2(6, 6);
    /// <summary>
    /// The character card sits 416 pixels in, at the top margin, at the card's own reference size;
    /// every rect to its right is measured from CardRect.xMax.
    /// </summary>
    public static readonly Rect CardRect = new Rect(416, Margin.y, RevisedCharacterCardController.RefSize.x, RevisedCharacterCardController.RefSize.y);
    /// <summary>
    /// Net effect: the shadow starts 6 pixels inside the card's left edge but reaches 10 pixels
    /// past its right, top and bottom edges (x - 10 + 16 = x + 6, width + 20 - 16 = width + 4).
    /// </summary>
    private static readonly Rect CardShadowRect = new Rect(CardRect.x - 10 + 16, CardRect.y - 10, CardRect.width + 20 - 16, CardRect.height + 20);
    /// <summary>
    /// Placed 10 pixels right of the card at a height equal to the toolbar's own height, i.e. at
    /// the toolbar's top edge.
    /// </summary>
    public static readonly Vector2 SuggestionsPanelPos = new Vector2(CardRect.xMax + 10, Size.y);
    /// <summary>
    /// Three equal rows fill the area right of the card: (120 - 2*10 - 2*6) / 3 = 88/3, about 29.3
    /// pixels each, separated by 6-pixel gaps.
    /// </summary>
    private static readonly Rect HappinessTextRect = new Rect(CardRect.xMax + Margin.x, Margin.y, Size.x - CardRect.xMax - Margin.x * 2, (Size.y - Margin.y * 2 - ControlSpacing.y * 2) / 3);
    /// <summary>
    /// Only the width and 8-pixel height are used; the bar is placed at the indicator's own origin
    /// in Awake.
    /// </summary>
    private static readonly Rect HappinessBarRect = new Rect(HappinessTextRect.x, HappinessTextRect.y, HappinessTextRect.width, 8);
    /// <summary>
    /// Second row: 10 + 29.3 + 6 gives a y of about 45.3; the bottom row then starts near 80.7 and
    /// ends at 110, leaving the 10-pixel margin.
    /// </summary>
    private static readonly Rect ReputationTextRect = new Rect(HappinessTextRect.x, HappinessTextRect.yMax + ControlSpacing.y, HappinessTextRect.width, HappinessTextRect.height);
    private static readonly Rect ReputationBarRect = new Rect(ReputationTextRect.x, ReputationTextRect.y, ReputationTextRect.width, 8);
    /// <summary>
    /// Square icon 60% of a row height, about 17.6 pixels.
    /// </summary>
    private static readonly Vector2 IconSize = new Vector2(ReputationTextRect.height * 0.6f, ReputationTextRect.height * 0.6f);
    /// <summary>
    /// The bottom row is split into three equal columns with two 6-pixel gaps between them:
    /// (rowWidth - 12) / 3.
    /// </summary>
    public static readonly Rect MoneyTextRect = new Rect(ReputationTextRect.x, ReputationTextRect.yMax + ControlSpacing.y, (ReputationTextRect.width - ControlSpacing.x * 2) / 3, ReputationTextRect.height);
    /// <summary>
    /// The icon's left edge sits 0.8 row heights before the column's right edge; being 0.6 row
    /// heights wide, it leaves a 0.2 row-height gap on the right and is inset 0.2 row heights
    /// vertically.
    /// </summary>
    private static readonly Rect MoneyIconRect = new Rect(MoneyTextRect.xMax - ReputationTextRect.height * 0.8f, MoneyTextRect.y + ReputationTextRect.height * 0.2f, IconSize.x, IconSize.y);
    public static readonly Rect VassalTextRect = new Rect(MoneyTextRect.xMax + ControlSpacing.x, ReputationTextRect.yMax + ControlSpacing.y, (ReputationTextRect.width - ControlSpacing.x * 2) / 3, ReputationTextRect.height);
    private static readonly Rect VassalIconRect = new Rect(VassalTextRect.xMax - ReputationTextRect.height * 0.8f, VassalTextRect.y + ReputationTextRect.height * 0.2f, IconSize.x, IconSize.y);
    public static readonly Rect APTextRect = new Rect(VassalTextRect.xMax + ControlSpacing.x, ReputationTextRect.yMax + ControlSpacing.y, (ReputationTextRect.width - ControlSpacing.x * 2) / 3, ReputationTextRect.height);
    private static readonly Rect APIconRect = new Rect(APTextRect.xMax - APTextRect.height * 0.8f, VassalTextRect.y + ReputationTextRect.height * 0.2f, IconSize.x, IconSize.y);

    /// <summary>
    /// Added to this object in Awake; tooltips are registered per target GameObject in
    /// UpdateContents and the Set methods.
    /// </summary>
    private TooltipController TooltipController;

    private WindowController Window;

    private RevisedCharacterCardController Card;

    /// <summary>
    /// Container that holds the text and bar and is the click and tooltip target for the whole
    /// happiness row; the reputation indicator below works the same way.
    /// </summary>
    private GameObject HappinessIndicator;
    private TextRenderer HappinessTextRenderer;
    private BarController HappinessBar;

    private GameObject ReputationIndicator;
    private TextRenderer ReputationTextRenderer;
    private BarController ReputationBar;

    private TextRenderer MoneyTextRenderer;
    private TextRenderer VassalTextRenderer;
    private TextRenderer APTextRenderer;

    /// <summary>
    /// Created in Awake but hidden during initialization until ShowSuggestions activates it.
    /// </summary>
    private RevisedSuggestionPanelController SuggestionPanel;

    #region PUBLIC METHODS

    /// <summary>
    /// Builds the full child hierarchy; later siblings draw over earlier ones in Unity UI, so the
    /// shadow is created before the window, the darken overlay over the window, and the card and
    /// indicators on top.
    /// </summary>
    void Awake()
    {
        this.name = "Bottom Left Toolbar";

        UIFactory.SetSize(this.gameObject, Size);
        UIFactory.SetPositionFromBottomLeft(this.gameObject, 0, 0);

        TooltipController = gameObject.AddComponent<TooltipController>();

        SuggestionPanel = UIFactory.CreateWithComponent<RevisedSuggestionPanelController>(gameObject);
        UIFactory.SetPositionFromBottomLeft(SuggestionPanel.gameObject, SuggestionsPanelPos.x, SuggestionsPanelPos.y);

        Image shadow = UIFactory.CreateWithComponent<Image>(gameObject);
        UIFactory.SetPositionInFixedParent(shadow.gameObject, CardShadowRect);
        shadow.sprite = MainManager.ResourceManager.GetImage("WindowBackgroundShadow_NoDownward");
        // Drop shadow colour at 25% alpha, sliced so the sprite's borders keep their size when
        // stretched.
        shadow.color = WindowBackgroundController.DropshadowColor.SetAlpha(0.25f);
        shadow.type = Image.Type.Sliced;

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        Window.IsFloralLargeSigilAlignedRight = true;
        // Stretched over the whole toolbar (anchors 0,0 to 1,1), as is the darken overlay after
        // it.
        UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);

        Image darken = UIFactory.CreateWithComponent<Image>("Darken", gameObject);
        darken.color = ColorLibrary.BottomToolbarTint.ToColor();
        UIFactory.SetCustomStretch(darken.gameObject, 0, 0, 1, 1);

        Card = UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject);
        UIFactory.SetPositionInFixedParent(Card.gameObject, CardRect);

            HappinessIndicator = UIFactory.CreateEmpty("Happiness Indicator", gameObject);
            HappinessIndicator.AddComponent<PointerClickHandler>().PointerClicked += HappinessIndicator_PointerClicked;
            UIFactory.SetPositionInFixedParent(HappinessIndicator, HappinessTextRect);

                // The text fills its container while the bar sits at the container's origin at 8
                // pixels tall, so the bar overlaps the start of the text area.
                HappinessTextRenderer = TextRenderer.CreateWithinContainer(HappinessIndicator, ColorLibrary.WindowBackgroundDarkerTint.ToColor());
                UIFactory.SetCustomStretch(HappinessTextRenderer.ContainerObject, 0, 0, 1, 1);

                HappinessBar = UIFactory.CreateWithComponent<BarController>(HappinessIndicator);
                HappinessBar.IsShowingBorder = false;
                UIFactory.SetPositionInFixedParent(HappinessBar.gameObject, new Rect(0, 0, HappinessBarRect.width, HappinessBarRect.height));

            ReputationIndicator = UIFactory.CreateEmpty("Reputation Indicator", gameObject);
            ReputationIndicator.AddComponent<PointerClickHandler>().PointerClicked += ReputationIndicator_PointerClicked;
            UIFactory.SetPositionInFixedParent(ReputationIndicator, ReputationTextRect);

                ReputationTextRenderer = TextRenderer.CreateWithinContainer(ReputationIndicator, ColorLibrary.WindowBackgroundDarkerTint.ToColor());
                UIFactory.SetCustomStretch(ReputationTextRenderer.ContainerObject, 0, 0, 1, 1);

                ReputationBar = UIFactory.CreateWithComponent<BarController>(ReputationIndicator);
                ReputationBar.IsShowingBorder = false;
                UIFactory.SetPositionInFixedParent(ReputationBar.gameObject, new Rect(0, 0, ReputationBarRect.width, ReputationBarRect.height));

            // The three bottom-row counters are parented straight to the toolbar; their click
            // handlers and tooltips hang on each text container.
            MoneyTextRenderer = TextRenderer.CreateWithinContainer(gameObject, ColorLibrary.WindowBackgroundDarkerTint.ToColor());
            UIFactory.SetPositionInFixedParent(MoneyTextRenderer.ContainerObject, MoneyTextRect);
            MoneyTextRenderer.ContainerObject.AddComponent<PointerClickHandler>().PointerClicked += MoneyTextRenderer_PointerClicked;

                Image moneyIcon = UIFactory.CreateWithComponent<Image>("Money Icon", gameObject);
                UIFactory.SetPositionInFixedParent(moneyIcon.gameObject, MoneyIconRect);
                moneyIcon.SetConcise(Telmetra.StarDynasties.Engine.Views.GalaxyView.MoneyIcon);
                // The icon is drawn above the text container, so turning off raycasts lets clicks
                // on the icon fall through to the container's click handler; the other two icons
                // do the same.
                moneyIcon.raycastTarget = false;

            VassalTextRenderer = TextRenderer.CreateWithinContainer(gameObject, ColorLibrary.WindowBackgroundDarkerTint.ToColor());
            UIFactory.SetPositionInFixedParent(VassalTextRenderer.ContainerObject, VassalTextRect);
            VassalTextRenderer.ContainerObject.GetAddComponent<PointerClickHandler>().PointerClicked += VassalTextRenderer_PointerClicked;

                Image vassalIcon = UIFactory.CreateWithComponent<Image>("Vassal Icon", gameObject);
                UIFactory.SetPositionInFixedParent(vassalIcon.gameObject, VassalIconRect);
                vassalIcon.sprite = MainManager.ResourceManager.GetImage("icon_vassals");
                vassalIcon.color = ColorLibrary.Purple.ToColor();
                vassalIcon.raycastTarget = false;

            APTextRenderer = TextRenderer.CreateWithinContainer(gameObject, ColorLibrary.WindowBackgroundDarkerTint.ToColor());
            UIFactory.SetPositionInFixedParent(APTextRenderer.ContainerObject, APTextRect);
            APTextRenderer.ContainerObject.GetAddComponent<PointerClickHandler>().PointerClicked += APTextRenderer_PointerClicked;

                Image apIcon = UIFactory.CreateWithComponent<Image>("AP Icon", gameObject);
                UIFactory.SetPositionInFixedParent(apIcon.gameObject, APIconRect);
                apIcon.SetConcise(Telmetra.StarDynasties.Engine.Views.GalaxyView.APIcon);
                apIcon.raycastTarget = false;
    }

    /// <summary>
    /// Must run after Awake, since every child it configures is created there. The later calls read
    /// the GameManager property instead of the parameter, and the base initializer is called before
    /// them.
    /// </summary>
    public void InitializeBottomLeftToolbarController(GameManager gameManager)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);
        TooltipController.InitializeTooltipController(GameManager);

        Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.FloralLarge, false, WindowController.HeaderType.None, false, false);
        Window.BackgroundColor = ColorLibrary.BottomToolbarBackground.ToColor();
        Window.SigilColor = ColorLibrary.BottomToolbarPattern.ToColor();
        Window.DarkTintColor = ColorLibrary.BottomToolbarTint.ToColor();

        Card.InitializeRevisedCharacterCardController(GameManager, false, true, true, true, true);

        HappinessTextRenderer.InitializeTextRenderer(GameManager, Telmetra.StarDynasties.Engine.UI.TextType.MainContent, TMPro.TextAlignmentOptions.TopLeft);
        // Margins are left, top, right, bottom in pixels.
        HappinessTextRenderer.margin = new Vector4(4, 3, 4, 3);

        ReputationTextRenderer.InitializeTextRenderer(GameManager, Telmetra.StarDynasties.Engine.UI.TextType.MainContent, TMPro.TextAlignmentOptions.TopLeft);
        ReputationTextRenderer.margin = new Vector4(4, 3, 4, 3);

        MoneyTextRenderer.InitializeTextRenderer(GameManager, Telmetra.StarDynasties.Engine.UI.TextType.Numbers, TMPro.TextAlignmentOptions.Right);
        // The right margin of a full row height keeps the right-aligned number clear of the icon,
        // which occupies the last 0.2 to 0.8 row heights of the column.
        MoneyTextRenderer.margin = new Vector4(4, 3, ReputationTextRect.height, 3);

        VassalTextRenderer.InitializeTextRenderer(GameManager, Telmetra.StarDynasties.Engine.UI.TextType.Numbers, TMPro.TextAlignmentOptions.Right);
        VassalTextRenderer.margin = new Vector4(4, 3, ReputationTextRect.height, 3);

        APTextRenderer.InitializeTextRenderer(GameManager, Telmetra.StarDynasties.Engine.UI.TextType.Numbers, TMPro.TextAlignmentOptions.Right);
        APTextRenderer.margin = new Vector4(4, 3, ReputationTextRect.height, 3);

        SuggestionPanel.InitializeRevisedSuggestionPanelController(GameManager);
        // Hidden here; only ShowSuggestions turns it back on.
        SuggestionPanel.gameObject.SetActive(false);

        GameManager.Game.TutorialStateManager.LockUnlocked += TutorialStateManager_LockUnlocked;
    }

    /// <summary>
    /// The two checks are independent: Assignments reveals the bottom-left control and quickbar,
    /// Navigate shows the suggestions panel, and any other lock is ignored.
    /// </summary>
    private void TutorialStateManager_LockUnlocked(TutorialLock tutorialLock)
    {
        if (tutorialLock == TutorialLock.Assignments)
        {
            GameManager.ShowBottomLeftControl();
            GameManager.Quickbar.gameObject.SetActive(true);
        }

        if (tutorialLock == TutorialLock.Navigate)
        {
            ShowSuggestions();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Refreshes every indicator from the current player character; the card, reputation and
    /// happiness rows are done inline, and the bottom-row counters are delegated to the Set
    /// methods.
    /// </summary>
    public override void UpdateContents()
    {
        base.UpdateContents();

        CharacterView character = GameManager.Game.GalaxyView.PlayerCharacter;

        Card.Set(character, null, null);

        LazyText repText = LazyText.Get();
        // Opinion bands: at or above 0.5 Loved, at or below -0.5 Despised, otherwise any positive
        // value Liked, any negative value Disliked, and exactly 0 Neutral; e.g. 0.3 gives Liked.
        if (character.GeneralOpinion >= 0.5f)
            repText.Append(Parameters.GetString("CharacterSummary.ReputationLabel.Loved"));
        else if (character.GeneralOpinion <= -0.5f)
            repText.Append(Parameters.GetString("CharacterSummary.ReputationLabel.Despised"));
        else if (character.GeneralOpinion > 0)
            repText.Append(Parameters.GetString("CharacterSummary.ReputationLabel.Liked"));
        else if (character.GeneralOpinion < 0)
            repText.Append(Parameters.GetString("CharacterSummary.ReputationLabel.Disliked"));
        else
            repText.Append(Parameters.GetString("CharacterSummary.ReputationLabel.Neutral"));
        ReputationTextRenderer.SetText(repText);
        // The bar receives the raw opinion value, not the banded label.
        ReputationBar.Value = character.GeneralOpinion;

        // The tooltip shows opinion as a rounded percentage, e.g. 0.347 becomes 35; Math.Round
        // uses banker's rounding by default, so 0.125 gives 12.
        TooltipController.SetTooltipText(ReputationIndicator, LazyText.Get(string.Format(Parameters.GetString("UITooltip.BottomLeftToolbar.Reputation"), (int)Math.Round(character.GeneralOpinion * 100))).AppendClickForTopic("opinion"));

        LazyText happinessText = LazyText.Get();
        // Mapped happiness bands: above 60 Thrilled, above 20 Happy, above 0 Pleased, exactly 0
        // Neutral, above -20 Worried, above -60 Troubled, otherwise Miserable; e.g. exactly 20
        // gives Pleased and exactly -20 gives Troubled.
        if (character.MappedHappiness() > 60)
            happinessText.Append(Parameters.GetString("CharacterSummary.HappinessLabel.Thrilled"));
        else if (character.MappedHappiness() > 20)
            happinessText.Append(Parameters.GetString("CharacterSummary.HappinessLabel.Happy"));
        else if (character.MappedHappiness() > 0)
            happinessText.Append(Parameters.GetString("CharacterSummary.HappinessLabel.Pleased"));
        else if (character.MappedHappiness() == 0)
            happinessText.Append(Parameters.GetString("CharacterSummary.HappinessLabel.Neutral"));
        else if (character.MappedHappiness() > -20)
            happinessText.Append(Parameters.GetString("CharacterSummary.HappinessLabel.Worried"));
        else if (character.MappedHappiness() > -60)
            happinessText.Append(Parameters.GetString("CharacterSummary.HappinessLabel.Troubled"));
        else
            happinessText.Append(Parameters.GetString("CharacterSummary.HappinessLabel.Miserable"));
        HappinessTextRenderer.SetText(happinessText);
        // Unlike the label, the bar is fed the unmapped Happiness value.
        HappinessBar.Value = character.Happiness;

        LazyText tooltip;
        // Heads and council members use a separate text key with one extra argument, the score
        // multiplier. Multipliers are turned into a percentage change, so 1.15 becomes "15".
        if (character.IsHead || character.IsCouncilMember)
            tooltip = GameManager.Game.GetTextSimple("UI.CharacterSummary.Happiness.IsHeadOrCouncilMember", character, character.MappedHappiness(), character.LastTickHappiness.ToString("n0"), character.LastReputationHappinessModifier.ToString("n0"), ((character.LastHappinessSkillMultiplier - 1) * 100).ToString("n0"), character.LastAPHappinessBonus, ((character.LastHappinessScoreMultiplier - 1) * 100).ToString("n0"));
        else
            tooltip = GameManager.Game.GetTextSimple("UI.CharacterSummary.Happiness", character, character.MappedHappiness(), character.LastTickHappiness.ToString("n0"), character.LastReputationHappinessModifier.ToString("n0"), ((character.LastHappinessSkillMultiplier - 1) * 100).ToString("n0"), character.LastAPHappinessBonus);
        // Adds the codex link; the indicator's click handler opens the same happiness topic.
        tooltip.AppendClickForTopic("happiness");
        TooltipController.SetTooltipText(HappinessIndicator, tooltip);

        SetMoneyIndicator(character);
        SetVassalsIndicator();
        SetAPIndicator(character);
    }

    /// <summary>
    /// Each of these handlers opens the codex topic that its tooltip refers to.
    /// </summary>
    private void ReputationIndicator_PointerClicked(object sender, PointerEventData eventData)
    {
        GameManager.Codex.NavigateToLoud("opinion");
    }

    private void HappinessIndicator_PointerClicked(object sender, PointerEventData eventData)
    {
        GameManager.Codex.NavigateToLoud("happiness");
    }

    /// <summary>
    /// Plays the click sound, focuses the player's house, then switches the left panel to its
    /// Accounts sub-panel.
    /// </summary>
    private void MoneyTextRenderer_PointerClicked(object sender, PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
        GameManager.EntityViewManager.Focus(GameManager.Game.GalaxyView.PlayerHouse);
        (GameManager.PanelManager.LeftPanelController as DomainPanelController).SetSubPanel("Accounts");
    }

    private void VassalTextRenderer_PointerClicked(object sender, PointerEventData eventData)
    {
        GameManager.Codex.NavigateToLoud("vassallimit");
    }

    private void APTextRenderer_PointerClicked(object sender, PointerEventData eventData)
    {
        GameManager.Codex.NavigateToLoud("ap");
    }

    private void EPBar_PointerClicked(object sender, PointerEventData eventData)
    {
        GameManager.Codex.NavigateToLoud("expeditionevents");
    }

    /// <summary>
    /// Activates the panel first and then refreshes it, so it shows current content as soon as it
    /// appears.
    /// </summary>
    public void ShowSuggestions()
    {
        SuggestionPanel.gameObject.SetActive(true);
        SuggestionPanel.UpdateContents();
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Wealth is floored, so 123.9 shows as 123; income is formatted to one decimal with group
    /// separators and only appears in the tooltip.
    /// </summary>
    private void SetMoneyIndicator(CharacterView character)
    {
        int wealth = (int)Math.Floor(character.Wealth);
        string income = character.House.FinalIncomeThisTick.ToString("n1");
        MoneyTextRenderer.SetText(LazyText.Get("<cv>").Append(wealth).Append("</cv>"));
        TooltipController.SetTooltipText(MoneyTextRenderer.ContainerObject, LazyText.Get(string.Format(Parameters.GetString("UITooltip.BottomLeftToolbar.Money"), wealth, income)));
    }

    private void SetVassalsIndicator()
    {
        // Without a player faction, the vassal text and tooltip are not touched and keep whatever
        // they last showed.
        if(GameManager.Game.GalaxyView.PlayerFaction != null)
        {
            int numVassals = GameManager.Game.GalaxyView.PlayerFaction.NumVassals;
            int maxVassals = GameManager.Game.GalaxyView.PlayerFaction.MaxVassals;

            string vassalsLabelStub;
            // Label key chosen by comparing the count to the limit: 3 of 5 uses UnderLimit, 5 of 5
            // AtLimit, and 6 of 5 OverLimit.
            if (numVassals < maxVassals)
                vassalsLabelStub = "BottomLeftToolbar.VassalsIndicator.Label.UnderLimit";
            else if(numVassals > maxVassals)
                vassalsLabelStub = "BottomLeftToolbar.VassalsIndicator.Label.OverLimit";
            else
                vassalsLabelStub = "BottomLeftToolbar.VassalsIndicator.Label.AtLimit";
            LazyText vassalsLabel = GameManager.Game.GetText(vassalsLabelStub, "NumVassals", numVassals, "MaxVassals", maxVassals);

            VassalTextRenderer.SetText(vassalsLabel);
            // The tooltip embeds the same label text alongside the faction's vassal limit
            // description.
            LazyText tooltip = GameManager.Game.GetText("BottomLeftToolbar.VassalsIndicator.Tooltip", "Label", vassalsLabel, "VassalLimitDesc", GameManager.Game.GalaxyView.PlayerFaction.VassalLimitDesc);
            tooltip.AppendClickForTopic("vassallimit");
            TooltipController.SetTooltipText(VassalTextRenderer.ContainerObject, tooltip);
        }
    }

    private void SetAPIndicator(CharacterView character)
    {
        // Shows the action points followed by the turn's modifier in parentheses only when it is
        // nonzero, e.g. 5 points with -1 gives "<cv>5</cv> (<av>-1</av>)".
        LazyText apText = LazyText.Get("<cv>")
            .Append(character.ActionPoints)
            .Append("</cv> ");
        // Read from the galaxy view's player character; UpdateContents passes that same character
        // in as the parameter.
        int bonus = GameManager.Game.GalaxyView.PlayerCharacter.APModifierThisTurn;
        if (bonus != 0)
            apText.Append("(<av>").Append(bonus).Append("</av>)");
        APTextRenderer.SetText(apText);

        // The tooltip is the character's action point breakdown text plus a link to the ap codex
        // topic.
        LazyText tooltip = LazyText.Get(GameManager.Game.GalaxyView.PlayerCharacter.ActionPointsBreakdown).AppendClickForTopic("ap");
        TooltipController.SetTooltipText(APTextRenderer.ContainerObject, tooltip);
    }

    #endregion
}
