/*
 * Keeps local copies of subscribed Steam Workshop mods under the Mods folder in step with Steam.
 * When Steam is initialized, the constructor registers the subscribe, unsubscribe and
 * download-result callbacks and sweeps the current subscriptions. The sweep and the callbacks all
 * feed UpdateMod. UpdateMod copies a mod's install folder into the local library when the mod is
 * new, or when Steam's install timestamp is newer than the one saved in PlayerPrefs. Each copy
 * reloads the mod library and raises ModUpdated.
 */
using System;
using UnityEngine;
using Steamworks;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine;
using System.IO;
using log4net;
using Telmetra.StarDynasties.Engine.Utility;

public class SteamWorkshopHandler
{
    private static ILog Log = LogManager.GetLogger(typeof(SteamWorkshopHandler));

    /// <summary>
    /// The callback handles are kept in fields so they stay referenced for as long as the handler
    /// is. They stay null when Steam was not initialized.
    /// </summary>
    Callback<RemoteStoragePublishedFileSubscribed_t> RemoteStoragePublishedFileSubscribedCallback;
    Callback<RemoteStoragePublishedFileUnsubscribed_t> RemoteStoragePublishedFileUnsubscribedCallback;
    Callback<DownloadItemResult_t> DownladItemResultCallback;

    public event Action ModUpdated;

    public SteamWorkshopHandler()
    {
        if (SteamManager.Initialized)
        {
            RemoteStoragePublishedFileSubscribedCallback = Callback<RemoteStoragePublishedFileSubscribed_t>.Create(OnRemoteStoragePublishedFileSubscribed);
            RemoteStoragePublishedFileUnsubscribedCallback = Callback<RemoteStoragePublishedFileUnsubscribed_t>.Create(OnRemoteStoragePublishedFileUnsubscribed);
            DownladItemResultCallback = Callback<DownloadItemResult_t>.Create(OnDownladItemResult);
            Log.Debug("Checking subscribed Steam Workshop items");
            // The count sizes the ID array. GetSubscribedItems returns how many entries it filled,
            // and that value bounds the loop.
            uint itemCount = SteamUGC.GetNumSubscribedItems();
            if (itemCount > 0)
            {
                PublishedFileId_t[] publishedFileIDs = new PublishedFileId_t[itemCount];
                itemCount = SteamUGC.GetSubscribedItems(publishedFileIDs, itemCount);
                for (int i = 0; i < itemCount; i++)
                {
                    uint state = SteamUGC.GetItemState(publishedFileIDs[i]);
                    Log.Debug("Mod " + publishedFileIDs[i] + " has item state = " + state);
                    // The state is a bit mask tested flag by flag. A downloading or pending item
                    // is left for the download-result callback, an item needing an update gets a
                    // high-priority download, and any other item is synced from its current
                    // install.
                    if ((state & (uint)EItemState.k_EItemStateDownloading) == (uint)EItemState.k_EItemStateDownloading
                        || (state & (uint)EItemState.k_EItemStateDownloadPending) == (uint)EItemState.k_EItemStateDownloadPending)
                    {
                        // Downloading already, we'll handle this once updated.
                        Log.Debug("Mod " + publishedFileIDs[i] + " is downloading");
                    }
                    else if ((state & (uint)EItemState.k_EItemStateNeedsUpdate) == (uint)EItemState.k_EItemStateNeedsUpdate)
                    {
                        Log.Debug("Mod " + publishedFileIDs[i] + " will be downloaded");
                        SteamUGC.DownloadItem(publishedFileIDs[i], true);
                    }
                    else
                    {
                        // During the startup sweep an already current mod raises no event, so
                        // ModUpdated fires only if something was copied.
                        UpdateMod(publishedFileIDs[i], raiseUpdatedIfNoChangeRequired: false);
                    }
                }
            }
        }
    }

    void OnRemoteStoragePublishedFileSubscribed(RemoteStoragePublishedFileSubscribed_t param)
    {
        // Comparing against this game's app ID drops events for other apps' items.
        if (param.m_nAppID == SteamManager.AppId_t)
        {
            uint state = SteamUGC.GetItemState(param.m_nPublishedFileId);
            Log.Debug("Subscribed to mod " + param.m_nPublishedFileId + ", item state = " + state);
            // An item that is missing or needs an update is downloaded and synced later by the
            // result callback. An installed item that is not downloading is synced now and raises
            // ModUpdated even if nothing is copied. An installed item that is still downloading
            // matches neither branch and waits for its download result.
            if ((state & (uint)EItemState.k_EItemStateInstalled) != (uint)EItemState.k_EItemStateInstalled
                || (state & (uint)EItemState.k_EItemStateNeedsUpdate) == (uint)EItemState.k_EItemStateNeedsUpdate)
            {
                Log.Debug("Downloading latest mod files");
                SteamUGC.DownloadItem(param.m_nPublishedFileId, bHighPriority: true);
            }
            else if ((state & (uint)EItemState.k_EItemStateInstalled) == (uint)EItemState.k_EItemStateInstalled
                && (state & (uint)EItemState.k_EItemStateDownloading) != (uint)EItemState.k_EItemStateDownloading
                && (state & (uint)EItemState.k_EItemStateDownloadPending) != (uint)EItemState.k_EItemStateDownloadPending)
            {
                UpdateMod(param.m_nPublishedFileId, raiseUpdatedIfNoChangeRequired: true);
            }
        }
    }

