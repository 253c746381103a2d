// Stand-in for the engine's world: the state of a campaign and one view per entity.
using System;
using System.Collections.Generic;
using System.Globalization;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.WorldModel
{
    /// <summary>
    /// Holds the saved data and hands out one view per entity, so that the front end can compare
    /// views by reference. Texts are kept in a small markup ({C:12} for character 12, H house,
    /// S star system, F faction, L league) and expanded into links when read.
    /// </summary>
    internal class World
    {
        private readonly Dictionary<int, CharacterView> CharacterViews = new Dictionary<int, CharacterView>();
        private readonly Dictionary<int, HouseView> HouseViews = new Dictionary<int, HouseView>();
        private readonly Dictionary<int, FactionView> FactionViews = new Dictionary<int, FactionView>();
        private readonly Dictionary<int, LeagueView> LeagueViews = new Dictionary<int, LeagueView>();
        private readonly Dictionary<int, StarSystemView> SystemViews = new Dictionary<int, StarSystemView>();
        private readonly Dictionary<int, FleetView> FleetViews = new Dictionary<int, FleetView>();
        private readonly Dictionary<int, SecretView> SecretViews = new Dictionary<int, SecretView>();
        private readonly Dictionary<int, VisibleUpdate> UpdateViews = new Dictionary<int, VisibleUpdate>();
        private readonly Dictionary<int, VisibleUpdateGraph> GraphViews = new Dictionary<int, VisibleUpdateGraph>();

        public World(Game game, WorldData data)
        {
            Game = game;
            Data = data;
            foreach (var c in data.Characters) CharacterViews[c.ID] = new CharacterView(this, c);
            foreach (var h in data.Houses) HouseViews[h.ID] = new HouseView(this, h);
            foreach (var f in data.Factions) FactionViews[f.ID] = new FactionView(this, f);
            foreach (var l in data.Leagues) LeagueViews[l.ID] = new LeagueView(this, l);
            foreach (var s in data.Systems) SystemViews[s.ID] = new StarSystemView(this, s);
            foreach (var f in data.Fleets) FleetViews[f.ID] = new FleetView(this, f);
            foreach (var s in data.Secrets) SecretViews[s.ID] = new SecretView(this, s);
            foreach (var u in data.Updates) UpdateViews[u.ID] = new VisibleUpdate(this, u);
        }

        public Game Game { get; }

        public WorldData Data { get; }

        public int NewID()
        {
            return Data.NextID++;
        }

        #region Lookups

        public CharacterView Character(int id) => Find(CharacterViews, id);
        public HouseView House(int id) => Find(HouseViews, id);
        public FactionView Faction(int id) => Find(FactionViews, id);
        public LeagueView League(int id) => Find(LeagueViews, id);
        public StarSystemView System(int id) => Find(SystemViews, id);
        public VisibleUpdate Update(int id) => Find(UpdateViews, id);

        public IEnumerable<CharacterView> Characters => CharacterViews.Values;
        public IEnumerable<HouseView> Houses => HouseViews.Values;
        public IEnumerable<FactionView> Factions => FactionViews.Values;
        public IEnumerable<LeagueView> Leagues => LeagueViews.Values;
        public IEnumerable<StarSystemView> Systems => SystemViews.Values;
        public IEnumerable<FleetView> Fleets => FleetViews.Values;
        public IEnumerable<SecretView> Secrets => SecretViews.Values;
        public IEnumerable<VisibleUpdate> Updates => UpdateViews.Values;

        public CharacterView PlayerCharacter => Character(Data.PlayerCharacterID);

        public VisibleUpdateGraph Graph(int id)
        {
            VisibleUpdateGraph graph;
            if (!GraphViews.TryGetValue(id, out graph))
            {
                graph = new VisibleUpdateGraph(this, id);
                GraphViews[id] = graph;
            }
            return graph;
        }

        private static T Find<T>(Dictionary<int, T> map, int id) where T : class
        {
            T view;
            return map.TryGetValue(id, out view) ? view : null;
        }

        #endregion

        #region Adding entities

        public CharacterView Add(CharacterData data)
        {
            Data.Characters.Add(data);
            return CharacterViews[data.ID] = new CharacterView(this, data);
        }

        public HouseView Add(HouseData data)
        {
            Data.Houses.Add(data);
            return HouseViews[data.ID] = new HouseView(this, data);
        }

        public FactionView Add(FactionData data)
        {
            Data.Factions.Add(data);
            return FactionViews[data.ID] = new FactionView(this, data);
        }

        public LeagueView Add(LeagueData data)
        {
            Data.Leagues.Add(data);
            return LeagueViews[data.ID] = new LeagueView(this, data);
        }

        public StarSystemView Add(StarSystemData data)
        {
            Data.Systems.Add(data);
            return SystemViews[data.ID] = new StarSystemView(this, data);
        }

        public FleetView Add(FleetData data)
        {
            Data.Fleets.Add(data);
            return FleetViews[data.ID] = new FleetView(this, data);
        }

        public SecretView Add(SecretData data)
        {
            Data.Secrets.Add(data);
            return SecretViews[data.ID] = new SecretView(this, data);
        }

        public VisibleUpdate Add(UpdateData data)
        {
            data.ID = NewID();
            if (data.GraphID == 0)
            {
                data.GraphID = data.ID;
            }
            data.Tick = Data.Tick;
            Data.Updates.Add(data);
            return UpdateViews[data.ID] = new VisibleUpdate(this, data);
        }

        #endregion

        #region References

        public EntityRef ToRef(object entity)
        {
            switch (entity)
            {
                case CharacterView c: return new EntityRef { Kind = "C", ID = c.Data.ID };
                case HouseView h: return new EntityRef { Kind = "H", ID = h.Data.ID };
                case StarSystemView s: return new EntityRef { Kind = "S", ID = s.Data.ID };
                case FactionView f: return new EntityRef { Kind = "F", ID = f.Data.ID };
                case LeagueView l: return new EntityRef { Kind = "L", ID = l.Data.ID };
                default: return null;
            }
        }

        public EntityView FromRef(EntityRef entityRef)
        {
            return entityRef == null ? null : Resolve(entityRef.Kind, entityRef.ID);
        }

        public EntityView Resolve(string kind, int id)
        {
            switch (kind)
            {
                case "C": return Character(id);
                case "H": return House(id);
                case "S": return System(id);
                case "F": return Faction(id);
                case "L": return League(id);
                default: return null;
            }
        }

        /// <summary>The markup token that links to an entity.</summary>
        public string Token(EntityView entity)
        {
            EntityRef entityRef = ToRef(entity);
            return entityRef == null ? string.Empty : "{" + entityRef.Kind + ":" + entityRef.ID.ToString(CultureInfo.InvariantCulture) + "}";
        }

        #endregion

        #region Text

        /// <summary>An element that names the entity and links to it: the entity itself.</summary>
        public static ITextElement Link(EntityView entity)
        {
            return entity;
        }

        public LazyText Expand(string markup)
        {
            LazyText text = LazyText.Get();
            AppendMarkup(text, markup);
            return text;
        }

        public void AppendMarkup(LazyText text, string markup)
        {
            if (string.IsNullOrEmpty(markup))
            {
                return;
            }

            int start = 0;
            while (start < markup.Length)
            {
                int open = markup.IndexOf('{', start);
                int close = open < 0 ? -1 : markup.IndexOf('}', open);
                EntityView entity = null;
                if (close > open + 2 && markup[open + 2] == ':')
                {
                    int id;
                    if (int.TryParse(markup.Substring(open + 3, close - open - 3), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    {
                        entity = Resolve(markup.Substring(open + 1, 1), id);
                    }
                }

                if (entity == null)
                {
                    // Not a token: the text up to and including the brace is plain.
                    int end = open < 0 ? markup.Length : open + 1;
                    text.Append(markup.Substring(start, end - start));
                    start = end;
                }
                else
                {
                    text.Append(markup.Substring(start, open - start));
                    text.Append(Link(entity));
                    start = close + 1;
                }
            }
        }

        /// <summary>
        /// Fills a template's placeholders: "{Name}" by name from the pairs, "{0}" by position.
        /// Entities become links, texts keep their elements, other values their string.
        /// </summary>
        public static void AppendTemplate(LazyText text, string template, Func<string, object> lookup)
        {
            int start = 0;
            while (start < template.Length)
            {
                int open = template.IndexOf('{', start);
                int close = open < 0 ? -1 : template.IndexOf('}', open);
                if (open < 0 || close < 0)
                {
                    text.Append(template.Substring(start));
                    return;
                }

                string name = template.Substring(open + 1, close - open - 1);
                int colon = name.IndexOf(':');
                string format = colon < 0 ? null : name.Substring(colon + 1);
                name = colon < 0 ? name : name.Substring(0, colon);
                object value = lookup(name);

                text.Append(template.Substring(start, open - start));
                if (value == null)
                {
                    text.Append(template.Substring(open, close - open + 1));
                }
                else
                {
                    AppendValue(text, value, format);
                }
                start = close + 1;
            }
        }

        public static void AppendValue(LazyText text, object value, string format = null)
        {
            switch (value)
            {
                case EntityView entity:
                    text.Append(Link(entity));
                    break;
                case IFormattable formattable when format != null:
                    text.Append(formattable.ToString(format, CultureInfo.CurrentCulture));
                    break;
                default:
                    text.Append(value);
                    break;
            }
        }

        #endregion
    }
}
