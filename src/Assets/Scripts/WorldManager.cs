/*
 * Drives the world map screen. Awake may redirect to the catacombs floor, clears the endless flag,
 * localizes the scene's texts and restores the last location from PlayerPrefs. It then shows the
 * opened locations, picks a details tab and fills the details panel. Update sends Escape and
 * gamepad buttons to whichever layer is open: the cost warning, the help box or the map. Starting
 * goes through ButContinue, sometimes after a warning about the fee; ButContinue saves the
 * location, charges the fee for non-endless locations and loads the floor scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using SmartLocalization;

public class WorldManager : MonoBehaviour {

    public bool skipIfCatacombsOnly = false;
	public LocationsClass[] locationsList;
	public int locationIndex = 0;

	[Header("UI")]
	public GameObject 			WarningGo;
	public GameObject 			TutorialWarning;
	public GameObject			TutButton;
	public Text 				locationsCounter;
	public Image[]				worldButtons;
	[Space(5)]
	public Image 				Icon;
	public Text 				locationTitle;
	public Text 				locationDesc;
	public Text 				locationPrice;
	[Space(5)]
	public Image 				Icon2;
	public Text 				locationTitle2;
	[Space(5)]
	public Text 				maxCoins;
	public Text 				maxGems;

	[Header("Gamepad")]
	public Scrollbar VerticalMap;
	
	[Header("Audio")]
	public AudioClip 			ClickSFX;
	SFXController 				SFX;

	int openedCount;

	//=== Common Awake =====================
	void Awake () {
		// Until the catacombs boss or crypt endless flag is set, the map is skipped for the
		// catacombs floor. The rest of Awake still runs this frame, because LoadScene does not
		// stop execution.
		if (skipIfCatacombsOnly && PlayerPrefs.GetInt("catacombsBoss") == 0 && PlayerPrefs.GetInt("cryptEndless") == 0) {
			SceneManager.LoadScene("floor_catacombs");
		}
		
		// Cleared on every map visit, so endless mode is on only when ButContinue picks an endless
		// location.
		PlayerPrefs.SetInt("Endless", 0);
		UpdateTranslation();

		// The stored index must lie within locationsList, since it is used directly as an array
		// index below.
		locationIndex = PlayerPrefs.GetInt("CurLocation");
		
		// UpdateWorld must run before the counter text is built, because it fills openedCount.
		UpdateWorld();
		// Tab 2 opens only for an endless location with at least 5 floors stored under its name
		// plus "Endless" and with Ultimate set to 1.
		if (locationsList[locationIndex].Endless && PlayerPrefs.GetInt(locationsList[locationIndex].location.ToString()+"Endless") >= 5 && PlayerPrefs.GetInt("Ultimate") == 1) {
			FindObjectOfType<WorldMap_Tabs>().SelectTab(2);
		} else {
			FindObjectOfType<WorldMap_Tabs>().SelectTab(0);
		}
		DrawDetails();

		WarningGo.SetActive(false);
		SFX = FindObjectOfType<SFXController>();
		TutButton.SetActive(false);
		TutorialWarning.SetActive(false);
		// The total leaves out the last button, matching UpdateWorld, which never counts the last
		// location; 6 buttons read "... out of 5".
		locationsCounter.text = LanguageManager.Instance.GetTextValue("ui_locationsAll") + " " + openedCount + " " + LanguageManager.Instance.GetTextValue("_outOf") + " " + (worldButtons.Length-1);
	}

	//=== Common Update ====================
	void Update() {
		// Only one layer takes input per frame: the warning first, then the help text box, then
		// the map.
		if (WarningGo.activeInHierarchy) {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				ButBackWarning();
			}

			//=== Gamepad Controls ======
			if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str) && GameObject.Find("ButtonCancel").GetComponent<Button>().interactable) {
				if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD) {
					ButBackWarning();
				}
			}
			
			if (KeyBinding.GetButtonDown((int)AllButtons.Confirm) && GameObject.Find("ButtonContinue").GetComponent<Button>().interactable) {
				ButContinue();
			}
		} else if (Help.Instance.TextBox.activeInHierarchy) {
			if (Input.GetKeyDown(KeyCode.Escape) || KeyBinding.GetButtonDown((int)AllButtons.Attack_Str) && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD) {
				Help.Instance.HelpClose();
			}
		} else {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				ButBack();
			}
			//=== Gamepad Controls ======
			if (Input.GetKeyDown(KeyCode.Escape) || KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true) && GameObject.Find("ButtonBack").GetComponent<Button>().interactable && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD) {
				ButBack();
			}
			
			// Pause on a gamepad starts the game only while ButtonNext is interactable, and
			// ButContinue turns that off.
			if (KeyBinding.GetButtonDown((int)AllButtons.Pause, true) && GameObject.Find("ButtonNext").GetComponent<Button>().interactable) {
				if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD) {
					ButStartGame();
				}
			}
		}
	}

	public void GamepadSelectLocation(float yPos) {
		StopAllCoroutines();
		// Stopping earlier coroutines keeps two scroll animations from fighting. yPos is divided
		// by 10, so 7 targets scrollbar value 0.7.
		StartCoroutine(VerticalLerp(yPos/10f));
	}

	System.Collections.IEnumerator VerticalLerp(float yPos) {
		// Each frame closes 5·deltaTime of the remaining gap. The loop stops within 0.001 of the
		// target clamped to 0..1.
		while (Mathf.Abs(VerticalMap.value - Mathf.Clamp01(yPos)) > 0.001f) {
			VerticalMap.value = Mathf.Lerp(VerticalMap.value, yPos, Time.deltaTime*5);
			yield return new WaitForEndOfFrame();
		}
	}

	void DrawDetails() {
		// Текст
		maxCoins.text = PlayerPrefs.GetInt("money") < 10 ? PlayerPrefs.GetInt("money").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("money"));
		maxGems.text = PlayerPrefs.GetInt("gems") < 10 ? PlayerPrefs.GetInt("gems").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("gems"));
		
		Icon.sprite = locationsList[locationIndex].icon;
		locationTitle.text = locationsList[locationIndex].Name;
		locationDesc.text = locationsList[locationIndex].Description;
		locationPrice.text = locationsList[locationIndex].Price;
		
		Icon2.sprite = locationsList[locationIndex].icon;
		// The second title appends the floors-cleared count stored under the location name plus
		// "Endless".
		locationTitle2.text = locationsList[locationIndex].Name + "\n(" + LanguageManager.Instance.GetTextValue("ui_floorsCleaned") + ": " + PlayerPrefs.GetInt(locationsList[locationIndex].location.ToString()+"Endless") + ")";

		// Gamepad
		FindObjectOfType<EventSystem>().SetSelectedGameObject(locationsList[locationIndex].gameObject);
	}

	void UpdateWorld() {
		for (int i = 0; i < locationsList.Length; i++) {
			locationsList[i].Init();
			if (locationsList[i].Opened) {
				CreateChildImage(worldButtons[i].transform, locationsList[i].icon);
				// The last location is shown when opened but never counted, keeping openedCount in
				// line with the total in Awake.
				if (i < locationsList.Length-1) {
					openedCount++;
				}
			} else {
				// Locked locations hide both their icon image and their world button.
				locationsList[i].iconImage.gameObject.SetActive(false);
				worldButtons[i].gameObject.SetActive(false);
			}
		}
	}

	void CreateChildImage(Transform parent, Sprite icon) {
		if (icon == null) {
			// The LocationsClass is read from the button's transform. A missing sprite makes its
			// icon fully transparent, and an opened one is tinted light grey at 0.8 alpha.
			parent.GetComponent<LocationsClass>().iconImage.color = new Color(0,0,0,0);
		} else if (parent.GetComponent<LocationsClass>().Opened) {
			parent.GetComponent<LocationsClass>().iconImage.color = new Color(0.8f,0.8f,0.8f,0.8f);
			parent.GetComponent<LocationsClass>().iconImage.sprite = icon;
		}
	}

    void UpdateTranslation() {
        LanguageManager.Instance.ChangeLanguage(PlayerPrefs.GetInt("lang") == 0 ? "en-US" : "ru-RU");
        // Each Text whose GameObject name is a localization key gets that key's value, and the
        // rest keep their text. FindObjectsOfType skips inactive objects, so hidden Texts are not
        // translated here.
        Text[] textsOnScene = FindObjectsOfType<Text>();
        for (int i = 0; i < textsOnScene.Length; i++) {
            if (LanguageManager.Instance.HasKey(textsOnScene[i].name)) {
                textsOnScene[i].text = LanguageManager.Instance.GetTextValue(textsOnScene[i].name);
            }
        }
    }

    //=== WORLD IMAGES =====================
    public void ButtonLocation(int index) {
        locationIndex = index;
        // Unlike the same check in Awake, this tab choice does not require Ultimate.
        if (locationsList[locationIndex].Endless && PlayerPrefs.GetInt(locationsList[locationIndex].location.ToString()+"Endless") >= 5) {
			FindObjectOfType<WorldMap_Tabs>().SelectTab(2);
		} else {
			FindObjectOfType<WorldMap_Tabs>().SelectTab(0);
		}
		DrawDetails();
        if (SFX) { SFX.PlaySFX(ClickSFX, SFX.transform.position); }
    }

    //=== BUTTON Start(Warning) ===========

    //=== ButStartGame =====================
    public void ButStartGame() {
        // The fee is pricePercents of current money, truncated to int. At 30 percent, 2000 money
        // costs 600, which is 500 or more, so the warning appears; 1000 money costs 300 and starts
        // at once. Endless locations never show the warning.
        if ((int)((float)PlayerPrefs.GetInt("money") * locationsList[locationIndex].pricePercents / 100.0f) < 500.0f || locationsList[locationIndex].Endless) {
            ButContinue();
        } else {
            WarningGo.SetActive(true);
            WarningGo.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_worldWarn1") + " " + ((int)((float)PlayerPrefs.GetInt("money") * locationsList[locationIndex].pricePercents / 100.0f)).ToString() + " " + LanguageManager.Instance.GetTextValue("ui_worldWarn2");
        }
    }

    //=== BUTTON Back(Warning) ============

    //=== ButBackWarning ===================
    public void ButBackWarning() {
        WarningGo.SetActive(false);
    }

    //=== BUTTON Start(Tutorial Warning) ===

    //=== ButtonShowTutWarning =============
    public void ButtonShowTutWarning() {
        TutorialWarning.SetActive(true);
    }

    //=== ButtonSkipTutorial ===============
    public void ButtonSkipTutorial() {
        TutorialWarning.SetActive(false);
    }

    //=== ButtonStartTutorial ==============
    public void ButtonStartTutorial() {
        PlayerPrefs.SetInt("Endless", 0);
        Fading.LoadScene("_tutorial_light", false);
    }

    //=== BUTTON Continue ======
    //=== ButContinue ======================
    public void ButContinue() {
        // Endless locations set the endless flag and charge nothing. Others report the fee through
        // AdManager and subtract it, so 2000 money at 30 percent leaves 1400.
        if (locationsList[locationIndex].Endless) {
            PlayerPrefs.SetInt("Endless", 1);
        } else {
            AdManager.PlayGamesSendEvent("EVENT_POCKET_MONEY_ID", (uint)(int)((float)PlayerPrefs.GetInt("money") * locationsList[locationIndex].pricePercents / 100.0f));
            PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - (int)((float)PlayerPrefs.GetInt("money") * locationsList[locationIndex].pricePercents / 100.0f));
        }
        PlayerPrefs.SetInt("CurLocation", locationIndex);
        // Disabling ButtonNext and ButtonContinue blocks a second start during the fade.
        // ButtonNext must exist in the scene, while ButtonContinue may be absent.
        GameObject.Find("ButtonNext").GetComponent<Button>().interactable = false;
        if (GameObject.Find("ButtonContinue")) { GameObject.Find("ButtonContinue").GetComponent<Button>().interactable = false; }
        // The scene name is "floor_" plus the location's string form.
        Fading.LoadScene("floor_"+locationsList[locationIndex].location.ToString(), false);
        if (SFX) { SFX.PlaySFX(ClickSFX, SFX.transform.position); }
    }

    //=== BUTTON Back (Menu) ======
    //=== ButBack ==========================
    public void ButBack() {
        // This check also absorbs the second call when one Escape press reaches ButBack twice in
        // the same Update.
        if (GameObject.Find("ButtonBack").GetComponent<Button>().interactable) {
            PlayerPrefs.SetInt("CurLocation", locationIndex);
            GameObject.Find("ButtonBack").GetComponent<Button>().interactable = false;
            Fading.LoadScene("characters", false, false);
            if (SFX) { SFX.PlaySFX(ClickSFX, SFX.transform.position); }
        }
    }

    //=== ButtonStartDeep ==================
    public void ButtonStartDeep(int floor) {
        // The chosen depth is stored in curDeep before the usual start, which charges money unless
        // the location is endless.
        PlayerPrefs.SetInt("curDeep", floor);
        ButContinue();
    }
}
