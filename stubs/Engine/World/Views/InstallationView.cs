// Stand-in for the engine's InstallationView: one installation of a star system.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Views
{
    /// <summary>
    /// An installation: its picture, icon and whether it works. Images are looked up by name under
    /// InstallationImages/.
    /// </summary>
    public class InstallationView
    {
        /// <summary>The shared overlays of an installation card.</summary>
        public static readonly IImage RangedIconUnderlay = new SimpleImage("border2px_wshadow", ColorLibrary.WindowBackgroundDarkerTint);
        public static readonly IImage RangedIcon = new SimpleImage("righttrianglemarker", ColorLibrary.Yellow);
        public static readonly IImage EffectsIconUnderlay = new SimpleImage("border2px_wshadow", ColorLibrary.WindowBackgroundDarkerTint);
        public static readonly IImage UnderConstructionIcon = new SimpleImage("update_locked", ColorLibrary.Disabled);

        private readonly InstallationData Data;

        internal InstallationView(InstallationData data)
        {
            Data = data;
        }

        public IImage Image => new SimpleImage(Data.Name.Replace(" ", string.Empty), ColorLibrary.TextNormal);

        /// <summary>A tint over the picture, null when there is none.</summary>
        public IImage ImageTint => Data.IsFunctional ? null : new SimpleImage("update_locked", ColorLibrary.Disabled);

        public RGBColor BorderColor => Data.IsFunctional ? ColorLibrary.Positive : ColorLibrary.Disabled;

        public IImage Icon => new SimpleImage("icon_" + Data.Name.Replace(" ", string.Empty).ToLowerInvariant(), ColorLibrary.TextNormal);

        public bool IsFunctional => Data.IsFunctional;

        /// <summary>Defence platforms reach the neighbouring systems.</summary>
        public bool IsRanged => Data.Name == "Defence Platform";

        public void AppendEffectIcons(IList<IImage> list)
        {
            if (Data.IsFunctional)
            {
                list.Add(new SimpleImage("icon_money", ColorLibrary.Positive));
            }
        }
    }
}
