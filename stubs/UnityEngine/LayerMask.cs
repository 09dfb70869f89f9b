// Stand-in for UnityEngine.LayerMask: a bit mask of layers, with a fixed table of named layers.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        // Unity's built-in layers, then the game's own from 8 up.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "MonNoBody", "Player", "Mobs", "Walls" };

        public static int NameToLayer(string name) => Array.IndexOf(names, name);

        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }
}
