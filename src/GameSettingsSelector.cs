/*
 * Builds and runs the difficulty picker of the new-game screen: five toggles act as one radio
 * group, and the chosen value is written to Settings.NewGame_Difficulty and announced through
 * DifficultyChanged. InitializeGameSettingsSelector must run once before anything else. It creates
 * the toggles, the tooltip controller, the optional mods button and the title, and hooks each
 * toggle's ValueChanged to its own handler. Each handler clears the other four toggles when its
 * own toggle turns on, and re-checks its toggle when turning it off would leave none on. The mods
 * button shows how many mods are active and opens or closes the shared mods submenu; its label is
 * refreshed whenever that submenu reports a config change.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Text;

using TMPro;

class GameSettingsSelector : ExtendedBehaviour
{
    #region Private Aspects

    /// <summary>
    /// Layout constants in UI units; Size.x reserves room for two toggle columns of this 110 by 21
    /// size.
    /// </summary>
    private static Vector2 ToggleSize = new Vector2(110, 21);
    /// <summary>
    /// Its height of 32 is the title row height, used by Size, the backing panel rect and the title
    /// rect.
    /// </summary>
    private static Vector2 TitleSize = new Vector2(ToggleSize.x * 2 + Spacing.x, 32);
    private static Vector2 Margin = new Vector2(13, 7);
    private static Vector2 Spacing = new Vector2(6, 4);

    /// <summary>
    /// Exposed publicly as the overall selector size. Static fields initialize in declaration
    /// order, and the four it reads are declared above it. Worked: x = 110*2 + 6 + 13*2 = 252 and y
    /// = 21*4 + 32 + 4*3 + 7*2 = 142.
    /// </summary>
    public static Vector2 Size = new Vector2(ToggleSize.x * 2 + Spacing.x + Margin.x * 2,
                                             ToggleSize.y * 4 + TitleSize.y + Spacing.y*3 + Margin.y * 2);
    #endregion

    #region Private Fields
    private TextRenderer TitleText;

    /// <summary>
    /// The five toggles form one exclusive group, and the event handlers below keep one of them
    /// checked after any user change.
    /// </summary>
    private ToggleController ToggleEasy;
    private ToggleController ToggleMedium;
    private ToggleController ToggleHard;
    private ToggleController ToggleVeryHard;
    private ToggleController ToggleCustom;

    private TooltipController TooltipController;

    /// <summary>
    /// Created only when FeatureToggles.CanLoadMods is set; otherwise it stays null.
    /// </summary>
    private TextStyledButtonController ModsButton;

    /// <summary>
    /// Submenu supplied by the caller; this class only opens it, closes it and listens to its
    /// config changes.
    /// </summary>
    private ModsSubMenuController ModsMenu;
    #endregion

    #region Public Events
    /// <summary>
    /// Raised with the new value each time a toggle becomes checked through its handler.
    /// </summary>
    public event Action<Difficulty> DifficultyChanged;
    #endregion

    #region Public Properties
    /// <summary>
    /// Read from the toggles, not from Settings, checking Easy, Medium, Hard and then VeryHard in
    /// that order. Custom is the fallback, so it is returned even when no toggle is checked.
    /// </summary>
    public Difficulty Difficulty
    {
        get
        {
            if (ToggleEasy.IsChecked)
                return Difficulty.Easy;

            if (ToggleMedium.IsChecked)
                return Difficulty.Medium;

            if (ToggleHard.IsChecked)
                return Difficulty.Hard;

            if (ToggleVeryHard.IsChecked)
                return Difficulty.VeryHard;

            return Difficulty.Custom;
        }
    }
    #endregion

    #region Public - Loading Step Methods

    /// <summary>
    /// Must be called once before the selector is used. The half-transparent backing panel is
    /// HouseSelector.Size.x wide and 142 - 32 - 4 = 106 high, which leaves the title row outside
    /// it.
    /// </summary>
    public void InitializeGameSettingsSelector(GameObject canvasObject, ModsSubMenuController modsMenu)
    {
        ModsMenu = modsMenu;

        ModsMenu.ModConfigChanged += ModsMenu_ModConfigChanged;

        var Panel = UIFactory.CreateWithComponent<Image>(gameObject);
        var PanelRect = new Rect(0, 0, HouseSelector.Size.x, Size.y - TitleSize.y - Spacing.y);
        UIFactory.SetPositionInFixedParent(Panel.gameObject, PanelRect);
        Panel.SetConcise(new Color(0f, 0f, 0f, 0.5f));

        // Tooltips for all five toggles go through this one controller, which is given the canvas
        // object.
        TooltipController = gameObject.AddComponent<TooltipController>();
        TooltipController.InitializeTooltipController(canvasObject);

        // First Column
        ToggleVeryHard = ToggleController.Create(gameObject);
        // Rows in the first column are 21 + 4 = 25 apart: VeryHard at y 6 (Margin.y less one),
        // then Hard at 31, Medium at 56 and Easy at 81.
        var ToggleVeryHardRect = new Rect(Margin.x, Margin.y - 1, ToggleSize.x, ToggleSize.y);
        UIFactory.SetPositionInFixedParent(ToggleVeryHard.gameObject, ToggleVeryHardRect);
        ToggleVeryHard.SetText(LazyText.Get(Parameters.GetString("Menu.NewGame.DifficultySetting.VeryHard")));
        ToggleVeryHard.SetTextColor(new Color(0.9f, 0.9f, 0.9f));
        ToggleVeryHard.RestyleMenu();
        // Each toggle's starting state comes from the saved setting. Its handler is attached only
        // afterwards, so setting IsChecked here runs no handler and raises no DifficultyChanged.
        ToggleVeryHard.IsChecked = Settings.NewGame_Difficulty == Difficulty.VeryHard;
        ToggleVeryHard.ValueChanged += ToggleFiendish_ValueChanged;

        // The tooltip is the difficulty description, a blank line, and then the points line filled
        // with that difficulty's trait point budget; the other four toggles repeat this pattern.
        var VeryHardTooltipText = LazyText.Get(Parameters.GetString("Difficulty.VeryHard.Tooltip.Revised"),
            Environment.NewLine + Environment.NewLine,
            string.Format(Parameters.GetString("Difficulty.Tooltip.PointsLine"),
                GameConfig.GetTraitPointBudget(Difficulty.VeryHard)));
        TooltipController.SetTooltipText(ToggleVeryHard.gameObject, VeryHardTooltipText);

        ToggleHard = ToggleController.Create(gameObject);
        var ToggleHardRect = new Rect(ToggleVeryHardRect.xMin, ToggleVeryHardRect.yMax + Spacing.y, ToggleSize.x, ToggleSize.y);
        UIFactory.SetPositionInFixedParent(ToggleHard.gameObject, ToggleHardRect);
        ToggleHard.SetText(LazyText.Get(Parameters.GetString("Menu.NewGame.DifficultySetting.Hard")));
        ToggleHard.SetTextColor(new Color(0.9f, 0.9f, 0.9f));
        ToggleHard.RestyleMenu();
        ToggleHard.IsChecked = Settings.NewGame_Difficulty == Difficulty.Hard;
        ToggleHard.ValueChanged += ToggleStrongPosition_ValueChanged;
        var HardTooltipText = LazyText.Get(Parameters.GetString("Difficulty.Hard.Tooltip.Revised"),
            Environment.NewLine + Environment.NewLine,
            string.Format(Parameters.GetString("Difficulty.Tooltip.PointsLine"),
                GameConfig.GetTraitPointBudget(Difficulty.Hard)));
        TooltipController.SetTooltipText(ToggleHard.gameObject, HardTooltipText);

        ToggleMedium = ToggleController.Create(gameObject);
        var ToggleMediumRect = new Rect(ToggleHardRect.xMin, ToggleHardRect.yMax + Spacing.y, ToggleSize.x, ToggleSize.y);
        UIFactory.SetPositionInFixedParent(ToggleMedium.gameObject, ToggleMediumRect);
        ToggleMedium.SetText(LazyText.Get(Parameters.GetString("Menu.NewGame.DifficultySetting.Medium")));
        ToggleMedium.SetTextColor(new Color(0.9f, 0.9f, 0.9f));
        ToggleMedium.RestyleMenu();
        ToggleMedium.IsChecked = Settings.NewGame_Difficulty == Difficulty.Medium;
        ToggleMedium.ValueChanged += ToggleAveragePosition_ValueChanged;
        var MediumTooltipText = LazyText.Get(Parameters.GetString("Difficulty.Medium.Tooltip.Revised"),
            Environment.NewLine + Environment.NewLine,
            string.Format(Parameters.GetString("Difficulty.Tooltip.PointsLine"),
                GameConfig.GetTraitPointBudget(Difficulty.Medium)));
        TooltipController.SetTooltipText(ToggleMedium.gameObject, MediumTooltipText);

        ToggleEasy = ToggleController.Create(gameObject);
        // Uses ToggleHardRect.xMin, which equals the column's x of 13, like the other rows.
        var ToggleEasyRect = new Rect(ToggleHardRect.xMin, ToggleMediumRect.yMax + Spacing.y, ToggleSize.x, ToggleSize.y);
        UIFactory.SetPositionInFixedParent(ToggleEasy.gameObject, ToggleEasyRect);
        ToggleEasy.SetText(LazyText.Get(Parameters.GetString("Menu.NewGame.DifficultySetting.Easy")));
        ToggleEasy.SetTextColor(new Color(0.9f, 0.9f, 0.9f));
        ToggleEasy.RestyleMenu();
        ToggleEasy.IsChecked = Settings.NewGame_Difficulty == Difficulty.Easy;
        ToggleEasy.ValueChanged += ToggleWeakPosition_ValueChanged;
        var EasyTooltipText = LazyText.Get(Parameters.GetString("Difficulty.Easy.Tooltip.Revised"),
            Environment.NewLine + Environment.NewLine,
            string.Format(Parameters.GetString("Difficulty.Tooltip.PointsLine"),
                GameConfig.GetTraitPointBudget(Difficulty.Easy)));
        TooltipController.SetTooltipText(ToggleEasy.gameObject, EasyTooltipText);

        //Second column
        ToggleCustom = ToggleController.Create(gameObject);
        // The second column starts 30 past the first column's right edge, at x 13 + 110 + 30 =
        // 153, on the same row as Easy (y 81).
        var ToggleCustomRect = new Rect(ToggleVeryHardRect.xMax + 30, ToggleEasyRect.yMin, ToggleSize.x, ToggleSize.y);
        UIFactory.SetPositionInFixedParent(ToggleCustom.gameObject, ToggleCustomRect);
        ToggleCustom.SetText(LazyText.Get(Parameters.GetString("Menu.NewGame.DifficultySetting.Custom")));
        ToggleCustom.SetTextColor(new Color(0.9f, 0.9f, 0.9f));
        ToggleCustom.RestyleMenu();
        ToggleCustom.IsChecked = Settings.NewGame_Difficulty == Difficulty.Custom;
        ToggleCustom.ValueChanged += ToggleCustom_ValueChanged;
        var CustomTooltipText = LazyText.Get(Parameters.GetString("Difficulty.Custom.Tooltip.Revised"),
            Environment.NewLine + Environment.NewLine,
            string.Format(Parameters.GetString("Difficulty.Tooltip.PointsLine"),
                GameConfig.GetTraitPointBudget(Difficulty.Custom)));
        TooltipController.SetTooltipText(ToggleCustom.gameObject, CustomTooltipText);

        if (FeatureToggles.CanLoadMods)
        {
            //Place the Mods button
            ModsButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
            ModsButton.HighlightColor = new Color(1f, 0.5f, 0f, 1f);
            // Must run after ModsButton is created, because it writes the button's text.
            UpdateModsButtonName();
            ModsButton.Clicked += ModsButton_Clicked;
            // 80 wide and 48 high, with its left edge 13 + 80 + 15 = 108 units short of
            // HouseSelector.Size.x.
            var ModsButtonRect = new Rect(HouseSelector.Size.x - Margin.x - 80 - 15, 8, 80, 48);
            UIFactory.SetPositionInFixedParent(ModsButton.gameObject, ModsButtonRect);
        }

        TitleText = TextRenderer.CreateWithinContainer(gameObject);
        TitleText.InitializeTextRenderer(null, Telmetra.StarDynasties.Engine.UI.TextType.Title, TMPro.TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("Main.NewGame.GameSettings.Title")));

        // The title row goes below the last toggle row at y 81 + 21 + 4 + 7 = 113, spans the full
        // selector width and is 32 high.
        var TrackingRect = new Rect(0, ToggleEasyRect.yMax + Spacing.y + Margin.y, Size.x, TitleSize.y);
        UIFactory.SetPositionInFixedParent(TitleText.ContainerObject, TrackingRect);
    }
    #endregion

    #region Event Handlers
    private void ModsMenu_ModConfigChanged()
    {
        UpdateModsButtonName();
    }

    private void ModsButton_Clicked(object sender, PointerEventData eventData)
    {
        // The one button both opens and closes the submenu, depending on whether it is currently
        // visible.
        if (ModsMenu.IsVisible)
            ModsMenu.Close();
        else
            ModsMenu.Open();
    }

    /// <summary>
    /// Handles ToggleCustom and ignores isOn, reading IsChecked instead. When another toggle turned
    /// Custom off, that toggle is already checked, so neither branch runs. When Custom itself is
    /// clicked off with nothing else on, the second branch puts it back, so the group never ends up
    /// empty.
    /// </summary>
    private void ToggleCustom_ValueChanged(object sender, bool isOn)
    {
        if (ToggleCustom.IsChecked)
        {
            ToggleEasy.IsChecked = false;
            ToggleMedium.IsChecked = false;
            ToggleHard.IsChecked = false;
            ToggleVeryHard.IsChecked = false;

            // Settings is updated before the event fires, so listeners that read
            // Settings.NewGame_Difficulty see the new value.
            Settings.NewGame_Difficulty = Difficulty.Custom;

            if (DifficultyChanged != null)
                DifficultyChanged.Invoke(Difficulty.Custom);
        }
        else if (!ToggleEasy.IsChecked && !ToggleMedium.IsChecked && !ToggleHard.IsChecked && !ToggleVeryHard.IsChecked)
        {
            ToggleCustom.SetCheckedSilent(true);
        }
    }

    /// <summary>
    /// Handles ToggleVeryHard with the same rules as the Custom handler; clicking an
    /// already-checked VeryHard off finds no other toggle on and restores it.
    /// </summary>
    private void ToggleFiendish_ValueChanged(object sender, bool isOn)
    {
        if (ToggleVeryHard.IsChecked)
        {
            ToggleEasy.IsChecked = false;
            ToggleMedium.IsChecked = false;
            ToggleHard.IsChecked = false;
            ToggleCustom.IsChecked = false;

            Settings.NewGame_Difficulty = Difficulty.VeryHard;

            if (DifficultyChanged != null)
                DifficultyChanged.Invoke(Difficulty.VeryHard);
        }
        else if (!ToggleEasy.IsChecked && !ToggleMedium.IsChecked && !ToggleHard.IsChecked && !ToggleCustom.IsChecked)
        {
            ToggleVeryHard.SetCheckedSilent(true);
        }
    }

    /// <summary>
    /// Handles ToggleHard with the same pattern, saving and announcing Hard.
    /// </summary>
    private void ToggleStrongPosition_ValueChanged(object sender, bool isOn)
    {
        if (ToggleHard.IsChecked)
        {
            ToggleEasy.IsChecked = false;
            ToggleMedium.IsChecked = false;
            ToggleVeryHard.IsChecked = false;
            ToggleCustom.IsChecked = false;

            Settings.NewGame_Difficulty = Difficulty.Hard;

            if (DifficultyChanged != null)
                DifficultyChanged.Invoke(Difficulty.Hard);
        }
        else if (!ToggleEasy.IsChecked && !ToggleMedium.IsChecked && !ToggleVeryHard.IsChecked && !ToggleCustom.IsChecked)
        {
            ToggleHard.SetCheckedSilent(true);
        }
    }

    /// <summary>
    /// Handles ToggleMedium with the same pattern, saving and announcing Medium.
    /// </summary>
    private void ToggleAveragePosition_ValueChanged(object sender, bool isOn)
    {
        if (ToggleMedium.IsChecked)
        {
            ToggleEasy.IsChecked = false;
            ToggleHard.IsChecked = false;
            ToggleVeryHard.IsChecked = false;
            ToggleCustom.IsChecked = false;

            Settings.NewGame_Difficulty = Difficulty.Medium;

            if (DifficultyChanged != null)
                DifficultyChanged.Invoke(Difficulty.Medium);
        }
        else if (!ToggleEasy.IsChecked && !ToggleHard.IsChecked && !ToggleVeryHard.IsChecked && !ToggleCustom.IsChecked)
        {
            ToggleMedium.SetCheckedSilent(true);
        }
    }

    /// <summary>
    /// Handles ToggleEasy with the same pattern, saving and announcing Easy.
    /// </summary>
    private void ToggleWeakPosition_ValueChanged(object sender, bool isOn)
    {
        if (ToggleEasy.IsChecked)
        {
            ToggleMedium.IsChecked = false;
            ToggleHard.IsChecked = false;
            ToggleVeryHard.IsChecked = false;
            ToggleCustom.IsChecked = false;

            Settings.NewGame_Difficulty = Difficulty.Easy;

            if (DifficultyChanged != null)
                DifficultyChanged.Invoke(Difficulty.Easy);
        }
        else if (!ToggleMedium.IsChecked && !ToggleHard.IsChecked && !ToggleVeryHard.IsChecked && !ToggleCustom.IsChecked)
        {
            ToggleEasy.SetCheckedSilent(true);
        }
    }
    #endregion

    #region Private - Command Methods - Simple
    /// <summary>
    /// Relabels the mods button with the number of entries in the "ActiveMods" PlayerPrefs list,
    /// formatted into the localized button text. CleanActiveMods runs first, so the count is read
    /// only after it.
    /// </summary>
    void UpdateModsButtonName()
    {
        ModsSubMenuController.CleanActiveMods();
        var Count = PlayerPrefsStringList.GetCount("ActiveMods");
        ModsButton.LazyText = LazyText.Get(string.Format(Parameters.GetString("Main.NewGame.ChooseMods.OpenMenuButton"), Count));
    }
    #endregion
}
