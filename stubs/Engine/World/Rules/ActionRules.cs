// Stand-in for the engine's actions: the few generic actions the player's character can take, and what each starts.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.WorldRules
{
    /// <summary>One kind of action: its place in the tree, its cost, its targets and what it does.</summary>
    internal sealed class ActionDefinition
    {
        public string Title;
        public string[] Hierarchy;
        public float Cost;
        public string HelpTopic;
        public MoralActType? MoralAct;
        public int MoralStrength;
        /// <summary>The targets the action can take; the first is the default.</summary>
        public Func<World, IEnumerable<EntityView>> Targets;
        public Func<World, EntityView, bool> IsValid = (w, t) => true;
        public Func<World, EntityView, LazyText> Describe;
        public Action<World, EntityView> Execute;
    }

    internal static class ActionRules
    {
        private static readonly List<ActionDefinition> Definitions = new List<ActionDefinition>
        {
            new ActionDefinition
            {
                Title = "Host a Feast",
                Hierarchy = new[] { "Dynasty", "Household", "Family" },
                Cost = 40f,
                HelpTopic = "happiness",
                MoralAct = MoralActType.Favour,
                MoralStrength = 30,
                Targets = w => new EntityView[] { w.PlayerCharacter.House },
                Describe = (w, t) => LazyText.Get("Feast the members of your house: they grow happier and your reputation rises a little."),
                Execute = HostFeast,
            },
            new ActionDefinition
            {
                Title = "Arrange a Marriage",
                Hierarchy = new[] { "Dynasty", "Household", "Family" },
                HelpTopic = "marriage",
                Targets = w => w.PlayerCharacter.House.Members.Where(c => c.IsAdult && !c.IsMarried).OrderByDescending(c => c == c.House.Heir).ThenByDescending(c => c.IsPlayerCharacter),
                IsValid = (w, t) => MarriageCandidates(w, (CharacterView)t).Any(),
                Describe = (w, t) => LazyText.Get("Find a spouse for ", World.Link(t), " among the other houses."),
                Execute = ArrangeMarriage,
            },
            new ActionDefinition
            {
                Title = "Assign a Task",
                Hierarchy = new[] { "Dynasty", "Household", "Council" },
                HelpTopic = "assignments",
                Targets = w => new EntityView[] { w.PlayerCharacter.House },
                IsValid = (w, t) => AssignableCharacters(w).Any() && w.PlayerCharacter.GetFaction().Systems.Any(),
                Describe = (w, t) => LazyText.Get("Send a member of your house to govern one of your systems: its unrest falls each turn while they stay."),
                Execute = AssignTask,
            },
            new ActionDefinition
            {
                Title = "Attack System",
                Hierarchy = new[] { "Military" },
                HelpTopic = "combat",
                MoralAct = MoralActType.ThouShaltNot,
                MoralStrength = 40,
                Targets = AttackTargets,
                IsValid = (w, t) => w.Fleets.Any(f => f.House.IsPlayerHouse) && AssignableCharacters(w).Any(),
                Describe = (w, t) => LazyText.Get("Send your fleet against ", World.Link(t), ". If you win, the system becomes yours."),
                Execute = Attack,
            },
            new ActionDefinition
            {
                Title = "Found a Colony",
                Hierarchy = new[] { "Economy" },
                Cost = 100f,
                HelpTopic = "infrastructure",
                Targets = w => w.Systems.Where(s => !s.IsColonized && s.LinkedSystems.Any(l => l.Faction != null && l.Faction == w.PlayerCharacter.GetFaction())),
                Describe = (w, t) => LazyText.Get("Settle ", World.Link(t), " and give the colony a name of your choosing."),
                Execute = FoundColony,
            },
            new ActionDefinition
            {
                Title = "Travel",
                Hierarchy = new[] { "Personal" },
                HelpTopic = "travel",
                Targets = w => new EntityView[] { w.PlayerCharacter },
                IsValid = (w, t) => w.PlayerCharacter.Location != null && w.PlayerCharacter.Location.LinkedSystems.Any(),
                Describe = (w, t) => LazyText.Get("Travel along a lane to a neighbouring system."),
                Execute = Travel,
            },
            new ActionDefinition
            {
                Title = "Send a Gift",
                Hierarchy = new[] { "Diplomacy" },
                Cost = 25f,
                HelpTopic = "opinion",
                MoralAct = MoralActType.Favour,
                MoralStrength = 20,
                Targets = w => w.Characters.Where(c => c.IsAlive && c.IsAdult && c.IsVisible && c.House != w.PlayerCharacter.House).OrderByDescending(c => c.SocialRank),
                Describe = (w, t) => LazyText.Get("Send a gift to ", World.Link(t), ": they will think better of you."),
                Execute = SendGift,
            },
            new ActionDefinition
            {
                Title = "Spy On",
                Hierarchy = new[] { "Intrigue" },
                HelpTopic = "secrets",
                MoralAct = MoralActType.Crime,
                MoralStrength = 20,
                Targets = w => w.Characters.Where(c => c.IsAlive && c.IsAdult && c.IsVisible && c.House != w.PlayerCharacter.House).OrderByDescending(c => c.SocialRank),
                Describe = (w, t) => LazyText.Get("Have your agents dig into the affairs of ", World.Link(t), "."),
                Execute = SpyOn,
            },
        };

        /// <summary>
        /// The actions on an entity; for no entity, each action once on its default target.
        /// </summary>
        public static IEnumerable<CharacterActionView> GetActions(World world, EntityView focus)
        {
            var list = new List<CharacterActionView>();
            foreach (ActionDefinition definition in Definitions)
            {
                List<EntityView> targets = definition.Targets(world).ToList();
                if (focus == null)
                {
                    if (targets.Count > 0)
                    {
                        list.Add(new CharacterActionView(world, definition, targets[0]));
                    }
                }
                else if (targets.Contains(focus) || (focus is CharacterView c && c.IsPlayerCharacter && targets.Contains(c.House)))
                {
                    list.Add(new CharacterActionView(world, definition, targets.Contains(focus) ? focus : ((CharacterView)focus).House));
                }
            }
            return list;
        }

        #region Targets

        /// <summary>Adults of the player's house without a task, the player's character first.</summary>
        public static IEnumerable<CharacterView> AssignableCharacters(World world)
        {
            return world.PlayerCharacter.House.Members.Where(c => c.IsAdult && c.Data.AssignedSystemID == 0).OrderByDescending(c => c.IsPlayerCharacter);
        }

        public static IEnumerable<CharacterView> MarriageCandidates(World world, CharacterView character)
        {
            return world.Characters.Where(c => c.IsAlive && c.IsAdult && !c.IsMarried && c.Sex != character.Sex && c.House != character.House)
                .OrderByDescending(c => c.SocialRank).Take(3);
        }

        private static IEnumerable<EntityView> AttackTargets(World world)
        {
            FactionView faction = world.PlayerCharacter.GetFaction();
            return world.Systems.Where(s => s.Faction != null && s.Faction != faction && s.LinkedSystems.Any(l => l.Faction == faction));
        }

        #endregion

        #region What the actions do

        private static void HostFeast(World world, EntityView target)
        {
            CharacterView pc = world.PlayerCharacter;
            List<CharacterView> guests = pc.House.Members.Where(c => !c.IsPlayerCharacter).Take(3).ToList();
            foreach (CharacterView member in pc.House.Members)
            {
                member.Data.Happiness = Math.Min(1f, member.Data.Happiness + 0.1f);
            }
            pc.Data.GeneralOpinion = Math.Min(1f, pc.Data.GeneralOpinion + 0.05f);

            UpdateData data = Updates.New("Feast.HostFeastUpdate", 2, pc.Location,
                "A feast at " + world.Token(pc.Location),
                world.Token(pc) + " hosted a feast for " + world.Token(pc.House) + ".",
                "The halls of " + world.Token(pc.Location) + " rang with music late into the night. Every member of " + world.Token(pc.House) + " left a little happier.",
                new[] { pc }.Concat(guests).ToArray());
            data.ActorID = pc.Data.ID;
            data.HappinessChange = 0.1f;
            data.MoralAct = MoralActType.Favour.ToString();
            data.MoralStrength = 30;
            data.StatusChange = 5;
            Updates.Show(world, data);
        }

        private static void ArrangeMarriage(World world, EntityView target)
        {
            var character = (CharacterView)target;
            UpdateData data = Updates.New("Marriage.ChooseMarriagePartnerDecisionUpdate", 3, character.Location,
                "A match for " + world.Token(character),
                "Whom shall " + world.Token(character) + " marry?",
                "Envoys have come back with offers from the other houses. Choose a partner for " + world.Token(character) + ", or wait for better offers.",
                character);
            data.IsDecision = true;
            data.ActorID = character.Data.ID;
            data.FollowUp = UpdateRules.Marriage;
            foreach (CharacterView candidate in MarriageCandidates(world, character))
            {
                data.Choices.Add(new ChoiceData
                {
                    Title = "Marry " + world.Token(candidate) + " of " + world.Token(candidate.House),
                    Description = "Binds " + world.Token(character.House) + " to " + world.Token(candidate.House) + ".",
                    TargetID = candidate.Data.ID,
                    Effect = UpdateRules.Marry,
                });
            }
            data.Choices.Add(new ChoiceData { Title = "Wait for better offers", Description = "Nothing changes." });
            Updates.Show(world, data);
        }

        private static void AssignTask(World world, EntityView target)
        {
            CharacterView pc = world.PlayerCharacter;
            UpdateData data = Updates.New("Assignment.AssignCharacterDecisionUpdate", 2, pc.Location,
                "A task for the house",
                "Who shall take up the task?",
                "One of your systems needs a steady hand. Choose who of " + world.Token(pc.House) + " goes.",
                pc);
            data.IsDecision = true;
            data.FollowUp = UpdateRules.AssignCharacter;
            foreach (CharacterView member in AssignableCharacters(world).Take(4))
            {
                data.Choices.Add(new ChoiceData { Title = "Send " + world.Token(member), Description = world.Token(member) + " will govern the system you pick.", TargetID = member.Data.ID });
            }
            Updates.Show(world, data);
        }

        private static void Attack(World world, EntityView target)
        {
            var system = (StarSystemView)target;
            CharacterView pc = world.PlayerCharacter;
            UpdateData data = Updates.New("Combat.Assign.CommanderDecisionUpdate", 3, system,
                "War on " + world.Token(system),
                "Who shall command the attack on " + world.Token(system) + "?",
                "Your fleet stands ready to strike at " + world.Token(system) + ", held by " + world.Token(system.Faction) + ". Choose its commander.",
                pc, system.CurrentRuler);
            data.IsDecision = true;
            data.FollowUp = UpdateRules.Commander;
            data.TargetID = system.Data.ID;
            foreach (CharacterView member in AssignableCharacters(world).Take(4))
            {
                data.Choices.Add(new ChoiceData { Title = world.Token(member) + " takes command", Description = "Military skill " + member.Data.Skills[1] + ".", TargetID = member.Data.ID });
            }
            data.Choices.Add(new ChoiceData { Title = "Call off the attack", Description = "The fleet stays home." });
            Updates.Show(world, data);
        }

        private static void FoundColony(World world, EntityView target)
        {
            var system = (StarSystemView)target;
            UpdateData data = Updates.New("Colony.NameColonyDecisionUpdate", 2, system,
                "A colony at " + world.Token(system),
                "Name the new colony.",
                "Settlers are on their way to " + world.Token(system) + ". Type the name the colony will bear; leave it empty to keep the star's name.",
                world.PlayerCharacter);
            data.IsDecision = true;
            data.IsDataEntryForm = true;
            data.FollowUp = UpdateRules.NameColony;
            data.TargetID = system.Data.ID;
            Updates.Show(world, data);
        }

        private static void Travel(World world, EntityView target)
        {
            CharacterView pc = world.PlayerCharacter;
            StarSystemView from = pc.Location;
            IList<StarSystemView> candidates = from.LinkedSystems.ToList();
            world.Game.RequestStarSystemChoice(candidates, LazyText.Get("Where shall ", World.Link(pc), " travel?"),
                s => LazyText.Get(World.Link(s), s.Faction == null ? " (unclaimed)" : " of " + s.Faction.GetName()),
                s =>
                {
                    if (s == null)
                    {
                        // Cancelled: the action point comes back.
                        pc.Data.ActionPoints++;
                        return;
                    }
                    pc.Data.LocationID = s.Data.ID;
                    s.Data.IsKnown = true;
                    UpdateData data = Updates.New("Travel.ArrivedUpdate", 1, s,
                        world.Token(pc) + " arrives at " + world.Token(s),
                        world.Token(pc) + " travelled from " + world.Token(from) + " to " + world.Token(s) + ".",
                        "After a long journey along the lane, " + world.Token(pc) + " arrived at " + world.Token(s) + ".",
                        pc);
                    Updates.Show(world, data);
                });
        }

        private static void SendGift(World world, EntityView target)
        {
            var character = (CharacterView)target;
            CharacterView pc = world.PlayerCharacter;
            float opinion = character.ApprovalTo(pc);
            character.Data.Opinions[pc.Data.ID] = Math.Min(1f, opinion + 0.2f);
            character.Data.Happiness = Math.Min(1f, character.Data.Happiness + 0.05f);
            character.Data.IsKnown = true;

            UpdateData data = Updates.New("Diplomacy.GiftUpdate", 2, character.Location,
                "A gift for " + world.Token(character),
                world.Token(pc) + " sent a gift to " + world.Token(character) + ".",
                world.Token(character) + " received the gift from " + world.Token(pc) + " warmly.",
                pc, character);
            data.ActorID = pc.Data.ID;
            data.HappinessChange = 0.05f;
            data.MoralAct = MoralActType.Favour.ToString();
            data.MoralStrength = 20;
            Updates.Show(world, data);
        }

        private static void SpyOn(World world, EntityView target)
        {
            var character = (CharacterView)target;
            CharacterView pc = world.PlayerCharacter;
            SecretView secret = world.Secrets.FirstOrDefault(s => s.Perpetrators.Contains(character) && !s.IsKnown);
            string found;
            if (secret != null)
            {
                secret.Data.IsRevealed = true;
                found = "Your agents uncovered a secret: " + secret.Data.Description;
            }
            else
            {
                found = "Your agents found nothing of note about " + world.Token(character) + ".";
            }

            UpdateData data = Updates.New("Intrigue.SpyUpdate", 2, character.Location,
                "Agents watch " + world.Token(character),
                found,
                found,
                pc, character);
            data.ActorID = pc.Data.ID;
            data.MoralAct = MoralActType.Crime.ToString();
            data.MoralStrength = 20;
            data.StatusChange = -2;
            Updates.Show(world, data);
        }

        #endregion
    }
}
