// Stand-in for the engine's IPortrait: a character's face as the engine hands it to the front end.
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Appearance
{
    /// <summary>
    /// What the front end draws a portrait from: numbered features and their colours.
    /// <see cref="Simulation.Appearance.DynamicPortrait"/> is the one the engine makes.
    /// </summary>
    public interface IPortrait
    {
        BiologicalSex Sex { get; }

        bool IsVisible { get; }

        /// <summary>The facing direction: 0 or 1.</summary>
        int ID { get; }

        int FaceID { get; }
        int HairID { get; }
        int EyebrowsID { get; }
        int EyesID { get; }
        int NoseID { get; }
        int MouthID { get; }
        int CostumeID { get; }
        int AccessoryID { get; }

        RGBColor HairColor { get; }
        RGBColor IrisColor { get; }
        RGBColor CostumeBaseColor { get; }
        RGBColor CostumeHighlightColor { get; }

        float NormalizedSkinColor_HueShift { get; }
        float NormalizedSkinColor_ValueShift { get; }
    }
}
