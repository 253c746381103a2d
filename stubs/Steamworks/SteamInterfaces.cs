// Stand-in for Steamworks.NET's SteamUserStats, SteamUGC, SteamFriends, SteamUser and SteamUtils, answering from the session.
using System;
using System.IO;

namespace Steamworks
{
    public static class SteamUtils
    {
        /// <summary>
        /// The app id the game gave RestartAppIfNecessary.
        /// </summary>
        public static AppId_t GetAppID()
        {
            SteamSession.Require();
            return SteamSession.AppId;
        }

        /// <summary>
        /// Seconds since the Unix epoch.
        /// </summary>
        public static uint GetServerRealTime()
        {
            SteamSession.Require();
            return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }

    public static class SteamUser
    {
        // Account 1 of an individual user in the public universe: a valid, fixed id.
        private const ulong UserId = 76561197960265729ul;

        public static CSteamID GetSteamID()
        {
            SteamSession.Require();
            return new CSteamID(UserId);
        }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default)
        {
            SteamSession.Require();
            Console.WriteLine("Steam overlay: " + pchURL);
        }
    }

    /// <summary>
    /// Stats have no schema here: any name holds an int, starting at 0. As in Steam, reads and
    /// writes fail until RequestCurrentStats' UserStatsReceived_t has been delivered.
    /// </summary>
    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            SteamSession.Require();
            SteamSession.Queue(() =>
            {
                SteamSession.StatsReceived = true;
                SteamSession.Dispatch(new UserStatsReceived_t
                {
                    m_nGameID = SteamSession.AppId.m_AppId,
                    m_eResult = EResult.k_EResultOK,
                });
            });
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            SteamSession.Require();
            pData = 0;
            if (!SteamSession.StatsReceived)
            {
                return false;
            }
            SteamSession.Stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            SteamSession.Require();
            if (!SteamSession.StatsReceived)
            {
                return false;
            }
            SteamSession.Stats[pchName] = nData;
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            SteamSession.Require();
            if (!SteamSession.StatsReceived)
            {
                return false;
            }
            if (SteamSession.Achievements.Add(pchName))
            {
                SteamSession.UnannouncedAchievements.Add(pchName);
            }
            return true;
        }

        /// <summary>
        /// Like the client, the overlay announces each achievement newly unlocked once it is stored.
        /// </summary>
        public static bool StoreStats()
        {
            SteamSession.Require();
            if (!SteamSession.StatsReceived)
            {
                return false;
            }
            foreach (var name in SteamSession.UnannouncedAchievements)
            {
                Console.WriteLine("Steam overlay: achievement unlocked: " + name);
            }
            SteamSession.UnannouncedAchievements.Clear();
            SteamSession.Save();
            SteamSession.Queue(() => SteamSession.Dispatch(new UserStatsStored_t
            {
                m_nGameID = SteamSession.AppId.m_AppId,
                m_eResult = EResult.k_EResultOK,
            }));
            return true;
        }

        public static SteamAPICall_t RequestGlobalStats(int nHistoryDays)
        {
            SteamSession.Require();
            return SteamSession.Call(new GlobalStatsReceived_t { m_eResult = EResult.k_EResultOK });
        }

        /// <summary>
        /// No other players here, so every global history is empty: 0 days filled.
        /// </summary>
        public static int GetGlobalStatHistory(string pchStatName, long[] pData, uint cubData)
        {
            SteamSession.Require();
            return 0;
        }
    }

    /// <summary>
    /// Workshop: items the user creates and items the user is subscribed to (a line in the user's
    /// file, or SteamStandIn.AddSubscribedItem), which are installed in the folder given there.
    /// </summary>
    public static class SteamUGC
    {
        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            SteamSession.Require();
            var item = new WorkshopItem { Id = SteamSession.NextItemId(), AppId = nConsumerAppId };
            SteamSession.CreatedItems[item.Id] = item;
            SteamSession.Save();
            return SteamSession.Call(new CreateItemResult_t
            {
                m_eResult = EResult.k_EResultOK,
                m_nPublishedFileId = new PublishedFileId_t(item.Id),
            });
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            SteamSession.Require();
            var handle = ++SteamSession.LastUpdate;
            SteamSession.Updates[handle] = new WorkshopItem { Id = nPublishedFileID.m_PublishedFileId, AppId = nConsumerAppId };
            return new UGCUpdateHandle_t(handle);
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle)
        {
            return Change(handle, update => update.Title = pchTitle);
        }

        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
        {
            return Change(handle, update => update.ContentFolder = pszContentFolder);
        }

        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile)
        {
            return Change(handle, update => update.PreviewFile = pszPreviewFile);
        }

        /// <summary>
        /// Applies the update to the item if the item is this user's in that app and the content
        /// folder and preview file given exist; the result names what failed.
        /// </summary>
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            SteamSession.Require();
            var result = EResult.k_EResultOK;
            if (!SteamSession.Updates.Remove(handle.m_UGCUpdateHandle, out var update))
            {
                result = EResult.k_EResultInvalidParam;
            }
            else if (!SteamSession.CreatedItems.TryGetValue(update.Id, out var item) || item.AppId != update.AppId
                || (update.ContentFolder != null && !Directory.Exists(update.ContentFolder))
                || (update.PreviewFile != null && !File.Exists(update.PreviewFile)))
            {
                result = EResult.k_EResultFileNotFound;
            }
            else
            {
                item.Title = update.Title ?? item.Title;
                item.ContentFolder = update.ContentFolder ?? item.ContentFolder;
                item.PreviewFile = update.PreviewFile ?? item.PreviewFile;
                SteamSession.Save();
            }
            return SteamSession.Call(new SubmitItemUpdateResult_t { m_eResult = result });
        }

        public static uint GetNumSubscribedItems()
        {
            SteamSession.Require();
            return (uint)SteamSession.GetSubscribedItems().Length;
        }

        /// <summary>
        /// Fills at most cMaxEntries ids and returns how many it filled.
        /// </summary>
        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            SteamSession.Require();
            var items = SteamSession.GetSubscribedItems();
            var count = (int)Math.Min(Math.Min(cMaxEntries, (uint)items.Length), (uint)pvecPublishedFileID.Length);
            for (int i = 0; i < count; i++)
            {
                pvecPublishedFileID[i] = new PublishedFileId_t(items[i].Id);
            }
            return (uint)count;
        }

        /// <summary>
        /// EItemState flags; 0 for an item the user is not subscribed to.
        /// </summary>
        public static uint GetItemState(PublishedFileId_t nPublishedFileID)
        {
            SteamSession.Require();
            var item = SteamSession.FindSubscribedItem(nPublishedFileID.m_PublishedFileId);
            if (item == null)
            {
                return 0;
            }
            var state = EItemState.k_EItemStateSubscribed;
            if (Directory.Exists(item.InstallFolder))
            {
                state |= EItemState.k_EItemStateInstalled;
            }
            if (item.DownloadPending)
            {
                state |= EItemState.k_EItemStateDownloadPending;
            }
            return (uint)state;
        }

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            SteamSession.Require();
            punSizeOnDisk = 0;
            pchFolder = null;
            punTimeStamp = 0;
            var item = SteamSession.FindSubscribedItem(nPublishedFileID.m_PublishedFileId);
            if (item == null || !Directory.Exists(item.InstallFolder))
            {
                return false;
            }
            foreach (var file in new DirectoryInfo(item.InstallFolder).GetFiles("*", SearchOption.AllDirectories))
            {
                punSizeOnDisk += (ulong)file.Length;
            }
            pchFolder = Path.GetFullPath(item.InstallFolder);
            punTimeStamp = item.TimeStamp;
            return true;
        }

        /// <summary>
        /// Nothing to fetch: the subscribed item's files are where its subscription says, so the
        /// download ends on the next RunCallbacks. False for items the user is not subscribed to.
        /// </summary>
        public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority)
        {
            SteamSession.Require();
            var item = SteamSession.FindSubscribedItem(nPublishedFileID.m_PublishedFileId);
            if (item == null)
            {
                return false;
            }
            item.DownloadPending = true;
            SteamSession.Queue(() =>
            {
                item.DownloadPending = false;
                SteamSession.Dispatch(new DownloadItemResult_t
                {
                    m_unAppID = SteamSession.AppId,
                    m_nPublishedFileId = nPublishedFileID,
                });
            });
            return true;
        }

        private static bool Change(UGCUpdateHandle_t handle, Action<WorkshopItem> change)
        {
            SteamSession.Require();
            if (!SteamSession.Updates.TryGetValue(handle.m_UGCUpdateHandle, out var update))
            {
                return false;
            }
            change(update);
            return true;
        }
    }
}
