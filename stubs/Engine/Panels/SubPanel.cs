// Stand-in for the engine's base of entity sub-panels: lays controls out from the top of the front-end area and titles the tab.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    /// <summary>
    /// A sub-panel builds its controls once, in its constructor (the front end pools it per factory
    /// and size), and fills them for each entity it is given.
    /// </summary>
    internal abstract class SubPanel : ISubPanelSubController
    {
        protected const float ButtonHeight = 32f;
        protected const float Spacing = 6f;
        /// <summary>Room a list keeps at its right for its scroll bar.</summary>
        protected const float ScrollBarWidth = 20f;

        private readonly ISubPanelController Panel;
        private readonly string Title;
        private readonly string Icon;
        private readonly string TooltipTextKey;

        protected SubPanel(ISubPanelController panel, float height, string title, string icon, string tooltipTextKey)
        {
            Panel = panel;
            Width = panel.Size.Width;
            Height = height;
            Title = title;
            Icon = icon;
            TooltipTextKey = tooltipTextKey;
            Panel.SetHeight(height);
        }

        protected float Width { get; }

        protected float Height { get; }

        /// <summary>Places a control of the logic type T, top measured down from the panel's top.</summary>
        protected T Add<T>(float left, float top, float width, float height) where T : class, IControlSubController
        {
            return (T)Panel.AddControl(typeof(T), new UIRect(left, Height - top - height, width, height));
        }

        protected ListLogic AddList<T>(float top, float rowHeight, int visibleRows) where T : RowLogic
        {
            // ExternalListController spaces rows 2 apart; the list shows visibleRows whole rows.
            ListLogic list = Add<ListLogic>(0, top, Width, visibleRows * (rowHeight + 2f));
            list.RowType = typeof(T);
            list.CellSize = new UISize(Width - ScrollBarWidth, rowHeight);
            return list;
        }

        public virtual void SetEntity(EntityView entity)
        {
            Panel.SetTitle(LazyText.Get(Title), entity.World.Game.GetTextSimple(TooltipTextKey, entity), Icon);
        }

        /// <summary>Shows the systems on the map (Game.UIManager's request, which the map follows).</summary>
        protected static void Highlight(EntityView entity, IEnumerable<StarSystemView> systems)
        {
            entity.World.Game.UIManager.RequestHighlightSystems(systems.Where(s => s != null).Distinct().ToList());
        }
    }
}
