/*
 * Runs the player's turn-time input gate: IsActingEnabled says whether the player may start an
 * action, and the InteractionDisabled and InteractionEnabled events tell listeners when it
 * changes. InitializeActionManager must run first, because it creates both toolbars (hidden) and
 * starts with acting disabled. UpdateContents turns acting back on when the game is not in story
 * mode and saving is allowed. DoAction and EndTurn both close the gate and show the wait overlay
 * before handing control to the game. Two counters record where actions were started from and log
 * each increase.
 */
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using System;
using UnityEngine;

internal class ActionManager : GalaxyUpdateLinkedBehaviour {
	public ActionManager() {
	}

	public BottomLeftToolbarController BottomLeftToolbarController { get; private set; }
	public BottomRightToolbarController BottomRightToolbarController { get; private set; }
	public int NumActionsTriggeredFromAllActionsPanel { get; private set; }
	public int NumActionsTriggeredFromContextualActionsControl { get; private set; }
	public bool AtLeastOneActionTriggeredFromContextualActionsControl { get; private set; }

	/// <summary>
	/// Whether the action manager is currently allowing the player to commence an action, typically via the toolbar (note that this should also be checked in other entry points).
	/// </summary>
	public bool IsActingEnabled { get; private set; }

	/// <summary>
	/// InteractionDisabled fires on every DisableActing call, whether from DoAction, EndTurn or
	/// UpdateContents. InteractionEnabled fires on each enabling UpdateContents, even when acting
	/// was already enabled.
	/// </summary>
	public event Action InteractionDisabled;
	public event Action InteractionEnabled;

	/// <summary>
	/// Runs the base initialization first, then creates both toolbars as hidden children. The Show
	/// methods depend on this, since the toolbar properties are null until it runs.
	/// </summary>
	public void InitializeActionManager(GameManager gameManager) {
		InitializeGalaxyUpdateLinkedBehaviour(gameManager);
		BottomLeftToolbarController = UIFactory.CreateWithComponent<BottomLeftToolbarController>(gameObject);
		BottomLeftToolbarController.InitializeBottomLeftToolbarController(GameManager);
		BottomLeftToolbarController.gameObject.SetActive(false);
		BottomRightToolbarController = UIFactory.CreateWithComponent<BottomRightToolbarController>(gameObject);
		BottomRightToolbarController.InitializeBottomRightToolbarController(GameManager);
		BottomRightToolbarController.gameObject.SetActive(false);
		IsActingEnabled = false;
	}

	public void ShowBottomLeftToolbar() {
		BottomLeftToolbarController.gameObject.SetActive(true);
		BottomLeftToolbarController.UpdateContents();
	}

	public void ShowBottomRightToolbar() {
		BottomRightToolbarController.gameObject.SetActive(true);
		BottomRightToolbarController.UpdateContents();
	}

	/// <summary>
	/// When acting is disabled the call does nothing, so a repeated click before acting is
	/// re-enabled is ignored. Otherwise the gate closes before the action is passed on.
	/// </summary>
	public void DoAction(CharacterActionView actionView) {
		if (IsActingEnabled) {
			DisableActing();
			GameManager.PleaseWait.gameObject.SetActive(true);
			GameManager.Game.SetNextPlayerAction(actionView);
		}
	}

	/// <summary>
	/// Unlike DoAction, this does not check IsActingEnabled. The tutorial is notified before the
	/// game ends the turn.
	/// </summary>
	public void EndTurn() {
		DisableActing();
		GameManager.PleaseWait.gameObject.SetActive(true);
		GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.EndTurn);
		GameManager.Game.EndPlayerTurn();
	}

	public void DisableActing() {
		IsActingEnabled = false;
		InteractionDisabled?.Invoke();
	}

	/// <summary>
	/// In story mode neither branch runs, so IsActingEnabled keeps its previous value and no event
	/// fires.
	/// </summary>
	public override void UpdateContents() {
		if (!GameManager.Game.IsInStoryMode) {
			if (GameManager.Game.CanSave()) {
				IsActingEnabled = true;
				InteractionEnabled?.Invoke();
			} else {
				DisableActing();
			}
		}
	}

	/// <summary>
	/// The two counters only ever increase; nothing shown resets them.
	/// </summary>
	public void IncrementNumActionsTriggeredFromAllActionsPanel() {
		NumActionsTriggeredFromAllActionsPanel++;
		Debug.Log($"NumActionsTriggeredFromAllActionsPanel = {NumActionsTriggeredFromAllActionsPanel}");
	}

	public void IncrementNumActionsTriggeredFromContextualActionsControl() {
		NumActionsTriggeredFromContextualActionsControl++;
		Debug.Log($"NumActionsTriggeredFromContextualActionsControl = {NumActionsTriggeredFromContextualActionsControl}");
	}
}
