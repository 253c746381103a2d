// Stand-in for the engine's LockedSimulationDataException: thrown when a view is read while the simulation holds its data (a turn in progress).
using System;

namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// The front end catches it and shows nothing rather than half-updated data.
    /// </summary>
    public class LockedSimulationDataException : Exception
    {
        public LockedSimulationDataException(string message)
            : base(message)
        {
        }
    }
}
