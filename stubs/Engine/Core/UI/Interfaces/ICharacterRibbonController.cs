// Stand-in for the engine's ICharacterRibbonController: a ribbon of a character's portrait, name and text, as the front end shows it for engine code.
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface ICharacterRibbonController : IControlController
    {
        void ConfigureRibbon(params CharacterRibbonSection[] sections);

        void SetCharacter(CharacterView character, CharacterView contrastCharacter, WorldTime atTime);

        void SetText(LazyText text);
    }
}
