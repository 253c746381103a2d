// Stand-in for the engine's CharacterView: a character of the galaxy as the player sees them.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Simulation.OpinionSys;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Views
{
    /// <summary>
    /// A character: family, house, place, money, skills and how others feel about them.
    /// </summary>
    public class CharacterView : EntityView
    {
        /// <summary>Age from which a character counts as an adult.</summary>
        internal const int AdultAge = 16;

        internal CharacterView(World world, CharacterData data) : base(world)
        {
            Data = data;
        }

        internal CharacterData Data { get; }

        #region EntityView

        public override string GetName(bool simple = false)
        {
            return Data.Name;
        }

        /// <summary>
        /// The player knows their own house, the characters they have met and the rulers of the
        /// systems they can see.
        /// </summary>
        public override bool IsVisible => Data.IsKnown || House == World.PlayerCharacter.House || World.Systems.Any(s => s.Data.RulerID == Data.ID && s.IsVisible);

        public override HouseView GetHouse() => House;

        public override StarSystemView GetStarSystem() => Location;

        public override FactionView GetFaction() => House?.GetFaction();

        public override LeagueView GetLeague() => House?.GetLeague();

        #endregion

        #region Family and place

        public bool IsAlive => Data.IsAlive;

        public int AgeInYears => Math.Max(0, (World.Data.Tick - Data.BirthTick) / 2);

        public bool IsAdult => AgeInYears >= AdultAge;

        public BiologicalSex Sex => Data.IsFemale ? BiologicalSex.Female : BiologicalSex.Male;

        public bool IsPlayerCharacter => Data.ID == World.Data.PlayerCharacterID;

        public HouseView House => World.House(Data.HouseID);

        public StarSystemView Location => World.System(Data.LocationID);

        public IEnumerable<CharacterView> Spouses => Data.SpouseIDs.Select(World.Character).Where(c => c != null);

        public bool IsMarried => Spouses.Any(s => s.IsAlive);

        internal IEnumerable<CharacterView> Parents => Data.ParentIDs.Select(World.Character).Where(c => c != null);

        internal IEnumerable<CharacterView> Children => World.Characters.Where(c => c.Data.ParentIDs.Contains(Data.ID));

        /// <summary>How the character is related to the player's character, in words.</summary>
        public string VerbalisedKinRelationshipFromPC
        {
            get
            {
                CharacterView pc = World.PlayerCharacter;
                if (this == pc) return "Yourself";
                if (pc.Spouses.Contains(this)) return Data.IsFemale ? "Wife" : "Husband";
                if (pc.Children.Contains(this)) return Data.IsFemale ? "Daughter" : "Son";
                if (pc.Parents.Contains(this)) return Data.IsFemale ? "Mother" : "Father";
                if (House == pc.House) return "Kin";
                return "No relation";
            }
        }

        #endregion

        #region Positions

        public bool IsHead => House != null && House.Data.HeadID == Data.ID;

        /// <summary>Head of the house that leads a faction.</summary>
        public bool IsLeader => IsHead && World.Factions.Any(f => f.Data.LeadingHouseID == Data.HouseID);

        public bool IsRuler => World.Systems.Any(s => s.Data.RulerID == Data.ID);

        public bool IsCouncilMember => Data.CouncilRole >= 0;

        /// <summary>0 for a commoner, up to 5 for the archon.</summary>
        public int SocialRank
        {
            get
            {
                if (!IsHead) return IsCouncilMember ? 1 : 0;
                if (World.Leagues.Any(l => l.Data.ArchonHouseID == Data.HouseID)) return 5;
                if (IsLeader) return 4;
                return IsRuler ? 3 : 2;
            }
        }

        #endregion

        #region Contact and opinions

        /// <summary>How well one character knows another, from none to family.</summary>
        public enum ContactLevel
        {
            None,
            Known,
            Acquaintance,
            Family,
        }

        /// <summary>How well the player's character knows this one.</summary>
        public ContactLevel? ContactFromPC
        {
            get
            {
                if (IsPlayerCharacter || House == World.PlayerCharacter.House) return ContactLevel.Family;
                if (Data.Opinions.ContainsKey(World.Data.PlayerCharacterID)) return ContactLevel.Acquaintance;
                return IsVisible ? ContactLevel.Known : ContactLevel.None;
            }
        }

        /// <summary>This character's opinion of another, -1 to 1.</summary>
        public float ApprovalTo(CharacterView character)
        {
            if (character == null) return 0f;
            if (character == this) return 1f;
            float opinion;
            return Data.Opinions.TryGetValue(character.Data.ID, out opinion) ? opinion : character.GeneralOpinion * 0.5f;
        }

        public float ApprovalToPC => ApprovalTo(World.PlayerCharacter);

        public float ApprovalFromPC => World.PlayerCharacter.ApprovalTo(this);

        /// <summary>The relationship to another character, or null when they do not know each other.</summary>
        public RelationshipView RelationshipTo(CharacterView character)
        {
            if (character == null || character == this) return null;
            bool known = Data.Opinions.ContainsKey(character.Data.ID) || House == character.House;
            if (known)
            {
                World.Game?.ViewOpinions(this, character);
            }
            return known ? new RelationshipView(World, this, character) : null;
        }

        /// <summary>Reputation, -1 to 1.</summary>
        public float GeneralOpinion => Data.GeneralOpinion;

        /// <summary>What the reputation is made of: traits, and deeds since.</summary>
        public IEnumerable<Feeling> GetGeneralOpinionHierarchy()
        {
            float traits = Data.Traits.Sum(t => GameConfig.StartingTraitList.FirstOrDefault(s => s.Title == t)?.Reputation ?? 0) / 40f;
            return new[] { new Feeling("Reputation", Data.GeneralOpinion, new Feeling("Traits", traits), new Feeling("Deeds", Data.GeneralOpinion - traits)) };
        }

        #endregion

        #region Happiness

        /// <summary>-1 to 1.</summary>
        public float Happiness => Data.Happiness;

        /// <summary>Happiness on the -100 to 100 scale the labels use.</summary>
        public float MappedHappiness()
        {
            return (float)Math.Round(Data.Happiness * 100f);
        }

        /// <summary>What the happiness is made of: reputation, action points and the rest.</summary>
        public IEnumerable<Feeling> GetEmotionHierarchy()
        {
            float reputation = LastReputationHappinessModifier / 100f;
            float actionPoints = LastAPHappinessBonus / 100f;
            return new[]
            {
                new Feeling("Happiness", Data.Happiness,
                    new Feeling("Reputation", reputation),
                    new Feeling("Action points", actionPoints),
                    new Feeling("Events", Data.Happiness - reputation - actionPoints)),
            };
        }

        public float LastTickHappiness => Data.Happiness * 100f - LastReputationHappinessModifier - LastAPHappinessBonus;

        public float LastReputationHappinessModifier => (float)Math.Round(Data.GeneralOpinion * 10f);

        public float LastHappinessSkillMultiplier => 1f + BestSkillLevel / 100f;

        public float LastAPHappinessBonus => Data.ActionPoints;

        public float LastHappinessScoreMultiplier => 1f + (IsHead ? 0.1f : 0f) + (IsCouncilMember ? 0.05f : 0f);

        #endregion

        #region Skills

        public IEnumerable<CharacterSkill> VisibleSkills
        {
            get
            {
                for (int i = 0; i < Data.Skills.Length; i++)
                {
                    yield return new CharacterSkill(this, (HouseRole)i);
                }
            }
        }

        public HouseRole BestRole
        {
            get
            {
                int best = 0;
                for (int i = 1; i < Data.Skills.Length; i++)
                {
                    if (Data.Skills[i] > Data.Skills[best]) best = i;
                }
                return (HouseRole)best;
            }
        }

        private int BestSkillLevel => Data.Skills.Max();

        /// <summary>
        /// One skill of a character: its level, the part of it that comes from traits and the
        /// council seat, and the role it fits.
        /// </summary>
        public class CharacterSkill
        {
            private readonly CharacterView Character;

            internal CharacterSkill(CharacterView character, HouseRole role)
            {
                Character = character;
                HouseRole = role;
            }

            public HouseRole HouseRole { get; }

            /// <summary>The key of the skill: Administration, Military, ...</summary>
            public string Name => HouseRole.ToString();

            public string DisplayName => Parameters.GetString("CharacterPanel.Skills." + Name);

            public int BaseLevel => Character.Data.Skills[(int)HouseRole];

            /// <summary>The council seat of the same role adds a fifth.</summary>
            public int Level => BaseLevel + CouncilBonus;

            public LazyText Modifiers
            {
                get
                {
                    LazyText text = LazyText.Get();
                    if (CouncilBonus != 0)
                    {
                        text.Append(Environment.NewLine, "Council seat: ").AppendColorCoded(CouncilBonus);
                    }
                    return text;
                }
            }

            private int CouncilBonus => Character.Data.CouncilRole == (int)HouseRole ? BaseLevel / 5 : 0;
        }

        #endregion

        #region Money and action points

        public float Wealth => Data.Wealth;

        public int ActionPoints => Data.ActionPoints;

        public int APModifierThisTurn => Data.APModifierThisTurn;

        public LazyText ActionPointsBreakdown
        {
            get
            {
                LazyText text = LazyText.Get("Action points: ", Data.ActionPoints.ToString());
                text.Append(Environment.NewLine, "Each turn: ", WorldRules.TurnRules.BaseActionPoints.ToString());
                if (Data.APModifierThisTurn != 0)
                {
                    text.Append(Environment.NewLine, "This turn: ").AppendColorCoded(Data.APModifierThisTurn);
                }
                return text;
            }
        }

        #endregion

        #region Portrait and states

        /// <summary>The character's face at a time (null for now): ages with them.</summary>
        public IPortrait GetPortrait(WorldTime atTime)
        {
            int tick = atTime == null ? World.Data.Tick : atTime.Tick;
            int age = System.Math.Max(0, (tick - Data.BirthTick) / 2);
            HouseType rank = House == null ? HouseType.Noble : House.HouseType;
            return Portraits.FromData(Data.Portrait, Sex, age, rank);
        }

        /// <summary>
        /// The states worth an icon on the portrait: dead, head of house, ruler, council seat.
        /// </summary>
        public IEnumerable<ITextElement> GetImportantStates(WorldTime atTime)
        {
            var list = new List<ITextElement>();
            if (!IsAlive) list.Add(State("state_dead", "Dead"));
            if (IsHead) list.Add(State("state_head", "Head of " + House.GetName()));
            if (IsRuler) list.Add(State("state_ruler", "Rules a star system"));
            if (IsCouncilMember) list.Add(State("state_council", "Sits on the council as " + ((HouseRole)Data.CouncilRole)));
            return list;
        }

        private static ITextElement State(string icon, string tooltip)
        {
            return new SimpleTextElement(tooltip, LazyText.Get(tooltip), null, new SimpleImage(icon, Telmetra.StarDynasties.Engine.UI.ColorLibrary.TextNormal));
        }

        #endregion
    }
}
