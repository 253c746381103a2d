using System;
using System.Linq;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

/// <summary>
/// Shows the current update or decision in an update box, compact (its summary, OK and Details)
/// or in full, docked at the right of the screen or, in dynamic mode, above its star system on
/// the map. It stretches over its parent canvas so the box can place itself in canvas units;
/// having no graphic of its own, it lets clicks through to the map around the box.
/// </summary>
internal class FragmentedUpdatePanelController : ExtendedBehaviour
{
    private GameManager GameManager;
    private UpdateBoxController UpdateBox;
    private DecisionView Decision;
    private bool IsCompact;
    private bool IsHoveringChoice;

    /// <summary>
    /// The update the panel shows (it stays set while the panel is hidden).
    /// </summary>
    public VisibleUpdate VisibleUpdate { get; private set; }

    public event Action OKButtonClicked;

    /// <summary>
    /// Raised once the engine has been told which choice the player picked.
    /// </summary>
    public event Action ChoiceSelected;

    /// <summary>
    /// Raised when the player opens a compact update in full.
    /// </summary>
    public event Action UpdateUnbubbled;

    /// <summary>
    /// Dynamic mode is the setting's "not docked"; an update with no place on the map docks.
    /// </summary>
    private bool IsDynamicMode => !Settings.Prototyping_NewEventSystem_SideEvent && VisibleUpdate.Location != null;

    private void Awake()
    {
        name = "Fragmented Update Panel";
        UIFactory.SetCustomStretch(gameObject);

        UpdateBox = UIFactory.CreateWithComponent<UpdateBoxController>(gameObject);
        UpdateBox.OKButtonClicked += UpdateBox_OKButtonClicked;
    }

    public void InitializeFragmentedUpdatePanelController(GameManager gameManager)
    {
        GameManager = gameManager;
        UpdateBox.InitializeUpdateBoxController(GameManager, this);
    }

    /// <summary>
    /// Hiding the panel (the update closed) ends any hover it started.
    /// </summary>
    private void OnDisable()
    {
        ClearChoiceHover();
    }

    /// <summary>
    /// Shows the update, compact or in full, and tells the tutorial it was shown (and opened, when
    /// in full).
    /// </summary>
    public void SetUpdate(VisibleUpdate update, DecisionView decision, bool compact)
    {
        VisibleUpdate = update;
        Decision = decision;
        IsCompact = compact;
        ClearChoiceHover();

        ShowUpdate();

        GameManager.Game.TutorialStateManager.Trigger(decision != null ? TutorialEvent.DecisionUpdateShown : TutorialEvent.UpdateShown);
        if (!compact)
        {
            GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.UpdateOpened);
        }
    }

    /// <summary>
    /// Docks the box flush with the right edge of the screen, for the next docked update too.
    /// </summary>
    public void SetLockedOffsetToRight()
    {
        UpdateBox.SetLockedOffsetToRight();
    }

    /// <summary>
    /// The update box's mode button switched between docked and dynamic: the box is built again in
    /// the new mode.
    /// </summary>
    public void OnModeChanged()
    {
        if (VisibleUpdate != null)
        {
            ShowUpdate();
        }
    }

    /// <summary>
    /// The engine takes the choice when the decision is marked seen, which the listeners of
    /// ChoiceSelected do.
    /// </summary>
    public void Choice_Selected(DecisionView.ChoiceView choiceView)
    {
        ClearChoiceHover();

        Decision.Choose(choiceView);

        if (ChoiceSelected != null)
        {
            ChoiceSelected();
        }
    }

    /// <summary>
    /// The character a choice concerns counts as hovered, so cards and portraits contrast with
    /// them; a choice that concerns nobody ends the hover.
    /// </summary>
    public void Choice_MousedOver(DecisionView.ChoiceView choiceView)
    {
        CharacterView character = choiceView.RelatedCharacters.FirstOrDefault();
        if (character != null)
        {
            GameManager.HoveredEntityManager.SetHoveredEntity(this, character, HoveredEntityContext.Text);
            IsHoveringChoice = true;
        }
        else
        {
            ClearChoiceHover();
        }
    }

    /// <summary>
    /// Opens a compact update in full. The listeners hear of it first, so the update's chain is
    /// known to be unbubbled when the box asks how to show it.
    /// </summary>
    public void Unbubble(VisibleUpdate update, DecisionView decision)
    {
        VisibleUpdate = update;
        Decision = decision;
        IsCompact = false;

        if (UpdateUnbubbled != null)
        {
            UpdateUnbubbled();
        }

        ShowUpdate();

        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.UpdateOpened);
    }

    /// <summary>
    /// A dynamic box is anchored at the update's star system and follows it as the map moves; a
    /// docked one places itself.
    /// </summary>
    private void ShowUpdate()
    {
        bool isDynamicMode = IsDynamicMode;
        UpdateBox.SetUpdate(VisibleUpdate, Decision, IsCompact, isDynamicMode);
        if (isDynamicMode)
        {
            UpdateBox.SetMapAnchor(VisibleUpdate.Location.GetPosition());
        }
    }

    private void ClearChoiceHover()
    {
        if (IsHoveringChoice)
        {
            IsHoveringChoice = false;
            GameManager.HoveredEntityManager.ClearHoveredEntity(this);
        }
    }

    private void UpdateBox_OKButtonClicked()
    {
        if (OKButtonClicked != null)
        {
            OKButtonClicked();
        }
    }
}
