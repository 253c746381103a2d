using System.IO;
using Steamworks;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Steam;
using UnityEngine;
using Xunit;

/// <summary>The game's stats and achievements reaching the (owned) Steam stand-in as the program runs.</summary>
public class SteamTests
{
    /// <summary>The stat as Steam holds it: set and stored by SteamStatManager's store pass.</summary>
    private static int Stat(string name)
    {
        Assert.True(SteamUserStats.GetStat(name, out int value));
        return value;
    }

    [Fact]
    public void OpeningTheMenuAndStartingANewGameStoreTheirStats()
    {
        string folder;
        using (var run = new ProgramRun())
        {
            Assert.Contains("StoreStats - success", run.OpenMenu());
            Assert.Equal(1, Stat("Funnel_010_Loaded"));
            Assert.Equal(0, Stat("Funnel_090_NewGameStart"));

            run.StartNewGame();
            Assert.Equal(1, Stat("Funnel_090_NewGameStart"));
            Object.FindObjectOfType<GameManager>().UnlockAchievement(SteamAchievementKey.MakeMoney);
            Assert.Contains("achievement unlocked: Complete10Turns", run.Do("frames 2"));
            folder = run.Folder;
        }
        // Steam keeps them for the next launch: the stat reads back, the achievement is not new.
        using (var run = new ProgramRun(folder: folder))
        {
            run.OpenMenu();
            Assert.Equal(1, Stat("Funnel_090_NewGameStart"));
            SteamManager.Wrapper.UnlockAchievement(SteamAchievementKey.MakeMoney);
            Assert.DoesNotContain("achievement unlocked", run.Do("frames 2"));
        }
    }

    [Fact]
    public void TheFourthTurnsStartStoresTheTurnStat()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            run.EndTurn();
            run.EndTurn();
            Assert.Equal(0, Stat("Funnel_100_NewGameTurn4"));
            run.EndTurn();
            Assert.Equal(4, Object.FindObjectOfType<GameManager>().Game.GalaxyView.Turn);
            Assert.Equal(1, Stat("Funnel_100_NewGameTurn4"));
        }
    }

    [Fact]
    public void GuardedAchievementUnlocksAndIsWithheldOnInsane()
    {
        using (var run = new ProgramRun())
        {
            run.StartNewGame();
            Object.FindObjectOfType<GameManager>().UnlockAchievement(SteamAchievementKey.MakeMoney);
            Assert.Contains("Steam overlay: achievement unlocked: Complete10Turns", run.Do("frames 2"));
        }
        using (var run = new ProgramRun())
        {
            // The new-game screen offers no Insane; the test starts such a game as the screen starts its own.
            run.OpenMenu();
            Object.FindObjectOfType<MainMenuController>().NewGame(Difficulty.Insane, HouseRole.Military);
            run.RunUntil(() => Object.FindObjectOfType<GameManager>()?.Game != null);
            run.Do("frames 5");
            Object.FindObjectOfType<GameManager>().UnlockAchievement(SteamAchievementKey.MakeMoney);
            Assert.DoesNotContain("achievement unlocked", run.Do("frames 2"));
        }
    }
}
