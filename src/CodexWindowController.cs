/*
 * Runs the codex help window: a fixed-width topic list on the left and a scrollable pane on the
 * right holding an image above rich text. Topic IDs come once, statically, from parameter keys
 * shaped like "Link.<id>.Title" and are ordered by their localized titles. NavigateTo is the hub.
 * It records CurrentIndex, renders the topic body and see-also links, sizes the image, sets the
 * window title, and reloads the list so the row matching CurrentIndex is highlighted. Row clicks
 * call back into NavigateTo. Awake builds the views, and InitializeCodexWindowController must then
 * run before any navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;

internal class CodexWindowController : TopLevelWindowController, IListViewController
{
    #region CONSTANTS
    private const float ListWidth = 200;
    private static readonly Vector2 Size = new Vector2(850, 720);
    private static readonly Vector2 CellSize = new Vector2(180, 24);
    #endregion
    #region LISTS
    /// <summary>
    /// The regex capture group turns a key like "Link.ships.Title" into "ships". The list is static
    /// and shared by every window instance.
    /// </summary>
    private static readonly List<string> TopicList = Parameters.GetKeySubstringList("Link[.](.*)[.]Title").ToList();
    #endregion
    #region FIELDS
    private ListViewController TopicListView;
    private ScrollViewController ScrollTextView;
    private TextRenderer TextRenderer;
    private Image Image;
    private LayoutElement ImageLayoutElement;
    #endregion
    /// <summary>
    /// -1 means no topic is selected, so no row is highlighted.
    /// </summary>
    int CurrentIndex = -1;

    static CodexWindowController()
    {
        // Builds localized titles index for index with TopicList and passes both lists to the
        // sort. The sort keys are the titles, not the IDs.
        using (PooledList<string> orderedNames = PooledList<string>.Get(TopicList.Count))
        {
            for (int i = 0; i < TopicList.Count; i++)
            {
                orderedNames.Add(Parameters.GetString("Link." + TopicList[i].ToLower() + ".Title"));
            }
            Sorting.QuickSort<string, string>(orderedNames, TopicList);
        }
    }

    #region TOOLTIPS
    /// <summary>
    /// Returns null for IDs not in TopicList. Otherwise it picks the template with or without a
    /// see-also section, depending on whether GetSeeAlso found any.
    /// </summary>
    public static string GetTopicTooltipText(string topicID, bool canClick = true)
    {
        string result = null;
        if (TopicList.Contains(topicID))
        {
            string title = Parameters.GetString($"Link.{topicID.ToLower()}.Title");
            string text = Parameters.GetString($"Link.{topicID.ToLower()}.Text");
            string seeAlso = GetSeeAlso(topicID);
            if (seeAlso == null)
                result = Parameters.GetString("Codex.HelpTopicTooltipText").Format("Title", title, "Text", text);
            else
                result = Parameters.GetString("Codex.HelpTopicTooltipText.HasSeeAlso").Format("Title", title, "Text", text, "SeeAlso", seeAlso);
        }
        return result;
    }

    /// <summary>
    /// The SeeAlso value is a semicolon-separated list of topic IDs. For example, "fleets;trade"
    /// becomes two links, each showing that topic's title, joined as a series phrase and inserted
    /// into the localized "Codex.SeeAlso" sentence. Returns null when the key has no value.
    /// </summary>
    private static string GetSeeAlso(string topicID)
    {
        if (Parameters.IsKeyPresentWithValue($"Link.{topicID.ToLower()}.SeeAlso"))
        {
            string value = Parameters.GetInvariant($"Link.{topicID.ToLower()}.SeeAlso");
            string[] allSeeAlso = value.Split(';');
            List<string> seeAlsoTopicLinks = new List<string>();
            for (int i = 0; i < allSeeAlso.Length; i++)
            {
                seeAlsoTopicLinks.Add($"<link=\"{allSeeAlso[i]}\">{Parameters.GetString($"Link.{allSeeAlso[i]}.Title")}</link>");
            }
            return Parameters.GetString("Codex.SeeAlso").Format("SeeAlsoList", ExtraText.CreateSeriesSentencePart(seeAlsoTopicLinks));
        }
        return null;
    }
    #endregion

    #region LIFECYCLE
    /// <summary>
    /// Creates the list and scroll views here. Initializing them needs the GameManager, which only
    /// arrives later in InitializeCodexWindowController.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        IsDarkBackground = true;

        TopicListView = ListViewController.Create(Content);
        ScrollTextView = ScrollViewController.Create(Content);

        // A transparent background and border let the window's own dark background show through
        // the text pane.
        ScrollTextView.SetBackgroundColor(new Color(0, 0, 0, 0));
        ScrollTextView.SetBorderColor(new Color(0, 0, 0, 0));
        ColorBlock scrollColorBlock = new ColorBlock()
        {
            normalColor        = ColorLibrary.UIHighlightedDarker.ToColor(),
            highlightedColor   = ColorLibrary.UIHighlightedDarker.ToColor(),
            pressedColor       = ColorLibrary.UIHighlightedDarker.ToColor().Darken(0.5f),
            disabledColor      = ColorLibrary.Disabled.ToColor(),
            colorMultiplier    = 1f
        };
        ScrollTextView.SetScrollBarColors(scrollColorBlock, new Color(0, 0, 0, 1));

        // Anchors the container along the top edge with a top-left pivot, so it grows downward
        // from the top of the scroll view.
        GameObject textContainer = UIFactory.CreateEmpty("Content", null);
        ((RectTransform)textContainer.transform).anchorMin = new Vector2(0, 1);
        ((RectTransform)textContainer.transform).anchorMax = new Vector2(1, 1);
        ((RectTransform)textContainer.transform).pivot = new Vector2(0, 1);
        ((RectTransform)textContainer.transform).offsetMin = new Vector2(0, 0);
        ((RectTransform)textContainer.transform).offsetMax = new Vector2(0, 0);
        // The vertical layout stacks the image above the text. It is created first, so it sits on
        // top.
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(textContainer, new RectOffset(6, 6, 6, 6), TextAnchor.UpperLeft, true, true);

        Image             = UIFactory.CreateWithComponent<Image>("Image", textContainer);
        ImageLayoutElement = Image.gameObject.AddComponent<LayoutElement>();

        TextRenderer = UIFactory.CreateWithComponent<TextRenderer>(textContainer);
        ScrollTextView.SetContents(textContainer);
        UIFactory.SetCustomStretch(textContainer, 0, 0, 1, 1);
        // The preferred-size vertical fit makes the container as tall as its image plus text,
        // which gives the scroll view something to scroll.
        UIFactory.AddContentSizeFitter(textContainer, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        UIFactory.SetSize(gameObject, Size);
    }

    /// <summary>
    /// Opens on the "codex" home topic once the renderer and list have their controller set.
    /// </summary>
    public void InitializeCodexWindowController(GameManager gameManager)
    {
        InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, false);

        TextRenderer.InitializeTextRenderer(GameManager, TextType.ActivesheetSubText, TextAlignmentOptions.TopLeft, null, TextLinkMode.Active);
        TopicListView.InitializeListViewController(this);

        NavigateTo("codex");
    }

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        // The list takes a fixed 200-unit strip at full height, and the text pane fills the rest
        // after one spacing gap. For example, with content width 830 and spacing 10, the pane
        // starts at x=210 and is 620 wide.
        Rect listViewRect = new Rect(0, 0, ListWidth, ContentSize.y);
        UIFactory.SetPositionInFixedParent(TopicListView.gameObject, listViewRect);
        Rect scrollRect = new Rect(listViewRect.xMax + StandardSpacing.x, 0, ContentSize.x - listViewRect.xMax - StandardSpacing.x, ContentSize.y);
        UIFactory.SetPositionInFixedParent(ScrollTextView.gameObject, scrollRect);
    }
    #endregion

    #region LIST FUNCTIONS
    int IListViewController.GetNumItems()
    {
        return TopicList.Count;
    }

    Vector2 IListViewController.GetCellSize()
    {
        return CellSize;
    }

    string IListViewController.GetCellType(int index)
    {
        return "Default";
    }

    ExtendedBehaviour IListViewController.CreateCell(string cellType)
    {
        // Cells come from the global object pool, and DestroyCell hands them back to it, so a row
        // instance may be reused for different topics.
        return MainManager.GlobalObjectPool.Get<TopicListRowItem>();
    }

    /// <summary>
    /// Rebinds a reused row to the topic at this index. It is highlighted only when the index
    /// equals CurrentIndex.
    /// </summary>
    void IListViewController.UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as TopicListRowItem).InitializeTopicListRowItem(GameManager, this, TopicList[index], index == CurrentIndex);
    }

    void IListViewController.DestroyCell(ExtendedBehaviour cell)
    {
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }
    #endregion

    #region FUNCTIONS
    /// <summary>
    /// Same as NavigateTo, but also plays the button click sound.
    /// </summary>
    public void NavigateToLoud(string topicID)
    {
        NavigateTo(topicID);
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
    }
    /// <summary>
    /// Shows the window before checking the topic, so the window opens even for an unknown ID.
    /// </summary>
    public void NavigateTo(string topicID)
    {
        GameManager.TopLevelWindowsManager.Show(this);
        CurrentIndex = TopicList.IndexOf(topicID);
        // An unknown ID falls back to "codex". If "codex" itself is missing, the last branch only
        // sets the title and reloads the list instead of recursing again.
        if (CurrentIndex != -1)
        {
            LazyText text = LazyText.Get(Parameters.GetString($"Link.{topicID}.Text"));
            if (Parameters.IsKeyPresentWithValue($"Link.{topicID}.SeeAlso"))
                text.Append($"{Environment.NewLine}{Environment.NewLine}").Append(GetSeeAlso(topicID));
            TextRenderer.SetText(text);
            // Each navigation starts the pane scrolled to the top, whatever the previous topic's
            // scroll position was.
            ScrollTextView.SetPositionTopLeft();
            string imageParamID = $"Link.{topicID}.Image";
            if (Parameters.IsKeyPresentWithValue(imageParamID))
            {
                Image.sprite = MainManager.ResourceManager.GetImage(Parameters.GetInvariant(imageParamID));
                // Caps the width at 610 and scales the height to keep the aspect ratio. A 1220×400
                // sprite becomes 610×200, while a 300×150 sprite stays unchanged.
                float x = Math.Min(610, Image.sprite.rect.width);
                float y = Image.sprite.rect.height * (x / Image.sprite.rect.width);
                ImageLayoutElement.SetConcise(x, y, x, y, x, y);
            }
            else
                ImageLayoutElement.SetConcise(0, 0, 0, 0, 0, 0);

            // The home topic uses the plain window title; other topics insert their own title into
            // a template.
            if (topicID == "codex")
                SetTitle(Parameters.GetString("Codex.WindowTitle"));
            else
                SetTitle(Parameters.GetString("Codex.WindowTitle.Topic").Format("Title", Parameters.GetString($"Link.{topicID}.Title")));
            // Reloading re-runs UpdateCell for the visible rows so the highlight follows the new
            // CurrentIndex.
            TopicListView.ReloadData();
        }
        else if (topicID != "codex")
            NavigateTo("codex");
        else
        {
            SetTitle(Parameters.GetString("Codex.WindowTitle"));
            TopicListView.ReloadData();
        }
    }
    public void Open()
    {
        NavigateTo("codex");
    }
    #endregion

    #region RENDERER
    /// <summary>
    /// A pooled row: Awake builds its renderer and click handler once, and
    /// InitializeTopicListRowItem rebinds it to a topic on each reuse.
    /// </summary>
    private class TopicListRowItem : PooledBehaviour
    {
        private TextRenderer TextRenderer;

        private CodexWindowController ParentController;
        private string TopicID;

        private void Awake()
        {
            name = "Topic Row";

            gameObject.GetAddComponent<RectTransform>();

            TextRenderer = global::TextRenderer.CreateWithinContainer(gameObject, new Color(0, 0, 0, 0));
            UIFactory.SetCustomStretch(TextRenderer.ContainerObject, 0, 0, 1, 1);
            // The handler is subscribed only once, in Awake, so pooled reuse does not stack
            // handlers. It reads TopicID, which each initialization replaces.
            TextRenderer.ContainerObject.AddComponent<PointerClickHandler>().PointerClicked += TopicListRowItem_PointerClicked;
            UIFactory.SetSize(gameObject, CellSize);
        }

        public void InitializeTopicListRowItem(GameManager gameManager, CodexWindowController parentController, string topicID, bool isSelected)
        {
            ParentController = parentController;
            TopicID         = topicID;
            // Setting the colour in both cases clears a highlight left over from a row's previous
            // use.
            TextRenderer.ContainerObject.GetAddComponent<Image>().color = isSelected ? ColorLibrary.UIHighlighted.ToColor().SetAlpha(0.5f) : new Color(0, 0, 0, 0);

            // With links inactive, the row text is plain, and a click anywhere on the row goes
            // through the pointer handler instead.
            TextRenderer.InitializeTextRenderer(gameManager, TextType.SmallUITextCenter, TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString($"Link.{topicID}.Title")), TextLinkMode.Inactive);
        }

        private void TopicListRowItem_PointerClicked(object sender, PointerEventData eventData)
        {
            MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
            ParentController.NavigateTo(TopicID);
        }
    }
    #endregion
}
