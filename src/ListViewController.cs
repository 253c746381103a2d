using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A virtualised list in a scroll view: only the rows that the viewport shows have cells, and a
/// cell scrolled out of view is kept and reused for the next row of its type. The rows come from an
/// IListViewController and are read again on ReloadData.
/// </summary>
internal class ListViewController : ScrollViewController
{
    private IListViewController Controller;

    /// <summary>
    /// Holds the cells; spans the viewport's width unless SizeContent says otherwise.
    /// </summary>
    protected RectTransform ListContent { get; private set; }

    /// <summary>
    /// Distance from the top of the list to the top of each row, and one more entry for the bottom
    /// of the last row.
    /// </summary>
    private readonly List<float> RowTops = new List<float>();

    private readonly Dictionary<int, ExtendedBehaviour> ActiveCells = new Dictionary<int, ExtendedBehaviour>();
    private readonly Dictionary<ExtendedBehaviour, string> CellTypes = new Dictionary<ExtendedBehaviour, string>();
    private readonly Dictionary<string, Stack<ExtendedBehaviour>> FreeCells = new Dictionary<string, Stack<ExtendedBehaviour>>();

    /// <summary>
    /// The rows are only read once the owner has asked for it, since owners set the list up before
    /// their data exists.
    /// </summary>
    private bool IsLoaded;

    private float ShownViewTop = -1f;
    private float ShownViewHeight = -1f;

    public static new ListViewController Create(GameObject parent)
    {
        GameObject scrollView = Object.Instantiate(Resources.Load<GameObject>("UI/Scroll View"), parent.transform);
        return scrollView.AddComponent<ListViewController>();
    }

    /// <summary>
    /// The list scrolls vertically only; its content spans the viewport's width and grows to the
    /// height of all rows.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        name = "List View";

        ScrollRect.horizontal = false;
        HorizontalScrollbar.gameObject.SetActive(false);

        GameObject content = UIFactory.CreateEmpty("List Content");
        SetContents(content);
        ListContent = (RectTransform)content.transform;
        ListContent.anchorMin = new Vector2(0f, 1f);
        ListContent.anchorMax = new Vector2(1f, 1f);
        ListContent.pivot = new Vector2(0f, 1f);
        ListContent.sizeDelta = Vector2.zero;
        ListContent.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Rows are read on the next ReloadData.
    /// </summary>
    public void InitializeListViewController(IListViewController controller)
    {
        Controller = controller;
    }

    /// <summary>
    /// Reads the rows again and refills the cells in view; the scroll position is kept as far as
    /// the new rows allow.
    /// </summary>
    public void ReloadData()
    {
        IsLoaded = true;

        foreach (ExtendedBehaviour cell in ActiveCells.Values)
        {
            FreeCell(cell);
        }
        ActiveCells.Clear();

        RowTops.Clear();
        float top = 0f;
        int numItems = GetNumItems();
        for (int i = 0; i < numItems; i++)
        {
            RowTops.Add(top);
            top += GetRowHeight(i);
        }
        RowTops.Add(top);

        SizeContent(top);
        SetViewTop(GetViewTop());
        ShowVisibleRows();

        // Cells that the new rows do not need go back to the owner.
        foreach (Stack<ExtendedBehaviour> freeCells in FreeCells.Values)
        {
            while (freeCells.Count > 0)
            {
                ExtendedBehaviour cell = freeCells.Pop();
                CellTypes.Remove(cell);
                DestroyCell(cell);
            }
        }
    }

    public void ScrollToTop()
    {
        SetViewTop(0f);
        ShowVisibleRows();
    }

    /// <summary>
    /// The row at the top of the viewport, with the fraction of it scrolled past: 2.5 when the
    /// view starts halfway through the third row.
    /// </summary>
    public float GetIndexOfTopRow()
    {
        int numItems = RowTops.Count - 1;
        if (numItems <= 0)
        {
            return 0f;
        }

        float viewTop = GetViewTop();
        int row = Mathf.Min(FindRow(viewTop), numItems - 1);
        float height = RowTops[row + 1] - RowTops[row];
        return row + (height > 0f ? Mathf.Clamp01((viewTop - RowTops[row]) / height) : 0f);
    }

    /// <summary>
    /// Scrolls so that the given row, fraction included, is at the top of the viewport, as far as
    /// the list's length allows.
    /// </summary>
    public void ScrollToRow(float index)
    {
        int numItems = RowTops.Count - 1;
        if (numItems <= 0)
        {
            return;
        }

        int row = Mathf.Clamp(Mathf.FloorToInt(index), 0, numItems - 1);
        float fraction = Mathf.Clamp01(index - row);
        SetViewTop(RowTops[row] + (RowTops[row + 1] - RowTops[row]) * fraction);
        ShowVisibleRows();
    }

    /// <summary>
    /// Adds the cells that currently show a row.
    /// </summary>
    public void AppendActiveCells(IList<ExtendedBehaviour> cells)
    {
        foreach (ExtendedBehaviour cell in ActiveCells.Values)
        {
            cells.Add(cell);
        }
    }

    /// <summary>
    /// Follows scrolling and changes of the viewport's size.
    /// </summary>
    private void LateUpdate()
    {
        if (IsLoaded && (GetViewTop() != ShownViewTop || GetViewHeight() != ShownViewHeight))
        {
            ShowVisibleRows();
        }
    }

