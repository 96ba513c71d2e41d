// Stand-in for UnityEngine.Profiling.Profiler (Unity engine): memory figures taken from the .NET runtime.
using System;
using System.Diagnostics;

namespace UnityEngine.Profiling
{
    /// <summary>Memory figures; the managed heap stands for Mono's and the process for the engine's.</summary>
    public static class Profiler
    {
        public static long GetMonoHeapSizeLong() => GC.GetGCMemoryInfo().HeapSizeBytes;

        public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);

        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);

        public static long GetTotalReservedMemoryLong() => Process.GetCurrentProcess().WorkingSet64;

        public static long GetTotalUnusedReservedMemoryLong() => Math.Max(0, GetTotalReservedMemoryLong() - GetTotalAllocatedMemoryLong());
    }
}
