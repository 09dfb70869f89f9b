using UnityEngine;

public class MoveToPlayer : MonoBehaviour {

    float distance;
    Transform target;

    void FixedUpdate() {
        if(!target)
            target = FindObjectOfType<PlayerController>().transform;
        distance = (target.transform.position - transform.position).sqrMagnitude;
        if(distance < 4)
            transform.parent.Translate((target.transform.position - transform.position) * Time.deltaTime);
    }
}
