/*
 * Each physics step, once the player is within 2 units (squared distance under 4), moves the
 * parent toward the player by the offset scaled by the step time.
 */
using UnityEngine;

public class MoveToPlayer : MonoBehaviour {

    float distance;
    Transform target;

    void FixedUpdate() {
        if(!target && FindObjectOfType<PlayerController>())
            target = FindObjectOfType<PlayerController>().transform;
        if(!target)
            return;
        distance = (target.transform.position - transform.position).sqrMagnitude;
        if(distance < 4)
            transform.parent.Translate((target.transform.position - transform.position) * Time.deltaTime);
    }
}
