// Stand-in for UnityEngine.Random: a seeded System.Random; as in Unity the seed at start is random, unless the environment
// variable GAME_RANDOM_SEED fixes it for a run that must repeat; InitState reseeds.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(Seed());

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.OnReset += () => InitState(Seed());

        static int Seed() => int.TryParse(Environment.GetEnvironmentVariable("GAME_RANDOM_SEED"), out int seed) ? seed : Environment.TickCount;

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
