// Stand-in for the engine's Game: a running campaign, its turns, the player's actions and updates, and saving.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Map;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.WorldModel;
using Telmetra.StarDynasties.Engine.WorldRules;

namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// A campaign. The player's turn runs as a queue of updates: each is shown through
    /// PlayerUpdateSet or PlayerDecisionSet and taken off when the front end calls
    /// CurrentUpdateOrDecisionSeen; an action or the end of the turn adds to it. Events are raised
    /// on the caller's thread; the front end queues its work on its own.
    /// </summary>
    public class Game
    {
        private bool IsStopped;

        /// <summary>The pending update last raised to the front end, so it is raised once.</summary>
        private int ShownUpdateID;

        /// <summary>Where a pending star-system choice goes; null when none is asked for.</summary>
        private Action<StarSystemView> StarSystemChoice;

        /// <summary>Whose opinion of whom was asked for last, by character ids.</summary>
        private (int From, int To) LastOpinionsOfView;

        /// <param name="makeTutorialStateManager">Makes the tutorial's state once the world's views exist.</param>
        internal Game(WorldData data, Func<World, TutorialStateManager> makeTutorialStateManager, ModSetup modSetup)
        {
            World = new World(this, data);
            ModSetup = modSetup;
            GalaxyView = new GalaxyView(World);
            UIManager = new UIManager();
            UISettings = new UISettings(World);
            GeneralEventsView = new GeneralEventsView(World);
            Debug = new GameDebug(false);
            MapModes = MapModeView.CreateList(World);
            IsStatic = true;
            IsInPlayerTurn = true;
            TutorialStateManager = makeTutorialStateManager(World);
            ModLibrary.Reloaded += ModLibrary_Reloaded;
        }

        internal World World { get; }

        #region Views and services

        /// <summary>Stays the same for a campaign across saves.</summary>
        public Guid ID => Guid.Parse(World.Data.ID);

        public Difficulty Difficulty => World.Data.Difficulty;

        public GalaxyView GalaxyView { get; }

        public TutorialStateManager TutorialStateManager { get; }

        public UIManager UIManager { get; }

        public UISettings UISettings { get; }

        public GeneralEventsView GeneralEventsView { get; }

        public ModSetup ModSetup { get; }

        public GameDebug Debug { get; }

        public IList<MapModeView> MapModes { get; }

        #endregion

        #region State

        /// <summary>False while the game works through a turn or an action.</summary>
        public bool IsStatic { get; private set; }

        /// <summary>False while the other houses take their turn.</summary>
        public bool IsInPlayerTurn { get; private set; }

        /// <summary>The stand-in has no story mode.</summary>
        public bool IsInStoryMode => false;

        /// <summary>True once the player's dynasty has died out.</summary>
        public bool IsNoLongerWinnable => !GalaxyView.PlayerCharacter.IsAlive;

        public int NumUpdatesShown => World.Data.NumUpdatesShown;

        /// <summary>The stand-in has no developer tools that change a game, so never.</summary>
        public bool CheckIfUsedDevTools()
        {
            return false;
        }

        /// <summary>
        /// Only between updates of the player's turn: not while an update, a decision, a combat or
        /// a star-system choice waits for the player.
        /// </summary>
        public bool CanSave()
        {
            return !IsStopped && IsStatic && IsInPlayerTurn
                && World.Data.PendingUpdateIDs.Count == 0
                && StarSystemChoice == null
                && !GalaxyView.CombatResolution.IsInProgress
                && !IsNoLongerWinnable;
        }

        #endregion

        #region Events

        public event EventHandler<PlayerTurnStartedEventArgs> PlayerTurnStarted;

        public event EventHandler<PlayerUpdateSetEventArgs> PlayerUpdateSet;

        public event EventHandler<PlayerDecisionSetEventArgs> PlayerDecisionSet;

        public event EventHandler<PlayerActionCompletedEventArgs> PlayerActionCompleted;

        public event EventHandler<PlayerChooseStarSystemRequestEventArgs> PlayerChooseStarSystemRequested;

        public event EventHandler<GameEndingEventArgs> GameEnding;

        /// <summary>Raised when the engine reloads the mod library while the game runs.</summary>
        public event Action ModsReloaded;

        #endregion

        #region Turns

        /// <summary>
        /// Starts (or, after loading, resumes) the player's turn and shows its first update.
        /// </summary>
        public void Start()
        {
            if (IsStopped)
            {
                return;
            }

            PlayerTurnStarted?.Invoke(this, new PlayerTurnStartedEventArgs());
            ShowNextUpdate(false);
        }

        /// <summary>
        /// The other houses act, half a year passes, and the player's next turn starts with the
        /// updates it brought.
        /// </summary>
        public void EndPlayerTurn()
        {
            if (IsStopped)
            {
                return;
            }

            IsInPlayerTurn = false;
            IsStatic = false;
            bool isDynastyAlive = TurnRules.RunTurn(World);
            IsStatic = true;
            IsInPlayerTurn = true;

            if (!isDynastyAlive)
            {
                GameEnding?.Invoke(this, new GameEndingEventArgs());
                return;
            }

            PlayerTurnStarted?.Invoke(this, new PlayerTurnStartedEventArgs());
            ShowNextUpdate(false);
        }

        /// <summary>The stand-in has no story mode, so there is no story turn to start.</summary>
        public void StartStoryModeTurn()
        {
        }

        /// <summary>Ends the game for good: no more events, nothing more runs.</summary>
        public void Stop()
        {
            IsStopped = true;
            StarSystemChoice = null;
            ModLibrary.Reloaded -= ModLibrary_Reloaded;
        }

        private void ModLibrary_Reloaded()
        {
            ModsReloaded?.Invoke();
        }

        /// <summary>The updates of the turn just ended and of this one.</summary>
        public IEnumerable<VisibleUpdate> GetTurnSummary()
        {
            int fromTick = World.Data.Tick - 1;
            return World.Updates.Where(u => u.Data.Tick >= fromTick && !u.Data.IsDecision).ToList();
        }

        #endregion

        #region Actions, updates and decisions

        public void SetNextPlayerAction(CharacterActionView action)
        {
            if (IsStopped || action == null || !action.IsValid || !action.CanPayCost)
            {
                PlayerActionCompleted?.Invoke(this, new PlayerActionCompletedEventArgs());
                return;
            }

            IsStatic = false;
            action.Execute();
            IsStatic = true;
            ContinueAfterAction();
        }

        /// <summary>
        /// The player has seen the current update, or answered the current decision; its results
        /// follow, then the next update.
        /// </summary>
        public void CurrentUpdateOrDecisionSeen()
        {
            if (IsStopped || World.Data.PendingUpdateIDs.Count == 0)
            {
                return;
            }

            VisibleUpdate update = World.Update(World.Data.PendingUpdateIDs[0]);
            World.Data.PendingUpdateIDs.RemoveAt(0);
            ShownUpdateID = 0;

            IsStatic = false;
            UpdateRules.Resolve(World, update);
            IsStatic = true;
            ContinueAfterAction();
        }

        public void SetPlayerStarSystemChoice(StarSystemView starSystem)
        {
            Action<StarSystemView> choice = StarSystemChoice;
            StarSystemChoice = null;
            if (IsStopped || choice == null)
            {
                return;
            }

            UIManager.RequestClearHighlightedSystems();

            IsStatic = false;
            choice(starSystem);
            IsStatic = true;
            ContinueAfterAction();
        }

        /// <summary>Asks the player to pick one of the systems; null is passed on cancel.</summary>
        internal void RequestStarSystemChoice(IList<StarSystemView> candidates, LazyText text, Func<StarSystemView, LazyText> info, Action<StarSystemView> choice)
        {
            StarSystemChoice = choice;
            UIManager.RequestHighlightSystems(candidates);
            PlayerChooseStarSystemRequested?.Invoke(this, new PlayerChooseStarSystemRequestEventArgs(candidates, text, true, info));
        }

        /// <summary>
        /// Shows the next update unless the player is busy with a choice or a combat; when the
        /// queue is empty the action is complete.
        /// </summary>
        internal void ContinueAfterAction()
        {
            if (StarSystemChoice != null || GalaxyView.CombatResolution.IsInProgress)
            {
                return;
            }

            ShowNextUpdate(true);
        }

        /// <summary>
        /// The player changed the world while an action is still under way (a hire in a build-up):
        /// the front end shows the new state at once, as after the player's other changes.
        /// </summary>
        internal void RaiseGalaxyUpdated()
        {
            PlayerActionCompleted?.Invoke(this, new PlayerActionCompletedEventArgs());
        }

        private void ShowNextUpdate(bool isCompletingAction)
        {
            if (IsStopped)
            {
                return;
            }

            if (World.Data.PendingUpdateIDs.Count == 0)
            {
                if (isCompletingAction)
                {
                    PlayerActionCompleted?.Invoke(this, new PlayerActionCompletedEventArgs());
                }
                return;
            }

            VisibleUpdate update = World.Update(World.Data.PendingUpdateIDs[0]);
            if (update.Data.ID == ShownUpdateID)
            {
                return;
            }

            ShownUpdateID = update.Data.ID;
            update.Data.WasShownInRealTime = true;
            World.Data.NumUpdatesShown++;
            if (update.Data.IsDecision)
            {
                PlayerDecisionSet?.Invoke(this, new PlayerDecisionSetEventArgs(update, new DecisionView(World, update)));
            }
            else
            {
                PlayerUpdateSet?.Invoke(this, new PlayerUpdateSetEventArgs(update));
            }
        }

        /// <summary>
        /// One character's opinion of another is being looked at; the tutorial hears of it when
        /// the pair is not the one looked at last.
        /// </summary>
        internal void ViewOpinions(CharacterView from, CharacterView to)
        {
            var pair = (from.Data.ID, to.Data.ID);
            if (pair != LastOpinionsOfView)
            {
                LastOpinionsOfView = pair;
                TutorialStateManager.Trigger(TutorialEvent.LastCharacterOpinionsOfViewChanged);
            }
        }

        #endregion

        #region Text

        /// <summary>
        /// The text for key with its {Name} placeholders filled from name/value pairs; entities
        /// become links.
        /// </summary>
        public LazyText GetText(string key, params object[] namesAndValues)
        {
            LazyText text = LazyText.Get();
            World.AppendTemplate(text, Parameters.GetString(key), name =>
            {
                for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
                {
                    if (namesAndValues[i] as string == name)
                    {
                        return namesAndValues[i + 1];
                    }
                }
                return null;
            });
            return text;
        }

        /// <summary>The text for key with its {0}, {1}, ... placeholders filled in order.</summary>
        public LazyText GetTextSimple(string key, params object[] values)
        {
            LazyText text = LazyText.Get();
            World.AppendTemplate(text, Parameters.GetString(key), name =>
            {
                int index;
                return int.TryParse(name, out index) && index >= 0 && index < values.Length ? values[index] : null;
            });
            return text;
        }

        /// <summary>Appends the text for key with its {Name} placeholders filled from the dictionary.</summary>
        public void AppendText(string key, IDictionary<string, object> values, LazyText text)
        {
            World.AppendTemplate(text, Parameters.GetString(key), name =>
            {
                object value;
                return values.TryGetValue(name, out value) ? value : null;
            });
        }

        #endregion

        #region Saving

        /// <summary>Writes the whole campaign to the file, as JSON.</summary>
        public void Save(string file)
        {
            SaveFile.Write(file, this);
        }

        public int GetNextAutosaveNumberAndIncrement()
        {
            return World.Data.NextAutosaveNumber++;
        }

        #endregion
    }
}
