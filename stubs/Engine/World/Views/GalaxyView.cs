// Stand-in for the engine's GalaxyView: the whole galaxy as the player sees it.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Suggestions;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Views
{
    /// <summary>
    /// The player's side of the galaxy: who they are, the time, what they know, what they can do,
    /// and how the game is going.
    /// </summary>
    public class GalaxyView : ViewBase
    {
        public static readonly IImage MoneyIcon = new SimpleImage("icon_money", ColorLibrary.Yellow);

        public static readonly IImage APIcon = new SimpleImage("icon_ap", ColorLibrary.TextHighlighted);

        public static readonly IImage EPIcon = new SimpleImage("expeditions", ColorLibrary.Purple);

        internal GalaxyView(World world) : base(world)
        {
            CombatResolution = new CombatResolutionView(world);
        }

        #region The player

        public CharacterView PlayerCharacter => World.PlayerCharacter;

        public HouseView PlayerHouse => PlayerCharacter.House;

        public FactionView PlayerFaction => PlayerHouse.GetFaction();

        public LeagueView PlayerLeague => PlayerFaction?.League;

        public StarSystemView PlayerHomeSystem => PlayerFaction?.GetStarSystem() ?? PlayerCharacter.Location;

        #endregion

        #region Time

        /// <summary>The player's turn, from 1; two turns a year.</summary>
        public int Turn => World.Data.Tick + 1;

        public WorldTime CurrentTime => new WorldTime(World.Data.Tick, 0);

        public WorldTime DateTime => CurrentTime;

        #endregion

        #region What the player knows

        public IEnumerable<CharacterView> VisibleCharacters => World.Characters.Where(c => c.IsVisible).ToList();

        public IEnumerable<SecretView> KnownSecrets => World.Secrets.Where(s => s.IsKnown).ToList();

        public IEnumerable<IPlayerSuggestion> Suggestions => WorldRules.SuggestionRules.GetSuggestions(World);

        public void ClearAllMapNotifications()
        {
            foreach (StarSystemView system in World.Systems)
            {
                system.Data.NotificationIDs.Clear();
            }
        }

        #endregion

        #region Actions and combat

        /// <summary>
        /// The actions the player's character can take on an entity, or all of them for null.
        /// </summary>
        public IEnumerable<CharacterActionView> GetActions(EntityView focus)
        {
            return WorldRules.ActionRules.GetActions(World, focus);
        }

        /// <summary>Where combats start; the front end follows them from here.</summary>
        public CombatResolutionView CombatResolution { get; }

        #endregion

        #region Popups

        /// <summary>-2 to 2: added to every update's importance before deciding to pop it up.</summary>
        public int OverallImportanceModifier
        {
            get => World.Data.OverallImportanceModifier;
            set => World.Data.OverallImportanceModifier = value;
        }

        /// <summary>-1 to 1: added for updates about members of the player's house.</summary>
        public int HouseMembersImportanceModifier
        {
            get => World.Data.HouseMembersImportanceModifier;
            set => World.Data.HouseMembersImportanceModifier = value;
        }

        /// <summary>-1 to 1: added for updates about the player's kin.</summary>
        public int KinImportanceModifier
        {
            get => World.Data.KinImportanceModifier;
            set => World.Data.KinImportanceModifier = value;
        }

        #endregion

        #region Progress

        /// <summary>The stat's value at the start of each turn so far.</summary>
        public PooledList<float> GetStats(ProgressStatType statType)
        {
            List<float> values;
            World.Data.Stats.TryGetValue(statType.ToString(), out values);
            PooledList<float> list = PooledList<float>.Get(values == null ? 0 : values.Count);
            if (values != null)
            {
                list.AddRange(values);
            }
            return list;
        }

        public float ExpeditionPoints => World.Data.ExpeditionPoints;

        public LazyText ExpeditionPointsTooltip => LazyText.Get("Expedition points: ", World.Data.ExpeditionPoints.ToString("n0"), " of ", WorldRules.TurnRules.ExpeditionGoal.ToString("n0"), ".", Environment.NewLine, "Each turn your expeditions gain 40 per system your faction holds; at the goal they find something.");

        #endregion

        /// <summary>The names of the skill areas, in HouseRole order.</summary>
        public static void AppendRoleAreaNames(IList<string> names)
        {
            for (int i = 0; i < 5; i++)
            {
                names.Add(Parameters.GetString("CharacterPanel.Skills." + (HouseRole)i));
            }
        }
    }
}
