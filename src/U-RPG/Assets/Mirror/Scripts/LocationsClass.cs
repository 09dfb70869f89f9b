/*
 * Describes one selectable location. Its name and description come from localization keys built
 * from the Locations enum, and Opened and Price are derived from PlayerPrefs flags. Init prepares
 * the entry's UI: it creates the record label and localizes the child texts, so a record can only
 * show after Init runs.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class LocationsClass : MonoBehaviour {
    public Locations location;
    public Sprite icon;
    public int pricePercents;
    public bool Endless;
    public bool BossArena;

    public string bossCustomString;

    public Image iconImage;
    public Transform textRoot;
    public GameObject textObj;

    Text myText;
    public string Name {
        get {
            return LanguageManager.Instance.GetTextValue("locations_" + location.ToString());
        }
    }
    public string Description {
        get {
            return LanguageManager.Instance.GetTextValue("locations_dsc_" + location.ToString());
        }
    }

    /// <summary>
    /// With PlayerPrefs "Ultimate" set to 1 the discount is dropped, so Price falls through to its
    /// no-discount text.
    /// </summary>
    public void Init() {
        if(PlayerPrefs.GetInt("Ultimate") == 1) {
            pricePercents = 0;
        }
        if(Opened) {
            if(Endless || BossArena) {
                // The label is spawned under this object to copy the template's local offset, then
                // moved to textRoot; SetParent keeps its world position.
                myText = Instantiate(textObj, transform).GetComponent<Text>();
                myText.transform.localPosition = textObj.transform.localPosition;
                myText.transform.SetParent(textRoot);
                if(BossArena)
                    print(bossCustomString + ": " + PlayerPrefs.GetInt(bossCustomString));
                // GetInt returns 0 for an unsaved record, so 0 means no record and the label stays
                // empty; Endless is checked before BossArena.
                if(Endless && PlayerPrefs.GetInt(location.ToString() + "Endless") != 0) {
                    myText.text = PlayerPrefs.GetInt(location.ToString() + "Endless").ToString();
                } else if(BossArena && PlayerPrefs.GetInt(bossCustomString) != 0) {
                    myText.text = PlayerPrefs.GetInt(bossCustomString).ToString();
                } else myText.text = string.Empty;
            }
        }

        // Any child Text whose GameObject name is a localization key gets that key's translation.
        Text[] theseTexts = GetComponentsInChildren<Text>();
        foreach(Text txt in theseTexts) {
            if(LanguageManager.Instance.HasKey(txt.name)) {
                txt.text = LanguageManager.Instance.GetTextValue(txt.name);
            }
        }
    }

    public string Price {
        get {
            if(Endless)
                return LanguageManager.Instance.GetTextValue("ui_Endless");
            // For example pricePercents 25 gives "-25% " followed by the localized coins word.
            if(pricePercents > 0) {
                return "-" + pricePercents + "% " + LanguageManager.Instance.GetTextValue("ui_coins");
            } else {
                if(PlayerPrefs.GetInt("Ultimate") == 1 && !BossArena)
                    return LanguageManager.Instance.GetTextValue("ui_justDungeon");
                else
                    return string.Empty;
            }
        }
    }
    public bool Opened {
        get {
            if(Endless)
                return PlayerPrefs.GetInt(location.ToString() + "Endless") >= 1;
            else
                return PlayerPrefs.GetInt(location.ToString()) >= 1;
        }
    }
}
