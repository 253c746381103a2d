// Stand-in for the engine's SuggestedInfoView: an entity a hint points at, and the sub-panels to open on it.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Suggestions
{
    public class SuggestedInfoView
    {
        internal SuggestedInfoView(EntityView entityView, IEnumerable<Type> infoSequence)
        {
            EntityView = entityView;
            InfoSequence = infoSequence;
        }

        public EntityView EntityView { get; }

        /// <summary>The sub-panel types to open on the entity, in order (may be empty).</summary>
        public IEnumerable<Type> InfoSequence { get; }
    }
}
