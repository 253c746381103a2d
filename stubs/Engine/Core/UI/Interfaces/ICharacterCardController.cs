// Stand-in for the engine's ICharacterCardController: a character's card, as the front end shows it for engine code.
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface ICharacterCardController : IControlController
    {
        void SetCharacter(CharacterView character, CharacterView contrastCharacter, WorldTime atTime);
    }
}
