// Stand-in for UnityEngine's Random: System.Random behind Unity's static random API.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The global random source. Seeded from the clock until InitState gives it a seed, after
    /// which the sequence is repeatable.
    /// </summary>
    public static class Random
    {
        private static System.Random rng = new System.Random(unchecked((int)DateTime.Now.Ticks));

        /// <summary>Restarts the sequence from seed.</summary>
        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        /// <summary>An integer in [min, max) (min when max equals min).</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
            {
                return rng.Next(minInclusive, maxExclusive);
            }
            if (maxExclusive == minInclusive)
            {
                return minInclusive;
            }
            // Reversed bounds give a value in (max, min], as Unity does.
            return minInclusive - rng.Next(0, minInclusive - maxExclusive);
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        /// <summary>A random point inside a sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }

        /// <summary>A random point on the surface of a sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = insideUnitSphere;
                    float m = v.magnitude;
                    if (m > 1e-4f)
                    {
                        return v / m;
                    }
                }
            }
        }
    }
}
