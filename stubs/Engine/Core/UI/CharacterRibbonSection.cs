// Stand-in for the engine's CharacterRibbonSection: the parts a character ribbon can show.
namespace Telmetra.StarDynasties.Engine.UI
{
    public enum CharacterRibbonSection
    {
        Portrait,
        Name
    }
}
