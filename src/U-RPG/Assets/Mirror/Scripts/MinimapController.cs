/*
 * Drives the minimap camera zoom, which is saved as "currentFov", and bounds FollowForCharacter so
 * the view stays within the generated map.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinimapController : MonoBehaviour {
	public FollowForCharacter FFC;
	GenerationManager GenM;
	Camera cam;
	public float minFov = 6f;
	public float maxFov = 14f;
	float currentFov = 11f;
	
	void Start(){
		GenM = FindObjectOfType<GenerationManager>();
		cam = GetComponentInChildren<Camera>();
		currentFov = PlayerPrefs.GetFloat("currentFov", 10);
		UpdateMapBorder();
	}

	void UpdateMapBorder(){
		// Zoom buttons step by 1, and clamping keeps the zoom within 6..14 by default.
		currentFov = Mathf.Clamp(currentFov, minFov, maxFov);
		cam.orthographicSize = currentFov;
		PlayerPrefs.SetFloat("currentFov", currentFov);

		FFC.useBorder = true;
		FFC.minBorder.x = cam.orthographicSize;
		FFC.minBorder.y = cam.orthographicSize;
		// Example: map sizeX 50 at zoom 10 gives a follow range of 10 to 35 on x.
		FFC.maxBorder.x = GenM.GEN.sizeX - cam.orthographicSize * 1.5f;
		FFC.maxBorder.y = GenM.GEN.sizeY - cam.orthographicSize * 1.5f;
	}

	public void ButtonZoomIn() {
		currentFov-=1;
		UpdateMapBorder();
	}

	public void ButtonZoomOut() {
		currentFov+=1;
		UpdateMapBorder();
	}
}
