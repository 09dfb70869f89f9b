// The host's part of a Unity scene: for each scene name the code loads, the root objects with their components,
// made as the Unity scene would have them. The table is filled scene by scene.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
    public static readonly Dictionary<string, Action> Table = new Dictionary<string, Action>();

    // Builds the named scene's objects; SceneManager calls it when a scene is loaded.
    public static void Build(string name)
    {
        Action build;
        if (Table.TryGetValue(name, out build)) build();
        else Debug.Log("no scene named " + name + " in the player's scene table");
    }

    // Points the engine at this table and loads the first scene.
    public static void Start(string first = "mainMenu")
    {
        UnityEngine.SceneManagement.SceneManager.Builder = Build;
        UnityEngine.SceneManagement.SceneManager.LoadScene(first);
    }
}
