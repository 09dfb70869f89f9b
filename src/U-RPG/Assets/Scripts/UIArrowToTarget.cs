/*
 * Points an arrow from the player toward a target set by ChangeTarget or, until one is set, toward
 * the Stairs. Start needs a Stairs, a PlayerController and a child SpriteRenderer in the scene.
 */
using UnityEngine;


public class UIArrowToTarget : MonoBehaviour {
    private Stairs stairs;
    private Transform characterTransform;
    private GameObject image;

    public bool notStairs = false;
    Transform target;

    void Start() {
        stairs = FindObjectOfType<Stairs>();
        characterTransform = FindObjectOfType<PlayerController>().transform;
        image = GetComponentInChildren<SpriteRenderer>().gameObject;
    }

    /// <summary>
    /// Once this is called, the arrow stops pointing at the stairs; if the target is later
    /// destroyed, the image is just hidden.
    /// </summary>
    public void ChangeTarget(Transform target) {
        this.target = target;
        notStairs = true;
    }

    void Update() {
        if(notStairs && target) {
            transform.position = characterTransform.position;
            // Hidden within about 1.22 units (squared distance 1.5) of the target.
            image.SetActive(target && (transform.position-target.position).sqrMagnitude > 1.5f);
            if(!image.activeInHierarchy)
                return;
            Vector3 vectorToTarget = target.position - transform.position;
            // Example: a target 3 up and 3 right gives atan2 = 45 degrees about z.
            float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        } else if(!notStairs && !stairs.visible) {
            transform.position = characterTransform.position;
            Vector3 vectorToTarget = stairs.transform.position - transform.position;
            float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            if(!image.activeInHierarchy)
                image.SetActive(true);
        } else if(image.activeInHierarchy) {
            image.SetActive(false);
        }
    }
}
