// Stand-in for the engine's VisibleUpdate: one event of the galaxy as the player learns of it.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Evaluator
{
    /// <summary>
    /// An update: what happened, when, where, to whom, and how they took it. Updates that follow
    /// from one another share a graph; a decision is an update with choices.
    /// </summary>
    public class VisibleUpdate
    {
        private readonly World World;

        internal VisibleUpdate(World world, UpdateData data)
        {
            World = world;
            Data = data;
        }

        internal UpdateData Data { get; }

        /// <summary>The kind of update, e.g. "Marriage.ChooseMarriagePartnerDecisionUpdate".</summary>
        public string Name => Data.Name;

        public LazyText Title => World.Expand(Data.Title);

        public LazyText Summary => World.Expand(Data.Summary);

        public LazyText Description => World.Expand(Data.Description);

        public int Importance => Data.Importance;

        public WorldTime TimeOccurred => new WorldTime(Data.Tick, Data.ID);

        public StarSystemView Location => World.System(Data.LocationID);

        public bool MaximizeHint => Data.MaximizeHint;

        public bool WasShownInRealTime => Data.WasShownInRealTime;

        public bool HasParameter(string parameter)
        {
            return Data.Parameters.Contains(parameter);
        }

        #region Graph

        public VisibleUpdateGraph Graph => World.Graph(Data.GraphID);

        public IList<VisibleUpdate> ChildList => World.Updates.Where(u => u.Data.ParentID == Data.ID).OrderBy(u => u.Data.ID).ToList();

        /// <summary>Whether other updates led to or followed from this one.</summary>
        public bool HasContext => World.Updates.Any(u => u != this && u.Data.GraphID == Data.GraphID);

        #endregion

        #region Explanation

        /// <summary>Whether the update says why it was shown.</summary>
        public bool HasShownExplanation => !string.IsNullOrEmpty(Data.Explanation);

        public void AppendShownExplanation(LazyText text)
        {
            World.AppendMarkup(text, Data.Explanation);
        }

        #endregion

        #region Characters

        public IList<CharacterView> RelatedCharacterViewList => Data.RelatedCharacterIDs.Select(World.Character).Where(c => c != null).ToList();

        public bool IsRelatedToPC => Data.RelatedCharacterIDs.Contains(World.Data.PlayerCharacterID);

        /// <summary>How each related character took the update, in the order of RelatedCharacterViewList.</summary>
        public IList<EmotionalImpact> RelatedCharacterEmotionalImpactList => RelatedCharacterViewList.Select(c => new EmotionalImpact(this, c)).ToList();

        public IList<MoralActOutcomeView> MoralActOutcomeList
        {
            get
            {
                var list = new List<MoralActOutcomeView>();
                CharacterView actor = World.Character(Data.ActorID);
                if (actor != null && !string.IsNullOrEmpty(Data.MoralAct))
                {
                    list.Add(new MoralActOutcomeView((MoralActType)System.Enum.Parse(typeof(MoralActType), Data.MoralAct), Data.MoralStrength, actor, Summary));
                }
                return list;
            }
        }

        public IList<SocialStatusEventView> StatusEventList
        {
            get
            {
                var list = new List<SocialStatusEventView>();
                CharacterView actor = World.Character(Data.ActorID);
                if (actor != null && Data.StatusChange != 0)
                {
                    list.Add(new SocialStatusEventView(actor, Data.StatusChange, Summary));
                }
                return list;
            }
        }

        /// <summary>
        /// How one related character took an update: the happiness it gave them and the feelings
        /// behind it.
        /// </summary>
        public class EmotionalImpact
        {
            private readonly VisibleUpdate Update;
            private readonly CharacterView Character;

            internal EmotionalImpact(VisibleUpdate update, CharacterView character)
            {
                Update = update;
                Character = character;
            }

            /// <summary>The actor feels the update's change; others feel half of it.</summary>
            public float AggregateHappiness => Character.Data.ID == Update.Data.ActorID || Update.Data.ActorID == 0 ? Update.Data.HappinessChange : Update.Data.HappinessChange / 2f;

            public IEnumerable<Feeling> InitialEmotions
            {
                get
                {
                    float happiness = AggregateHappiness;
                    if (happiness != 0f)
                    {
                        yield return new Feeling(happiness > 0f ? "Pleased" : "Upset", happiness);
                    }
                }
            }
        }

        #endregion
    }
}
