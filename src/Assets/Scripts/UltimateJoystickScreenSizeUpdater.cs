/*
 * Repositions every UltimateJoystick in the scene once the frame ends, whenever this UI element's
 * rect changes size.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class UltimateJoystickScreenSizeUpdater : UIBehaviour
{
    protected override void OnRectTransformDimensionsChange ()
    {
        // Each resize starts a separate coroutine, so several changes in one frame trigger several
        // passes.
        StartCoroutine ("YieldPositioning");
    }

    IEnumerator YieldPositioning ()
    {
        yield return new WaitForEndOfFrame ();

        UltimateJoystick[] allJoysticks = ((UltimateJoystick[])GameObject.FindObjectsOfType (typeof(UltimateJoystick)));
        for (int i = 0; i < allJoysticks.Length; i++) {
            allJoysticks [i].UpdatePositioning ();
        }
    }
}
