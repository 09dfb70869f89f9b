// The start: does the engine host's part (the frame loop and the scene table) and takes typed commands, one a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Scenes.Start();
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name + " (type help for the commands)");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            try { Run(line.Trim()); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        if (!Engine.QuitRequested) Application.Quit();
    }

    // Runs one typed command and prints what it did.
    public static void Run(string line)
    {
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (a[0])
        {
            case "frames":
                int n = a.Length > 1 ? int.Parse(a[1], CultureInfo.InvariantCulture) : 1;
                for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame();
                Console.WriteLine("ran " + n + " frames, time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s, scene " + SceneManager.GetActiveScene().name);
                break;
            case "prefs":
                foreach (string key in a.Length > 1 ? new[] { a[1] } : PlayerPrefs.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray())
                    Console.WriteLine(key + " = " + PlayerPrefs.ValueText(key));
                break;
            case "scene":
                Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ": " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.name)));
                break;
            case "quit":
                Application.Quit();
                Console.WriteLine("quit");
                break;
            case "help":
                Console.WriteLine("frames <n> | prefs [key] | scene | quit");
                break;
            default:
                Console.WriteLine("unknown command: " + a[0] + " (type help)");
                break;
        }
    }
}
