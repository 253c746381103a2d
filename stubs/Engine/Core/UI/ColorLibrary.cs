// Stand-in for the engine's ColorLibrary: the interface colours, by role.
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.UI
{
    /// <summary>
    /// A dark theme: dark blue-grey panels, light text, green gains, red losses, gold links.
    /// </summary>
    public static class ColorLibrary
    {
        public static readonly RGBColor Background = new RGBColor(18, 22, 30);
        public static readonly RGBColor WindowBackground = new RGBColor(24, 29, 40);
        public static readonly RGBColor WindowBackgroundDarkerTint = new RGBColor(14, 17, 24);
        public static readonly RGBColor WindowEdge = new RGBColor(92, 104, 128);
        public static readonly RGBColor WindowHeaderText = new RGBColor(232, 220, 190);
        public static readonly RGBColor Header = new RGBColor(210, 196, 160);
        public static readonly RGBColor Seperator = new RGBColor(70, 80, 100);

        public static readonly RGBColor BottomToolbarBackground = new RGBColor(20, 24, 33);
        public static readonly RGBColor BottomToolbarPattern = new RGBColor(38, 45, 60);
        public static readonly RGBColor BottomToolbarTint = new RGBColor(52, 62, 84);

        public static readonly RGBColor UIHighlighted = new RGBColor(120, 150, 200);
        public static readonly RGBColor UIHighlightedDarker = new RGBColor(64, 80, 110);
        public static readonly RGBColor ButtonHighlightImportant = new RGBColor(200, 150, 40);
        public static readonly RGBColor ButtonHighlightSecondary = new RGBColor(90, 120, 170);
        public static readonly RGBColor CharacterSlotTint = new RGBColor(44, 52, 70);
        public static readonly RGBColor Disabled = new RGBColor(96, 96, 96);

        public static readonly RGBColor Textbox = new RGBColor(32, 38, 52);
        public static readonly RGBColor TextboxDark = new RGBColor(22, 26, 36);
        public static readonly RGBColor TextboxLight = new RGBColor(48, 56, 76);
        public static readonly RGBColor TextboxStrong = new RGBColor(60, 72, 98);

        public static readonly RGBColor TextNormal = new RGBColor(220, 224, 232);
        public static readonly RGBColor TextDarker = new RGBColor(150, 156, 168);
        public static readonly RGBColor TextHighlighted = new RGBColor(255, 240, 200);
        public static readonly RGBColor TextTooltipped = new RGBColor(150, 200, 255);
        public static readonly RGBColor TextTooltippedClickable = new RGBColor(240, 190, 80);
        public static readonly RGBColor TextTooltippedClickableHovered = new RGBColor(255, 225, 140);
        public static readonly RGBColor TextInactiveTooltipOrClickable = new RGBColor(180, 170, 140);

        public static readonly RGBColor Positive = new RGBColor(90, 200, 110);
        public static readonly RGBColor Negative = new RGBColor(225, 80, 70);
        public static readonly RGBColor NeutralValue = new RGBColor(120, 190, 230);
        public static readonly RGBColor BarPositive = new RGBColor(60, 150, 80);
        public static readonly RGBColor BarNegative = new RGBColor(170, 55, 50);

        public static readonly RGBColor Purple = new RGBColor(150, 90, 200);
        public static readonly RGBColor Red3 = new RGBColor(140, 30, 30);
        public static readonly RGBColor Yellow = new RGBColor(240, 210, 60);
        public static readonly RGBColor Yellow2 = new RGBColor(200, 170, 40);

        /// <summary>
        /// One colour per house role, in the roles' order.
        /// </summary>
        private static readonly RGBColor[] RoleColors =
        {
            new RGBColor(200, 90, 80),
            new RGBColor(80, 150, 220),
            new RGBColor(220, 180, 60),
            new RGBColor(100, 190, 110),
            new RGBColor(170, 110, 210),
            new RGBColor(90, 200, 200),
            new RGBColor(220, 130, 50),
        };

        public static RGBColor GetColor(HouseRole role)
        {
            int index = (int)role;
            return index >= 0 && index < RoleColors.Length ? RoleColors[index] : TextNormal;
        }
    }
}
