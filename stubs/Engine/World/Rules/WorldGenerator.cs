// Stand-in for the engine's galaxy generation: a small galaxy built from a new game's config and its seed.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Appearance;
using Telmetra.StarDynasties.Engine.Simulation.Core.Names;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.WorldModel;

namespace Telmetra.StarDynasties.Engine.WorldRules
{
    /// <summary>
    /// Builds 8 to 12 star systems joined by lanes, one league of four factions (the player's,
    /// the archon's, a rival at war with the player and a vassal of the archon), their houses and
    /// families, a noble house ruling one of the player's systems, fleets and a few secrets.
    /// </summary>
    internal static class WorldGenerator
    {
        private static readonly string[] StarNames =
        {
            "Aldebar", "Brisa", "Caelum", "Dorado", "Elara", "Fornax", "Garnet", "Hadar", "Izar", "Jovis",
            "Kepler", "Lyra", "Merak", "Nashira", "Orion", "Pavo", "Rigel", "Sabik", "Talitha", "Vega",
        };

        private static readonly string[] Installations = { "Shipyard", "Trade Port", "Defence Platform", "Research Station", "Mining Colony" };

        /// <summary>Starting credits by difficulty.</summary>
        private static float StartingWealth(Difficulty difficulty)
        {
            switch (difficulty)
            {
                case Difficulty.Easy: return 200f;
                case Difficulty.Hard: return 100f;
                case Difficulty.VeryHard: return 75f;
                case Difficulty.Insane: return 50f;
                default: return 150f;
            }
        }

