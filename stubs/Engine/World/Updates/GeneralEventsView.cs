// Stand-in for the engine's general events: the updates that happened at a place since a time.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Evaluator
{
    /// <summary>
    /// One shared list, refilled by each query; read it right after the query.
    /// </summary>
    public class GeneralEventsView
    {
        private readonly World World;

        internal GeneralEventsView(World world)
        {
            World = world;
        }

        public List<VisibleUpdate> UpdateList { get; } = new List<VisibleUpdate>();

        /// <summary>
        /// Fills UpdateList with the updates at the system since the time: major ones from
        /// majorAt, news from newsAt, whichever is lower, oldest first.
        /// </summary>
        public void UpdateByContext(StarSystemView starSystem, int majorAt, int newsAt, WorldTime since)
        {
            int minImportance = Math.Min(majorAt, newsAt);
            UpdateList.Clear();
            UpdateList.AddRange(World.Updates
                .Where(u => u.Location == starSystem && u.Importance >= minImportance && u.TimeOccurred >= since && !u.Data.IsDecision)
                .OrderBy(u => u.TimeOccurred));
        }
    }
}
