// Stand-in for the engine's PointerData: a pointer event the front end hands the engine's controls; nothing reads its button or position.
using System;

namespace Telmetra.StarDynasties.Engine.UI
{
    public class PointerData : EventArgs
    {
        public PointerData(bool isRightButton, float x, float y)
        {
        }
    }
}
