// Stand-in for the engine's UIRect: a rectangle in interface units, x and y from the bottom left as Unity's Rect.
namespace Telmetra.StarDynasties.Engine.UI
{
    public readonly struct UIRect
    {
        public UIRect(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; }

        public float Y { get; }

        public float Width { get; }

        public float Height { get; }
    }
}
