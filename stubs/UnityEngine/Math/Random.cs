// Part of the stand-in for Unity's UnityEngine: Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static int s_Seed = Environment.TickCount;
        private static System.Random s_Rng = new System.Random(s_Seed);

        // Setting the seed restarts the sequence (repeatable runs).
        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_Rng = new System.Random(seed);
        }

        // 0..1, both inclusive.
        public static float value
        {
            get { return s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
        }

        // min inclusive, max exclusive; returns min when min == max; (max, min] when min > max.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + s_Rng.NextInt64((long)max - min));
            }
            if (min > max)
            {
                return (int)(min - s_Rng.NextInt64((long)min - max));
            }
            return min;
        }

        // Both ends inclusive.
        public static float Range(float min, float max)
        {
            float t = value;
            return min * (1f - t) + max * t;
        }
    }
}
