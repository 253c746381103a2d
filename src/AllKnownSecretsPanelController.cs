/*
 * Shows every secret the player character knows as a scrolling list inside a top-level window. The
 * outer controller is the list view's data source. UpdateContents takes a snapshot of the known
 * secrets and reloads the list view, which then asks this controller for the item count, the cell
 * size and the cells. UpdateCell binds one SecretView to a pooled SecretItem row. Each row builds
 * its fixed widgets once in Awake and refills them on every bind, because pooled rows are reused
 * for different secrets. A row has difficulty and chance text and three icons along the top, the
 * secret text below them, and perpetrator then victim character cards at the bottom.
 */
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.OpinionSys;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.UI;

internal class AllKnownSecretsPanelController : TopLevelWindowController, IListViewController
{
	/// <summary>
	/// One list row, taken from and returned to the global object pool, so everything it displays
	/// must be reset in InitializeSecretRow rather than in Awake.
	/// </summary>
	private class SecretItem : PooledBehaviour
	{
		public const float CardHeight = 40f;

		public const float DataTextHeight = 18f;

		public const float SpacingPerpetratorVictim = 30f;

		public const float ChanceTextWidth = 50f;

		public const float IndicatorTextWidth = 70f;

		public const float IndicatorTextLeftMargin = 6f;

		public const float IconMargin = 1f;

		public const float IconHeight = 16f;

		private static readonly Vector2 SecretTextMargin = new Vector2(6f, 4f);

		/// <summary>
		/// Room for 36 units of text plus a top and bottom margin of 4 each: 44.
		/// </summary>
		private static readonly float SecretTextHeight = 36f + SecretTextMargin.y * 2f;

		private static readonly Vector2 Spacing = new Vector2(4f, 2f);

		/// <summary>
		/// Adds the 40 card strip, the 44 secret text, the 18 data row and 2 of spacing: 104, which
		/// the outer CellSize uses as its height.
		/// </summary>
		public static readonly float CellHeight = 40f + SecretTextHeight + 18f + Spacing.y;

		/// <summary>
		/// Card width follows the character card's aspect ratio at the 40 card height.
		/// </summary>
		private static readonly Vector2 CardSize = new Vector2(RevisedCharacterCardController.AspectRatio * 40f, 40f);

		private Rect SecretTextRect;

		private GameManager GameManager;

		private TextRenderer SecretText;

		private TextRenderer IndicatorText;

		private TextRenderer ChanceText;

		private Image AwarenessIndicator;

		private Image HonorIndicator;

		/// <summary>
		/// Grows on demand and is never shrunk; cards beyond the current secret's characters are
		/// hidden, not destroyed.
		/// </summary>
		private List<RevisedCharacterCardController> CardList = new List<RevisedCharacterCardController>();

		private TooltipController TooltipController;

