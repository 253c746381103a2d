// Stand-in for the engine's UISize: a width and height in interface units.
using System;

namespace Telmetra.StarDynasties.Engine.UI
{
    /// <summary>
    /// Equal sizes are equal values (the front end pools sub-panels by factory and size).
    /// </summary>
    public readonly struct UISize : IEquatable<UISize>
    {
        public UISize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }

        public float Height { get; }

        public bool Equals(UISize other)
        {
            return Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is UISize other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Width.GetHashCode() * 397 ^ Height.GetHashCode();
        }

        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }
}
