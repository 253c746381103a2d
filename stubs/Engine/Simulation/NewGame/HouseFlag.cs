// Stand-in for the engine's HouseFlag: a house's colour and emblem.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine
{
    public class HouseFlag
    {
        /// <summary>
        /// The emblems a flag can carry, as sprite ids (looked up under FactionEmblems/).
        /// </summary>
        public static readonly IList<string> EmblemIDList = new List<string>
        {
            "emblem_comet", "emblem_crown", "emblem_eagle", "emblem_eye", "emblem_gear",
            "emblem_lion", "emblem_moon", "emblem_ring", "emblem_star", "emblem_sword",
        }.AsReadOnly();

        /// <param name="emblemIndex">Index into <see cref="EmblemIDList"/>.</param>
        public HouseFlag(RGBColor primaryColor, int emblemIndex)
        {
            PrimaryColor = primaryColor;
            EmblemID = EmblemIDList[emblemIndex];
        }

        public RGBColor PrimaryColor { get; }

        public string EmblemID { get; }
    }
}