		private void Awake()
		{
			if (base.gameObject.GetComponent<RectTransform>() == null)
			{
				base.gameObject.AddComponent<RectTransform>();
			}
			// Uses the outer class's CellSize (570 by 104), so all rects below are placed within
			// that area.
			UIFactory.SetSize(base.gameObject, CellSize.x, CellSize.y);
			TooltipController = base.gameObject.AddComponent<TooltipController>();
			// The top row is built from the right edge leftwards. With width 570, the investigator
			// icon sits at x 434 (570 minus the 50 chance, 70 indicator and 16 icon widths), one
			// unit down.
			Rect investigatorRect = new Rect(CellSize.x - 50f - 70f - 16f, 1f, 16f, 16f);
			Image investigatorIcon = UIFactory.CreateWithComponent<Image>(base.gameObject);
			investigatorIcon.sprite = MainManager.ResourceManager.GetImage("icon_investigator");
			UIFactory.SetPositionInFixedParent(investigatorIcon.gameObject, investigatorRect);
			// The awareness and honor icons each step left by the icon width plus 4, landing at x
			// 414 and 394.
			Rect awarenessRect = new Rect(investigatorRect.xMin - 16f - 4f, investigatorRect.yMin, investigatorRect.width, investigatorRect.height);
			AwarenessIndicator = UIFactory.CreateWithComponent<Image>(base.gameObject);
			AwarenessIndicator.sprite = MainManager.ResourceManager.GetImage("people");
			UIFactory.SetPositionInFixedParent(AwarenessIndicator.gameObject, awarenessRect);
			Rect honorRect = new Rect(awarenessRect.xMin - 16f - 4f, investigatorRect.yMin, investigatorRect.width, investigatorRect.height);
			HonorIndicator = UIFactory.CreateWithComponent<Image>(base.gameObject);
			HonorIndicator.sprite = MainManager.ResourceManager.GetImage("balance");
			UIFactory.SetPositionInFixedParent(HonorIndicator.gameObject, honorRect);
			// Indicator text starts at the investigator icon's right edge (450) and chance text
			// follows at 520, so the chance text ends exactly at 570.
			Rect indicatorRect = new Rect(investigatorRect.xMax, 0f, 70f, 18f);
			IndicatorText = TextRenderer.CreateWithinContainer(base.gameObject);
			UIFactory.SetPositionInFixedParent(IndicatorText.ContainerObject, indicatorRect);
			Rect chanceRect = new Rect(indicatorRect.xMax, 0f, 50f, 18f);
			ChanceText = TextRenderer.CreateWithinContainer(base.gameObject);
			UIFactory.SetPositionInFixedParent(ChanceText.ContainerObject, chanceRect);
			// The secret text sits below the 18 data row across the full width and is 44 high, so
			// it ends at y 62; its background image shares the same rect.
			SecretTextRect = new Rect(0f, 18f, CellSize.x, SecretTextHeight);
			Image secretBackground = UIFactory.CreateWithComponent<Image>(base.gameObject);
			UIFactory.SetPositionInFixedParent(secretBackground.gameObject, SecretTextRect);
			secretBackground.color = ColorLibrary.Textbox.ToColor();
			SecretText = TextRenderer.CreateWithinContainer(base.gameObject);
			UIFactory.SetPositionInFixedParent(SecretText.ContainerObject, SecretTextRect);
		}

		/// <summary>
		/// Rebinds a reused row to one secret, reapplying renderer setup and margins on each bind.
		/// Perpetrator cards must be placed before victim cards, because victims take the CardList
		/// slots after the perpetrator count.
		/// </summary>
		public void InitializeSecretRow(GameManager gameManager, SecretView secret)
		{
			GameManager = gameManager;
			TooltipController.InitializeTooltipController(GameManager);
			IndicatorText.InitializeTextRenderer(gameManager, TextType.SmallText, TMPro.TextAlignmentOptions.Left, null, TextLinkMode.Active);
			IndicatorText.margin = new Vector4(6f, 0f, 0f, 0f);
			ChanceText.InitializeTextRenderer(gameManager, TextType.SmallText, TMPro.TextAlignmentOptions.Right, null, TextLinkMode.Active);
			SecretText.InitializeTextRenderer(gameManager, TextType.SmallText, TMPro.TextAlignmentOptions.TopLeft, null, TextLinkMode.Active);
			SecretText.margin = new Vector4(SecretTextMargin.x, SecretTextMargin.y, SecretTextMargin.x, SecretTextMargin.y);
			SetPerpetratorCards(secret);
			SetVictimCards(secret);
			// Hides cards left over from a larger secret: with 1 perpetrator, 1 victim and 4
			// cached cards, slots 2 and 3 are deactivated.
			for (int i = secret.Perpetrators.Count() + secret.Victims.Count(); i < CardList.Count; i++)
			{
				CardList[i].gameObject.SetActive(value: false);
			}
			// Three cases. If the secret is revealable but not by the player character, the row
			// shows the "cannot be revealed by you" label and wraps the secret in TextMeshPro
			// strikethrough tags. If it is not revealable at all, the row shows the other label
			// before the plain secret. Otherwise it shows just the secret.
			if (secret.IsRevealable && !secret.CanReveal(GameManager.Game.GalaxyView.PlayerCharacter))
			{
				SecretText.SetText(LazyText.Get(SecretView.CannotBeRevealedByYouElement, " ", " <s>", secret, "</s>"));
			}
			else if (!secret.IsRevealable)
			{
				SecretText.SetText(LazyText.Get(SecretView.CannotBeRevealedElement, " ", secret));
			}
			else
			{
				SecretText.SetText(LazyText.Get(secret));
			}
			SetAwarenessIndicator(secret);
			SetHonorIndicator(secret);
			SetIndicatorText(secret);
			SetChanceText(secret);
		}

