// The `base` scene as the Unity scene holds it.
using UnityEngine;

public static class BaseScene
{
    public static void Build()
    {
    }
}
