// Stand-in for the engine's ISubPanelController: the front-end area of one entity sub-panel (a tab), as engine code fills it.
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface ISubPanelController : IControlContainer
    {
        /// <summary>The room the sub-panel has under its title: its width, and its height at most.</summary>
        UISize Size { get; }

        void SetTitle(LazyText title, LazyText tooltip, string icon);

        /// <summary>The height the sub-panel's controls take; the panel shrinks or grows to it.</summary>
        void SetHeight(float height);
    }
}
