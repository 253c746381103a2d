using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A scrolling list of text buttons, one row per item given to Set. Each row shows its item's
/// text, enabled state and highlight, with an optional film over it; RowClicked gives the index of
/// a clicked enabled row.
/// </summary>
internal class TextButtonListViewController : ExtendedBehaviour, IListViewController
{
    /// <summary>
    /// The look of one row.
    /// </summary>
    public class TextButtonListItemData
    {
        private TextButtonListItemData()
        {
        }

        public static TextButtonListItemData Get(LazyText text)
        {
            return new TextButtonListItemData { Text = text };
        }

        public LazyText Text { get; private set; }

        public bool IsButtonEnabled { get; set; } = true;

        /// <summary>
        /// The back colour of the row while it is disabled.
        /// </summary>
        public Color DisabledColor { get; set; } = UIFactory._ButtonColorDisabled;

        public StyledButtonControllerBase.HighlightTypes HighlightType { get; set; } = StyledButtonControllerBase.HighlightTypes.Full;

        /// <summary>
        /// Laid over the whole row, text included.
        /// </summary>
        public Color FilmColor { get; set; } = new Color(0f, 0f, 0f, 0f);
    }

    private const string CellType = "Text Button";
    private static readonly Vector4 TextMargin = new Vector4(6f, 4f, 6f, 4f);

    private ListViewController ListView;
    private float CellHeight;
    private readonly List<TextButtonListItemData> Items = new List<TextButtonListItemData>();
    private readonly Dictionary<TextStyledButtonController, int> CellIndices = new Dictionary<TextStyledButtonController, int>();

    public event Action<int> RowClicked;

    private void Awake()
    {
        name = "Text Button List View";

        ListView = ListViewController.Create(gameObject);
        UIFactory.SetCustomStretch(ListView.gameObject);
        ListView.InitializeListViewController(this);
    }

    private void OnDestroy()
    {
        RowClicked = null;
    }

    public void InitializeTextButtonListViewController(float cellHeight)
    {
        CellHeight = cellHeight;
    }

    /// <summary>
    /// The items are copied, so the caller may reuse or release its list.
    /// </summary>
    public void Set(IList<TextButtonListItemData> items)
    {
        Items.Clear();
        for (int i = 0; i < items.Count; i++)
        {
            Items.Add(items[i]);
        }
        ListView.ReloadData();
    }

    int IListViewController.GetNumItems()
    {
        return Items.Count;
    }

    /// <summary>
    /// Rows fill the list's width, less the vertical scroll bar.
    /// </summary>
    Vector2 IListViewController.GetCellSize()
    {
        float width = ((RectTransform)ListView.transform).rect.width - ScrollViewController.VerticalScrollbarWidth;
        return new Vector2(Mathf.Max(0f, width), CellHeight);
    }

    string IListViewController.GetCellType(int index)
    {
        return CellType;
    }

    /// <summary>
    /// A button with a film image over it, text included; the film takes no raycasts, so clicks
    /// reach the button.
    /// </summary>
    ExtendedBehaviour IListViewController.CreateCell(string cellType)
    {
        TextStyledButtonController button = UIFactory.CreateWithComponent<TextStyledButtonController>("Text Button", null);
        button.SetTextAlignment(TextAlignmentOptions.TopLeft);
        button.SetMargin(TextMargin);
        button.Clicked += Button_Clicked;

        Image film = UIFactory.CreateWithComponent<Image>("Film", button.gameObject);
        film.raycastTarget = false;
        UIFactory.SetCustomStretch(film.gameObject);

        return button;
    }

    void IListViewController.UpdateCell(int index, ExtendedBehaviour cell)
    {
        TextStyledButtonController button = (TextStyledButtonController)cell;
        TextButtonListItemData item = Items[index];
        CellIndices[button] = index;

        Vector2 cellSize = ((IListViewController)this).GetCellSize();
        UIFactory.SetSize(button.gameObject, cellSize);

        button.LazyText = item.Text;
        button.IsButtonEnabled = item.IsButtonEnabled;
        button.HighlightType = item.HighlightType;
        button.BackColor = item.IsButtonEnabled ? UIFactory._ButtonColorNormal : item.DisabledColor;
        button.transform.Find("Film").GetComponent<Image>().color = item.FilmColor;
    }

    void IListViewController.DestroyCell(ExtendedBehaviour cell)
    {
        CellIndices.Remove((TextStyledButtonController)cell);
        Destroy(cell.gameObject);
    }

    private void Button_Clicked(object sender, PointerEventData eventData)
    {
        if (CellIndices.TryGetValue((TextStyledButtonController)sender, out int index))
        {
            RowClicked?.Invoke(index);
        }
    }
}
