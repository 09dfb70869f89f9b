// The host's part of a Unity scene: for each scene name the code loads, the root objects with their components,
// made as the Unity scene would have them (player/Scenes/*.cs), then the references it leaves empty filled (Kit.Fill).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Keys are the names passed to LoadScene; the floor entries are added by the static
    /// constructor.
    /// </summary>
    public static readonly Dictionary<string, Action> Table = new Dictionary<string, Action>
    {
        { "mainMenu", MainMenuScene.Build },
        { Fading.loadingScene, LoadingScene.Build },
        { "base", BaseScene.Build },
        { "characters", CharactersScene.Build },
        { "world", WorldScene.Build },
        { "_tutorial_light", FloorScenes.Tutorial },
    };

    static Scenes()
    {
        // Each foreach pass has its own l, so every floor_ entry builds its own location.
        foreach (Locations l in Enum.GetValues(typeof(Locations)))
            Table["floor_" + l] = () => FloorScenes.Build(l);
    }

    // Builds the named scene's objects; SceneManager calls it when a scene is loaded.
    public static void Build(string name)
    {
        Action build;
        if (!Table.TryGetValue(name, out build))
        {
            Debug.LogError("no scene named " + name + " in the player's scene table");
            return;
        }
        build();
        // Runs after the build, so Fill sees every object the build made.
        Kit.Fill();
    }

    // Points the engine at this table and loads the first scene.
    public static void Start(string first = "mainMenu")
    {
        // Set before LoadScene, which calls it.
        UnityEngine.SceneManagement.SceneManager.Builder = Build;
        UnityEngine.SceneManagement.SceneManager.LoadScene(first);
    }
}
