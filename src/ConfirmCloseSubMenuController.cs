/*
 * Provides a reusable yes/no confirmation panel. InitializeConfirmCloseSubMenuController builds a
 * bordered panel with a title, a body and Yes/No buttons, then hides it. Open must be called after
 * that: it fills in the texts, stores the callbacks and shows the panel. Yes runs the stored
 * confirm action, closing the panel first only if asked to. No always closes the panel and then
 * runs the optional cancel action. Only one set of callbacks is held, and each Open replaces the
 * previous set.
 */
using System;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class ConfirmCloseSubMenuController : SubMenuController
{
    /// <summary>
    /// The Unity object for the confirmation panel.
    /// </summary>
    private GameObject SubMenuPanel;

    /// <summary>
    /// The action to perform if the player confirms.
    /// </summary>
    private Action ConfirmedAction;
    /// <summary>
    /// This may be null; NoButton_Clicked checks it before calling.
    /// </summary>
    private Action CancelledAction;

    /// <summary>
    /// When false, Yes leaves the panel visible and the confirmed action decides what happens to
    /// it.
    /// </summary>
    private bool CloseMenuOnClose;

    private TextRenderer Title;
    private TextRenderer Body;

    /// <summary>
    /// Initializes the confirmation Sub Menu. Called by the Factory <see cref="SubMenuControllerFactory"/>.
    /// </summary>
    /// <param name="menuContainer">The container holding the <see cref="ConfirmCloseSubMenuController"/>.</param>
    public void InitializeConfirmCloseSubMenuController(GameObject menuContainer)
    {
        // Create Menu
        SubMenuPanel = UIFactory.CreateEmpty("Confirm Close Game Panel", menuContainer);
        // Gives the panel the same black sliced-border look as the other menu panels.
        SubMenuPanel.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
        SubMenuPanel.AddComponent<LayoutElement>().SetConcise(0, 0, 340, 0, 0, 0);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(SubMenuPanel, null, TextAnchor.MiddleCenter, true, true, true, true);

        // Create panel content
        GameObject panelContents = UIFactory.CreateEmpty("Confirm Close Game Panel Contents", SubMenuPanel);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(panelContents, null, TextAnchor.MiddleCenter, true, true, true, true, 8);
        UIFactory.AddContentSizeFitter(panelContents);

        Title = TextRenderer.CreateWithinContainer(panelContents);
        Title.InitializeTextRenderer(null, TextType.TitleLarge, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("Menu.ConfirmCloseSubMenu.DefaultTitle")), TextLinkMode.Inactive);
        Title.ContainerLayoutElement.SetConcise(300, 0, 0, 24);

        // The body's container is tinted at half-alpha black, which sets the message apart from
        // the title.
        Body = TextRenderer.CreateWithinContainer(panelContents, new Color(0f, 0f, 0f, 0.5f));
        Body.InitializeTextRenderer(null, TextType.NormalLarge, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("Menu.ConfirmCloseSubMenu.DefaultBody")), TextLinkMode.Inactive);
        Body.ContainerLayoutElement.SetConcise(300, 0, 0, 128);
        // The body gets 24 units of margin on every side within its 300-wide, 128-high element.
        Body.margin = new Vector4(24, 24, 24, 24);

        // Yes / No
        GameObject buttonsRow = UIFactory.CreateEmpty("Buttons Row", panelContents);
        buttonsRow.AddComponent<LayoutElement>().SetConcise(0, 36, 0, 0, 0, 0);
        // RectOffset(8, 8, 0, 0) pads 8 units on the left and right. The 16 is the gap between the
        // two buttons, which stretch to share the 36-unit-high row.
        buttonsRow.AddComponent<HorizontalLayoutGroup>().SetConcise(new RectOffset(8, 8, 0, 0), TextAnchor.UpperLeft, true, true, true, true, 16);

        TextStyledButtonController yesButton = UIFactory.CreateWithComponent<TextStyledButtonController>(buttonsRow);
        // Both buttons use the same orange highlight as the other menu controls.
        yesButton.HighlightColor = new Color(1f, 0.5f, 0f, 1f);
        yesButton.Text = Parameters.GetString("UI.Button.YesConfirm");
        yesButton.Clicked += YesButton_Clicked;

        TextStyledButtonController noButton = UIFactory.CreateWithComponent<TextStyledButtonController>(buttonsRow);
        noButton.HighlightColor = new Color(1f, 0.5f, 0f, 1f);
        noButton.Text = Parameters.GetString("UI.Button.NoAbort");
        noButton.Clicked += NoButton_Clicked;

        // First select
        Close();
    }

    /// <summary>
    /// Raised when the Yes button is clicked.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventData"></param>
    private void YesButton_Clicked(object sender, PointerEventData eventData)
    {
        // Closing before the action lets the action call Open again without being hidden
        // afterwards. ConfirmedAction is called without a null check, so Open needs a non-null
        // action.
        if(CloseMenuOnClose)
        {
            Close();
        }
        ConfirmedAction();
    }

    /// <summary>
    /// Raised when the No button is clicked.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventData"></param>
    private void NoButton_Clicked(object sender, PointerEventData eventData)
    {
        // No closes the panel whatever CloseMenuOnClose holds, then runs the cancel action if one
        // was given.
        Close();
        if(CancelledAction != null)
        {
            CancelledAction();
        }
    }

    /// <summary>
    /// Closes the menu.
    /// </summary>
    public void Close()
    {
        // Close only hides the panel; the stored callbacks and texts stay until the next Open
        // replaces them.
        SubMenuPanel.SetActive(false);
    }

    /// <summary>
    /// Open resets every setting on each call. For example, Open(a) after Open(b, false, c, t, x)
    /// restores the default title and body, sets CloseMenuOnClose back to true and drops c.
    /// </summary>
    public void Open(Action confirmedAction, bool closeMenuOnClose = true, Action cancelledAction = null, LazyText title = null, LazyText body = null)
    {
        // Passed parameters
        Title.SetText(title == null ? LazyText.Get(Parameters.GetString("Menu.ConfirmCloseSubMenu.DefaultTitle")) : title);
        Body.SetText(body == null ? LazyText.Get(Parameters.GetString("Menu.ConfirmCloseSubMenu.DefaultBody")) : body);
        ConfirmedAction = confirmedAction;
        CloseMenuOnClose = closeMenuOnClose;
        CancelledAction = cancelledAction;

        // Open Menu
        SubMenuPanel.SetActive(true);
    }
}
