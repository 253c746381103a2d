// Stand-in for the engine's IListSubController: the engine-side logic behind a list (its rows and their cell types).
using System;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IListSubController : IControlSubController
    {
        int NumItems { get; }

        UISize CellSize { get; }

        /// <summary>
        /// The type of the row's sub-controller (an IListItemSubController that Game.UIManager
        /// creates for the cell).
        /// </summary>
        Type GetCellType(int index);

        /// <summary>
        /// Fills the row's item logic with the row at index (the front end reuses cells).
        /// </summary>
        void UpdateCell(int index, IListItemSubController cell);
    }
}
