// Stand-in for the engine's world state: the plain data a game is made of, saved as JSON.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.RevisedTutorial;

namespace Telmetra.StarDynasties.Engine.WorldModel
{
    /// <summary>
    /// Everything a campaign is made of. Entities refer to each other by id, so the whole state
    /// writes to and reads from JSON as it is; the views wrap these records.
    /// </summary>
    internal class WorldData
    {
        public string ID { get; set; }
        public int Seed { get; set; }
        public Difficulty Difficulty { get; set; }
        public bool IsTutorialGame { get; set; }
        public int Tick { get; set; }
        public int NextAutosaveNumber { get; set; } = 1;
        public int NumUpdatesShown { get; set; }
        public int NextID { get; set; } = 1;

        public int PlayerCharacterID { get; set; }
        public float ExpeditionPoints { get; set; }
        public int OverallImportanceModifier { get; set; }
        public int HouseMembersImportanceModifier { get; set; }
        public int KinImportanceModifier { get; set; }

        public List<CharacterData> Characters { get; set; } = new List<CharacterData>();
        public List<HouseData> Houses { get; set; } = new List<HouseData>();
        public List<FactionData> Factions { get; set; } = new List<FactionData>();
        public List<LeagueData> Leagues { get; set; } = new List<LeagueData>();
        public List<StarSystemData> Systems { get; set; } = new List<StarSystemData>();
        public List<FleetData> Fleets { get; set; } = new List<FleetData>();
        public List<SecretData> Secrets { get; set; } = new List<SecretData>();
        public List<UpdateData> Updates { get; set; } = new List<UpdateData>();

        /// <summary>Updates of the player's turn still to show, in order; the first is current.</summary>
        public List<int> PendingUpdateIDs { get; set; } = new List<int>();

        /// <summary>Per progress stat (by name), one value per turn.</summary>
        public Dictionary<string, List<float>> Stats { get; set; } = new Dictionary<string, List<float>>();

        public Dictionary<string, string> UISettings { get; set; } = new Dictionary<string, string>();
        public Dictionary<int, EntityRef> QuickbarSlots { get; set; } = new Dictionary<int, EntityRef>();

        public List<ModSetup.SavedMod> Mods { get; set; } = new List<ModSetup.SavedMod>();
        public TutorialState Tutorial { get; set; }
    }

    /// <summary>A reference to an entity by kind and id, as saved.</summary>
    internal class EntityRef
    {
        public string Kind { get; set; }
        public int ID { get; set; }
    }

    internal class FlagData
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public string EmblemID { get; set; }
    }

    /// <summary>A DynamicPortrait as saved: feature ids, colours as r,g,b, skin shifts.</summary>
    internal class PortraitData
    {
        public int ID { get; set; }
        public int[] Features { get; set; }
        public int[] Colors { get; set; }
        public float[] Skin { get; set; }
    }

    internal class CharacterData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int HouseID { get; set; }
        public bool IsFemale { get; set; }
        public int BirthTick { get; set; }
        public bool IsAlive { get; set; } = true;
        public bool IsKnown { get; set; }
        public List<int> SpouseIDs { get; set; } = new List<int>();
        public List<int> ParentIDs { get; set; } = new List<int>();
        /// <summary>Skill levels, one per skill role.</summary>
        public int[] Skills { get; set; } = new int[5];
        public float Wealth { get; set; }
        public int LocationID { get; set; }
        /// <summary>-1 to 1.</summary>
        public float Happiness { get; set; }
        /// <summary>Reputation, -1 to 1.</summary>
        public float GeneralOpinion { get; set; }
        /// <summary>Opinion of other characters by id, -1 to 1.</summary>
        public Dictionary<int, float> Opinions { get; set; } = new Dictionary<int, float>();
        public int ActionPoints { get; set; }
        public int APModifierThisTurn { get; set; }
        /// <summary>Council seat as a skill role index, -1 for none.</summary>
        public int CouncilRole { get; set; } = -1;
        public PortraitData Portrait { get; set; }
        public List<string> Traits { get; set; } = new List<string>();
        public int AssignedSystemID { get; set; }
    }

    internal class HouseData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int FactionID { get; set; }
        public int HeadID { get; set; }
        public int HeirID { get; set; }
        public FlagData Flag { get; set; }
        public float IncomeThisTick { get; set; }
    }

    internal class FactionData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int LeadingHouseID { get; set; }
        public int LeagueID { get; set; }
        public int CapitalSystemID { get; set; }
        public int MasterFactionID { get; set; }
        public bool IsDead { get; set; }
        public bool IsKnown { get; set; }
        public List<int> AtWarWith { get; set; } = new List<int>();
    }

    internal class LeagueData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ArchonHouseID { get; set; }
        public int CapitalSystemID { get; set; }
    }

    internal class StarSystemData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public List<int> LinkedIDs { get; set; } = new List<int>();
        public int FactionID { get; set; }
        public int RulerID { get; set; }
        public int HeirID { get; set; }
        public bool IsPopulated { get; set; }
        public bool IsColonized { get; set; }
        public bool IsKnown { get; set; }
        public float Unrest { get; set; }
        public float BaseWealth { get; set; }
        public float TaxRate { get; set; }
        public List<InstallationData> Installations { get; set; } = new List<InstallationData>();
        /// <summary>Updates shown as this system's map notifications until cleared.</summary>
        public List<int> NotificationIDs { get; set; } = new List<int>();
    }

    internal class InstallationData
    {
        public string Name { get; set; }
        public bool IsFunctional { get; set; } = true;
    }

    internal class FleetData
    {
        public int ID { get; set; }
        public int HouseID { get; set; }
        public int LeaderID { get; set; }
        public int LocationID { get; set; }
        /// <summary>Strength per kind of vessel.</summary>
        public float Corvette { get; set; }
        public float Frigate { get; set; }
        public float Cruiser { get; set; }
    }

    internal class SecretData
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public List<int> PerpetratorIDs { get; set; } = new List<int>();
        public List<int> VictimIDs { get; set; } = new List<int>();
        public float Difficulty { get; set; }
        public bool IsRevealed { get; set; }
    }

    internal class ChoiceData
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public float Cost { get; set; }
        public bool IsDisabled { get; set; }
        /// <summary>What choosing it does, read by the turn rules.</summary>
        public string Effect { get; set; }
        public int TargetID { get; set; }
    }

    internal class UpdateData
    {
        public int ID { get; set; }
        public int GraphID { get; set; }
        public int ParentID { get; set; }
        public string Name { get; set; }
        /// <summary>Texts in the world's markup: {C12}, {H3}, {S5}, {F2}, {L1} link to entities.</summary>
        public string Title { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Explanation { get; set; }
        public int Importance { get; set; }
        public int Tick { get; set; }
        public int LocationID { get; set; }
        public List<int> RelatedCharacterIDs { get; set; } = new List<int>();
        public List<string> Parameters { get; set; } = new List<string>();
        public bool MaximizeHint { get; set; }
        public bool WasShownInRealTime { get; set; }
        public bool IsDecision { get; set; }
        public bool IsDataEntryForm { get; set; }
        public string DataEntered { get; set; }
        public List<ChoiceData> Choices { get; set; } = new List<ChoiceData>();
        public int ChosenIndex { get; set; } = -1;
        /// <summary>Kind of follow-up the rules run once the player has seen or answered it.</summary>
        public string FollowUp { get; set; }
        public int ActorID { get; set; }
        public int TargetID { get; set; }
        public float HappinessChange { get; set; }
        public int MoralStrength { get; set; }
        public string MoralAct { get; set; }
        public int StatusChange { get; set; }
    }
}
