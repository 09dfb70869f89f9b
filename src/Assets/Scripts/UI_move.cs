/*
 * Lets the player drag a UI element while moveUI is on and remembers its position in PlayerPrefs
 * under id + "_x" and id + "_y". Positions are stored in 1280×800 reference units and scaled by
 * the screen resolution when applied, so a saved layout follows resolution changes. OnEnable
 * restores the saved or default position, Reset returns to the default and saves it, and OnDrag
 * clamps and saves each move.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_move : MonoBehaviour, IDragHandler {
    public Vector2 defaultPosition;
    public Vector2 clampPositionMin;
    public Vector2 clampPositionMax;
    public bool moveUI;
    public string id = "butt_";
    void OnEnable () {
		Debug.Log ("" + id + " pos: " + Screen.currentResolution.width * defaultPosition.x + ", " + Screen.currentResolution.height * defaultPosition.y + "(res: " + Screen.currentResolution + ")");
        // A default x of 640 at a width of 1920 gives 1920 * 640 / 1280 = 960 pixels.
        GetComponent<RectTransform> ().position = new Vector2 (Screen.currentResolution.width * PlayerPrefs.GetFloat (id + "_x", defaultPosition.x) / 1280,
            Screen.currentResolution.height * PlayerPrefs.GetFloat (id + "_y", defaultPosition.y) / 800);
    }
	public void Reset()
	{
		GetComponent<RectTransform> ().position = new Vector2 (Screen.currentResolution.width * defaultPosition.x / 1280,
			Screen.currentResolution.height * defaultPosition.y / 800);

		// Saved back in reference units, the same form OnEnable reads.
		PlayerPrefs.SetFloat (id + "_x", GetComponent<RectTransform> ().position.x / Screen.currentResolution.width * 1280);
		PlayerPrefs.SetFloat (id + "_y", GetComponent<RectTransform> ().position.y / Screen.currentResolution.height * 800);

			Debug.Log ("" + id + " pos: " + Screen.currentResolution.width * defaultPosition.x + ", " + Screen.currentResolution.height * defaultPosition.y + "(res: " + Screen.currentResolution + ")");
	}


    public virtual void OnDrag(PointerEventData eventData) {
        if (moveUI) {
            // The clamp bounds are also in reference units, scaled the same way as the stored
            // position.
            GetComponent<RectTransform> ().position = new Vector2 (Mathf.Clamp (eventData.position.x, clampPositionMin.x * Screen.currentResolution.width / 1280, clampPositionMax.x * Screen.currentResolution.width / 1280),
                Mathf.Clamp (eventData.position.y, clampPositionMin.y * Screen.currentResolution.height / 800, clampPositionMax.y * Screen.currentResolution.height / 800));
			Debug.Log ("New " + id + " pos: " + GetComponent<RectTransform> ().position.x / Screen.currentResolution.width + ", " + GetComponent<RectTransform> ().position.y / Screen.currentResolution.height + "(res: " + Screen.currentResolution + ")");
			PlayerPrefs.SetFloat(id + "_x", GetComponent<RectTransform>().position.x / Screen.currentResolution.width * 1280);
			PlayerPrefs.SetFloat(id + "_y", GetComponent<RectTransform>().position.y / Screen.currentResolution.height * 800);
        }
    }
}
