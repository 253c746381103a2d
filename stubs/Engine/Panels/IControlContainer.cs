// Stand-in for the engine's IControlContainer: a front-end area (a sub-panel, a list row) into which engine code places controls.
using System;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IControlContainer
    {
        /// <summary>
        /// Makes the front-end control that the sub-controller type drives (a button for an
        /// IButtonSubController, a list for an IListSubController, ...), places it at rect (from
        /// the container's bottom-left) and returns the sub-controller made for it.
        /// </summary>
        IControlSubController AddControl(Type subControllerType, UIRect rect);
    }
}
