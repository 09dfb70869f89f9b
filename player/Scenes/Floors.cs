// The dungeon floor scenes (`floor_<location>`) and the tutorial floor (`_tutorial_light`) as the Unity scenes hold them.
using UnityEngine;

public static class FloorScenes
{
    public static void Build(Locations location)
    {
    }

    public static void Tutorial()
    {
    }
}
