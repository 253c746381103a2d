using UnityEngine;

/// <summary>
/// A virtualised list whose rows each have their own height, read from an
/// IDynamicListViewController; the list is as wide as the controller's cell width.
/// </summary>
internal class DynamicListViewController : ListViewController
{
    private IDynamicListViewController DynamicController;

    public static new DynamicListViewController Create(GameObject parent)
    {
        GameObject scrollView = Object.Instantiate(Resources.Load<GameObject>("UI/Scroll View"), parent.transform);
        return scrollView.AddComponent<DynamicListViewController>();
    }

    /// <summary>
    /// Rows are read on the next ReloadData.
    /// </summary>
    public void InitializeListViewController(IDynamicListViewController controller)
    {
        DynamicController = controller;
    }

    protected override int GetNumItems()
    {
        return DynamicController.NumItems;
    }

    protected override float GetRowHeight(int index)
    {
        return DynamicController.GetCellHeight(index);
    }

    protected override string GetCellType(int index)
    {
        return DynamicController.GetCellType(index);
    }

    protected override ExtendedBehaviour CreateCell(string cellType)
    {
        return DynamicController.CreateCell(cellType);
    }

    protected override void UpdateCell(int index, ExtendedBehaviour cell)
    {
        DynamicController.UpdateCell(index, cell);
    }

    protected override void DestroyCell(ExtendedBehaviour cell)
    {
        DynamicController.DestroyCell(cell);
    }

    protected override void SizeContent(float listHeight)
    {
        base.SizeContent(listHeight);
        ListContent.anchorMax = new Vector2(0f, 1f);
        ListContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, DynamicController.CellWidth);
    }
}
