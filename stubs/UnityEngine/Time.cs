// Stand-in for UnityEngine.Time: one frame is 1/60 s of real time and timeScale/60 s of game time.
namespace UnityEngine
{
    public static class Time
    {
        internal static double now, real; // game time and real time since the start

        public static float timeScale { get; set; } = 1;
        public static float time => (float)now;
        public static float deltaTime => timeScale / 60f;
        public static float unscaledDeltaTime => 1 / 60f;
        /// <summary>
        /// Starts at 1/60 here, unlike Unity's 0.02.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 1 / 60f;

        internal static void Advance() { now += timeScale / 60.0; real += 1 / 60.0; }
        internal static void Reset() { now = real = 0; timeScale = 1; fixedDeltaTime = 1 / 60f; }
    }
}
