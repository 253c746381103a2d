using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A breakdown of feelings, one line each: what the feeling is about and its value. Hovering a
/// line that is made of parts opens a layer with the parts to its right, and so on down; the
/// layers close a moment after the pointer leaves them all. The first layer is the root: it never
/// closes, and it keeps HideRequestTime for the whole stack.
/// </summary>
internal class RevisedFeelingLayerControl : ExtendedBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// 6 lines and the padding above and below them make 12 + 6 × 23.25 = 151.5.
    /// </summary>
    private const float LineHeight = 23.25f;
    private const float Padding = 6f;
    private const float ValueWidth = 48f;
    private const float MarkerSize = 12f;
    /// <summary>
    /// Seconds the sub-layers stay open after the pointer has left the stack.
    /// </summary>
    private const float HideDelay = 0.5f;

    private GameManager GameManager;
    private RevisedFeelingLayerControl Root;
    private float Width;

    private readonly List<Line> Lines = new List<Line>();
    private RevisedFeelingLayerControl OpenLayer;
    private int OpenLayerLine = -1;

    /// <summary>
    /// When the pointer last left the stack of layers, or float.MaxValue while it is over one of
    /// them (then the breakdown is being read and should not change under the pointer).
    /// </summary>
    public float HideRequestTime { get; private set; }

    private void Awake()
    {
        name = "Feeling Layer";

        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        // The background takes the pointer, so the whole layer counts as hovered.
        gameObject.AddComponent<Image>().SetConcise(ColorLibrary.WindowBackgroundDarkerTint.ToColor());
    }

    /// <summary>
    /// root is the first layer of the stack; the first layer passes itself.
    /// </summary>
    public void InitializeRevisedFeelingLayerControl(GameManager gameManager, RevisedFeelingLayerControl root)
    {
        GameManager = gameManager;
        Root = root;
        HideRequestTime = 0f;
    }

    /// <summary>
    /// Places the layer's top-left corner at position in its parent and shows numLines lines.
    /// With more feelings than that, the last line gathers the rest as its parts.
    /// </summary>
    public void Show(Vector2 position, IList<Feeling> feelingList, int numLines)
    {
        Width = Root == this ? ((RectTransform)transform.parent).rect.width : Root.Width;
        gameObject.SetPositionFromTopLeft(position.x, position.y, Width, numLines * LineHeight + Padding * 2f);

        CloseLayer();

        int numShown = Math.Min(numLines, feelingList.Count);
        for (int i = 0; i < numShown; i++)
        {
            if (Lines.Count <= i)
                Lines.Add(CreateLine(i));

            Lines[i].Root.SetActive(true);

            if (i == numLines - 1 && feelingList.Count > numLines)
            {
                List<Feeling> rest = new List<Feeling>();
                float restValue = 0f;
                for (int j = i; j < feelingList.Count; j++)
                {
                    rest.Add(feelingList[j]);
                    restValue += feelingList[j].Value;
                }
                SetLine(Lines[i], LazyText.Get("..."), restValue, rest);
            }
            else
            {
                SetLine(Lines[i], feelingList[i].Text, feelingList[i].Value, feelingList[i].Children);
            }
        }

        for (int i = numShown; i < Lines.Count; i++)
            Lines[i].Root.SetActive(false);
    }

    /// <summary>
    /// Only the root times the closing, as it sees the pointer over every layer of the stack
    /// (they are its descendants).
    /// </summary>
    private void Update()
    {
        if (Root == this && OpenLayer != null && HideRequestTime != float.MaxValue && Time.time > HideRequestTime + HideDelay)
        {
            CloseLayer();
        }
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (Root == this)
            HideRequestTime = float.MaxValue;
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        if (Root == this)
            HideRequestTime = Time.time;
    }

    private Line CreateLine(int index)
    {
        Line line = new Line();

        line.Root = UIFactory.CreateEmpty("Feeling Line", gameObject);
        line.Root.SetPositionFromTopLeft(0f, -Padding - index * LineHeight, Width, LineHeight);
        line.Root.AddComponent<Image>().SetConcise(new Color(0f, 0f, 0f, 0f));
        line.Root.AddComponent<PointerEnterHandler>().PointerEntered += (sender, eventData) => Line_PointerEntered(index);

        line.Label = TextRenderer.CreateWithinContainer(line.Root);
        line.Label.ContainerObject.SetPositionInFixedParent(new Rect(Padding, 0f, Width - Padding * 2f - ValueWidth - MarkerSize, LineHeight));
        line.Label.InitializeTextRenderer(GameManager, TextType.ContentTextSmall, TextAlignmentOptions.Left, null, TextLinkMode.Active);

        line.Value = TextRenderer.CreateWithinContainer(line.Root);
        line.Value.ContainerObject.SetPositionInFixedParent(new Rect(Width - Padding - MarkerSize - ValueWidth, 0f, ValueWidth, LineHeight));
        line.Value.InitializeTextRenderer(GameManager, TextType.ContentTextSmall, TextAlignmentOptions.Right);

        line.Marker = UIFactory.CreateWithComponent<Image>("Parts Marker", line.Root);
        line.Marker.gameObject.SetPositionInFixedParent(new Rect(Width - Padding - MarkerSize, (LineHeight - MarkerSize) * 0.5f, MarkerSize, MarkerSize));
        line.Marker.SetConcise(ColorLibrary.TextNormal.ToColor(), MainManager.ResourceManager.GetImage("righttrianglemarker"));
        line.Marker.raycastTarget = false;

        return line;
    }

    /// <summary>
    /// Values are shown as whole points: 0.125 shows as +13.
    /// </summary>
    private void SetLine(Line line, LazyText text, float value, IList<Feeling> parts)
    {
        line.Parts = parts;
        line.Label.SetText(text);
        line.Value.SetText(LazyText.Get().AppendColorCoded((float)Math.Round(value * 100f)));
        line.Marker.gameObject.SetActive(parts != null && parts.Count > 0);
    }

    /// <summary>
    /// A line with parts opens their layer beside it; any other line closes the open one.
    /// </summary>
    private void Line_PointerEntered(int index)
    {
        if (OpenLayerLine == index)
            return;

        CloseLayer();

        IList<Feeling> parts = Lines[index].Parts;
        if (parts != null && parts.Count > 0)
        {
            OpenLayer = UIFactory.CreateWithComponent<RevisedFeelingLayerControl>(gameObject);
            OpenLayer.InitializeRevisedFeelingLayerControl(GameManager, Root);
            OpenLayer.Show(new Vector2(Width, -Padding - index * LineHeight), parts, parts.Count);
            OpenLayerLine = index;
        }
    }

    private void CloseLayer()
    {
        if (OpenLayer != null)
        {
            Destroy(OpenLayer.gameObject);
        }

        OpenLayer = null;
        OpenLayerLine = -1;
    }

    private class Line
    {
        public GameObject Root;
        public TextRenderer Label;
        public TextRenderer Value;
        public Image Marker;
        public IList<Feeling> Parts;
    }
}
