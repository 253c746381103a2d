// Stand-in for the engine's Language: the languages the game's text comes in.
namespace Telmetra.StarDynasties.Engine
{
    public enum Language
    {
        English,
        German,
        Russian
    }
}
