// Stand-in for the engine's IControlController: a front-end control that engine code places, shows and listens to.
using System;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IControlController
    {
        UIRect Rect { get; set; }

        event EventHandler<PointerData> Clicked;

        void SetActive(bool isActive);
    }
}
