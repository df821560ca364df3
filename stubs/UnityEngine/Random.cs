// Stand-in for the engine (UnityEngine): the engine's random numbers. The whole state is the int `seed`,
// so saving and restoring `seed` replays a sequence, as callers rely on.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static int s_State = Environment.TickCount;

        public static int seed { get { return s_State; } set { s_State = value; } }

        // Advances the state by a fixed odd step and mixes it (a SplitMix-style generator on 32 bits).
        private static uint Next()
        {
            unchecked
            {
                s_State += (int)0x9E3779B9;
                uint z = (uint)s_State;
                z = (z ^ (z >> 16)) * 0x85EBCA6B;
                z = (z ^ (z >> 13)) * 0xC2B2AE35;
                return z ^ (z >> 16);
            }
        }

        /// <summary>Between 0 and 1, both included.</summary>
        public static float value { get { return (float)(Next() / (double)uint.MaxValue); } }

        /// <summary>Between min and max, both included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>From min (included) to max (excluded); min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + (long)(Next() % (ulong)((long)max - min)));
            return (int)(min - (long)(Next() % (ulong)((long)min - max)));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = insideUnitSphere;
                    if (v.sqrMagnitude > 1e-6f) return v.normalized;
                }
            }
        }
    }
}
