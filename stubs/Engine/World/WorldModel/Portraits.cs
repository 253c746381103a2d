// Stand-in for the engine's portrait storage: DynamicPortraits to and from saved data.
using Telmetra.StarDynasties.Engine.Simulation.Appearance;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.WorldModel
{
    internal static class Portraits
    {
        public static PortraitData ToData(DynamicPortrait portrait)
        {
            if (portrait == null)
            {
                return null;
            }

            return new PortraitData
            {
                ID = portrait.ID,
                Features = new[] { portrait.FaceID, portrait.HairID, portrait.EyebrowsID, portrait.EyesID, portrait.NoseID, portrait.MouthID, portrait.CostumeID, portrait.AccessoryID },
                Colors = Flatten(portrait.HairColor, portrait.IrisColor, portrait.CostumeBaseColor, portrait.CostumeHighlightColor),
                Skin = new[] { portrait.NormalizedSkinColor_HueShift, portrait.NormalizedSkinColor_DarkContrast, portrait.NormalizedSkinColor_ValueShift },
            };
        }

        public static DynamicPortrait FromData(PortraitData data, BiologicalSex sex, int ageInYears, HouseType rankOfHouse)
        {
            var portrait = new DynamicPortrait { Sex = sex, IsVisible = true, AgeInYears = ageInYears, RankOfHouse = rankOfHouse };
            if (data == null)
            {
                return portrait;
            }

            portrait.ID = data.ID;
            portrait.FaceID = data.Features[0];
            portrait.HairID = data.Features[1];
            portrait.EyebrowsID = data.Features[2];
            portrait.EyesID = data.Features[3];
            portrait.NoseID = data.Features[4];
            portrait.MouthID = data.Features[5];
            portrait.CostumeID = data.Features[6];
            portrait.AccessoryID = data.Features[7];
            portrait.HairColor = Color(data.Colors, 0);
            portrait.IrisColor = Color(data.Colors, 1);
            portrait.CostumeBaseColor = Color(data.Colors, 2);
            portrait.CostumeHighlightColor = Color(data.Colors, 3);
            portrait.NormalizedSkinColor_HueShift = data.Skin[0];
            portrait.NormalizedSkinColor_DarkContrast = data.Skin[1];
            portrait.NormalizedSkinColor_ValueShift = data.Skin[2];
            return portrait;
        }

        private static int[] Flatten(params RGBColor[] colors)
        {
            var values = new int[colors.Length * 3];
            for (int i = 0; i < colors.Length; i++)
            {
                values[i * 3] = colors[i].Red;
                values[i * 3 + 1] = colors[i].Green;
                values[i * 3 + 2] = colors[i].Blue;
            }
            return values;
        }

        private static RGBColor Color(int[] values, int index)
        {
            return new RGBColor(values[index * 3], values[index * 3 + 1], values[index * 3 + 2]);
        }
    }
}
