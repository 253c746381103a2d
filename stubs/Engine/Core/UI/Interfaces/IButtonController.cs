// Stand-in for the engine's IButtonController: a button with a label, as the front end shows it for engine code.
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IButtonController : IControlController
    {
        void Set(string text);

        void Set(LazyText text);

        void ShowEnabled(bool enabled);
    }
}
