// Stand-in for the engine's delayed text: an IDelayedText built by a function on a worker thread.
using System;
using System.Threading;
using System.Threading.Tasks;
using Telmetra.StarDynasties.Engine.Diagnostics;

namespace Telmetra.StarDynasties.Engine.Text
{
    /// <summary>
    /// Runs the generator once, on the thread pool, and keeps its result.
    /// </summary>
    public class DelayedText : IDelayedText
    {
        private readonly Func<LazyText> Generator;

        private int IsStarted;

        private LazyText _GeneratedText;

        public DelayedText(Func<LazyText> generator)
        {
            Generator = generator;
        }

        public LazyText GeneratedText => Volatile.Read(ref _GeneratedText);

        public void GenerateAsync()
        {
            if (Interlocked.Exchange(ref IsStarted, 1) == 1)
            {
                return;
            }

            Task.Run(() =>
            {
                try
                {
                    Volatile.Write(ref _GeneratedText, Generator() ?? LazyText.Get());
                }
                catch (Exception exception)
                {
                    Error.RaiseFatalError(exception);
                }
            });
        }
    }
}
