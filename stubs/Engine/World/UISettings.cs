// Stand-in for the engine's per-game interface settings (quickbar pins, notices shown), saved with the game.
using System.Globalization;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// Settings that belong to one campaign rather than to the player's preferences.
    /// </summary>
    public class UISettings
    {
        private readonly World World;

        internal UISettings(World world)
        {
            World = world;
        }

        public bool IsTrue(string key)
        {
            string value;
            return World.Data.UISettings.TryGetValue(key, out value) && value == bool.TrueString;
        }

        public void Set(string key, bool value)
        {
            World.Data.UISettings[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The entity pinned to a quickbar slot, or null.</summary>
        public EntityView GetQuickbarSlot(int index)
        {
            EntityRef entityRef;
            return World.Data.QuickbarSlots.TryGetValue(index, out entityRef) ? World.FromRef(entityRef) : null;
        }

        public void SetQuickbarSlot(int index, EntityView entity)
        {
            EntityRef entityRef = World.ToRef(entity);
            if (entityRef == null)
            {
                World.Data.QuickbarSlots.Remove(index);
            }
            else
            {
                World.Data.QuickbarSlots[index] = entityRef;
            }
        }
    }
}
