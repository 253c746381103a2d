/*
 * Keeps an in-memory index of save files, grouped by the summary ID that GameLoader reads from
 * each file. New saves and autosaves go to a folder named after the game version. The constructor
 * creates that folder, chooses the folders to scan and builds the index. Save and Autosave add one
 * file at a time, and RefreshSaveFileDictionary rebuilds the index from disk. FilenameMap links
 * each summary back to its path, so callers work with summaries while Delete and GetFilename use
 * paths.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views.Views;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using log4net;

public class SaveFileManager
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(SaveFileManager));

    private readonly string SavesPath;
    private List<string> SavePathList = new List<string>();

    private Dictionary<string, List<GameLoader.SavedGameSummary>> SaveFileDictionary;
    private Dictionary<GameLoader.SavedGameSummary, string> FilenameMap;

    public GameLoader.SavedGameSummary MostRecentSave { get; private set; }

    public SaveFileManager()
    {
        SavesPath = @"Saves/";
        var version = Main.Version.ToString().Split(new char[] { '.' });
        // The folder uses only the first two version parts, e.g. version 0.10.3 saves to
        // Saves/0.10/.
        SavesPath += version[0] + "." + version[1] + @"/"; // 0.10

        Directory.CreateDirectory(SavesPath);

        SavePathList.Add(SavesPath);

        // Under this version check, an existing Saves/0.9/ folder is also scanned, but new saves
        // are still written only to SavesPath.
        if (Main.Version.ProductVersion == 1 && Main.Version.MajorVersion == 0 && Directory.Exists(@"Saves/0.9/"))
        {
            SavePathList.Add(@"Saves/0.9/");
        }

        RefreshSaveFileDictionary();
    }

    public void RefreshSaveFileDictionary()
    {
        // The index is rebuilt from empty, so files removed on disk drop out and MostRecentSave is
        // chosen again.
        SaveFileDictionary = new Dictionary<string, List<GameLoader.SavedGameSummary>>();
        FilenameMap = new Dictionary<GameLoader.SavedGameSummary, string>();
        MostRecentSave = null;

        for (int i = 0; i < SavePathList.Count; ++i)
        {
            // The scan does not recurse. Each file is tried, and a file with no readable summary
            // is logged and skipped.
            var saveFiles = Directory.GetFiles(SavePathList[i]);

            foreach (var saveFile in saveFiles)
            {
                AddToDictionary(saveFile);
            }
        }

        Log.Debug("Refreshed save file dictionary");
    }

    public void Save(Game game)
    {
        var filename = SavesPath + ((EntityView)game.GalaxyView.PlayerFaction).GetName(true).Replace(" ", string.Empty) + ".sav";

        // Spaces are removed from the faction name, so "Red Star" gives RedStar.sav, then
        // RedStar(1).sav, RedStar(2).sav and so on until a name is free.
        var suffix = 0;
        while (Directory.Exists(filename) || File.Exists(filename))
        {
            filename = SavesPath + ((EntityView)game.GalaxyView.PlayerFaction).GetName(true).Replace(" ", string.Empty) + "(" + (++suffix) + ").sav";
        }

        Save(game, filename);
    }

    public void Autosave(Game game)
    {
        // Autosave names do not check for existing files; the number comes from the game, which
        // increments it on each call.
        var filename = SavesPath + ((EntityView)game.GalaxyView.PlayerFaction).GetName(true).Replace(" ", string.Empty) + "_autosave" + game.GetNextAutosaveNumberAndIncrement() + ".sav";

        Save(game, filename);
    }

    private void Save(Game game, string filename)
    {
        game.Save(filename);

        // The summary is read back from the file just written to add it to the index.
        AddToDictionary(filename);
    }

    private void AddToDictionary(string filename)
    {
        var summary = GameLoader.GetSaveSummary(filename);

        if (summary != null)
        {
            List<GameLoader.SavedGameSummary> summaryList;
            if (SaveFileDictionary.TryGetValue(summary.ID, out summaryList))
            {
                summaryList.Add(summary);
            }
            else
            {
                SaveFileDictionary[summary.ID] = new List<GameLoader.SavedGameSummary>() { summary };
            }

            FilenameMap[summary] = filename;

            // A save with the same SaveTime as the current newest does not replace it.
            if (MostRecentSave == null || DateTime.Compare(MostRecentSave.SaveTime, summary.SaveTime) < 0)
            {
                MostRecentSave = summary;
            }
        }
        else
        {
            Log.Warn("Couldn't load summary for " + filename);
        }
    }

    public IEnumerable<GameLoader.SavedGameSummary> GetDynasties()
    {
        var retVal = new List<GameLoader.SavedGameSummary>();

        foreach (var saveFileGroup in SaveFileDictionary.Values)
        {
            // Each ID contributes only its newest save, and the dynasties are ordered newest
            // first.
            retVal.Add(saveFileGroup.MaxObject<GameLoader.SavedGameSummary, DateTime>(s => s.SaveTime));
        }

        return retVal.OrderByDescending(s => s.SaveTime);
    }

    public IEnumerable<GameLoader.SavedGameSummary> GetSaves(GameLoader.SavedGameSummary saveFromDynasty)
    {
        foreach (var saveFileGroup in SaveFileDictionary.Values)
        {
            if (saveFileGroup.Contains(saveFromDynasty))
            {
                // Returns null when no group holds the given summary.
                return saveFileGroup.OrderByDescending(s => s.SaveTime);
            }
        }

        return null;
    }

    public string GetFilename(GameLoader.SavedGameSummary savedGameSummary)
    {
        // The dictionary indexer throws KeyNotFoundException for a summary that is not in the
        // index.
        return FilenameMap[savedGameSummary];
    }

    public void Delete(GameLoader.SavedGameSummary savedGameSummary)
    {
        var loadedFactionID = savedGameSummary.ID;
        // The FilenameMap entry and MostRecentSave stay as they are until the next refresh.
        var checkForSavedGames = FilenameMap[savedGameSummary];
        File.Delete(checkForSavedGames);
        SaveFileDictionary[loadedFactionID].Remove(savedGameSummary);

        // Removing an emptied group takes its ID out of GetDynasties.
        if (SaveFileDictionary[loadedFactionID].Count == 0)
        {
            SaveFileDictionary.Remove(loadedFactionID);
        }
    }

    public void DeleteDynasty(GameLoader.SavedGameSummary savedGameSummary)
    {
        // ToList takes a snapshot before Delete starts changing the group's list.
        foreach (var save in GetSaves(savedGameSummary).ToList())
        {
            Delete(save);
        }
    }

    public bool IsAutosave(GameLoader.SavedGameSummary savedGameSummary)
    {
        string filename;
        if (FilenameMap.TryGetValue(savedGameSummary, out filename))
        {
            // Autosaves are recognised by the "_autosave" text that Autosave puts into their file
            // names.
            return filename.Contains("_autosave");
        }

        return false;
    }
}
