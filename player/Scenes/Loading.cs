// The `loading` scene as the Unity scene holds it.
using UnityEngine;

public static class LoadingScene
{
    public static void Build()
    {
    }
}
