// Stand-in for the engine's LanguageGender: the grammatical gender of a name (Russian needs it).
namespace Telmetra.StarDynasties.Engine
{
    public enum LanguageGender
    {
        Masculine,
        Feminine,
        Neuter,
    }
}
