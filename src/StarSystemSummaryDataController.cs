/*
 * Draws a compact summary card for one star system: the ruling faction line, economic figures, the
 * tax rate, and portraits of the current ruler plus either the legal ruler or the heir.
 * InitializeStarSystemSummaryDataController must run first to lay out the widgets in the given
 * size. Set then binds a system, fills the portraits and calls UpdateContents to fill the text.
 * Galaxy change registration is turned off here, so the text refreshes only through Set or an
 * outside UpdateContents call. Clicking the economy or tax text opens the matching codex entry.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class StarSystemSummaryDataController : GalaxyUpdateLinkedBehaviour
{
	private TextRenderer StarNameFaction;

	private Image Seperator;

	private TextRenderer EconText;

	private TextRenderer TaxText;

	private DecoratedPortraitController CurrentRulerPortrait;

	private DecoratedPortraitController LegalOrHeirPortrait;

	private StarSystemView StarSystem;

	private void Awake()
	{
		base.name = "Data Card";
		StarNameFaction = TextRenderer.CreateWithinContainer(base.gameObject);
		Seperator = UIFactory.CreateWithComponent<Image>("Seperator", base.gameObject).SetConcise(ColorLibrary.UIHighlightedDarker.ToColor());
		EconText = TextRenderer.CreateWithinContainer(base.gameObject);
		EconText.ContainerObject.GetAddComponent<PointerClickHandler>().PointerClicked += EconText_Clicked;
		TaxText = TextRenderer.CreateWithinContainer(base.gameObject);
		TaxText.ContainerObject.GetAddComponent<PointerClickHandler>().PointerClicked += TaxText_Clicked;
		LegalOrHeirPortrait = UIFactory.CreateWithComponent<DecoratedPortraitController>(base.gameObject);
		CurrentRulerPortrait = UIFactory.CreateWithComponent<DecoratedPortraitController>(base.gameObject);
	}

	public void InitializeStarSystemSummaryDataController(GameManager gameManager, Vector2 size, float textHeight, Vector2 spacing)
	{
		InitializeGalaxyUpdateLinkedBehaviour(gameManager, registerForGalaxyChanges: false);
		// Example: with size 300 by 120, textHeight 20 and spacing 4, the portrait side is 120 −
		// 40 − 1 − 12 = 67, and the ruler portrait occupies x 233–300.
		float portraitSide = size.y - textHeight * 2f - 1f - spacing.y * 3f;
		Rect portraitBand = new Rect(0f, 0f, size.x - portraitSide - spacing.x, portraitSide);
		Rect rulerRect = new Rect(portraitBand.xMax + spacing.x, 0f, portraitSide, portraitSide);
		UIFactory.SetPositionInFixedParent(CurrentRulerPortrait.gameObject, rulerRect);
		CurrentRulerPortrait.InitializeDecoratedPortraitController(gameManager);
		// The legal-or-heir portrait is 65% of the ruler portrait's side (43.55 in the example)
		// and sits one spacing to its left.
		Rect legalOrHeirRect = new Rect(rulerRect.xMin - spacing.x - portraitSide * 0.65f, 0f, portraitSide * 0.65f, portraitSide * 0.65f);
		UIFactory.SetPositionInFixedParent(LegalOrHeirPortrait.gameObject, legalOrHeirRect);
		LegalOrHeirPortrait.InitializeDecoratedPortraitController(gameManager);
		// Economy text starts at the top, top-left aligned across the full width. Its height
		// equals portrait side plus spacing plus one text row (91 in the example), reaching the
		// bottom of the tax row.
		float econHeight = size.y - textHeight - 1f - spacing.y * 2f;
		Rect taxRow = new Rect(0f, portraitBand.yMax + spacing.y, size.x, textHeight);
		Rect econRect = new Rect(0f, 0f, size.x, econHeight);
		// Tax text takes the rightmost 35% of the row below the portraits: x 195, y 71 in the
		// example.
		Rect taxRect = new Rect(taxRow.xMax - taxRow.width * 0.35f, taxRow.yMin, taxRow.width * 0.35f, taxRow.height);
		UIFactory.SetPositionInFixedParent(EconText.ContainerObject, econRect);
		UIFactory.SetPositionInFixedParent(TaxText.ContainerObject, taxRect);
		EconText.InitializeTextRenderer(gameManager, TextType.SmallText, TMPro.TextAlignmentOptions.TopLeft, null, TextLinkMode.TooltipOnly);
		TaxText.InitializeTextRenderer(gameManager, TextType.SmallText, TMPro.TextAlignmentOptions.Right, null, TextLinkMode.TooltipOnly);
		// A 1-unit separator follows the tax row (y 91 in the example). The name line follows at y
		// 96 and ends 4 short of size.y, since spacing.y appears three times in the layout but
		// only two gaps are used.
		Rect seperatorRect = new Rect(0f, taxRow.yMax + spacing.y, size.x, 1f);
		UIFactory.SetPositionInFixedParent(Seperator.gameObject, seperatorRect);
		Rect nameRect = new Rect(0f, seperatorRect.yMax + spacing.y, size.x, textHeight);
		UIFactory.SetPositionInFixedParent(StarNameFaction.ContainerObject, nameRect);
		StarNameFaction.InitializeTextRenderer(gameManager, TextType.SmallText, TMPro.TextAlignmentOptions.Left, null, TextLinkMode.Active);
		StarNameFaction.overflowMode = TMPro.TextOverflowModes.Ellipsis;
	}

	public override void UpdateContents()
	{
		base.UpdateContents();
		// Unpopulated systems show only the derelict label and blank the other texts; Set has
		// already filled the portraits.
		if (!StarSystem.IsPopulated)
		{
			StarNameFaction.SetText(LazyText.Get(Telmetra.StarDynasties.Engine.Parameters.GetString("StarSystemPanel.DerelictColonyLabel")));
			EconText.SetText(LazyText.Empty);
			TaxText.SetText(LazyText.Empty);
			return;
		}
		LazyText nameText = LazyText.Get();
		if (StarSystem.IsCapitalSystem)
		{
			nameText.Append(base.GameManager.Game.GetText("StarSystemPanel.NameLabel.CapitalOf", "Faction", StarSystem.Faction));
		}
		else
		{
			nameText.Append(base.GameManager.Game.GetText("StarSystemPanel.NameLabel.MemberOf", "Faction", StarSystem.Faction));
		}
		StarNameFaction.SetText(nameText);
		LazyText econText = LazyText.Get(Telmetra.StarDynasties.Engine.Parameters.Format("StarSystemPanel.ActiveInstallations", "Amount", StarSystem.NumFunctionalInstallations));
		float unrest = StarSystem.Unrest;
		// Unrest picks one of three messages: below 35 is positive, 35 up to below 65 is neutral,
		// and 65 or more is negative. For example, 50 gives neutral.
		if (unrest < 35f)
		{
			econText.Append(System.Environment.NewLine, Telmetra.StarDynasties.Engine.Parameters.Format("StarSystemPanel.Unrest.Positive", "Amount", unrest.ToString("n0")));
		}
		else if (unrest < 65f)
		{
			econText.Append(System.Environment.NewLine, Telmetra.StarDynasties.Engine.Parameters.Format("StarSystemPanel.Unrest.Neutral", "Amount", unrest.ToString("n0")));
		}
		else
		{
			econText.Append(System.Environment.NewLine, Telmetra.StarDynasties.Engine.Parameters.Format("StarSystemPanel.Unrest.Negative", "Amount", unrest.ToString("n0")));
		}
		econText.Append(System.Environment.NewLine, new SimpleTextElement(Telmetra.StarDynasties.Engine.Parameters.Format("StarSystemPanel.Wealth", "Amount", StarSystem.BaseWealthGenerated), StarSystem.BaseWealthGeneratedTooltip));
		econText.Append(System.Environment.NewLine);
		LazyText taxText = LazyText.Get();
		// The tax line appears for non-capital systems and for vassal capitals. The tooltip's
		// master is the league's archon for a capital and the faction leader otherwise. The rate
		// is a fraction shown as a percent, so 0.15 shows 15.
		if (!StarSystem.IsCapitalSystem || StarSystem.Faction.IsVassalFaction)
		{
			taxText.Append(new SimpleTextElement(Telmetra.StarDynasties.Engine.Parameters.Format("StarSystemPanel.Tax", "Amount", (StarSystem.EffectiveTaxRate * 100f).ToString("n0")), base.GameManager.Game.GetText("StarSystemPanel.Tax.Tooltip", "Subject", StarSystem.CurrentRuler, "Master", StarSystem.IsCapitalSystem ? StarSystem.League.CurrentArchon : StarSystem.Faction.CurrentLeader)));
		}
		EconText.SetText(econText);
		TaxText.SetText(taxText);
	}

	private void EconText_Clicked(object sender, PointerEventData eventData)
	{
		base.GameManager.Codex.NavigateToLoud("infrastructure");
	}

	private void TaxText_Clicked(object sender, PointerEventData eventData)
	{
		base.GameManager.Codex.NavigateToLoud("tax");
	}

	public void Set(StarSystemView starSystem)
	{
		StarSystem = starSystem;
		CurrentRulerPortrait.Set(starSystem.CurrentRuler, null);
		// When the current and legal rulers differ, the second portrait shows the legal ruler;
		// otherwise it shows the heir.
		if (starSystem.CurrentRuler != starSystem.LegalRuler)
		{
			LegalOrHeirPortrait.Set(starSystem.LegalRuler, null);
		}
		else
		{
			LegalOrHeirPortrait.Set(starSystem.Heir, null);
		}
		UpdateContents();
	}
}
