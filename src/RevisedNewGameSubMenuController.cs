using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The new-game screen: one panel of the menu row holding the portrait and name, the house and
/// faction, the game settings and the starting traits, with Back and Start below them. The mods
/// menu that the game settings' Mods button opens sits beside the panel. Start hands exactly the
/// selectors' choices to MainMenuController.NewGame.
/// </summary>
internal class RevisedNewGameSubMenuController : SubMenuController
{
    private static readonly Vector2 Spacing = new Vector2(6, 4);
    private static readonly Vector2 Margin = new Vector2(8, 8);
    private const float ButtonRowHeight = 32;

    /// <summary>
    /// TraitsSelector's two columns: its 366-wide trait list, then its strength label and dropdown
    /// (181 each), with 6-unit gaps. Not read from TraitsSelector.Size, which takes its width from
    /// this class.
    /// </summary>
    private const float TraitsWidth = 366 + 6 + 181 + 6 + 181;

    /// <summary>
    /// TraitsSelector.Size.y (its list, a gap and its title), for the same reason.
    /// </summary>
    private const float TraitsHeight = 160 + 4 + 32;

    /// <summary>
    /// The portrait on the left with the house above the game settings to its right (the settings
    /// panel is as wide as the house selector); the traits across the whole width below them; Back
    /// and Start at the bottom.
    /// </summary>
    public static readonly Vector2 Size = new Vector2(
        Mathf.Max(PortraitSelector.Size.x + Spacing.x + HouseSelector.Size.x, TraitsWidth),
        ButtonRowHeight + Spacing.y + TraitsHeight + Spacing.y
            + Mathf.Max(PortraitSelector.Size.y, HouseSelector.Size.y + Spacing.y + GameSettingsSelector.Size.y));

    private MainMenuController MainMenuController;
    private GameObject NewGameMenu;
    private ModsSubMenuController ModsSubMenu;

    private PortraitSelector PortraitSelector;
    private HouseSelector HouseSelector;
    private GameSettingsSelector GameSettingsSelector;
    private TraitsSelector TraitsSelector;

    private ButtonController StartButton;

    public void InitializeRevisedNewGameSubMenuController(GameObject menu, MainMenuController mainMenuController)
    {
        MainMenuController = mainMenuController;

        NewGameMenu = UIFactory.CreateEmpty("New Game Menu", menu);
        NewGameMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite);
        NewGameMenu.AddComponent<LayoutElement>().SetConcise(preferredWidth: Size.x + Margin.x * 2);

        // The menu row stretches the panel to the screen's height; the contents hang from its top.
        // Inside them the selectors are placed by fixed rects from the bottom-left, y going up, as
        // they place their own children.
        GameObject contents = UIFactory.CreateEmpty("New Game Menu Contents", NewGameMenu);
        UIFactory.SetPositionFromTopLeft(contents, Margin.x, -Margin.y, Size.x, Size.y);

        // Created after this panel, so it sits to its right in the menu row. It must exist before
        // the game settings, which take it.
        ModsSubMenu = gameObject.AddComponent<ModsSubMenuController>();
        ModsSubMenu.InitializeModsSubMenuController(menu, mainMenuController);

        Rect buttonRowRect = new Rect(0, 0, Size.x, ButtonRowHeight);
        Rect traitsRect = new Rect(0, buttonRowRect.yMax + Spacing.y, Size.x, TraitsHeight);
        Rect portraitRect = new Rect(0, traitsRect.yMax + Spacing.y, PortraitSelector.Size.x, PortraitSelector.Size.y);
        Rect settingsRect = new Rect(portraitRect.xMax + Spacing.x, portraitRect.yMin, HouseSelector.Size.x, GameSettingsSelector.Size.y);
        Rect houseRect = new Rect(settingsRect.xMin, settingsRect.yMax + Spacing.y, HouseSelector.Size.x, HouseSelector.Size.y);

        PortraitSelector = UIFactory.CreateWithComponent<PortraitSelector>(contents);
        UIFactory.SetPositionInFixedParent(PortraitSelector.gameObject, portraitRect);
        PortraitSelector.NameChanged += PortraitSelector_NameChanged;

        HouseSelector = UIFactory.CreateWithComponent<HouseSelector>(contents);
        UIFactory.SetPositionInFixedParent(HouseSelector.gameObject, houseRect);
        HouseSelector.ColorChanged += HouseSelector_ColorChanged;
        HouseSelector.HouseOrFactionNameChanged += UpdateStartButton;

