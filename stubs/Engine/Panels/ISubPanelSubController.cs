// Stand-in for the engine's ISubPanelSubController: the engine-side logic of one entity sub-panel, made by Game.UIManager from the factory's PanelType.
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface ISubPanelSubController : IControlSubController
    {
        /// <summary>Shows the entity; a pooled sub-panel is given one entity after another.</summary>
        void SetEntity(EntityView entity);
    }
}
