/*
 * A spike trap that damages a creature or container when it enters the trigger. It can delay the
 * parent animator's start and pick its animation index at random.
 */
using UnityEngine;

public class TrapSpikesTrigger : MonoBehaviour
{
	public bool animator;
	public float customTimeOffset;
	Animator parent;

	public float damage = 1;
    public float customSpeed = 1;

    [Tooltip("-1 - dont use")]
    [Range(-1, 1)]
    public int customType = -1;

	void Start() {
		if (animator) {
			parent = GetComponentInParent<Animator>();
			parent.enabled = false;
			// A customTimeOffset of 0 means a random delay between 0.5 and 2 seconds.
			Invoke("StartParent", customTimeOffset != 0 ? customTimeOffset : UnityEngine.Random.Range(0.5f,2.0f));
		}
	}
	void StartParent() {
		parent.enabled = true;
		// The integer Random.Range excludes its max, so the random index is 0 or 1.
		parent.SetInteger("Index", customType != -1 ? customType : UnityEngine.Random.Range(0, 2));
        parent.speed = customSpeed;
    }

	private void OnTriggerEnter2D(Collider2D coll)
    {

        // Containers take 1 damage whatever the damage field holds.
        if (coll.GetComponent<Creature>())
            coll.GetComponent<Creature>().SetDamage(damage, 1, true, null, false, false);
        else
        if (coll.GetComponent<Container>())
            coll.GetComponent<Container>().SetDamage(1,true);
	}
}
