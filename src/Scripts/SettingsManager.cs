/*
 * Keeps the settings menu's controls, the saved PlayerPrefs values and the live game components in
 * step. After a short delay, Initialize loads each stored value into its UI control, then
 * CallAllFunctions runs every change handler so each one pushes its control's value to the
 * matching component and writes it back to PlayerPrefs. The same handlers serve as UI callbacks
 * later, with the initialized flag deciding whether they play the menu click sound. Resolution
 * changes and the two reset actions go through one warning dialog: WarningShow opens it,
 * WarningConfirm keeps or applies the change, and WarningClose, or the resolution countdown
 * running out, backs it out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;


/// <summary>
/// Settings are stored under fixed PlayerPrefs keys, and each handler below writes one or more of
/// them. Any other code that reads these keys has to use the same spellings.
/// </summary>
public class SettingsManager : MonoBehaviour {

	/// <summary>
	/// Set only by the first instance to run Awake. Later instances leave it unchanged, and
	/// StaticResetAllSettings checks it before using instance data.
	/// </summary>
	public static SettingsManager Instance;

	/// <summary>
	/// Holds the tab chosen last. Its integer value is the same index SelectTab uses for
	/// tabs_buttons and tabs_objects.
	/// </summary>
	public tabs _tab;
	/// <summary>
	/// Picks which message WarningShow displays and what WarningConfirm and WarningClose do. It
	/// must be set before WarningShow is called.
	/// </summary>
	public warningType curWarnType;
	[Header("Settings variables")]
	public GameObject warningGo;
	/// <summary>
	/// Resolutions the player can choose from. The position of each entry is the dropdown index,
	/// and InitResolutions only finds a stored width and height if they are listed here exactly.
	/// </summary>
	public Vector2[] resolutions;
	/// <summary>
	/// Parallel to tabs_objects: button i selects panel i, in the order of the tabs enum.
	/// </summary>
	public Image[] tabs_buttons;
	public GameObject[] tabs_objects;
	public Material mobs_material;
	public GameObject def_settings;

	/// <summary>
	/// The resolution Vid_SetResolution replaces, which WarningClose restores.
	/// </summary>
	private Vector2 oldResolution;
	/// <summary>
	/// Dropdown index of the last confirmed resolution. InitResolutions and WarningConfirm set it.
	/// </summary>
	private int oldResolutionIndex;
	/// <summary>
	/// True while no warning dialog is open. WarningShow does nothing while it is false, so dialogs
	/// never stack.
	/// </summary>
	bool closed = true;
	/// <summary>
	/// The running resolution countdown, kept so it can be stopped before a new one starts or when
	/// the dialog closes.
	/// </summary>
	IEnumerator warningCoroutine;
	/// <summary>
	/// False while Initialize is loading stored values. The handlers check it to stay silent during
	/// loading, and WarningShow refuses to open until it is true.
	/// </summary>
	bool initialized;



	[Header("Settings elements - main")]

	public Dropdown main_language;
	public Toggle main_vibration;
	public Toggle main_autoTarget;
	public Toggle main_dirArrow;
	public Toggle main_countMobs;
	public Toggle main_countFPS;

	[Header("Settings elements - input")]

	public GameObject inp_keyBindingScreen;
	public GameObject inp_keyBindingButton;
	public GameObject inp_keyResetButton;
	public GameObject inp_stickButSettings;
	public Button[] inp_types;
	public GameObject[] inp_typeScreens;
	public Slider inp_stickSens;
	public Slider inp_arrowsSize;
	public Toggle inp_stickFloat;
	public Toggle inp_stickRun;
	public Toggle inp_toggleHideUI;
	public Toggle inp_toggleMinUI;
	public GameManager.InputTypes input_type;
	/// <summary>
	/// Cached from the root hierarchy in Initialize. The sensitivity and arrow-size handlers look
	/// these up again if they are still missing.
	/// </summary>
	private UltimateJoystick UJ;
	private MovementArrows MA;

	[Header("Settings elements - video")]

	public Dropdown vid_resolutions;
	public Slider vid_fps;
	public Toggle vid_fullscreen;
	public Toggle vid_light;
	public Toggle vid_otherLight;
	public Toggle vid_blur;
	public Toggle vid_efPoisn;
	public Toggle vid_efDmg;
	public Toggle vid_popups;
	public Toggle vid_popFloat;

	[Header("Settings elements - camera")]

	public Slider cam_speed;
	public Toggle cam_offset;
	public Toggle cam_shake;

	[Header("Settings elements - sound")]

	public Slider sound_volSound;
	public Slider sound_volMusic;

	/// <summary>
	/// Cached in OnEnableMethod and Initialize. The warning and key-binding code moves focus
	/// through it, so those methods need one of the two to have run first.
	/// </summary>
	EventSystem ES;

	public enum tabs { main, input, video, camera, sound }

	public enum warningType { resolution, input_reset, main_reset }



	// methods

	public void Awake(){

		// Only the first instance runs setup. Initialize runs 0.1 s later through Invoke, so until
		// then the controls keep their scene values and initialized stays false.
		if (Instance == null) {
			Instance = this;
			Debug.Log ("this is " + Instance);
			Invoke ("Initialize", 0.1f);
			SelectTab (0);
		}
	}

	/// <summary>
	/// Moves gamepad or keyboard focus to def_settings so menu navigation starts from a known
	/// control.
	/// </summary>
	public void OnEnableMethod(){
	
		ES = FindObjectOfType (typeof(EventSystem)) as EventSystem;
		EventSystem.current.SetSelectedGameObject (def_settings);
		Debug.Log ("ES : " + EventSystem.current.currentSelectedGameObject);
	}

	public void ShowSettings(bool show){

		gameObject.SetActive (show);
	}

	/// <summary>
	/// Also called again by WarningConfirm after a full reset, which is why it clears initialized
	/// first: re-applying the defaults then plays no click sounds.
	/// </summary>
	void Initialize () {

		initialized = false;

		// setting up sets

		main_language.value = PlayerPrefs.GetInt ("lang");
		// A second argument to GetInt or GetFloat is the value used when the key was never saved.
		// Here vibration is on by default, while calls with no second argument fall back to 0.
		main_vibration.isOn = PlayerPrefs.GetInt ("vibration", 1) == 1;
		main_autoTarget.isOn = PlayerPrefs.GetInt ("autoTarget") == 1;
		main_dirArrow.isOn = PlayerPrefs.GetInt ("dirArrow", 1) == 1;
		main_countMobs.isOn = PlayerPrefs.GetInt ("uiMobsC", 0) == 1;
		main_countFPS.isOn = PlayerPrefs.GetInt ("fps") == 1;

		inp_stickSens.value = PlayerPrefs.GetFloat ("sens", 3);
		inp_arrowsSize.value = PlayerPrefs.GetFloat ("arrows", 1);
		inp_stickFloat.isOn = PlayerPrefs.GetInt ("stick", 1) == 1;
		inp_stickRun.isOn = PlayerPrefs.GetInt ("run", 0) == 1;
		inp_toggleHideUI.isOn = PlayerPrefs.GetInt ("uiHide", 0) == 1;
		inp_toggleMinUI.isOn = PlayerPrefs.GetInt ("uiMin", 0) == 1;
		// Both lookups search the whole hierarchy under the root transform, not only this object's
		// children, and can find nothing if the controls are not there.
		UJ = transform.root.GetComponentInChildren<UltimateJoystick> ();
		MA = transform.root.GetComponentInChildren<MovementArrows> ();


		// Must run before CallAllFunctions, which reads vid_resolutions.value as an index into
		// resolutions.
		InitResolutions ();
		vid_fps.value = PlayerPrefs.GetInt ("set_fps");
		vid_fullscreen.isOn = PlayerPrefs.GetInt ("set_fullscreen") == 1;
		vid_light.isOn = PlayerPrefs.GetInt ("set_light") == 1;
		vid_otherLight.isOn = PlayerPrefs.GetInt ("set_otherLight") == 1;
		vid_blur.isOn = PlayerPrefs.GetInt ("set_blur", 1) == 1;
		vid_efPoisn.isOn = PlayerPrefs.GetInt ("set_efPoisn") ==1;
		vid_efDmg.isOn = PlayerPrefs.GetInt ("set_efDmg") == 1;
		vid_popups.isOn = PlayerPrefs.GetInt ("set_popups") == 1;
		vid_popFloat.isOn = PlayerPrefs.GetInt ("set_popFloat") == 1;

		// The stored value is clamped to 0.2–1 before it reaches the slider, so a stored 0.085
		// shows as 0.2, and Cam_OnChangeSpeed then saves it as 0.2.
		cam_speed.value = Mathf.Clamp(PlayerPrefs.GetFloat ("CamSmooth", 0.085f),0.2f,1);
		cam_offset.isOn = PlayerPrefs.GetInt ("camSmart", 1) == 1;
		cam_shake.isOn = PlayerPrefs.GetInt ("camShake", 1) == 1;

		Debug.Log ("SOUND : " + sound_volSound.value);
		sound_volSound.value = PlayerPrefs.GetFloat ("sound", 1);
		Debug.Log ("SOUND AFTER : " + sound_volSound.value);
		sound_volMusic.value = PlayerPrefs.GetFloat ("music", 1);

		// Pushes every loaded control value to the live components, while initialized is still
		// false so no click sounds play.
		CallAllFunctions ();

		// closing stuff

		warningGo.SetActive (false);
		inp_keyBindingScreen.SetActive (false);
		initialized = true;

		ES = FindObjectOfType (typeof(EventSystem)) as EventSystem;

	}



	/// <summary>
	/// Each handler reads its control's current value and writes it back unchanged, so the effect
	/// is to re-apply the stored state. The input type comes from PlayerPrefs because there is no
	/// control holding it.
	/// </summary>
	public void CallAllFunctions(){

		// all stuff is called without changing last value

		Main_OnChangeLang ();
		Main_OnChangeVibration ();
		Main_OnChangeAutotarget ();
		Main_OnChangeDirectionArrow ();
		Main_OnChangeMonsterCounter ();
		Main_OnChangeFPSCounter ();

		Inp_SetInputType (PlayerPrefs.GetInt ("input"));
		Inp_GamepadUI_hide ();
		Inp_GamepadUI_min ();
		Inp_RotateToMouse ();
		Inp_StickFloat ();
		Inp_StickRun ();
		Inp_StickSensivity ();
		Inp_ArrowsSize ();


		// Applies the dropdown's resolution directly, with no warning dialog and with the current
		// fullscreen state kept.
		Screen.SetResolution ((int)resolutions [vid_resolutions.value].x, (int)resolutions [vid_resolutions.value].y, Screen.fullScreen);
		Vid_SetFPS ();
		Vid_SetFullscreen ();
		Vid_SetLight ();
		Vid_SetOtherLight ();
		Vid_Blur ();
		Vid_EfPois ();
		Vid_EfDmg ();
		Vid_Popups ();
		Vid_PopFloat ();

		Cam_OnChangeSpeed ();
		Cam_FollowDirection ();
		Cam_Shake ();

		// initialized is in false

		Sound_ChangeVolumeSound ();
		Sound_ChangeVolumeMusic ();
	}

	/// <summary>
	/// Fills the dropdown with labels such as "1280x800" and selects the entry that equals the
	/// stored resolution. If none is stored, the display's current resolution is used. If nothing
	/// matches, index 0 is selected; if several entries match, the last one wins.
	/// </summary>
	void InitResolutions()
	{

		List<Dropdown.OptionData> tempList = new List<Dropdown.OptionData> ();

		Vector2 curRes = Vector2.zero;
		curRes.x = PlayerPrefs.GetInt ("set_resX", Screen.currentResolution.width);
		curRes.y = PlayerPrefs.GetInt ("set_resY", Screen.currentResolution.height);
		int index = 0;
		int curInt = 0;
		foreach (var item in resolutions) {
			if (item == curRes) {
				curInt = index;
			}
			tempList.Add (new Dropdown.OptionData (item.x.ToString() + "x" +
												item.y.ToString ()));
			index++;
		}

		vid_resolutions.options = tempList;
		vid_resolutions.value = curInt;
		oldResolutionIndex = curInt;
	}

	/// <summary>
	/// Only asks for confirmation. The defaults are written in WarningConfirm, which calls
	/// StaticResetAllSettings and then Initialize.
	/// </summary>
	public void ResetAllSettings()
	{
		curWarnType = warningType.main_reset;
		WarningShow ();
	}

	/// <summary>
	/// Static, so it can write defaults when no SettingsManager exists. It writes keys only; live
	/// components change when Initialize or the handlers run next. The "lang" key is left
	/// untouched.
	/// </summary>
	public static void StaticResetAllSettings(){
		PlayerPrefs.SetInt ("autoTarget", 1);
		PlayerPrefs.SetInt ("input", 0);

		PlayerPrefs.SetInt ("set_fps", 0);
		PlayerPrefs.SetInt ("set_otherLight", 0);
		PlayerPrefs.SetInt ("set_blur", 0);

		PlayerPrefs.SetInt ("vibration", 1);

		PlayerPrefs.SetInt ("dirArrow", 1);
		PlayerPrefs.SetInt ("uiMobsC", 1);
		PlayerPrefs.SetInt ("fps", 0);


		PlayerPrefs.SetFloat ("sens", 4.2f);
		PlayerPrefs.SetFloat ("arrows", 1);
		PlayerPrefs.SetInt ("stick", 1);
		PlayerPrefs.SetInt ("run", 0);
		PlayerPrefs.SetInt ("uiHide", 0);
		PlayerPrefs.SetInt ("uiMin", 1);

		// Drops the first 15 characters of the OS description and tries to read the rest as an
		// integer. The flag turns false only when that parse succeeds with a value of 22 or less,
		// and a false flag chooses the fixed 1280x800, light-off defaults.
		bool checkIfMobile = true;

		string iosVersionString = UnityEngine.SystemInfo.operatingSystem.Remove (0, System.Math.Min (15, UnityEngine.SystemInfo.operatingSystem.Length));
		Debug.Log (" ~ VERSION: " + iosVersionString);
		int iosVersion = -1;
		if (int.TryParse (iosVersionString, out iosVersion)) {
			checkIfMobile = iosVersion > 22;
		}



		if (!checkIfMobile) {
			PlayerPrefs.SetInt ("set_resX", 1280);
			PlayerPrefs.SetInt ("set_resY", 800);
			PlayerPrefs.SetInt ("set_light", 0);
		} else {
			// With an instance present, the default resolution is the listed entry nearest to the
			// display. Otherwise it falls back to 1280x800.
			if (Instance) {
				int def = Instance.DefaultResoulution ();
				PlayerPrefs.SetInt ("set_resX", (int)Instance.resolutions [def].x);
				PlayerPrefs.SetInt ("set_resY", (int)Instance.resolutions [def].y);
			} else {
				PlayerPrefs.SetInt ("set_resX", 1280);
				PlayerPrefs.SetInt ("set_resY", 800);
			}
			PlayerPrefs.SetInt ("set_light", 1);
		}
		PlayerPrefs.SetInt ("set_fullscreen", 1);
		PlayerPrefs.SetInt ("set_efPoisn", 1);
		PlayerPrefs.SetInt ("set_efDmg", 1);
		PlayerPrefs.SetInt ("set_popups", 1);
		PlayerPrefs.SetInt ("set_popFloat", 1);

		PlayerPrefs.SetFloat ("CamSmooth", 0.085f);
		PlayerPrefs.SetInt ("camSmart", 1);
		PlayerPrefs.SetInt ("camShake", 1);

		PlayerPrefs.SetFloat ("sound", 0.9f);
		PlayerPrefs.SetFloat ("music", 0.55f);

		Debug.Log ("RESETED");
	}

	/// <summary>
	/// Finds the listed resolution with the smallest sum of width and height differences from the
	/// display. For a 1920x1080 display and entries 1280x800 (distance 640+280=920) and 1920x1080
	/// (0), it returns the second index. Ties keep the earlier entry because the comparison is
	/// strict, and an empty list returns 0.
	/// </summary>
	public int DefaultResoulution()
	{
		int current = 0;
		int res1 = 9999;
		int res2 = 9999;
		for(int i = 0; i < resolutions.Length; i++)
		{
			if(Mathf.Abs(Screen.currentResolution.width - resolutions[i].x) +
				Mathf.Abs(Screen.currentResolution.height - resolutions[i].y) < res1 + res2)
			{
				res1 = Mathf.RoundToInt (Mathf.Abs (Screen.currentResolution.width - resolutions[i].x));
				res2 = Mathf.RoundToInt (Mathf.Abs (Screen.currentResolution.height - resolutions[i].y));
				current = i;
			}
		}
		Debug.Log (" - MIN RESOLUTION: " + resolutions [current]);
		return current;
	}

	/// <summary>
	/// Colours the chosen button white and the rest grey, and shows only the matching panel.
	/// tabs_objects must be at least as long as tabs_buttons. The value is cast to the enum without
	/// a range check.
	/// </summary>
	public void SelectTab(int tab){
		
		for (int i = 0; i < tabs_buttons.Length; i++) {
			tabs_buttons [i].color = (i == tab) ? Color.white : Color.grey;
			tabs_objects [i].SetActive (i == tab);
		}
		_tab = (SettingsManager.tabs)tab;
	}



	// MAIN SETTINGS

	public void Main_OnChangeLang(){
		// This sound guard is repeated in most handlers: it stays silent while initialized is
		// false and when no SFXController exists.
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}

		// Dropdown index 1 selects Russian, and every other index, including 0, falls back to
		// English.
		switch (main_language.value) {
		default:
			{
				SmartLocalization.LanguageManager.Instance.ChangeLanguage("en-US");
				break;
			}
		case 1:
			{
				SmartLocalization.LanguageManager.Instance.ChangeLanguage("ru-RU");
				break;
			}
		}
		PlayerPrefs.SetInt ("lang", main_language.value);

		// Lets the game refresh its translated text right after the language switch.
		if (GameManager.Instance) {
			GameManager.Instance.UpdateTranslation ();
		}
	}

	public void Main_OnChangeVibration(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}

		PlayerPrefs.SetInt ("vibration", main_vibration.isOn ? 1 : 0);

		if (PlayerInputManager.Instance) {
			// Reads back the value just written, so the result always matches the toggle.
			PlayerInputManager.Instance.vibration = PlayerPrefs.GetInt ("vibration", 1) == 1;
		}
	}

	public void Main_OnChangeAutotarget(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		// Falls back to a scene search when the GameManager singleton is not set, for example
		// while it has not initialised yet.
		if (GameManager.Instance) {
			GameManager.Instance.autoTarget = main_autoTarget.isOn;
		} else if (FindObjectOfType<GameManager>()) {
			FindObjectOfType<GameManager>().autoTarget = main_autoTarget.isOn;
		}

		PlayerPrefs.SetInt ("autoTarget", main_autoTarget.isOn ? 1 : 0);
		Debug.Log (" + AUTOTARGET " + PlayerPrefs.GetInt ("autoTarget"));
	}

	public void Main_OnChangeDirectionArrow(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}

		PlayerPrefs.SetInt ("dirArrow", main_dirArrow.isOn ? 1 : 0);
	}

	public void Main_OnChangeMonsterCounter(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		if (GameManager.Instance) {
			GameManager.Instance.MobsCounter = main_countMobs.isOn;
		}
		PlayerPrefs.SetInt ("uiMobsC", main_countMobs.isOn ? 1 : 0);
	}

	public void Main_OnChangeFPSCounter(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		if (GameManager.Instance) {
			GameManager.Instance.showFPS = main_countFPS.isOn;
		}
		PlayerPrefs.SetInt ("fps", main_countFPS.isOn ? 1 : 0);
	}

	// INPUT SETTINGS

	public void Inp_StickFloat(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		// Uses a scene-wide search each time instead of the cached UJ. UpdatePositioning is called
		// so the joystick applies the new positioning mode at once.
		if (FindObjectOfType<UltimateJoystick> ()) {
			FindObjectOfType<UltimateJoystick> ().dynamicPositioning = inp_stickFloat.isOn;
			FindObjectOfType<UltimateJoystick> ().UpdatePositioning ();
		}
		PlayerPrefs.SetInt ("stick", inp_stickFloat.isOn ? 1 : 0);
	}

	public void Inp_StickRun(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}

		if (UJ) {
			UJ.stickRun = inp_stickRun.isOn;
		}

		PlayerPrefs.SetInt ("run", inp_stickRun.isOn ? 1 : 0);
	}

	/// <summary>
	/// Opens the stick placement mode through GameManager. With no GameManager, for example outside
	/// a game scene, the button that opens it is hidden instead.
	/// </summary>
	public void Inp_StickPosSettings(){
		if (GameManager.Instance) {
			GameManager.Instance.StickSettings (true);
		} else {
			inp_stickButSettings.SetActive (false);
		}
	}

	public void Inp_StickSensivity(){
		if (!UJ) {
			UJ = transform.root.GetComponentInChildren<UltimateJoystick>();

		}

		if (UJ) {
			// The joystick gets the value clamped to 1.5–7, but the raw slider value is saved, so
			// a slider at 8 stores 8 and applies 7.
			UJ.radiusModifier = Mathf.Clamp(inp_stickSens.value,1.5f,7f);
			UJ.UpdatePositioning ();
		}
		PlayerPrefs.SetFloat ("sens", inp_stickSens.value);
	}

	public void Inp_ArrowsSize(){
		if (!MA) {
			MA = transform.root.GetComponentInChildren<MovementArrows> ();
		}
		if (MA) {
			// Scales the arrows uniformly, clamped to 0.5–1.5; a slider value of 2 gives a scale
			// of 1.5.
			MA.transform.localScale = Vector3.one * Mathf.Clamp (inp_arrowsSize.value, 0.5f, 1.5f);
		}
		PlayerPrefs.SetFloat ("arrows", inp_arrowsSize.value);
	}

	public void Inp_SetInputType(int index){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		// inp_typeScreens must be at least as long as inp_types. Types 2 and 3 share screen 2:
		// index 3 leaves both screens 2 and 3 active, and index 2 shows screen 2 only.
		for (int i = 0; i < inp_types.Length; i++) {
			inp_types [i].GetComponent<Image> ().color = i == index ? new Color(1,1,1,1) : new Color(0.6f,0.6f,0.5f,1);
			inp_typeScreens [i].SetActive (i == index);
			if (index == 2 || index == 3) {
				inp_typeScreens [2].SetActive (true);
			}

		}
		PlayerPrefs.SetInt ("input", index);

		Debug.Log ("- INDEX : " + index + " ( GM: " + GameManager.Instance+ ")");
		// Re-runs OnEnable on every active ActiveIfGamepad so each one re-checks its visibility
		// for the new type.
		ActiveIfGamepad[] myGamepads = FindObjectsOfType<ActiveIfGamepad> ();
		foreach (var item in myGamepads) {
			item.OnEnable ();
		}

		if (GameManager.Instance) {
			GameManager.Instance.ChangeInputType (index);
		}
		// Cast without a range check; the index must be a valid GameManager.InputTypes value.
		input_type = (GameManager.InputTypes)index;
	}

	public void Inp_GamepadUI_hide(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		Debug.Log ("GameManager.Instance: " + GameManager.Instance);
		
		

		// Only input types above 1 use the two on-screen layouts in inputGO[2] and inputGO[3].
		// Hiding turns both off.
		if (GameManager.Instance  && PlayerPrefs.GetInt("input") > 1) {
			GameManager.Instance.inputGO [2].SetActive (!inp_toggleHideUI.isOn);
			GameManager.Instance.inputGO [3].SetActive (!inp_toggleHideUI.isOn);
		}
		PlayerPrefs.SetInt ("uiHide", inp_toggleHideUI.isOn ? 1 : 0);
		// While the UI is hidden, the minimise option has no effect, so its toggle is locked.
		if (inp_toggleHideUI.isOn) {
			inp_toggleMinUI.interactable = false;
		} else {
			inp_toggleMinUI.interactable = true;
		}
		// Re-applies the minimise choice so that un-hiding restores the correct layout.
		Inp_GamepadUI_min ();
	}

	public void Inp_GamepadUI_min(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}

		// Minimised shows inputGO[3] and hides inputGO[2], and the full layout does the reverse.
		// Nothing changes while the hide option is on.
		if (!inp_toggleHideUI.isOn && GameManager.Instance && PlayerPrefs.GetInt("input") > 1) {
			GameManager.Instance.inputGO [2].SetActive (!inp_toggleMinUI.isOn);
			GameManager.Instance.inputGO [3].SetActive (inp_toggleMinUI.isOn);
		}
		PlayerPrefs.SetInt ("uiMin", inp_toggleMinUI.isOn ? 1 : 0);
	}

	/// <summary>
	/// Only plays the click sound; this option stores nothing and changes nothing.
	/// </summary>
	public void Inp_RotateToMouse(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
	}

	public void Inp_ButKeyBinding(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		// The screen is activated first because FindObjectOfType only finds active objects. Focus
		// then moves to the first button under the binding list's first row.
		inp_keyBindingScreen.SetActive (true);
		Debug.Log ("FindObjectOfType<KeyBinding_UI>().ContainerTransform.GetChild(0).gameObject: " + FindObjectOfType<KeyBinding_UI>().ContainerTransform.GetChild(0).gameObject);
		ES.SetSelectedGameObject(FindObjectOfType<KeyBinding_UI>().ContainerTransform.GetChild(0).gameObject.GetComponentInChildren<Button>().gameObject);
	}

	public void Inp_CloseKeyBinding(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		inp_keyBindingScreen.SetActive (false);
		// Returns focus to the button that opened the key-binding screen.
		ES.SetSelectedGameObject (inp_keyBindingButton.GetComponentInChildren<Button>().gameObject);
	}

	public void Inp_ResetKeyBinding(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		// Loads the defaults, reloads the active bindings, then rebuilds the binding list, in that
		// order. It is called from WarningConfirm after the player confirms.
		KeyBinding.LoadDefault();
		KeyBinding.LoadKeyBinding();
		FindObjectOfType<KeyBinding_UI>().Initialize();
	}

	/// <summary>
	/// Asks for confirmation; the reset itself runs in WarningConfirm.
	/// </summary>
	public void Inp_ResetBindingButton(){
		curWarnType = warningType.input_reset;
		WarningShow ();

	}

	// VIDEO SETTINGS

	public void Vid_SetResolution(){
		// Records the confirmed resolution before applying the new one, so the dialog can revert
		// to it. The new resolution takes effect immediately, and only confirming it saves it to
		// PlayerPrefs.
		oldResolution.x = resolutions [oldResolutionIndex].x;
		oldResolution.y = resolutions [oldResolutionIndex].y;
		Screen.SetResolution ((int)resolutions [vid_resolutions.value].x, (int)resolutions [vid_resolutions.value].y, Screen.fullScreen);
		curWarnType = warningType.resolution;
		WarningShow ();
	}

	public void Vid_SetFPS(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		// Slider index 1 gives 60 fps, index 2 gives 144 fps, and any other value gives 30 fps.
		// The index is stored, not the frame rate.
		int fps = 30;
		if (vid_fps.value == 1) {
			fps = 60;
		} else if (vid_fps.value == 2) {
			fps = 144;
		}
		PlayerPrefs.SetInt ("set_fps", (int)vid_fps.value);
		
		

		Application.targetFrameRate = fps;
	}

	public void Vid_SetFullscreen(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		Screen.fullScreen = vid_fullscreen.isOn;
		PlayerPrefs.SetInt ("set_fullscreen", vid_fullscreen.isOn ? 1 : 0);
	}

	public void Vid_SetLight(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}

		if (FindObjectOfType<SFRenderer> ()) {
			FindObjectOfType<SFRenderer> ().shadows = vid_light.isOn;
		}
		PlayerPrefs.SetInt ("set_light", vid_light.isOn ? 1 : 0);

		// Additional lights depend on the main light setting. With it off, their toggle is forced
		// off and locked; with it on, the saved choice comes back.
		vid_otherLight.isOn = vid_light.isOn ? PlayerPrefs.GetInt ("set_otherLight") == 1 : false;
		vid_otherLight.interactable = vid_light.isOn;
	}

	public void Vid_SetOtherLight(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}

		// Only objects tagged OtherLight and active at call time are affected, so lights spawned
		// later are not covered by this call.
		GameObject[] lights = GameObject.FindGameObjectsWithTag ("OtherLight");
		if (lights != null && lights.Length > 0) {
			foreach (var item in lights) {
				if (item.GetComponentInChildren<SFLight> ()) {
					item.GetComponentInChildren<SFLight> ().enabled = vid_otherLight.isOn;
				}
			}
		}
		PlayerPrefs.SetInt ("set_otherLight", vid_otherLight.isOn ? 1 : 0);
	}

	public void Vid_Blur(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		PlayerPrefs.SetInt ("set_blur", vid_blur.isOn ? 1 : 0);
		if (CameraController.Instance) {
			CameraController.Instance.blur.enabled = vid_blur.isOn;
		} else if (FindObjectOfType<CameraController>()) {
			FindObjectOfType<CameraController>().blur.enabled = vid_blur.isOn;
		}

		// The black screen is shown exactly when blur is off.
		if (GameManager.Instance) {
			GameManager.Instance.BlackScreen.SetActive (!vid_blur.isOn);
		} else if (FindObjectOfType<GameManager>()) {
			FindObjectOfType<GameManager>().BlackScreen.SetActive (!vid_blur.isOn);
		}
	}

	public void Vid_EfPois(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		PlayerPrefs.SetInt ("set_efPoisn", vid_efPoisn.isOn ? 1 : 0);
	}

	public void Vid_EfDmg(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		PlayerPrefs.SetInt ("set_efDmg", vid_efDmg.isOn ? 1 : 0);
	}

	public void Vid_Popups(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		PlayerPrefs.SetInt ("set_popups", vid_popups.isOn ? 1 : 0);
		// Floating values depend on popups in the same way additional lights depend on the main
		// light: they are forced off and locked while popups are off.
		vid_popFloat.isOn = vid_popups.isOn ? PlayerPrefs.GetInt ("set_popFloat") == 1 : false;
		vid_popFloat.interactable = vid_popups.isOn;
		if(FindObjectOfType<PopupTextManager>()){
			FindObjectOfType<PopupTextManager>().showPopup = vid_popups.isOn;
		}
	}

	public void Vid_PopFloat(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		PlayerPrefs.SetInt ("set_popFloat", vid_popFloat.isOn ? 1 : 0);
		if (GameManager.Instance) {
			GameManager.Instance.floatValues = vid_popFloat.isOn;
		}
	}

	// CAM SETTINGS

	public void Cam_OnChangeSpeed(){
		if(CameraController.Instance){
			// The clamped value is both applied and saved, unlike stick sensitivity, which saves
			// the raw value.
			CameraController.Instance.smooth = Mathf.Clamp (cam_speed.value,0.2f,1);
		} else if (FindObjectOfType<CameraController>()) {
			FindObjectOfType<CameraController>().smooth = Mathf.Clamp (cam_speed.value,0.2f,1);
		}
		PlayerPrefs.SetFloat ("CamSmooth", Mathf.Clamp (cam_speed.value,0.2f,1));
	}

	public void Cam_FollowDirection(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		if(CameraController.Instance){
			CameraController.Instance.smartCamera = cam_offset.isOn;
		} else if (FindObjectOfType<CameraController>()) {
			FindObjectOfType<CameraController>().smartCamera = cam_offset.isOn;
		}
		PlayerPrefs.SetInt ("camSmart", cam_offset.isOn ? 1 : 0);
	}

	public void Cam_Shake(){
		if (SFXController.Instance && initialized) {
			SFXController.Instance.PlaySFX (SFXController.Instance.DefMenuSound);
		}
		if(CameraController.Instance){
			CameraController.Instance.shake = cam_shake.isOn;
		} else if (FindObjectOfType<CameraController>()) {
			FindObjectOfType<CameraController>().shake = cam_shake.isOn;
		}
		PlayerPrefs.SetInt ("camShake", cam_shake.isOn ? 1 : 0);
	}

	// SOUND SETTINGS

	public void Sound_ChangeVolumeSound(){
		// Volume handlers play no click sound. They fall back to a scene search when the singleton
		// is not set.
		if (SFXController.Instance) {
			SFXController.Instance.ChangeVolumeSound (sound_volSound.value);
		} else if (FindObjectOfType<SFXController>()) {
			FindObjectOfType<SFXController>().ChangeVolumeSound (sound_volSound.value);
		}
		PlayerPrefs.SetFloat ("sound", sound_volSound.value);
	}

	public void Sound_ChangeVolumeMusic(){
		if (MusicController.Instance) {
			MusicController.Instance.ChangeVolumeMusic (sound_volMusic.value);
		} else if (FindObjectOfType<MusicController>()) {
			FindObjectOfType<MusicController>().ChangeVolumeMusic (sound_volMusic.value);
		}
		PlayerPrefs.SetFloat ("music", sound_volMusic.value);
	}

	// last stuff

	public void WarningShow(){
		// Does nothing before Initialize finishes or while a dialog is open. The dialog object
		// appears after a 0.1 s delay, but its text is set straight away.
		if (initialized && closed) {
			closed = false;
			Debug.Log ("WarningShow");
			Invoker.InvokeDelayed (ShowWarningGoInvoke, 0.1f);
			Debug.Log ("- ES obj: " + ES.currentSelectedGameObject);



			if (curWarnType == warningType.resolution) {
				// Any earlier countdown is stopped so two countdowns never overwrite the text
				// together.
				if (warningCoroutine != null) {
					StopCoroutine (warningCoroutine);
				}
				warningGo.GetComponentInChildren<Text> (true).text = LanguageManager.Instance.GetTextValue ("settings_warning_resolution");
				warningCoroutine = WarningCoroutine ();
				StartCoroutine (warningCoroutine);
			} else if (curWarnType == warningType.input_reset) {
				warningGo.GetComponentInChildren<Text> (true).text = LanguageManager.Instance.GetTextValue ("settings_warning_resetInput");
			} else if (curWarnType == warningType.main_reset) {
				warningGo.GetComponentInChildren<Text> (true).text = LanguageManager.Instance.GetTextValue ("settings_warning_resetMain");
			}
		}
	}

	/// <summary>
	/// Clearing focus means no menu control stays selected behind the dialog.
	/// </summary>
	void ShowWarningGoInvoke(){
		warningGo.SetActive(true);
		ES.SetSelectedGameObject (null);
	}

	/// <summary>
	/// Counts down from 10, showing 9 down to 0, one step per real-time second so a paused
	/// timescale does not stop it. About 10 seconds after it starts, it calls WarningClose, which
	/// reverts the resolution.
	/// </summary>
	IEnumerator WarningCoroutine(){
		int check = 10;
		while(check > 0){
			check--;
			warningGo.GetComponentInChildren<Text>(true).text = LanguageManager.Instance.GetTextValue("settings_warning_resolution") + "\n(" + check + "...)";
			yield return new WaitForSecondsRealtime (1);
		}

		WarningClose ();
	}

	/// <summary>
	/// Backs out of the action. For a resolution change it restores the old resolution and dropdown
	/// index. In every case it moves focus back to the control related to the action and reopens
	/// the way for the next dialog.
	/// </summary>
	public void WarningClose(){
		Debug.Log ("WarningClose");
		if (curWarnType == warningType.resolution) {
			Screen.SetResolution ((int)oldResolution.x, (int)oldResolution.y, Screen.fullScreen);
			vid_resolutions.value = oldResolutionIndex;
			if (warningCoroutine != null) {
				StopCoroutine (warningCoroutine);
			}
			ES.SetSelectedGameObject (tabs_buttons [(int)tabs.video].gameObject);
		} else if (curWarnType == warningType.input_reset) {
			ES.SetSelectedGameObject (inp_keyResetButton);
		} else {
			ES.SetSelectedGameObject (def_settings);
		}
		warningGo.SetActive(false);
		closed = true;
	}

	/// <summary>
	/// Carries out the action. A resolution is saved to PlayerPrefs and becomes the new value to
	/// revert to. The input reset reloads the default bindings. The main reset writes the defaults
	/// and re-runs Initialize to load and apply them.
	/// </summary>
	public void WarningConfirm(){
		Debug.Log ("WarningConfirm");
		if (curWarnType == warningType.resolution) {
			PlayerPrefs.SetInt ("set_resX", (int)resolutions [vid_resolutions.value].x);
			PlayerPrefs.SetInt ("set_resY", (int)resolutions [vid_resolutions.value].y);
			if (warningCoroutine != null) {
				StopCoroutine (warningCoroutine);
			}
			oldResolutionIndex = vid_resolutions.value;
			ES.SetSelectedGameObject (tabs_buttons [(int)tabs.video].gameObject);
		} else if (curWarnType == warningType.input_reset) {
			Inp_ResetKeyBinding ();
			ES.SetSelectedGameObject (inp_keyResetButton);
		} else if (curWarnType == warningType.main_reset) {
			StaticResetAllSettings ();
			Initialize ();
			ES.SetSelectedGameObject (def_settings);
		}
		warningGo.SetActive(false);
		closed = true;
	}
}
