// Stand-in for the engine's IControlSubController: the engine-side logic behind a front-end control.
namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IControlSubController
    {
    }
}
