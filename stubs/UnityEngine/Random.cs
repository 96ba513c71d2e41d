// Stand-in for UnityEngine.Random (Unity engine): random numbers from one seeded System.Random.
namespace UnityEngine
{
    /// <summary>Random numbers; the sequence starts from a fixed seed so runs repeat.</summary>
    public static class Random
    {
        private static System.Random s_Rng = new System.Random(0);

        /// <summary>Restarts the sequence from the given seed.</summary>
        public static void InitState(int seed)
        {
            s_Rng = new System.Random(seed);
        }

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (float)(s_Rng.Next(0x1000001) / (double)0x1000000);
        }

        /// <summary>An int from min up to but not including max (min when the range is empty).</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? s_Rng.Next(minInclusive, maxExclusive) : minInclusive;
        }
    }
}
