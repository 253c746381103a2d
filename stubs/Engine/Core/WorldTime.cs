// Stand-in for the engine's WorldTime: a moment of game time; a tick is half a year, from year 2500.
using System;
using System.Text.Json.Serialization;

namespace Telmetra.StarDynasties.Engine
{
    /// <summary>
    /// Tick 0 is the first half of 2500, tick 1 its second half, and so on. SubTick orders what
    /// happens within one tick (0 is its start).
    /// </summary>
    public sealed class WorldTime : IComparable<WorldTime>, IEquatable<WorldTime>
    {
        public const int FirstYear = 2500;

        public WorldTime(int tick, int subTick)
        {
            Tick = tick;
            SubTick = subTick;
        }

        public int Tick { get; }

        public int SubTick { get; }

        /// <summary>1 (January) in the first half of a year, 7 (July) in the second.</summary>
        [JsonIgnore]
        public int Month => Tick % 2 == 0 ? 1 : 7;

        [JsonIgnore]
        public int Year => FirstYear + Tick / 2;

        public int CompareTo(WorldTime other)
        {
            if (other is null)
            {
                return 1;
            }

            return Tick != other.Tick ? Tick.CompareTo(other.Tick) : SubTick.CompareTo(other.SubTick);
        }

        public bool Equals(WorldTime other)
        {
            return !(other is null) && Tick == other.Tick && SubTick == other.SubTick;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as WorldTime);
        }

        public override int GetHashCode()
        {
            return Tick * 397 ^ SubTick;
        }

        public static bool operator ==(WorldTime a, WorldTime b)
        {
            return a is null ? b is null : a.Equals(b);
        }

        public static bool operator !=(WorldTime a, WorldTime b)
        {
            return !(a == b);
        }

        public static bool operator <=(WorldTime a, WorldTime b)
        {
            return Compare(a, b) <= 0;
        }

        public static bool operator >=(WorldTime a, WorldTime b)
        {
            return Compare(a, b) >= 0;
        }

        public override string ToString()
        {
            return Year + (Tick % 2 == 0 ? " (early)" : " (late)");
        }

        private static int Compare(WorldTime a, WorldTime b)
        {
            return a is null ? (b is null ? 0 : -1) : a.CompareTo(b);
        }
    }
}
