// Stand-in for the Steam client's side of a session: the user's stats, Workshop items and the callback queue, kept in memory and in the user's file.
using System;
using System.Collections.Generic;
using System.IO;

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
    /// Init and Shutdown clear the session, all but the app id, ownership and the subscribed items
    /// a test added between sessions, which the next Init takes in. What Steam keeps for the user
    /// between launches (stats, achievements, the items the user created and the subscriptions)
    /// Init reads from SteamData/user.txt under the working directory, and each change is written
    /// back there: one line a value, its fields split by tabs.
    /// </summary>
    internal static class SteamSession
    {
        // A test's thread may add subscribed items while the program's thread runs callbacks.
        private static readonly object Gate = new object();

        public static bool IsRunning;
        private static string UserFile;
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
                UserFile = Path.Combine(Environment.CurrentDirectory, "SteamData", "user.txt");
                bool added = SubscribedItems.Count > 0;
                if (File.Exists(UserFile))
                {
                    Load();
                }
                IsRunning = true;
                if (added)
                {
                    Save();
                }
            }
        }

        public static void End()
        {
            lock (Gate)
            {
                Clear();
                SubscribedItems.Clear();
                UserFile = null;
                IsRunning = false;
            }
        }

        /// <summary>
        /// A subscription a test added before the start stays over the file's line for that item.
        /// </summary>
        private static void Load()
        {
            foreach (var line in File.ReadAllLines(UserFile))
            {
                var fields = line.Split('\t');
                switch (fields[0])
                {
                    case "stat":
                        Stats[fields[1]] = int.Parse(fields[2]);
                        break;
                    case "achievement":
                        Achievements.Add(fields[1]);
                        break;
                    case "item":
                        var item = new WorkshopItem { Id = ulong.Parse(fields[1]), AppId = new AppId_t(uint.Parse(fields[2])), Title = fields[3], ContentFolder = fields[4], PreviewFile = fields[5] };
                        CreatedItems[item.Id] = item;
                        break;
                    case "subscribed":
                        var id = ulong.Parse(fields[1]);
                        if (!SubscribedItems.Exists(subscribed => subscribed.Id == id))
                        {
                            SubscribedItems.Add(new WorkshopItem { Id = id, TimeStamp = uint.Parse(fields[2]), InstallFolder = fields[3] });
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the user's file again; outside a session there is none to write.
        /// </summary>
        public static void Save()
        {
            lock (Gate)
            {
                if (UserFile == null)
                {
                    return;
                }
                var lines = new List<string>();
                foreach (var stat in Stats)
                {
                    lines.Add("stat\t" + stat.Key + "\t" + stat.Value);
                }
                foreach (var name in Achievements)
                {
                    lines.Add("achievement\t" + name);
                }
                foreach (var item in CreatedItems.Values)
                {
                    lines.Add(string.Join("\t", "item", item.Id, item.AppId.m_AppId, item.Title, item.ContentFolder, item.PreviewFile));
                }
                foreach (var item in SubscribedItems)
                {
                    lines.Add(string.Join("\t", "subscribed", item.Id, item.TimeStamp, item.InstallFolder));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(UserFile));
                File.WriteAllLines(UserFile, lines);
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
                Save();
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
        /// New ids follow every id in use, the subscribed items' included.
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
