using UnityEngine;

/// <summary>
/// The data side of a ListViewController: the rows, their common size, and the cells that show
/// them. Cells are made per cell type and reused for any row of that type.
/// </summary>
internal interface IListViewController
{
    int GetNumItems();

    /// <summary>
    /// Every row is this size; the height is the distance between rows.
    /// </summary>
    Vector2 GetCellSize();

    string GetCellType(int index);

    ExtendedBehaviour CreateCell(string cellType);

    /// <summary>
    /// Fills a cell of the row's type with the row at index.
    /// </summary>
    void UpdateCell(int index, ExtendedBehaviour cell);

    /// <summary>
    /// Takes back a cell the list no longer needs.
    /// </summary>
    void DestroyCell(ExtendedBehaviour cell);
}
