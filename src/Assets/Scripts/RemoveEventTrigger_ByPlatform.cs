/*
 * Removes the object's EventTrigger component, if it has one, each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RemoveEventTrigger_ByPlatform : MonoBehaviour {
    void OnEnable () {
        if (GetComponent<EventTrigger>()) {
            Destroy(GetComponent<EventTrigger>());
        }
    }
}
