using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Which entity is focused: the left entity panel shows it, and the player goes back and forth
/// through the entities focused before. Clicks on entities (links, cards, portraits, stars) come
/// here: a left click focuses, a right click opens the entity's context actions. The contrasted
/// character is shown in the right panel.
/// </summary>
internal class EntityViewManager : ExtendedBehaviour
{
    /// <summary>
    /// How a focus moves through the history: a new entity cuts off what lay ahead.
    /// </summary>
    public enum NavigationDirection
    {
        New,
        Back,
        Forward
    }

    private const float CameraMoveSeconds = 0.5f;

    private readonly List<EntityView> History = new List<EntityView>();
    private int HistoryIndex = -1;

    private GameManager GameManager;
    private PanelManager PanelManager;

    public EntityView LeftEntity { get; private set; }

    /// <summary>Off while the game must not react to clicks on entities.</summary>
    public bool IsAcceptingClicks { get; set; }

    public bool IsOpeningSubPanels { get; set; }

    public bool CanNavigateBack => HistoryIndex > 0;

    public bool CanNavigateForward => HistoryIndex < History.Count - 1;

    public void InitializeEntityViewManager(GameManager gameManager, PanelManager panelManager)
    {
        GameManager = gameManager;
        PanelManager = panelManager;
    }

    /// <summary>
    /// Hooks onto the managers that exist only once the game is set up: the quickbar's contrast
    /// goes to the right panel.
    /// </summary>
    public void Hook()
    {
        GameManager.Quickbar.ContrastedCharacterChanged += Quickbar_ContrastedCharacterChanged;
    }

    private void OnDestroy()
    {
        if (GameManager != null && GameManager.Quickbar != null)
        {
            GameManager.Quickbar.ContrastedCharacterChanged -= Quickbar_ContrastedCharacterChanged;
        }
    }

    /// <summary>
    /// Shows the entity in the left panel. Focusing the entity already there does nothing unless
    /// forced, which rebuilds the panel and tells the tutorial again.
    /// </summary>
    public void Focus(object entity, bool isForced = false, NavigationDirection direction = NavigationDirection.New)
    {
        EntityView entityView = entity as EntityView;
        if (entityView == null)
        {
            ClearFocused(false);
            return;
        }

        if (entityView == LeftEntity && !isForced)
        {
            return;
        }

        switch (direction)
        {
            case NavigationDirection.Back when CanNavigateBack && History[HistoryIndex - 1] == entityView:
                HistoryIndex--;
                break;
            case NavigationDirection.Forward when CanNavigateForward && History[HistoryIndex + 1] == entityView:
                HistoryIndex++;
                break;
            default:
                if (HistoryIndex < 0 || History[HistoryIndex] != entityView)
                {
                    History.RemoveRange(HistoryIndex + 1, History.Count - HistoryIndex - 1);
                    History.Add(entityView);
                    HistoryIndex = History.Count - 1;
                }
                break;
        }

        LeftEntity = entityView;
        PanelManager.ShowLeft(entityView);

        OnFocusChanged();

        TutorialStateManager tutorial = GameManager.Game.TutorialStateManager;
        tutorial.Trigger(TutorialEvent.CharacterAdded);
        tutorial.Trigger(TutorialEvent.NavToSelEntity);
        tutorial.Trigger(TutorialEvent.FocusEntity);

        if (entityView is CharacterView character && character.House == GameManager.Game.GalaxyView.PlayerHouse)
        {
            tutorial.Trigger(TutorialEvent.CurrentDynastyMemberCharacterChanged);
        }
    }

    public void NavigateBack()
    {
        if (CanNavigateBack)
        {
            Focus(History[HistoryIndex - 1], false, NavigationDirection.Back);
        }
    }

    public void NavigateForward()
    {
        if (CanNavigateForward)
        {
            Focus(History[HistoryIndex + 1], false, NavigationDirection.Forward);
        }
    }

