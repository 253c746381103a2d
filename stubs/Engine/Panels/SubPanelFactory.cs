// Stand-in for the engine's concrete EntitySubPanelFactory: one tab of an entity's panel, valid for one kind of entity.
using System;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    internal sealed class SubPanelFactory : EntitySubPanelFactory
    {
        private readonly Type EntityType;

        /// <param name="entityType">The kind of entity (CharacterView, HouseView, ...) the tab is for.</param>
        /// <param name="panelType">The ISubPanelSubController that builds and fills the tab.</param>
        public SubPanelFactory(string buttonName, string buttonIcon, string tooltipTextKey, Type entityType, Type panelType)
        {
            ButtonName = buttonName;
            ButtonIcon = buttonIcon;
            TooltipTextKey = tooltipTextKey;
            EntityType = entityType;
            PanelType = panelType;
        }

        public override string ButtonName { get; }

        public override string ButtonIcon { get; }

        public override string TooltipTextKey { get; }

        public override Type PanelType { get; }

        public override bool IsValid(EntityView entity)
        {
            return EntityType.IsInstanceOfType(entity);
        }
    }
}
