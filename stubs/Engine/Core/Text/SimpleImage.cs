// Stand-in for the engine's plain image value (an IImage the engine's views hand out).
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Text
{
    /// <summary>
    /// An icon by sprite id and tint.
    /// </summary>
    public class SimpleImage : IImage
    {
        public SimpleImage(string id, RGBColor color)
        {
            ID = id;
            Color = color;
        }

        public string ID { get; }

        public RGBColor Color { get; }

        public override string ToString()
        {
            return ID;
        }
    }
}
