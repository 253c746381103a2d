/// <summary>
/// The data side of a DynamicListViewController: like IListViewController, but each row has its
/// own height and all cells share one width.
/// </summary>
internal interface IDynamicListViewController
{
    int NumItems { get; }

    float CellWidth { get; }

    string GetCellType(int index);

    float GetCellHeight(int index);

    ExtendedBehaviour CreateCell(string cellType);

    void UpdateCell(int index, ExtendedBehaviour cell);

    void DestroyCell(ExtendedBehaviour cell);
}
