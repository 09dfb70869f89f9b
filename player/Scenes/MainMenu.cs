// The `mainMenu` scene as the Unity scene holds it.
using UnityEngine;

public static class MainMenuScene
{
    public static void Build()
    {
    }
}
