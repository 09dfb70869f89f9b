// Stand-in for UnityEngine.Application, Screen and SystemInfo: an Android phone of 1280x800.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        // The folder exists, as on a device.
        public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("GAME_DATA_PATH") is string p && p != ""
            ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dungeon-crawler")).FullName;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Only stored; unlike Unity, nothing paces frames by this value.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>
        /// Only logs the address; Unity opens it outside the game.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
            runInBackground = false;
            Screen.SetResolution(1280, 800, true);
        }
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => $"{width} x {height} @ 60Hz";
    }

    public static class Screen
    {
        public static Resolution currentResolution { get; private set; } = new Resolution { width = 1280, height = 800 };
        public static bool fullScreen { get; set; } = true;
        public static int width => currentResolution.width;
        public static int height => currentResolution.height;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => "Android OS 10 / API-29";
    }
}
