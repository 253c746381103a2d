// Stand-in for the engine's CachedStringOperation: a string function whose results are kept.
using System;
using System.Collections.Concurrent;

namespace Telmetra.StarDynasties.Engine.Text
{
    /// <summary>
    /// Remembers the result of the operation for each input, so repeated keys are built once.
    /// </summary>
    public class CachedStringOperation
    {
        private readonly Func<string, string> Operation;

        private readonly ConcurrentDictionary<string, string> Cache = new ConcurrentDictionary<string, string>();

        public CachedStringOperation(Func<string, string> operation)
        {
            Operation = operation;
        }

        public string Map(string input)
        {
            return Cache.GetOrAdd(input ?? string.Empty, Operation);
        }
    }
}
