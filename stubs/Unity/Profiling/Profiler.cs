// Stand-in for UnityEngine.Profiling.Profiler: memory figures taken from the .NET garbage collector.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetMonoHeapSizeLong()
        {
            return GC.GetGCMemoryInfo().HeapSizeBytes;
        }

        public static long GetMonoUsedSizeLong()
        {
            return GC.GetTotalMemory(false);
        }

        public static long GetTotalAllocatedMemoryLong()
        {
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            return info.HeapSizeBytes - info.FragmentedBytes;
        }

        public static long GetTotalReservedMemoryLong()
        {
            return GC.GetGCMemoryInfo().TotalCommittedBytes;
        }

        public static long GetTotalUnusedReservedMemoryLong()
        {
            return Math.Max(0, GetTotalReservedMemoryLong() - GetTotalAllocatedMemoryLong());
        }
    }
}
