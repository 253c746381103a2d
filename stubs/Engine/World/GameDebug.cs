// Stand-in for the engine's debug hooks of a game (Game.Debug).
using System;

namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// Debug mode shows extra detail in the front end. The stand-in has no debug events of its
    /// own; the front end listens for them all the same.
    /// </summary>
    public class GameDebug
    {
        internal GameDebug(bool isDebugMode)
        {
            IsDebugMode = isDebugMode;
        }

        public bool IsDebugMode { get; }

        public event Action DebugEventTriggered
        {
            add { }
            remove { }
        }
    }
}