        GameSettingsSelector = UIFactory.CreateWithComponent<GameSettingsSelector>(contents);
        UIFactory.SetPositionInFixedParent(GameSettingsSelector.gameObject, settingsRect);
        GameSettingsSelector.InitializeGameSettingsSelector(mainMenuController.TooltipCanvasObject, ModsSubMenu);
        GameSettingsSelector.DifficultyChanged += GameSettingsSelector_DifficultyChanged;

        TraitsSelector = UIFactory.CreateWithComponent<TraitsSelector>(contents);
        UIFactory.SetPositionInFixedParent(TraitsSelector.gameObject, traitsRect);
        TraitsSelector.InitializeTraitsSelector(mainMenuController.TooltipCanvasObject);
        TraitsSelector.TraitsChanged += UpdateStartButton;

        GameObject buttonRow = UIFactory.CreateEmpty("Buttons", contents);
        UIFactory.SetPositionInFixedParent(buttonRow, buttonRowRect);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(buttonRow, spacing: Spacing.x);

        ButtonController backButton = MainMenuController.AddButton(buttonRow, Parameters.GetString("Main.NewGame.BackButton"));
        backButton.Clicked += BackButton_Clicked;

        StartButton = MainMenuController.AddButton(buttonRow, Parameters.GetString("Main.NewGame.StartButton"));
        StartButton.Clicked += StartButton_Clicked;

        // Start with everything hidden; Open fills the selectors.
        Close();
    }

    /// <summary>
    /// Hides the panel and the mods menu beside it.
    /// </summary>
    public void Close()
    {
        NewGameMenu.SetActive(false);
        ModsSubMenu.Close();
    }

    /// <summary>
    /// Every open starts a fresh set of choices: a random portrait and name, house colour and
    /// emblem, and traits suggested for the difficulty last chosen.
    /// </summary>
    public void Open(GameObject tooltipCanvas)
    {
        Close();
        NewGameMenu.SetActive(true);

        // The house comes first: it clears its names' edited flags, so the portrait's new name
        // then fills the house and faction names.
        HouseSelector.NewGame(tooltipCanvas);
        PortraitSelector.NewGame();
        // The portrait's costume highlight shows the house colour.
        PortraitSelector.SetHouseColor(HouseSelector.Config.HouseColorID);
        TraitsSelector.NewGame();

        UpdateStartButton();
    }

    /// <summary>
    /// The traits must obey their rules, and the character, house and faction need names.
    /// </summary>
    private bool IsValid()
    {
        return TraitsSelector.IsValid()
            && !string.IsNullOrWhiteSpace(PortraitSelector.Name)
            && !string.IsNullOrWhiteSpace(HouseSelector.HouseNameInput.Text)
            && !string.IsNullOrWhiteSpace(HouseSelector.FactionNameInput.Text);
    }

    private void UpdateStartButton()
    {
        StartButton.SetStatus(IsValid());
    }

    /// <summary>
    /// The house and faction names follow the character's last name until the player edits them.
    /// </summary>
    private void PortraitSelector_NameChanged()
    {
        string name = PortraitSelector.Name.Trim();
        HouseSelector.OnCharacterLastNameChanged(name.Substring(name.LastIndexOf(' ') + 1));
        UpdateStartButton();
    }

    private void HouseSelector_ColorChanged(int houseColorID)
    {
        PortraitSelector.SetHouseColor(houseColorID);
    }

    /// <summary>
    /// The trait budget follows the difficulty, so the points left and the validity are read
    /// again; the chosen traits stay.
    /// </summary>
    private void GameSettingsSelector_DifficultyChanged(Difficulty difficulty)
    {
        TraitsSelector.UpdateContents();
        UpdateStartButton();
    }

    private void BackButton_Clicked(object sender, PointerEventData eventData)
    {
        Close();
    }

    /// <summary>
    /// The traits are copied: with a game running, NewGame starts the new one only once the player
    /// confirms.
    /// </summary>
    private void StartButton_Clicked(object sender, PointerEventData eventData)
    {
        if (!IsValid())
        {
            return;
        }

        MainMenuController.NewGame(
            GameSettingsSelector.Difficulty,
            TraitsSelector.StartingSkill,
            false,
            HouseSelector.Config.Flag,
            HouseSelector.HouseNameInput.Text,
            HouseSelector.FactionNameInput.Text,
            HouseSelector.FactionNameGender,
            PortraitSelector.Portrait,
            PortraitSelector.Name,
            new List<IStartingTrait>(TraitsSelector.TraitList));
    }
}
