// Stand-in for the engine's Systems sub-panel of a faction: a card per system it holds.
using System.Linq;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    internal sealed class FactionSystemsSubPanel : SubPanel
    {
        private const float RowHeight = 80f;
        private const int VisibleRows = 4;
        private const float ListHeight = VisibleRows * (RowHeight + 2f);

        private readonly ListLogic List;
        private readonly ButtonLogic MapButton;
        private FactionView Faction;

        public FactionSystemsSubPanel(ISubPanelController panel)
            : base(panel, ListHeight + Spacing + ButtonHeight, "Systems", "icon_vassals", "SubPanel.Systems.Tooltip")
        {
            List = AddList<EntityCardRow>(0, RowHeight, VisibleRows);
            MapButton = Add<ButtonLogic>(0, ListHeight + Spacing, Width, ButtonHeight);
            MapButton.Button.Set("Show on map");
            MapButton.Clicked += () => Highlight(Faction, Faction.Systems.Where(s => s.IsColonized));
        }

        public override void SetEntity(EntityView entity)
        {
            base.SetEntity(entity);
            Faction = (FactionView)entity;
            List.SetItems(Faction.Systems.Where(s => s.IsColonized));
        }
    }
}
