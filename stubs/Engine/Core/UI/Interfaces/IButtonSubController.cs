// Stand-in for the engine's IButtonSubController: the engine-side logic behind a button with a label.
namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IButtonSubController : IControlSubController
    {
    }
}
