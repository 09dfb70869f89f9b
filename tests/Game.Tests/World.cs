using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty world with its own save folder.
public static class World
{
    /// <summary>
    /// Tests share this one static world, which is why parallel test runs are turned off.
    /// </summary>
    public static void Reset()
    {
        // A fresh folder per reset keeps one test's saves from reaching another.
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        Engine.Reset();
        // A fixed seed makes random outcomes repeat from run to run.
        UnityEngine.Random.InitState(1);
    }

    // A fresh world with these prefs (key, value pairs: int, float or string), started in the named scene.
    public static void Start(string scene, params object[] prefs)
    {
        Reset();
        // Prefs must come in key, value pairs, and each key must be a string. Any value that is
        // not an int or a float is cast to string, so a double such as 0.5 throws; write 0.5f.
        for (int i = 0; i < prefs.Length; i += 2)
        {
            if (prefs[i + 1] is int n) PlayerPrefs.SetInt((string)prefs[i], n);
            else if (prefs[i + 1] is float f) PlayerPrefs.SetFloat((string)prefs[i], f);
            else PlayerPrefs.SetString((string)prefs[i], (string)prefs[i + 1]);
        }
        Scenes.Start(scene);
        // Two frames let the scene's startup run before the test acts.
        Frames(2);
    }

    // A typed command of the player, as a user gives it; returns what it printed.
    public static string Run(string line)
    {
        return Program.Run(line);
    }

    // A floor with the warrior (English), these prefs on top, after its first second.
    public static void Floor(string scene, params object[] prefs)
    {
        // The test's prefs are set after these defaults, so a repeated key takes the test's value.
        Start(scene, new object[] { "curChar", 0, "bld_war", 1, "lang", 0 }.Concat(prefs).ToArray());
        Frames(60);
    }

    public static GameManager GM => GameManager.Instance;
    public static Character Hero => GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
    public static string Text(string name) => GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }
}
