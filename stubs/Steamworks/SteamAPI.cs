// Stand-in for Steamworks.NET's SteamAPI, SteamClient, Packsize and DllCheck: unpaid unless a test makes it owned.
using System;

namespace Steamworks
{
    /// <summary>
    /// The stand-in's only switches, used only by tests' own calls; nothing the program reads
    /// (file, setting, environment, start option) changes them.
    /// </summary>
    public static class SteamStandIn
    {
        /// <summary>
        /// False: the user does not own the game here, so it must be started through Steam.
        /// </summary>
        public static bool IsOwned { get; set; }

        /// <summary>
        /// Subscribes the user to a Workshop item installed in installFolder, as a line in the
        /// user's file (SteamData/user.txt) does; announced by RemoteStoragePublishedFileSubscribed_t
        /// on the next RunCallbacks. Added between sessions, it waits for the next SteamAPI.Init.
        /// </summary>
        public static void AddSubscribedItem(ulong id, string installFolder, uint timestamp)
        {
            SteamSession.AddSubscribedItem(id, installFolder, timestamp);
        }

        /// <summary>
        /// Drops the subscriptions a test added that no session has taken in; those written to a
        /// user's file stay there.
        /// </summary>
        public static void ClearSubscribedItems()
        {
            SteamSession.ClearSubscribedItems();
        }
    }

    public static class SteamAPI
    {
        /// <summary>
        /// True asks the caller to quit, Steam starting the game itself; that happens unless owned.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            SteamSession.AppId = unOwnAppID;
            if (SteamStandIn.IsOwned)
            {
                return false;
            }
            Console.WriteLine("Steam: app " + unOwnAppID + " is not owned here; the game must be started through Steam.");
            return true;
        }

        public static bool Init()
        {
            if (!SteamStandIn.IsOwned)
            {
                return false;
            }
            SteamSession.Start();
            return true;
        }

        public static void RunCallbacks()
        {
            SteamSession.RunCallbacks();
        }

        public static void Shutdown()
        {
            SteamSession.End();
        }
    }

    public static class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            SteamSession.Require();
            SteamSession.WarningHook = pFunction;
        }
    }

    /// <summary>
    /// There is no native library to mismatch.
    /// </summary>
    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }
}
