/*
 * Reads a plain-text release notes file once per process and splits it into two parallel static
 * lists of version labels and note texts. It then builds two panels: a chooser with one button per
 * version, and a viewer that shows the chosen entry's text in a scroll view. Entry 0 is always
 * labelled with the running build's version and holds all text before the "Earlier Versions"
 * marker. Each later entry comes from a version header in the file, and its body runs up to the
 * next "----". The viewer panel is filled only by LogButton_Clicked, which both the version
 * buttons and OpenLast call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Engine = Telmetra.StarDynasties.Engine;
using UI = Telmetra.StarDynasties.Engine.UI;

internal class ReleaseNotesSubMenuController : SubMenuController
{
    /// <summary>
    /// Any failure here (a missing file) is swallowed, leaving the lists empty; the menu then shows
    /// no buttons.
    /// </summary>
    static ReleaseNotesSubMenuController()
    {
        try
        {
            string releaseNotes;
            using (StreamReader sr = new StreamReader(@"Config/releasenotes.txt"))
            {
                releaseNotes = sr.ReadToEnd();
            }
            // IndexOf returns -1 when the marker is absent; then the whole file belongs to the
            // current version.
            int nextStart = releaseNotes.IndexOf("Earlier Versions");

            // Get latest version
            Engine.Version version = new Engine.Version(Main.Version.ProductVersion, Main.Version.MajorVersion, Main.Version.MinorVersion, Main.Version.PatchVersion, Main.Version.BuildSuffix, string.Empty);
            // Adding the current build first is what makes index 0 mean "latest" for OpenLast.
            ChangeLogVersionList.Add(version.ToString());
            // Each entry's text is prefixed with two line breaks, so the notes start below the top
            // edge of the text area.
            ChangeLogContentList.Add(Environment.NewLine + Environment.NewLine + releaseNotes.Substring(0, nextStart < 0 ? releaseNotes.Length : nextStart));

            // Get other versions
            var matches = Regex.Matches(releaseNotes, @"\n([0-9]+[.][0-9]+[.][0-9]+[.][0-9]+[^\s]*)[\s]*(.*?)----", RegexOptions.Singleline);
            for (int i = 0; i < matches.Count; i++)
            {
                ChangeLogVersionList.Add(matches[i].Groups[1].Value);
                ChangeLogContentList.Add(Environment.NewLine + Environment.NewLine + matches[i].Groups[2].Value);
            }
        }
        catch
        {
            // Do nothing
        }
    }

    public void InitializeReleaseNotesSubMenuController(GameObject menu, MainMenuController mainMenuController)
    {
        // The chooser is a 340-wide black bordered panel holding a title, a 500-high scroll view
        // and the version buttons.
        ChooseLogMenu = UIFactory.CreateEmpty("Choose Release Notes Sub Menu", menu);
        ChooseLogMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
        ChooseLogMenu.AddComponent<LayoutElement>().SetConcise(preferredWidth: 340f);
        ChooseLogMenu.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true, 0f);

        var chooseLogContainer = UIFactory.CreateEmpty("Choose Release Notes Menu Contents", ChooseLogMenu);
        chooseLogContainer.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.UpperLeft, true, true, true, true, 0f);
        chooseLogContainer.AddContentSizeFitter(ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        var titleTR = TextRenderer.CreateWithinContainer(chooseLogContainer);
        titleTR.InitializeTextRenderer(text: LazyText.Get(Parameters.GetString("Menu.ReleaseNotesSubMenu.ChooseVersion.Title")), textType: UI.TextType.Title, alignment: TMPro.TextAlignmentOptions.Center);
        titleTR.ContainerLayoutElement.SetConcise(preferredHeight: 32f);

        ChooseLogScrollView = ScrollViewController.Create(chooseLogContainer);
        ChooseLogScrollView.SetBorderColor(new Color(0f, 0f, 0f, 0f));
        ColorBlock controlColor = new ColorBlock()
        {
            normalColor = new Color(1.0f, 0.5f, 0.0f, 0.5f),
            highlightedColor = new Color(1.0f, 0.5f, 0.0f, 0.5f),
            pressedColor = new Color(1.0f, 0.5f, 0.0f, 0.25f),
            disabledColor = new Color(0.0f, 0.0f, 0.0f, 0.25f),
            colorMultiplier = 1.0f,
        };

        ChooseLogScrollView.gameObject.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        ChooseLogScrollView.SetScrollBarColors(controlColor, new Color(1f, 0.5f, 0.5f, 0.2f));
        UIFactory.AddLayoutElement(ChooseLogScrollView.gameObject, preferredHeight: 500f);

        // The button list gets no parent here; SetContents at the end of the loop places it inside
        // the scroll view.
        GameObject childContainer = UIFactory.CreateEmpty("Loadable Logs");
        childContainer.AddContentSizeFitter(ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.PreferredSize);
        childContainer.AddLayoutGroup<VerticalLayoutGroup>(new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, false, true, true, 4f);

        for (int i = 0; i < ChangeLogVersionList.Count; i++)
        {
            // A for loop shares a single variable across all iterations, so a lambda that captured
            // i would see its final value (the list count) on every click. Copying it into temp
            // gives each button its own index.
            int temp = i;

            var buttonContainer = UIFactory.CreateEmpty("Button Wrapper", childContainer);
            buttonContainer.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.UpperLeft, true, true, true, true, 0f);

            ButtonController logButton = MainMenuController.AddButton(buttonContainer, ChangeLogVersionList[i]);
            // Each button is fixed at 318 by 32, which fits inside the 340-wide chooser once the
            // 2-unit padding on each side is taken off.
            logButton.GetComponent<LayoutElement>().SetConcise(318, 32, 318, 32, 0, 0);
            logButton.Clicked += (o, e) => { LogButton_Clicked(temp); };
        }
        ChooseLogScrollView.SetContents(childContainer);


        // Release Notes
        SubMenu = UIFactory.CreateEmpty("Release Notes Sub Menu", menu);
        SubMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
        SubMenu.AddComponent<LayoutElement>().SetConcise(preferredWidth: 680f);
        SubMenu.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true, 0f);

        var letContainer = UIFactory.CreateEmpty("Release Notes Menu Contents", SubMenu);
        letContainer.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.UpperLeft, true, true, true, true, 0f);
        letContainer.AddContentSizeFitter(ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        SubMenuTitle = TextRenderer.CreateWithinContainer(letContainer);
        // This title uses the running build's version, but LogButton_Clicked replaces it with the
        // chosen entry's label before the panel is shown.
        SubMenuTitle.InitializeTextRenderer(text: LazyText.Get(string.Format(Parameters.GetString("Menu.ReleaseNotesSubMenu.ReleaseNotes.Title"), Main.Version.ToString())), textType: UI.TextType.Title, alignment: TMPro.TextAlignmentOptions.Center);
        SubMenuTitle.ContainerLayoutElement.SetConcise(preferredHeight: 32f);

        ReleaseNoteScrollView = ScrollViewController.Create(letContainer);
        ReleaseNoteScrollView.SetBorderColor(new Color(0f, 0f, 0f, 0f));
        ReleaseNoteScrollView.SetScrollBarColors(controlColor, new Color(1f, 0.5f, 0.5f, 0.2f));
        ReleaseNoteScrollView.gameObject.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);

        var scrollViewLayout = ReleaseNoteScrollView.gameObject.AddComponent<LayoutElement>();
        scrollViewLayout.preferredHeight = 500;
        scrollViewLayout.flexibleWidth = 1000;
        scrollViewLayout.flexibleHeight = 1000;

        // Anchors (0,1)-(1,1) with a top-left pivot stretch the content across the width and pin
        // it to the top. The size fitter added below then lets it grow downward as text is added.
        GameObject lnContents = UIFactory.CreateEmpty("Content");
        ((RectTransform)lnContents.transform).anchorMin = new Vector2(0f, 1f);
        ((RectTransform)lnContents.transform).anchorMax = new Vector2(1f, 1f);
        ((RectTransform)lnContents.transform).pivot = new Vector2(0f, 1f);
        ((RectTransform)lnContents.transform).offsetMin = new Vector2(0f, 0f);
        ((RectTransform)lnContents.transform).offsetMax = new Vector2(0f, 0f);
        lnContents.AddLayoutGroup<VerticalLayoutGroup>(new RectOffset(4, 4, 4, 4), TextAnchor.UpperLeft, true, true, true, true, 0f);

        ReleaseNotesText = UIFactory.CreateWithComponent<TextRenderer>(lnContents);
        ReleaseNotesText.margin = new Vector4(8, 8, 8, 8);
        ReleaseNotesText.InitializeTextRenderer(textType: UI.TextType.Message);

        ReleaseNoteScrollView.SetContents(lnContents);
        lnContents.SetCustomStretch(0f, 0f, 1f, 1f);
        lnContents.AddContentSizeFitter(ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        ButtonController closeButton = MainMenuController.AddButton(letContainer, Parameters.GetString("Menu.General.CloseButton"));
        closeButton.Clicked += CloseButton_Clicked;

        // Both panels are built active and are hidden here, so nothing shows until Open or
        // OpenLast is called.
        Close();
    }

    /// <summary>
    /// Index must be valid in both lists, which line up one-to-one. The method shows the viewer
    /// without hiding the chooser, so after Open both panels are visible side by side.
    /// </summary>
    private void LogButton_Clicked(int index)
    {
        SubMenu.SetActive(true);
        SubMenuTitle.InitializeTextRenderer(text: LazyText.Get(string.Format(Parameters.GetString("Menu.ReleaseNotesSubMenu.ReleaseNotes.Title"),ChangeLogVersionList[index].ToString())), textType: UI.TextType.Title, alignment: TMPro.TextAlignmentOptions.Center);
        ReleaseNotesText.SetText(ChangeLogContentList[index]);
        // Runs after the new text is set, so the viewer does not keep the previous entry's scroll
        // offset.
        ReleaseNoteScrollView.SetPositionTopLeft();
    }

    public void Close()
    {
        ChooseLogMenu.SetActive(false);
        SubMenu.SetActive(false);
    }

    /// <summary>
    /// Closing first hides any viewer left open from an earlier visit, so only the chooser appears.
    /// </summary>
    public void Open()
    {
        Close();
        ChooseLogMenu.SetActive(true);
    }

    /// <summary>
    /// Skips the chooser and shows entry 0, the notes for the running build.
    /// </summary>
    public void OpenLast()
    {
        Close();
        LogButton_Clicked(0);
    }

    private void CloseButton_Clicked(object sender, PointerEventData eventData)
    {
        Close();
    }

    /// <summary>
    /// Static and filled by the static constructor, so every instance shares the same entries;
    /// these two lists are always appended in pairs.
    /// </summary>
    private static List<string> ChangeLogVersionList = new List<string>();
    private static List<string> ChangeLogContentList = new List<string>();
    private GameObject ChooseLogMenu;
    private GameObject SubMenu;
    private ScrollViewController ChooseLogScrollView;
    private ScrollViewController ReleaseNoteScrollView;
    private TextRenderer SubMenuTitle;
    private TextRenderer ReleaseNotesText;
}
