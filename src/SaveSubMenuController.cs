/*
 * Shows the result of a save request in a small panel with a message and an OK button, and runs
 * the save itself as a coroutine. Save decides between the two paths: if the game cannot be saved,
 * the panel shows an invalid message. Otherwise SaveGame shows a "saving" overlay for one frame,
 * writes the save, and returns to the game through the stored main menu controller.
 * InitializeSaveSubMenuController must run before any other member, because it creates every
 * object the rest of the code uses.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UI = Telmetra.StarDynasties.Engine.UI;

/// <summary>
/// Controls the Save Game Menu
/// </summary>
internal class SaveSubMenuController : SubMenuController
{
    /// <summary>
    /// Initializes all elements in the save sub menu
    /// </summary>
    /// <param name="menuContainer">Container for Sub Menu</param>
    public void InitializeSaveSubMenuController(MainMenuController mainMenuController, GameObject menuContainer)
    {
        // Stored because the OK handler and the coroutine both need it to call BackToGame.
        MainMenuController = mainMenuController;
        float menuWidth = 340f;
        SaveMenu = UIFactory.CreateEmpty("Save Menu", menuContainer);
        SaveMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
        SaveMenu.AddComponent<LayoutElement>().SetConcise(preferredWidth: menuWidth);
        SaveMenu.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true, 0f);

        GameObject gameSettingsMenuContainer = UIFactory.CreateEmpty("Game Settings Menu Contents", SaveMenu);
        gameSettingsMenuContainer.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true, 8f);
        gameSettingsMenuContainer.AddContentSizeFitter(ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        SaveMessage = TextRenderer.CreateWithinContainer(gameSettingsMenuContainer);
        SaveMessage.InitializeTextRenderer(textType: UI.TextType.Heading, alignment: TMPro.TextAlignmentOptions.Center);
        SaveMessage.ContainerLayoutElement.SetConcise(300f, preferredHeight: 64f);

        OKButton = MainMenuController.AddButton(gameSettingsMenuContainer, Parameters.GetString("Menu.General.OKButton"));
        OKButton.Clicked += OkButton_Clicked;

        // The overlay is parented to the canvas rather than to SaveMenu, so its visibility does
        // not depend on whether the save panel is active.
        SavingGameMessageObject = UIFactory.CreateEmpty("Saving Message", this.MainMenuController.Canvas.gameObject);
        SavingGameMessageObject.AddComponent<Image>().SetConcise(new Color(0, 0, 0, 0.5f), null, null, Image.Type.Simple);
        var SavingGameMessageTR = TextRenderer.CreateWithinContainer(SavingGameMessageObject);
        SavingGameMessageTR.InitializeTextRenderer(text: LazyText.Get(Parameters.GetString("Menu.SavingGameMessage")), textType: UI.TextType.Subtitle, alignment: TMPro.TextAlignmentOptions.Center);
        SavingGameMessageObject.SetCustomStretch(new Rect(0f, 0f, 100f, 100f), new Rect(0f, 40f, 100f, 20f));
        SavingGameMessageTR.ContainerObject.SetCustomStretch(0f, 0f, 1f, 1f);
        SavingGameMessageObject.SetActive(false);

        // The panel starts hidden; only Save or SaveGame shows it.
        Close();
    }

    /// <summary>
    /// OK Button click event handler - Cancels the Save menu
    /// </summary>
    /// <param name="sender">OK Button</param>
    /// <param name="eventData">Mouse eventData</param>
    private void OkButton_Clicked(object sender, PointerEventData eventData)
    {
        // The OK button only appears after a failed save check or after SaveGame, and either way
        // it dismisses the panel and resumes play.
        Close();
        MainMenuController.BackToGame();
    }

    /// <summary>
    /// Close the Save Sub Menu
    /// </summary>
    public void Close()
    {
        SaveMenu.SetActive(false);
    }

    /// <summary>
    /// Saves the game
    /// </summary>
    /// <param name="gameManager">Manager of the game to save</param>
    public void Save(GameManager gameManager)
    {
        // The panel is hidden first, so the overlay is shown without it during a save; it is shown
        // again only in the invalid branch.
        Close();
        if (gameManager.Game.CanSave())
        {
            // Unity only starts coroutines on an active GameObject, so this component's object
            // must be active when Save is called.
            StartCoroutine(SaveGame(gameManager));
        }
        else
        {
            SaveMessage.SetText(LazyText.Get(Parameters.GetString("Menu.SavingGameMessage.Invalid")));
            SaveMenu.SetActive(true);
        }
    }

    private IEnumerator SaveGame(GameManager gameManager)
    {
        SavingGameMessageObject.SetActive(true);
        // Yielding once lets a frame pass with the overlay active. The overlay is then hidden
        // again before the save call.
        yield return null;
        SavingGameMessageObject.SetActive(false);

        MainManager.ResourceManager.SaveFileManager.Save(gameManager.Game);
        SaveMessage.SetText(LazyText.Get(Parameters.GetString("Menu.GameSavedMessage")));
        OKButton.gameObject.SetActive(true);
        SaveMenu.SetActive(true);

        // The panel shown just above is hidden again in the same step, and control returns to the
        // game right after the save.
        Close();
        MainMenuController.BackToGame();
    }

    /// <summary>
    /// Save sub menu root GameObject
    /// </summary>
    private GameObject SaveMenu;

    private MainMenuController MainMenuController;
    private TextRenderer SaveMessage;
    private ButtonController OKButton;
    private GameObject SavingGameMessageObject;
}
