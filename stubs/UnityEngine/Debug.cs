// Stand-in for UnityEngine.Debug: each log is one line to Debug.Sink (standard output unless the host sets it).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static Action<string> Sink = Console.WriteLine;

        public static void Log(object message) => Sink?.Invoke(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Log("Warning: " + message);
        public static void LogError(object message) => Log("Error: " + message);

        public static void LogException(Exception e)
        {
            string at = e.StackTrace?.Split('\n')[0].Trim();
            Log($"{e.GetType().Name}: {e.Message}" + (at == null ? "" : $" ({at})"));
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
    }
}
