using UnityEngine;

public class FogOfWarPlayer : MonoBehaviour {

	public Renderer FogOfWarRenderer;
	public int number;
	Vector3 pos;
	// we need to have this code in late update 
	// since all player should move before the renderer update.
	void LateUpdate()
	{
		pos.x = transform.position.x;
		// The 2D y position goes into z; the vector's y is never set and stays zero.
		pos.z = transform.position.y;
		FogOfWarRenderer.sharedMaterial.SetVector("_Player"+number.ToString()+"_Pos", pos);
	}
}
