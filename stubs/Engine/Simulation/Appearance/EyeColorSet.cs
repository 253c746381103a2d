// Stand-in for the engine's eye colour set: the iris colours a portrait may have.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Appearance
{
    public static class EyeColorSet
    {
        public static readonly IList<RGBColor> ColorList = new List<RGBColor>
        {
            new RGBColor(70, 45, 25),
            new RGBColor(120, 80, 40),
            new RGBColor(90, 110, 50),
            new RGBColor(60, 120, 90),
            new RGBColor(70, 110, 170),
            new RGBColor(140, 170, 200),
            new RGBColor(120, 120, 130),
            new RGBColor(150, 60, 160),
        }.AsReadOnly();
    }
}
