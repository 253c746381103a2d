// Stand-in for the engine's ViewBase: the base of every read-only view of the world.
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Views
{
    /// <summary>
    /// A view reads the world it belongs to; the world keeps one view per entity.
    /// </summary>
    public abstract class ViewBase
    {
        internal ViewBase(World world)
        {
            World = world;
        }

        internal World World { get; }
    }
}
