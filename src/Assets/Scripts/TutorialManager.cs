/*
 * Shows one-time tutorial popups. ShowTutorial finds a tutorial by ID, pauses time and shows its
 * first string. TutorialTap either fires the Animator's "Update" trigger or, on the last string,
 * unpauses, hides and stores the ID in PlayerPrefs so it is not shown again. ChangeText advances
 * to the next string. Under en-US the text comes from localization keys, otherwise from the
 * inspector array.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

[System.Serializable]
public class Tutorial {
	public string tutID;
	[TextArea(2,5)]
		public string[] tutTexts;
}

public class TutorialManager : MonoBehaviour {
	
	public Text 		tutorialTextObj;
	public Tutorial[] 	tuts;
	public bool 		show;

	int 		curTutIndex;
	int 		curStringIndex;
	Animator 	anim;

    void Awake() {
		anim = GetComponent<Animator>();
        LanguageManager.Instance.ChangeLanguage(PlayerPrefs.GetInt("lang") == 0 ? "en-US" : "ru-RU");
    }

    public void ShowTutorial(string tutID) {
		if (!show) { return; }

		// A PlayerPrefs value of 0 means the tutorial was never finished. GetTutorial also sets
		// curTutIndex, which every later call reads.
		if (GetTutorial(tutID) && PlayerPrefs.GetInt(tutID) == 0) {
			Time.timeScale = 0;
			anim.SetTrigger("Show");
			curStringIndex = 0;
			if (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "en-US") {
				// The key is "tuts_" plus ID plus string index, so ID "jump" at index 1 reads
				// "tuts_jump1".
				tutorialTextObj.text = LanguageManager.Instance.GetTextValue("tuts_"+tuts[curTutIndex].tutID+curStringIndex);
			} else {
				tutorialTextObj.text = tuts[curTutIndex].tutTexts[curStringIndex];
			}
		}
	}

	public void ChangeText() {
		curStringIndex++;
		if (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "en-US") {
			tutorialTextObj.text = LanguageManager.Instance.GetTextValue("tuts_"+tuts[curTutIndex].tutID+curStringIndex);
		} else {
			tutorialTextObj.text = tuts[curTutIndex].tutTexts[curStringIndex];
		}
	}

	public void TutorialTap() {
		// Counting uses tutTexts.Length even under en-US, so the array length sets how many
		// localized strings are shown.
		if (curStringIndex < tuts[curTutIndex].tutTexts.Length-1) {
			anim.SetTrigger("Update");
		} else {
			Time.timeScale = 1;
			anim.SetTrigger("Hide");
			PlayerPrefs.SetInt(tuts[curTutIndex].tutID, 1);
		}
	}

	public void UpdateRaycast(int canRaycast) {
		tutorialTextObj.raycastTarget = canRaycast == 1 ? true : false;
	}

	bool GetTutorial(string tutID) {
		for(int i = 0; i < tuts.Length; i++) {
			if (tuts[i].tutID == tutID) {
				curTutIndex = i;
				return true;
			}
		}
		return false;
	}
}
