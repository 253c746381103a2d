// Stand-in for the engine's ICharacterCardSubController: the engine-side logic behind a character's card.
namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface ICharacterCardSubController : IControlSubController
    {
    }
}
