// Stand-in for the engine's PointerData: a pointer event as the engine's controls see it (button and screen position).
using System;

namespace Telmetra.StarDynasties.Engine.UI
{
    public class PointerData : EventArgs
    {
        public PointerData(bool isRightButton, float x, float y)
        {
            IsRightButton = isRightButton;
            Position = new UIPoint(x, y);
        }

        public bool IsRightButton { get; }

        /// <summary>Screen position, from the bottom left.</summary>
        public UIPoint Position { get; }
    }
}
