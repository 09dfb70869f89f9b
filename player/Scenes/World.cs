// The `world` scene as the Unity scene holds it.
using UnityEngine;

public static class WorldScene
{
    public static void Build()
    {
    }
}
