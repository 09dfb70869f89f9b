/*
 * Shows a creature's level and icon, and fills hp_bar and mp_bar each physics step from its HP and
 * ST ratios.
 */
using UnityEngine;
using UnityEngine.UI;

public class PetUI_stats : MonoBehaviour {
    public Image icon;
    public Image hp_bar;
    public Image mp_bar;
    public Text lvl;
    public Creature creature;
    public void SetCreature(Creature c, Sprite sprite) {
        creature = c;
        lvl.text = c.lvl.ToString();
        // A null sprite disables the icon.
        if (sprite != null) {
            icon.sprite = sprite;
        } else {
            icon.enabled = false;
        }
    }

    void FixedUpdate () {
        if (creature != null) {
            // Fill is current divided by maximum, so 30 of 120 gives 0.25.
            hp_bar.fillAmount = creature.HP_cur / creature.HP_max;
            mp_bar.fillAmount = creature.ST_cur / creature.ST_max;
        }
    }
}
