/*
 * Shows one battle between an attacking fleet (left) and a defending fleet (right) as a modal
 * window with a running text log. Each engine event (combat started, round starting, tactic
 * requested, round completed, combat finished) is pushed onto MainManager.ActionQueue by a small
 * _QueueAction handler and handled later by its partner method. The handlers refresh the side
 * panels, the tactic panels and the shared log in Text, and they restore the window if
 * HideForUpdates hid it. Round completion runs a coroutine that reveals tactics, counters, damage
 * rolls, damage and post-damage effects with pauses, then finishes the round. State decides what
 * the OK button does, and only the finished state closes out the combat.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TMPro;

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;

internal class CombatWindowController : TopLevelWindowController
{
    /// <summary>
    /// Shared WaitForSeconds instances are reused by every coroutine yield, so no new wait object
    /// is allocated per pause.
    /// </summary>
    public static readonly WaitForSeconds StartNextRoundDelay = new WaitForSeconds(1.0f);
    public static readonly WaitForSeconds AnimatedTextDelay = new WaitForSeconds(0.5f);
    public static readonly WaitForSeconds RollDelay = new WaitForSeconds(1f);
    public static readonly WaitForSeconds DamageDelay = new WaitForSeconds(1f);

    /// <summary>
    /// The literal heights 96, 48 and 100 match FleetLeaderCardHeight, ParticipantCardHeight and
    /// ModifierTextHeight below. They must be kept in step with those constants, or the panel
    /// height will not match the cards drawn into it.
    /// </summary>
    private static readonly Vector2 SidePanelSize = new Vector2(400, CombatSidePanelController.GetHeight(96, 48, 100));
    /// <summary>
    /// Window width is two side panels (2 × 400 = 800) plus a 10 gap plus the Margin.x and Margin.z
    /// insets, so both side panels fit side by side at the bottom.
    /// </summary>
    private static readonly Vector2 Size = new Vector2((SidePanelSize.x * 2) + 10 + Margin.x + Margin.z, 720);
    private static readonly Vector2 ContentsSize = TopLevelWindowController.GetContentsSize(Size);
    /// <summary>
    /// ShowDamage casts each index 0..NumVesselType-1 to Vessel and indexes the per-type lists with
    /// it. This assumes the Vessel values run from zero without gaps and that those lists hold one
    /// entry per value.
    /// </summary>
    private static int NumVesselType = System.Enum.GetValues(typeof(Vessel)).Length;

    private const float FleetLeaderCardHeight = 96;
    private const float CommanderCardHeight = 64;
    private const float ParticipantCardHeight = 48;
    private const float ModifierTextHeight = 100;

    /// <summary>
    /// Used only to pick a random start offset into the battle sound clip.
    /// </summary>
    private System.Random Random = new System.Random();

    private ScrollViewController ScrollTextView;
    private TextRenderer TextBox;
    /// <summary>
    /// Log for the whole combat. Every step appends to it and it is re-rendered through
    /// UpdateTextBox. It is disposed and replaced when a new combat starts.
    /// </summary>
    private LazyText Text;

    public bool IsInCombat { get; private set; }
    private Combat CurrentCombat;
    private CombatRound CurrentRound;

    /// <summary>
    /// Selects the OK button's action: start the next round, finish the current round, or close out
    /// a finished combat.
    /// </summary>
    private CombatState State;
    private enum CombatState
    {
        StartingRound,
        FinishingRound,
        Finished,
    }

    private AudioSource BattleSoundsAudioSource;
    /// <summary>
    /// The battle sound plays for 2 seconds with a 0.25 second fade in and fade out (see
    /// PlayBattleSounds).
    /// </summary>
    private const float BattleSoundsDuration = 2f;
    private const float BattleSoundsFadeDuration = .25f;

    private CombatSidePanelController LeftSidePanel;
    private CombatSidePanelController RightSidePanel;
    private ChooseTacticPanelController LeftTacticPanel;
    private ChooseTacticPanelController RightTacticPanel;
    private CanvasGroup CanvasGroup;

    protected override void Awake()
    {
        base.Awake();

        // A CanvasGroup lets HideForUpdates make the window invisible and click-through while it
        // stays active. The engine subscriptions and running coroutines therefore survive, because
        // OnDisable would drop them.
        CanvasGroup = gameObject.AddComponent<CanvasGroup>();

        // Set to not have close buttons
        HasHeaderCloseButton = false;
        HasCloseButton = false;

        // Combat window blocks other top level windows
        SuppressesOtherTopWindows = true;

        // Title
        SetTitle(Parameters.GetString("Combat.Resolution.Panel.PreTitle"));

        // Set size
        UIFactory.SetSize(gameObject, Size);

        // Background
        GameObject backgroundRoot = UIFactory.CreateEmpty("Background", Content);
        UIFactory.SetCustomStretch(backgroundRoot, 0, 0, 1, 1);
        // The background image below is sized 16:9 to the content height, so it can be wider than
        // the content. The mask clips the overflow.
        backgroundRoot.AddComponent<RectMask2D>();

        // Background Image
        Image image = UIFactory.CreateWithComponent<Image>("Background Image", backgroundRoot);
        image.SetConcise(new Color(1f, 1f, 1f, .25f), MainManager.ResourceManager.GetImage("spacebattle"));
        // Width is content height × 16/9. For example, a content height of 630 gives a 1120 × 630
        // image, centred from the top middle.
        Vector2 imageSize = new Vector2(ContentsSize.y* 16f / 9f, ContentsSize.y);
        UIFactory.SetSize(image.gameObject, imageSize);
        UIFactory.SetPositionFromTopMiddle(image.gameObject, 0, 0);

        // Choose Tactic Panels
        LeftTacticPanel = UIFactory.CreateWithComponent<ChooseTacticPanelController>(Content);
        LeftTacticPanel.TacticSelected += ChooseTacticPanel_TacticSelected;
        // Three columns (left tactics, log, right tactics) each get a third of the content width
        // after two spacings. For example, a width of 1000 with spacing 10 gives 326.67 each. The
        // height fills the space above the side panels.
        Rect chooseTacticPanelRect = new Rect(0, 0, (ContentsSize.x - (StandardSpacing.x * 2f)) / 3f, ContentsSize.y - SidePanelSize.y - StandardSpacing.y);
        UIFactory.SetPositionInFixedParent(LeftTacticPanel.gameObject, chooseTacticPanelRect);

        // Main Panel - Log
        Rect logTextRect = new Rect(chooseTacticPanelRect.xMax + StandardSpacing.x, 0, chooseTacticPanelRect.width, chooseTacticPanelRect.height);
        Image logBGImage = UIFactory.CreateWithComponent<Image>(Content);
        logBGImage.color = ColorLibrary.WindowBackgroundDarkerTint.ToColor();
        UIFactory.SetPositionInFixedParent(logBGImage.gameObject, logTextRect);

        ScrollTextView = ScrollViewController.Create(Content);
        ScrollTextView.SetBackgroundColor(new Color(0f, 0f, 0f, 0f));
        ScrollTextView.SetBorderColor(new Color(0f, 0f, 0f, 0f));
        // Scrollbar colours: normal and highlighted share one tint, and pressed is that tint
        // darkened by half.
        ColorBlock colors = new ColorBlock();
        colors.normalColor = ColorLibrary.UIHighlightedDarker.ToColor();
        colors.highlightedColor = ColorLibrary.UIHighlightedDarker.ToColor();
        colors.pressedColor = ColorLibrary.UIHighlightedDarker.ToColor().Darken(0.5f);
        colors.disabledColor = ColorLibrary.Disabled.ToColor();
        colors.colorMultiplier = 1;
        ScrollTextView.SetScrollBarColors(colors, new Color(0, 0, 0, 1));

        UIFactory.SetPositionInFixedParent(ScrollTextView.gameObject, logTextRect);

        // Scroll content root anchored to the top edge with a top-left pivot, so it grows downward
        // as text is added.
        GameObject modifiersText = UIFactory.CreateEmpty("Content", null);
        ((RectTransform)modifiersText.transform).anchorMin = new Vector2(0, 1);
        ((RectTransform)modifiersText.transform).anchorMax = new Vector2(1, 1);
        ((RectTransform)modifiersText.transform).pivot = new Vector2(0, 1);
        ((RectTransform)modifiersText.transform).offsetMin = new Vector2(0, 0);
        ((RectTransform)modifiersText.transform).offsetMax = new Vector2(0, 0);
        // The layout group and the preferred-height size fitter make the content height follow the
        // text's preferred height. This lets the scroll view scroll once the log outgrows the
        // visible area.
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(modifiersText, new RectOffset(6, 6, 6, 6), TextAnchor.UpperLeft, true, true, true, true, 0);
        TextBox = UIFactory.CreateWithComponent<TextRenderer>(modifiersText);
        ScrollTextView.SetContents(modifiersText);
        UIFactory.SetCustomStretch(modifiersText, 0, 0, 1, 1);
        UIFactory.AddContentSizeFitter(modifiersText, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        RightTacticPanel = UIFactory.CreateWithComponent<ChooseTacticPanelController>(Content);
        RightTacticPanel.TacticSelected += ChooseTacticPanel_TacticSelected;
        Rect rightPanelRect = new Rect(logTextRect.xMax + StandardSpacing.x, 0, chooseTacticPanelRect.width, ContentsSize.y - SidePanelSize.y - StandardSpacing.y);
        UIFactory.SetPositionInFixedParent(RightTacticPanel.gameObject, rightPanelRect);

        // Side Panels
        LeftSidePanel = UIFactory.CreateWithComponent<CombatSidePanelController>(Content);
        // The side panels sit along the bottom edge, the attacker in the left corner and the
        // defender in the right.
        Rect leftPanelRect = new Rect(0, ContentSize.y - SidePanelSize.y, SidePanelSize.x, SidePanelSize.y);
        UIFactory.SetPositionInFixedParent(LeftSidePanel.gameObject, leftPanelRect);

        RightSidePanel = UIFactory.CreateWithComponent<CombatSidePanelController>(Content);
        Rect rightPanelRect2 = new Rect(ContentSize.x - SidePanelSize.x, ContentSize.y - SidePanelSize.y, SidePanelSize.x, SidePanelSize.y);
        UIFactory.SetPositionInFixedParent(RightSidePanel.gameObject, rightPanelRect2);


        // Audio sources
        BattleSoundsAudioSource = gameObject.AddComponent<AudioSource>();
        // This is only the starting volume. PlayBattleSounds rewrites the volume every frame from
        // the effects setting.
        BattleSoundsAudioSource.volume = Settings.Audio_EffectsVolume;
    }

    /// <summary>
    /// Must run after Awake and before any combat starts. It initialises the child controls and
    /// subscribes to CombatStarted, which OnDestroy removes. The true/false flags distinguish the
    /// left (attacker) panel from the right (defender) one.
    /// </summary>
    public void InitializeCombatWindowController(GameManager gameManager)
    {
        InitializeTopLevelWindowController(gameManager);

        TextBox.InitializeTextRenderer(GameManager, TextType.WindowContent, TextAlignmentOptions.TopLeft);

        LeftSidePanel.InitializeCombatSidePanelController(GameManager, true, SidePanelSize.x, FleetLeaderCardHeight, CommanderCardHeight, ParticipantCardHeight, ModifierTextHeight);
        RightSidePanel.InitializeCombatSidePanelController(GameManager, false, SidePanelSize.x, FleetLeaderCardHeight, CommanderCardHeight, ParticipantCardHeight, ModifierTextHeight);

        LeftTacticPanel.InitializeChooseTacticPanelController(true);
        RightTacticPanel.InitializeChooseTacticPanelController(false);

        GameManager.Game.GalaxyView.CombatResolution.CombatStarted += CombatResolution_CombatStarted_QueueAction;
    }

    /// <summary>
    /// The button is disabled first so a second click cannot advance twice; in the shown code only
    /// Combat_CombatFinished re-enables it. Only the finished state returns true. Every other state
    /// returns false after advancing the engine.
    /// </summary>
    protected override bool OnOKButtonClicked()
    {
        DisableOKButton();
        if (State == CombatState.Finished)
        {
            IsInCombat = false;
            // FinishCombat runs before the reference is cleared and the toolbar windows are
            // re-enabled, which undoes the DisableWindows call made at combat start.
            CurrentCombat.FinishCombat();
            CurrentCombat = null;
            GameManager.ActionManager.BottomRightToolbarController.EnableWindows();

            // Trigger tutorial event for combat
            GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.CombatFinished);

            return true;
        }
        // StartingRound asks the combat for its next round, and FinishingRound finishes the
        // current round and drops it.
        if (State == CombatState.StartingRound)
        {
            CurrentCombat.StartNextRound();
        }
        if (State == CombatState.FinishingRound)
        {
            CurrentRound.FinishRound();
            CurrentRound = null;
        }

        // Trigger tutorial event for combat
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.CombatContinue);

        return false;
    }

    /// <summary>
    /// Hides the window visually and blocks no clicks while leaving it enabled. Every event handler
    /// below sets alpha and raycast blocking back on before it updates the UI.
    /// </summary>
    public void HideForUpdates()
    {
        CanvasGroup.blocksRaycasts = false;
        CanvasGroup.alpha = 0;
    }

    /// <summary>
    /// Detaches from the current round and combat and clears both references, so a disabled window
    /// stops reacting to their events.
    /// </summary>
    void OnDisable()
    {
        if (CurrentRound != null)
        {
            CurrentRound.PlayerSelectTacticRequested -= Round_PlayerSelectTacticRequested_QueueAction;
            CurrentRound.RoundCompleted -= Round_RoundCompleted_QueueAction;
            CurrentRound = null;
        }
        if (CurrentCombat != null)
        {
            CurrentCombat.RoundStarting -= Combat_RoundStarting_QueueAction;
            CurrentCombat.CombatFinished -= Combat_CombatFinished_QueueAction;
            CurrentCombat = null;
        }
    }

    protected override void OnDestroy()
    {
        // Balances the subscription made in InitializeCombatWindowController.
        GameManager.Game.GalaxyView.CombatResolution.CombatStarted -= CombatResolution_CombatStarted_QueueAction;

        base.OnDestroy();
    }
    
    #region New Combat
    
    /// <summary>
    /// Engine events are not handled where they are raised. Each is queued as an action so the UI
    /// update runs later from MainManager.ActionQueue.
    /// </summary>
    private void CombatResolution_CombatStarted_QueueAction(Combat combat)
    {
        MainManager.ActionQueue.Add(() => CombatResolution_CombatStarted(combat));
    }

    /// <summary>
    /// Handling order matters. The window is shown and the toolbar windows disabled first. The
    /// panels are filled and the log reset next. Round and finish events are subscribed before
    /// StartCombat, so events raised from StartCombat reach this window.
    /// </summary>
    private void CombatResolution_CombatStarted(Combat combat)
    {
        CurrentCombat = combat;
        IsInCombat = true;
        GameManager.TopLevelWindowsManager.Show(this);
        GameManager.ActionManager.BottomRightToolbarController.DisableWindows();

        SetTitle(string.Format(Parameters.GetString("Combat.Resolution.Panel.Title"), CurrentCombat.LocationView.GetName(false)));

        LeftSidePanel.Set(CurrentCombat.AttackerFleet, CurrentCombat, true);
        RightSidePanel.Set(CurrentCombat.DefenderFleet, CurrentCombat, true);

        // Empty lists clear both tactic panels until a round supplies tactics.
        LeftTacticPanel.Set(MemoryHelper.EmptyList<Tactic>(), false, false);
        RightTacticPanel.Set(MemoryHelper.EmptyList<Tactic>(), false, false);

        // The null check covers the first combat, when no log exists yet. Later combats dispose
        // the previous log before getting a fresh one.
        Text?.Dispose();
        Text = LazyText.Get();

        CurrentCombat.RoundStarting += Combat_RoundStarting_QueueAction;
        CurrentCombat.CombatFinished += Combat_CombatFinished_QueueAction;

        DisableOKButton();
        CurrentCombat.StartCombat();

        // Trigger tutorial event for combat
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.CombatStarted);
    }

    private void Combat_RoundStarting_QueueAction(CombatRound round)
    {
        MainManager.ActionQueue.Add(() => Combat_RoundStarting(round));
    }

    /// <summary>
    /// Runs for each new round. It makes the window visible, hides the wait indicator, refreshes
    /// both fleets and lists both sides' tactics without letting the player pick yet. Retreat may
    /// be disabled on the attacker's panel.
    /// </summary>
    private void Combat_RoundStarting(CombatRound round)
    {
        CanvasGroup.blocksRaycasts = true;
        CanvasGroup.alpha = 1;
        GameManager.PleaseWait.gameObject.SetActive(false);

        CurrentRound = round;

        LeftSidePanel.Set(CurrentCombat.AttackerFleet, CurrentCombat, true);
        RightSidePanel.Set(CurrentCombat.DefenderFleet, CurrentCombat, true);

        LeftTacticPanel.Set(CurrentRound.GetTacticList(true), false, IsDisablingRetreat());
        RightTacticPanel.Set(CurrentRound.GetTacticList(false), false, false);

        Text.Append(string.Format(Parameters.GetString("Combat.Resolution.Log.RoundStarting"), round.RoundNumber));

        TextBox.SetText(Text);
        // rebuild content layout
        LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollTextView.gameObject.GetComponent<RectTransform>());
        ScrollTextView.SetPositionBottomLeft();

        // Hook up events
        CurrentRound.PlayerSelectTacticRequested += Round_PlayerSelectTacticRequested_QueueAction;
        CurrentRound.RoundCompleted += Round_RoundCompleted_QueueAction;

        // Start battle
        MainManager.AudioManager.PlayEffect("progressbeep");
        // StartNextRound is called here directly, so the round proceeds without waiting for the OK
        // button.
        State = CombatState.StartingRound;
        CurrentCombat.StartNextRound();
    }

    private void Round_PlayerSelectTacticRequested_QueueAction(IList<Tactic> tacticList, IList<Tactic> enemyTacticList)
    {
        MainManager.ActionQueue.Add(() => Round_PlayerSelectTacticRequested(tacticList, enemyTacticList));
    }

    /// <summary>
    /// Only the player's side becomes selectable: the left panel when the player attacks, otherwise
    /// the right panel. The log prompt is worded to match that side.
    /// </summary>
    private void Round_PlayerSelectTacticRequested(IList<Tactic> tacticList, IList<Tactic> enemyTacticList)
    {
        CanvasGroup.blocksRaycasts = true;
        CanvasGroup.alpha = 1;
        GameManager.PleaseWait.gameObject.SetActive(false);

        LeftSidePanel.Set(CurrentCombat.AttackerFleet, CurrentCombat, true);
        RightSidePanel.Set(CurrentCombat.DefenderFleet, CurrentCombat, true);

        LeftTacticPanel.Set(CurrentRound.GetTacticList(true), CurrentCombat.IsPlayerAttacker, IsDisablingRetreat());
        RightTacticPanel.Set(CurrentRound.GetTacticList(false), !CurrentCombat.IsPlayerAttacker, false);

        if (CurrentCombat.IsPlayerAttacker)
        {
            Text.Append(Parameters.GetString("Combat.Resolution.Log.PickTacticAttacker"));
        }
        else
        {
            Text.Append(Parameters.GetString("Combat.Resolution.Log.PickTacticDefender"));
        }
        TextBox.SetText(Text);
        // rebuild content layout
        LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollTextView.gameObject.GetComponent<RectTransform>());
        ScrollTextView.SetPositionBottomLeft();
    }

    /// <summary>
    /// Both tactic panels share this handler. Both are switched to non-selectable before the choice
    /// is passed to the round, so a second click cannot select again.
    /// </summary>
    private void ChooseTacticPanel_TacticSelected(Tactic tactic)
    {
        LeftTacticPanel.Set(CurrentRound.GetTacticList(true), false, false);
        RightTacticPanel.Set(CurrentRound.GetTacticList(false), false, false);

        CurrentRound.SelectPlayerTactic(tactic);
    }

    private void Round_RoundCompleted_QueueAction()
    {
        MainManager.ActionQueue.Add(() => Round_RoundCompleted());
    }

    /// <summary>
    /// Restores visibility, then hands the round's step-by-step presentation to a coroutine.
    /// </summary>
    private void Round_RoundCompleted()
    {
        CanvasGroup.blocksRaycasts = true;
        CanvasGroup.alpha = 1;
        GameManager.PleaseWait.gameObject.SetActive(false);

        StartCoroutine(Round_RoundCompleted_Animated());
    }

    /// <summary>
    /// Sub-coroutines are stepped inline with MoveNext and their yields are passed through.
    /// Counter, damage and post-damage steps therefore play strictly one after another inside this
    /// coroutine rather than in parallel.
    /// </summary>
    private IEnumerator Round_RoundCompleted_Animated()
    {
        LeftTacticPanel.Set(CurrentRound.GetTacticList(true), false, IsDisablingRetreat());
        RightTacticPanel.Set(CurrentRound.GetTacticList(false), false, false);

        Text.Append(System.Environment.NewLine);
        Text.Append(GameManager.Game.GetTextSimple("Combat.Resolution.Log.AttackerIsUsing", CurrentRound.AttackerTactic));

        UpdateTextBox();
        yield return AnimatedTextDelay;

        // The attacker's tactic effects animate on the left panel before the defender's tactic is
        // announced.
        IEnumerator subTor = LeftSidePanel.AddTacticEffects(CurrentRound.AttackerTactic);
        while (subTor.MoveNext())
            yield return subTor.Current;

        Text.Append(GameManager.Game.GetTextSimple("Combat.Resolution.Log.DefenderIsUsing", CurrentRound.DefenderTactic));

        UpdateTextBox();
        yield return AnimatedTextDelay;

        subTor = RightSidePanel.AddTacticEffects(CurrentRound.DefenderTactic);
        while (subTor.MoveNext())
            yield return subTor.Current;

        // couter step
        subTor = CounterStep();
        while (subTor.MoveNext())
            yield return subTor.Current;

        // Side panels are redrawn with the final flag false after the counter step and before
        // damage is shown.
        LeftSidePanel.Set(CurrentCombat.AttackerFleet, CurrentCombat, false);
        RightSidePanel.Set(CurrentCombat.DefenderFleet, CurrentCombat, false);

        // damage step
        subTor = DamageStep();
        while (subTor.MoveNext())
            yield return subTor.Current;

        // post damage step
        subTor = PostDamageStep();
        while (subTor.MoveNext())
            yield return subTor.Current;

        // Both branches disable OK, finish the round and clear it. Only a combat involving a
        // player house also fires the CombatContinue tutorial event.
        if (CurrentCombat.AttackingHouseView.IsPlayerHouse || CurrentCombat.DefendingHouseView.IsPlayerHouse)
        {
            DisableOKButton();
            CurrentRound.FinishRound();
            CurrentRound = null;

            GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.CombatContinue);
        }
        else
        {
            DisableOKButton();
            CurrentRound.FinishRound();
            CurrentRound = null;
        }

    }

    /// <summary>
    /// Re-renders the whole log, forces an immediate layout pass so the content height is current,
    /// then scrolls to the bottom so the newest line is visible.
    /// </summary>
    private void UpdateTextBox()
    {
        TextBox.SetText(Text);
        // rebuild content layout
        LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollTextView.gameObject.GetComponent<RectTransform>());
        ScrollTextView.SetPositionBottomLeft();
    }

    /// <summary>
    /// Plays a 2 second slice of the battle clip at a random offset, with a fade in and a fade out.
    /// The clip is assumed to be at least BattleSoundsDuration long.
    /// </summary>
    private IEnumerator PlayBattleSounds()
    {
        BattleSoundsAudioSource.clip = MainManager.ResourceManager.GetSoundEffect("spacebattle");
        // The offset is in [0, clip length − 2). For example, a 10 second clip starts somewhere in
        // [0, 8), so the whole 2 second slice fits in the clip.
        BattleSoundsAudioSource.time = (float)Random.NextDouble() * (BattleSoundsAudioSource.clip.length - BattleSoundsDuration);
        BattleSoundsAudioSource.Play();

        float startTime = Time.time;
        while (Time.time < startTime + BattleSoundsDuration)
        {
            if (Time.time < startTime + BattleSoundsFadeDuration)
            {
                // Linear fade in. At 0.1 seconds after start, 0.1 / 0.25 = 0.4 of the effects
                // volume.
                BattleSoundsAudioSource.volume = (Time.time - startTime) / BattleSoundsFadeDuration * Settings.Audio_EffectsVolume;
            }
            else if (Time.time > startTime + BattleSoundsDuration - BattleSoundsFadeDuration)
            {
                // Linear fade out over the last 0.25 seconds. At 1.9 seconds, (1.9 − 2 + 0.25) /
                // 0.25 = 0.6, so the volume is 1 − 0.6 = 0.4 of the effects volume.
                BattleSoundsAudioSource.volume = (1 - ((Time.time - startTime - BattleSoundsDuration + BattleSoundsFadeDuration) / BattleSoundsFadeDuration)) * Settings.Audio_EffectsVolume;
            }
            else
            {
                BattleSoundsAudioSource.volume = Settings.Audio_EffectsVolume;
            }
            // The volume is recomputed once per frame until 2 seconds have passed, then the clip
            // is stopped.
            yield return null;
        }

        BattleSoundsAudioSource.Stop();
    }

    /// <summary>
    /// Effects removed from the defender are logged as the attacker countering and shown on the
    /// right (defender) panel. Effects removed from the attacker are the reverse. Nothing is shown
    /// for a side with no removed effects.
    /// </summary>
    private IEnumerator CounterStep()
    {
        CombatCounterStep counter = CurrentRound.CounterStep;

        // counter
        if (counter.DefenderRemovedEffectList.Count > 0)
        {
            Text.Append(System.Environment.NewLine); // More to come
            Text.Append(Parameters.GetString("Combat.Resolution.Log.AttackerCountered"));
            UpdateTextBox();
            yield return AnimatedTextDelay;

            // The exclude list grows by one removed effect per pass. Each redraw of the defender's
            // tactic effects therefore drops one more countered effect, animating removals one at
            // a time. The pooled list is returned when the using block ends.
            using (PooledList<ITacticEffect> excludeList = PooledList<ITacticEffect>.Get(4))
            {
                for (int a = 0; a < counter.DefenderRemovedEffectList.Count; a++)
                {
                    MainManager.AudioManager.PlayEffect("errorbeep");
                    Text.Append(System.Environment.NewLine + "  ", counter.DefenderRemovedEffectList[a]);
                    UpdateTextBox();
                    excludeList.Add(counter.DefenderRemovedEffectList[a]);
                    RightSidePanel.ShowAddedTacticEffects(CurrentCombat, CurrentRound.DefenderTactic, excludeList);
                    yield return AnimatedTextDelay;
                }
            }
        }

        if (counter.AttackerRemovedEffectList.Count > 0)
        {
            Text.Append(System.Environment.NewLine); // More to come
            Text.Append(Parameters.GetString("Combat.Resolution.Log.DefenderCountered"));
            UpdateTextBox();
            yield return AnimatedTextDelay;

            // Mirrors the block above for effects the defender removed from the attacker, redrawn
            // on the left panel.
            using (PooledList<ITacticEffect> excludeList = PooledList<ITacticEffect>.Get(4))
            {
                for (int a = 0; a < counter.AttackerRemovedEffectList.Count; a++)
                {
                    MainManager.AudioManager.PlayEffect("errorbeep");
                    Text.Append(System.Environment.NewLine + "  ", counter.AttackerRemovedEffectList[a]);
                    UpdateTextBox();
                    excludeList.Add(counter.AttackerRemovedEffectList[a]);
                    LeftSidePanel.ShowAddedTacticEffects(CurrentCombat, CurrentRound.AttackerTactic, excludeList);
                    yield return AnimatedTextDelay;
                }
            }
        }
    }
    
    /// <summary>
    /// Announces and reveals the attacker's roll and then the defender's, each with a suspense
    /// pause. It then logs the damage each side dealt while the opposite side panel animates its
    /// strength loss.
    /// </summary>
    private IEnumerator DamageStep()
    {
        CombatDamageStep dmgStep = CurrentRound.DamageStep;

        Text.Append(System.Environment.NewLine);
        Text.Append(string.Format(Parameters.GetString("Combat.Resolution.Log.AttackerAboutToRoll"), 10, 40));
        MainManager.AudioManager.PlayEffect("suspense");
        UpdateTextBox();
        yield return RollDelay;


        {
            // The braces scope each tooltip. The tooltip shows the final roll and, only when
            // effects changed it, the base roll followed by one indented line per effect.
            LazyText tooltip = LazyText.Get();
            // Rolls are multiplied by ModifierTextHeight (100) for display and formatted n0. For
            // example, a roll of 0.37 is shown as 37.
            tooltip.Append(string.Format(Parameters.GetString("Combat.Resolution.Log.RollTooltipStart"),(dmgStep.AttackerDamageRoll * ModifierTextHeight)));
            if (dmgStep.AttackerDamageRollEffectList.Count > 0)
            {
                tooltip.Append(System.Environment.NewLine + "  <indent=2em>" + string.Format(Parameters.GetString("Combat.Resolution.Log.RollTooltipBaseValue"),(dmgStep.BaseAttackerDamageRoll * ModifierTextHeight)) + "</indent>");
                for (int a = 0; a < dmgStep.AttackerDamageRollEffectList.Count; a++)
                {
                    tooltip.Append(System.Environment.NewLine + "  <indent=2em>");
                    dmgStep.AttackerDamageRollEffectList[a].AppendOutOfContextTo(tooltip, TextContext.Default);
                    tooltip.Append("</indent>");
                }
            }

            // The shown roll carries the tooltip, so its breakdown is available from the log entry
            // itself.
            Text.Append(new SimpleTextElement((dmgStep.AttackerDamageRoll * ModifierTextHeight).ToString("n0"), tooltip));
            UpdateTextBox();
            yield return AnimatedTextDelay;
        }

        Text.Append(string.Format(Parameters.GetString("Combat.Resolution.Log.DefenderAboutToRoll"), 10, 40));
        UpdateTextBox();
        MainManager.AudioManager.PlayEffect("suspense");
        yield return RollDelay;

        {
            LazyText tooltip = LazyText.Get();
            tooltip.Append(string.Format(Parameters.GetString("Combat.Resolution.Log.RollTooltipStart"),( dmgStep.DefenderDamageRoll * ModifierTextHeight)));
            if (dmgStep.DefenderDamageRollEffectList.Count > 0)
            {
                tooltip.Append(System.Environment.NewLine + "  <indent=2em>" + string.Format(Parameters.GetString("Combat.Resolution.Log.RollTooltipBaseValue"), (dmgStep.BaseDefenderDamageRoll * ModifierTextHeight)) + "</indent>");
                for (int a = 0; a < dmgStep.DefenderDamageRollEffectList.Count; a++)
                {
                    tooltip.Append(System.Environment.NewLine + "  <indent=2em>");
                    dmgStep.DefenderDamageRollEffectList[a].AppendOutOfContextTo(tooltip, TextContext.Default);
                    tooltip.Append("</indent>");
                }
            }

            Text.Append(new SimpleTextElement((dmgStep.DefenderDamageRoll * ModifierTextHeight).ToString("n0"), tooltip));
            UpdateTextBox();
            yield return AnimatedTextDelay;
        }

        // The sound starts as a separate coroutine so it plays alongside the damage reveal instead
        // of holding up this sequence.
        StartCoroutine(PlayBattleSounds());
        Text.Append(System.Environment.NewLine);
        ShowDamage(true);

        UpdateTextBox();

        // The attacker's damage is shown on the right panel, the defender's side. The panel
        // animation runs in parallel while this coroutine waits DamageDelay.
        StartCoroutine(RightSidePanel.ShowStrengthDamage(CurrentRound));
        yield return DamageDelay;

        ShowDamage(false);

        UpdateTextBox();

        // The defender's damage is then shown against the left (attacker) panel.
        StartCoroutine(LeftSidePanel.ShowStrengthDamage(CurrentRound));
        yield return DamageDelay;

    }
    
    /// <summary>
    /// Builds one log line for one side's damage dealt: the label carries a breakdown tooltip and
    /// is followed by the total. All values come from the round's damage step, chosen by side.
    /// </summary>
    private void ShowDamage(bool isAttacker)
    {
        CombatDamageStep step = CurrentRound.DamageStep;
        FleetStrength beforeHits = (isAttacker) ? step.AttackerStartFleetStrength : step.DefenderStartFleetStrength;
        FleetStrength dmg = (isAttacker) ? step.AttackerDamageDealt : step.DefenderDamageDealt;
        IList<IList<ITacticEffect>> dmgEffects = (isAttacker) ? step.AttackerDamageDealtEffectList : step.DefenderDamageDealtEffectList;
        FleetStrength dmgDirect = (isAttacker) ? step.AttackerDirectDamageDealt : step.DefenderDirectDamageDealt;
        IList<ITacticEffect> dmgDirectEffects = (isAttacker) ? step.AttackerDirectDamageDealtEffectList : step.DefenderDirectDamageDealtEffectList;
        IList<FleetStrength> dmgByTypeBase = (isAttacker) ? step.BaseAttackerDamageDealtByType : step.BaseDefenderDamageDealtByType;
        IList<FleetStrength> dmgType = (isAttacker) ? step.AttackerDamageDealtByType : step.DefenderDamageDealtByType;

        LazyText tooltip = LazyText.Get();
        tooltip.Append("Damage Dealt: <v>", dmg, "</v>");
        // One tooltip line per vessel type gives its strength before hits and the damage that type
        // dealt. Base damage and the modifying effects are added only when that type has effects.
        for (int a = 0; a < NumVesselType; a++)
        {
            tooltip.Append(GameManager.Game.GetTextSimple("Combat.Resolution.Log.Damage.DamageDealtBy", beforeHits[(Vessel)a].ToString("n1"), FleetStrength.VesselElement[a], dmgType[a].AsNonDefaultText(false, 1)));
            if (dmgEffects[a].Count > 0)
            {
                tooltip.Append(System.Environment.NewLine + "  <indent=2em>");
                tooltip.Append(GameManager.Game.GetTextSimple("Combat.Resolution.Log.Damage.DamageDealtByBase", dmgByTypeBase[a].AsNonDefaultText(false, 1)));
                tooltip.Append("</indent>");

                for (int b = 0; b < dmgEffects[a].Count; b++)
                {
                    tooltip.Append(System.Environment.NewLine + "  <indent=2em>");
                    dmgEffects[a][b].AppendOutOfContextTo(tooltip, TextContext.Default);
                    tooltip.Append("</indent>");
                }
            }
        }
        // A direct-damage section appears only when direct-damage effects exist. It gives the
        // direct total and one indented line per effect.
        if (dmgDirectEffects.Count > 0)
        {
            tooltip.Append(GameManager.Game.GetTextSimple("Combat.Resolution.Log.Damage.AdditionalDirectDamage", dmgDirect));
            for (int a = 0; a < dmgDirectEffects.Count; a++)
            {
                tooltip.Append(System.Environment.NewLine + "  <indent=2em>");
                dmgDirectEffects[a].AppendOutOfContextTo(tooltip, TextContext.Default);
                tooltip.Append("</indent>");
            }
        }

        if (isAttacker)
        {
            Text.Append(System.Environment.NewLine, new SimpleTextElement(Parameters.GetString("Combat.Resolution.Log.Damage.AttackerDamageDealt"), tooltip), " <v>", dmg, "</v>");
        }
        else
        {
            Text.Append(System.Environment.NewLine, new SimpleTextElement(Parameters.GetString("Combat.Resolution.Log.Damage.DefenderDamageDealt"), tooltip), " <v>", dmg, "</v>");
        }
    }

    /// <summary>
    /// For each side with post-damage effects, logs a header naming that side's commander, then
    /// reveals the effects one indented line at a time with a pause after each. Sides without
    /// effects are skipped.
    /// </summary>
    private IEnumerator PostDamageStep()
    {
        CombatPostDamageStep postDmgStep = CurrentRound.PostDamageStep;

        if (postDmgStep.AttackerEffectList.Count > 0)
        {
            Text.Append(GameManager.Game.GetTextSimple("Combat.Resolution.Log.PostDamage.Effects", CurrentCombat.AttackingCommanderView));
            UpdateTextBox();
            yield return AnimatedTextDelay;

            for (int a = 0; a < postDmgStep.AttackerEffectList.Count; a++)
            {
                Text.Append(System.Environment.NewLine + "  <indent=2em>");
                // The effect writes straight into the log rather than into a tooltip, so it
                // appears inline.
                postDmgStep.AttackerEffectList[a].AppendOutOfContextTo(Text, TextContext.Default);
                Text.Append("</indent>");
                UpdateTextBox();
                yield return AnimatedTextDelay;
            }
        }

        if (postDmgStep.DefenderEffectList.Count > 0)
        {
            Text.Append(GameManager.Game.GetTextSimple("Combat.Resolution.Log.PostDamage.Effects", CurrentCombat.DefendingCommanderView));
            UpdateTextBox();
            yield return AnimatedTextDelay;

            for (int a = 0; a < postDmgStep.DefenderEffectList.Count; a++)
            {
                Text.Append(System.Environment.NewLine + "  <indent=2em>");
                postDmgStep.DefenderEffectList[a].AppendOutOfContextTo(Text, TextContext.Default);
                Text.Append("</indent>");
                UpdateTextBox();
                yield return AnimatedTextDelay;
            }
        }
    }

    private void Combat_CombatFinished_QueueAction(bool result)
    {
        MainManager.ActionQueue.Add(() => Combat_CombatFinished(result));
    }

    /// <summary>
    /// Runs once the combat ends. It refreshes both fleets and clears both tactic panels. A true
    /// result logs an attacker win and a false result logs a defender win.
    /// </summary>
    private void Combat_CombatFinished(bool result)
    {

        CanvasGroup.blocksRaycasts = true;
        CanvasGroup.alpha = 1;
        GameManager.PleaseWait.gameObject.SetActive(false);

        LeftSidePanel.Set(CurrentCombat.AttackerFleet, CurrentCombat, true);
        RightSidePanel.Set(CurrentCombat.DefenderFleet, CurrentCombat, true);

        LeftTacticPanel.Set(MemoryHelper.EmptyList<Tactic>(), false, false);
        RightTacticPanel.Set(MemoryHelper.EmptyList<Tactic>(), false, false);

        if (result)
            Text.Append(GameManager.Game.GetTextSimple("Combat.Resolution.Log.AttackerWins", CurrentCombat.AttackingHouseView));
        else
            Text.Append(GameManager.Game.GetTextSimple("Combat.Resolution.Log.DefenderWins", CurrentCombat.DefendingHouseView));
        TextBox.SetText(Text);
        // rebuild content layout
        LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollTextView.gameObject.GetComponent<RectTransform>());
        ScrollTextView.SetPositionBottomLeft();

        // This is the only place the OK button is re-enabled. Setting State to Finished makes the
        // next click close out the combat through OnOKButtonClicked.
        EnableOKButton();

        State = CombatState.Finished;
    }

    /// <summary>
    /// Retreat is disabled only when the player is the attacker and the tutorial has not yet
    /// unlocked the retreat choice. The result is applied only to the left (attacker) tactic panel.
    /// </summary>
    private bool IsDisablingRetreat()
    {
        return !GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.AllowCombatRetreatChoice)
            && CurrentCombat.IsPlayerAttacker;
    }

    #endregion New Combat
}
