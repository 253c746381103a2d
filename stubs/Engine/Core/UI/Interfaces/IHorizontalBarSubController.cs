// Stand-in for the engine's IHorizontalBarSubController: the engine-side logic behind a horizontal value bar.
namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IHorizontalBarSubController : IControlSubController
    {
    }
}
