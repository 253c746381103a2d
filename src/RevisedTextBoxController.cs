/*
 * Shows a top-level window with a title and a scrolling box of linkable essay text. Awake builds
 * the scroll view and a content object that grows downward with the text.
 * InitializeRevisedTextBoxController must run before Set, because it prepares the text renderer
 * that Set writes to.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

internal class RevisedTextBoxController : TopLevelWindowController
{
   private static readonly Vector2 Size = new Vector2(850f, 720f);
   private TextRenderer TextBox;

   protected override void Awake()
   {
      base.Awake();
      this.IsDarkBackground = true;
      // The vertical layout on Content lets the scroll view's flexible sizes of 1000 take up all
      // the window space.
      this.Content.AddComponent<VerticalLayoutGroup>();
      ScrollViewController scrollController = ScrollViewController.Create(this.Content);
      scrollController.SetBackgroundColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
      scrollController.SetBorderColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
      ColorBlock colorBlock = new ColorBlock()
      {
         normalColor = ColorLibrary.UIHighlightedDarker.ToColor(),
         highlightedColor = ColorLibrary.UIHighlightedDarker.ToColor(),
         pressedColor = ColorLibrary.UIHighlightedDarker.ToColor().Darken(0.5f),
         disabledColor = ColorLibrary.Disabled.ToColor(),
         colorMultiplier = 1f
      };
      scrollController.SetScrollBarColors(colorBlock, new Color(0.0f, 0.0f, 0.0f, 1f));
      LayoutElement contentLayout = scrollController.gameObject.AddComponent<LayoutElement>();
      contentLayout.flexibleWidth = 1000f;
      contentLayout.flexibleHeight = 1000f;
      // Anchoring to the top edge across the full width, with a top-left pivot, makes the content
      // grow downward as the text lengthens.
      GameObject content = UIFactory.CreateEmpty("Content");
      ((RectTransform) content.transform).anchorMin = new Vector2(0.0f, 1f);
      ((RectTransform) content.transform).anchorMax = new Vector2(1f, 1f);
      ((RectTransform) content.transform).pivot = new Vector2(0.0f, 1f);
      ((RectTransform) content.transform).offsetMin = new Vector2(0.0f, 0.0f);
      ((RectTransform) content.transform).offsetMax = new Vector2(0.0f, 0.0f);
      // Padding is 6 on every side, and children are controlled and expanded in both directions.
      UIFactory.AddLayoutGroup<VerticalLayoutGroup>(content, new RectOffset(6, 6, 6, 6), TextAnchor.UpperLeft, true, true, true, true, 0.0f);
      this.TextBox = UIFactory.CreateWithComponent<TextRenderer>(content);
      scrollController.SetContents(content);
      UIFactory.SetCustomStretch(content, 0.0f, 0.0f, 1f, 1f);
      // Preferred-size height makes the scroll range follow the text length, while width is left
      // to the stretch above.
      UIFactory.AddContentSizeFitter(content, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
      UIFactory.SetSize(this.gameObject, RevisedTextBoxController.Size);
   }

   public void InitializeRevisedTextBoxController(GameManager gameManager)
   {
      this.InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, false);
      // The renderer starts without text and with links active, and waits for Set to supply
      // content.
      this.TextBox.InitializeTextRenderer(gameManager, TextType.Essays, TextAlignmentOptions.TopLeft, (LazyText) null, TextLinkMode.Active, new Color?(), null, true);
   }

   public void Set(LazyText title, LazyText text)
   {
      // The title is converted to a plain string, while the body keeps its LazyText form.
      this.SetTitle(title.ToString());
      this.TextBox.SetText(text);
   }
}