        /// <summary>Builds the world; progress goes from 0 to 100.</summary>
        public static WorldData Generate(GameConfig config, Action<float> progress)
        {
            var random = new Random(config.Seed);
            var data = new WorldData
            {
                ID = Guid.NewGuid().ToString(),
                Seed = config.Seed,
                Difficulty = config.Difficulty,
                IsTutorialGame = config.ShowTutorial,
            };
            var world = new World(null, data);

            List<StarSystemView> systems = AddSystems(world, random);
            progress(20f);

            // The player's faction: a home system and the one next to it, ruled by a noble house. Home
            // is the best-linked system (the most central on a tie), so that a colony site and the rival
            // can both lie next to the player's systems.
            StarSystemView home = systems.OrderByDescending(s => s.Data.LinkedIDs.Count).ThenBy(s => Math.Abs(s.Data.X) + Math.Abs(s.Data.Y)).First();
            StarSystemView vassalSystem = home.LinkedSystems.First();
            List<StarSystemView> free = systems.Where(s => s != home && s != vassalSystem).ToList();
            // Keep one neighbour of the player's systems free to colonise.
            StarSystemView colonySite = home.LinkedSystems.Concat(vassalSystem.LinkedSystems).FirstOrDefault(s => free.Contains(s));
            free.Remove(colonySite);

            LeagueView league = world.Add(new LeagueData { ID = world.NewID() });
            // A config without names (the debug game's) gets generated ones.
            BiologicalSex playerSex = config.PlayerPortrait == null ? BiologicalSex.Male : config.PlayerPortrait.Sex;
            string characterName = string.IsNullOrWhiteSpace(config.CharacterName) ? CharacterNameGenerator.GetName(random.Next(), playerSex) : config.CharacterName.Trim();
            string houseName = string.IsNullOrWhiteSpace(config.HouseName) ? characterName.Substring(characterName.LastIndexOf(' ') + 1) : config.HouseName.Trim();
            HouseView playerHouse = AddHouse(world, random, houseName, config.Flag);
            FactionView playerFaction = AddFaction(world, random, playerHouse, league, config.FactionName);
            CharacterView pc = AddPlayerCharacter(world, random, config, characterName, playerHouse, home);
            AddFamily(world, random, pc, config);
            Hold(home, playerFaction, pc, random);
            progress(40f);

            // The archon: the biggest faction, three systems away from the player's.
            List<StarSystemView> archonSystems = TakeCluster(free, free.OrderByDescending(s => Distance(s, home)).First(), 3);
            HouseView archonHouse = AddNpcHouse(world, random, archonSystems[0]);
            FactionView archonFaction = AddFaction(world, random, archonHouse, league, null);
            foreach (StarSystemView s in archonSystems) Hold(s, archonFaction, archonHouse.CurrentHead, random);
            league.Data.ArchonHouseID = archonHouse.Data.ID;
            league.Data.CapitalSystemID = archonSystems[0].Data.ID;
            league.Data.Name = "League of " + archonSystems[0].GetName();

            // A rival next to the player, at war with them.
            StarSystemView rivalSeat = free.OrderBy(s => s.LinkedSystems.Contains(home) || s.LinkedSystems.Contains(vassalSystem) ? 0 : 1).ThenBy(s => Distance(s, home)).First();
            List<StarSystemView> rivalSystems = TakeCluster(free, rivalSeat, 2);
            HouseView rivalHouse = AddNpcHouse(world, random, rivalSystems[0]);
            FactionView rivalFaction = AddFaction(world, random, rivalHouse, league, null);
            foreach (StarSystemView s in rivalSystems) Hold(s, rivalFaction, rivalHouse.CurrentHead, random);
            playerFaction.Data.AtWarWith.Add(rivalFaction.Data.ID);

            // A small vassal of the archon.
            if (free.Count > 0)
            {
                StarSystemView vassalSeat = free.OrderBy(s => Distance(s, archonSystems[0])).First();
                free.Remove(vassalSeat);
                HouseView vassalHouse = AddNpcHouse(world, random, vassalSeat);
                FactionView vassalFaction = AddFaction(world, random, vassalHouse, league, null);
                vassalFaction.Data.MasterFactionID = archonFaction.Data.ID;
                Hold(vassalSeat, vassalFaction, vassalHouse.CurrentHead, random);
            }
            progress(60f);

            // A noble house of the player's faction rules the second system.
            HouseView nobleHouse = AddNpcHouse(world, random, vassalSystem);
            nobleHouse.Data.FactionID = playerFaction.Data.ID;
            Hold(vassalSystem, playerFaction, nobleHouse.CurrentHead, random);

            // What is left lies in the factions' territory, unsettled.
            foreach (StarSystemView s in free.Concat(new[] { colonySite }).Where(s => s != null))
            {
                StarSystemView nearest = s.LinkedSystems.FirstOrDefault(l => l.Data.FactionID != 0);
                s.Data.FactionID = nearest == null ? 0 : nearest.Data.FactionID;
            }

            foreach (HouseView house in world.Houses.Where(h => h.IsLeadingHouse))
            {
                CharacterView head = house.CurrentHead;
                float strength = house == playerHouse ? PlayerFleetStrength(config) : 8 + random.Next(7);
                FleetView fleet = world.Add(new FleetData { ID = world.NewID(), HouseID = house.Data.ID, LeaderID = head.Data.ID, LocationID = head.Data.LocationID });
                fleet.SetStrength(new FleetStrength(strength));
            }

            AddSecrets(world, random, pc, rivalHouse, archonHouse, nobleHouse);
            progress(80f);

            // The player knows their own faction's systems and their neighbours, and the league's capital.
            foreach (StarSystemView s in playerFaction.Systems.Concat(archonSystems.Take(1)))
            {
                s.Data.IsKnown = true;
            }
            foreach (FactionView f in world.Factions)
            {
                f.Data.IsKnown = f == playerFaction || f == archonFaction || f == rivalFaction;
            }
            foreach (CharacterView c in new[] { archonHouse.CurrentHead, rivalHouse.CurrentHead, nobleHouse.CurrentHead })
            {
                c.Data.IsKnown = true;
                c.Data.Opinions[pc.Data.ID] = c.House == rivalHouse ? -0.4f : 0.1f;
                pc.Data.Opinions[c.Data.ID] = c.House == rivalHouse ? -0.3f : 0.1f;
            }

            pc.Data.ActionPoints = TurnRules.BaseActionPoints;
            TurnRules.RecordStats(world);
            AddWelcome(world, pc, playerFaction, league, archonHouse.CurrentHead, rivalHouse.CurrentHead);
            progress(100f);
            return data;
        }

        #region Galaxy

