/*
 * Tracks whether any camera is rendering this object, read by UIArrowToTarget.
 */
using UnityEngine;

public class Stairs : MonoBehaviour {
    public bool visible = false;

    private void OnBecameVisible() {
        visible = true;
    }

    private void OnBecameInvisible() {
        visible = false;
    }
}
