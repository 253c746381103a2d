// Stand-in for the engine's Claimants sub-panel of a star system: its ruler, heir and liege.
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    internal sealed class ClaimantsSubPanel : SubPanel
    {
        private const float CardHeight = 116f;
        private const float CardWidth = CardHeight * 144f / 128f;
        private const float RibbonHeight = (CardHeight - Spacing) / 2f;

        private readonly CharacterCardLogic RulerCard;
        private readonly RibbonLogic HeirRibbon;
        private readonly RibbonLogic LiegeRibbon;
        private readonly ButtonLogic MapButton;
        private StarSystemView StarSystem;

        public ClaimantsSubPanel(ISubPanelController panel)
            : base(panel, CardHeight + Spacing + ButtonHeight, "Claimants", "icon_importanceconcept", "SubPanel.Claimants.Tooltip")
        {
            RulerCard = Add<CharacterCardLogic>(0, 0, CardWidth, CardHeight);

            float ribbonLeft = CardWidth + Spacing;
            HeirRibbon = Add<RibbonLogic>(ribbonLeft, 0, Width - ribbonLeft, RibbonHeight);
            HeirRibbon.Ribbon.ConfigureRibbon(CharacterRibbonSection.Portrait, CharacterRibbonSection.Name);
            LiegeRibbon = Add<RibbonLogic>(ribbonLeft, RibbonHeight + Spacing, Width - ribbonLeft, RibbonHeight);
            LiegeRibbon.Ribbon.ConfigureRibbon(CharacterRibbonSection.Portrait, CharacterRibbonSection.Name);

            MapButton = Add<ButtonLogic>(0, CardHeight + Spacing, Width, ButtonHeight);
            MapButton.Clicked += () => Highlight(StarSystem, StarSystem.World.Systems.Where(s => s.CurrentRuler != null && s.CurrentRuler == StarSystem.CurrentRuler).Concat(new[] { StarSystem }));
        }

        public override void SetEntity(EntityView entity)
        {
            base.SetEntity(entity);
            StarSystem = (StarSystemView)entity;

            CharacterView ruler = StarSystem.CurrentRuler;
            RulerCard.Card.SetActive(ruler != null);
            if (ruler != null)
            {
                RulerCard.Card.SetCharacter(ruler, null, null);
            }

            ShowClaimant(HeirRibbon, StarSystem.Heir, "Heir to the system");
            ShowClaimant(LiegeRibbon, StarSystem.CurrentLeader, "Leader of " + (StarSystem.Faction == null ? "no faction" : StarSystem.Faction.GetName()));

            MapButton.Button.Set(ruler == null ? "Unclaimed. Show on map" : "Show the systems " + ruler.GetName(true) + " rules");
        }

        private static void ShowClaimant(RibbonLogic ribbon, CharacterView character, string role)
        {
            ribbon.Ribbon.SetActive(character != null);
            if (character != null)
            {
                ribbon.Ribbon.SetCharacter(character, null, null);
                ribbon.Ribbon.SetText(LazyText.Get(role));
            }
        }
    }
}
