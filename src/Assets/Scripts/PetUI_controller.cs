/*
 * Shows and upgrades the stats of the current character's pet, keeping every stat level and the
 * character's point pool in PlayerPrefs. CheckMyPet finds the pet in PetsDB that matches the saved
 * pet string and passes it to SelectPet. SelectPet fills the panel and then calls CheckUPD, which
 * enables only the upgrade buttons the player can afford. Upd and ResetCurrentPet change the saved
 * levels and points, redraw through SelectPet, and tell ChoseCharsManager to refresh its point
 * display. Each per-stat key is built from the pet enum name, the curChar index and a suffix such
 * as _hp.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class PetUI_controller : MonoBehaviour {
    /// <summary>
    /// Index 0, 1 and 2 of every array below, and the Upd index, follow this order: health, damage,
    /// speed.
    /// </summary>
    public enum Stats{
        hp,
        dmg,
        spd
    }
    public Image icon;
    public Text[] stats_value;
    public Text[] stats_percent;
    public Text[] stats_price;
    public Text[] stats_plus;
    public Slider[] stats_slider;
    public Text lvl;
    public Text Title;
    public Button[] upd_buttons;
    /// <summary>
    /// Selected pet; its enum name starts every per-stat PlayerPrefs key, so SelectPet must set it
    /// before Upd, CheckUPD or ResetCurrentPet run.
    /// </summary>
    PetsDB.Pets curPet;
    int _curPoints;
    /// <summary>
    /// Compares the saved pet string for the current character with each pet's creatureID followed
    /// by the same character index. The first match is selected; if nothing matches, or there is no
    /// PetsDB instance, the panel is cleared.
    /// </summary>
    public void CheckMyPet () {
        if (PetsDB.Instance) {
            for (int i = 0; i < PetsDB.Instance.AllPets.Length; i++) {
                if (string.Equals (PlayerPrefs.GetString ("pet" + PlayerPrefs.GetInt ("curChar")), PetsDB.Instance.AllPets [i].GetComponent<Mob> ().creatureID + "" + PlayerPrefs.GetInt ("curChar"))) {
                    SelectPet ((PetsDB.Pets)i, PlayerPrefs.GetInt ("curPoints" + FindObjectOfType<ChoseCharsManager> ().classIndex));
                    return;
                }
            }
        }
        SelectPet ();
    }
    /// <summary>
    /// Empty state: hides the stats block (two levels above the first value text) and blanks the
    /// icon, level and title.
    /// </summary>
    public void SelectPet() {
        icon.color = Color.clear;
        stats_value[0].transform.parent.parent.gameObject.SetActive(false);
        lvl.text = string.Empty;


        Title.text = string.Empty;
    }

    public void ResetCurrentPet() {
        // Each stat's refund is the sum 1 + 2 + ... + level, which is the total Upd charged to
        // reach that level; for level 3 the loop adds 3, 2 and 1, returning 6 points.
        if (PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp") > 0) {
            for (int i = PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp"); i > 0; i--) {
                PlayerPrefs.SetInt("curPoints" + PlayerPrefs.GetInt("curChar"),
                    PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")) + i);
            }

            PlayerPrefs.SetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp", 0);
        }
        if (PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg") > 0) {
            for (int i = PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg"); i > 0; i--) {
                PlayerPrefs.SetInt("curPoints" + PlayerPrefs.GetInt("curChar"),
                    PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")) + i);
            }
            PlayerPrefs.SetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg", 0);
        }
        if (PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd") > 0) {
            for (int i = PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd"); i > 0; i--) {
                PlayerPrefs.SetInt("curPoints" + PlayerPrefs.GetInt("curChar"),
                    PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")) + i);
            }
            PlayerPrefs.SetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd", 0);
        }

        // Redraws with the refunded pool, then lets ChoseCharsManager show the new point count.
        SelectPet(curPet, PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")));

        FindObjectOfType<ChoseCharsManager>().UpdateSkillPoints();
    }

    public void SelectPet (PetsDB.Pets pet, int curPoints) {
        curPet = pet;
        _curPoints = curPoints;
        stats_value [0].transform.parent.parent.gameObject.SetActive (true);
        // Base values come from the pet prefab loaded through PetsDB; the saved levels appear only
        // in the bonus texts and sliders below.
        Mob mob_pet = PetsDB.Instance.LoadPet(pet, false).GetComponent<Mob> ();
        icon.color = Color.white;
        icon.sprite = mob_pet.icon;
        lvl.text = mob_pet.lvl.ToString ();
        Title.text = LanguageManager.Instance.GetTextValue ("mobName_" + pet);
        stats_value [0].text = LanguageManager.Instance.GetTextValue ("skillUI_hp0") + ": " + (mob_pet.HP_max).ToString("F1");

        stats_value [1].text = LanguageManager.Instance.GetTextValue ("itemStats_weaponDamage") + ": " + (mob_pet.attackDamage).ToString("F2");

        stats_value [2].text = LanguageManager.Instance.GetTextValue ("skillUI_AtckSpd") + ": " + (mob_pet.GetComponent<AIController> ().animSpeed * 100).ToString ("F1") + "%";

        // The bonus per level is 7% for health, 12% for damage and 1% for speed, so health level 3
        // shows +21%.
        stats_percent[0].text = "+"+(PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp")*7).ToString()+"%";
        stats_percent[1].text = "+"+(PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg")*12).ToString()+"%";
        stats_percent[2].text = "+"+PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd").ToString()+"%";

        stats_slider[0].value = PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp");
        stats_slider[1].value = PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg");
        stats_slider[2].value = PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd");

        Debug.Log("HP STRING: " + pet + PlayerPrefs.GetInt("curChar") + "_hp");
        Debug.Log("HP VALUE: " + PlayerPrefs.GetInt(pet + "" + PlayerPrefs.GetInt("curChar") + "_hp").ToString());

        // The price of the next level is the current level plus one, which is the amount Upd
        // deducts.
        stats_price[0].text = (PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp")+1).ToString();
        stats_price[1].text = (PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg")+1).ToString();
        stats_price[2].text = (PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd")+1).ToString();

        print(curPet);
        CheckUPD();
    }

    public void CheckUPD() {
        // A button is enabled when the points cover the next level's price and the three levels
        // together, plus this one, stay under 50. With levels summing to 48 one more is allowed,
        // and at 49 none, so the combined cap is 49.
        upd_buttons [0].interactable = PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp") + 1 <= PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")) &&
            1 + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp") + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg") + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd") < 50;
        stats_plus [0].text = upd_buttons[0].interactable ? "+" : string.Empty;
        upd_buttons [1].interactable = PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg") + 1 <= PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")) &&
            1 + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp") + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg") + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd") < 50;
        stats_plus [1].text = upd_buttons[1].interactable ? "+" : string.Empty;
        upd_buttons [2].interactable = PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd") + 1 <= PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")) &&
            1 + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp") + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg") + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd") < 50;
        stats_plus [2].text = upd_buttons[2].interactable ? "+" : string.Empty;
    }

    /// <summary>
    /// Raises the stat chosen by index (0 health, 1 damage, 2 speed) by one, then subtracts the new
    /// level from the point pool. Raising first makes the charge equal the price shown: level 2
    /// with 5 points becomes level 3 with 2 points. Any other index changes nothing but still
    /// redraws.
    /// </summary>
    public void Upd (int index)
    {
        print(curPet);
        if (index == 0) {
            print("curPoints: " + PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")));
            print("hp price: " + curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp");
            print("value before: " + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp"));
            PlayerPrefs.SetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp", PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp") + 1);

            PlayerPrefs.SetInt("curPoints" + PlayerPrefs.GetInt("curChar"),
                PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")) - PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp"));
            print("value after: " + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_hp"));
        } else if (index == 1) {
            print("dmg lvl: " + PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg"));
            PlayerPrefs.SetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg", PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg") + 1);
            PlayerPrefs.SetInt("curPoints" + PlayerPrefs.GetInt("curChar"),
                PlayerPrefs.GetInt("curPoints" + FindObjectOfType<ChoseCharsManager>().classIndex) - PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_dmg"));
        } else if (index == 2) {
            PlayerPrefs.SetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd", PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd") + 1);
            PlayerPrefs.SetInt("curPoints" + PlayerPrefs.GetInt("curChar"),
                PlayerPrefs.GetInt("curPoints" + FindObjectOfType<ChoseCharsManager>().classIndex) - PlayerPrefs.GetInt(curPet + "" + PlayerPrefs.GetInt("curChar") + "_spd"));
        }
        // SelectPet re-reads the saved values, so the labels, sliders and buttons reflect the new
        // level.
        SelectPet(curPet,PlayerPrefs.GetInt("curPoints" + PlayerPrefs.GetInt("curChar")));

        FindObjectOfType<ChoseCharsManager>().UpdateSkillPoints();
    }
}
