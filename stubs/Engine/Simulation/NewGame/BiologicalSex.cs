// Stand-in for the engine's BiologicalSex of characters and portraits.
namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// The front end spells the values both ways (Male in the contacts filter, MALE in the portrait
    /// selector), so the upper-case names are aliases of the same values.
    /// </summary>
    public enum BiologicalSex
    {
        Male = 0,
        Female = 1,
        MALE = Male,
        FEMALE = Female,
    }
}
