/*
 * Builds the game-settings panel inside a given container and wires each control straight to
 * Settings, the audio manager or the UI scale manager, so every change applies as soon as the
 * player makes it. InitializeOptionsSubMenuController must run before Open or Close, because both
 * act on the OptionsMenu object it creates. Each control is set to the current stored value before
 * its handler is subscribed. Sections are assembled from small helpers that stack a header above a
 * horizontal row of toggles. The panel ends initialization hidden, and the reset button clears all
 * settings and asks the main menu to rebuild the panel.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;

/// <summary>
/// Menu for game settings.
/// </summary>
class OptionsSubMenuController : SubMenuController
{
    // These fields are used to reference to other menu components, controllers and prefabs.
    private TooltipController TooltipController;

    // These fields are unique to this component.
    private GameObject OptionsMenu;
    private MainMenuController MainMenuController;
    /// <summary>
    /// Holds one button per UI scale step, in the same order the loop creates them.
    /// ScaleButton_Clicked recovers each button's multiplier from its list index, so the order must
    /// stay unchanged.
    /// </summary>
    private List<TextStyledButtonController> ScaleButtonList = new List<TextStyledButtonController>();

    /// <summary>
    /// These four toggles act as one radio group for Settings.AutosaveFrequency. Each handler reads
    /// and writes the other three, so all four must be assigned before the player can click any of
    /// them.
    /// </summary>
    private ToggleController AutosaveNever;
    private ToggleController AutosavePerTurn;
    private ToggleController AutosavePer4Turns;
    private ToggleController AutosavePer10Turns;

    private ToggleController AutoFocusOnDecisionsOff;
    private ToggleController AutoFocusOnDecisionsStoryMode;
    private ToggleController AutoFocusOnDecisionsOn;

    private ToggleController AreYouSureOff;
    private ToggleController AreYouSureOnDangerous;
    private ToggleController AreYouSureOnAll;

    /// <summary>
    /// Takes in the menu container and makes the StarDynasties options menu. This assumes fresh objects.
    /// </summary>
    public void InitializeOptionsSubMenuController(GameObject menuContainer, MainMenuController mainMenuController)
    {
        // Kept for the dev-tools toggle and the reset button, which call back into the main menu
        // after initialization has finished.
        MainMenuController = mainMenuController;

        // Root object of the panel; Open, Close and the reset button all act on it, and destroying
        // it removes every control built below.
        OptionsMenu = UIFactory.CreateEmpty("Game Settings Menu", menuContainer);
        OptionsMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite);
        OptionsMenu.AddComponent<LayoutElement>().SetConcise(0, 0, 340);

        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(OptionsMenu, childControlHeight: true, childForceExpandHeight: true);

        TooltipController = OptionsMenu.AddComponent<TooltipController>();
        // Tooltips are drawn on the main menu's tooltip canvas. AddHeader and AddToggle use this
        // controller, so it must exist before any of them is called.
        TooltipController.InitializeTooltipController(mainMenuController.TooltipCanvasObject);

        // Inner container that sizes itself to its children and stacks every section below with 16
        // units of spacing.
        GameObject contents = UIFactory.CreateEmpty("Game Settings Menu Contents", OptionsMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(contents, childControlHeight: true, childForceExpandHeight: true, spacing: 16);
        UIFactory.AddContentSizeFitter(contents);

        TextRenderer titleRenderer = TextRenderer.CreateWithinContainer(contents);
        titleRenderer.InitializeTextRenderer(text: LazyText.Get("Menu.OptionsSubMenu.Title".GetString()), textType: TextType.Title);
        titleRenderer.ContainerLayoutElement.SetConcise(300, 0, 0, 32);

        GameObject musicVolume = UIFactory.CreateEmpty("Music Volume Label and Slider", contents);
        musicVolume.AddComponent<LayoutElement>().SetConcise(0, 24, 0);
        musicVolume.AddComponent<HorizontalLayoutGroup>().SetConcise(new RectOffset(8, 8, 0, 0), TextAnchor.UpperLeft, spacing: 0);

        TextRenderer musicVolumeLabelTextRenderer = TextRenderer.CreateWithinContainer(musicVolume);
        musicVolumeLabelTextRenderer.ContainerLayoutElement.SetConcise(64);
        musicVolumeLabelTextRenderer.InitializeTextRenderer(text: LazyText.Get("Menu.OptionsSubMenu.MusicVolumeLabel".GetString()), textType: TextType.Label, alignment: TextAlignmentOptions.MidlineLeft);

        SliderController musicVolumeSlider = SliderController.Create(musicVolume);
        ColorBlock musicVolumeSliderColor = new ColorBlock();
        musicVolumeSliderColor.normalColor = new Color(0.5f, 0.25f, 0, 1);
        musicVolumeSliderColor.highlightedColor = new Color(0.5f, 0.25f, 0, 1);
        musicVolumeSliderColor.pressedColor = new Color(0.5f, 0.25f, 0, 0.5f);
        musicVolumeSliderColor.disabledColor = new Color(0, 0, 0, 0.5f);
        musicVolumeSliderColor.colorMultiplier = 1;
        musicVolumeSlider.gameObject.GetComponent<Slider>().colors = musicVolumeSliderColor;
        // The stored volume is assigned before the handler is subscribed. That way the initial
        // value cannot call back into MusicVolumeSlider_ValueChanged and write the volume again.
        musicVolumeSlider.Value = MainManager.AudioManager.MusicVolume;
        musicVolumeSlider.ValueChanged += MusicVolumeSlider_ValueChanged;

        GameObject soundEffectsVolume = UIFactory.CreateEmpty("Sound Effects Volume Label and Slider", contents);
        soundEffectsVolume.AddComponent<LayoutElement>().SetConcise(0, 24, 0);
        soundEffectsVolume.AddComponent<HorizontalLayoutGroup>().SetConcise(new RectOffset(8, 8, 0, 0), TextAnchor.UpperLeft, spacing: 0);

        TextRenderer soundEffectsVolumeLabelTextRenderer = TextRenderer.CreateWithinContainer(soundEffectsVolume);
        soundEffectsVolumeLabelTextRenderer.ContainerLayoutElement.SetConcise(64);
        soundEffectsVolumeLabelTextRenderer.InitializeTextRenderer(text: LazyText.Get("Menu.OptionsSubMenu.SoundEffectsVolumeLabel".GetString()), textType: TextType.Label, alignment: TextAlignmentOptions.MidlineLeft);

        SliderController soundEffectsVolumeSlider = SliderController.Create(soundEffectsVolume);
        ColorBlock soundEffectsVolumeSliderColor = new ColorBlock();
        soundEffectsVolumeSliderColor.normalColor = new Color(0.5f, 0.25f, 0, 1);
        soundEffectsVolumeSliderColor.highlightedColor = new Color(0.5f, 0.25f, 0, 1);
        soundEffectsVolumeSliderColor.pressedColor = new Color(0.5f, 0.25f, 0, 0.5f);
        soundEffectsVolumeSliderColor.disabledColor = new Color(0, 0, 0, 0.5f);
        soundEffectsVolumeSliderColor.colorMultiplier = 1;
        soundEffectsVolumeSlider.gameObject.GetComponent<Slider>().colors = soundEffectsVolumeSliderColor;
        // The current effects volume is set before the handler is subscribed, for the same reason
        // as the music slider above.
        soundEffectsVolumeSlider.Value = MainManager.AudioManager.EffectsVolume;
        soundEffectsVolumeSlider.ValueChanged += SoundEffectsVolumeSlider_ValueChanged;
        // Plays a sample sound once when the player releases the slider. This gives feedback at
        // the new volume without a sound on every drag step.
        soundEffectsVolumeSlider.gameObject.AddComponent<PointerUpHandler>().PointerUp += SoundEffectsVolumeSlider_PointerUp;

        GameObject helpTooltipsContainer = UIFactory.CreateEmpty(contents);
        helpTooltipsContainer.AddComponent<LayoutElement>().SetConcise(0, 24, 0);
        helpTooltipsContainer.AddComponent<HorizontalLayoutGroup>().SetConcise(new RectOffset(8, 8, 0, 0), TextAnchor.UpperLeft, spacing: 0);

        ToggleController showHelpTooltips = ToggleController.Create(helpTooltipsContainer);
        showHelpTooltips.gameObject.AddComponent<LayoutElement>().SetConcise(0, 24, 0);
        showHelpTooltips.SetText(LazyText.Get("Menu.OptionsSubMenu.ShowHelpMessagesOption".GetString()));
        showHelpTooltips.SetTextColor(new Color(0.9f, 0.9f, 0.9f));
        showHelpTooltips.RestyleMenu();
        showHelpTooltips.IsChecked = Settings.ShowHelpTooltips;
        // Subscribed after IsChecked is set from Settings, so the initial state does not write
        // back to Settings.
        showHelpTooltips.ValueChanged += ToggleHelpTooltips_ValueChanged;

        GameObject uiScalingContainer = UIFactory.CreateEmpty("UI Scale Multiplier Selection", contents);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(uiScalingContainer, null, TextAnchor.UpperLeft).SetConcise(new RectOffset(8, 8, 0, 0), TextAnchor.UpperLeft, spacing: 0);

        TextRenderer scaleLabel = TextRenderer.CreateWithinContainer(uiScalingContainer);
        scaleLabel.ContainerLayoutElement.SetConcise(64);
        scaleLabel.InitializeTextRenderer(text: LazyText.Get("Menu.OptionsSubMenu.UIScaling.Label".GetString()), textType: TextType.Label, alignment: TextAlignmentOptions.MidlineLeft);

        GameObject scaleContainer = UIFactory.CreateEmpty("Grid", uiScalingContainer);
        GridLayoutGroup scaleGrid = scaleContainer.AddComponent<GridLayoutGroup>();
        scaleGrid.cellSize = new Vector2(48, 24);

        // Creates one button per quarter step from 1 up to MaxScaleMultiplier. For example, with a
        // maximum of 2 the bound is (2 - 1) * 4 = 4, so i runs 0 to 4 and gives buttons for 1,
        // 1.25, 1.5, 1.75 and 2.
        for (float i = 0; i <= (MainManager.UIScaleManager.MaxScaleMultiplier - 1) * 4; i += 1)
        {
            // Quarter steps are exact in binary floating point, so the equality tests against this
            // value here and in ScaleButton_Clicked compare reliably.
            float scaleMultiplier = (i * 0.25f) + 1;
            TextStyledButtonController scaleButton = UIFactory.CreateWithComponent<TextStyledButtonController>(scaleContainer);
            scaleButton.gameObject.AddComponent<LayoutElement>().SetConcise(24, 24, 0);
            scaleButton.Text = string.Format("Menu.OptionsSubMenu.UIScaling.ButtonText".GetString(), scaleMultiplier);
            // A copy of scaleMultiplier is declared inside each pass, so each lambda captures its
            // own button's multiplier rather than a shared loop value.
            scaleButton.Clicked += (s, e) => ScaleButton_Clicked(s, e, scaleMultiplier);
            scaleButton.HighlightColor = new Color(1, 0.5f, 0, 1);
            // Marks the multiplier that is currently active with the same orange back colour that
            // ScaleButton_Clicked uses for the selected button.
            if (scaleMultiplier == MainManager.UIScaleManager.ScaleMultiplier)
            {
                scaleButton.BackColor = new Color(1, 0.5f, 0, 0.5f);
            }
            if (scaleMultiplier > MainManager.UIScaleManager.MaxScaleMultiplier)
            {
                scaleButton.IsButtonEnabled = false;
            }
            ScaleButtonList.Add(scaleButton);
        }

        // Returns the horizontal bank, so the four autosave toggles sit side by side under a
        // header that carries a tooltip.
        GameObject autosaveFrequencyToggleBank = AddToggleBankWithHeader(contents, "Menu.OptionsSubMenu.AutosaveFrequency.Header".GetString(), "Menu.OptionsSubMenu.AutosaveFrequency.HeaderTooltip".GetString());
        AutosaveNever = AddToggle(autosaveFrequencyToggleBank, "Menu.OptionsSubMenu.AutosaveFrequency.Never".GetString(), 75, "Menu.OptionsSubMenu.AutosaveFrequency.NeverTooltip".GetString());
        // Exactly one toggle matches a stored frequency of 0, 1, 4 or 10. Checked states are set
        // before the handlers are subscribed, so the radio-group logic does not run during setup.
        AutosaveNever.IsChecked = Settings.AutosaveFrequency == 0;
        AutosaveNever.ValueChanged += AutosaveNever_ValueChanged;

        AutosavePerTurn = AddToggle(autosaveFrequencyToggleBank, "Menu.OptionsSubMenu.AutosaveFrequency.Always".GetString(), 75, "Menu.OptionsSubMenu.AutosaveFrequency.AlwaysTooltip".GetString());
        AutosavePerTurn.IsChecked = Settings.AutosaveFrequency == 1;
        AutosavePerTurn.ValueChanged += AutosavePerTurn_ValueChanged;

        // This label and the next one are passed as literal text rather than looked up through
        // GetString.
        AutosavePer4Turns = AddToggle(autosaveFrequencyToggleBank, "1 / 4", 75, "Menu.OptionsSubMenu.AutosaveFrequency.QuarterTooltip".GetString());
        AutosavePer4Turns.IsChecked = Settings.AutosaveFrequency == 4;
        AutosavePer4Turns.ValueChanged += AutosavePer4Turns_ValueChanged;

        AutosavePer10Turns = AddToggle(autosaveFrequencyToggleBank, "1 / 10", 75, "Menu.OptionsSubMenu.AutosaveFrequency.TenthTooltip".GetString());
        AutosavePer10Turns.IsChecked = Settings.AutosaveFrequency == 10;
        AutosavePer10Turns.ValueChanged += AutosavePer10Turns_ValueChanged;

        // The section is built without a toggle bank, so the toggles added to it stack vertically
        // instead of sitting in a row.
        GameObject settingsSection = AddSection(contents, "Menu.OptionsSubMenu.Settings.Header".GetString());

        AddHeader(settingsSection, "Menu.OptionsSubMenu.Settings.Header".GetString());

        ToggleController showLinksInChoices = AddToggle(settingsSection, "Menu.OptionsSubMenu.Settings.LinksInChoices.Label".GetString(), 150, "Menu.OptionsSubMenu.Settings.LinksInChoices.Tooltip".GetString());
        showLinksInChoices.IsChecked = Settings.IsShowingLinksInChoices;
        // Writes straight to Settings, with no radio-group logic, because this is an independent
        // on/off option.
        showLinksInChoices.ValueChanged += (s, isOn) => Settings.IsShowingLinksInChoices = isOn;

        ToggleController disableNonMousePan = AddToggle(settingsSection, "Menu.OptionsSubMenu.Settings.DisableNonMousePan.Label".GetString(), 175, "Menu.OptionsSubMenu.Settings.DisableNonMousePan.Tooltip".GetString());
        disableNonMousePan.IsChecked = Settings.MouseOnlyPanning;
        disableNonMousePan.ValueChanged += (s, isOn) => Settings.MouseOnlyPanning = isOn;

        // The dev-tools section is only built when the feature flag is set. Otherwise no control
        // for Settings.IsDevToolsEnabled appears in this menu.
        if (FeatureToggles.DevTools)
        {
            GameObject devTools = AddToggleBankWithHeader(contents, "DEV TOOLS");

            ToggleController devToolsToggle = AddToggle(devTools, "On/Off", 150, $"Enables the dev console (use ` or . in-game to bring up), and the story events Editor (available from the main menu){Environment.NewLine}{Environment.NewLine}<nv>Using the dev console will disable achievements in that game</nv>");
            devToolsToggle.IsChecked = Settings.IsDevToolsEnabled;
            devToolsToggle.ValueChanged += (s, isOn) =>
            {
                Settings.IsDevToolsEnabled = isOn;
                // Called after the setting is stored, so the main menu can show or hide its editor
                // button to match the new value.
                MainMenuController.ShowOrUnshowEditorButton();
            };
        }

        ButtonController resetButton = MainMenuController.AddButton(contents, "Menu.OptionsSubMenu.ResetButton".GetString());
        // Resets Settings, makes the audio manager reload its values, and asks the main menu to
        // rebuild the options panel. It then destroys this panel, whose controls still show the
        // old values.
        resetButton.Clicked += (s, e) =>
        {
            Settings.Reset();
            MainManager.AudioManager.ReloadSettings();
            MainMenuController.ReloadOptionsMenu();
            UnityEngine.Object.Destroy(OptionsMenu);
        };

        // The panel is built hidden and only becomes visible through Open.
        Close();
    }

    #region Event Handlers

    /// <summary>
    /// Radio-group handler shared in form by all four autosave toggles. Turning one on unchecks the
    /// other three and stores its frequency. The off branch keeps one option selected: if the
    /// player unchecks the only checked toggle, SetCheckedSilent re-checks it without raising
    /// ValueChanged, so Settings.AutosaveFrequency stays as it was.
    /// </summary>
    private void AutosaveNever_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            AutosavePerTurn.IsChecked = false;
            AutosavePer4Turns.IsChecked = false;
            AutosavePer10Turns.IsChecked = false;

            Settings.AutosaveFrequency = 0;
            return;
        }

        // When another toggle was turned on, that toggle is already checked here, so this toggle
        // is allowed to stay off.
        if (!AutosavePerTurn.IsChecked && !AutosavePer4Turns.IsChecked && !AutosavePer10Turns.IsChecked)
        {
            AutosaveNever.SetCheckedSilent(true);
        }
    }

    /// <summary>
    /// Same radio-group rule as AutosaveNever_ValueChanged; this option stores a frequency of 1.
    /// </summary>
    private void AutosavePerTurn_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            AutosaveNever.IsChecked = false;
            AutosavePer4Turns.IsChecked = false;
            AutosavePer10Turns.IsChecked = false;

            Settings.AutosaveFrequency = 1;
            return;
        }

        if (!AutosaveNever.IsChecked && !AutosavePer4Turns.IsChecked && !AutosavePer10Turns.IsChecked)
        {
            AutosavePerTurn.SetCheckedSilent(true);
        }
    }

    /// <summary>
    /// Same radio-group rule; this option stores a frequency of 4.
    /// </summary>
    private void AutosavePer4Turns_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            AutosaveNever.IsChecked = false;
            AutosavePerTurn.IsChecked = false;
            AutosavePer10Turns.IsChecked = false;

            Settings.AutosaveFrequency = 4;
            return;
        }

        if (!AutosaveNever.IsChecked && !AutosavePerTurn.IsChecked && !AutosavePer10Turns.IsChecked)
        {
            AutosavePer4Turns.SetCheckedSilent(true);
        }
    }

    /// <summary>
    /// Same radio-group rule; this option stores a frequency of 10.
    /// </summary>
    private void AutosavePer10Turns_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            AutosaveNever.IsChecked = false;
            AutosavePerTurn.IsChecked = false;
            AutosavePer4Turns.IsChecked = false;

            Settings.AutosaveFrequency = 10;
            return;
        }

        if (!AutosaveNever.IsChecked && !AutosavePerTurn.IsChecked && !AutosavePer4Turns.IsChecked)
        {
            AutosavePer10Turns.SetCheckedSilent(true);
        }
    }

    private void AreYouSureOff_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            AreYouSureOnDangerous.IsChecked = false;
            AreYouSureOnAll.IsChecked = false;

            Settings.ActionConfirmation = Settings.ActionConfirmationSetting.ConfirmNone;
            return;
        }

        if (!AreYouSureOnDangerous.IsChecked && !AreYouSureOnAll.IsChecked)
        {
            AreYouSureOff.SetCheckedSilent(true);
        }
    }

    private void AreYouSureOnDangerous_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            AreYouSureOff.IsChecked = false;
            AreYouSureOnAll.IsChecked = false;

            Settings.ActionConfirmation = Settings.ActionConfirmationSetting.ConfirmHarsh;
            return;
        }

        if (!AreYouSureOff.IsChecked && !AreYouSureOnAll.IsChecked)
        {
            AreYouSureOnDangerous.SetCheckedSilent(true);
        }
    }

    private void AreYouSureOnAll_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            AreYouSureOnDangerous.IsChecked = false;
            AreYouSureOff.IsChecked = false;

            Settings.ActionConfirmation = Settings.ActionConfirmationSetting.ConfirmAll;
            return;
        }

        if (!AreYouSureOff.IsChecked && !AreYouSureOnDangerous.IsChecked)
        {
            AreYouSureOnAll.SetCheckedSilent(true);
        }
    }

    private void AutoFocusOnDecisionsOff_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            AutoFocusOnDecisionsStoryMode.IsChecked = false;
            AutoFocusOnDecisionsOn.IsChecked = false;

            Settings.AutoFocusOnDecisions = Settings.AutoFocusOnDecisionsSetting.Off;
            return;
        }

        if (!AutoFocusOnDecisionsStoryMode.IsChecked && !AutoFocusOnDecisionsOn.IsChecked)
        {
            AutoFocusOnDecisionsOff.SetCheckedSilent(true);
        }
    }

    private void AutoFocusOnDecisionsStoryMode_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            AutoFocusOnDecisionsOff.IsChecked = false;
            AutoFocusOnDecisionsOn.IsChecked = false;

            Settings.AutoFocusOnDecisions = Settings.AutoFocusOnDecisionsSetting.OnlyInStoryMode;
            return;
        }

        if (!AutoFocusOnDecisionsOff.IsChecked && !AutoFocusOnDecisionsOn.IsChecked)
        {
            AutoFocusOnDecisionsStoryMode.SetCheckedSilent(true);
        }
    }

    private void AutoFocusOnDecisionsOn_ValueChanged(object sender, bool isOn)
    {
        if (isOn)
        {
            AutoFocusOnDecisionsOff.IsChecked = false;
            AutoFocusOnDecisionsStoryMode.IsChecked = false;

            Settings.AutoFocusOnDecisions = Settings.AutoFocusOnDecisionsSetting.On;
            return;
        }

        if (!AutoFocusOnDecisionsOff.IsChecked && !AutoFocusOnDecisionsStoryMode.IsChecked)
        {
            AutoFocusOnDecisionsOn.SetCheckedSilent(true);
        }
    }

    /// <summary>
    /// Applies the help-tooltip setting as soon as the checkbox changes.
    /// </summary>
    private void ToggleHelpTooltips_ValueChanged(object sender, bool isOn)
    {
        Settings.ShowHelpTooltips = isOn;
    }

    /// <summary>
    /// Fires on each slider change, so the music volume follows the drag live.
    /// </summary>
    private void MusicVolumeSlider_ValueChanged(object musicVolumeSlider, float volume)
    {
        MainManager.AudioManager.MusicVolume = volume;
    }

    private void SoundEffectsVolumeSlider_ValueChanged(object soundEffectsVolumeSlider, float volume)
    {
        MainManager.AudioManager.EffectsVolume = volume;
    }

    /// <summary>
    /// The event data is not used; only the release itself matters here.
    /// </summary>
    private void SoundEffectsVolumeSlider_PointerUp(object soundEffectsVolumeSlider, PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
    }

    /// <summary>
    /// Recolours every scale button by recomputing its multiplier as index * 0.25 + 1. The selected
    /// button turns orange and every other button turns dim black, and then the scale is applied.
    /// For example, clicking 1.5 highlights list index 2.
    /// </summary>
    private void ScaleButton_Clicked(object sender, PointerEventData eventData, float scaleMultiplier)
    {
        for (int i = 0; i < ScaleButtonList.Count; i++)
        {
            if (((i * 0.25f) + 1) != scaleMultiplier)
            {
                ScaleButtonList[i].BackColor = new Color(0, 0, 0, 0.5f);
            }
            else
            {
                ScaleButtonList[i].BackColor = new Color(1, 0.5f, 0, 0.5f);
            }
        }
        // The new scale is applied after the buttons are recoloured, in the same click.
        MainManager.UIScaleManager.Set(scaleMultiplier);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Only hides the panel; its controls and their subscriptions stay in place for the next Open.
    /// </summary>
    public void Close()
    {
        OptionsMenu.SetActive(false);
    }

    /// <summary>
    /// Deactivating first means SetActive(true) always switches the panel from inactive to active,
    /// even when it is already showing.
    /// </summary>
    public void Open()
    {
        Close();
        OptionsMenu.SetActive(true);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Builds a labelled row for a group of toggles: a vertical section, a header inside it with an
    /// optional tooltip, and a horizontal bank below the header. It returns the bank, which is
    /// where the caller adds its toggles.
    /// </summary>
    private GameObject AddToggleBankWithHeader(GameObject container, string header, string headerTooltip = null)
    {
        GameObject section = AddSection(container, header);
        AddHeader(section, header, headerTooltip);
        return AddToggleBank(section, header);
    }

    /// <summary>
    /// Creates a vertical, top-left container with 8 units of horizontal padding. The given name
    /// labels both the object and, through the callers, the header text.
    /// </summary>
    private GameObject AddSection(GameObject container, string name)
    {
        GameObject section = UIFactory.CreateEmpty($"{name} - Toggle Bank", container);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(section, null, TextAnchor.UpperLeft).SetConcise(new RectOffset(8, 8, 0, 0), TextAnchor.UpperLeft, true, true);

        return section;
    }

    /// <summary>
    /// Adds a left-aligned label. The tooltip is attached to the label's container object only when
    /// tooltip text is supplied.
    /// </summary>
    private TextRenderer AddHeader(GameObject container, string header, string tooltip = null)
    {
        TextRenderer renderer = TextRenderer.CreateWithinContainer(container);
        renderer.ContainerLayoutElement.SetConcise(300, 0, 0, 24);
        renderer.InitializeTextRenderer(text: LazyText.Get(header), textType: TextType.Label, alignment: TextAlignmentOptions.Left);

        if (tooltip != null)
        {
            TooltipController.SetTooltipText(renderer.ContainerObject, LazyText.Get(tooltip));
        }

        return renderer;
    }

    /// <summary>
    /// Creates a horizontal row that does not control its children's height, so each toggle keeps
    /// the height set in AddToggle.
    /// </summary>
    private GameObject AddToggleBank(GameObject container, string name)
    {
        GameObject toggleBank = UIFactory.CreateEmpty($"Toggle Bank - {name}", container);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(toggleBank, null, TextAnchor.UpperLeft).SetConcise(childControlHeight: false, spacing: 0);

        return toggleBank;
    }

    /// <summary>
    /// Creates a toggle with the given width and a height of 24, light grey text, and an optional
    /// tooltip. It reads the toggle's existing LayoutElement instead of adding a new one.
    /// </summary>
    private ToggleController AddToggle(GameObject container, string name, float width, string tooltip = null)
    {
        ToggleController toggle = ToggleController.Create(container);
        toggle.GetComponent<LayoutElement>().SetConcise(width, 24);
        toggle.SetText(LazyText.Get(name));
        toggle.SetTextColor(new Color(0.9f, 0.9f, 0.9f));
        toggle.RestyleMenu();
        if (tooltip != null)
        {
            TooltipController.SetTooltipText(toggle.gameObject, LazyText.Get(tooltip));
        }
        return toggle;
    }

    #endregion
}
