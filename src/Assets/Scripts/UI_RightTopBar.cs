using UnityEngine;
using UnityEngine.UI;

public class UI_RightTopBar : MonoBehaviour {
    /// <summary>
    /// Both buttons and bars are indexed by these values, so element 0 of each belongs to disabled.
    /// </summary>
    public enum States{ disabled, minimap, quests, pets }
    public States cur_state = States.disabled;
    public GameObject MinimapPrefab;
    public Button[] buttons;
    public GameObject[] bars;
    public GameObject MapFullscreen;
    public GameObject FOW_go;
    private PlayerInputManager PIM;
    MinimapController minimap;
    int canShowMapIndex;
    GameManager GM;
    void Awake() {
        minimap = Instantiate(MinimapPrefab).GetComponent<MinimapController>();
        GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
        // The tab saved last time is restored, then dropped back to disabled below if that tab is
        // locked.
        cur_state = (States)PlayerPrefs.GetInt("RTB_state", 0);
        canShowMapIndex = PlayerPrefs.GetInt ("bld_map", 0);
		// Boss arenas always hide the map, whatever "bld_map" holds.
		if (GM.BossArena)
			canShowMapIndex = 0;
        if (canShowMapIndex == 0) {
            buttons[(int)States.minimap].interactable = false;
            FOW_go.SetActive(false);
            if (cur_state == States.minimap) {
                cur_state = States.disabled;
            }
        }
        // Quests stay locked while "maxRaids" is 5 or less.
        if (PlayerPrefs.GetInt("maxRaids") <= 5) {
            buttons[(int)States.quests].interactable = false;
            if (cur_state == States.quests) {
                cur_state = States.disabled;
            }
        }

        UpdateTabs();
        // Also puts the game into the GAME screen state on start.
        ShowMapScreen(false);
    }

    /// <summary>
    /// "OldPetsTab" remembers that the pets tab was open when pets were lost. It reopens only if no
    /// other tab was chosen in the meantime.
    /// </summary>
    public void HasPets(bool has) {
        if (has) {
            buttons[(int)States.pets].interactable = true;
            if (PlayerPrefs.GetInt("OldPetsTab")==1 && cur_state == States.disabled) {
                cur_state = States.pets;
                UpdateTabs();
            } else {
                PlayerPrefs.SetInt("OldPetsTab", 0);
            }
        } else {
            buttons[(int)States.pets].interactable = false;
            if (cur_state == States.pets) {
                cur_state = States.disabled;
                UpdateTabs();
                PlayerPrefs.SetInt("OldPetsTab", 1);
            }
        }
    }
    //	RIGHT TOP BAR INFO
    public void ChangeTab(int index) {
        // Tab changes are ignored while the input settings screen is open.
        if (GM.screenState == GameManager.ScreenStates.INPUT_SETTINGS)
            return;
        
        // Indices past the enum close the bar.
        if (index >= System.Enum.GetValues(typeof(States)).Length) {
            index = (int)States.disabled;
        }

        // When the map is locked, a minimap request opens quests from the closed state and
        // otherwise closes the bar.
        if (index == (int)States.minimap && canShowMapIndex == 0) {
            if (cur_state == States.disabled) {
                index = (int)States.quests;
            } else {
                index = (int)States.disabled;
            }
        }

        // Choosing the open tab again closes it.
        if (cur_state == (States)index) {
            cur_state = States.disabled;
        } else {
            cur_state = (States)index;
        }
        PlayerPrefs.SetInt("RTB_state", (int)cur_state);
        // A manual choice clears the pets-tab memory.
        PlayerPrefs.SetInt("OldPetsTab", 0);
        UpdateTabs();
        ShowMapScreen(false);
    }

    void UpdateTabs () {
        for(int i = 0; i < bars.Length; i++) {
            bars[i].SetActive(i == (int)cur_state);
        }
        for(int i = 0; i < buttons.Length; i++) {
            if(buttons[i] != null) {
				buttons[i].GetComponentInChildren<Image>().color = i == (int)cur_state ? Color.white : Color.grey;				
            }
        }
    }

    public void ShowMapScreen(bool show) {
        MapFullscreen.SetActive(show);
        // The game is paused for as long as the fullscreen map is shown.
        GM.ChangeState(show ? GameManager.ScreenStates.PAUSE : GameManager.ScreenStates.GAME);
    }

    public void MinimapZoom(bool zoomIn) {
        if (zoomIn) {
            minimap.ButtonZoomIn();
        }
        else {
            minimap.ButtonZoomOut();
        }
    }

    public void ClearMapFog() {
        FOW_go.SetActive(false);
    }
}
