// Stand-in for the engine's DecisionView: the choices of a decision update, or its data-entry form.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.Evaluator
{
    /// <summary>
    /// A decision the player's character faces. The front end picks a choice with Choose (or, for
    /// a data-entry form, sets DataEntered) and then tells the game the decision was seen.
    /// </summary>
    public class DecisionView
    {
        private readonly World World;

        internal DecisionView(World world, VisibleUpdate update)
        {
            World = world;
            Update = update;
        }

        internal VisibleUpdate Update { get; }

        private UpdateData Data => Update.Data;

        /// <summary>A form that takes typed text instead of a choice.</summary>
        public bool IsDataEntryForm => Data.IsDataEntryForm;

        public string DataEntered
        {
            get => Data.DataEntered ?? string.Empty;
            set => Data.DataEntered = value;
        }

        public IEnumerable<ChoiceView> GetChoices()
        {
            return Data.Choices.Select((c, i) => new ChoiceView(this, i)).ToList();
        }

        /// <summary>Records the player's choice; it takes effect when the decision is seen.</summary>
        public void Choose(ChoiceView choice)
        {
            if (choice != null && choice.Decision == this && !choice.IsDisabled && choice.CanPayCost)
            {
                Data.ChosenIndex = choice.Index;
            }
        }

        /// <summary>
        /// One choice: what it costs, what it leads to and who it concerns.
        /// </summary>
        public class ChoiceView
        {
            internal ChoiceView(DecisionView decision, int index)
            {
                Decision = decision;
                Index = index;
            }

            internal DecisionView Decision { get; }

            internal int Index { get; }

            private ChoiceData Data => Decision.Data.Choices[Index];

            private World World => Decision.World;

            public LazyText Title => World.Expand(Data.Title);

            public LazyText Description => World.Expand(Data.Description);

            public bool IsFree => Data.Cost <= 0f;

            /// <summary>The cost in credits, with the money icon.</summary>
            public LazyText Cost => LazyText.Get(GalaxyView.MoneyIcon, " ", Data.Cost.ToString("n0"), " ");

            public bool CanPayCost => IsFree || World.PlayerCharacter.Wealth >= Data.Cost;

            public bool IsDisabled => Data.IsDisabled;

            public IEnumerable<CharacterView> RelatedCharacters
            {
                get
                {
                    CharacterView target = World.Character(Data.TargetID);
                    return target == null ? Enumerable.Empty<CharacterView>() : new[] { target };
                }
            }

            public IEnumerable<MoralActOutcomeView> MoralActOutcomes => WorldRules.ChoiceOutcomes.GetMoralActOutcomes(World, Decision.Update, Data);

            public IEnumerable<SocialStatusEventView> SocialStatusEvents => WorldRules.ChoiceOutcomes.GetStatusEvents(World, Decision.Update, Data);
        }
    }
}
