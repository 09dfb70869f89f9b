// The `characters` scene as the Unity scene holds it.
using UnityEngine;

public static class CharactersScene
{
    public static void Build()
    {
    }
}