    /// <summary>
    /// Every cell goes back to the owner with the list.
    /// </summary>
    private void OnDestroy()
    {
        foreach (ExtendedBehaviour cell in CellTypes.Keys)
        {
            if (cell != null)
            {
                DestroyCell(cell);
            }
        }
        CellTypes.Clear();
        ActiveCells.Clear();
        FreeCells.Clear();
    }

    #region Rows and cells, from the owner

    protected virtual int GetNumItems()
    {
        return Controller.GetNumItems();
    }

    protected virtual float GetRowHeight(int index)
    {
        return Controller.GetCellSize().y;
    }

    protected virtual string GetCellType(int index)
    {
        return Controller.GetCellType(index);
    }

    protected virtual ExtendedBehaviour CreateCell(string cellType)
    {
        return Controller.CreateCell(cellType);
    }

    protected virtual void UpdateCell(int index, ExtendedBehaviour cell)
    {
        Controller.UpdateCell(index, cell);
    }

    protected virtual void DestroyCell(ExtendedBehaviour cell)
    {
        Controller.DestroyCell(cell);
    }

    /// <summary>
    /// Gives the content the height of all rows.
    /// </summary>
    protected virtual void SizeContent(float listHeight)
    {
        ListContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, listHeight);
    }

    /// <summary>
    /// Pins the cell's top-left corner to its row, keeping the size the cell gave itself.
    /// </summary>
    protected virtual void PlaceCell(ExtendedBehaviour cell, int index)
    {
        RectTransform rectTransform = cell.gameObject.GetAddComponent<RectTransform>();
        Vector2 size = rectTransform.rect.size;
        rectTransform.anchorMin = new Vector2(0f, 1f);
        rectTransform.anchorMax = new Vector2(0f, 1f);
        rectTransform.pivot = new Vector2(0f, 1f);
        rectTransform.sizeDelta = size;
        rectTransform.anchoredPosition = new Vector2(0f, -RowTops[index]);
    }

    #endregion

    #region Visible rows

    /// <summary>
    /// How far the list is scrolled: the distance from its top to the top of the viewport.
    /// </summary>
    private float GetViewTop()
    {
        return Mathf.Max(0f, ListContent.anchoredPosition.y);
    }

    private float GetViewHeight()
    {
        return ScrollRect.viewport != null ? ScrollRect.viewport.rect.height : ((RectTransform)transform).rect.height;
    }

    private void SetViewTop(float viewTop)
    {
        float listHeight = RowTops.Count > 0 ? RowTops[RowTops.Count - 1] : 0f;
        float maxViewTop = Mathf.Max(0f, listHeight - GetViewHeight());
        ListContent.anchoredPosition = new Vector2(ListContent.anchoredPosition.x, Mathf.Clamp(viewTop, 0f, maxViewTop));
    }

    /// <summary>
    /// The row whose span holds the given distance from the top; the row count when it lies below
    /// the last row.
    /// </summary>
    private int FindRow(float distance)
    {
        int low = 0;
        int high = RowTops.Count - 1;
        while (low < high)
        {
            int middle = (low + high + 1) / 2;
            if (RowTops[middle] <= distance)
            {
                low = middle;
            }
            else
            {
                high = middle - 1;
            }
        }
        return low;
    }

    private void ShowVisibleRows()
    {
        float viewTop = GetViewTop();
        float viewHeight = GetViewHeight();
        ShownViewTop = viewTop;
        ShownViewHeight = viewHeight;

        int numItems = RowTops.Count - 1;
        int first = FindRow(viewTop);
        int last = Mathf.Min(numItems - 1, FindRow(viewTop + viewHeight));
        // A row that only touches the bottom edge of the view is not shown.
        if (last > first && RowTops[last] >= viewTop + viewHeight)
        {
            last--;
        }

        List<int> hiddenRows = new List<int>();
        foreach (int index in ActiveCells.Keys)
        {
            if (index < first || index > last)
            {
                hiddenRows.Add(index);
            }
        }
        foreach (int index in hiddenRows)
        {
            FreeCell(ActiveCells[index]);
            ActiveCells.Remove(index);
        }

        for (int index = first; index <= last; index++)
        {
            if (!ActiveCells.ContainsKey(index))
            {
                ActiveCells[index] = ShowCell(index);
            }
            // A reused cell keeps its old place among the siblings; they are put in row order.
            ActiveCells[index].transform.SetAsLastSibling();
        }
    }

    private ExtendedBehaviour ShowCell(int index)
    {
        string cellType = GetCellType(index);

        ExtendedBehaviour cell;
        if (FreeCells.TryGetValue(cellType, out Stack<ExtendedBehaviour> freeCells) && freeCells.Count > 0)
        {
            cell = freeCells.Pop();
        }
        else
        {
            cell = CreateCell(cellType);
            CellTypes[cell] = cellType;
        }

        cell.gameObject.SetParent(ListContent.gameObject);
        cell.gameObject.SetActive(true);
        UpdateCell(index, cell);
        PlaceCell(cell, index);
        return cell;
    }

    /// <summary>
    /// Hides a cell and keeps it for the next row of its type.
    /// </summary>
    private void FreeCell(ExtendedBehaviour cell)
    {
        cell.gameObject.SetActive(false);

        string cellType = CellTypes[cell];
        if (!FreeCells.TryGetValue(cellType, out Stack<ExtendedBehaviour> freeCells))
        {
            freeCells = new Stack<ExtendedBehaviour>();
            FreeCells[cellType] = freeCells;
        }
        freeCells.Push(cell);
    }

    #endregion
}
