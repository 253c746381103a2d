// Stand-in for the engine's ICharacterRibbonSubController: the engine-side logic behind a ribbon of a character's portrait, name and text.
namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public interface ICharacterRibbonSubController : IControlSubController
    {
    }
}
