/*
 * Renders game text in a TextMeshPro UI component and makes parts of it interactive.
 * SetText(LazyText) turns each text element into rich-text markup. Elements that carry a context
 * object or sub-text get a <link> tag, and LinkedElementList records them in the same order that
 * TMP numbers its links. While the pointer is over the text, Update asks TMP which link is under
 * the mouse, and OnMouseOverLink and OnPointerClick use that index to show tooltips, mark the
 * hovered entity, set up dragging, open the codex or forward clicks. Hovered-entity events
 * re-render the source LazyText so related entities are highlighted. An optional binary search
 * shortens truncated text so it ends with an ellipsis inside a link.
 */
using Telmetra.StarDynasties.Engine.Memory;
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.FrontEnd.Logging;
using log4net;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using CharacterView = Telmetra.StarDynasties.Engine.Views.CharacterView;
using HouseView = Telmetra.StarDynasties.Engine.Views.HouseView;
using StarSystemView = Telmetra.StarDynasties.Engine.Views.StarSystemView;
using FactionView = Telmetra.StarDynasties.Engine.Views.FactionView;

/// <summary>
/// A TextMeshProUGUI subclass that handles its own pointer events and also listens for
/// hovered-entity changes from the GameManager it was initialized with.
/// </summary>
internal class TextRenderer : TextMeshProUGUI, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IHoveredEntityChangedHandler
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(TextRenderer));

    /// <summary>
    /// Built once, when the class is first initialized, with Resources.Load. SetTextType reads it
    /// through the indexer, so a TextType that is missing here throws KeyNotFoundException. Several
    /// entries load the same font asset and differ only in their numeric settings.
    /// </summary>
    internal static readonly Dictionary<TextType, FontConfig> FontConfigMap = new Dictionary<TextType, FontConfig>
    {
        { TextType.Small10Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/D3Litebitmapism_new_10rasterhinted"), 10, 13, 0) },
        { TextType.Medium13Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/EpilepsySans_new_13smoothhinted"), 13, 0, 0) },
        { TextType.Large16Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/INFO56_0_new_16rasterhinted"), 16, 15, 0) },

        { TextType.OpenSans12_5Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/OpenSans-Regular SDF_32"), 12.5f, 15, 0) },
        { TextType.OpenSans15Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/OpenSans-Regular SDF_32"), 15, 20, -2) },
        { TextType.OpenSansSemiBold15Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/OpenSans-SemiBold SDF_32"), 15, 20, -2) },

        { TextType.Exo2Regular24Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/Exo2/Exo2-Title_wGerman"), 24, 24, 8) },
        { TextType.SignikaNegative12Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/Signika_Negative/SignikaNegative-SemiBold_WEllipsis SDF_wGerman"), 12, 16, 0) },
        { TextType.SignikaNegative14Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/Signika_Negative/SignikaNegative-SemiBold_WEllipsis SDF_wGerman"), 14, 18, 0) },
        { TextType.SignikaNegative16Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/Signika_Negative/SignikaNegative-SemiBold_WEllipsis SDF_wGerman"), 16, 20, 0) },
        { TextType.Exo2Bold22Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/Exo2/Exo2-Bold SDF_wGerman"), 22, 30, 0) },
        { TextType.Exo2Bold14Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/Exo2/Exo2-Bold SDF_wGerman"), 14, 16, 0) },
        { TextType.Exo2Bold18Pt, new FontConfig(Resources.Load<TMP_FontAsset>("Fonts/Exo2/Exo2-Bold SDF_wGerman"), 18, 24, 0) }
    };

    /// <summary>
    /// The ColorLibrary colors are turned into hex strings once, so SetText can paste them straight
    /// into "&lt;#...&gt;" colour tags.
    /// </summary>
    private static readonly string TextLinkColorHex = ColorLibrary.TextTooltippedClickable.ToHex();
    private static readonly string TextLinkColorHighlightedHex = ColorLibrary.TextTooltippedClickableHovered.ToHex();
    private static readonly string TextTooltipLinkColorHex = ColorLibrary.TextTooltipped.ToHex();
    private static readonly string TextTooltipLinkColorHighlightedHex = ColorLibrary.TextTooltipped.ToHex();
    private static readonly string TextInfoColorHex = ColorLibrary.TextInactiveTooltipOrClickable.ToHex();
    private static readonly string TextInfoColorHighlightedHex = ColorLibrary.TextInactiveTooltipOrClickable.ToHex();

    private GameManager GameManager;

    private FontConfig FontConfig;
    private bool IsMouseOverText;

    /// <summary>
    /// The TMP link index that OnMouseOverLink last handled, or -1 for none. Update compares
    /// against it, so tooltip and hover work runs only when the link under the mouse changes.
    /// </summary>
    private int MousedOverLinkIndex;

    private TooltipController TooltipController;
    private LazyText BackingTooltipText;
    private IDelayedText BackingDelayedText;
    private LazyText SourceLazyText;
    private StringBuilder SourceStringBuilder;
    private string SourceString;
    private bool IsHoverSensitive;
    /// <summary>
    /// True when the last SetText(LazyText) contained an element whose context is an EntityView.
    /// HoveredEntityChanged re-renders only when this is true, so text with no entities never
    /// rebuilds on hover.
    /// </summary>
    private bool IsAnyElementHoverSensitive;
    /// <summary>
    /// Entry i belongs to the i-th &lt;link&gt; tag in the rendered markup. It is null for links
    /// that were written inside an element's plain text. The list is cleared on every SetText and
    /// SetTextExt, so link indexes from TMP always refer to the current markup.
    /// </summary>
    private List<ITextElement> LinkedElementList = new List<ITextElement>();

    public TextRenderer()
    {
    }

    /// <summary>
    /// Puts the renderer inside a new container that has a LayoutElement, so layout code can size
    /// the container through ContainerLayoutElement rather than the text object. A background Image
    /// is added only when a colour is given. extraPadding is the TMP mesh padding flag.
    /// </summary>
    public static TextRenderer CreateWithinContainer(GameObject parent, Color? backgroundColor = null)
    {
        GameObject container = UIFactory.CreateEmpty("Text Renderer Container", parent);
        LayoutElement layoutElement = container.AddComponent<LayoutElement>();

        if (backgroundColor.HasValue)
        {
            container.AddComponent<Image>().color = backgroundColor.Value;
        }

        TextRenderer textRenderer = UIFactory.CreateWithComponent<TextRenderer>(container);
        textRenderer.ContainerObject = container;
        textRenderer.ContainerLayoutElement = layoutElement;
        textRenderer.extraPadding = true;

        UIFactory.SetCustomStretch(textRenderer.gameObject, 0.0f, 0.0f, 1.0f, 1.0f);

        return textRenderer;
    }

    public TextLinkMode LinkMode { get; private set; }

    public EntityDragHandler DragHandler { get; private set; }

    /// <summary>
    /// Built from the last LazyText given to SetText. Text set through SetTextExt is not reflected
    /// here.
    /// </summary>
    public LazyText CloneText => LazyText.Get(
        SourceLazyText,
        null,
        null,
        null,
        null,
        null,
        null,
        null,
        null
    );

    public GameObject ContainerObject { get; private set; }

    public LayoutElement ContainerLayoutElement { get; private set; }

    public TextType TextType { get; private set; }

    /// <summary>
    /// When true, SetText(LazyText) passes the built markup to SetTextFixingTruncatedLinks instead
    /// of setting it directly.
    /// </summary>
    public bool FixTruncatedLinks { get; set; }

    /// <summary>
    /// Awake creates DragHandler, which InitializeTextRenderer uses, so the component must be awake
    /// before it is initialized. The ScaleChanged subscription is removed in OnDestroy.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        name = "Text Renderer";
        DragHandler = gameObject.AddComponent<EntityDragHandler>();
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;
    }

    /// <summary>
    /// Disabling drops this renderer's hovered-entity claim and its tooltip, so neither stays
    /// behind after the text disappears.
    /// </summary>
    protected override void OnDisable()
    {
        if (GameManager != null)
        {
            GameManager.HoveredEntityManager.ClearHoveredEntity(this);
        }

        if (TooltipController != null)
        {
            TooltipController.Hide();
        }

        base.OnDisable();
    }

    /// <summary>
    /// Undoes the subscriptions made in Awake and InitializeTextRenderer.
    /// </summary>
    protected override void OnDestroy()
    {
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;

        if (GameManager != null)
        {
            GameManager.HoveredEntityManager.Unsubscribe(this);
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Can be called more than once. It first unsubscribes from the previous GameManager so hover
    /// events are not received twice. With no colour given, the text uses ColorLibrary.TextNormal.
    /// </summary>
    public void InitializeTextRenderer(
        GameManager gameManager = null,
        TextType textType = TextType.OpenSans15Pt,
        TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft,
        LazyText text = null,
        TextLinkMode linkMode = TextLinkMode.Inactive,
        Color? color = null,
        LazyText backingTooltipText = null,
        bool isHoverSensitive = true
    )
    {
        if (GameManager != null)
        {
            GameManager.HoveredEntityManager.Unsubscribe(this);
        }

        DragHandler.InitializeEntityDragHandler(gameManager);
        GameManager = gameManager;
        this.color = color.HasValue ? color.Value : ColorLibrary.TextNormal.ToColor();

        SetTextType(textType);

        this.alignment = alignment;
        overflowMode = TextOverflowModes.Ellipsis;
        spriteAsset = Resources.Load<TMP_SpriteAsset>("Fonts/SpriteAssets/texticons");

        // The backing tooltip is stored before SetText runs, so ResetTooltipController inside
        // SetText sees it and creates the tooltip controller even when the link mode is Inactive.
        BackingTooltipText = backingTooltipText;
        BackingDelayedText = null;
        IsHoverSensitive = isHoverSensitive;

        // A controller that already exists is pointed at the new GameManager. A missing one is
        // created later, by ResetTooltipController, only if it is needed.
        if (TooltipController != null)
        {
            TooltipController.InitializeTooltipController(GameManager);
        }

        if (GameManager != null)
        {
            GameManager.HoveredEntityManager.Subscribe(this);
        }

        SetText(text, linkMode);
    }

    /// <summary>
    /// Link hit-testing runs only while IsMouseOverText is true, which OnPointerEnter sets only for
    /// link modes other than Inactive. In every other frame linkIndex stays -1.
    /// </summary>
    private void Update()
    {
        int linkIndex = -1;

        if (IsMouseOverText)
        {
            linkIndex = TMP_TextUtilities.FindIntersectingLink(this, Input.mousePosition, null);

            if (MousedOverLinkIndex != linkIndex)
            {
                OnMouseOverLink(linkIndex);
            }
        }

        // With no link under the mouse, the drag target is cleared unless a drag is in progress.
        // This keeps a drag from starting on an entity link the pointer has already left.
        if (linkIndex == -1 && !DragHandler.IsDragging)
        {
            DragHandler.Set(null);
        }
    }

    /// <summary>
    /// First restores the tooltip for the whole text (or hides it), then replaces it with one for
    /// the link, if any. TooltipController is never null here: IsMouseOverText needs a non-Inactive
    /// LinkMode, and ResetTooltipController creates the controller whenever it sets such a mode.
    /// </summary>
    private void OnMouseOverLink(int linkIndex)
    {
        MousedOverLinkIndex = linkIndex;

        if (BackingTooltipText != null)
        {
            TooltipController.Show(BackingTooltipText, false);
        }
        else if (BackingDelayedText != null)
        {
            TooltipController.Show(BackingDelayedText, false);
        }
        else
        {
            TooltipController.Hide();
        }

        if (linkIndex != -1)
        {
            // An index past the end of the list, or a null entry, means the link came from markup
            // written inside the text, not from an element.
            ITextElement textElement = linkIndex >= LinkedElementList.Count ? null : LinkedElementList[linkIndex];

            if (textElement == null)
            {
                // For such links the TMP link ID is used as a codex topic. A tooltip is shown only
                // if the codex returns non-empty text.
                string linkID = textInfo.linkInfo[linkIndex].GetLinkID();
                string tooltip = CodexWindowController.GetTopicTooltipText(linkID, true);

                if (!string.IsNullOrEmpty(tooltip))
                {
                    TooltipController.Show(tooltip);
                }
            }
            else
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug("Mouse moved over link in text: " + textElement.Text + " / " + (textElement.SubText == null ? string.Empty : textElement.SubText.ToString()));
                }

                // Sub-text takes priority over the context object. The last argument makes the
                // tooltip show as clickable only in Active mode, which matches OnPointerClick.
                if (textElement.SubText != null)
                {
                    TooltipController.Show(null, textElement.SubText, LinkMode == TextLinkMode.Active);
                }
                else
                {
                    // Any EntityView can be dragged from its link. Only the five view types
                    // checked below also get an entity tooltip and become the hovered entity with
                    // the Text context.
                    if (GameManager != null && textElement.ContextObject is EntityView)
                    {
                        DragHandler.Set(textElement.ContextObject as EntityView);
                    }

                    if (textElement.ContextObject is CharacterView characterView)
                    {
                        TooltipController.Show(characterView);
                        GameManager.HoveredEntityManager.SetHoveredEntity(this, characterView, HoveredEntityContext.Text);
                    }
                    else
                    {
                        if (textElement.ContextObject is HouseView houseView)
                        {
                            TooltipController.Show(houseView);
                            GameManager.HoveredEntityManager.SetHoveredEntity(this, houseView, HoveredEntityContext.Text);
                        }
                        else
                        {
                            if (textElement.ContextObject is StarSystemView starSystemView)
                            {
                                TooltipController.Show(starSystemView);
                                GameManager.HoveredEntityManager.SetHoveredEntity(this, starSystemView, HoveredEntityContext.Text);
                            }
                            else
                            {
                                if (textElement.ContextObject is FactionView factionView)
                                {
                                    TooltipController.Show(factionView);
                                    GameManager.HoveredEntityManager.SetHoveredEntity(this, factionView, HoveredEntityContext.Text);
                                }
                                else
                                {
                                    if (textElement.ContextObject is LeagueView leagueView)
                                    {
                                        TooltipController.Show(leagueView);
                                        GameManager.HoveredEntityManager.SetHoveredEntity(this, leagueView, HoveredEntityContext.Text);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Leaving every link clears the hovered entity, so any highlights tied to it in other
            // views go away.
            GameManager.HoveredEntityManager.ClearHoveredEntity(null);
        }
    }

    /// <summary>
    /// A change of hovered entity re-renders the source LazyText in its current colour, so
    /// IsRelated can recompute link highlights. This happens only for an active renderer that is
    /// hover sensitive, holds at least one entity element, and only while Game.IsStatic is true.
    /// </summary>
    void IHoveredEntityChangedHandler.HoveredEntityChanged(HoveredEntityChangedEventArgs obj)
    {
        if (IsActive() && IsHoverSensitive && IsAnyElementHoverSensitive && GameManager.Game.IsStatic)
        {
            SetText(SourceLazyText, LinkMode, color);
        }
    }

    /// <summary>
    /// Only Active mode reacts to links. A link from plain markup opens its codex topic. An element
    /// link opens a message box with its sub-text, forwards entity clicks, or both, because the
    /// checks are separate ifs. Any click that is not handled is passed to the parent's hierarchy,
    /// so ancestors with click handlers still get clicks on plain text.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        bool handled = false;

        if (LinkMode == TextLinkMode.Active)
        {
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(this, Input.mousePosition, null);

            if (linkIndex != -1)
            {
                ITextElement textElement = linkIndex >= LinkedElementList.Count ? null : LinkedElementList[linkIndex];

                if (textElement == null)
                {
                    string linkID = textInfo.linkInfo[linkIndex].GetLinkID();

                    if (!string.IsNullOrEmpty(linkID))
                    {
                        GameManager.Codex.NavigateTo(linkID);
                    }

                    MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
                    // The click counts as handled and plays the click sound even when the link ID
                    // is empty.
                    handled = true;
                }
                else
                {
                    if (textElement.SubText != null)
                    {
                        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
                        GameManager.MessageBox.Set(LazyText.Get("Expanded Tooltip", null, null, null, null, null, null, null, null), textElement.SubText);
                        GameManager.TopLevelWindowsManager.Show(GameManager.MessageBox);
                    }

                    if (textElement.ContextObject is CharacterView characterView)
                    {
                        GameManager.EntityViewManager.HandleClick(characterView, eventData);
                    }

                    if (textElement.ContextObject is HouseView houseView)
                    {
                        GameManager.EntityViewManager.HandleClick(houseView, eventData);
                    }

                    if (textElement.ContextObject is StarSystemView starSystemView)
                    {
                        GameManager.EntityViewManager.HandleClick(starSystemView, eventData);
                    }

                    if (textElement.ContextObject is FactionView factionView)
                    {
                        GameManager.EntityViewManager.HandleClick(factionView, eventData);
                    }

                    if (textElement.ContextObject is LeagueView leagueView)
                    {
                        GameManager.EntityViewManager.HandleClick(leagueView, eventData);
                    }

                    handled = true;

                    string text = GetSourceTextForDebug();
                    // The log shows at most 32 characters of source text. A 40-character text is
                    // logged as its first 32 characters followed by "...".
                    LoggingHelper.Info(Log, "Click on TextRenderer with text (" + (text.Length > 32 ? text.Substring(0, 32) + "..." : text) + ") within link (" + textElement.Text + ")", gameObject);
                }
            }
        }

        if (!handled)
        {
            string text = GetSourceTextForDebug();
            LoggingHelper.Info(Log, "Click on TextRenderer with text (" + (text.Length > 32 ? text.Substring(0, 32) + "..." : text) + ")", gameObject);
            ExecuteEvents.ExecuteHierarchy(gameObject.GetParent(), eventData, ExecuteEvents.pointerClickHandler);
        }
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
    }

    /// <summary>
    /// The backing tooltip shows on entry in every link mode. Link polling in Update is enabled
    /// only when links can exist.
    /// </summary>
    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (LinkMode != TextLinkMode.Inactive)
        {
            IsMouseOverText = true;
        }

        if (BackingTooltipText != null)
        {
            TooltipController.Show(BackingTooltipText, false);
        }
        else if (BackingDelayedText != null)
        {
            TooltipController.Show(BackingDelayedText, false);
        }
    }

    /// <summary>
    /// Resetting the index to -1 makes the first link found after the pointer comes back count as a
    /// change.
    /// </summary>
    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        IsMouseOverText = false;
        MousedOverLinkIndex = -1;

        if (TooltipController != null)
        {
            TooltipController.Hide();
        }

        if (GameManager != null)
        {
            GameManager.HoveredEntityManager.ClearHoveredEntity(null);
        }
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Unlike SetTooltip, this also runs ResetTooltipController, so a controller is created or
    /// enabled at once.
    /// </summary>
    public void SetBackingTooltipText(LazyText backingTooltipText)
    {
        BackingTooltipText = backingTooltipText;
        BackingDelayedText = null;

        ResetTooltipController(LinkMode);
    }

    public void SetBackingDelayedTooltipText(IDelayedText backingDelayedTooltipText)
    {
        BackingTooltipText = null;
        BackingDelayedText = backingDelayedTooltipText;

        ResetTooltipController(LinkMode);
    }

    /// <summary>
    /// Sets a plain string with no element links. Link mode becomes Inactive and LinkedElementList
    /// stays empty. Null or empty input clears the text. SourceString is what GetSourceTextForDebug
    /// returns.
    /// </summary>
    public void SetTextExt(string text)
    {
        SourceString = text;

        ResetTooltipController(TextLinkMode.Inactive);
        LinkedElementList.Clear();

        if (text == null || text == string.Empty)
        {
            this.text = null;
        }
        else
        {
            using (TextBuilder tb = TextBuilder.Get())
            {
                tb.Append(text);
                // Clearing the flag stops HoveredEntityChanged from re-rendering SourceLazyText
                // over this string.
                IsAnyElementHoverSensitive = false;
                // Markup translation runs with help tooltips on only when a GameManager exists and
                // its ShowHelpTooltips is set.
                MarkupTranslator.Modify(tb, GameManager == null ? false : GameManager.ShowHelpTooltips);
                base.SetText(tb.Buffer);
            }
        }
    }

    /// <summary>
    /// Same as the string overload, but keeps the StringBuilder for GetSourceTextForDebug. Here
    /// only null clears the text.
    /// </summary>
    public void SetTextExt(StringBuilder text)
    {
        SourceStringBuilder = text;

        ResetTooltipController(TextLinkMode.Inactive);
        LinkedElementList.Clear();

        if (text == null)
        {
            this.text = null;
        }
        else
        {
            using (TextBuilder tb = TextBuilder.Get())
            {
                tb.Append(text);
                IsAnyElementHoverSensitive = false;
                MarkupTranslator.Modify(tb, GameManager == null ? false : GameManager.ShowHelpTooltips);
                base.SetText(tb.Buffer);
            }
        }
    }

    /// <summary>
    /// ResetTooltipController must run before the loop, because the loop reads the LinkMode
    /// property, not the linkMode parameter.
    /// </summary>
    public void SetText(LazyText text, TextLinkMode linkMode)
    {
        SourceLazyText = text;

        ResetTooltipController(linkMode);
        LinkedElementList.Clear();

        if (text == null)
        {
            this.text = null;
        }
        else
        {
            using (TextBuilder tb = TextBuilder.Get())
            {
                IsAnyElementHoverSensitive = false;

                IList<ITextElement> elementList = text.ElementList;

                for (int i = 0; i < elementList.Count; i++)
                {
                    ITextElement textElement = elementList[i];

                    // An image element becomes a link only when it has sub-text and links are
                    // enabled. Static sprites become a tinted <sprite> tag. Other images fall back
                    // to the element's Text in the image colour.
                    if (textElement.Image != null)
                    {
                        if (textElement.SubText != null && LinkMode != TextLinkMode.Inactive)
                        {
                            tb.Append("<link><color=");
                            textElement.Image.Color.AppendTo(tb);
                            tb.Append(">");

                            if (MainManager.ResourceManager.IsStaticSprite(textElement.Image.ID))
                            {
                                tb.Append("<sprite name=\"").Append(textElement.Image.ID).Append("\" tint=1>");
                            }
                            else
                            {
                                tb.Append(textElement.Text);
                            }

                            tb.Append("</color></link>");
                            LinkedElementList.Add(textElement);
                        }
                        else
                        {
                            tb.Append("<color=");
                            textElement.Image.Color.AppendTo(tb);
                            tb.Append(">");

                            if (MainManager.ResourceManager.IsStaticSprite(textElement.Image.ID))
                            {
                                tb.Append("<sprite name=\"").Append(textElement.Image.ID).Append("\" tint=1>");
                            }
                            else
                            {
                                tb.Append(textElement.Text);
                            }

                            tb.Append("</color>");
                        }
                    }
                    else
                    {
                        // A text element takes one of three forms. It becomes a link when links
                        // are enabled and it has a context or sub-text. It is coloured as inactive
                        // info when links are off but it still has a context or sub-text.
                        // Otherwise it is plain text.
                        bool highlight = false;

                        if (IsHoverSensitive && textElement.ContextObject != null && GameManager != null && IsRelated(GameManager.HoveredEntityManager.HoveredEntity, textElement.ContextObject))
                        {
                            highlight = true;
                        }
                        
                        // This flag is set for any EntityView context, even when IsHoverSensitive
                        // is false. HoveredEntityChanged checks both.
                        if (textElement.ContextObject != null && textElement.ContextObject is EntityView)
                        {
                            IsAnyElementHoverSensitive = true;
                        }

                        if (LinkMode != TextLinkMode.Inactive && (textElement.ContextObject != null || textElement.SubText != null))
                        {
                            if (highlight)
                            {
                                // The clickable colour is used only when the mode is Active and
                                // the element has a context object. A sub-text-only element, or
                                // any other non-Inactive mode, gets the tooltip colour.
                                tb.Append("<#").Append(LinkMode == TextLinkMode.Active && textElement.ContextObject != null ? TextLinkColorHighlightedHex : TextTooltipLinkColorHighlightedHex).Append("><link>").Append(textElement.Text).Append("</link></color>");
                            }
                            else
                            {
                                tb.Append("<#").Append(LinkMode == TextLinkMode.Active && textElement.ContextObject != null ? TextLinkColorHex : TextTooltipLinkColorHex).Append("><link>").Append(textElement.Text).Append("</link></color>");
                            }

                            LinkedElementList.Add(textElement);
                        }
                        else if (textElement.ContextObject != null || textElement.SubText != null)
                        {
                            if (highlight)
                            {
                                tb.Append("<#").Append(TextInfoColorHighlightedHex).Append(">").Append(textElement.Text).Append("</color>");
                            }
                            else
                            {
                                tb.Append("<#").Append(TextInfoColorHex).Append(">").Append(textElement.Text).Append("</color>");
                            }
                        }
                        else
                        {
                            // Plain text can contain its own <link> tags. Each one adds a null
                            // entry, so later element links keep matching TMP's link numbering.
                            // For example, "a <link=x>b</link> c <link=y>d</link>" adds two nulls.
                            // Moving 6 characters past each match starts the next search after
                            // "<link".
                            int index = 0;

                            while (true)
                            {
                                index = textElement.Text.IndexOf("<link", index);

                                if (index == -1)
                                {
                                    break;
                                }

                                LinkedElementList.Add(null);
                                index += 6;
                            }

                            tb.Append(textElement.Text);
                        }
                    }
                }

                // Markup translation runs on the finished markup, after every element has been
                // appended.
                MarkupTranslator.Modify(tb, GameManager == null ? false : GameManager.ShowHelpTooltips);

                if (FixTruncatedLinks)
                {
                    SetTextFixingTruncatedLinks(tb);
                }
                else
                {
                    base.SetText(tb.Buffer);
                }
            }
        }
    }

    public void SetText(LazyText text, TextLinkMode linkMode, Color color)
    {
        this.color = color;
        SetText(text, linkMode);
    }

    public void SetText(LazyText text)
    {
        SetText(text, LinkMode);
    }

    public void SetText(LazyText text, Color color)
    {
        SetText(text, LinkMode, color);
    }

    /// <summary>
    /// Turns off TMP auto-sizing and sets fontSize back to the configured size for the current
    /// TextType.
    /// </summary>
    public void DisableAutoSizing()
    {
        enableAutoSizing = false;
        fontSize = FontConfig.FontSize;
    }

    /// <summary>
    /// Applies the font, size and line spacing stored for the type. The entry must exist in
    /// FontConfigMap.
    /// </summary>
    public void SetTextType(TextType textType)
    {
        TextType = textType;
        FontConfig = FontConfigMap[textType];
        font = FontConfig.Font;
        fontSize = FontConfig.FontSize;
        lineSpacing = FontConfig.LineSpacing;
    }

    /// <summary>
    /// Changes only the stored tooltip and leaves the controller as it is. The change takes effect
    /// once ResetTooltipController runs, for example on the next SetText.
    /// </summary>
    public void SetTooltip(LazyText tooltip)
    {
        BackingTooltipText = tooltip;
        BackingDelayedText = null;
    }

    public void SetTooltip(IDelayedText tooltip)
    {
        BackingTooltipText = null;
        BackingDelayedText = tooltip;
    }

    /// <summary>
    /// Sets LinkMode to Inactive directly, without ResetTooltipController. Links already rendered
    /// keep their markup and LinkedElementList entries until the next SetText.
    /// </summary>
    public void HideTooltip()
    {
        if (TooltipController != null)
        {
            TooltipController.Hide();
        }

        BackingTooltipText = null;
        BackingDelayedText = null;
        LinkMode = TextLinkMode.Inactive;
    }

    /// <summary>
    /// On a UI scale change the configured font is assigned again. FontConfig is null until
    /// SetTextType has run.
    /// </summary>
    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        if (FontConfig != null)
        {
            font = FontConfig.Font;
        }
    }

    /// <summary>
    /// The controller is added lazily, the first time link mode or a backing tooltip needs it, and
    /// after that it is only enabled or disabled. Resetting MousedOverLinkIndex makes Update handle
    /// the link under the mouse again after a re-render.
    /// </summary>
    private void ResetTooltipController(TextLinkMode linkMode)
    {
        LinkMode = linkMode;

        if (LinkMode != TextLinkMode.Inactive || BackingTooltipText != null || BackingDelayedText != null)
        {
            if (TooltipController == null)
            {
                TooltipController = gameObject.AddComponent<TooltipController>();
                TooltipController.InitializeTooltipController(GameManager);
            }

            MousedOverLinkIndex = -1;
            TooltipController.enabled = true;
        }
        else if (TooltipController != null)
        {
            TooltipController.enabled = false;
        }
    }

    /// <summary>
    /// A linked entity counts as related when it is the hovered entity itself, even if that entity
    /// is not visible. Every other relation requires a visible hovered entity: its house, faction
    /// or league is the link, or its star system is the link. For a character the star system is
    /// its Location, so a hovered character located in the linked system highlights that link.
    /// </summary>
    private bool IsRelated(EntityView hoveredEntity, object linkContextObject)
    {
        if (hoveredEntity == null)
        {
            return false;
        }

        if (linkContextObject == hoveredEntity)
        {
            return true;
        }

        if (!hoveredEntity.IsVisible)
        {
            return false;
        }

        if (linkContextObject is EntityView linkEntityView)
        {
            if (linkEntityView is HouseView && hoveredEntity.GetHouse() == linkEntityView)
            {
                return true;
            }
            else if (linkEntityView is StarSystemView)
            {
                if (hoveredEntity is CharacterView)
                {
                    return (hoveredEntity as CharacterView).Location == linkEntityView;
                }
                else
                {
                    return hoveredEntity.GetStarSystem() == linkEntityView;
                }
            }
            else if (linkEntityView is FactionView && hoveredEntity.GetFaction() == linkEntityView)
            {
                return true;
            }
            else if (linkEntityView is LeagueView && hoveredEntity.GetLeague() == linkEntityView)
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Works out the text once and caches it in SourceString, trying in order the StringBuilder,
    /// the LazyText and TMP's current text. It never returns null, so callers can read Length
    /// safely.
    /// </summary>
    private string GetSourceTextForDebug()
    {
        if (SourceString == null)
        {
            if (SourceStringBuilder != null)
            {
                SourceString = SourceStringBuilder.ToString();
            }
            else if (SourceLazyText != null)
            {
                SourceString = SourceLazyText.ToString();
            }
            else
            {
                SourceString = text;
            }
        }

        if (SourceString == null)
        {
            SourceString = string.Empty;
        }

        return SourceString;
    }

    /// <summary>
    /// The whole markup is set first. The search runs only for text longer than 8 characters in
    /// Ellipsis overflow mode. ForceMeshUpdate is needed so isTextTruncated reflects the new text
    /// before it is read.
    /// </summary>
    private void SetTextFixingTruncatedLinks(TextBuilder textBuilder)
    {
        base.SetText(textBuilder.Buffer);

        if (textBuilder.Buffer.Length > 8 && overflowMode == TextOverflowModes.Ellipsis)
        {
            ForceMeshUpdate();

            if (isTextTruncated)
            {
                // Searches prefix end indexes from 7 up to two characters before the end of the
                // markup.
                SetLongestLength(textBuilder, 7, textBuilder.Length - 2);
            }
        }
    }

    /// <summary>
    /// Binary search for the longest prefix that fits when "...&lt;/link&gt;" is added. Each probe
    /// sets the candidate, forces a mesh update and reads isTextTruncated. For example, with range
    /// 7 to 47 the first probe is index 27, a 28-character prefix. If it fits, the search continues
    /// over 28 to 47; if not, over 7 to 26.
    /// </summary>
    private void SetLongestLength(TextBuilder textBuilder, int rangeMin, int rangeMax)
    {
        using (TextBuilder tb = TextBuilder.Get())
        {
            // One candidate is left. Index rangeMin is tried first, then rangeMin - 1 if the text
            // is still truncated. The last choice is set whether or not it fits.
            if (rangeMin == rangeMax)
            {
                tb.Append(textBuilder, 0, rangeMin + 1);
                tb.Append("...</link>");
                base.SetText(tb.Buffer);
                ForceMeshUpdate();

                if (isTextTruncated)
                {
                    tb.Clear();
                    tb.Append(textBuilder, 0, rangeMin);
                    tb.Append("...</link>");
                    base.SetText(tb.Buffer);
                }

                // Scans backwards from the last prefix character. If a '<' comes before any '>', a
                // tag was cut part-way through, so everything from that '<' up to the suffix is
                // removed. For example, a prefix ending in "<col" loses those four characters.
                for (int charIndex = tb.Length - "...</link>".Length - 1; charIndex >= 8; charIndex--)
                {
                    if (tb[charIndex] == '>')
                    {
                        break;
                    }

                    if (tb[charIndex] == '<')
                    {
                        tb.Remove(charIndex, (tb.Length - "...</link>".Length) - charIndex);
                        base.SetText(tb.Buffer);
                        break;
                    }
                }
            }
            else if (rangeMin + 1 == rangeMax)
            {
                tb.Append(textBuilder, 0, rangeMax + 1);
                tb.Append("...</link>");
                base.SetText(tb.Buffer);
                ForceMeshUpdate();

                if (isTextTruncated)
                {
                    SetLongestLength(textBuilder, rangeMin, rangeMin);
                }
                else
                {
                    for (int charIndex = tb.Length - "...</link>".Length - 1; charIndex >= 8; charIndex--)
                    {
                        if (tb[charIndex] == '>')
                        {
                            break;
                        }

                        if (tb[charIndex] == '<')
                        {
                            tb.Remove(charIndex, (tb.Length - "...</link>".Length) - charIndex);
                            base.SetText(tb.Buffer);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Midpoint probe. A truncated result searches the lower half, excluding the
                // midpoint; a fitting result searches the upper half above the midpoint.
                int range = rangeMin + (rangeMax - rangeMin) / 2;

                tb.Append(textBuilder, 0, range + 1);
                tb.Append("...</link>");
                base.SetText(tb.Buffer);
                ForceMeshUpdate();

                if (isTextTruncated)
                {
                    SetLongestLength(textBuilder, rangeMin, range - 1);
                }
                else
                {
                    SetLongestLength(textBuilder, range + 1, rangeMax);
                }
            }
        }
    }
}