		/// <summary>
		/// Places cards left to right from x 0, one card width plus 4 apart, just below the secret
		/// text (y 64). Because the index grows by one each time, a needed Add lands exactly at
		/// cardIndex.
		/// </summary>
		private void SetPerpetratorCards(SecretView secret)
		{
			int cardIndex = 0;
			foreach (CharacterView perpetrator in secret.Perpetrators)
			{
				Rect cardRect = new Rect(cardIndex * (CardSize.x + Spacing.x), SecretTextRect.yMax + Spacing.y, CardSize.x, CardSize.y);
				if (CardList.Count <= cardIndex)
				{
					CardList.Add(UIFactory.CreateWithComponent<RevisedCharacterCardController>(base.gameObject));
				}
				// Each reused card is reinitialized before it is shown and filled.
				CardList[cardIndex].InitializeRevisedCharacterCardController(GameManager);
				UIFactory.SetPositionInFixedParent(CardList[cardIndex].gameObject, cardRect);
				CardList[cardIndex].gameObject.SetActive(value: true);
				CardList[cardIndex].Set(perpetrator);
				cardIndex++;
			}
		}

		private void SetVictimCards(SecretView secret)
		{
			int perpetratorCount = secret.Perpetrators.Count();
			// Victims start after the perpetrator cards plus the 30 perpetrator–victim gap. With
			// two perpetrators, the first victim is at 2 × (card width + 4) + 30.
			float victimsLeft = secret.Perpetrators.Count() * (CardSize.x + Spacing.x) + 30f;
			int victimIndex = 0;
			foreach (CharacterView victim in secret.Victims)
			{
				Rect cardRect = new Rect(victimsLeft + victimIndex * (CardSize.x + Spacing.x), SecretTextRect.yMax + Spacing.y, CardSize.x, CardSize.y);
				// The perpetrator pass left at least perpetratorCount entries, so each Add here
				// lands exactly at victimIndex + perpetratorCount.
				if (CardList.Count <= victimIndex + perpetratorCount)
				{
					CardList.Add(UIFactory.CreateWithComponent<RevisedCharacterCardController>(base.gameObject));
				}
				CardList[victimIndex + perpetratorCount].InitializeRevisedCharacterCardController(GameManager);
				UIFactory.SetPositionInFixedParent(CardList[victimIndex + perpetratorCount].gameObject, cardRect);
				CardList[victimIndex + perpetratorCount].gameObject.SetActive(value: true);
				CardList[victimIndex + perpetratorCount].Set(victim);
				victimIndex++;
			}
		}

		private void SetAwarenessIndicator(SecretView secret)
		{
			// Hides the icon by making it fully transparent rather than deactivating it, and
			// clears its tooltip so a report from a previous secret is not left behind.
			if (!secret.IsUnrevealedAndVisibleToAnyNonPerpetrator)
			{
				AwarenessIndicator.color = new Color(0f, 0f, 0f, 0f);
				TooltipController.ClearTooltip(AwarenessIndicator.gameObject);
				return;
			}
			AwarenessIndicator.color = ColorLibrary.NeutralValue.ToColor();
			TooltipController.SetTooltipText(AwarenessIndicator.gameObject, secret.GetAwarenessReport());
		}

