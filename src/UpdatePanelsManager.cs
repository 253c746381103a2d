/*
 * Turns the game's player update and decision events into on-screen update panels. Each event
 * records the pending item at once, then queues the real work on MainManager.ActionQueue, which
 * sets CurrentUpdate and CurrentDecision and calls Show on the single
 * FragmentedUpdatePanelController. Show picks a compact or a detailed layout from IsBubbleTier,
 * IsDiffLocal and UnbubbleChainSet. The panel's OK and choice handlers hide it, tell the game
 * through CurrentUpdateOrDecisionSeen, clear the tracked state and raise ClosedUpdate.
 * InitializeUpdatePanelsManager must run first, since it creates the panel and subscribes the
 * event handlers.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A subclass of GalaxyUpdateLinkedBehaviour - to be used for any panels that need to display updates.
/// </summary>
internal class UpdatePanelsManager : GalaxyUpdateLinkedBehaviour
{
	public const int MaxCards = 4;

	private FragmentedUpdatePanelController FragmentedUpdatePanelController;
	public UpdateContextPanelController UpdateContextPanel;
	private GameObject UpdatePanelsParent;
	/// <summary>
	/// Set by HandlePlayerUpdateSet in fast mode. UpdateContents clears it and queues one seen
	/// acknowledgement for the skipped update.
	/// </summary>
	private bool SkipCurrentUpdate;
	/// <summary>
	/// Holds the graph IDs of updates shown in detail or unbubbled by the player, so later updates
	/// from the same graph never get the compact layout. Nothing in this class removes entries.
	/// </summary>
	private HashSet<int> UnbubbleChainSet = new HashSet<int>();

	/// <summary>
	/// True if we're showing updates. False if we're, say, in combat or on the title screen.
	/// </summary>
	public bool IsShowingUpdates { get; set; }

	/// <summary>
	/// Gets the pending update that hasn't yet been seen by the player.
	/// </summary>
	public VisibleUpdate PendingUpdate { get; private set; }

	/// <summary>
	/// Gets the decision that hasn't yet been seen by the player.
	/// </summary>
	public DecisionView PendingDecision { get; private set; }

	/// <summary>
	/// Gets the update that the player hasn't yet confirmed yet.
	/// </summary>
	public VisibleUpdate CurrentUpdate { get; private set; }

	/// <summary>
	/// Gets the decision that the player hasn't yet confirmed.
	/// </summary>
	public DecisionView CurrentDecision { get; private set; }

	public bool IsShowingDecision => CurrentDecision != null;

	/// <summary>
	/// Set by Show. Only the OK path for a locally visible update clears it.
	/// </summary>
	public VisibleUpdate CurrentlyShownUpdate { get; private set; }

	public event Action ShowedUpdate;

	public event Action ClosedUpdate;

	public void InitializeUpdatePanelsManager(GameManager gameManager, GameObject updatePanelsParent)
	{
		InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);

		UpdatePanelsParent = updatePanelsParent;

		FragmentedUpdatePanelController = UIFactory.CreateWithComponent<FragmentedUpdatePanelController>(UpdatePanelsParent);
		FragmentedUpdatePanelController.InitializeFragmentedUpdatePanelController(GameManager);
		FragmentedUpdatePanelController.OKButtonClicked += CurrentUpdate_OKButtonClicked;
		FragmentedUpdatePanelController.ChoiceSelected += CurrentUpdate_ChoiceSelected;
		FragmentedUpdatePanelController.UpdateUnbubbled += FragmentedUpdatePanelController_UpdateUnbubbled;
		// Stays hidden until Show activates it.
		FragmentedUpdatePanelController.gameObject.SetActive(false);

		GameManager.PlayerUpdateSet += Game_PlayerUpdateSet;
		GameManager.PlayerDecisionSet += Game_PlayerDecisionSet;

		MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;

		GameManager.Game.UIManager.ShowUpdateRequested += UIManager_ShowUpdateRequested;
		GameManager.Game.UIManager.ShowUpdateContextRequested += UIManager_ShowUpdateContextRequested;
	}

	protected override void OnDestroy()
	{
		// Always unsubscribed. The handlers on GameManager are removed only when it was set by
		// initialization.
		MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;

		if (GameManager != null)
		{
			GameManager.PlayerUpdateSet -= Game_PlayerUpdateSet;
			GameManager.PlayerDecisionSet -= Game_PlayerDecisionSet;
			GameManager.Game.UIManager.ShowUpdateRequested -= UIManager_ShowUpdateRequested;
			GameManager.Game.UIManager.ShowUpdateContextRequested -= UIManager_ShowUpdateContextRequested;
		}

		HideCurrentBubble();

		base.OnDestroy();
	}

	public override void UpdateContents()
	{
		// Defers the acknowledgement through the action queue instead of calling it during the
		// update pass.
		if (SkipCurrentUpdate)
		{
			SkipCurrentUpdate = false;

			MainManager.ActionQueue.Add(() =>
			{
				GameManager.Game.CurrentUpdateOrDecisionSeen();
			});
		}
	}

	public bool WasSeenByPlayerInRealTime(VisibleUpdate update)
	{
		return update.WasShownInRealTime;
	}

	private void Game_PlayerDecisionSet(PlayerDecisionSetEventArgs e)
	{
		// The pending values change as soon as the event arrives. The current values change only
		// when the queued action runs, so in between the two can differ.
		PendingUpdate = e.DecisionUpdate;
		PendingDecision = e.Decision;

		MainManager.ActionQueue.Add(() =>
		{
			CurrentUpdate = e.DecisionUpdate;
			CurrentDecision = e.Decision;

			Show(CurrentUpdate, CurrentDecision);
		});
	}

	private void Game_PlayerUpdateSet(PlayerUpdateSetEventArgs e)
	{
		PendingUpdate = e.PlayerUpdate;
		PendingDecision = null;

		MainManager.ActionQueue.Add(() =>
		{
			HandlePlayerUpdateSet(e);
		});
	}

	private void HandlePlayerUpdateSet(PlayerUpdateSetEventArgs e)
	{
		Debug.Log("Handling Player Update");

		// During combat buildup, an update tagged IgnoreInPlayerCombat is acknowledged without
		// ever being shown.
		if (GameManager.CombatBuildupController.IsInBuildup && e.PlayerUpdate.HasParameter("IgnoreInPlayerCombat"))
		{
			GameManager.Game.CurrentUpdateOrDecisionSeen();
			return;
		}

		if (GameManager.CombatWindow.IsInCombat)
		{
			GameManager.CombatWindow.HideForUpdates();
		}

		bool showUpdate = false;

		// In fast mode, showUpdate true means the update is skipped, not shown. It stays true only
		// if no related character is the player character.
		if (GameManager.DevelopmentHelper.IsFastMode)
		{
			showUpdate = true;

			for (int i = 0; i < e.PlayerUpdate.RelatedCharacterViewList.Count; ++i)
			{
				if (e.PlayerUpdate.RelatedCharacterViewList[i].IsPlayerCharacter)
				{
					showUpdate = false;
				}
			}
		}

		if (showUpdate)
		{
			CurrentUpdate = null;
			CurrentDecision = null;

			SkipCurrentUpdate = true;
		}
		else
		{
			CurrentUpdate = e.PlayerUpdate;
			CurrentDecision = null;

			Show(CurrentUpdate);
		}
	}

	public void Show(VisibleUpdate update, DecisionView decision = null, bool overrideAndShowDetailed = false)
	{
		// When updates are not being shown, callers may still have set CurrentUpdate, but no panel
		// appears and ShowedUpdate is not raised.
		if (!IsShowingUpdates)
			return;

		if (FragmentedUpdatePanelController.isActiveAndEnabled)
			DestroyCurrentUpdate();

		HideCurrentBubble();

		if (update.HasParameter("__EXPEDITIONSEVENT__"))
		{
			MainManager.AudioManager.PlayEffectSeperately("twinkle");
		}
		else
		{
			MainManager.AudioManager.PlayEffectSeperately("Notification");
		}

		CurrentlyShownUpdate = update;

		// Example: with no decision, no MaximizeHint, the player not among the related characters
		// and the graph not yet unbubbled, the update is bubble tier. It still gets the detailed
		// layout if overrideAndShowDetailed is set or IsDiffLocal is true.
		bool showBubble = IsBubbleTier(update, decision);

		FragmentedUpdatePanelController.gameObject.SetActive(true);
		FragmentedUpdatePanelController.SetUpdate(update, decision, !overrideAndShowDetailed && showBubble && !IsDiffLocal(update));
		// The graph is recorded from showBubble alone, so a bubble-tier update forced into detail
		// by overrideAndShowDetailed or IsDiffLocal does not mark its graph.
		if (!showBubble) UnbubbleChainSet.Add(update.Graph.ID);

		if (ShowedUpdate != null)
			ShowedUpdate();
	}

	public void ShowContext(VisibleUpdate update, Vector2 offsetFromElement, ExtendedBehaviour uiElement = null)
	{
		if (update.HasContext)
		{
			// Each call creates a new context panel and stores only the latest one in
			// UpdateContextPanel.
			UpdateContextPanel = UIFactory.CreateWithComponent<UpdateContextPanelController>(GameManager.MainUICanvas);
			UpdateContextPanel.InitializeUpdateContextPanelController(GameManager, update.Graph, update, "Context", true);

			Vector2 UpdateContextSize = UpdateContextPanel.ActualSize;

			Vector2 originalOffset = offsetFromElement;
			if (uiElement != null)
			{
				var rectTransform = uiElement.GetComponent<RectTransform>();
				if (rectTransform != null)
				{
					Vector3[] worldCoords = new Vector3[4];

					rectTransform.GetWorldCorners(worldCoords);

					// Corner index 1 from GetWorldCorners is the top-left corner, divided by
					// ScaleMultiplier into UI units. The y value is clamped between
					// −(ScaledScreenHeight − panel height) and 0: with a screen height of 1080 and
					// a panel height of 300, y lies in −780 to 0.
					originalOffset = new Vector2((worldCoords[1].x / MainManager.UIScaleManager.ScaleMultiplier) + offsetFromElement.x,
												 Math.Min(0f, Math.Max(-1f * MainManager.UIScaleManager.ScaledScreenHeight + UpdateContextSize.y, -1f * ((RectTransform)GameManager.MainUICanvas.transform).rect.height + (worldCoords[1].y / MainManager.UIScaleManager.ScaleMultiplier) + offsetFromElement.y)));
				}
			}

			UpdateContextPanel.GetComponent<RectTransform>().anchoredPosition = originalOffset;
		}
	}

	private void CurrentUpdate_ChoiceSelected()
	{
		MainManager.AudioManager.FadeoutEffect();

		// A choice always closes the panel and acknowledges the decision, unlike OK, which first
		// checks the tutorial lock and which update is visible.
		DestroyCurrentUpdate();

		GameManager.PleaseWait.gameObject.SetActive(true);

		GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.CloseFragmentedUpdate);

		GameManager.Game.CurrentUpdateOrDecisionSeen();

		PendingUpdate = null;
		PendingDecision = null;
		CurrentUpdate = null;
		CurrentDecision = null;

		if (ClosedUpdate != null)
			ClosedUpdate();
	}

	private void CurrentUpdate_OKButtonClicked()
	{
		// Until the tutorial unlocks closing, OK does nothing and the panel stays open.
		if (!GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.CloseFragmentedUpdates))
			return;

		MainManager.AudioManager.FadeoutEffect();

		bool locallyVisible = false;

		if (FragmentedUpdatePanelController.isActiveAndEnabled)
		{
			// False when the panel shows an update other than the current one, for example one
			// shown through ShowUpdateRequested. Closing it then returns to the current update
			// instead of acknowledging anything.
			locallyVisible = FragmentedUpdatePanelController.VisibleUpdate == CurrentUpdate;
		}

		if (locallyVisible)
		{
			DestroyCurrentUpdate();

			GameManager.PleaseWait.gameObject.SetActive(true);

			GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.CloseFragmentedUpdate);

			GameManager.Game.CurrentUpdateOrDecisionSeen();

			PendingUpdate = null;
			PendingDecision = null;
			CurrentUpdate = null;
			CurrentlyShownUpdate = null;
			CurrentDecision = null;
		}
		else
		{
			DestroyCurrentUpdate();

			if (CurrentUpdate != null)
				Show(CurrentUpdate, CurrentDecision);
		}

		if (ClosedUpdate != null)
			ClosedUpdate();
	}

	private void FragmentedUpdatePanelController_UpdateUnbubbled()
	{
		// Later updates from this graph then skip the compact layout.
		if (CurrentUpdate != null)
			UnbubbleChainSet.Add(CurrentUpdate.Graph.ID);
	}

	public void CurrentBubble_OKButtonClicked()
	{
		// Acknowledges the current item without hiding the panel or clearing the pending values.
		GameManager.PleaseWait.gameObject.SetActive(true);

		GameManager.Game.CurrentUpdateOrDecisionSeen();

		CurrentUpdate = null;
		CurrentDecision = null;
	}

	public void CurrentBubble_ZoomButtonClicked()
	{
		HideCurrentBubble();

		Show(CurrentUpdate);
	}

	private void HideCurrentBubble()
	{
	}

	private void DestroyCurrentUpdate()
	{
		if (FragmentedUpdatePanelController.isActiveAndEnabled)
		{
			FragmentedUpdatePanelController.gameObject.SetActive(false);
		}
	}

	private void UIScaleManager_ScaleChanged(float scaleMultiplier)
	{
		if (CurrentUpdate != null)
		{
			// Show hides the open panel and sets it up again at the new scale.
			Show(CurrentUpdate, CurrentDecision);
		}
	}

	private void UIManager_ShowUpdateRequested(VisibleUpdate update)
	{
		Show(update);
	}

	private void UIManager_ShowUpdateContextRequested(VisibleUpdate update, UIPoint offsetFromTopLeft, IControlController controller)
	{
		ShowContext(update, offsetFromTopLeft.ToVector2(), controller as ExtendedBehaviour);
	}

	private bool IsDiffLocal(VisibleUpdate update)
	{
		// True when the update is at the player character's location and every related character
		// is there too. With no related characters, only the location is compared.
		return update.Location == GameManager.Game.GalaxyView.PlayerCharacter.Location
			&& !update.RelatedCharacterViewList.Any(c => c.Location != update.Location);
	}

	public bool IsBubbleTier(VisibleUpdate update, DecisionView decision)
	{
		// Any decision, a MaximizeHint, the player character among the related characters, or a
		// graph ID in UnbubbleChainSet rules out the compact layout.
		return decision == null
			&& !update.MaximizeHint
			&& !update.RelatedCharacterViewList.Contains(GameManager.Game.GalaxyView.PlayerCharacter)
			&& !UnbubbleChainSet.Contains(update.Graph.ID);
	}

	public void SetLockedOffsetToRight()
	{
		FragmentedUpdatePanelController.SetLockedOffsetToRight();
	}
}
