// Stand-in for the engine's TutorialStateManager: the guided tutorial's state (locks, events, counters, data, seen messages).
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.RevisedTutorial
{
    /// <summary>
    /// In a tutorial game every TutorialLock starts locked and the tutorial's messages unlock them
    /// one by one; in any other game everything is unlocked. Trigger passes events to whoever
    /// shows the tutorial (EventTriggered).
    /// </summary>
    public class TutorialStateManager
    {
        private readonly object StateLock = new object();

        private readonly HashSet<string> LockedSet = new HashSet<string>();

        private readonly Dictionary<TutorialCounter, int> Counters = new Dictionary<TutorialCounter, int>();

        private readonly Dictionary<TutorialDataKey, EntityView> Data = new Dictionary<TutorialDataKey, EntityView>();

        private readonly HashSet<string> SeenMessages = new HashSet<string>();

        public TutorialStateManager(bool isTutorialGame)
        {
            IsTutorialGame = isTutorialGame;
            if (isTutorialGame)
            {
                foreach (TutorialLock tutorialLock in Enum.GetValues(typeof(TutorialLock)))
                {
                    LockedSet.Add(tutorialLock.ToString());
                }
            }
        }

        /// <summary>
        /// Raised with each lock that opens.
        /// </summary>
        public event Action<TutorialLock> LockUnlocked;

        /// <summary>
        /// Raised, on the caller's thread, by every Trigger.
        /// </summary>
        public event Action<TutorialEvent> EventTriggered;

        public bool IsTutorialGame { get; }

        /// <summary>
        /// The tutorial message on screen (set by the front end, kept with the game), or null.
        /// </summary>
        public Type CurrentlyShownMessageType { get; set; }

        public bool IsUnlocked(TutorialLock tutorialLock)
        {
            return IsUnlocked(tutorialLock.ToString());
        }

        /// <summary>
        /// For locks kept by name (TutorialLockIDs).
        /// </summary>
        public bool IsUnlocked(string lockID)
        {
            lock (StateLock)
            {
                return !LockedSet.Contains(lockID);
            }
        }

        public void Lock(TutorialLock tutorialLock)
        {
            lock (StateLock)
            {
                LockedSet.Add(tutorialLock.ToString());
            }
        }

        public void Unlock(TutorialLock tutorialLock)
        {
            bool wasLocked;
            lock (StateLock)
            {
                wasLocked = LockedSet.Remove(tutorialLock.ToString());
            }

            if (wasLocked)
            {
                LockUnlocked?.Invoke(tutorialLock);
            }
        }

        /// <summary>
        /// Opens every lock (the tutorial's end).
        /// </summary>
        public void UnlockAll()
        {
            List<TutorialLock> opened = new List<TutorialLock>();
            lock (StateLock)
            {
                foreach (TutorialLock tutorialLock in Enum.GetValues(typeof(TutorialLock)))
                {
                    // Remove, not Contains: an alias shares its name's value, and opens once.
                    if (LockedSet.Remove(tutorialLock.ToString()))
                    {
                        opened.Add(tutorialLock);
                    }
                }

                LockedSet.Clear();
            }

            foreach (TutorialLock tutorialLock in opened)
            {
                LockUnlocked?.Invoke(tutorialLock);
            }
        }

        public void Trigger(TutorialEvent tutorialEvent)
        {
            EventTriggered?.Invoke(tutorialEvent);
        }

        public void Increment(TutorialCounter counter)
        {
            lock (StateLock)
            {
                int count;
                Counters.TryGetValue(counter, out count);
                Counters[counter] = count + 1;
            }
        }

        /// <summary>
        /// The entity stored under key, or null.
        /// </summary>
        public EntityView GetTutorialData(TutorialDataKey key)
        {
            lock (StateLock)
            {
                EntityView value;
                return Data.TryGetValue(key, out value) ? value : null;
            }
        }

        public void SetTutorialData(TutorialDataKey key, EntityView value)
        {
            lock (StateLock)
            {
                Data[key] = value;
            }
        }

        public bool IsSeen<T>()
        {
            return IsSeen(typeof(T));
        }

        public bool IsSeen(Type messageType)
        {
            lock (StateLock)
            {
                return SeenMessages.Contains(messageType.FullName);
            }
        }

        public void TrackSeen<T>()
        {
            TrackSeen(typeof(T));
        }

        public void TrackSeen(Type messageType)
        {
            lock (StateLock)
            {
                SeenMessages.Add(messageType.FullName);
            }
        }

        /// <summary>
        /// The whole state as plain data for a save; entities are written as ids by getID.
        /// </summary>
        internal TutorialState Export(Func<EntityView, string> getID)
        {
            lock (StateLock)
            {
                TutorialState state = new TutorialState
                {
                    IsTutorialGame = IsTutorialGame,
                    LockedList = new List<string>(LockedSet),
                    SeenMessageList = new List<string>(SeenMessages),
                    CurrentlyShownMessageType = CurrentlyShownMessageType?.AssemblyQualifiedName
                };

                foreach (KeyValuePair<TutorialCounter, int> pair in Counters)
                {
                    state.Counters[pair.Key.ToString()] = pair.Value;
                }

                foreach (KeyValuePair<TutorialDataKey, EntityView> pair in Data)
                {
                    if (pair.Value != null)
                    {
                        state.Data[pair.Key.ToString()] = getID(pair.Value);
                    }
                }

                return state;
            }
        }

        /// <summary>
        /// A manager with the state read back from a save; ids become entities by getEntity.
        /// </summary>
        internal static TutorialStateManager Import(TutorialState state, Func<string, EntityView> getEntity)
        {
            TutorialStateManager manager = new TutorialStateManager(state.IsTutorialGame);
            manager.LockedSet.Clear();
            manager.LockedSet.UnionWith(state.LockedList);
            manager.SeenMessages.UnionWith(state.SeenMessageList);
            manager.CurrentlyShownMessageType = state.CurrentlyShownMessageType == null ? null : Type.GetType(state.CurrentlyShownMessageType, false);

            foreach (KeyValuePair<string, int> pair in state.Counters)
            {
                TutorialCounter counter;
                if (Enum.TryParse(pair.Key, out counter))
                {
                    manager.Counters[counter] = pair.Value;
                }
            }

            foreach (KeyValuePair<string, string> pair in state.Data)
            {
                TutorialDataKey key;
                if (Enum.TryParse(pair.Key, out key))
                {
                    manager.Data[key] = getEntity(pair.Value);
                }
            }

            return manager;
        }
    }
}