        private static List<StarSystemView> AddSystems(World world, Random random)
        {
            int count = 8 + random.Next(5);
            var names = StarNames.OrderBy(n => random.Next()).Take(count).ToList();
            var systems = new List<StarSystemView>();
            for (int i = 0; i < count; i++)
            {
                // A 4-wide grid, each star jittered inside its cell: neighbours end up 10 to 20 apart.
                float x = (i % 4) * 20f - 30f + (float)(random.NextDouble() * 8 - 4);
                float y = (i / 4) * 20f - 20f + (float)(random.NextDouble() * 8 - 4);
                systems.Add(world.Add(new StarSystemData
                {
                    ID = world.NewID(),
                    Name = names[i],
                    X = x,
                    Y = y,
                    Unrest = random.Next(0, 30),
                    BaseWealth = 6 + random.Next(7),
                    TaxRate = 0.2f,
                }));
            }

            // Lanes: a spanning tree of the shortest lanes, then each star's nearest neighbour.
            var joined = new List<StarSystemView> { systems[0] };
            while (joined.Count < systems.Count)
            {
                var lane = joined.SelectMany(a => systems.Where(b => !joined.Contains(b)).Select(b => new { a, b }))
                    .OrderBy(p => Distance(p.a, p.b)).First();
                Link(lane.a, lane.b);
                joined.Add(lane.b);
            }
            foreach (StarSystemView s in systems)
            {
                Link(s, systems.Where(o => o != s).OrderBy(o => Distance(s, o)).First());
            }
            return systems;
        }

        private static void Link(StarSystemView a, StarSystemView b)
        {
            if (!a.Data.LinkedIDs.Contains(b.Data.ID))
            {
                a.Data.LinkedIDs.Add(b.Data.ID);
                b.Data.LinkedIDs.Add(a.Data.ID);
            }
        }

        private static float Distance(StarSystemView a, StarSystemView b)
        {
            float dx = a.Data.X - b.Data.X, dy = a.Data.Y - b.Data.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>Takes the seat and its nearest free systems, up to count.</summary>
        private static List<StarSystemView> TakeCluster(List<StarSystemView> free, StarSystemView seat, int count)
        {
            var cluster = new List<StarSystemView> { seat };
            free.Remove(seat);
            foreach (StarSystemView s in free.OrderBy(s => Distance(s, seat)).Take(count - 1).ToList())
            {
                cluster.Add(s);
                free.Remove(s);
            }
            return cluster;
        }

        private static void Hold(StarSystemView system, FactionView faction, CharacterView ruler, Random random)
        {
            system.Data.FactionID = faction.Data.ID;
            system.Data.RulerID = ruler.Data.ID;
            if (faction.Data.CapitalSystemID == 0)
            {
                // The first system a faction holds is its capital.
                faction.Data.CapitalSystemID = system.Data.ID;
            }
            system.Data.IsColonized = true;
            system.Data.IsPopulated = true;
            system.Data.Installations.Add(new InstallationData { Name = Installations[random.Next(Installations.Length)] });
            if (random.Next(2) == 0)
            {
                system.Data.Installations.Add(new InstallationData { Name = Installations[random.Next(Installations.Length)], IsFunctional = random.Next(3) != 0 });
            }
        }

        #endregion

        #region Houses and factions

        private static HouseView AddHouse(World world, Random random, string name, HouseFlag flag)
        {
            if (flag == null)
            {
                flag = new HouseFlag(new RGBColor(40 + random.Next(200), 40 + random.Next(200), 40 + random.Next(200)), random.Next(HouseFlag.EmblemIDList.Count));
            }
            return world.Add(new HouseData { ID = world.NewID(), Name = name, Flag = Flags.ToData(flag) });
        }

        private static FactionView AddFaction(World world, Random random, HouseView house, LeagueView league, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                LanguageGender gender;
                FactionNameSet.GetNameAndGender(random.Next(), house.Data.Name, out name, out gender);
            }
            FactionView faction = world.Add(new FactionData { ID = world.NewID(), Name = name, LeadingHouseID = house.Data.ID, LeagueID = league.Data.ID });
            house.Data.FactionID = faction.Data.ID;
            return faction;
        }

