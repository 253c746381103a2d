// Stand-in for the engine's EntitySubPanelFactory: describes one tab of an entity's panel (its button, tooltip and the panel it builds).
using System;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    /// <summary>
    /// One kind of sub-panel; Game.UIManager lists them in tab order, and the front end shows a
    /// tab for each factory valid for the focused entity.
    /// </summary>
    public abstract class EntitySubPanelFactory
    {
        /// <summary>The tab's name (the panel's LastSelectedTab matches it).</summary>
        public abstract string ButtonName { get; }

        /// <summary>The tab button's sprite id.</summary>
        public abstract string ButtonIcon { get; }

        /// <summary>The text parameter key of the tab's tooltip.</summary>
        public abstract string TooltipTextKey { get; }

        /// <summary>The type of panel built (the front end selects tabs by it).</summary>
        public abstract Type PanelType { get; }

        public abstract bool IsValid(EntityView entity);
    }
}
