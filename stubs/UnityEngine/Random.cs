// Stand-in for UnityEngine.Random: a seeded System.Random (fixed seed, so runs repeat; InitState reseeds).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(0);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.OnReset += () => InitState(0);

        public static void InitState(int seed) => rng = new System.Random(seed);

        public static float value => (float)rng.NextDouble();

        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * value;

        public static Quaternion rotation
        {
            get
            {
                float u = value, v = value * 2 * MathF.PI, w = value * 2 * MathF.PI, s = MathF.Sqrt(1 - u), t = MathF.Sqrt(u);
                return new Quaternion(s * MathF.Sin(v), s * MathF.Cos(v), t * MathF.Sin(w), t * MathF.Cos(w));
            }
        }
    }
}