        /// <summary>A house with a head, the head's spouse and one or two children, seated at a system.</summary>
        private static HouseView AddNpcHouse(World world, Random random, StarSystemView seat)
        {
            BiologicalSex sex = random.Next(3) == 0 ? BiologicalSex.Female : BiologicalSex.Male;
            string fullName = CharacterNameGenerator.GetName(random.Next(), sex);
            string houseName = fullName.Substring(fullName.IndexOf(' ') + 1);
            HouseView house = AddHouse(world, random, houseName, null);

            CharacterView head = AddCharacter(world, random, house, sex, 40 + random.Next(25), seat);
            house.Data.HeadID = head.Data.ID;
            CharacterView spouse = AddCharacter(world, random, house, Opposite(sex), 35 + random.Next(20), seat);
            Marry(head, spouse);
            int children = 1 + random.Next(2);
            for (int i = 0; i < children; i++)
            {
                // The heir is grown and unmarried, a woman in every other house, so that there are
                // matches to offer to a character of either sex.
                BiologicalSex childSex = i == 0 ? (world.Houses.Count() % 2 == 0 ? BiologicalSex.Female : BiologicalSex.Male) : random.Next(2) == 0 ? BiologicalSex.Male : BiologicalSex.Female;
                CharacterView child = AddCharacter(world, random, house, childSex, i == 0 ? 18 + random.Next(4) : 8 + random.Next(14), seat);
                child.Data.ParentIDs.Add(head.Data.ID);
                child.Data.ParentIDs.Add(spouse.Data.ID);
                if (i == 0)
                {
                    house.Data.HeirID = child.Data.ID;
                }
            }
            return house;
        }

        /// <summary>A character of the house, named by the name generator, with random skills and face.</summary>
        public static CharacterView AddCharacter(World world, Random random, HouseView house, BiologicalSex sex, int ageInYears, StarSystemView location)
        {
            string generated = CharacterNameGenerator.GetName(random.Next(), sex);
            string firstName = generated.Substring(0, generated.IndexOf(' '));
            var portrait = new DynamicPortrait();
            portrait.Randomize(random, sex);
            var data = new CharacterData
            {
                ID = world.NewID(),
                Name = firstName + " " + house.Data.Name,
                HouseID = house.Data.ID,
                IsFemale = sex == BiologicalSex.Female,
                BirthTick = world.Data.Tick - ageInYears * 2,
                LocationID = location == null ? 0 : location.Data.ID,
                Skills = Enumerable.Range(0, 5).Select(i => 2 + random.Next(9)).ToArray(),
                Happiness = (float)(random.NextDouble() * 0.4 - 0.1),
                GeneralOpinion = (float)(random.NextDouble() * 0.4 - 0.1),
                Wealth = 20 + random.Next(80),
                Portrait = Portraits.ToData(portrait),
            };
            return world.Add(data);
        }

        private static BiologicalSex Opposite(BiologicalSex sex)
        {
            return sex == BiologicalSex.Male ? BiologicalSex.Female : BiologicalSex.Male;
        }

        private static void Marry(CharacterView a, CharacterView b)
        {
            a.Data.SpouseIDs.Add(b.Data.ID);
            b.Data.SpouseIDs.Add(a.Data.ID);
            a.Data.Opinions[b.Data.ID] = 0.5f;
            b.Data.Opinions[a.Data.ID] = 0.5f;
        }

        #endregion

        #region The player

        private static CharacterView AddPlayerCharacter(World world, Random random, GameConfig config, string name, HouseView house, StarSystemView home)
        {
            BiologicalSex sex = config.PlayerPortrait == null ? BiologicalSex.Male : config.PlayerPortrait.Sex;
            CharacterView pc = AddCharacter(world, random, house, sex, 30, home);
            pc.Data.Name = name;
            pc.Data.IsKnown = true;
            if (config.PlayerPortrait is DynamicPortrait portrait)
            {
                pc.Data.Portrait = Portraits.ToData(portrait);
            }

            // The chosen strength is the character's best skill.
            pc.Data.Skills[(int)config.PlayerSkillStrength % 5] = 12 + random.Next(4);
            pc.Data.Wealth = StartingWealth(config.Difficulty);
            pc.Data.Happiness = 0.3f;
            pc.Data.GeneralOpinion = 0f;
            foreach (IStartingTrait trait in config.ChosenStartingTraitList)
            {
                pc.Data.Traits.Add(trait.Title);
                pc.Data.GeneralOpinion += trait.Reputation / 40f;
                if (trait.Title == "Wealth: Rich Coffers") pc.Data.Wealth += 150f;
                if (trait.Title == "Wealth: Debts") pc.Data.Wealth -= 50f;
            }
            pc.Data.GeneralOpinion = Math.Max(-1f, Math.Min(1f, pc.Data.GeneralOpinion));

            world.Data.PlayerCharacterID = pc.Data.ID;
            house.Data.HeadID = pc.Data.ID;
            return pc;
        }

