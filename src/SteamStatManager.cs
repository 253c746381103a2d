/*
 * Unity component that owns every Steam stat and achievement the game reports; they are registered
 * once in Awake and reached through enum keys. Game code changes values through SetStat and
 * UnlockAchievement, and each change only marks a store as pending through the listener callbacks.
 * Update first requests the user's current stats and waits for OnUserStatsReceived to load them
 * and set StatsValid. From then on, whenever a store is pending, it pushes every stat and
 * achievement and calls StoreStats. DumpGlobalStats asks Steam for global history, and
 * OnGlobalStatsReceived writes it to a CSV file and opens it.
 */
using log4net;
using Telmetra.StarDynasties.Engine.Steam;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;

internal class SteamStatManager : MonoBehaviour, IStatChangeListener, IAchievementGainedListener
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(SteamStatManager));

    /// <summary>
    /// Set only after stats for this app arrive with an OK result; until then Update sends nothing.
    /// </summary>
    public bool StatsValid { get; private set; }
    /// <summary>
    /// Held in fields so the callback registrations stay referenced after Awake returns.
    /// </summary>
    private Callback<UserStatsReceived_t> UserStatsReceivedCallback;
    private Callback<UserStatsStored_t> UserStatsStoredCallback;
    private CallResult<GlobalStatsReceived_t> GlobalStatsReceivedCallResult;
    /// <summary>
    /// Becomes true only once RequestCurrentStats returns true, so Update retries the request every
    /// frame until it succeeds.
    /// </summary>
    private bool StatsRequested;
    /// <summary>
    /// Raised by any stat change or achievement unlock; cleared only when StoreStats accepts the
    /// request.
    /// </summary>
    private bool StatsStorePending;

    /// <summary>
    /// The lists set the order for batch pushes and reloads, and the maps give lookup by key.
    /// Registering a duplicate key replaces the map entry, but both objects stay in the list.
    /// </summary>
    private readonly List<SteamStat> SteamStatList = new List<SteamStat>();
    private readonly List<SteamAchievement> SteamAchievementList = new List<SteamAchievement>();
    private readonly Dictionary<SteamStatBoolKey, SteamStatBool> SteamStatBoolMap = new Dictionary<SteamStatBoolKey, SteamStatBool>();
    private readonly Dictionary<SteamStatIntKey, SteamStatInt> SteamStatIntMap = new Dictionary<SteamStatIntKey, SteamStatInt>();
    private readonly Dictionary<SteamAchievementKey, SteamAchievement> SteamAchievementMap = new Dictionary<SteamAchievementKey, SteamAchievement>();

    // =================
    // Unity Lifecyle
    // =================
    private void Awake()
    {
        // Each name string is what gets sent to Steam for its key. A final true argument puts the
        // stat in the global CSV export, so Testing_Int is left out of it.
        AddSteamStatInt(new SteamStatInt(SteamStatIntKey.TESTING_INT, "Testing_Int", this));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_010_LOADED, "Funnel_010_Loaded", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_020_TUTORIAL_WELCOME, "Funnel_020_TutorialWelcome", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_030_TUTORIAL_KEY_CONCEPTS, "Funnel_030_TutorialKeyConcepts", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_040_TUTORIAL_TURN_1, "Funnel_040_TutorialTurn1", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_050_TUTORIAL_PRE_COMBAT, "Funnel_050_TutorialPreCombat", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_060_TUTORIAL_COMBAT, "Funnel_060_TutorialCombat", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_070_TUTORIAL_SCRIPTED_SECTION, "Funnel_070_TutorialScriptedSection", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_080_TUTORIAL_TURN_10, "Funnel_080_TutorialTurn10", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_090_NEW_GAME_START, "Funnel_090_NewGameStart", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_100_NEW_GAME_TURN_4, "Funnel_100_NewGameTurn4", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_110_NEW_GAME_TURN_8, "Funnel_110_NewGameTurn8", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_120_NEW_GAME_TURN_16, "Funnel_120_NewGameTurn16", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_130_NEW_GAME_TURN_32, "Funnel_130_NewGameTurn32", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_140_NEW_GAME_TURN_64, "Funnel_140_NewGameTurn64", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_150_VICTORY_10_PERCENT, "Funnel_150_Victory10Percent", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_160_VICTORY_25_PERCENT, "Funnel_160_Victory25Percent", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_170_VICTORY_50_PERCENT, "Funnel_170_Victory50Percent", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_180_VICTORY_75_PERCENT, "Funnel_180_Victory75Percent", this, true));
        AddSteamStatBool(new SteamStatBool(SteamStatBoolKey.FUNNEL_190_VICTORY, "Funnel_190_Victory", this, true));

        // Achievement names are passed to SteamUserStats.SetAchievement; a key not registered here
        // makes UnlockAchievement throw.
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.CUSTOMIZE_CHARACTER, "CustomizeCharacter", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.WIN_COMBAT, "WinCombat", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.COMPLETE_10_TURNS, "Complete10Turns", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.COMPLETE_20_TURNS, "Complete20Turns", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.COMPLETE_TUTORIAL, "CompleteTutorial", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.CONQUER_SYSTEM, "ConquerSystem", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.FILL_COUNCIL, "FillCouncil", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.ASSIGN_TASK, "AssignTask", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.HAVE_10_TASKS_ASSIGNED, "Have10TasksAssigned", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.PRESS_CLAIM, "PressClaim", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.TRIGGER_EXPEDITION_EVENT, "TriggerExpeditionEvent", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.REPAIR_INSTALLATION, "RepairInstallation", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.HAVE_LEAGUE_OF_15_SYSTEMS, "HaveLeagueOf15Systems", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.HAVE_LEAGUE_OF_30_SYSTEMS, "HaveLeagueOf30Systems", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.HOST_FEAST, "HostFeast", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.START_AFFAIR, "StartAffair", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.WIN_TOURNAMENT, "WinTournament", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.WIN_GAME, "WinGame", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.HAVE_250_CREDITS, "Have250Credits", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.HAVE_ALL_HOUSE_SCORES_ABOVE_200, "HaveAllHouseScoresAbove200", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.HAVE_BARON_ACCEPT_ALLEGIANCE, "HaveBaronAcceptAllegiance", this));
        AddSteamAchievement(new SteamAchievement(SteamAchievementKey.HAVE_DUKE_ACCEPT_ALLEGIANCE_OR_VASSALAGE, "HaveDukeAcceptAllegianceOrVassalage", this));

        // Registered in Awake so the receive handler exists before Update issues the first
        // RequestCurrentStats.
        UserStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        UserStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        GlobalStatsReceivedCallResult = CallResult<GlobalStatsReceived_t>.Create(OnGlobalStatsReceived);
    }

    private void Update()
    {
        // Nothing runs, not even the first stats request, until SteamManager reports that it is
        // initialized.
        if (!SteamManager.Initialized)
        {
            return;
        }

        if (!StatsRequested)
        {
            // A false return leaves StatsRequested false, so the request is sent again next frame.
            StatsRequested = SteamUserStats.RequestCurrentStats();
        }

        // Pushing before Steam's values are loaded would overwrite the user's stored stats with
        // local defaults such as 0 or false.
        if (!StatsValid)
        {
            return;
        }

        if (StatsStorePending)
        {
            // Every stat is pushed, not only the modified ones; each SetStat clears that stat's
            // modified flag.
            for(int i = 0; i < SteamStatList.Count; ++i)
            {
                SteamStatList[i].SetStat();
            }
            // Each achievement sends only if it was unlocked since its last push.
            for (int i = 0; i < SteamAchievementList.Count; ++i)
            {
                SteamAchievementList[i].SetAchievement();
            }
            // If StoreStats returns false, the store stays pending and the whole push repeats next
            // frame; the outcome of an accepted store arrives later in OnUserStatsStored.
            StatsStorePending = !SteamUserStats.StoreStats();
        }
    }

    // =====================
    // Listener Callbacks
    // =====================
    void IStatChangeListener.OnStatChanged()
    {
        // Any stat change schedules a store of everything on the next Update after stats are
        // valid.
        StatsStorePending = true;
    }

    void IAchievementGainedListener.OnAchievementUnlocked()
    {
        StatsStorePending = true;
    }

    // =======================
    // Steam Event Callbacks
    // =======================
    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        // Callbacks for another app ID are ignored.
        if (SteamManager.AppID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Log.Info("Received stats and achievements from Steam");
                // overwrite is false, so locally modified values are kept: a funnel flag set to
                // true before Steam answered stays true and is sent on the next store.
                GetAllStats(false);
                StatsValid = true;
            }
            else
            {
                Log.Info("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        if (SteamManager.AppID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Log.Info("StoreStats - success");
            }
            else
            {
                Log.Info("StoreStats - failed, " + pCallback.m_eResult);
                // On InvalidParam, every stat is reloaded with overwrite true, discarding local
                // values and modified flags so the local copies match what Steam holds; other
                // failures only log.
                if(EResult.k_EResultInvalidParam == pCallback.m_eResult)
                {
                    GetAllStats(true);
                }
            }
        }
    }

    private void OnGlobalStatsReceived(GlobalStatsReceived_t pCallback, bool bIOFailure)
    {
        // A non-OK result and an IO failure are both treated as failure, and nothing is written.
        if (EResult.k_EResultOK != pCallback.m_eResult || bIOFailure)
        {
            Log.Info("There was an error retrieving Global Stats");
        }
        else
        {
            Log.Info("Global Stats retrieved");
            
            // The dates on the rows count back one day at a time from this server date.
            DateTime currentDateTime = SteamManager.Wrapper.GetServerDateTime();
            StringBuilder stringBuilder = new StringBuilder();
            // Header row; each stat's rows begin with a newline, so the file ends without a
            // trailing newline.
            stringBuilder.Append("Stat, Date, Aggregate Value");
            for (int i = 0; i < SteamStatList.Count; ++i)
            {
                // Only stats registered with isGlobalStat true add rows.
                SteamStatList[i].AppendGlobalStat(stringBuilder, currentDateTime);
            }

            // The relative path resolves against the working directory; File.WriteAllText does not
            // create the tmp folder, so that folder must already exist.
            File.WriteAllText("tmp/globalstats.csv", stringBuilder.ToString());
            // Opens the written file with the system's default handler for .csv files.
            Process.Start("tmp/globalstats.csv");
        }
    }

    // ==========================
    // Public Methods
    // ==========================
    public bool GetStat(SteamStatBoolKey key)
    {
        // Returns the local value, which before stats load is false unless set; an unregistered
        // key throws ArgumentException.
        return GetStatBool(key).Value;
    }

    public void SetStat(SteamStatBoolKey key, bool value)
    {
        // Changes only local state; the Steam write happens later, in Update.
        GetStatBool(key).Value = value;
    }

    public int GetStat(SteamStatIntKey key)
    {
        return GetStatInt(key).Value;
    }

    public void SetStat(SteamStatIntKey key, int value)
    {
        GetStatInt(key).Value = value;
    }

    public void UnlockAchievement(SteamAchievementKey key)
    {
        // Unlock does nothing while FeatureToggles.UnlockAchievements is off.
        GetAchievement(key).Unlock();
    }

    public void DumpGlobalStats()
    {
        const int MAX_DAYS = 60;
        // Asks for 60 days, matching the 60-entry buffers the stat classes read; the result is
        // delivered to OnGlobalStatsReceived through the call result set next.
        SteamAPICall_t apiCall = SteamUserStats.RequestGlobalStats(MAX_DAYS);
        GlobalStatsReceivedCallResult.Set(apiCall);
        Log.Info("Called RequestGlobalStats");
    }

    // ==========================
    // Private Methods
    // ==========================
    private void AddSteamStatBool(SteamStatBool stat)
    {
        SteamStatList.Add(stat);
        SteamStatBoolMap[stat.Key] = stat;
    }

    private void AddSteamStatInt(SteamStatInt stat)
    {
        SteamStatList.Add(stat);
        SteamStatIntMap[stat.Key] = stat;
    }

    private void AddSteamAchievement(SteamAchievement achievement)
    {
        SteamAchievementList.Add(achievement);
        SteamAchievementMap[achievement.Key] = achievement;
    }

    /// <summary>
    /// With overwrite false, only stats that have no pending local change are reloaded; with true,
    /// all of them are.
    /// </summary>
    private void GetAllStats(bool overwrite)
    {
        for(int i = 0; i < SteamStatList.Count; ++i)
        {
            SteamStatList[i].GetStat(overwrite);
        }
    }

    private SteamStatBool GetStatBool(SteamStatBoolKey key)
    {
        // An unregistered key throws instead of returning null, and the message ends with the
        // key's enum name.
        if(!SteamStatBoolMap.TryGetValue(key, out SteamStatBool value))
        {
            throw new ArgumentException("A mapping has not been set up for SteamStatBoolKey." + key.ToString());
        }
        return value;
    }

    private SteamStatInt GetStatInt(SteamStatIntKey key)
    {
        if (!SteamStatIntMap.TryGetValue(key, out SteamStatInt value))
        {
            throw new ArgumentException("A mapping has not been set up for SteamStatIntKey." + key.ToString());
        }
        return value;
    }

    private SteamAchievement GetAchievement(SteamAchievementKey key)
    {
        if (!SteamAchievementMap.TryGetValue(key, out SteamAchievement value))
        {
            throw new ArgumentException("A mapping has not been set up for SteamAchievementKey." + key.ToString());
        }
        return value;
    }
}
