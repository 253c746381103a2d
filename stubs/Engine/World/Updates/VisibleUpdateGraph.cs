// Stand-in for the engine's VisibleUpdateGraph: the updates that follow from one another.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Evaluator
{
    /// <summary>
    /// A chain of updates: the roots of the tree, each with its children.
    /// </summary>
    public class VisibleUpdateGraph
    {
        private readonly World World;

        internal VisibleUpdateGraph(World world, int id)
        {
            World = world;
            ID = id;
        }

        public int ID { get; }

        /// <summary>The updates of the graph that follow from no other, in order.</summary>
        public IList<VisibleUpdate> UpdateTreeList => World.Updates.Where(u => u.Data.GraphID == ID && u.Data.ParentID == 0).OrderBy(u => u.Data.ID).ToList();
    }
}
