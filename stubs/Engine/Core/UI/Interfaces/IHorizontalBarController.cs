// Stand-in for the engine's IHorizontalBarController: a horizontal value bar, as the front end shows it for engine code.
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IHorizontalBarController : IControlController
    {
        void Set(float value);

        void SetColors(RGBColor positive, RGBColor neutral, RGBColor negative);

        void SetColor(RGBColor color);
    }
}
