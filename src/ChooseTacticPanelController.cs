/*
 * Displays a titled list of combat tactics and reports the one the player clicks. Awake builds the
 * background, title and list view once. InitializeChooseTacticPanelController must then initialize
 * the list view and pick the attacker or defender title before Set fills the rows. Set copies the
 * tactics into TacticList, so the row index the list view reports through RowClicked is resolved
 * against that copy. TacticSelected fires only when the last Set call enabled selection.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using CombatResolution = Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using System.Collections.Generic;
using TMPro;
using System.Text;

internal class ChooseTacticPanelController : ExtendedBehaviour
{
	private static readonly Vector2 Margin = new Vector2(20, 0);

	private Vector2 Size;

	private const float TitleHeight = 40;
	private TextRenderer SelectTacticTitle;
	private TextButtonListViewController TacticListView;

	private bool IsSelectionEnabled;
	private List<CombatResolution.Tactic> TacticList = new List<CombatResolution.Tactic>();

	public event Action<CombatResolution.Tactic> TacticSelected;

	protected void Awake()
	{
		name = "Choose Tactic Panel";

		var backgroundImage = gameObject.AddComponent<Image>();
		backgroundImage.color = ColorLibrary.WindowBackgroundDarkerTint.ToColor();

		SelectTacticTitle = TextRenderer.CreateWithinContainer(gameObject);
		SelectTacticTitle.InitializeTextRenderer(null, TextType.P1, TextAlignmentOptions.Center, null, TextLinkMode.Inactive);

		TacticListView = UIFactory.CreateWithComponent<TextButtonListViewController>(this.gameObject);
		TacticListView.RowClicked += TacticListView_RowClicked;
	}

	public void InitializeChooseTacticPanelController(bool isAttacker)
	{
		TacticListView.InitializeTextButtonListViewController(101);
		SelectTacticTitle.SetText(isAttacker ? Parameters.GetString("Combat.Resolution.ChooseTacticPanel.Title.Attacker") : Parameters.GetString("Combat.Resolution.ChooseTacticPanel.Title.Defender"));
	}

	private void OnRectTransformDimensionsChange()
	{
		this.Size = RectTransformUtility.PixelAdjustRect(this.gameObject.GetComponent<RectTransform>(), this.gameObject.GetComponentInParent<Canvas>()).size;

		// Worked example: a 300 by 200 panel gives the list (20, 0, 280, 160) and the title (20,
		// 160, 280, 40). The title sits directly past the list's far edge, and both run from the
		// left margin to the right edge.
		var listRect = new Rect(Margin.x, Margin.y, Size.x - Margin.x, Size.y - TitleHeight - (Margin.y * 2));
		this.TacticListView.gameObject.SetPositionInFixedParent(listRect);

		var titlRect = new Rect(Margin.x, listRect.yMax, Size.x - Margin.x, TitleHeight);
		this.SelectTacticTitle.ContainerObject.SetPositionInFixedParent(titlRect);
	}

	private void TacticListView_RowClicked(int tacticIndex)
	{
		if (IsSelectionEnabled)
		{
			TacticSelected?.Invoke(TacticList[tacticIndex]);
		}
	}

	public void Set(IList<CombatResolution.Tactic> tacticList, bool isSelectionEnabled = false, bool disableRetreat = false)
	{
		IsSelectionEnabled = isSelectionEnabled;

		TacticList.Clear();
		TacticList.AddFromList(tacticList);

		using (var results = PooledList<TextButtonListViewController.TextButtonListItemData>.Get(TacticList.Count))
		{
			for (int i = 0; i < TacticList.Count; i++)
			{
				var lazy = LazyText.Get("<v>", TacticList[i].GetTitle(), "</v>");
				TacticList[i].AppendEffectList(lazy, TextContext.Default);

				var data = TextButtonListViewController.TextButtonListItemData.Get(lazy);
				// A row is clickable only when selection is on. With disableRetreat set, the
				// tactic whose Name equals the retreat key is still shown but stays disabled.
				data.IsButtonEnabled = IsSelectionEnabled && (!disableRetreat || TacticList[i].Name != "Combat.Tactic.Retreat");
				data.DisabledColor = new Color(0, 0, 0, 0);
				data.HighlightType = data.IsButtonEnabled ? StyledButtonControllerBase.HighlightTypes.Full : StyledButtonControllerBase.HighlightTypes.None;
				// Disabled rows get no hover highlight and a background film at alpha 0.125 (0.5
				// times 0.25). Enabled rows get a transparent film, and DisabledColor is fully
				// transparent for every row.
				data.FilmColor = data.IsButtonEnabled ? new Color(0, 0, 0, 0) : ColorLibrary.Background.ToColor().SetAlpha(0.5f * 0.25f);

				results.Add(data);
			}

			TacticListView.Set(results);
		}
	}
}
