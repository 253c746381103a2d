// Stand-in for the engine's game event arguments: what Game and GameLoader hand their listeners.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine
{
    public class PlayerTurnStartedEventArgs : EventArgs
    {
    }

    public class PlayerActionCompletedEventArgs : EventArgs
    {
    }

    public class GameEndingEventArgs : EventArgs
    {
    }

    public class PlayerUpdateSetEventArgs : EventArgs
    {
        internal PlayerUpdateSetEventArgs(VisibleUpdate playerUpdate)
        {
            PlayerUpdate = playerUpdate;
        }

        public VisibleUpdate PlayerUpdate { get; }
    }

    public class PlayerDecisionSetEventArgs : EventArgs
    {
        internal PlayerDecisionSetEventArgs(VisibleUpdate decisionUpdate, DecisionView decision)
        {
            DecisionUpdate = decisionUpdate;
            Decision = decision;
        }

        public VisibleUpdate DecisionUpdate { get; }

        public DecisionView Decision { get; }
    }

    /// <summary>
    /// The game asks the player to pick one of the candidate systems (or cancel, when allowed).
    /// </summary>
    public class PlayerChooseStarSystemRequestEventArgs : EventArgs
    {
        private readonly Func<StarSystemView, LazyText> Info;

        internal PlayerChooseStarSystemRequestEventArgs(IList<StarSystemView> candidateList, LazyText text, bool canCancel, Func<StarSystemView, LazyText> info)
        {
            CandidateList = candidateList;
            Text = text;
            CanCancel = canCancel;
            Info = info;
        }

        public IList<StarSystemView> CandidateList { get; }

        public LazyText Text { get; }

        public bool CanCancel { get; }

        public bool IsValid(StarSystemView starSystem)
        {
            return CandidateList.Contains(starSystem);
        }

        /// <summary>What choosing the system would mean.</summary>
        public void AppendInfo(StarSystemView starSystem, LazyText text)
        {
            text.Append(Info(starSystem));
        }
    }

    public class GameCreationProgressedEventArgs : EventArgs
    {
        internal GameCreationProgressedEventArgs(float percentComplete)
        {
            PercentComplete = percentComplete;
        }

        /// <summary>0 to 100.</summary>
        public float PercentComplete { get; }
    }

    public class GameLoadingProgressedEventArgs : EventArgs
    {
        internal GameLoadingProgressedEventArgs(float percentComplete)
        {
            PercentComplete = percentComplete;
        }

        /// <summary>0 to 100.</summary>
        public float PercentComplete { get; }
    }

    public class GameCreatedEventArgs : EventArgs
    {
        internal GameCreatedEventArgs(Game game)
        {
            Game = game;
        }

        public Game Game { get; }
    }

    public class GameLoadedEventArgs : EventArgs
    {
        internal GameLoadedEventArgs(Game game)
        {
            Game = game;
        }

        public Game Game { get; }
    }

    public class GameLoadFailedEventArgs : EventArgs
    {
        internal GameLoadFailedEventArgs(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }

        public string Message { get; }

        public Exception Exception { get; }
    }
}
