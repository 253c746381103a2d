// Stand-in for the engine's UIPoint: a point in interface units.
namespace Telmetra.StarDynasties.Engine.UI
{
    public readonly struct UIPoint
    {
        public UIPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }
    }
}
