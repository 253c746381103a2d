/*
 * Runs the new-game panel where the player builds a starting trait set by picking entries from a
 * sorted list of every configured trait into a selected list, and also picks a starting strength
 * from a dropdown. Two `TraitItemList` adapters feed two `ListViewController`s. A click in the
 * full list goes through `Select`, and a remove button in the selected list goes through `Remove`.
 * Both call `UpdateContents`, which recomputes the point total, the reputation warning and the
 * disabled flags, then reloads both views. `InitializeTraitsSelector` must run first, because it
 * builds every control that the other methods use. `NewGame` fills the selection at random within
 * the difficulty's point budget and repeats until `IsValid` accepts the result.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class TraitsSelector : ExtendedBehaviour
{
    ListViewController FullListController;
    ListViewController SelectedListController;
    DropdownController StrengthDropdown;
    TextRenderer TitleTextRenderer;
    TextRenderer SelectedTraitsRenderer;
    TextRenderer RemainingTextRenderer;
    TooltipController TooltipController;
    /// <summary>
    /// Raised only after a user click adds a trait or a remove button drops one; `NewGame`,
    /// `Select`, `Remove` and `UpdateContents` do not raise it.
    /// </summary>
    public event Action TraitsChanged;
    static readonly Vector2 FullListSize = new Vector2(366, 160);
    static readonly Vector2 SelectedListSize = new Vector2(366, 96);
    static readonly Vector2 TitleTextSize = new Vector2(366, 32);
    static readonly Vector2 SelectedTraitsSize = new Vector2(366, 24);
    static readonly Vector2 ScoreTextSize = new Vector2(150, 24);
    static readonly Vector2 DropdownSize = new Vector2(181, 32);
    static readonly Vector2 Spacing = new Vector2(6, 4);
    /// <summary>
    /// Width comes from the sub-menu's width; height is the full list plus one vertical gap plus
    /// the title row, 160 + 4 + 32 = 196.
    /// </summary>
    public static readonly Vector2 Size = new Vector2(RevisedNewGameSubMenuController.Size.x, FullListSize.y + Spacing.y + TitleTextSize.y);
    /// <summary>
    /// List cell for one trait. The title is left-aligned and the score right-aligned in the same
    /// rectangle, a remove button sits to their right, and a transparent overlay on top catches
    /// clicks and carries the tooltip.
    /// </summary>
    private class TraitItem : PooledBehaviour
    {
        static readonly Vector2 TextSize = new Vector2(320, 22);
        static readonly Vector2 ButtonSize = new Vector2(22, 22);
        /// <summary>
        /// 320 + 22 = 342 wide and 22 high, so the remove button lies just outside the text
        /// rectangle.
        /// </summary>
        public static readonly Vector2 Size = new Vector2(TextSize.x + ButtonSize.x, ButtonSize.y);
        public IStartingTrait Trait { get; private set; }
        TextRenderer TitleTextRenderer;
        TextRenderer ScoreTextRenderer;
        IconStyledButtonController RemoveButton;
        Image OverlayImage;
        Action<TraitItem> ClickedCallback;
        Action<TraitItem> RemoveCallback;
        TooltipController TooltipController;
        /// <summary>
        /// Builds the child controls once per pooled object; `InitializeTraitItem` rebinds them
        /// each time the cell is reused for another trait.
        /// </summary>
        private void Awake()
        {
            name = "Trait Item";
            // The container object must have a `RectTransform` component for automatic layout to work.
            if (gameObject.GetComponent<RectTransform>() == null)
                gameObject.AddComponent<RectTransform>();

            // Added here but given its canvas only in `InitializeTraitItem`, because the canvas is
            // not known until the cell is bound.
            TooltipController = gameObject.AddComponent<TooltipController>();

            TitleTextRenderer = TextRenderer.CreateWithinContainer(gameObject);
            TitleTextRenderer.InitializeTextRenderer(null, TextType.CONTROL_BUTTON, TMPro.TextAlignmentOptions.Left);
            TitleTextRenderer.margin = new Vector4(4, 0, 0, 0);
            Rect titleRect = new Rect(0, 0, TextSize.x, TextSize.y);
            UIFactory.SetPositionInFixedParent(TitleTextRenderer.ContainerObject, titleRect);

            ScoreTextRenderer = TextRenderer.CreateWithinContainer(gameObject);
            ScoreTextRenderer.InitializeTextRenderer(null, TextType.CONTROL_BUTTON, TMPro.TextAlignmentOptions.Right);
            ScoreTextRenderer.margin = new Vector4(0, 0, 4, 0);
            // Shares `titleRect` with the title and relies on right alignment plus a right margin
            // so the score does not overlap the title text.
            UIFactory.SetPositionInFixedParent(ScoreTextRenderer.ContainerObject, titleRect);

            RemoveButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
            RemoveButton.Margin = 0;
            RemoveButton.Icon.SetConcise(new Color(1, 0.5f, 0, 0.5f), MainManager.ResourceManager.GetImage("window_close_button"));
            RemoveButton.HighlightColor = new Color(1, 0.5f, 0, 1);
            Rect removeRect = new Rect(titleRect.xMax, 0, ButtonSize.x, ButtonSize.y);
            UIFactory.SetPositionInFixedParent(RemoveButton.gameObject, removeRect);
            RemoveButton.Clicked += RemoveButton_Clicked;

            // Created after the texts, so it sits above them and receives the pointer clicks and
            // tooltip hover over the whole text area; the remove button's rectangle is outside it
            // and stays clickable.
            OverlayImage = UIFactory.CreateWithComponent<Image>(gameObject);
            OverlayImage.color = new Color(0, 0, 0, 0);
            UIFactory.SetPositionInFixedParent(OverlayImage.gameObject, titleRect);
            OverlayImage.gameObject.AddComponent<PointerClickHandler>().PointerClicked += TraitItem_PointerClicked;

            UIFactory.SetSize(gameObject, Size);
        }
        /// <summary>
        /// Called by `UpdateCell` on every reload. It overwrites the trait, tooltip, overlay tint
        /// and both callbacks so that no state from a previous use of a pooled cell survives.
        /// </summary>
        public void InitializeTraitItem(GameObject canvasGameObject, IStartingTrait trait, bool showDisabled, Action<TraitItem> clickedCallback = null, Action<TraitItem> removeCallback = null)
        {
            Trait = trait;

            TooltipController.InitializeTooltipController(canvasGameObject);

            TitleTextRenderer.SetText(LazyText.Get(trait.Title));
            ScoreTextRenderer.SetText(LazyText.Get().AppendColorCoded(trait.Score));

            // Tooltip is the description, a blank line, then the localized cost string with the
            // trait's score filled in.
            LazyText traitDetailsTooltip = LazyText.Get(trait.Description, Environment.NewLine + Environment.NewLine, string.Format(Parameters.GetString("Main.NewGame.TraitsSelector.TraitTooltip.PointCost"), trait.Score));
            TooltipController.SetTooltipText(OverlayImage.gameObject, traitDetailsTooltip);

            // Overlay = 0.5 alpha grey if `showDisabled` otherwise 0%/transparent.
            if (showDisabled)
                OverlayImage.color = new Color(0.25f, 0.25f, 0.25f, 0.5f);
            else
                OverlayImage.color = new Color(0, 0, 0, 0);

            ClickedCallback = clickedCallback;

            RemoveCallback = removeCallback;
            // A null remove callback hides the button. The full list never subscribes to
            // `Removed`, so its cells show no remove button.
            if (removeCallback == null)
                RemoveButton.gameObject.SetActive(false);
            else
                RemoveButton.gameObject.SetActive(true);
        }
        void RemoveButton_Clicked(object sender, PointerEventData eventData)
        {
            if (RemoveCallback != null)
                RemoveCallback.Invoke(this);
        }
        void TraitItem_PointerClicked(object sender, PointerEventData eventData)
        {
            if (ClickedCallback != null)
                ClickedCallback.Invoke(this);
        }
    }
    /// <summary>
    /// Simple client for exposing two lists to a list view controller, so that elements in
    /// each list are synchronized together.
    ///
    /// Note that binding the lists in this way makes them appear readonly; if you need to modify them, you
    /// should modify them first, and then call `ListView.ReloadData()` afterwards to cause the UI to update.
    /// </summary>
    private class TraitItemList : IListViewController
    {
        /// <summary>
        /// Must be set before the first reload, because every `UpdateCell` passes it to the cell's
        /// tooltip controller.
        /// </summary>
        public GameObject TooltipCanvasGameObject;
        /// <summary>
        /// Parallel to `IsDisabledList`: index i of one describes index i of the other. Every add,
        /// remove or clear must touch both lists, or `UpdateCell` reads a mismatched or missing
        /// flag.
        /// </summary>
        public readonly List<IStartingTrait> TraitList = new List<IStartingTrait>();
        public readonly List<bool> IsDisabledList = new List<bool>();

        public event Action<TraitItem> Clicked;
        public event Action<TraitItem> Removed;

        ExtendedBehaviour IListViewController.CreateCell(string cellType) {
            // Cells come from and go back to the global pool, which is why `TraitItem` must fully
            // reset itself in `InitializeTraitItem`.
            return MainManager.GlobalObjectPool.Get<TraitItem>();
        }
        void IListViewController.DestroyCell(ExtendedBehaviour cell) {
            MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
        }
        Vector2 IListViewController.GetCellSize() {
            // Adds 2 pixels under each 22-pixel cell, giving 24-pixel rows.
            return new Vector2(TraitItem.Size.x, TraitItem.Size.y + 2);
        }
        string IListViewController.GetCellType(int index) {
            // Every row uses the same cell kind, so the type name is a fixed value.
            return "default";
        }
        int IListViewController.GetNumItems() {
            return TraitList.Count;
        }
        void IListViewController.UpdateCell(int index, ExtendedBehaviour cell) {
            TraitItem traitItem = cell as TraitItem;
            // The click lambda checks `Clicked` when a click happens. `Removed`, by contrast, is
            // checked when the cell is bound, so a subscriber added later takes effect only after
            // the next `ReloadData`.
            traitItem.InitializeTraitItem(TooltipCanvasGameObject, TraitList[index], IsDisabledList[index], clickedCallback: t => {
                if (Clicked != null)
                    Clicked(t);
            }, removeCallback: Removed == null ? null: new Action<TraitItem>(t => {
                Removed(t);
            }));
        }
    }
    /// <summary>Gets the list of custom traits specified by the player. This read-only view is expected to be
    /// connected to a ListViewController in the setup screen.</summary>
    public IList<IStartingTrait> TraitList { get { return SelectedList.TraitList; } }
    /// <summary>Gets the strength of the starting character. The value determines which Khaganate Role should
    /// initialize the player's preferred value for that role.</summary>
    public HouseRole StartingSkill { get { return (HouseRole)StrengthDropdown.Value; } }
    readonly TraitItemList FullList = new TraitItemList();
    readonly TraitItemList SelectedList = new TraitItemList();
    /// <summary>
    /// Unseeded, so `NewGame` produces a different selection and strength on each run.
    /// </summary>
    readonly System.Random Random = new System.Random();
    Image ReputationWarningMarker;
    /// <summary>
    /// Initializes this new game customization UI.
    /// </summary>
    /// <param name="tooltipCanvasGameObject">The canvas that should be used to contain the tooltips.</param>
    /// <remarks>This method acts as the substitute for the normal constructor of this class.</remarks>
    public void InitializeTraitsSelector(GameObject tooltipCanvasGameObject)
    {
        // Every control is placed by absolute rectangles inside this object, and later rectangles
        // are derived from earlier ones, so the order of the blocks below matters.
        name = "Traits Selector";

        TooltipController = gameObject.AddComponent<TooltipController>();
        TooltipController.InitializeTooltipController(tooltipCanvasGameObject);

        // Both adapters need the canvas before `UpdateContents` at the end of this method triggers
        // the first cell binding.
        FullList.TooltipCanvasGameObject = tooltipCanvasGameObject;
        SelectedList.TooltipCanvasGameObject = tooltipCanvasGameObject;

        // Full Traits List (Top Left)
        FullListController = ListViewController.Create(gameObject);
        FullListController.InitializeListViewController(FullList);
        FullListController.SetBackgroundColor(new Color(0, 0, 0, 0.5f));
        Rect fullListRect = new Rect(0, 0, FullListSize.x, FullListSize.y);
        UIFactory.SetPositionInFixedParent(FullListController.gameObject, fullListRect);
        FullList.Clicked += FullList_Clicked;

        // Character Strength Label (Left)
        TextRenderer characterStrengthLabel = TextRenderer.CreateWithinContainer(gameObject, new Color(0, 0, 0, 0.5f));
        characterStrengthLabel.InitializeTextRenderer(null, TextType.CONTROL_BUTTON, TMPro.TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("Main.NewGame.TraitsSelector.CharacterPersonalStrength")));
        characterStrengthLabel.margin = new Vector4(4, 0, 0, 0);
        // To the right of the full list at x = 366 + 6 = 372, top-aligned with it, 181 wide.
        Rect characterStrengthLabelRect = new Rect(fullListRect.xMax + Spacing.x, fullListRect.yMin, DropdownSize.x, DropdownSize.y);
        UIFactory.SetPositionInFixedParent(characterStrengthLabel.ContainerObject, characterStrengthLabelRect);

        // Strength Dropdown (Right of Label)
        StrengthDropdown = UIFactory.CreateWithComponent<DropdownController>(gameObject);
        // Directly right of the label, at x = 372 + 181 + 6 = 559.
        Rect strengthDropdownRect = new Rect(characterStrengthLabelRect.xMax + Spacing.x, characterStrengthLabelRect.yMin, DropdownSize.x, DropdownSize.y);
        UIFactory.SetPositionInFixedParent(StrengthDropdown.gameObject, strengthDropdownRect);
        var values = new List<string>();
        GalaxyView.AppendRoleAreaNames(values);
        StrengthDropdown.SetValues(values);
        StrengthDropdown.SetColors(ColorLibrary.TextNormal.ToColor(), new Color(1, 0.5f, 0), new Color(0.5f, 0.25f, 0), new Color(0.75f, 0.375f, 0), new Color(0.25f, 0.125f, 0));

        // Selected Traits List (Below Strength Label)
        SelectedListController = ListViewController.Create(gameObject);
        SelectedListController.InitializeListViewController(SelectedList);
        SelectedListController.SetBackgroundColor(new Color(0, 0, 0, 0.5f));
        // Under the label at y = 32 + 4 = 36, spanning 366 wide and 96 high, so it runs under both
        // the label and the dropdown.
        Rect selectedListRect = new Rect(characterStrengthLabelRect.xMin, characterStrengthLabelRect.yMax + Spacing.y, SelectedListSize.x, SelectedListSize.y);
        UIFactory.SetPositionInFixedParent(SelectedListController.gameObject, selectedListRect);
        SelectedList.Removed += SelectedList_Removed;

        // Selected Traits Label (Right-of-Center Left)
        SelectedTraitsRenderer = TextRenderer.CreateWithinContainer(gameObject);
        // Below the selected list at y = 36 + 96 + 4 = 136.
        Rect selectedTraitsRenderRect = new Rect(fullListRect.xMax + Spacing.x, selectedListRect.yMax + Spacing.y, SelectedTraitsSize.x, SelectedTraitsSize.y);
        UIFactory.SetPositionInFixedParent(SelectedTraitsRenderer.ContainerObject, selectedTraitsRenderRect);
        SelectedTraitsRenderer.InitializeTextRenderer(null, TextType.CONTROL_BUTTON, TMPro.TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("Main.NewGame.TraitsSelector.SelectedTraitsLabel")));

        // Available Traits Score Label
        RemainingTextRenderer = TextRenderer.CreateWithinContainer(gameObject);
        // On the same row, right-aligned to the label's right edge: x = 372 + 366 - 150 = 588.
        Rect remainingRect = new Rect(selectedTraitsRenderRect.xMax - ScoreTextSize.x, selectedListRect.yMax + Spacing.y, ScoreTextSize.x, ScoreTextSize.y);
        UIFactory.SetPositionInFixedParent(RemainingTextRenderer.ContainerObject, remainingRect);
        RemainingTextRenderer.InitializeTextRenderer(null, TextType.CONTROL_BUTTON, TMPro.TextAlignmentOptions.Right);

        // Main Title (Below Full Traits List)
        TitleTextRenderer = TextRenderer.CreateWithinContainer(gameObject);
        // Under the full list at y = 160 + 4 = 164.
        Rect titleTextRect = new Rect(0, fullListRect.yMax + Spacing.y, TitleTextSize.x, TitleTextSize.y);
        UIFactory.SetPositionInFixedParent(TitleTextRenderer.ContainerObject, titleTextRect);
        TitleTextRenderer.InitializeTextRenderer(null, TextType.TITLE, TMPro.TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("Main.NewGame.TraitsSelector.Title")));

        // Reputation Warning Triangle (Left of Available Traits Score)
        ReputationWarningMarker = UIFactory.CreateWithComponent<Image>(gameObject);
        // A square as tall as the remaining-points text (24), placed just left of it at x = 588 -
        // 24 = 564.
        Rect reputationWarningRect = new Rect(remainingRect.xMin - remainingRect.height, remainingRect.yMin, remainingRect.height, remainingRect.height);
        UIFactory.SetPositionInFixedParent(ReputationWarningMarker.gameObject, reputationWarningRect);
        ReputationWarningMarker.sprite = MainManager.ResourceManager.GetImage("mod_outdated");
        ReputationWarningMarker.color = Color.yellow;
        TooltipController.SetTooltipText(ReputationWarningMarker.gameObject, LazyText.Get(Parameters.GetString("Main.NewGame.TraitsSelector.ReputationWarning")));



        // Add all available traits to the full list
        for (var i = 0; i < GameConfig.StartingTraitList.Count; ++i)
        {
            // Every trait starts enabled; `UpdateContents` at the end recomputes the real disabled
            // flags.
            FullList.TraitList.Add(GameConfig.StartingTraitList[i]);
            FullList.IsDisabledList.Add(false);
        }
        // Sort list to put personality traits at top, and then sort others by trait title with stable category order preserved
        List<IStartingTrait> copy = FullList.TraitList.ToList();
        // Orders by the first four characters of each title, with "Pers" before everything else,
        // then by `string.Compare`, then by original position. `List.Sort` is not stable, so the
        // position tie-break keeps traits with the same prefix in configuration order. Every title
        // must be at least four characters long, or `Substring(0, 4)` throws.
        FullList.TraitList.Sort((t1,t2) =>
        {
            string t1Title = t1.Title.ToString().Substring(0, 4);
            string t2Title = t2.Title.ToString().Substring(0, 4);
            if (t1Title == "Pers" && t2Title != "Pers")
                return -1;
            else if (t1Title != "Pers" && t2Title == "Pers")
                return 1;
            int res = string.Compare(t1Title, t2Title);
            if (res != 0)
                return res;
            // `IndexOf` finds the first equal entry, so each comparison scans the snapshot
            // linearly.
            int t1Pos = copy.IndexOf(t1);
            int t2Pos = copy.IndexOf(t2);
            return t1Pos - t2Pos;
            });
        // Sets the disabled flags and loads both list views for the first time.
        UpdateContents();
    }

    void FullList_Clicked(TraitItem item)
    {
        // Looks the trait up by value because the clicked cell holds only the trait, not its row
        // index.
        var index = FullList.TraitList.IndexOf(item.Trait);
        // Disabled entries are those already selected or incompatible with the selection, so
        // clicking them does nothing and raises no event.
        if (!FullList.IsDisabledList[index])
        {
            Select(FullList.TraitList[index]);
            if (TraitsChanged != null)
                TraitsChanged();
        }
    }
    void SelectedList_Removed(TraitItem item)
    {
        // The trait comes from the selected list's own cell, so it is present for `Remove`'s index
        // lookup.
        Remove(item.Trait);
        if (TraitsChanged != null)
            TraitsChanged();
    }

    /// <summary>Determines if the set of specified custom traits obey all rules and restrictions.</summary>
    /// <returns>`true` if valid, else `false`.</returns>
    public bool IsValid()
    {
        // More than eight traits is rejected on every difficulty except Custom.
        if (SelectedList.TraitList.Count > 8 && Settings.NewGame_Difficulty != Difficulty.Custom)
            return false;

        // Check total score
        var score = 0;
        var mandatoryCount = 0;
        for (var i = 0; i < SelectedList.TraitList.Count; ++i)
        {
            score += SelectedList.TraitList[i].Score;

            if (SelectedList.TraitList[i].IsInMandatoryGroup)
                ++mandatoryCount;
        }
        // Valid when the total is within budget, there is at least one mandatory-group trait, and,
        // except on Custom, there are no more than four. Example: budget 10 with scores 4, 3 and 2
        // and one mandatory trait gives 9 ≤ 10, which is valid. An empty selection is never valid
        // because `mandatoryCount` is 0.
        var budgetScore = GameConfig.GetTraitPointBudget(Settings.NewGame_Difficulty);
        return
            score <= budgetScore &&
            mandatoryCount >= 1 &&
            (Settings.NewGame_Difficulty == Difficulty.Custom || mandatoryCount <= 4);
    }
    /// <summary>Selects random initial content based upon the chosen difficulty.</summary>
    /// <remarks>It is expected that the user interface will update itself automatically when the return to the
    /// panel from the starting system selection panel to view the recommendation.</remarks>
    public void NewGame()
    {
        // Clear currently selected traits
        SelectedList.TraitList.Clear();
        // Cleared together to keep the two parallel lists aligned; on Custom the selection stays
        // empty and only the dropdown is randomized below.
        SelectedList.IsDisabledList.Clear();
        UpdateContents();

        // don't modify state for custom difficulty
        if (Settings.NewGame_Difficulty != Difficulty.Custom)
        {
            var budget = GameConfig.GetTraitPointBudget(Settings.NewGame_Difficulty);

            // Determine how many traits should be selected using starting determinisitc number number
            int startingTraitCount;
            // Target sizes are Easy 5, Medium 4, Hard 3, and 2 for any other non-Custom
            // difficulty. The fill below may end one under or above this count.
            if (Settings.NewGame_Difficulty == Difficulty.Easy)
                startingTraitCount = 5;
            else if (Settings.NewGame_Difficulty == Difficulty.Medium)
                startingTraitCount = 4;
            else if (Settings.NewGame_Difficulty == Difficulty.Hard)
                startingTraitCount = 3;
            else
                startingTraitCount = 2;

            // Each pass rebuilds the selection from scratch with the greedy loop below, and the
            // pass repeats while `IsValid` rejects the outcome.
            do
            {

                // Iterates backwards because `Remove` shifts later entries down.
                for (var i = SelectedList.TraitList.Count - 1; i >= 0; --i)
                    Remove(SelectedList.TraitList[i]);

                // A pooled scratch list sized to the full list holds the candidates for each
                // random pick and is returned when the using block ends. A `break` inside leaves
                // only the inner loop and falls through to the validity check.
                using (var selectList = PooledList<IStartingTrait>.Get(FullList.TraitList.Count))
                    while (true)
                    {
                        // Calculate remaining budget
                        var score = 0;
                        for (var i = 0; i < SelectedList.TraitList.Count; ++i)
                            score += SelectedList.TraitList[i].Score;
                        // Recomputed every iteration because each step below adds or removes
                        // exactly one trait.
                        var remainingBudget = budget - score;

                        if (remainingBudget < 0)
                        {
                            // Over budget
                            if (SelectedList.TraitList.Count > startingTraitCount)
                            {
                                // Over budget with more traits than the target: drop a random
                                // positive-score trait to lower the total, then reassess.
                                selectList.Clear();
                                for (var i = 0; i < SelectedList.TraitList.Count; ++i)
                                    if (SelectedList.TraitList[i].Score > 0)
                                        selectList.Add(SelectedList.TraitList[i]);

                                if (selectList.Count > 0)
                                {
                                    var index = Random.Next(selectList.Count);
                                    Remove(selectList[index]);
                                    continue;
                                }
                            }
                            // With at least target - 1 traits, look for a selectable trait whose
                            // score equals the (negative) remaining budget to land exactly on
                            // budget. Example: budget 10 and score 13 give -3, so a -3 trait
                            // brings the total to 10 and the pass ends.
                            if (SelectedList.TraitList.Count > startingTraitCount - 1)
                            {
                                selectList.Clear();
                                for (var i = 0; i < FullList.TraitList.Count; ++i)
                                    if (CanSelect(FullList.TraitList[i]) && FullList.TraitList[i].Score == remainingBudget)
                                        selectList.Add(FullList.TraitList[i]);

                                if (selectList.Count > 0)
                                {
                                    var index = Random.Next(selectList.Count);
                                    Select(selectList[index]);
                                    break;
                                }
                            }

                            // Otherwise add a random negative-score trait to lower the total. If
                            // none can be selected, the pass ends and `IsValid` decides whether to
                            // retry.
                            selectList.Clear();
                            for (var i = 0; i < FullList.TraitList.Count; ++i)
                                if (CanSelect(FullList.TraitList[i]) && FullList.TraitList[i].Score < 0)
                                    selectList.Add(FullList.TraitList[i]);

                            if (selectList.Count > 0)
                            {
                                var index = Random.Next(selectList.Count);
                                Select(selectList[index]);
                            }
                            else
                            {
                                break; // break and retry
                            }
                        }
                        else
                        {
                            // Under budget
                            if (SelectedList.TraitList.Count > startingTraitCount)
                            {
                                // Above the target count with 3 or fewer points left over is
                                // accepted as close enough.
                                if (remainingBudget <= 3)
                                    break;
                                else
                                {
                                    // Removing a negative-score trait raises the total and spends
                                    // more of the budget. Example: budget 10, score 5, six traits
                                    // on Easy: dropping a -2 trait makes the score 7, leaving 3,
                                    // which the next iteration accepts.
                                    selectList.Clear();
                                    for (var i = 0; i < SelectedList.TraitList.Count; ++i)
                                        if (SelectedList.TraitList[i].Score < 0)
                                            selectList.Add(SelectedList.TraitList[i]);

                                    if (selectList.Count > 0)
                                    {
                                        var index = Random.Next(selectList.Count);
                                        Remove(selectList[index]);
                                        continue;
                                    }
                                }
                            }
                            if (SelectedList.TraitList.Count > startingTraitCount - 1)
                            {
                                // At least target - 1 traits and exactly on budget ends the pass.
                                if (remainingBudget == 0)
                                    break;
                                else
                                {
                                    // Look for a selectable trait that exactly fills the remaining
                                    // points, e.g. 4 left and a 4-point trait brings the remainder
                                    // to 0.
                                    selectList.Clear();
                                    for (var i = 0; i < FullList.TraitList.Count; ++i)
                                        if (CanSelect(FullList.TraitList[i]) && FullList.TraitList[i].Score == remainingBudget)
                                            selectList.Add(FullList.TraitList[i]);

                                    if (selectList.Count > 0)
                                    {
                                        var index = Random.Next(selectList.Count);
                                        Select(selectList[index]);
                                        break;
                                    }
                                }
                            }

                            // Otherwise add a random positive-score trait to move toward the
                            // budget; if none is selectable, the pass ends.
                            selectList.Clear();
                            for (var i = 0; i < FullList.TraitList.Count; ++i)
                                if (CanSelect(FullList.TraitList[i]) && FullList.TraitList[i].Score > 0)
                                    selectList.Add(FullList.TraitList[i]);

                            if (selectList.Count > 0)
                            {
                                var index = Random.Next(selectList.Count);
                                Select(selectList[index]);
                            }
                            else
                            {
                                break; // break and retry
                            }
                        }
                    }
            } while (!IsValid());
            
            // Reordering the traits so that Personality comes first
            List<IStartingTrait> copy = SelectedList.TraitList.ToList();
            // Same ordering as the full list: "Pers"-prefixed titles first, then by prefix, then
            // by selection order for ties.
            SelectedList.TraitList.Sort((t1, t2) =>
            {
                string t1Title = t1.Title.ToString().Substring(0, 4);
                string t2Title = t2.Title.ToString().Substring(0, 4);
                if (t1Title == "Pers" && t2Title != "Pers")
                    return -1;
                else if (t1Title != "Pers" && t2Title == "Pers")
                    return 1;
                int res = string.Compare(t1Title, t2Title);
                if (res != 0)
                    return res;
                int t1Pos = copy.IndexOf(t1);
                int t2Pos = copy.IndexOf(t2);
                return t1Pos - t2Pos;
            });


        }

        // Set dropdown to random value
        StrengthDropdown.Value = Random.Next(5);

        // Runs on every difficulty so the views show the sorted selection and the new dropdown
        // value.
        UpdateContents();
    }

    /// <summary>This function must be called after the selected traits are modified, to ensure
    ///     UI consistency.</summary>
    public void UpdateContents()
    {
        // Sums score and reputation over the whole selection; an empty selection gives 0 for both.
        var score = 0;
        var reputation = 0;
        for (var i = 0; i < SelectedList.TraitList.Count; ++i)
        {
            score += SelectedList.TraitList[i].Score;
            reputation += SelectedList.TraitList[i].Reputation;
        }
        var budgetScore = GameConfig.GetTraitPointBudget(Settings.NewGame_Difficulty);

        // Shown when total reputation is -14 or lower, e.g. traits with -8 and -6 sum to -14 and
        // show the marker.
        ReputationWarningMarker.gameObject.SetActive(reputation <= -14);
        // Remaining points are budget minus score, and the value is negative when the selection is
        // over budget.
        RemainingTextRenderer.SetText(LazyText.Get(string.Format(Parameters.GetString("Main.NewGame.TraitsSelector.BonusLabel.Revised"), budgetScore - score)));

        var tooltip = LazyText.Get(string.Format(Parameters.GetString("CustomizeStart.Bonus.Tooltip.Revised"), GameConfig.GetName(Settings.NewGame_Difficulty), GameConfig.GetTraitPointBudget(Settings.NewGame_Difficulty)));
        TooltipController.SetTooltipText(RemainingTextRenderer.ContainerObject, tooltip);

        // A trait is disabled when `CanSelect` rejects it, which covers both already-selected and
        // incompatible traits.
        for (var i = 0; i < FullList.TraitList.Count; ++i)
            FullList.IsDisabledList[i] = !CanSelect(FullList.TraitList[i]);

        // Both views must reload because both lists' contents or flags may have changed.
        FullListController.ReloadData();
        SelectedListController.ReloadData();
    }
    void Select(IStartingTrait trait)
    {
        // Appends without checking; callers filter first, the click handler through the disabled
        // flag and `NewGame` through `CanSelect`.
        SelectedList.TraitList.Add(trait);
        SelectedList.IsDisabledList.Add(false);

        UpdateContents();
    }
    void Remove(IStartingTrait trait)
    {
        // The trait must be in the selection, or `IndexOf` returns -1 and `RemoveAt` throws.
        var index = SelectedList.TraitList.IndexOf(trait);
        SelectedList.TraitList.RemoveAt(index);
        SelectedList.IsDisabledList.RemoveAt(index);

        UpdateContents();
    }
    bool CanSelect(IStartingTrait trait)
    {
        // An empty selection allows any trait. Otherwise the trait is rejected if it is already
        // selected or if compatibility fails in either direction, since `IsCompatible` is asked of
        // both traits.
        for (var i = 0; i < SelectedList.TraitList.Count; ++i)
        {
            // Check for itself
            if (SelectedList.TraitList[i] == trait)
                return false;
            if (!SelectedList.TraitList[i].IsCompatible(trait) || !trait.IsCompatible(SelectedList.TraitList[i]))
                return false;
        }
        return true;
    }
}
