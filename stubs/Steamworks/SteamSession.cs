// Stand-in for the Steam client's side of a session: the user's stats, Workshop items and the callback queue, kept in memory.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>
    /// A Workshop item, or the pending changes of one item update (StartItemUpdate to SubmitItemUpdate).
    /// </summary>
    internal sealed class WorkshopItem
    {
        public ulong Id;
        public AppId_t AppId;
        public string Title;
        public string ContentFolder;
        public string PreviewFile;
        public string InstallFolder;
        public uint TimeStamp;
        public bool DownloadPending;
    }

    /// <summary>
    /// Everything is per process. Init and Shutdown clear it all except the app id, ownership and
    /// the subscribed items a test added, so a program started again starts clean.
    /// </summary>
    internal static class SteamSession
    {
        // A test's thread may add subscribed items while the program's thread runs callbacks.
        private static readonly object Gate = new object();

        public static bool IsRunning;
        public static AppId_t AppId;
        public static SteamAPIWarningMessageHook_t WarningHook;

        private static readonly Dictionary<Type, List<Action<object>>> Subscribers = new Dictionary<Type, List<Action<object>>>();
        private static readonly Dictionary<ulong, Action<object>> BoundCalls = new Dictionary<ulong, Action<object>>();
        private static readonly List<Action> Pending = new List<Action>();
        private static ulong LastCall;

        public static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
        public static readonly HashSet<string> Achievements = new HashSet<string>();
        public static readonly List<string> UnannouncedAchievements = new List<string>();
        public static bool StatsReceived;

        public static readonly Dictionary<ulong, WorkshopItem> CreatedItems = new Dictionary<ulong, WorkshopItem>();
        private static readonly List<WorkshopItem> SubscribedItems = new List<WorkshopItem>();
        public static readonly Dictionary<ulong, WorkshopItem> Updates = new Dictionary<ulong, WorkshopItem>();
        public static ulong LastUpdate;

        public static void Start()
        {
            lock (Gate)
            {
                Clear();
                IsRunning = true;
            }
        }

        public static void End()
        {
            lock (Gate)
            {
                Clear();
                IsRunning = false;
            }
        }

        private static void Clear()
        {
            WarningHook = null;
            Subscribers.Clear();
            BoundCalls.Clear();
            Pending.Clear();
            LastCall = 0;
            Stats.Clear();
            Achievements.Clear();
            UnannouncedAchievements.Clear();
            StatsReceived = false;
            CreatedItems.Clear();
            Updates.Clear();
            LastUpdate = 0;
            foreach (var item in SubscribedItems)
            {
                item.DownloadPending = false;
            }
        }

        /// <summary>
        /// Steamworks.NET refuses every interface call before SteamAPI.Init has succeeded.
        /// </summary>
        public static void Require()
        {
            if (!IsRunning)
            {
                throw new InvalidOperationException("Steamworks is not initialized.");
            }
        }

        #region Callbacks

        public static void Subscribe(Type type, Action<object> handler)
        {
            lock (Gate)
            {
                if (!Subscribers.TryGetValue(type, out var handlers))
                {
                    Subscribers[type] = handlers = new List<Action<object>>();
                }
                handlers.Add(handler);
            }
        }

        public static void Bind(SteamAPICall_t call, Action<object> handler)
        {
            lock (Gate)
            {
                if (call.m_SteamAPICall != 0)
                {
                    BoundCalls[call.m_SteamAPICall] = handler;
                }
            }
        }

        public static void Unbind(SteamAPICall_t call)
        {
            lock (Gate)
            {
                BoundCalls.Remove(call.m_SteamAPICall);
            }
        }

        /// <summary>
        /// Runs on the next RunCallbacks, never on the caller's stack.
        /// </summary>
        public static void Queue(Action action)
        {
            lock (Gate)
            {
                Pending.Add(action);
            }
        }

        /// <summary>
        /// Starts an asynchronous call whose result goes to the CallResult bound to it by then.
        /// </summary>
        public static SteamAPICall_t Call(object result)
        {
            ulong handle;
            lock (Gate)
            {
                handle = ++LastCall;
            }
            Queue(() =>
            {
                Action<object> handler;
                lock (Gate)
                {
                    if (!BoundCalls.Remove(handle, out handler))
                    {
                        return;
                    }
                }
                handler(result);
            });
            return new SteamAPICall_t(handle);
        }

        /// <summary>
        /// Hands a callback to every Callback of its type.
        /// </summary>
        public static void Dispatch(object payload)
        {
            Action<object>[] handlers;
            lock (Gate)
            {
                if (!Subscribers.TryGetValue(payload.GetType(), out var list))
                {
                    return;
                }
                handlers = list.ToArray();
            }
            foreach (var handler in handlers)
            {
                handler(payload);
            }
        }

        /// <summary>
        /// Delivers what was queued before this call; what the handlers queue waits for the next one.
        /// </summary>
        public static void RunCallbacks()
        {
            Action[] due;
            lock (Gate)
            {
                if (!IsRunning)
                {
                    return;
                }
                due = Pending.ToArray();
                Pending.Clear();
            }
            foreach (var action in due)
            {
                // A handler may end the session (Shutdown); what is left is dropped with it.
                if (!IsRunning)
                {
                    return;
                }
                action();
            }
        }

        #endregion

        #region Workshop

        public static void AddSubscribedItem(ulong id, string installFolder, uint timestamp)
        {
            lock (Gate)
            {
                SubscribedItems.RemoveAll(item => item.Id == id);
                SubscribedItems.Add(new WorkshopItem { Id = id, InstallFolder = installFolder, TimeStamp = timestamp });
            }
            Queue(() => Dispatch(new RemoteStoragePublishedFileSubscribed_t
            {
                m_nPublishedFileId = new PublishedFileId_t(id),
                m_nAppID = AppId,
            }));
        }

        public static void ClearSubscribedItems()
        {
            lock (Gate)
            {
                SubscribedItems.Clear();
            }
        }

        public static WorkshopItem[] GetSubscribedItems()
        {
            lock (Gate)
            {
                return SubscribedItems.ToArray();
            }
        }

        public static WorkshopItem FindSubscribedItem(ulong id)
        {
            lock (Gate)
            {
                return SubscribedItems.Find(item => item.Id == id);
            }
        }

        /// <summary>
        /// New ids follow every id in use, the test's subscribed items included.
        /// </summary>
        public static ulong NextItemId()
        {
            lock (Gate)
            {
                ulong last = 0;
                foreach (var id in CreatedItems.Keys)
                {
                    last = Math.Max(last, id);
                }
                foreach (var item in SubscribedItems)
                {
                    last = Math.Max(last, item.Id);
                }
                return last + 1;
            }
        }

        #endregion
    }
}
