/*
 * Each frame moves this object onto the first PlayerController found, optionally clamped per axis
 * to minBorder..maxBorder, and waits while no player exists.
 */
using UnityEngine;

public class FollowForCharacter : MonoBehaviour {

	public bool useBorder;
	public Vector2 minBorder;
	public Vector2 maxBorder;

	Transform target;

	Vector2 targetPos;

	void Update () {
		if(!target && FindObjectOfType<PlayerController>())
			target = FindObjectOfType<PlayerController>().transform;
		if(target == null)
			return;
		targetPos = target.position;
		if(useBorder)
		{
			targetPos.x = Mathf.Clamp(targetPos.x, minBorder.x, maxBorder.x);
			targetPos.y = Mathf.Clamp(targetPos.y, minBorder.y, maxBorder.y);
		}
		// Assigning the Vector2 back sets z to 0.
		transform.position = targetPos;
	}

}
