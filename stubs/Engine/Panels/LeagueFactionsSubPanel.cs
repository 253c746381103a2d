// Stand-in for the engine's Factions sub-panel of a league: a card per living faction in it.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    internal sealed class LeagueFactionsSubPanel : SubPanel
    {
        private const float RowHeight = 80f;
        private const int VisibleRows = 4;
        private const float ListHeight = VisibleRows * (RowHeight + 2f);

        private readonly ListLogic List;
        private readonly ButtonLogic MapButton;
        private LeagueView League;

        public LeagueFactionsSubPanel(ISubPanelController panel)
            : base(panel, ListHeight + Spacing + ButtonHeight, "Factions", "diplomacy", "SubPanel.Factions.Tooltip")
        {
            List = AddList<EntityCardRow>(0, RowHeight, VisibleRows);
            MapButton = Add<ButtonLogic>(0, ListHeight + Spacing, Width, ButtonHeight);
            MapButton.Button.Set("Show the league on map");
            MapButton.Clicked += () => Highlight(League, GetFactions().SelectMany(f => f.Systems).Where(s => s.IsColonized));
        }

        public override void SetEntity(EntityView entity)
        {
            base.SetEntity(entity);
            League = (LeagueView)entity;
            List.SetItems(GetFactions());
        }

        private IEnumerable<FactionView> GetFactions()
        {
            return League.World.Factions.Where(f => f.League == League && !f.IsDead);
        }
    }
}
