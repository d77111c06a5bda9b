// Stand-in for Unity's Random (UnityEngine): a seedable generator backed by System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int _seed = Environment.TickCount;
        static System.Random _rng = new System.Random(_seed);

        public static void InitState(int seed) { _seed = seed; _rng = new System.Random(seed); }
        public static int seed { get { return _seed; } set { InitState(value); } }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (float)(_rng.NextInt64(0, (1L << 24) + 1) / (double)(1 << 24));

        /// <summary>Float range: max included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
        /// <summary>Int range: max excluded (min when equal; (max, min] when reversed).</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? _rng.Next(min, max) : min - _rng.Next(0, min - max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = _rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(value);
                return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                double z = value * 2 - 1, a = _rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(1 - z * z);
                return new Vector3((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r), (float)z);
            }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Cbrt(value);
    }
}