        /// <summary>A spouse and children (more with Large Family, none with Orphan), on the council.</summary>
        private static void AddFamily(World world, Random random, CharacterView pc, GameConfig config)
        {
            bool isOrphan = config.ChosenStartingTraitList.Any(t => t.Title == "Family: Orphan");
            bool isLarge = config.ChosenStartingTraitList.Any(t => t.Title == "Family: Large Family");
            HouseView house = pc.House;
            StarSystemView home = pc.Location;

            CharacterView spouse = AddCharacter(world, random, house, Opposite(pc.Sex), 28, home);
            Marry(pc, spouse);
            spouse.Data.CouncilRole = (int)HouseRole.Diplomacy;

            int children = isOrphan ? 1 : isLarge ? 3 : 2;
            for (int i = 0; i < children; i++)
            {
                CharacterView child = AddCharacter(world, random, house, i % 2 == 0 ? Opposite(pc.Sex) : pc.Sex, 17 - i * 5, home);
                child.Data.ParentIDs.Add(pc.Data.ID);
                child.Data.ParentIDs.Add(spouse.Data.ID);
                if (i == 0)
                {
                    house.Data.HeirID = child.Data.ID;
                    child.Data.CouncilRole = (int)HouseRole.Security;
                }
            }

            if (isLarge)
            {
                CharacterView sibling = AddCharacter(world, random, house, pc.Sex, 26, home);
                sibling.Data.CouncilRole = (int)HouseRole.Military;
            }
        }

        private static float PlayerFleetStrength(GameConfig config)
        {
            float strength = 10f;
            if (config.ChosenStartingTraitList.Any(t => t.Title == "Fleet: Veteran Crews")) strength += 4f;
            if (config.ChosenStartingTraitList.Any(t => t.Title == "Fleet: Old Hulls")) strength -= 4f;
            return strength;
        }

        #endregion

        private static void AddSecrets(World world, Random random, CharacterView pc, HouseView rival, HouseView archon, HouseView noble)
        {
            CharacterView rivalHead = rival.CurrentHead, archonHead = archon.CurrentHead, nobleHead = noble.CurrentHead;
            StarSystemView nobleSeat = world.Systems.First(s => s.Data.RulerID == nobleHead.Data.ID);
            world.Add(new SecretData
            {
                ID = world.NewID(),
                Description = world.Token(rivalHead) + " hired pirates to raid the convoys of " + world.Token(pc.House) + ".",
                PerpetratorIDs = { rivalHead.Data.ID },
                VictimIDs = { pc.Data.ID },
                Difficulty = 0.6f,
            });
            world.Add(new SecretData
            {
                ID = world.NewID(),
                Description = world.Token(nobleHead) + " keeps part of the taxes of " + world.Token(nobleSeat) + " for " + (nobleHead.Sex == BiologicalSex.Female ? "herself" : "himself") + ".",
                PerpetratorIDs = { nobleHead.Data.ID },
                VictimIDs = { pc.Data.ID },
                Difficulty = 0.3f,
            });
            world.Add(new SecretData
            {
                ID = world.NewID(),
                Description = world.Token(archonHead) + " bribed the council that elected " + (archonHead.Sex == BiologicalSex.Female ? "her" : "him") + " archon.",
                PerpetratorIDs = { archonHead.Data.ID },
                Difficulty = 0.8f,
            });
        }

        /// <summary>The first update: the player's character, spouse and heir, the league's archon and the rival.</summary>
        private static void AddWelcome(World world, CharacterView pc, FactionView faction, LeagueView league, CharacterView archon, CharacterView rival)
        {
            CharacterView spouse = pc.Spouses.First(), heir = pc.House.Heir;
            UpdateData data = Updates.New("Game.WelcomeUpdate", 3, pc.Location,
                "The rise of " + world.Token(pc.House),
                world.Token(pc) + " takes the lead of " + world.Token(faction) + ".",
                world.Token(pc) + " of " + world.Token(pc.House) + " rules " + world.Token(faction) + " from " + world.Token(pc.Location) + " with " + world.Token(spouse) + " and the heir " + world.Token(heir) + ", within the " + world.Token(league) + ". Its archon " + world.Token(archon) + " watches from afar; " + world.Token(rival) + " is at war with you.",
                pc, spouse, heir, archon, rival);
            data.MaximizeHint = true;
            Updates.Show(world, data);
        }
    }
}
