// Stand-in for the engine's Rebellion Risk sub-panel of a star system: its unrest, its ruler's hold and the neighbours a revolt could draw on.
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    internal sealed class RebellionRiskSubPanel : SubPanel
    {
        private const float BarHeight = 12f;
        private const float RibbonHeight = 56f;
        private const float CardHeight = 96f;
        /// <summary>Unrest runs from 0 to this.</summary>
        private const float MaxUnrest = 100f;

        private readonly BarLogic UnrestBar;
        private readonly RibbonLogic RulerRibbon;
        private readonly EntityCardLogic FactionCard;
        private readonly ButtonLogic NeighboursButton;
        private StarSystemView StarSystem;

        public RebellionRiskSubPanel(ISubPanelController panel)
            : base(panel, BarHeight + RibbonHeight + CardHeight + ButtonHeight + 3 * Spacing, "Rebellion Risk", "security", "SubPanel.RebellionRisk.Tooltip")
        {
            float top = 0;
            UnrestBar = Add<BarLogic>(0, top, Width, BarHeight);
            UnrestBar.Bar.SetColor(ColorLibrary.BarNegative);
            top += BarHeight + Spacing;

            RulerRibbon = Add<RibbonLogic>(0, top, Width, RibbonHeight);
            RulerRibbon.Ribbon.ConfigureRibbon(CharacterRibbonSection.Portrait, CharacterRibbonSection.Name);
            top += RibbonHeight + Spacing;

            FactionCard = Add<EntityCardLogic>(0, top, CardHeight * 144f / 128f, CardHeight);
            top += CardHeight + Spacing;

            NeighboursButton = Add<ButtonLogic>(0, top, Width, ButtonHeight);
            NeighboursButton.Button.Set("Show the neighbours of other factions");
            NeighboursButton.Clicked += () => Highlight(StarSystem, StarSystem.LinkedSystems.Where(s => s.FactionEvenIfEmpty != StarSystem.FactionEvenIfEmpty));
        }

        public override void SetEntity(EntityView entity)
        {
            base.SetEntity(entity);
            StarSystem = (StarSystemView)entity;

            float unrest = System.Math.Max(0f, System.Math.Min(1f, StarSystem.Unrest / MaxUnrest));
            UnrestBar.Bar.Set(unrest);

            string risk = unrest >= 0.6f ? "revolt likely" : unrest >= 0.3f ? "restless" : "calm";
            RulerRibbon.Ribbon.SetActive(StarSystem.CurrentRuler != null);
            if (StarSystem.CurrentRuler != null)
            {
                RulerRibbon.Ribbon.SetCharacter(StarSystem.CurrentRuler, null, null);
                RulerRibbon.Ribbon.SetText(LazyText.Get("Unrest " + (unrest * 100f).ToString("0") + "%: " + risk));
            }

            FactionView faction = StarSystem.Faction;
            FactionCard.Card.SetActive(faction != null);
            if (faction != null)
            {
                FactionCard.Card.Set(faction, null, null);
            }

            NeighboursButton.Button.ShowEnabled(StarSystem.LinkedSystems.Any(s => s.FactionEvenIfEmpty != StarSystem.FactionEvenIfEmpty));
        }
    }
}
