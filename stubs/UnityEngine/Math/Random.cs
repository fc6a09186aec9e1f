// Stand-in for the Unity engine's Random.
namespace UnityEngine
{
    /// <summary>The engine's shared random numbers; setting seed restarts the sequence.</summary>
    public static class Random
    {
        private static int g_seed = System.Environment.TickCount;
        private static System.Random g_random = new System.Random(g_seed);

        /// <summary>The seed last set (the start-up seed until one is set).</summary>
        public static int seed
        {
            get { return g_seed; }
            set
            {
                g_seed = value;
                g_random = new System.Random(value);
            }
        }

        /// <summary>A number from 0 to 1, both ends included.</summary>
        public static float value { get { return (float)(g_random.Next() / (double)(int.MaxValue - 1)); } }

        /// <summary>A number from min to max, both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>A whole number from min up to but not including max; min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return g_random.Next(min, max);
            return g_random.Next(max + 1, min + 1);
        }
    }
}
