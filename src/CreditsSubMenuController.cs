/*
 * Builds a credits panel with a title and a scroll view holding text read from Config/credits.txt,
 * then hides it. Open shows the panel, scrolls to the top-left and records the fixed time.
 * FixedUpdate uses that time: once more than 2 seconds have passed, it lowers the vertical scroll
 * position a little each fixed step until it reaches 0. Close only hides the panel.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Time = UnityEngine.Time;

class CreditsSubMenuController : SubMenuController
{
    /// <summary>
    /// The Unity object for the Credits Menu.
    /// </summary>
    private GameObject CreditsMenu;
    private TextRenderer CreditsMenuTitle;
    private TextRenderer CreditsText;
    private ScrollViewController CreditsTextScrollView;

    /// <summary>
    /// Holds the fixed time of the latest Open; FixedUpdate measures the start delay from it, and
    /// it stays 0 until Open is called.
    /// </summary>
    private float OpenTime;

    /// <summary>
    /// Initializes the Credits Sub Menu. Called by the Factory <see cref="SubMenuControllerFactory.NewCreditsSubMenuController"/>.
    /// </summary>
    /// <param name="menuContainer">The container holding the <see cref="CreditsSubMenuController"/>.</param>
    public void InitializeCreditsSubMenuController(GameObject menuContainer, MainMenuController mainMenuController)
    {
        // Create Credits Menu
        CreditsMenu = UIFactory.CreateEmpty("Credits Sub Menu", menuContainer);
        // Uses the same black sliced-border style as the other sub menus.
        CreditsMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
        CreditsMenu.AddComponent<LayoutElement>().SetConcise(0, 0, 680, 0, 0, 0);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(CreditsMenu, null, TextAnchor.MiddleCenter, true, true, true, true);

        // Credits Sub Menu
        GameObject creditsContents = UIFactory.CreateEmpty("Credits Sub Menu Contents", CreditsMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(creditsContents, null, TextAnchor.UpperLeft, true, true, true, true);
        UIFactory.AddContentSizeFitter(creditsContents);

        CreditsMenuTitle = TextRenderer.CreateWithinContainer(creditsContents);
        CreditsMenuTitle.InitializeTextRenderer(null, TextType.TitleLarge, TextAlignmentOptions.Center, LazyText.Get(Parameters.GetString("Menu.CreditsSubMenu.Title")), TextLinkMode.Inactive);
        CreditsMenuTitle.ContainerLayoutElement.SetConcise(0, 0, 0, 32);

        // Scrollbar
        CreditsTextScrollView = ScrollViewController.Create(creditsContents);
        CreditsTextScrollView.SetBorderColor(new Color(0f, 0f, 0f, 0));
        // The scrollbar handle is half-transparent orange and stays unchanged when highlighted. It
        // fades to a quarter alpha when pressed and turns dark when disabled.
        ColorBlock colors = new ColorBlock
        {
            normalColor = new Color(1.0f, 0.5f, 0.0f, 0.5f),
            highlightedColor = new Color(1.0f, 0.5f, 0.0f, 0.5f),
            pressedColor = new Color(1.0f, 0.5f, 0.0f, 0.25f),
            disabledColor = new Color(0.0f, 0.0f, 0.0f, 0.25f),
            colorMultiplier = 1.0f
        };
        CreditsTextScrollView.SetScrollBarColors(colors, new Color(1.0f, 0.5f, 0.5f, 0.2f));
        // Gives the scroll view's own Image a half-alpha black background behind the credits text.
        CreditsTextScrollView.gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);

        LayoutElement layoutElement = CreditsTextScrollView.gameObject.AddComponent<LayoutElement>();
        // The scroll view prefers a height of 500, and its large flexible sizes let it take any
        // space the layout has left over.
        layoutElement.preferredHeight = 500;
        layoutElement.flexibleWidth = 1000;
        layoutElement.flexibleHeight = 1000;

        // Scroll View Content
        GameObject creditsView = UIFactory.CreateEmpty("Content");
        RectTransform creditsViewTransform = (RectTransform)creditsView.transform;
        // Anchoring to the top edge across the full width, with a top-left pivot, makes the
        // content grow downward from the top. Scrolling depends on that growth direction.
        creditsViewTransform.anchorMin = new Vector2(0f, 1f);
        creditsViewTransform.anchorMax = new Vector2(1f, 1f);
        creditsViewTransform.pivot = new Vector2(0f, 1f);
        creditsViewTransform.offsetMin = new Vector2(0f, 0f);
        creditsViewTransform.offsetMax = new Vector2(0f, 0f);
        // Adds 4 units of padding around the text inside the scrolled content.
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(creditsView, new RectOffset(4, 4, 4, 4), TextAnchor.UpperLeft, true, true, true, true);

        CreditsText = UIFactory.CreateWithComponent<TextRenderer>(creditsView);
        CreditsText.margin = new Vector4(8, 8, 8, 8);
        // The file is read when the menu is built; if Config/credits.txt is missing,
        // File.ReadAllText throws here and the menu is not built.
        CreditsText.InitializeTextRenderer(null, TextType.NormalMedium, TextAlignmentOptions.Top, LazyText.Get(File.ReadAllText("Config/credits.txt")), TextLinkMode.Inactive);

        // Attaching the content to the scroll view before stretching it and adding the fitter lets
        // the fitter size the content to the length of the credits text. The scroll range depends
        // on that height.
        CreditsTextScrollView.SetContents(creditsView);
        UIFactory.SetCustomStretch(creditsView, 0, 0, 1, 1);
        UIFactory.AddContentSizeFitter(creditsView);

        Close();
    }

    /// <summary>
    /// Delayed update.
    /// </summary>
    void FixedUpdate()
    {
        if ((Time.fixedTime - OpenTime) > 2) // Must be an objection from TextMeshProUGUI component that forces an update somehow at the start
        {
            // Each fixed step lowers the position by 0.001, clamped to 0 through 1. Starting from
            // 1, it takes 1000 steps to reach 0, and the position then stays there.
            CreditsTextScrollView.SetPosition(0, Math.Max(0f, Math.Min(1, CreditsTextScrollView.VerticalPosition - 0.001f)));
        }
    }

    /// <summary>
    /// Opens the menu.
    /// </summary>
    public void Open()
    {
        CreditsMenu.SetActive(true);
        // Resetting to the top-left on every Open makes the credits scroll again from the start.
        CreditsTextScrollView.SetPositionTopLeft();

        // Recording the time here restarts the 2-second wait before FixedUpdate begins scrolling.
        OpenTime = Time.fixedTime;
    }

    /// <summary>
    /// Closes the menu.
    /// </summary>
    internal void Close()
    {
        // Hiding keeps the built text and the scroll view, so a later Open shows them again
        // without rebuilding or rereading the file.
        CreditsMenu.SetActive(false);
    }
}
