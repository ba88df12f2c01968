// Stand-in for the game engine's Random (UnityEngine): a System.Random with a fixed seed, so that
// runs are repeatable. Range(float, float) includes both ends, Range(int, int) excludes the max.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private const int FixedSeed = 12345;
        private static readonly System.Random s_random = new System.Random(FixedSeed);

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (float)(s_random.Next() / (double)(int.MaxValue - 1)); }
        }

        /// <summary>A number in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An integer in [min, max): the max is excluded; min when min == max.</summary>
        public static int Range(int min, int max)
        {
            if (max > min) return (int)(min + (long)(s_random.NextDouble() * ((long)max - min)));
            if (max == min) return min;
            // Reversed bounds: a value in (max, min], as the engine's formula gives.
            return (int)(min - (long)(s_random.NextDouble() * ((long)min - max)));
        }

        /// <summary>A random point on the sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                double z = s_random.NextDouble() * 2.0 - 1.0;
                double phi = s_random.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(phi)), (float)(r * Math.Sin(phi)), (float)z);
            }
        }
    }
}
