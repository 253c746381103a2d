// Stand-in for the engine's DynamicPortrait: a portrait made of numbered features and colours.
using System;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Simulation.Appearance
{
    /// <summary>
    /// Each feature is an id from 0 to its Max...ID; stepping past either end wraps round, so the
    /// new-game screen's arrows can step ids freely. Plain get/set properties, so a save can keep it.
    /// </summary>
    public class DynamicPortrait : IPortrait
    {
        private int _FaceID, _HairID, _EyebrowsID, _EyesID, _NoseID, _MouthID, _CostumeID, _AccessoryID;

        public DynamicPortrait()
        {
            HairColor = HairColorSet.ColorList[0];
            IrisColor = EyeColorSet.ColorList[0];
            CostumeBaseColor = new RGBColor(60, 60, 70);
            CostumeHighlightColor = new RGBColor(200, 170, 60);
        }

        public int MaxFaceID => 5;
        public int MaxHairID => 11;
        public int MaxEyebrowsID => 5;
        public int MaxEyesID => 7;
        public int MaxNoseID => 5;
        public int MaxMouthID => 7;
        public int MaxCostumeID => 9;
        public int MaxAccessoryID => 6;

        public BiologicalSex Sex { get; set; }

        public bool IsVisible { get; set; }

        public int AgeInYears { get; set; }

        public HouseType RankOfHouse { get; set; }

        /// <summary>The facing direction: 0 or 1.</summary>
        public int ID { get; set; }

        public int FaceID { get => _FaceID; set => _FaceID = Wrap(value, MaxFaceID); }
        public int HairID { get => _HairID; set => _HairID = Wrap(value, MaxHairID); }
        public int EyebrowsID { get => _EyebrowsID; set => _EyebrowsID = Wrap(value, MaxEyebrowsID); }
        public int EyesID { get => _EyesID; set => _EyesID = Wrap(value, MaxEyesID); }
        public int NoseID { get => _NoseID; set => _NoseID = Wrap(value, MaxNoseID); }
        public int MouthID { get => _MouthID; set => _MouthID = Wrap(value, MaxMouthID); }
        public int CostumeID { get => _CostumeID; set => _CostumeID = Wrap(value, MaxCostumeID); }
        public int AccessoryID { get => _AccessoryID; set => _AccessoryID = Wrap(value, MaxAccessoryID); }

        public RGBColor HairColor { get; set; }
        public RGBColor IrisColor { get; set; }
        public RGBColor CostumeBaseColor { get; set; }
        public RGBColor CostumeHighlightColor { get; set; }

        public float NormalizedSkinColor_HueShift { get; set; }
        public float NormalizedSkinColor_DarkContrast { get; set; }
        public float NormalizedSkinColor_ValueShift { get; set; }

        /// <summary>
        /// A costume colour that sets off the house colour (CostumeHighlightColor): mostly a dark
        /// shade of it, sometimes its complement, sometimes a plain dark cloth.
        /// </summary>
        public RGBColor PickCostumeColorIntelligently(Probability probability)
        {
            RGBColor house = CostumeHighlightColor;
            switch (probability.Next(4))
            {
                case 0:
                    return new RGBColor(255 - house.Red, 255 - house.Green, 255 - house.Blue);
                case 1:
                    int grey = 25 + probability.Next(40);
                    return new RGBColor(grey, grey, grey + 10);
                default:
                    return new RGBColor(house.Red / 2, house.Green / 2, house.Blue / 2);
            }
        }

        /// <summary>
        /// Sets every feature and colour at random, for characters the world creates.
        /// </summary>
        public void Randomize(Random random, BiologicalSex sex)
        {
            Sex = sex;
            ID = random.Next(2);
            FaceID = random.Next(MaxFaceID + 1);
            HairID = random.Next(MaxHairID + 1);
            EyebrowsID = random.Next(MaxEyebrowsID + 1);
            EyesID = random.Next(MaxEyesID + 1);
            NoseID = random.Next(MaxNoseID + 1);
            MouthID = random.Next(MaxMouthID + 1);
            CostumeID = random.Next(MaxCostumeID + 1);
            AccessoryID = random.Next(MaxAccessoryID + 1);
            HairColor = HairColorSet.ColorList[random.Next(HairColorSet.ColorList.Count)];
            IrisColor = EyeColorSet.ColorList[random.Next(EyeColorSet.ColorList.Count)];
            NormalizedSkinColor_HueShift = random.Next(3) * 0.5f;
            NormalizedSkinColor_DarkContrast = random.Next(3) * 0.5f;
            NormalizedSkinColor_ValueShift = random.Next(3) * 0.5f;
            CostumeHighlightColor = new RGBColor(25 + 110 * random.Next(3), 25 + 110 * random.Next(3), 25 + 110 * random.Next(3));
            CostumeBaseColor = PickCostumeColorIntelligently(new Probability(random));
        }

        private static int Wrap(int value, int max)
        {
            int count = max + 1;
            return ((value % count) + count) % count;
        }
    }
}
