// Stand-in for the engine's IImage: an icon named by sprite id, with its tint.
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Text
{
    /// <summary>
    /// An icon: the front end looks the sprite up by ID and tints it with Color.
    /// </summary>
    public interface IImage
    {
        string ID { get; }

        RGBColor Color { get; }
    }
}
