/*
 * Shows a character's happiness, reputation and opinion of a contrast character as labelled bars,
 * plus a relationship-and-age line under a separator. Awake builds the child texts and pooled
 * bars. InitializeCharacterSummaryDataController must then run once to lay them out and subscribe
 * to contrast changes, and Set supplies the character and triggers a full refresh. UpdateContents
 * rebuilds every label and tooltip, while a contrast change refreshes only the opinion row through
 * UpdateOpinion. Clicking a label opens the codex topic its tooltip advertises, and OnDestroy
 * hands the three bars back to the global pool.
 */
using System;
using UnityEngine;


internal class CharacterSummaryDataController : GalaxyUpdateLinkedBehaviour
{
	private TooltipController			TooltipController;


	private TextRenderer				RelationshipAgeText;

	private UnityEngine.UI.Image				Seperator;

	private TextRenderer				OpinionText;
	private BarController				OpinionBar;

	private TextRenderer				ReputationText;
	private BarController				ReputationBar;

	private TextRenderer				HappinessText;
	private BarController				HappinessBar;

	/// <summary>
	/// Null until Set is called; UpdateContents and UpdateOpinion read it without a check, so Set
	/// must come before any refresh.
	/// </summary>
	private Telmetra.StarDynasties.Engine.Views.CharacterView						Character;


	private void Awake ()
	{
		name								= "Data Card";

		TooltipController					= gameObject.GetAddComponent<TooltipController> ();

		RelationshipAgeText					= TextRenderer.CreateWithinContainer (gameObject);

		Seperator							= UIFactory.CreateWithComponent<UnityEngine.UI.Image> (gameObject).SetConcise (Telmetra.StarDynasties.Engine.UI.ColorLibrary.UIHighlightedDarker.ToColor ());

		OpinionText							= TextRenderer.CreateWithinContainer (gameObject);
		// Clicking the opinion label opens the opinion codex topic; the reputation and happiness
		// labels below are wired the same way.
		OpinionText.ContainerObject.GetAddComponent <PointerClickHandler> ().PointerClicked	+= OpinionText_PointerClicked;
		// The bars come from the shared pool rather than being created, so OnDestroy must release
		// each of them.
		OpinionBar							= MainManager.GlobalObjectPool.Get<BarController>(gameObject);
		OpinionBar.IsShowingBorder			= false;

		ReputationText						= TextRenderer.CreateWithinContainer (gameObject);
		ReputationText.ContainerObject.GetAddComponent <PointerClickHandler> ().PointerClicked	+= ReputationText_PointerClicked;
		ReputationBar						= MainManager.GlobalObjectPool.Get<BarController>(gameObject);
		ReputationBar.IsShowingBorder		= false;

		HappinessText						= TextRenderer.CreateWithinContainer (gameObject);
		HappinessText.ContainerObject.GetAddComponent <PointerClickHandler> ().PointerClicked	+= HappinessText_PointerClicked;
		HappinessBar						= MainManager.GlobalObjectPool.Get<BarController>(gameObject);
		HappinessBar.IsShowingBorder		= false;
	}


	public void InitializeCharacterSummaryDataController (GameManager gameManager, UnityEngine.Vector2 size, float barHeight, float textHeight)
	{
		// Runs before the lines below, which read the GameManager property rather than the
		// gameManager argument.
		InitializeGalaxyUpdateLinkedBehaviour (gameManager);
		TooltipController.InitializeTooltipController (GameManager);


		// Only the opinion row depends on the contrast character, so the handler refreshes just
		// that row; OnDestroy removes this subscription.
		GameManager.ContrastedCharacterManager.ContrastedCharacterChanged	+= ContrastedCharacterManager_ContrastedCharacterChanged;


		// The card stacks three bars, four text rows and the one-unit separator, and splits the
		// remaining height into four equal gaps: before the reputation bar, the opinion bar, the
		// separator and the relationship text. For size.y 100, barHeight 4 and textHeight 16 the
		// fixed parts take 77, so gap is 5.75; if they take more than size.y the gap is negative
		// and rows overlap.
		float					gap									= (size.y - (barHeight * 3f + textHeight * 4f + 1f)) / 4f;

		// Rows are placed in order along y from 0, each rect starting at the previous one's yMax,
		// with each text directly after its bar.
		Rect					happinessBarRect					= new UnityEngine.Rect (0f, 0f, size.x, barHeight);
		HappinessBar.gameObject.SetPositionInFixedParent					(happinessBarRect);

		Rect					happinessTextRect					= new UnityEngine.Rect (0f, happinessBarRect.yMax, size.x, textHeight);
		HappinessText.ContainerObject.SetPositionInFixedParent				(happinessTextRect);
		HappinessText.InitializeTextRenderer								(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.UIText, TMPro.TextAlignmentOptions.Left, null, TextLinkMode.Inactive);



		Rect					reputationBarRect					= new UnityEngine.Rect (0f, happinessTextRect.yMax + gap, size.x, barHeight);
		ReputationBar.gameObject.SetPositionInFixedParent					(reputationBarRect);

		Rect					reputationTextRect					= new UnityEngine.Rect (0f, reputationBarRect.yMax, size.x, textHeight);
		ReputationText.ContainerObject.SetPositionInFixedParent				(reputationTextRect);
		ReputationText.InitializeTextRenderer								(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.UIText, TMPro.TextAlignmentOptions.Left, null, TextLinkMode.Inactive);



		Rect					opinionBarRect						= new UnityEngine.Rect (0f, reputationTextRect.yMax + gap, size.x, barHeight);
		OpinionBar.gameObject.SetPositionInFixedParent						(opinionBarRect);

		Rect					opinionTextRect						= new UnityEngine.Rect (0f, opinionBarRect.yMax, size.x, textHeight);
		OpinionText.ContainerObject.SetPositionInFixedParent				(opinionTextRect);
		// Only the opinion text uses TextLinkMode.Active; the relationship text below uses
		// TooltipOnly and the other two Inactive.
		OpinionText.InitializeTextRenderer									(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.UIText, TMPro.TextAlignmentOptions.Left, null, TextLinkMode.Active);



		Rect					seperatorRect						= new UnityEngine.Rect (0f, opinionTextRect.yMax + gap, size.x, 1f);
		Seperator.gameObject.SetPositionInFixedParent						(seperatorRect);

		Rect					relationshipAgeTextRect				= new UnityEngine.Rect (0f, seperatorRect.yMax + gap, size.x, textHeight);
		RelationshipAgeText.ContainerObject.SetPositionInFixedParent		(relationshipAgeTextRect);
		RelationshipAgeText.InitializeTextRenderer							(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.UIText, TMPro.TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly);
	}


