/*
 * Prepares mod folders, preferences and subscribed Workshop items in a run's folder before the
 * program starts. It then drives the mods menu, the uploader and the editor button, and checks the
 * screen, the printed Steam calls, PlayerPrefs and the files. Menu writes the preferences that
 * skip the first launch, Mod writes a mod.json, Png writes an image file, and Row cuts one
 * mods-menu row out of the screen text. SteamStandIn.AddSubscribedItem registers a subscription
 * with a folder and a timestamp, and the startup sync compares that timestamp with the
 * "Mod-<id>-Timestamp" preference. Two tests run again on the same folder to check what persists.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Steamworks;
using Telmetra.StarDynasties.Engine.Creator;
using UnityEngine;
using Xunit;

/// <summary>The mods menu, Workshop sync, the uploader and the mod editor.</summary>
public class ModsTests
{
    [Fact]
    public void ModsMenuListsModsWithTheirStateAndTicksThemIntoActiveMods()
    {
        using (var run = new ProgramRun(prepare: f =>
        {
            // "gone" has no mod folder and is dropped, while "beta" stays active, so the button
            // reads "Mods (1)".
            Menu(f, false, ("ActiveMods_Count", 2), ("ActiveMods0", "gone"), ("ActiveMods1", "beta"));
            Mod(f, "alpha", "Alpha");
            // An older SavedOnGameVersion than the default earns the outdated mark.
            Mod(f, "beta", "Beta", version: "0.9.0.0");
            // Gamma carries a published ID but has no subscription.
            Mod(f, "gamma", "Gamma", "555");
            Mod(f, "delta", "Delta", "556");
            // Delta exists both as a local copy and as a Workshop copy. Epsilon's subscription
            // below points to a Workshop folder with no mod.json written into it.
            Mod(f, "../Workshop/556", "Delta", "556");
            Mod(f, "epsilon", "Epsilon", "557");
            // The arguments are the item ID, its folder and its timestamp.
            SteamStandIn.AddSubscribedItem(556, Path.Combine(f, "Workshop", "556"), 1);
            SteamStandIn.AddSubscribedItem(557, Path.Combine(f, "Workshop", "557"), 1);
        }))
        {
            // The new-game screen holds the Mods button, whose label counts the active mods.
            run.Do("frames 5", "key Space", "frames 5", "click New Game", "frames 5");
            // The stale entry is gone from the start.
            string screen = run.Do("click Mods (1)", "frames 3", "screen");
            Assert.Contains("[ ]", Row(screen, "Alpha"));
            Assert.Contains("[mod_local]", Row(screen, "Alpha"));
            Assert.DoesNotContain("[mod_outdated]", Row(screen, "Alpha"));
            // The pattern spans lines, from Beta's ticked toggle to its outdated mark.
            Assert.Matches(@"\[x\][\s\S]*\[mod_outdated\]", Row(screen, "Beta"));
            Assert.Contains("[mod_unsubscribed]", Row(screen, "Gamma"));
            Assert.Contains("[mod_subscribed_updated]", Row(screen, "Delta"));
            Assert.Contains("[mod_subscribed_pending]", Row(screen, "Epsilon"));

            // Ticking Alpha appends it after the already active Beta, giving "beta alpha".
            screen = run.Do("click Alpha", "frames 2", "screen");
            Assert.Contains("[x]", Row(screen, "Alpha"));
            Assert.Contains("\"Mods (2)\"", screen);
            Assert.Equal("beta alpha", string.Join(" ", PlayerPrefs.GetString("ActiveMods0"), PlayerPrefs.GetString("ActiveMods1")));
        }
    }

    [Fact]
    public void DeleteRemovesTheModAfterConfirmingAndReloadRereadsTheLibrary()
    {
        using (var run = new ProgramRun(prepare: f =>
        {
            Menu(f, true, ("ActiveMods_Count", 1), ("ActiveMods0", "alpha"));
            Mod(f, "alpha", "Alpha");
            Mod(f, "beta", "Beta");
        }))
        {
            run.Do("frames 5", "key Space", "frames 5", "click New Game", "frames 5", "click Mods (1)", "frames 3");
            // The first row's delete button (a local mod's Workshop button is hidden).
            string screen = run.Do("click Mod Item/IconStyledButtonController", "frames 2", "screen");
            Assert.Contains("Delete the mod Alpha? This cannot be undone.", screen);

            screen = run.Do("click Yes", "frames 2", "screen");
            // Confirming deletes the folder and takes the mod off the active list, so the count
            // drops from 1 to 0.
            Assert.False(Directory.Exists(Path.Combine(run.Folder, "Mods", "alpha")));
            Assert.Equal(0, PlayerPrefs.GetInt("ActiveMods_Count"));
            Assert.Contains("\"Mods (0)\"", screen);
            Assert.DoesNotContain("\"Alpha\"", screen);
            Assert.Contains("\"Beta\"", screen);

            // Gamma is written after the menu has read the library, so only Reload makes it
            // appear.
            Mod(run.Folder, "gamma", "Gamma");
            Assert.Contains("\"Gamma\"", run.Do("click Reload Local Mods", "frames 2", "screen"));
        }
    }

    [Fact]
    public void NewGameTakesTheActiveModsAndAddsTheirFoldersAsSpriteRoots()
    {
        using (var run = new ProgramRun(prepare: f =>
        {
            Menu(f, false, ("ActiveMods_Count", 1), ("ActiveMods0", "alpha"));
            Mod(f, "alpha", "Alpha");
            Mod(f, "beta", "Beta");
            // The active mod's image has width 7, and the inactive mod's image has width 5.
            Png(Path.Combine(f, "Mods", "alpha", "art.png"), 7);
            Png(Path.Combine(f, "Mods", "beta", "other.png"), 5);
        }))
        {
            run.StartNewGame();
            var game = UnityEngine.Object.FindObjectOfType<GameManager>().Game;
            var mods = new System.Collections.Generic.List<ModMetadata>();
            game.ModSetup.AppendMods(mods);
            Assert.Equal("Alpha", Assert.Single(mods).Name);
            Assert.Equal(7, MainManager.ResourceManager.GetImage("art").rect.width);
            // An inactive mod's folder is not a sprite root, so its image is not the 5-wide one.
            Assert.NotEqual(5, MainManager.ResourceManager.GetImage("other").rect.width);

            // A Workshop item arriving mid-game makes the engine reload its mods; the folders are
            // read again.
            Png(Path.Combine(run.Folder, "Mods", "alpha", "later.png"), 9);
            // The relative folder puts this mod.json under Workshop/800 instead of under Mods.
            Mod(run.Folder, "../Workshop/800", "Arrived", "800");
            SteamStandIn.AddSubscribedItem(800, Path.Combine(run.Folder, "Workshop", "800"), 1);
            run.Do("frames 3");
            Assert.Equal(9, MainManager.ResourceManager.GetImage("later").rect.width);
        }
    }

    [Fact]
    public void UploaderRenamesAndPublishesOwnModThenUpdatesTheSameItem()
    {
        string folder;
        using (var run = new ProgramRun(prepare: f =>
        {
            // The uploader tests turn dev tools on.
            Menu(f, true);
            Mod(f, "mine", "Mine");
            // Theirs belongs to another SteamUserID, so the uploader leaves it out.
            Mod(f, "theirs", "Theirs", "555", user: "999");
        }))
        {
            run.Do("frames 5", "key Space", "frames 5");
            string screen = run.Do("click UPLOADER", "frames 2", "screen");
            Assert.Contains("\"Mine\"", screen);
            Assert.DoesNotContain("\"Theirs\"", screen);

            // A name containing "/" leaves UPLOAD disabled.
            screen = run.Do("click Mine", "frames 2", "type \"Input Field\" a/b", "frames 2", "screen");
            Assert.Matches(@"\(disabled\)\s+Text Renderer: ""UPLOAD""", screen);

            run.Do("type \"Input Field\" My Mod", "frames 2");
            // The first upload creates item 1 and writes the new name, the item ID and the current
            // user into mod.json.
            string printed = run.Do("click UPLOAD", "frames 3");
            Assert.Contains("Steam overlay: steam://url/CommunityFilePage/1", printed);
            string json = File.ReadAllText(Path.Combine(run.Folder, "Mods", "mine", "mod.json"));
            Assert.Contains("\"Name\": \"My Mod\"", json);
            Assert.Contains("\"SteamPublishedFileID\": \"1\"", json);
            Assert.Contains("\"SteamUserID\": \"" + SteamUser.GetSteamID().m_SteamID + "\"", json);

            // The second upload updates the same item instead of creating another one.
            printed = run.Do("click UPLOAD", "frames 3");
            Assert.DoesNotContain("Create Item", printed);
            Assert.Contains("result = k_EResultOK", printed);
            Assert.Contains("Steam overlay: steam://url/CommunityFilePage/1", printed);
            folder = run.Folder;
        }
        // Steam keeps the item: the next launch updates it, and a new mod gets the next id.
        using (var run = new ProgramRun(folder: folder, prepare: f => Mod(f, "second", "Second")))
        {
            string printed = run.Do("frames 5", "key Space", "frames 5", "click UPLOADER", "frames 2", "click My Mod", "frames 2", "click UPLOAD", "frames 3");
            Assert.DoesNotContain("Create Item", printed);
            Assert.Contains("result = k_EResultOK", printed);
            Assert.Contains("Steam overlay: steam://url/CommunityFilePage/1", printed);

            // A mod with no published ID gets the next item, 2.
            printed = run.Do("click Second", "frames 2", "click UPLOAD", "frames 3");
            Assert.Contains("Steam overlay: steam://url/CommunityFilePage/2", printed);
        }
    }

    [Fact]
    public void UploaderListIsBlockedWhileAProcessNamedCreatorRuns()
    {
        using (var run = new ProgramRun(prepare: f =>
        {
            Menu(f, true);
            Mod(f, "mine", "Mine");
        }))
        {
            // A stand-in editor process: a copy of sleep, named Creator.
            string creator = Path.Combine(run.Folder, "Creator");
            File.Copy("/bin/sleep", creator);
            string screen;
            // The process would run for 60 seconds, so the finally block kills it even if a step
            // throws.
            using (Process editor = Process.Start(creator, "60"))
            {
                try
                {
                    screen = run.Do("frames 5", "key Space", "frames 5", "click UPLOADER", "frames 2", "screen");
                }
                finally
                {
                    editor.Kill();
                    editor.WaitForExit();
                }
            }
            Assert.Contains("Please close any open instance of the editor", screen);
            Assert.DoesNotContain("\"Mine\"", screen);
            // Once the process is gone, 40 frames are enough for the list to come back.
            string after = run.Do("frames 40", "screen");
            Assert.DoesNotContain("Please close any open instance of the editor", after);
            Assert.Contains("\"Mine\"", after);
        }
    }

    [Fact]
    public void WorkshopSyncCopiesNewerItemsAtStartAndTheMenuRebuildsOnModUpdated()
    {
        string folder;
        using (var run = new ProgramRun(prepare: f =>
        {
            // The stored timestamp, 100, is older than the subscription's 200, so the sync must
            // copy.
            Menu(f, false, ("Mod-700-Timestamp", "100"));
            Mod(f, "sub", "Subbed", "700", user: "999");
            File.WriteAllText(Path.Combine(f, "Mods", "sub", "data.txt"), "old");
            Mod(f, "../Workshop/700", "Subbed", "700", user: "999");
            File.WriteAllText(Path.Combine(f, "Workshop", "700", "data.txt"), "new");
            SteamStandIn.AddSubscribedItem(700, Path.Combine(f, "Workshop", "700"), 200);
        }))
        {
            run.Do("frames 5", "key Space", "frames 5", "click New Game", "frames 5");
            // The Workshop copy overwrote the local file, and the new timestamp was stored.
            Assert.Equal("new", File.ReadAllText(Path.Combine(run.Folder, "Mods", "sub", "data.txt")));
            Assert.Equal("200", PlayerPrefs.GetString("Mod-700-Timestamp"));

            Assert.Contains("\"Subbed\"", run.Do("click Mods (0)", "frames 3", "screen"));
            // Subscribed mid-run, the item is copied into Mods/701 and the menu rebuilds within 3
            // frames.
            Mod(run.Folder, "../Workshop/701", "Fresh", "701", user: "999");
            SteamStandIn.AddSubscribedItem(701, Path.Combine(run.Folder, "Workshop", "701"), 50);
            Assert.Contains("\"Fresh\"", run.Do("frames 3", "screen"));
            Assert.True(File.Exists(Path.Combine(run.Folder, "Mods", "701", "mod.json")));
            folder = run.Folder;
        }
        // A subscription placed in the Steam stand-in's folder is copied at the next start, and
        // again at the start after its timestamp grows.
        string user = Path.Combine(folder, "SteamData", "user.txt");
        // Each line in user.txt is tab-separated: "subscribed", the ID, the timestamp and the
        // folder relative to the run's folder.
        Mod(folder, "../SteamData/Workshop/702", "Placed", "702", user: "999");
        File.AppendAllText(user, "subscribed\t702\t10\tSteamData/Workshop/702\n");
        using (var run = new ProgramRun(folder: folder))
        {
            run.Do("frames 3");
            Assert.True(File.Exists(Path.Combine(folder, "Mods", "702", "mod.json")));
        }
        File.WriteAllText(Path.Combine(folder, "SteamData", "Workshop", "702", "data.txt"), "newer");
        // Raising the timestamp from 10 to 20 makes the next start copy the item again.
        File.WriteAllText(user, File.ReadAllText(user).Replace("702\t10\t", "702\t20\t"));
        using (var run = new ProgramRun(folder: folder))
        {
            run.Do("frames 3");
            Assert.Equal("newer", File.ReadAllText(Path.Combine(folder, "Mods", "702", "data.txt")));
        }
    }

    /// <summary>
    /// dup, dup2 and close from libc work on raw descriptors. They let the test point descriptor 1,
    /// standard output, at a file that a started child process inherits.
    /// </summary>
    [DllImport("libc", SetLastError = true)]
    private static extern int dup(int fd);

    [DllImport("libc", SetLastError = true)]
    private static extern int dup2(int fd, int fd2);

    [DllImport("libc", SetLastError = true)]
    private static extern int close(int fd);

    [Fact]
    public void EditorButtonStartsTheCreatorWithTheModsPath()
    {
        using (var run = new ProgramRun(prepare: f =>
        {
            Menu(f, true);
            // The install folder holds the editor, as the build's output does.
            string source = Path.Combine(AppContext.BaseDirectory, "Creator");
            Directory.CreateDirectory(Path.Combine(f, "Creator"));
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(f, "Creator", Path.GetFileName(file)));
            }
        }))
        {
            run.Do("frames 5", "key Space", "frames 5");
            // The editor writes to the process's own standard output, which goes to a file meanwhile.
            string printed = Path.Combine(run.Folder, "creator.txt");
            using (FileStream file = File.Create(printed))
            {
                // Keeps a duplicate of the real standard output so it can be restored afterwards.
                int stdout = dup(1);
                // Descriptor 1 now writes into the file, so the editor started by the click prints
                // there.
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
                try
                {
                    run.Do("click EDITOR");
                }
                finally
                {
                    // Standard output is restored before the FileStream is disposed.
                    dup2(stdout, 1);
                    close(stdout);
                }
            }
            string expected = "Creator: " + Path.Combine(run.Folder, "Mods");
            // The editor runs on its own, so the test polls the file for up to 20 seconds.
            SpinWait.SpinUntil(() => File.ReadAllText(printed).Contains(expected), TimeSpan.FromSeconds(20));
            Assert.Contains(expected, File.ReadAllText(printed));
        }
    }

    /// <summary>Past the first launch, with dev tools on or off, and the given preferences.</summary>
    private static void Menu(string folder, bool devTools, params (string Key, object Value)[] preferences)
    {
        // The base preferences are written first and the given ones after them.
        ProgramRun.WritePreferences(folder, ("FirstTimeLoad", 0), ("IsDevToolsEnabled", devTools ? 1 : 0));
        ProgramRun.WritePreferences(folder, preferences);
    }

    /// <summary>Mods/&lt;folder&gt;/mod.json.</summary>
    private static void Mod(string root, string folder, string name, string published = "", string user = "", string version = "1.2.0.0")
    {
        // folder may be relative, so "../Workshop/556" lands in root/Workshop/556.
        string path = Path.Combine(root, "Mods", folder);
        Directory.CreateDirectory(path);
        // Doubled braces are literal braces in the interpolated string, and the values are
        // inserted as they are.
        File.WriteAllText(Path.Combine(path, "mod.json"),
            $"{{\"Name\":\"{name}\",\"SteamUserID\":\"{user}\",\"SteamPublishedFileID\":\"{published}\",\"SavedOnGameVersion\":\"{version}\"}}");
    }

    /// <summary>A PNG header of the given width (the stand-in reads only the size).</summary>
    private static void Png(string path, byte width)
    {
        // width is a byte, so only widths from 0 to 255 can be written.
        File.WriteAllBytes(path, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, width, 0, 0, 0, 1 });
    }

    /// <summary>A mods-menu row as `screen` prints it: from its toggle to the next row.</summary>
    private static string Row(string screen, string name)
    {
        // Finds the quoted name, then backs up to the toggle that starts its row.
        int at = screen.IndexOf("\"" + name + "\"");
        Assert.True(at >= 0, name + " is not listed");
        int start = screen.LastIndexOf("Toggle:", at);
        int next = screen.IndexOf("Toggle:", at);
        int bar = screen.IndexOf("Scrollbar", at);
        // The row ends at the next toggle, or at the scrollbar when that comes first or when this
        // is the last row.
        return screen.Substring(start, (next < 0 || bar < next ? bar : next) - start);
    }
}
