// Stand-in for the engine's Installations sub-panel of a star system: its installations, each showing on the map the systems it covers.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.UI
{
    internal sealed class InstallationsSubPanel : SubPanel
    {
        private const float RowHeight = 32f;
        private const int VisibleRows = 5;
        private const float ListHeight = VisibleRows * (RowHeight + 2f);

        private readonly ListLogic List;
        private readonly ButtonLogic MapButton;
        private StarSystemView StarSystem;

        public InstallationsSubPanel(ISubPanelController panel)
            : base(panel, ListHeight + Spacing + ButtonHeight, "Installations", "administration", "SubPanel.Installations.Tooltip")
        {
            List = AddList<ButtonRow>(0, RowHeight, VisibleRows);
            MapButton = Add<ButtonLogic>(0, ListHeight + Spacing, Width, ButtonHeight);
            MapButton.Button.Set("Show on map");
            MapButton.Clicked += () => Highlight(StarSystem, new[] { StarSystem });
        }

        public override void SetEntity(EntityView entity)
        {
            base.SetEntity(entity);
            StarSystem = (StarSystemView)entity;

            List.SetItems(StarSystem.Data.Installations.Select(i => new ButtonItem(
                i.Name + (i.IsFunctional ? " (working)" : " (out of order)"),
                () => Highlight(StarSystem, GetCoveredSystems(i)))));
        }

        /// <summary>A defence platform covers the neighbouring systems too.</summary>
        private IEnumerable<StarSystemView> GetCoveredSystems(InstallationData installation)
        {
            IEnumerable<StarSystemView> covered = new[] { StarSystem };
            return installation.Name == "Defence Platform" ? covered.Concat(StarSystem.LinkedSystems) : covered;
        }
    }
}
