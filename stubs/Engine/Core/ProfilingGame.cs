// Stand-in for the engine's ProfilingGame: a headless workload the developers' profiler screen starts and ticks.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// A fixed-seed population of systems whose wealth and unrest change every tick, with the
    /// turn's report text built as the game builds its own; enough work and allocation to watch
    /// in a memory snapshot.
    /// </summary>
    public class ProfilingGame
    {
        private const int SystemCount = 200;

        private readonly Random Random = new Random(1);

        private readonly List<double> Wealth = new List<double>();

        private readonly List<double> Unrest = new List<double>();

        private int TickCount;

        public ProfilingGame()
        {
            for (int i = 0; i < SystemCount; i++)
            {
                Wealth.Add(50 + Random.NextDouble() * 100);
                Unrest.Add(Random.NextDouble() * 10);
            }
        }

        /// <summary>
        /// Runs one turn: every system earns and spends, unrest drifts, and the report is written.
        /// </summary>
        public void Tick()
        {
            TickCount++;
            using (PooledList<int> unrestList = PooledList<int>.Get(SystemCount))
            using (LazyText report = LazyText.Get("Turn ", TickCount))
            {
                for (int i = 0; i < SystemCount; i++)
                {
                    Wealth[i] = Math.Max(0, Wealth[i] * (1.02 - Unrest[i] / 200) + Random.NextDouble() * 5 - 2.5);
                    Unrest[i] = Math.Clamp(Unrest[i] + Random.NextDouble() * 2 - 1, 0, 20);
                    if (Unrest[i] > 15)
                    {
                        unrestList.Add(i);
                    }
                }

                for (int i = 0; i < unrestList.Count; i++)
                {
                    report.Append(Environment.NewLine, "System ", unrestList[i], ": unrest <nv>", Math.Round(Unrest[unrestList[i]], 1), "</nv>");
                }
            }
        }
    }
}
