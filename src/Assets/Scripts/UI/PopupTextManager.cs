/*
 * Spawns text labels under this object that rise, fade out and are then destroyed. CreatePopupText
 * builds a Text at the given position and hands it to the Rise coroutine. The "set_popups" pref,
 * read in Awake, turns popups off when it is not 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupTextManager : MonoBehaviour
{
    public bool showPopup = true;
    public float riseSpeed = 60f;
    public float lifeTime = 1f;

    void Awake()
    {
        showPopup = PlayerPrefs.GetInt("set_popups", 1) == 1;
    }

    public void CreatePopupText(Vector3 screenPos, string text, Color color, float scale = 1)
    {
        if (!showPopup)
            return;
        Text popup = new GameObject("PopupText").AddComponent<Text>();
        popup.transform.SetParent(transform);
        popup.transform.position = screenPos;
        popup.transform.localScale = Vector3.one * scale;
        popup.text = text;
        popup.color = color;
        StartCoroutine(Rise(popup));
    }

    IEnumerator Rise(Text popup)
    {
        Color color = popup.color;
        // Alpha falls linearly from its starting value over lifeTime seconds. With lifeTime 1,
        // alpha is halved at 0.5 s.
        for (float time = 0; time < lifeTime; time += Time.deltaTime)
        {
            popup.transform.position += Vector3.up * riseSpeed * Time.deltaTime;
            popup.color = new Color(color.r, color.g, color.b, color.a * (1 - time / lifeTime));
            yield return null;
        }
        Destroy(popup.gameObject);
    }
}
