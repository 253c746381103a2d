/*
 * Serves as the data source for a ListViewController, which Awake creates and the initializer
 * hands this object to. The list view asks for item count, cell size, cell type names and new
 * cells, and this class answers from the subcontroller. GetCellType records each type name with
 * its Type so that CreateCell can find the subcontroller class again from the name alone. The
 * margin is added only to the row height the list view lays out.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;
using Rect = UnityEngine.Rect;

internal class ExternalListController : ControlController<IListSubController>, IListController, IListViewController
{
    private ListViewController ListView;

    /// <summary>
    /// This fills as the list view asks for cell types, mapping each Type.Name string to its Type.
    /// </summary>
    private Dictionary<string, Type> TypeMap = new Dictionary<string, Type>();
    private float Margin;

    #region Constructors

    public ExternalListController() : base() { }

    #endregion

    #region MonoBehaviour

    public override Telmetra.StarDynasties.Engine.UI.UIRect Rect
    {
        get
        {
            return base.Rect;
            
        }
        set
        {
            base.Rect = value;
            // The list view is given the wrapper's width and height at the local origin, so it
            // keeps filling the wrapper.
            UIFactory.SetPositionInFixedParent(ListView.gameObject, new Rect(0, 0, value.Width, value.Height));
        }
    }

    void Awake()
    {
        name = "List View Wrapper (Uninitialized)";
        ListView = ListViewController.Create(gameObject);
    }

    public void InitializeExternalListController(GameManager gameManager, IListSubController subController, Rect targetRect, float margin)
    {
        InitializeControlController(gameManager, subController, targetRect);

        Margin = margin;

        UIFactory.SetPositionInFixedParent(ListView.gameObject, new Rect(0, 0, targetRect.width, targetRect.height));

        // The list view is set up last, after the margin and size are in place, because it asks
        // this object for data.
        ListView.InitializeListViewController(this);

        name = "List View Wrapper (Initialized)";
    }

    #endregion

    #region IListController Implementation

    public void ReloadData()
    {
        ListView.ReloadData();
    }

    #endregion

    #region IListViewController Implementation

    public float GetIndexOfTopRow()
    {
        return ListView.GetIndexOfTopRow();
    }

    public void ScrollToRow(float index)
    {
        ListView.ScrollToRow(index);
    }

    public int GetNumItems()
    {
        return SubController.NumItems;
    }

    public Vector2 GetCellSize()
    {
        // The margin spaces the rows apart: a 200 by 40 cell with a margin of 5 gives a row size
        // of 200 by 45.
        return new Vector2(SubController.CellSize.Width, SubController.CellSize.Height + Margin);
    }

    public string GetCellType(int index)
    {
        Type cellType = SubController.GetCellType(index);

        // The list view only ever sees this name, so the map is what lets CreateCell recover the
        // Type.
        TypeMap[cellType.Name] = cellType;

        return cellType.Name;
    }

    public ExtendedBehaviour CreateCell(string cellType)
    {
        ListItemController behaviour = UIFactory.CreateWithComponent<ListItemController>(null);

        // The name must already have come back from GetCellType, or the dictionary lookup throws.
        IListItemSubController subController = GameManager.Game.UIManager.GetSubController<ListItemController>(TypeMap[cellType], behaviour) as IListItemSubController;

        // The cell gets the subcontroller's cell size without the margin.
        behaviour.InitializeListItemController(GameManager, subController, new Vector2(SubController.CellSize.Width, SubController.CellSize.Height));

        return behaviour;
    }

    /// <summary>
    /// Cells passed here must be ones CreateCell made, since they are cast to ListItemController.
    /// </summary>
    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as ListItemController).UpdateCell(SubController, index);
    }

    public void DestroyCell(ExtendedBehaviour cell)
    {
        UnityEngine.Object.Destroy(cell.gameObject);
    }

    #endregion
}
