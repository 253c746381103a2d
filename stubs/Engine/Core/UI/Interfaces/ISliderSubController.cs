// Stand-in for the engine's ISliderSubController: the engine-side logic behind a slider.
namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface ISliderSubController : IControlSubController
    {
    }
}
