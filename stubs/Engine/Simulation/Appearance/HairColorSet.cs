// Stand-in for the engine's hair colour set: the hair colours a portrait may have.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Appearance
{
    public static class HairColorSet
    {
        /// <summary>From black through browns and reds to blond, grey and white.</summary>
        public static readonly IList<RGBColor> ColorList = new List<RGBColor>
        {
            new RGBColor(20, 16, 14),
            new RGBColor(59, 40, 28),
            new RGBColor(99, 64, 38),
            new RGBColor(140, 90, 50),
            new RGBColor(165, 60, 30),
            new RGBColor(200, 150, 80),
            new RGBColor(230, 205, 140),
            new RGBColor(150, 150, 150),
            new RGBColor(235, 235, 230),
        }.AsReadOnly();
    }
}
