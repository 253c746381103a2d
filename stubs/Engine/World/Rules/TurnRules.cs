// Stand-in for the engine's turn: half a year of income, unrest, ageing, births and news, by simple rules.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Appearance;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;
using Telmetra.StarDynasties.Engine.Simulation.Core.Names;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.WorldRules
{
    internal static class TurnRules
    {
        public const int BaseActionPoints = 3;

        /// <summary>Expedition points at which an expedition finds something (the panel's full bar).</summary>
        public const float ExpeditionGoal = 1300f;

        /// <summary>Income is this share of what the systems a house rules yield.</summary>
        private const float IncomeShare = 1f;

        /// <summary>
        /// Runs the other houses' half year and prepares the player's next turn. False when the
        /// player's dynasty has died out.
        /// </summary>
        public static bool RunTurn(World world)
        {
            WorldData data = world.Data;
            data.Tick++;
            var random = new Random(unchecked(data.Seed * 31 + data.Tick));

            CollectIncome(world);
            ChangeUnrest(world, random);
            foreach (CharacterView character in world.Characters.Where(c => c.IsAlive))
            {
                // Feelings fade towards calm.
                character.Data.Happiness *= 0.9f;
            }
            AgeAndDie(world, random);
            BeBorn(world, random);
            PostNews(world, random);
            // The guided scenario's first turn ends with two decisions for the player: its lessons
            // on events and on reactions each wait for one.
            int petitions = data.IsTutorialGame && data.Tick == 1 ? 2 : random.Next(2) == 0 ? 1 : 0;
            for (int i = 0; i < petitions; i++)
            {
                AskPetition(world, random);
            }

            Explore(world, random);

            if (!world.PlayerCharacter.IsAlive && !Succeed(world))
            {
                return false;
            }

            CharacterView pc = world.PlayerCharacter;
            pc.Data.APModifierThisTurn = pc.Data.Happiness > 0.5f ? 1 : 0;
            pc.Data.ActionPoints = BaseActionPoints + pc.Data.APModifierThisTurn;
            RecordStats(world);
            return true;
        }

        private static void CollectIncome(World world)
        {
            CharacterView pc = world.PlayerCharacter;
            foreach (HouseView house in world.Houses)
            {
                float income = world.Systems.Where(s => s.CurrentRuler != null && s.CurrentRuler.House == house)
                    .Sum(s => s.BaseWealthGenerated * (1f - s.EffectiveTaxRate)) * IncomeShare;
                house.Data.IncomeThisTick = (float)Math.Round(income, 1);
                // The player's character keeps the purse of the player's house, head or not.
                CharacterView purse = house.IsPlayerHouse ? pc : house.CurrentHead;
                if (purse != null)
                {
                    purse.Data.Wealth += house.Data.IncomeThisTick;
                }
            }

            UpdateData update = Updates.New("Economy.IncomeUpdate", 2, world.Game.GalaxyView.PlayerHomeSystem,
                "Income of " + world.Token(pc.House),
                world.Token(pc.House) + " collected " + pc.House.Data.IncomeThisTick.ToString("n1") + " credits.",
                "The systems ruled by " + world.Token(pc.House) + " paid their dues. " + world.Token(pc) + " now holds " + pc.Data.Wealth.ToString("n0") + " credits.",
                pc);
            Updates.Post(world, update);
        }

        private static void ChangeUnrest(World world, Random random)
        {
            foreach (StarSystemView system in world.Systems.Where(s => s.IsPopulated))
            {
                bool isGoverned = world.Characters.Any(c => c.IsAlive && c.Data.AssignedSystemID == system.Data.ID);
                float change = isGoverned ? -10f : random.Next(-2, 6);
                system.Data.Unrest = Math.Max(0f, Math.Min(100f, system.Data.Unrest + change));
            }
        }

        private static void AgeAndDie(World world, Random random)
        {
            foreach (CharacterView character in world.Characters.Where(c => c.IsAlive && c.AgeInYears >= 70).ToList())
            {
                if (random.Next(5) != 0)
                {
                    continue;
                }

                character.Data.IsAlive = false;
                character.Data.AssignedSystemID = 0;
                HouseView house = character.House;
                if (house.Data.HeadID == character.Data.ID)
                {
                    CharacterView heir = house.Heir ?? house.Members.OrderByDescending(c => c.AgeInYears).FirstOrDefault();
                    house.Data.HeadID = heir == null ? 0 : heir.Data.ID;
                    house.Data.HeirID = house.Members.Where(c => c != heir).OrderByDescending(c => c.AgeInYears).Select(c => c.Data.ID).FirstOrDefault();
                    if (heir != null)
                    {
                        foreach (StarSystemView system in world.Systems.Where(s => s.Data.RulerID == character.Data.ID))
                        {
                            system.Data.RulerID = heir.Data.ID;
                        }
                    }
                }

                UpdateData update = Updates.New("Family.DeathUpdate", character.House.IsPlayerHouse ? 3 : 1, character.Location,
                    world.Token(character) + " has died",
                    world.Token(character) + " of " + world.Token(character.House) + " died at the age of " + character.AgeInYears + ".",
                    world.Token(character) + " passed away, mourned by " + world.Token(character.House) + ".",
                    character);
                update.HappinessChange = -0.2f;
                Updates.Post(world, update);
            }
        }

        private static void BeBorn(World world, Random random)
        {
            foreach (CharacterView mother in world.Characters.Where(c => c.IsAlive && c.Sex == BiologicalSex.Female && c.AgeInYears >= 18 && c.AgeInYears <= 40 && c.IsMarried).ToList())
            {
                if (random.Next(6) != 0)
                {
                    continue;
                }

                CharacterView father = mother.Spouses.First(s => s.IsAlive);
                CharacterView child = WorldGenerator.AddCharacter(world, random, father.House, random.Next(2) == 0 ? BiologicalSex.Male : BiologicalSex.Female, 0, father.Location);
                child.Data.ParentIDs.Add(father.Data.ID);
                child.Data.ParentIDs.Add(mother.Data.ID);
                if (child.House.Data.HeirID == 0)
                {
                    child.House.Data.HeirID = child.Data.ID;
                }

                UpdateData update = Updates.New("Family.BirthUpdate", child.House.IsPlayerHouse ? 3 : 1, child.Location,
                    "A child for " + world.Token(child.House),
                    world.Token(mother) + " and " + world.Token(father) + " welcomed " + world.Token(child) + ".",
                    world.Token(child) + " was born to " + world.Token(mother) + " and " + world.Token(father) + " of " + world.Token(father.House) + ".",
                    mother, father, child);
                update.HappinessChange = 0.2f;
                Updates.Post(world, update);
            }
        }

        /// <summary>One piece of news about another faction: its unrest or its ruler's mood.</summary>
        private static void PostNews(World world, Random random)
        {
            List<StarSystemView> systems = world.Systems.Where(s => s.IsColonized && s.Faction != world.PlayerCharacter.GetFaction()).ToList();
            if (systems.Count == 0)
            {
                return;
            }

            StarSystemView system = systems[random.Next(systems.Count)];
            CharacterView ruler = system.CurrentRuler;
            UpdateData update = Updates.New("News.UnrestUpdate", system.Unrest > 50f ? 2 : 1, system,
                "Unrest in " + world.Token(system),
                "Unrest in " + world.Token(system) + " stands at " + system.Unrest.ToString("n0") + ".",
                "Travellers bring word from " + world.Token(system) + ": " + (system.Unrest > 50f ? "the streets are restless and " : "all is calm and ") + world.Token(ruler) + " keeps watch.",
                ruler);
            Updates.Post(world, update);
        }

        private static void AskPetition(World world, Random random)
        {
            CharacterView pc = world.PlayerCharacter;
            List<StarSystemView> systems = pc.GetFaction().Systems.Where(s => s.IsPopulated).ToList();
            StarSystemView system = systems.Count == 0 ? pc.Location : systems[random.Next(systems.Count)];
            UpdateData update = Updates.New("Petition.PetitionDecisionUpdate", 2, system,
                "Petitioners from " + world.Token(system),
                "Petitioners from " + world.Token(system) + " ask for help.",
                "A failed harvest has left " + world.Token(system) + " hungry. Its people ask " + world.Token(pc) + " for 30 credits of relief.",
                pc);
            update.IsDecision = true;
            update.FollowUp = UpdateRules.Petition;
            update.Choices.Add(new ChoiceData { Title = "Grant the relief", Description = "Unrest in the system falls and your reputation rises.", Cost = 30f, Effect = UpdateRules.Grant });
            update.Choices.Add(new ChoiceData { Title = "Refuse", Description = "Your reputation suffers a little." });
            Updates.Show(world, update);
        }

        /// <summary>
        /// Expeditions gain points for each system the player's faction holds; at the full 1300
        /// they find something and start again.
        /// </summary>
        private static void Explore(World world, Random random)
        {
            CharacterView pc = world.PlayerCharacter;
            world.Data.ExpeditionPoints += 40f * pc.GetFaction().Systems.Count();
            if (world.Data.ExpeditionPoints < ExpeditionGoal)
            {
                return;
            }

            world.Data.ExpeditionPoints = 0f;
            float credits = 30 + random.Next(41);
            pc.Data.Wealth += credits;
            UpdateData update = Updates.New("Expedition.DiscoveryUpdate", 3, world.Game.GalaxyView.PlayerHomeSystem,
                "The expedition returns",
                "Your expedition came back with " + credits.ToString("n0") + " credits of salvage.",
                "Beyond the known lanes, the explorers of " + world.Token(pc.House) + " found a derelict hulk and stripped it.",
                pc);
            update.Parameters.Add("__EXPEDITIONSEVENT__");
            update.HappinessChange = 0.05f;
            Updates.Show(world, update);
        }

        /// <summary>The player's heir (or eldest kin) takes over when the player's character dies.</summary>
        private static bool Succeed(World world)
        {
            CharacterView dead = world.PlayerCharacter;
            CharacterView heir = dead.House.Members.FirstOrDefault(c => c.Data.ID == dead.House.Data.HeirID) ?? dead.House.Members.OrderByDescending(c => c.AgeInYears).FirstOrDefault();
            if (heir == null)
            {
                return false;
            }

            world.Data.PlayerCharacterID = heir.Data.ID;
            heir.Data.Wealth += dead.Data.Wealth;
            dead.Data.Wealth = 0f;
            UpdateData update = Updates.New("Family.SuccessionUpdate", 4, heir.Location,
                world.Token(heir) + " takes up the mantle",
                world.Token(heir) + " now leads " + world.Token(heir.House) + ".",
                "With " + world.Token(dead) + " gone, " + world.Token(heir) + " inherits the house and its fortune.",
                heir, dead);
            Updates.Show(world, update);
            return true;
        }

        /// <summary>Adds this turn's value of every progress stat.</summary>
        public static void RecordStats(World world)
        {
            CharacterView pc = world.PlayerCharacter;
            HouseView house = pc.House;
            List<StarSystemView> systems = pc.GetFaction().Systems.ToList();
            List<CharacterView> members = house.Members.ToList();
            float power = world.Fleets.Where(f => f.House == house).Sum(f => f.Strength.Total);
            float stability = systems.Count == 0 ? 0f : 100f - systems.Average(s => s.Unrest);
            float happiness = members.Count == 0 ? 0f : members.Average(c => c.Happiness) * 100f;
            float score = pc.Wealth / 10f + systems.Count * 10f + members.Count * 5f + power;

            Record(world, ProgressStatType.Score, score);
            Record(world, ProgressStatType.TotalPower, power);
            Record(world, ProgressStatType.Bloodline, members.Count);
            Record(world, ProgressStatType.IncomePerTurn, house.FinalIncomeThisTick);
            Record(world, ProgressStatType.Stability, stability);
            Record(world, ProgressStatType.Territory, systems.Count);
            Record(world, ProgressStatType.Happiness, happiness);
            Record(world, ProgressStatType.Students, members.Count(c => !c.IsAdult));
            Record(world, ProgressStatType.OverallStat, score);
        }

        private static void Record(World world, ProgressStatType stat, float value)
        {
            List<float> values;
            if (!world.Data.Stats.TryGetValue(stat.ToString(), out values))
            {
                values = new List<float>();
                world.Data.Stats[stat.ToString()] = values;
            }
            values.Add(value);
        }
    }
}
