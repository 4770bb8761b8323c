// Part of the stand-in for Unity's UnityEngine: Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Rng = new System.Random(Environment.TickCount);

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
    }
}
