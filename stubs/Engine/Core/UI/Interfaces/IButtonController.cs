// Stand-in for the engine's IButtonController: a button with a label, as the front end shows it for engine code.
namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IButtonController : IControlController
    {
        void Set(string text);

        void ShowEnabled(bool enabled);
    }
}