		private void SetHonorIndicator(SecretView secret)
		{
			// Gathers the moral act outcomes of all perpetrators into one list. With none, the
			// honor icon is deactivated; otherwise its tooltip summarizes them.
			List<MoralActOutcomeView> outcomeList = new List<MoralActOutcomeView>();
			foreach (CharacterView perpetrator in secret.Perpetrators)
			{
				secret.AppendOutcomes(perpetrator, outcomeList);
			}
			if (outcomeList.Count == 0)
			{
				HonorIndicator.gameObject.SetActive(value: false);
				return;
			}
			HonorIndicator.gameObject.SetActive(value: true);
			TooltipController.SetTooltipText(HonorIndicator.gameObject, MoralityStatusConsequences.Get(outcomeList));
		}

		private void SetIndicatorText(SecretView secret)
		{
			LazyText indicatorText = LazyText.Get();
			// The shown value is the effective discovery difficulty. Its tooltip is a fixed
			// explanation, followed after a blank line by the secret's difficulty rules when it
			// has any.
			LazyText difficultyTooltip = LazyText.Get(Telmetra.StarDynasties.Engine.Parameters.GetString("SecretsWindow.DifficultyIndicator.Tooltip"));
			LazyText difficultyRules = secret.DifficultyRules;
			if (difficultyRules != null)
			{
				difficultyTooltip.Append(System.Environment.NewLine + System.Environment.NewLine, difficultyRules);
			}
			indicatorText.Append(new SimpleTextElement(secret.EffectiveDiscoveryDifficulty.Text, difficultyTooltip));
			IndicatorText.SetText(indicatorText);
		}

		private void SetChanceText(SecretView secret)
		{
			ChanceText.SetText(secret.ChanceText);
		}
	}

	private static readonly Vector2 Size = new Vector2(600f, 720f);

	/// <summary>
	/// 570 wide and 104 high; the rows build their layout inside this size.
	/// </summary>
	private static readonly Vector2 CellSize = new Vector2(570f, SecretItem.CellHeight);

	private ListViewController SecretListView;

	private List<SecretView> SecretList;

	protected override void Awake()
	{
		base.Awake();
		IsDarkBackground = true;
		SetTitle(Telmetra.StarDynasties.Engine.Parameters.GetString("SecretsWindow.Title"));
		SecretListView = ListViewController.Create(Content);
		// The width adds the right margin (Margin.z) to the content width; the same rect is
		// applied again whenever the window is resized.
		UIFactory.SetPositionInFixedParent(SecretListView.gameObject, new Rect(0f, 0f, ContentSize.x + Margin.z, ContentSize.y));
		SecretListView.InitializeListViewController(this);
		UIFactory.SetSize(base.gameObject, Size);
	}

	public void InitializeAllKnownSecretsPanelController(GameManager gameManager)
	{
		InitializeTopLevelWindowController(gameManager);
	}

	public override void UpdateContents()
	{
		base.UpdateContents();
		// Keeps a list snapshot, so the indices used by GetNumItems and UpdateCell refer to the
		// same secrets until the next UpdateContents.
		SecretList = GameManager.Game.GalaxyView.KnownSecrets.ToList();
		SecretListView.ReloadData();
	}

	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange();
		UIFactory.SetPositionInFixedParent(SecretListView.gameObject, new Rect(0f, 0f, ContentSize.x + Margin.z, ContentSize.y));
	}

	public int GetNumItems()
	{
		return SecretList.Count;
	}

	public Vector2 GetCellSize()
	{
		// Reports a height 2 less than the row's 104, that is 102.
		return new Vector2(CellSize.x, CellSize.y - 2f);
	}

	public string GetCellType(int index)
	{
		// There is a single cell type, so any pooled row can be reused for any secret.
		return "Default";
	}

	public ExtendedBehaviour CreateCell(string cellType)
	{
		// Rows come from the global pool and go back to it in DestroyCell; each SecretItem builds
		// its widgets in Awake when it is first created.
		return MainManager.GlobalObjectPool.Get<SecretItem>();
	}

	public void UpdateCell(int index, ExtendedBehaviour cell)
	{
		(cell as SecretItem).InitializeSecretRow(GameManager, SecretList[index]);
	}

	public void DestroyCell(ExtendedBehaviour cell)
	{
		MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
	}
}