    /// <summary>
    /// Closes the left panel. Clearing the history as well starts navigation afresh.
    /// </summary>
    public void ClearFocused(bool isClearingHistory)
    {
        if (isClearingHistory)
        {
            History.Clear();
            HistoryIndex = -1;
        }

        if (LeftEntity == null)
        {
            return;
        }

        LeftEntity = null;
        PanelManager.HideLeft();

        OnFocusChanged();
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.LeftPanelClosed);
    }

    /// <summary>
    /// A left click focuses the entity, a right click opens its context actions.
    /// </summary>
    public void HandleClick(object entity, PointerEventData eventData)
    {
        EntityView entityView = entity as EntityView;
        if (!IsAcceptingClicks || entityView == null)
        {
            return;
        }

        if (eventData.button == PointerEventData.InputButton.Right)
        {
            GameManager.ContextActionsWindow.Show(entityView);
        }
        else if (eventData.button == PointerEventData.InputButton.Left && IsSelectable(entityView))
        {
            Focus(entityView, false, NavigationDirection.New);
            GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.EntitySelected);
        }
    }

    /// <summary>
    /// Centres the map on the entity's star system (a character's location), keeping the zoom.
    /// </summary>
    public void MoveCamera(object entity)
    {
        StarSystemView starSystem = (entity as EntityView)?.GetStarSystem();
        if (starSystem == null)
        {
            return;
        }

        Vector3 position = starSystem.GetPosition();
        float z = GameManager.MapCameraMovement.Camera.transform.position.z;
        GameManager.MapCameraMovement.SetMoveRequest(new Vector3(position.x, position.y, z), CameraMoveSeconds);
    }

    /// <summary>
    /// Opens a sub-panel of the entity in the given panel, or in the left panel after focusing the
    /// entity when that panel does not show it.
    /// </summary>
    public void ShowSubPanel(EntityView entity, ExtendedBehaviour panelController, Type subPanelType)
    {
        if (!IsOpeningSubPanels)
        {
            return;
        }

        FixedEntityPanel panel = panelController as FixedEntityPanel;
        if (panel == null || panel.Entity != entity)
        {
            Focus(entity);
            panel = PanelManager.LeftPanelController as FixedEntityPanel;
        }

        if (panel != null)
        {
            panel.SetSubPanel(subPanelType);
        }
    }

    /// <summary>
    /// In the tutorial the player's character and the enemy's entities become selectable only when
    /// their lessons unlock them.
    /// </summary>
    private bool IsSelectable(EntityView entity)
    {
        TutorialStateManager tutorial = GameManager.Game.TutorialStateManager;

        if (entity is CharacterView character && character.IsPlayerCharacter && !tutorial.IsUnlocked(TutorialLock.PlayerCharacterSelfSelectable))
        {
            return false;
        }

        FactionView faction = entity.GetFaction();
        if (faction != null && faction.AtWarWith(GameManager.Game.GalaxyView.PlayerFaction) && !tutorial.IsUnlocked(TutorialLock.EnemyCanBeSelected))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The map shows the focused entity's relations (map modes read LeftEntity), and the tutorial
    /// redraws its annotations.
    /// </summary>
    private void OnFocusChanged()
    {
        GameManager.MapManager.UpdateMap();

        TutorialStateManager tutorial = GameManager.Game.TutorialStateManager;
        tutorial.Trigger(TutorialEvent.CurrentMapEntityChanged);
        tutorial.Trigger(TutorialEvent.EntityFocusChanged);
        tutorial.Trigger(TutorialEvent.EntitySelectionChanged);
    }

    private void Quickbar_ContrastedCharacterChanged(CharacterView character)
    {
        if (character == null)
        {
            PanelManager.HideRight();
        }
        else
        {
            PanelManager.ShowRight(character);
            GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.RightPanelRedisplayed);
        }
    }
}
