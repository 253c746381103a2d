// Stand-in for the engine's EntityView: a character, house, star system, faction or league the player can focus.
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Views.Views
{
    /// <summary>
    /// An entity of the galaxy, with its name and the domains it belongs to. Put in a text, it is
    /// its name linked to itself, so the front end makes a link of it.
    /// </summary>
    public abstract class EntityView : Telmetra.StarDynasties.Engine.Views.ViewBase, ITextElement
    {
        internal EntityView(World world) : base(world)
        {
        }

        /// <summary>
        /// The entity's name; the simple form leaves out titles.
        /// </summary>
        public abstract string GetName(bool simple = false);

        /// <summary>
        /// Whether the player knows of the entity.
        /// </summary>
        public abstract bool IsVisible { get; }

        public abstract Telmetra.StarDynasties.Engine.Views.HouseView GetHouse();

        public abstract Telmetra.StarDynasties.Engine.Views.StarSystemView GetStarSystem();

        public abstract Telmetra.StarDynasties.Engine.Views.FactionView GetFaction();

        public abstract LeagueView GetLeague();

        /// <summary>The entity as the text functions take it (tutorial texts put it in their dictionaries).</summary>
        public virtual object CompatibleInTextFunctions => this;

        public override string ToString()
        {
            return GetName();
        }

        string ITextElement.Text => GetName();

        LazyText ITextElement.SubText => null;

        object ITextElement.ContextObject => this;

        IImage ITextElement.Image => null;
    }
}
