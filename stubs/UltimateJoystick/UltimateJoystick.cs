// Stand-in for the Ultimate Joystick asset (with the game's own settingsMod/stickRun/run fields).
// There is no touch screen: the host or a test sets horizontal, vertical and run.
using UnityEngine;

public class UltimateJoystick : MonoBehaviour
{
    public string joystickName;
    public bool dynamicPositioning, settingsMod, stickRun, run;
    public float radiusModifier, horizontal, vertical;

    public static UltimateJoystick GetUltimateJoystick(string name)
    {
        foreach (UltimateJoystick j in FindObjectsOfType<UltimateJoystick>())
            if (j.joystickName == name) return j;
        return null;
    }

    public float GetHorizontalAxis() => horizontal;
    public float GetVerticalAxis() => vertical;

    // Lays the joystick out on the screen; there is no screen to lay it out on.
    public void UpdatePositioning() { }
}