	protected override void OnDestroy ()
	{
		// Both checks cover a controller destroyed before InitializeCharacterSummaryDataController
		// ran, when GameManager may not have been assigned.
		if (GameManager != null && GameManager.ContrastedCharacterManager != null)
		{
			GameManager.ContrastedCharacterManager.ContrastedCharacterChanged	-= ContrastedCharacterManager_ContrastedCharacterChanged;
		}


		base.OnDestroy ();

		// Releases the bars taken from the pool in Awake, after base teardown.
		MainManager.GlobalObjectPool.Release (OpinionBar);
		MainManager.GlobalObjectPool.Release (ReputationBar);
		MainManager.GlobalObjectPool.Release (HappinessBar);
	}


	public override void UpdateContents ()
	{
		base.UpdateContents ();


		// The format string is picked by whether the character is alive, and receives
		// VerbalisedKinRelationshipFromPC and the age in years as arguments {0} and {1}.
		Telmetra.StarDynasties.Engine.Text.LazyText		relationAgeText		= Telmetra.StarDynasties.Engine.Text.LazyText.Get
			(
				string.Format
				(
					Telmetra.StarDynasties.Engine.Parameters.GetString (Character.IsAlive ? "CharacterSummary.RelationshipAgeText" : "CharacterSummary.RelationshipAgeText.Dead"),
					Character.VerbalisedKinRelationshipFromPC,
					Character.AgeInYears
				)
			);
		RelationshipAgeText.SetText (relationAgeText);
		// The same text also becomes the backing tooltip, matching the TooltipOnly link mode set
		// during initialization.
		RelationshipAgeText.SetBackingTooltipText (relationAgeText);




		// Opinion is shared with the contrast-change handler, so it is refreshed through its own
		// method.
		UpdateOpinion ();


		Telmetra.StarDynasties.Engine.Text.LazyText	reputationText		= Telmetra.StarDynasties.Engine.Text.LazyText.Get ();
		// GeneralOpinion is bucketed with the ±0.5 bounds checked first and inclusive: 0.5 is
		// Loved, 0.3 Liked, -0.5 Despised, -0.2 Disliked, and only exactly 0 reads Neutral.
		if (Character.GeneralOpinion >= 0.5f)
			reputationText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.ReputationLabel.Loved"));
		else if (Character.GeneralOpinion <= -0.5f)
			reputationText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.ReputationLabel.Despised"));
		else if (Character.GeneralOpinion > 0f)
			reputationText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.ReputationLabel.Liked"));
		else if (Character.GeneralOpinion < 0f)
			reputationText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.ReputationLabel.Disliked"));
		else
			reputationText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.ReputationLabel.Neutral"));
		ReputationText.SetText (reputationText);

		// The bar takes the raw GeneralOpinion, while the tooltip shows it as a rounded
		// percentage: 0.347 becomes 35. Math.Round rounds halves to even by default, so 0.125
		// shows as 12.
		ReputationBar.Value		= Character.GeneralOpinion;
		TooltipController.SetTooltipText (ReputationText.ContainerObject, GameManager.Game.GetTextSimple
			(
				"UI.CharacterSummary.Reputation",
				(int) Math.Round (Character.GeneralOpinion * 100f),
				Character).AppendClickForTopic ("opinion"), false);



		Telmetra.StarDynasties.Engine.Text.LazyText	happinessText		= Telmetra.StarDynasties.Engine.Text.LazyText.Get ();
		// MappedHappiness is bucketed with strict bounds, so exactly 60 is Happy, exactly 20
		// Pleased, exactly -20 Troubled and exactly -60 Miserable; only exactly 0 is Neutral.
		if (Character.MappedHappiness () > 60f)
			happinessText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.HappinessLabel.Thrilled"));
		else if (Character.MappedHappiness () > 20f)
			happinessText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.HappinessLabel.Happy"));
		else if (Character.MappedHappiness () > 0f)
			happinessText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.HappinessLabel.Pleased"));
		else if (Character.MappedHappiness () == 0f)
			happinessText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.HappinessLabel.Neutral"));
		else if (Character.MappedHappiness () > -20f)
			happinessText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.HappinessLabel.Worried"));
		else if (Character.MappedHappiness () > -60f)
			happinessText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.HappinessLabel.Troubled"));
		else
			happinessText.Append (Telmetra.StarDynasties.Engine.Parameters.GetString ("CharacterSummary.HappinessLabel.Miserable"));
		HappinessText.SetText (happinessText);

		// The bar uses Happiness, while the label and tooltip use MappedHappiness.
		HappinessBar.Value		= Character.Happiness;

		Telmetra.StarDynasties.Engine.Text.LazyText	happinessTooltipText;
		// Heads and council members get a tooltip with one extra value, the score multiplier as a
		// percentage change. Multipliers become percentages by subtracting 1: a skill multiplier
		// of 1.15 shows as 15 and 0.9 as -10; "n0" formats with no decimals and the current
		// culture's group separators.
		if (Character.IsHead  ||  Character.IsCouncilMember)
			happinessTooltipText							= GameManager.Game.GetTextSimple
				(
					"UI.CharacterSummary.Happiness.IsHeadOrCouncilMember",
					Character,
					Character.MappedHappiness (),
					Character.LastTickHappiness.ToString ("n0"),
					Character.LastReputationHappinessModifier.ToString ("n0"),
					((Character.LastHappinessSkillMultiplier - 1f) * 100f).ToString ("n0"),
					Character.LastAPHappinessBonus,
					((Character.LastHappinessScoreMultiplier - 1f) * 100f).ToString ("n0")
				);
		else
			happinessTooltipText							= GameManager.Game.GetTextSimple
				(
					"UI.CharacterSummary.Happiness",
					Character,
					Character.MappedHappiness (),
					Character.LastTickHappiness.ToString ("n0"),
					Character.LastReputationHappinessModifier.ToString ("n0"),
					((Character.LastHappinessSkillMultiplier - 1f) * 100f).ToString ("n0"),
					Character.LastAPHappinessBonus
				);
		// The click hint names the happiness topic that HappinessText_PointerClicked opens.
		happinessTooltipText.AppendClickForTopic ("happiness");
		TooltipController.SetTooltipText (HappinessText.ContainerObject, happinessTooltipText, false);
	}


