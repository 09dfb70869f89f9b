/*
 * Holds a usable item slot's UI references and, each frame, looks up a Character until one is
 * found.
 */
using UnityEngine;
using UnityEngine.UI;

public class UsableSlot : MonoBehaviour {
    public Image icon;
    public Image cd;
    public Text countText;

    public Button SlotBtn;
    float curCD;

    ItemUsable curItem;
    Character character;

    private void Update() {
        if(!character)
            character = FindObjectOfType<Character>();
    }
}
