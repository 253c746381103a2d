// Stand-in for the engine's IEntityCardSubController: the engine-side logic behind an entity's card.
namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface IEntityCardSubController : IControlSubController
    {
    }
}
