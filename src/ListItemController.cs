using System;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using UnityEngine;

/// <summary>
/// One row of an ExternalListController: the front-end object behind an engine-side list item,
/// which the engine's list logic fills for the row it shows. The row logic places its controls in
/// the row through AddControl.
/// </summary>
internal class ListItemController : ControlController<IListItemSubController>, IControlContainer
{
    public ListItemController() : base() { }

    public void InitializeListItemController(GameManager gameManager, IListItemSubController subController, Vector2 size)
    {
        InitializeControlController(gameManager, subController);
        name = "List Item (" + subController.GetType().Name + ")";
        UIFactory.SetSize(gameObject, size);
    }

    /// <summary>
    /// Called whenever the cell is given a row, including when a reused cell moves to another row.
    /// </summary>
    public void UpdateCell(IListSubController listSubController, int index)
    {
        listSubController.UpdateCell(index, SubController);
    }

    /// <summary>
    /// Makes the control that the sub-controller type drives at rect, from the row's bottom-left,
    /// and returns its engine logic.
    /// </summary>
    public IControlSubController AddControl(Type subControllerType, UIRect rect)
    {
        return ExternalSubPanelController.CreateControl(GameManager, gameObject, subControllerType, rect);
    }
}
