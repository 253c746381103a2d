// Stand-in for the engine's CharacterActionView: an action the player's character can take, on an entity.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;
using Telmetra.StarDynasties.Engine.WorldRules;

namespace Telmetra.StarDynasties.Engine.Actions
{
    /// <summary>
    /// One action on one target: what it is called, where it sits in the actions tree, what it
    /// costs (credits and an action point) and what it would do to the actor's standing.
    /// </summary>
    public class CharacterActionView
    {
        private readonly World World;
        private readonly ActionDefinition Definition;

        internal CharacterActionView(World world, ActionDefinition definition, EntityView target)
        {
            World = world;
            Definition = definition;
            Target = target;
        }

        internal EntityView Target { get; }

        /// <summary>The groups of the actions tree the action sits in, outermost first.</summary>
        public string[] Hierarchy => Definition.Hierarchy;

        /// <summary>The action can be taken now: its target allows it and the character has an action point.</summary>
        public bool IsValid => World.PlayerCharacter.IsAlive && World.PlayerCharacter.ActionPoints > 0 && Definition.IsValid(World, Target);

        public bool CanPayCost => World.PlayerCharacter.Wealth >= Definition.Cost;

        public string GetCategory(EntityView focus)
        {
            return Definition.Hierarchy[Definition.Hierarchy.Length - 1];
        }

        /// <summary>The title as seen from the focused entity: the target is named unless it is in focus.</summary>
        public LazyText GetTitle(EntityView focus)
        {
            LazyText text = LazyText.Get(Definition.Title);
            if (Target != null && Target != focus && !IsPlayersOwn(Target))
            {
                text.Append(": ", World.Link(Target));
            }
            return text;
        }

        public LazyText Title => GetTitle(null);

        /// <summary>The player's character and house go unnamed in titles.</summary>
        private static bool IsPlayersOwn(EntityView entity)
        {
            return (entity as HouseView)?.IsPlayerHouse == true || (entity as CharacterView)?.IsPlayerCharacter == true;
        }

        public LazyText Cost
        {
            get
            {
                LazyText text = LazyText.Get(GalaxyView.APIcon, " 1");
                if (Definition.Cost > 0f)
                {
                    text.Append("  ", GalaxyView.MoneyIcon, " ", Definition.Cost.ToString("n0"));
                }
                return text;
            }
        }

        public IDelayedText Description => new DelayedText(() => Definition.Describe(World, Target));

        /// <summary>The codex topic that explains the action.</summary>
        public string HelpTopic => Definition.HelpTopic;

        /// <summary>What the action would do to the actor's standing at best.</summary>
        public IEnumerable<MoralActOutcomeView> BestMoralActOutcomes
        {
            get
            {
                if (Definition.MoralAct == null)
                {
                    return Enumerable.Empty<MoralActOutcomeView>();
                }
                return new[] { new MoralActOutcomeView(Definition.MoralAct.Value, Definition.MoralStrength, World.PlayerCharacter, LazyText.Get(Definition.Title)) };
            }
        }

        /// <summary>Spends the action point and credits, then does the action.</summary>
        internal void Execute()
        {
            World.PlayerCharacter.Data.ActionPoints--;
            World.PlayerCharacter.Data.Wealth -= Definition.Cost;
            Definition.Execute(World, Target);
        }
    }
}
