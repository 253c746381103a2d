// Stand-in for the engine's IControlController: a front-end control that engine code places, shows and listens to.
using System;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IControlController
    {
        UISize Size { get; }

        UIRect Rect { get; set; }

        event EventHandler<PointerData> Clicked;

        event EventHandler<PointerData> PointerEntered;

        event EventHandler<PointerData> PointerExited;

        void SetActive(bool isActive);

        /// <summary>Removes the control.</summary>
        void Release();
    }
}
