/*
 * Shows one row for a group of social status events: a 32×32 portrait of the first event's
 * character, followed by a 68-wide strip of tokens drawn by a StatusEventCollectionControl. Awake
 * builds the horizontal layout and its children. InitializeStatusEventControl configures them, and
 * Set then fills in the portrait and tokens.
 */
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class StatusEventControl : PooledBehaviour {
	private const float TokenContainerWidth = 68;
	private PortraitController Character;
	private TooltipController TooltipController;
	private StatusEventCollectionControl StatusEventCollectionControl;

	public StatusEventControl() {
	}

	public LayoutElement LayoutElement { get; private set; }

	private void Awake() {
		gameObject.AddComponent<RectTransform>();
		LayoutElement = gameObject.AddComponent<LayoutElement>();
		// The layout group sizes its children: the portrait asks for 32×32 and the token strip for
		// a width of TokenContainerWidth.
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject,
			childAlignment: TextAnchor.UpperLeft,
			forceExpandWidth: false,
			forceExpandHeight: true,
			childControlWidth: true,
			childControlHeight: true);
		Character = MainManager.GlobalObjectPool.Get<PortraitController>(gameObject);
		Character.LayoutElement.SetConcise(preferredWidth: 32, preferredHeight: 32);
		StatusEventCollectionControl = UIFactory.CreateWithComponent<StatusEventCollectionControl>(gameObject);
		StatusEventCollectionControl.gameObject.AddComponent<LayoutElement>().SetConcise(preferredWidth: TokenContainerWidth);
		TooltipController = gameObject.AddComponent<TooltipController>();
	}

	public void InitializeStatusEventControl(GameManager gameManager, bool showCharacters) {
		Character.InitializePortraitController(gameManager, true, true, true);
		TooltipController.InitializeTooltipController(gameManager);
		// The token strip is 68 by 32, with tokens at most 16 apart and no tooltip header. Two
		// tokens sit 16 apart, since (68 - 32) / 1 = 36 is capped, while four sit 12 apart.
		StatusEventCollectionControl.InitializeStatusEventCollectionControl(gameManager, new Vector2(TokenContainerWidth, 32f), 16f, false);
	}

	/// <summary>
	/// The list must hold at least one event, because the portrait is taken from its first entry.
	/// </summary>
	public void Set(IList<SocialStatusEventView> eventList) {
		Character.SetPortrait(eventList[0].Character);
		StatusEventCollectionControl.Set(eventList);
	}
}
