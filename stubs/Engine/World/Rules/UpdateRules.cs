// Stand-in for the engine's consequences of updates: what follows once the player has seen an update or answered a decision.
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.WorldRules
{
    internal static class UpdateRules
    {
        public const string Marriage = "Marriage";
        public const string Marry = "Marry";
        public const string AssignCharacter = "AssignCharacter";
        public const string PickLocation = "PickLocation";
        public const string Commander = "Commander";
        public const string NameColony = "NameColony";
        public const string Petition = "Petition";
        public const string Grant = "Grant";

        /// <summary>
        /// Carries out a seen update's follow-up. A decision nobody chose on takes its first
        /// choice the player can afford.
        /// </summary>
        public static void Resolve(World world, VisibleUpdate update)
        {
            UpdateData data = update.Data;
            if (data.FollowUp == null)
            {
                return;
            }

            ChoiceData choice = null;
            if (data.IsDecision && !data.IsDataEntryForm)
            {
                if (data.ChosenIndex < 0)
                {
                    data.ChosenIndex = data.Choices.FindIndex(c => !c.IsDisabled && world.PlayerCharacter.Wealth >= c.Cost);
                }
                if (data.ChosenIndex < 0)
                {
                    return;
                }
                choice = data.Choices[data.ChosenIndex];
                world.PlayerCharacter.Data.Wealth -= choice.Cost;
            }

            switch (data.FollowUp)
            {
                case Marriage:
                    if (choice.Effect == Marry)
                    {
                        Wed(world, update, world.Character(data.ActorID), world.Character(choice.TargetID));
                    }
                    break;
                case AssignCharacter:
                    PickSystemFor(world, update, world.Character(choice.TargetID));
                    break;
                case PickLocation:
                    StartAssignment(world, update, world.Character(data.ActorID), world.System(choice.TargetID));
                    break;
                case Commander:
                    if (choice.TargetID != 0)
                    {
                        world.Game.GalaxyView.CombatResolution.StartPlayerAttack(world.Character(choice.TargetID), world.System(data.TargetID), update);
                    }
                    break;
                case NameColony:
                    Colonise(world, update, world.System(data.TargetID), data.DataEntered);
                    break;
                case Petition:
                    AnswerPetition(world, update, choice.Effect == Grant);
                    break;
            }
        }

        private static void Wed(World world, VisibleUpdate decision, CharacterView character, CharacterView partner)
        {
            character.Data.SpouseIDs.Add(partner.Data.ID);
            partner.Data.SpouseIDs.Add(character.Data.ID);
            partner.Data.IsKnown = true;
            character.Data.Happiness = Math.Min(1f, character.Data.Happiness + 0.2f);
            partner.Data.Happiness = Math.Min(1f, partner.Data.Happiness + 0.1f);
            foreach (CharacterView head in new[] { character.House.CurrentHead, partner.House.CurrentHead }.Where(h => h != null))
            {
                CharacterView other = head.House == character.House ? partner.House.CurrentHead : character.House.CurrentHead;
                if (other != null)
                {
                    head.Data.Opinions[other.Data.ID] = Math.Min(1f, head.ApprovalTo(other) + 0.2f);
                }
            }

            UpdateData data = Updates.New("Marriage.MarriageUpdate", 3, character.Location,
                world.Token(character) + " weds " + world.Token(partner),
                world.Token(character) + " married " + world.Token(partner) + " of " + world.Token(partner.House) + ".",
                "The wedding bound " + world.Token(character.House) + " and " + world.Token(partner.House) + " together.",
                character, partner);
            data.ActorID = character.Data.ID;
            data.HappinessChange = 0.2f;
            data.StatusChange = 5;
            Updates.ShowNext(world, data, decision);
        }

        private static void PickSystemFor(World world, VisibleUpdate decision, CharacterView character)
        {
            UpdateData data = Updates.New("Assignment.PickLocationDecisionUpdate", 2, character.Location,
                "Where shall " + world.Token(character) + " go?",
                "Choose the system " + world.Token(character) + " will govern.",
                "Each turn " + world.Token(character) + " stays, the system's unrest falls.",
                character);
            data.IsDecision = true;
            data.FollowUp = PickLocation;
            data.ActorID = character.Data.ID;
            foreach (StarSystemView system in world.PlayerCharacter.GetFaction().Systems.OrderByDescending(s => s.Unrest).Take(4))
            {
                data.Choices.Add(new ChoiceData { Title = world.Token(system), Description = "Unrest " + system.Unrest.ToString("n0") + ".", TargetID = system.Data.ID });
            }
            Updates.ShowNext(world, data, decision);
        }

        private static void StartAssignment(World world, VisibleUpdate decision, CharacterView character, StarSystemView system)
        {
            character.Data.AssignedSystemID = system.Data.ID;
            character.Data.LocationID = system.Data.ID;

            UpdateData data = Updates.New("Assignment.StartAssignmentUpdate", 2, system,
                world.Token(character) + " governs " + world.Token(system),
                world.Token(character) + " took up the task of governing " + world.Token(system) + ".",
                world.Token(character) + " arrived at " + world.Token(system) + " to calm its people.",
                character);
            data.ActorID = character.Data.ID;
            data.StatusChange = 2;
            Updates.ShowNext(world, data, decision);
        }

        private static void Colonise(World world, VisibleUpdate decision, StarSystemView system, string name)
        {
            CharacterView pc = world.PlayerCharacter;
            string oldName = system.GetName();
            if (!string.IsNullOrWhiteSpace(name))
            {
                system.Data.Name = name.Trim();
            }
            system.Data.IsColonized = true;
            system.Data.IsPopulated = true;
            system.Data.IsKnown = true;
            system.Data.FactionID = pc.GetFaction().Data.ID;
            system.Data.RulerID = pc.Data.ID;
            system.Data.BaseWealth = 3f;
            system.Data.TaxRate = 0.2f;

            UpdateData data = Updates.New("Colony.ColonyFoundedUpdate", 3, system,
                "The colony of " + world.Token(system),
                "Settlers founded " + world.Token(system) + (oldName == system.GetName() ? "." : " at " + oldName + "."),
                "The first settlers landed and raised the banner of " + world.Token(pc.GetFaction()) + " over " + world.Token(system) + ".",
                pc);
            data.ActorID = pc.Data.ID;
            data.HappinessChange = 0.1f;
            Updates.ShowNext(world, data, decision);
        }

        private static void AnswerPetition(World world, VisibleUpdate decision, bool isGranted)
        {
            CharacterView pc = world.PlayerCharacter;
            pc.Data.GeneralOpinion = Math.Max(-1f, Math.Min(1f, pc.Data.GeneralOpinion + (isGranted ? 0.05f : -0.03f)));
            StarSystemView system = decision.Location;
            if (system != null && isGranted)
            {
                system.Data.Unrest = Math.Max(0f, system.Data.Unrest - 10f);
            }

            UpdateData data = Updates.New("Petition.AnsweredUpdate", 1, system,
                isGranted ? "The petition granted" : "The petition refused",
                world.Token(pc) + (isGranted ? " granted the petitioners' plea." : " sent the petitioners away."),
                isGranted ? "The people of " + world.Token(system) + " cheer " + world.Token(pc) + "." : "Grumbling spreads through " + world.Token(system) + ".",
                pc);
            data.ActorID = pc.Data.ID;
            data.MoralAct = (isGranted ? MoralActType.ThouShalt : MoralActType.ThouShaltNot).ToString();
            data.MoralStrength = 10;
            data.StatusChange = isGranted ? 5 : -3;
            Updates.ShowNext(world, data, decision);
        }
    }
}