    void OnRemoteStoragePublishedFileUnsubscribed(RemoteStoragePublishedFileUnsubscribed_t param)
    {
        if (param.m_nAppID == SteamManager.AppId_t)
        {
            Log.Debug("Unsubscribed from mod " + param.m_nPublishedFileId);
            // Unsubscribing only raises ModUpdated; it neither touches files nor reloads the
            // library.
            if (ModUpdated != null)
            {
                ModUpdated();
            }
        }
    }

    void OnDownladItemResult(DownloadItemResult_t param)
    {
        if (param.m_unAppID == SteamManager.AppId_t)
        {
            Log.Debug("Downloaded files for mod " + param.m_nPublishedFileId);
            UpdateMod(param.m_nPublishedFileId, raiseUpdatedIfNoChangeRequired: false);
        }
    }

    private void UpdateMod(PublishedFileId_t publishedFileID, bool raiseUpdatedIfNoChangeRequired = false)
    {
        // Steam supplies the install folder, with 1024 as the buffer size, and a timestamp. If no
        // install info is returned, the mod is only logged.
        if (SteamUGC.GetItemInstallInfo(publishedFileID, out ulong punSizeOnDisk, out string pchFolder, 1024, out uint punTimeStamp))
        {
            // Local mods are keyed by the published file ID string; no match means the mod has
            // never been copied.
            var mod = ModLibrary.GetMod(publishedFileID.ToString());
            if(mod == null)
            {
                CopyNewlyDownloadedMod(pchFolder, punTimeStamp, publishedFileID.ToString());
            }
            else
            {
                UpdateLocalModCopy(pchFolder, punTimeStamp, mod, raiseUpdatedIfNoChangeRequired);
            }
        }
        else
        {
            Log.Error("Error getting item install info for mod " + publishedFileID);
        }
    }

    private void CopyNewlyDownloadedMod(string pchFolder, uint punTimeStamp, string steamPublishedFileID)
    {
        var steamModFolder = new DirectoryInfo(pchFolder);
        // The local copy reuses the last segment of Steam's install folder as its name under
        // ModsPath.
        var localModFolder = ModsPath + "/" + steamModFolder.Name;

        ExtraIO.CopyDirectory(pchFolder, localModFolder);
        SetLastInstalledTimestamp(steamPublishedFileID, punTimeStamp);
        OnModUpdated();
        Log.Debug("Copied over newly subscribed mod (Copying '" + pchFolder + "' to '" + localModFolder + "')");
    }

    private void UpdateLocalModCopy(string pchFolder, uint punTimeStamp, ModMetadata mod, bool raiseUpdatedIfNoChangeRequired)
    {
        // A copy happens only when Steam's timestamp is strictly newer. With 100 saved and 120
        // from Steam, the folder is copied and 120 is stored; with 120 on both sides, nothing is
        // copied. A missing or unparsable saved value reads as 0, so any nonzero Steam timestamp
        // forces a copy.
        var lastInstalled = GetLastInstalledTimestamp(mod);
        if (lastInstalled < punTimeStamp)
        {
            ExtraIO.CopyDirectory(pchFolder, mod.Path);
            SetLastInstalledTimestamp(mod, punTimeStamp);
            OnModUpdated();
            Log.Debug("Copied over updated mod (Copying '" + pchFolder + "' to '" + mod.Path + "')");
        }
        else
        {
            // A no-change result reloads the library and raises ModUpdated only when the caller
            // asks for it, which is only the subscribe path.
            if (raiseUpdatedIfNoChangeRequired)
            {
                OnModUpdated();
            }
            Log.Debug("Mod '" + mod.Name + "' is up to date");
        }
    }

    private uint GetLastInstalledTimestamp(ModMetadata mod)
    {
        // The key has the form Mod-<id>-Timestamp and defaults to "0".
        var timestampString = PlayerPrefs.GetString("Mod-" + mod.SteamPublishedFileID + "-Timestamp", "0");
        if (!uint.TryParse(timestampString, out uint result))
        {
            result = 0;
        }
        return result;
    }

    private void SetLastInstalledTimestamp(ModMetadata mod, uint timestamp)
    {
        SetLastInstalledTimestamp(mod.SteamPublishedFileID, timestamp);
    }

    private void SetLastInstalledTimestamp(string steamPublishedFileID, uint timestamp)
    {
        PlayerPrefs.SetString("Mod-" + steamPublishedFileID + "-Timestamp", timestamp.ToString());
    }

    private void OnModUpdated()
    {
        ModLibrary.ReloadLibraryLazy();
        if (ModUpdated != null)
        {
            ModUpdated();
        }
    }

    public static string ModsPath
    {
        get
        {
            // Follows the process working directory, not the executable location.
            return Environment.CurrentDirectory + "/Mods";
        }
    }
}
