/*
 * Snaps this object to target every frame; once target is gone, it destroys itself or its whole
 * root, unless destroyWithoutTarget is off.
 */
using UnityEngine;

public class FollowForObject : MonoBehaviour {

	public Transform target;
	Transform myTransform;

	public bool destroyWithoutTarget = true;
	public bool destroyRoot = true;

	void Awake () {
		myTransform = transform;
	}
	
	void Update () {
		if(target == null) {
			if(destroyWithoutTarget)
				Destroy(destroyRoot ? myTransform.root.gameObject : gameObject);
			return;
		}
		myTransform.position = target.position;
	}
}
