// Parts that several scenes hold: the settings panel (SettingsManager) and the key binding (KeyBinding, its screen).
using UnityEngine;

public static class Shared
{
    // The settings panel with its tabs and widgets, under a canvas.
    public static SettingsManager Settings(Transform canvas)
    {
        return null;
    }

    // The KeyBinding object with its default keys.
    public static KeyBinding KeyBinding(Transform parent = null)
    {
        return null;
    }
}
