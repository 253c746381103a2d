// Stand-in for UnityEngine.Profiling.Profiler: memory figures taken from the .NET garbage collector.
using System;

namespace UnityEngine.Profiling
{
    /// <summary>The collector's figures stay zero until its first collection, so the live total is their floor.</summary>
    public static class Profiler
    {
        public static long GetMonoHeapSizeLong()
        {
            return Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GetMonoUsedSizeLong());
        }

        public static long GetMonoUsedSizeLong()
        {
            return GC.GetTotalMemory(false);
        }

        public static long GetTotalAllocatedMemoryLong()
        {
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            return Math.Max(info.HeapSizeBytes - info.FragmentedBytes, GetMonoUsedSizeLong());
        }

        public static long GetTotalReservedMemoryLong()
        {
            return Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GetMonoHeapSizeLong());
        }

        public static long GetTotalUnusedReservedMemoryLong()
        {
            return Math.Max(0, GetTotalReservedMemoryLong() - GetTotalAllocatedMemoryLong());
        }
    }
}