	private void ContrastedCharacterManager_ContrastedCharacterChanged (object sender, ContrastedCharacterChangedEventArgs eventArgs)
	{
		UpdateOpinion ();
	}


	private void OpinionText_PointerClicked (object sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		GameManager.Codex.NavigateToLoud ("opinion");
	}


	/// <summary>
	/// Reputation shares the opinion codex topic with the opinion label, as its tooltip's click
	/// hint says.
	/// </summary>
	private void ReputationText_PointerClicked (object sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		GameManager.Codex.NavigateToLoud ("opinion");
	}


	private void HappinessText_PointerClicked (object sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		GameManager.Codex.NavigateToLoud ("happiness");
	}


	public void Set (Telmetra.StarDynasties.Engine.Views.CharacterView character)
	{
		// The stored view is read by every later refresh, contrast-change refreshes included,
		// until Set is called again.
		Character							= character;
		UpdateContents ();
	}


	private void UpdateOpinion ()
	{
		// Passes null as the local contrast, so the manager alone decides whom the character is
		// compared against.
		Telmetra.StarDynasties.Engine.Views.CharacterView	contrastCharacter		= GameManager.ContrastedCharacterManager.DetermineLocalContrast (Character, null);
		// With no one to compare against, the label is emptied and the bar hidden.
		if (contrastCharacter == null)
		{
			OpinionText.SetText (Telmetra.StarDynasties.Engine.Text.LazyText.Get ());
			OpinionBar.gameObject.SetActive (false);
		}
		else
		{
			OpinionText.SetText (GameManager.Game.GetTextSimple ("CharacterSummary.OpinionLabel", contrastCharacter));
			// The tooltip shows approval as a rounded percentage, so an ApprovalTo of -0.42 reads
			// -42; the bar gets the unrounded value.
			TooltipController.SetTooltipText (OpinionText.ContainerObject, GameManager.Game.GetTextSimple
				(
					"UI.CharacterSummary.OpinionOf",
					Character,
					contrastCharacter,
					(int) Math.Round (Character.ApprovalTo (contrastCharacter) * 100f)
				).AppendClickForTopic ("opinion"), false);
			OpinionBar.gameObject.SetActive (true);

			OpinionBar.Value		= Character.ApprovalTo (contrastCharacter);
		}
	}
}
