// Stand-in for the engine's RGBColor: a colour as 0-255 channels, written as hex for rich text.
using System;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Utility
{
    public readonly struct RGBColor : IEquatable<RGBColor>
    {
        public RGBColor(int red, int green, int blue)
            : this(red, green, blue, 255)
        {
        }

        [System.Text.Json.Serialization.JsonConstructor]
        public RGBColor(int red, int green, int blue, int alpha)
        {
            Red = Clamp(red);
            Green = Clamp(green);
            Blue = Clamp(blue);
            Alpha = Clamp(alpha);
        }

        public int Red { get; }

        public int Green { get; }

        public int Blue { get; }

        public int Alpha { get; }

        /// <summary>
        /// "RRGGBB", or "RRGGBBAA" when not opaque (as rich-text colour tags take it after '#').
        /// </summary>
        public string ToHex()
        {
            return Alpha == 255
                ? string.Format("{0:X2}{1:X2}{2:X2}", Red, Green, Blue)
                : string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", Red, Green, Blue, Alpha);
        }

        /// <summary>
        /// Writes the colour as a rich-text colour value, "#RRGGBB[AA]".
        /// </summary>
        public void AppendTo(TextBuilder textBuilder)
        {
            textBuilder.Append("#").Append(ToHex());
        }

        public bool Equals(RGBColor other)
        {
            return Red == other.Red && Green == other.Green && Blue == other.Blue && Alpha == other.Alpha;
        }

        public override bool Equals(object obj)
        {
            return obj is RGBColor other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (Red << 24) | (Green << 16) | (Blue << 8) | Alpha;
        }

        public override string ToString()
        {
            return "#" + ToHex();
        }

        private static int Clamp(int value)
        {
            return value < 0 ? 0 : value > 255 ? 255 : value;
        }
    }
}
