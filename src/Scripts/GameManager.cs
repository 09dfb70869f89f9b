/*
 * Runs a single dungeon, town or boss-arena scene and holds its shared state. Awake wires up
 * music, localisation, saved settings and, in boss arenas, the world grid. Update then drives the
 * FPS readout, the pending-money tick-up and per-screen input. ChangeState is the hub that sets
 * Time.timeScale and shows or hides the pause, inventory and other panels, and most buttons route
 * through it. Mob deaths arrive through CheckMobsOnFloor, which updates PlayerPrefs counters,
 * reports achievements and handles floor clears. Player death runs ReloadDungeon and then either
 * RessurectionCoroutine or DeathScreen, while leaving or quitting runs SavePrefs and then
 * ExitPrefs to settle loot value into saved money and reset the run keys.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Within this class, only ChangeState writes this field. Update branches on it every frame to
    /// decide which keys and buttons are read, so a panel opened without going through ChangeState
    /// gets no keyboard or gamepad handling.
    /// </summary>
    public GameManager.ScreenStates screenState;
    /// <summary>
    /// The integer value of this field is the index of the visible page in settinsScreens and the
    /// highlighted entry in settinsButtons. UpdateSettingsScreen applies it.
    /// </summary>
    public GameManager.SettingsStates setState;
    /// <summary>
    /// Set by ChangeInputType and saved under "input". Its integer value doubles as the index into
    /// inputTypesButtons, inputTypesScreens and the first two inputGO entries.
    /// </summary>
    public GameManager.InputTypes inputType;

    public bool isTutorial;
    public GameObject CAMERA, AudioListenerGO, BlackScreen;

    [Header("Usable Objects")]
    public UnityEngine.UI.Button UseButton;
    public UsableObject usableObjectTarget;
    public GameObject TextBox;

    [Header("Misc")]
    public UnityEngine.UI.Text curMoneyText;
    public UnityEngine.UI.Text moneyModText;
    Animator moneyModAnim;
    public UnityEngine.UI.Text messageText;
    Animator messageAnim;
    public UnityEngine.UI.Text locationName, locationNameDeath, locationCleared;

    /// <summary>
    /// Assigned in Awake with no check for an existing instance, so the most recently awakened
    /// GameManager becomes the one other scripts reach.
    /// </summary>
    public static GameManager Instance;
    public bool ShowLocationTitle = true;
    /// <summary>
    /// curMoney is the coin total already shown, and moneyMod is picked-up gold still waiting to be
    /// moved into it, one coin per frame, by Update. curBossLvl is filled only in LoadPrefs, from
    /// the boss creature's level in arenas, and is 0 otherwise.
    /// </summary>
    public int curMoney, moneyMod, gemsDefault, curGems, curBossLvl;
    /// <summary>
    /// Filled only inside DeathScreen, from the "moneyDefault" snapshot that Update takes when a
    /// new run starts, and used there to compute the coins gained this run.
    /// </summary>
    private int moneyDefault;
    public Locations location;
    public bool BossArena;
    /// <summary>
    /// In boss arenas, Awake casts bossArenaMinPosition and bossArenaGridSize to int before
    /// building the grid, so fractional parts are dropped (for example, 12.9 becomes 12).
    /// </summary>
    public Vector2 resolution = new Vector2(1280, 800), bossArenaMinPosition, bossArenaGridSize;
    public int curDungLvl = 1;
    /// <summary>
    /// When true, OnApplicationQuit runs ExitPrefs and ends the run. ButtonSaveAndExit clears it,
    /// and so does losing focus while "Ultimate" is 1, so that the saved floor survives a quit.
    /// Regaining focus sets it again.
    /// </summary>
    private bool deleteKey = true;
    /// <summary>
    /// Blood splats on this floor. UpdateBloodList drops entries whose objects have been destroyed.
    /// </summary>
    [HideInInspector]
    public List<GameObject> bloodsGo = new List<GameObject>();
    /// <summary>
    /// Living mobs of the floor. CheckMobsOnFloor removes each killed mob, and when the list
    /// reaches zero the floor counts as cleared. mobsCount is the total shown as the denominator of
    /// the counter and is also used in the DeathScreen floor clamp.
    /// </summary>
    public List<GameObject> mobsGo = new List<GameObject>();
    public Character playerChar;
    /// <summary>
    /// Time.time before which pending money is not moved. AddMoney pushes it 0.5 s past the latest
    /// pickup, so coins start counting only after pickups pause.
    /// </summary>
    private float nextMoney;
    /// <summary>
    /// Candidate special drops for this floor. CreateLoot removes an entry from the list only when
    /// that entry actually drops.
    /// </summary>
    public List<GameObject> dropOnThisFloor = new List<GameObject>();
    public GameObject gemGo;

    public int mobsCount;
    /// <summary>
    /// Chance per CreateLoot call of trying a special drop. At 0.005 this is about one attempt in
    /// 200 calls that carry loot.
    /// </summary>
    public float chanceGenerate = 0.005f;
    public bool floatValues;
    public Vector2 mouseWorldPosition = Vector2.one;

    [Header("UI")]
    public GameObject StairsArrow;

    public GameObject PauseGO, InventoryGO;
    public Animator DeathScreenAnim;
    public Text[] deathResults;
    public Button ButRes, ButLeave;
    public GameObject LeaveWarning, HelloWorldGo, SaveWarning;
    public Button ButtonExitAndSave;
    public PetUI_container PetUI;

    UI_RightTopBar rightBar;

    [Header("Settings")]
    public bool toMouseRotation;
    public bool autoTarget, cursorTarget;
    public GameObject SettingsGO;
    public Image ButENGLISH, ButRUSSIAN;
    public GameObject[] settinsScreens;
    public Animator[] settinsButtons;
    public Slider brightnessSlider;

    public Image[] inputTypesButtons;
    public GameObject[] inputTypesScreens;
    public GameObject[] inputGO;

    public Toggle toggleImEffects;
    public Toggle toggleShowFPS, togglePopups;
    public Toggle toggleHideUI, toggleMinUI, toggleHideUI2, toggleMinUI2;
    public bool MobsCounter;
    public Toggle toggleCamOffset;
    public Toggle toggleFPS_limit;
    public Toggle toggleCamShake;
    public Toggle toggleFloats;
    public Toggle toggleDirArrow;
    public Toggle toggleAutoTarget, toggleMouseTarget, toggleTargetCursor;

    public Slider sliderSensivity, sliderArrowsSize, sliderCamSmooth, sliderCamScroll;
    public Text mobCountText;

    public InventoryManager Inventory;
    public GameObject InvNew, HealButton;
    public TutorialManager Tutor;

    [Header("Audio")]
    public AudioClip[] ScoreSound;
    public AudioClip UseStairsSFX, ShowFloorNameSound;
    public SFXController SFX;
    public PlayerInputManager PIM;

    public bool showFPS;
    public Text fpsText;

    /// <summary>
    /// Sum of scaled per-frame FPS samples over the current half-second window. The sum is divided
    /// by frames and then reset when timeleft runs out.
    /// </summary>
    float accum = 0; // FPS accumulated over the interval
    int frames = 0; // Frames drawn over the interval
    float timeleft; // Left time for current interval
    private float updateInterval = 0.5f;
    private List<float> FPS_list = new List<float>();
    public Debuff AttackDebuff;

    AnalyticsManager analyticsManager;
    public QuestManager QM;
    [HideInInspector]
    public Door doorObj;
    public WorldGrid WG;
    public int activeLoot;
    public Dictionary<Vector4, bool> raycastsCash;

    [Header("Gamepad")]
    public SettingsManager settings;
    public GameObject DefPause,
        DefInventory;
    public GameObject PauseMenuContainer;
    public UnityEngine.UI.Image B_Long;
    EventSystem ES;
    /// <summary>
    /// Time.time when Start ran. CheckMobsOnFloor compares against it for the 45-second clear
    /// achievement.
    /// </summary>
    float timeFloorStart;
    /// <summary>
    /// Set by a mouse press on the death screen. Each count-up loop in DeathScreen checks it, jumps
    /// to the final value, and clears it, so one click skips one row.
    /// </summary>
    bool InputPress;
    /// <summary>
    /// b_time counts the seconds that Confirm has been held in GAME state. It drives the
    /// hold-to-heal fill and the short-press check for the usable object.
    /// </summary>
    float yButtonTime, b_time;
    /// <summary>
    /// True from a Confirm press that began while no UI element was selected until release, or
    /// until the hold logic resets it.
    /// </summary>
    bool b_press;
    float fpsNextToList;

    [Header("Other")]
    public float fps;
    /// <summary>
    /// Guards ReloadDungeon so that death handling runs only once. RessurectionCoroutine and
    /// Ressurect clear it again.
    /// </summary>
    public bool deathOnce;
    MovementArrows MA;
    public CameraController CC;

    public Slider skillsButtonsSize, skillsButtonsAlpha;
    public Text skillsButtonsSizeText, skillsButtonsAlphaText;
    public GameObject stickSetComplete;
    public Image[] skillsButtons, skillsButtonsIcons;
    public float defaultSkillScale, defaultSkillAlpha;

    [Header("CHEATS")]
    public bool showCheats;
    public Toggle imTog, opTog;

    /// <summary>
    /// Values saved when a cheat toggle is switched on and restored when it is switched off.
    /// </summary>
    float oldDamage, oldCD;

    /// <summary>
    /// Instance must be assigned before the other setup steps, since settings and localisation code
    /// reached from here may call back into the manager. The order below fixes music before the
    /// camera is enabled and loads prefs before the settings panel is hidden.
    /// </summary>
    private void Awake()
    {
        PIM = GetComponent<PlayerInputManager>();
        analyticsManager = FindObjectOfType<AnalyticsManager>();
        rightBar = GetComponentInChildren<UI_RightTopBar>();
        ES = FindObjectOfType<EventSystem>();

        Instance = this;
        raycastsCash = new Dictionary<Vector4, bool>();

        // The line after this dereferences FindObjectOfType<MusicController>() with no null check,
        // so when the scene has none, the CAMERA prefab must bring a MusicController with it.
        if (FindObjectOfType<MusicController>() == null)
            Instantiate(CAMERA);
        // Music is switched only when the player arrives with main-menu music still playing. In C#
        // the position of the default label does not matter: _shop and town still get CAMP,
        // _ambush gets DUNGEON_EVENT, and every location not listed gets DUNGEON.
        if (FindObjectOfType<MusicController>().MusicState == MusicController.MUSIC_STATE.MAIN_MENU)
        {
            switch (location)
            {
                case Locations.catacombsBoss:
                case Locations.prisonBoss:
                case Locations.altarBoss:
                    MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);
                    break;
                default:
                    MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);
                    break;
                case Locations._shop:
                case Locations.town:
                    MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.CAMP);
                    break;
                case Locations._ambush:
                    MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON_EVENT);
                    break;
            }

            FindObjectOfType<CameraController>().GetComponentInChildren<MusicController>().Init();
        }
        // The camera controller is enabled after the music choice on every scene load. Whether it
        // follows the player is set further down.
        FindObjectOfType<CameraController>().enabled = true;

        QM = FindObjectOfType<QuestManager>();

        // Both confirmation panels start hidden because Update's Escape and Confirm handling for
        // the pause screen tests whether they are active.
        LeaveWarning.SetActive(false);
        SaveWarning.SetActive(false);
        //ButtonExitAndSave
        ButtonExitAndSave.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSave");
        // GetInt returns 0 when the key is missing, so a player without "Ultimate" gets a disabled
        // save-and-exit button with a grey explanatory line. Boss arenas disable it too.
        // UpdateTranslation rebuilds the same label with the same rules, so the two blocks must be
        // kept in step.
        if (PlayerPrefs.GetInt("Ultimate") == 0)
        {
            Text text = ButtonExitAndSave.GetComponentInChildren<Text>();
            text.text += "\n<size=18><color=GREY>" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate") + "\n</color></size>";
            ButtonExitAndSave.interactable = false;
        }
        else if (BossArena)
        {
            Text text = ButtonExitAndSave.GetComponentInChildren<Text>();
            text.text += "\n<size=18><color=GREY>" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveBossArena") + "\n</color></size>";
            ButtonExitAndSave.interactable = false;
        }

        // This makes sure the key exists; later reads then see 0 rather than a missing value.
        if (!PlayerPrefs.HasKey("CurLocation"))
        {
            PlayerPrefs.SetInt("CurLocation", 0);
        }

        UseButton.gameObject.SetActive(false);
        // These Animators are cached once. Update and AddMoney drive their "Up" and "Update"
        // parameters, and ShowMessage drives "Show".
        moneyModAnim = moneyModText.GetComponent<Animator>();
        messageAnim = messageText.GetComponent<Animator>();

        DeathScreenAnim.gameObject.SetActive(false);
        // LoadPrefs activates every settings sub-screen while it applies the saved values to the
        // toggles and sliders. The whole settings panel is hidden only after that, so the controls
        // receive their values first.
        LoadPrefs();
        settings.Awake();
        SettingsGO.SetActive(false);
        HealButton.SetActive(false);
        stickSetComplete.SetActive(false);

        CheckDoors();

        // ExitPrefs resets "FirstAwake" to 0. After a run ends, the next Awake therefore records
        // the current Time.time as "FirstAwakeTime".
        if (PlayerPrefs.GetInt("FirstAwake") == 0)
        {
            PlayerPrefs.SetFloat("FirstAwakeTime", Time.time);
        }
        // Boss arenas build their WorldGrid here from the inspector-set origin and size. Other
        // scenes instead let the camera controller follow, and Start snaps the camera to the
        // player.
        if (BossArena)
        {
            WG = GetComponent<WorldGrid>();
            WG.InitGrid((int)bossArenaGridSize.x, (int)bossArenaGridSize.y);
            WG.GenerateGrid((int)bossArenaMinPosition.x, (int)bossArenaMinPosition.y, (int)bossArenaGridSize.x, (int)bossArenaGridSize.y);

        }
        else
        {
            FindObjectOfType<CameraController>().controled = true;
        }
        PetUI = GetComponentInChildren<PetUI_container>();

        // Color.clear acts as "no override" here. Any other ambient colour set on the
        // GenerationManager replaces the renderer's ambient light.
        if (GetComponentInChildren<GenerationManager>().cameraAmbient != Color.clear)
            FindObjectOfType<SFRenderer>().ambientLight = GetComponentInChildren<GenerationManager>().cameraAmbient;
    }

    private void Start()
    {
        // Toggling the inventory on and off five times leaves it inactive, and each OnEnable or
        // OnDisable handler under it runs five times.
        for (int i = 0; i < 5; i++)
        {
            InventoryGO.SetActive(true);
            InventoryGO.SetActive(false);
        }
        // The title is the localised location name plus, outside boss arenas, a space, the short
        // level label and curDungLvl. On level 3 this reads "<name> <label>3", and in an arena it
        // is just "<name>". StartInv1, ChangeState(PAUSE) and DeathScreen build the same string.
        locationName.text = SmartLocalization.LanguageManager.Instance.GetTextValue("locations_" + location.ToString()) + (BossArena ? "" : " " + SmartLocalization.LanguageManager.Instance.GetTextValue("main_lvl_short") + curDungLvl);
        // The greeting shows only in town, only if its object exists, and only when it has never
        // been shown and no raid has yet been completed. Time is slowed to 0.01 rather than 0. The
        // flag is saved at once, so the greeting appears a single time even if it is never closed.
        // HelloWorldClose restores the time scale.
        if (location == Locations.town && HelloWorldGo != null && PlayerPrefs.GetInt("helloWorld") == 0 && PlayerPrefs.GetInt("maxRaids") == 0)
        {
            HelloWorldGo.SetActive(true);
            Time.timeScale = 0.01f;
            PlayerPrefs.SetInt("helloWorld", 1);
            // The greeting's button is selected so that a gamepad Confirm can dismiss it.
            ES.SetSelectedGameObject(HelloWorldGo.GetComponentInChildren<Button>().gameObject);
        }
        else
        {
            if (HelloWorldGo != null)
                HelloWorldGo.SetActive(false);
            ChangeState(ScreenStates.GAME);
        }

        if (!BossArena)
        {
            // This needs a PlayerController in every non-arena scene, because the result is
            // dereferenced directly.
            FindObjectOfType<CameraController>().transform.position = FindObjectOfType<PlayerController>().transform.position;
        }

        SFX = FindObjectOfType<SFXController>();
        // Reset for each floor. CheckMobsOnFloor sets it to 1 when the floor or its boss is
        // cleared.
        PlayerPrefs.SetInt("thisIsClear", 0);
        timeFloorStart = Time.time;

        // Starts the first half-second FPS window.
        timeleft = updateInterval;

        if (location == Locations._shop)
            FindObjectOfType<PlayerController>().LoadPets();

        // StartInv1 runs 0.6 s after Start to show the floor title, and it in turn schedules
        // StartInv2 three seconds later.
        Invoke("StartInv1", 0.6f);

        // The skill-button layout is reset once per install. StickSettingsReset writes this key,
        // so later launches skip the reset.
        if (!PlayerPrefs.HasKey("1.20.1b.inputReset"))
            Invoke("StickSettingsReset", 0.6f);
    }

    public void LockTarget()
    {

    }

    public void SetCursor()
    {

    }

    /// <summary>
    /// StartInv2 is scheduled even when the title is suppressed, so the floor-reached quest
    /// condition is always sent about 3.6 s after Start.
    /// </summary>
    private void StartInv1()
    {
        if (ShowLocationTitle)
        {
            ShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("locations_" + location.ToString()) + (BossArena ? "" : " " + SmartLocalization.LanguageManager.Instance.GetTextValue("main_lvl_short") + curDungLvl), ShowFloorNameSound);
        }
        Invoke("StartInv2", 3f);
    }

    private void StartInv2()
    {
        // Tells the quest manager that this location, at this dungeon level, has been reached.
        QM.SendCondition(QuestTypes.MOVE_TO_FLOOR, location.ToString(), curDungLvl);
    }

    private void Update()
    {
        // Each frame adds timeScale / deltaTime to accum. Every 0.5 s of game time, the average is
        // computed and the window is reset. For example, 25 frames of 0.02 s at timeScale 1 add 50
        // each, giving fps = 50.
        if (fpsText != null)
        {
            timeleft -= Time.deltaTime;
            accum += Time.timeScale / Time.deltaTime;
            ++frames;

            if (!fpsText.gameObject.activeInHierarchy)
                fpsText.gameObject.SetActive(true);

            // The fps field is refreshed even when the readout is hidden, so other code can read
            // it regardless of the setting.
            if (timeleft <= 0.0f)
            {
                fps = accum / frames;
                if (showFPS)
                {
                    fpsText.text = System.String.Format("{0:F0}", fps);
                    // Below 10 the readout turns red, from 10 up to 24.x yellow, and from 25 up
                    // green.
                    if (fps < 10)
                        fpsText.color = Color.red;
                    else if (fps < 25)
                        fpsText.color = Color.yellow;
                    else
                        fpsText.color = Color.green;
                }
                else
                {
                    fpsText.text = string.Empty;
                }

                timeleft = updateInterval;
                accum = 0.0f;
                frames = 0;
            }
        }

        // On the death screen, a mouse press arms the skip flag for DeathScreen's count-ups.
        // Gamepad button 0 or 1 leaves the dungeon once the leave button is visible. The return
        // statement skips the rest of Update for that frame, including the money tick.
        if (screenState == ScreenStates.DEATHSCREEN)
        {
            #region InputPress for DeathScreen
            if (Input.GetMouseButtonDown(0))
            {
                InputPress = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                InputPress = false;
            }
            #endregion
            #region Gamepad buttons
            if (Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.JoystickButton1))
            {
                if (ButLeave.gameObject.activeInHierarchy)
                    ButtonLeave();
                return;
            }
            #endregion
        }

        #region PlayerSpawn
        // The player is looked up each frame until found. On the first find, the saved
        // visual-effects toggle and base regen are applied. If the run has just started
        // ("newDungeon" is 0), the current level and money are stored as the baselines DeathScreen
        // subtracts, and the flag is raised so later floors of the same run keep the originals.
        if (!playerChar)
        {
            if (GameObject.FindGameObjectWithTag("Player"))
            {
                playerChar = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
                //Refresh IM Effects Toggle
                ChangeImEffects();
                //Refresh HP Regen
                playerChar.HP_reg = 0.1f;

                if (PlayerPrefs.GetInt("newDungeon", 0) == 0)
                {
                    PlayerPrefs.SetInt("skillsDefault", playerChar.lvl);
                    PlayerPrefs.SetInt("moneyDefault", curMoney);
                    PlayerPrefs.SetInt("newDungeon", 1);
                    if (analyticsManager)
                        analyticsManager.StartTimer();
                }
            }
        }
        #endregion
        #region Money
        // Moves one pending coin per frame once nextMoney has passed. AddMoney(30) at t = 10
        // starts draining at t = 10.5 and finishes 30 frames later.
        if (moneyMod >= 1 && Time.time > nextMoney)
        {
            curMoney += 1;
            moneyMod -= 1;
        }

        // The animator's "Up" bool stays true while coins are pending. It is set only when the
        // text's grandparent object is active in the hierarchy.
        if (moneyModText.transform.parent.parent.gameObject.activeInHierarchy)
            moneyModAnim.SetBool("Up", moneyMod >= 1 ? true : false);
        // Totals below 10 are printed plainly because the "0,0" format pads to two digits and
        // would turn 5 into "05". Larger totals get group separators, so 12345 becomes "12,345"
        // under a culture that uses commas.
        curMoneyText.text = curMoney < 10 ? curMoney.ToString() : string.Format("{0:0,0}", curMoney);
        moneyModText.text = "+" + moneyMod.ToString();
        #endregion
        #region From last GM

        // In the inventory, the Inventory binding or Escape closes it.
        if (screenState == ScreenStates.INVENTORY)
        {
            if (KeyBinding.GetButtonDown((int)AllButtons.Inventory, false) || Input.GetKeyDown(KeyCode.Escape))
            {
                ShowInventory(false);
            }
        }
        else if (screenState == ScreenStates.PAUSE)
        {
            // Back in the pause screen closes the innermost layer first: a settings warning, then
            // settings (left open while the key-binding screen is showing), then the leave
            // warning, then the save warning, and only then the pause menu itself.
            if (KeyBinding.GetButtonDown((int)AllButtons.Pause, false)
                || KeyBinding.GetButtonDown((int)AllButtons.Cancel, false)
                || Input.GetKeyDown(KeyCode.Escape))
            {
                if (SettingsGO.activeInHierarchy)
                {
                    if (SettingsManager.Instance.warningGo.activeInHierarchy)
                        SettingsManager.Instance.WarningClose();
                    else if (!SettingsManager.Instance.inp_keyBindingScreen.activeInHierarchy)
                        ShowSettings(false);
                }
                else if (LeaveWarning.activeInHierarchy)
                {
                    ButtonLeaveWarning(false);
                }
                else if (SaveWarning.activeInHierarchy)
                {
                    ButtonSaveAndExitCancel();
                }
                else
                    ShowPauseMenu(false);
            }
            else if (KeyBinding.GetButtonDown((int)AllButtons.Confirm))
            {
                if (LeaveWarning.activeInHierarchy)
                    ButtonLeave();
                else if (SaveWarning.activeInHierarchy)
                    ButtonSaveAndExit();
                else if (SettingsManager.Instance.warningGo.activeInHierarchy)
                    SettingsManager.Instance.WarningConfirm();

            }
        }
        else if (screenState == ScreenStates.GAME)
        {
            if (KeyBinding.GetButtonDown((int)AllButtons.Pause, false) || Input.GetKeyDown(KeyCode.Escape))
            {
                ShowPauseMenu(true);
            }
            else if (KeyBinding.GetButtonDown((int)AllButtons.Inventory, false))
            {
                ShowInventory(true);
            }

            // Confirm is treated as an in-world action only when no UI element is selected. A
            // press starts the hold timer. With the heal button visible, holding fills B_Long,
            // whose fill equals the seconds held, and heals at 1 s. With it hidden, the press
            // frame has b_time 0, so the usable object fires immediately and the hold state
            // resets.
            if (ES.currentSelectedGameObject == null)
            {
                if (KeyBinding.GetButtonDown((int)AllButtons.Confirm, false))
                {
                    b_press = true;
                    B_Long.fillAmount = 0;
                    b_time = 0;
                }
                else if (KeyBinding.GetButtonUp((int)AllButtons.Confirm, false))
                {
                    b_press = false;
                    B_Long.fillAmount = 0;
                    b_time = 0;
                }

                if (b_press)
                {
                    Debug.Log("b_press is " + KeyBinding.GetButton((int)AllButtons.Confirm).ToString() + ", b_time: " + b_time);
                    if (HealButton.activeInHierarchy && KeyBinding.GetButton((int)AllButtons.Confirm))
                    {
                        b_time += Time.deltaTime;

                        if (b_time >= 1f)
                        {
                            HealMe();
                        }
                        else
                        {
                            B_Long.fillAmount = b_time;
                        }
                    }
                    else
                    {
                        // After a completed heal, the heal button is hidden and b_time is at least
                        // 1, so this branch only resets the hold state and does not also use the
                        // object.
                        if (usableObjectTarget && b_time < 0.1f)
                        {
                            UseIUO();
                        }

                        b_press = false;
                        B_Long.fillAmount = 0;
                        b_time = 0;
                    }
                }
            }
            else
            {
                // While a menu element is selected, the hold state is cleared so that menu
                // navigation cannot start a heal.
                b_press = false;
                B_Long.fillAmount = 0;
                b_time = 0;
            }
        }
        else if (screenState == ScreenStates.OTHER)
        {
            // In the OTHER state, Cancel or Confirm closes an open help box or the fullscreen map.
            // Each closes a single layer and ends the frame.
            if (TextBox.activeInHierarchy)
            {
                if (KeyBinding.GetButtonDown((int)AllButtons.Cancel)
                || KeyBinding.GetButtonDown((int)AllButtons.Confirm))
                {
                    HelpClose();
                    return;
                }
            }

            if (rightBar.MapFullscreen.gameObject.activeInHierarchy)
            {
                if (KeyBinding.GetButtonDown((int)AllButtons.Cancel)
                || KeyBinding.GetButtonDown((int)AllButtons.Confirm))
                {
                    rightBar.ShowMapScreen(false);
                    return;
                }
            }
        }
        #endregion
    }

    private void FixedUpdate()
    {
        // The new-item badge follows the "NewItem" pref, polled every physics step. ShowInventory
        // and ExitPrefs set the pref to 0.
        if (!InvNew.activeInHierarchy && PlayerPrefs.GetInt("NewItem") == 1)
        {
            InvNew.SetActive(true);
        }
        else if (InvNew.activeInHierarchy && PlayerPrefs.GetInt("NewItem") == 0)
        {
            InvNew.SetActive(false);
        }

        // Shows the count as remaining/total, for example "7/20". It is blank when the counter is
        // off, when no mobs remain, or in boss arenas.
        if (MobsCounter && mobsGo.Count > 0 && !BossArena)
        {
            mobCountText.text = mobsGo.Count + "/" + mobsCount;
        }
        else
        {
            mobCountText.text = string.Empty;
        }
    }

    /// <summary>
    /// Undoes the greeting's 0.01 time scale set in Start and returns to play.
    /// </summary>
    public void HelloWorldClose()
    {
        HelloWorldGo.SetActive(false);
        Time.timeScale = 1f;
        ChangeState(ScreenStates.GAME);
    }

    /// <summary>
    /// Restores run values and then applies every saved setting to its control and to the systems
    /// behind it. The Change* calls re-save the same values, so prefs and controls stay in
    /// agreement. Awake calls this before the settings panel is hidden.
    /// </summary>
    private void LoadPrefs()
    {
        curMoney = PlayerPrefs.GetInt("money");
        // Defaults to level 1 when no level has been saved yet.
        curDungLvl = PlayerPrefs.GetInt("curDeep", 1);
        curBossLvl = BossArena && FindObjectOfType<BossAI>() ? FindObjectOfType<BossAI>()._creature.lvl : 0;
        curGems = PlayerPrefs.GetInt("curGems");
        gemsDefault = PlayerPrefs.GetInt("gems");
        // Applies the saved language, where 1 means Russian and anything else English, and
        // retranslates the visible texts.
        ChangeLang(PlayerPrefs.GetInt("lang"));
        #region SETTINGS MENU
        // The settings block runs only when the settings UI is wired up, which is tested through
        // toggleShowFPS.
        if (toggleShowFPS != null)
        {
            #region 1.20.1 Inputs
            // Every settings screen and input object is switched on so its components are live
            // while values are applied. ChangeInputType below then shows only the chosen input
            // screen. The settings pages stay on until UpdateSettingsScreen picks one.
            foreach (GameObject item in settinsScreens)
            {
                item.SetActive(true);
            }
            #endregion
            #region 1.20.1 Inputs
            foreach (GameObject item in inputGO)
            {
                item.SetActive(true);
            }
            foreach (GameObject item in inputTypesScreens)
            {
                item.SetActive(true);
            }
            #endregion
            GetComponent<PlayerInputManager>().togVibr.isOn = PlayerPrefs.GetInt("vibration", 1) == 1;
            #region 1.20.1 Inputs
            // Dynamic joystick positioning is forced on before the stick toggles are read.
            // OnChangeMoveVJ and OnChangeStickRun then apply those toggles to the input manager.
            GetComponentInChildren<UltimateJoystick>().dynamicPositioning = true;
            GetComponentInChildren<UltimateJoystick>().UpdatePositioning();
            GetComponent<PlayerInputManager>().togStick.isOn = PlayerPrefs.GetInt("stick", 1) == 1;
            GetComponent<PlayerInputManager>().togStickRun.isOn = PlayerPrefs.GetInt("run", 0) == 1;
            GetComponent<PlayerInputManager>().OnChangeMoveVJ();
            GetComponent<PlayerInputManager>().OnChangeStickRun();
            #endregion
            toggleShowFPS.isOn = PlayerPrefs.GetInt("fps") == 1;
            toggleImEffects.isOn = PlayerPrefs.GetInt("imEffects", 1) == 1;
            togglePopups.isOn = PlayerPrefs.GetInt("popup", 1) == 1;
            ChangeFPS();
            ChangePopups();
            sliderSensivity.value = PlayerPrefs.GetFloat("sens2", 3);
            ChangeSensivity();
            sliderArrowsSize.value = PlayerPrefs.GetFloat("arrows", 1);
            ChangeArrowsSize();
            #region 1.20.1 Inputs
            // Both copies of the hide and minimise toggles load the same saved value. Calling with
            // index 0 treats the first toggle of each pair as the source and applies the result to
            // inputGO[2] and inputGO[3].
            toggleHideUI.isOn = PlayerPrefs.GetInt("uiHide", 0) == 1;
            toggleHideUI2.isOn = PlayerPrefs.GetInt("uiHide", 0) == 1;
            toggleMinUI.isOn = PlayerPrefs.GetInt("uiMin", 0) == 1;
            toggleMinUI2.isOn = PlayerPrefs.GetInt("uiMin", 0) == 1;
            GamepadUI_hide(0);
            GamepadUI_min(0);
            ChangeInputType(PlayerPrefs.GetInt("input", 0));
            #endregion
            toggleDirArrow.isOn = PlayerPrefs.GetInt("dirArrow", 1) == 1;
            toggleCamOffset.isOn = PlayerPrefs.GetInt("camSmart", 1) == 1;
            // The frame cap is saved as 30 or 60. The toggle is on for 30, which is also the
            // default for a first launch.
            toggleFPS_limit.isOn = PlayerPrefs.GetInt("targetFPS", 30) == 30;
            toggleAutoTarget.isOn = PlayerPrefs.GetInt("autoTarget", 1) == 1;
            toggleTargetCursor.isOn = PlayerPrefs.GetInt("cursorTarget") == 1;
            toggleMouseTarget.isOn = PlayerPrefs.GetInt("mouseTarget") == 1;
            ChangeFPS_limit();
            sliderCamSmooth.value = PlayerPrefs.GetFloat("CamSmooth", 0.085f);

            // The camera controller may not be assigned yet during Awake, so it is looked up
            // before the camera settings are applied to it.
            if (CC == null)
                CC = FindObjectOfType<CameraController>();
            CC.smartCamera = toggleCamOffset.isOn;
            CC.smooth = sliderCamSmooth.value;
            toggleCamShake.isOn = PlayerPrefs.GetInt("camShake", 1) == 1;
            CC.shake = toggleCamShake.isOn;
            toggleFloats.isOn = PlayerPrefs.GetInt("popupFloat", 1) == 1;
            floatValues = toggleFloats.isOn;
            // The zoom slider takes its value from the camera controller rather than from a pref
            // of this class.
            sliderCamScroll.value = CC.ScrollGet();

            // stickSetComplete is switched on only while the skill-button size and alpha are
            // applied, then switched off again.
            stickSetComplete.SetActive(true);
            float skillsAlpha = PlayerPrefs.GetFloat("butSkillAlpha", defaultSkillAlpha);
            skillsButtonsSize.value = PlayerPrefs.GetFloat("butSkillScale", defaultSkillScale);
            skillsButtonsAlpha.value = skillsAlpha;
            skillsButtonsSizeText.text = skillsButtonsSize.value.ToString();
            skillsButtonsAlphaText.text = skillsButtonsAlpha.value.ToString();
            Debug.Log("skillsButtonsAlpha.value: " + skillsButtonsAlpha.value);
            foreach (Image item in skillsButtons)
            {
                // Background images use the slider plus 0.5 for scale and minus 0.2 for alpha,
                // while icons use the slider value for scale and plus 0.3 for alpha. With size 1
                // and alpha 0.6, backgrounds become scale 1.5 and alpha 0.4, and icons scale 1 and
                // alpha 0.9. ButtonsSkillsChange and StickSettingsReset use the same offsets.
                item.transform.localScale = new Vector3(skillsButtonsSize.value + 0.5f, skillsButtonsSize.value + 0.5f, skillsButtonsSize.value + 0.5f);
                item.color = new Color(item.color.r, item.color.g, item.color.b, skillsButtonsAlpha.value - 0.2f);
            }

            foreach (Image item in skillsButtonsIcons)
            {
                item.color = new Color(item.color.r, item.color.g, item.color.b, skillsButtonsAlpha.value + 0.3f);
                item.transform.localScale = new Vector3(skillsButtonsSize.value, skillsButtonsSize.value, skillsButtonsSize.value);
            }
            stickSetComplete.SetActive(false);
        }
        #endregion
    }

    /// <summary>
    /// Saved money includes coins still pending in moneyMod, so nothing picked up is lost if the
    /// scene ends mid-count. The level is stored per class, under "curPoints" plus the class's
    /// integer value. playerChar must already be set.
    /// </summary>
    public void SavePrefs()
    {
        PlayerPrefs.SetInt("money", curMoney + moneyMod);
        PlayerPrefs.SetInt("curGems", curGems);
        PlayerPrefs.SetInt("curPoints" + (int)playerChar.charClass, playerChar.lvl);
    }

    /// <summary>
    /// Ends a run. It bumps the raid count, records the deepest floor and the per-location endless
    /// record, reports scores, and converts carried items into saved money. It then resets every
    /// run key and deletes the saved floor seed. Callers run SavePrefs first so that "money"
    /// already holds this run's coins.
    /// </summary>
    private void ExitPrefs()
    {
        PlayerPrefs.SetInt("maxRaids", PlayerPrefs.GetInt("maxRaids") + 1);
        PlayerPrefs.SetInt("NewItem", 0);
        PlayerPrefs.SetInt("clearsList", 0);
        // maxDeep becomes the larger of its current value and realDeep + 1. With realDeep 4 and
        // maxDeep 3, maxDeep becomes 5.
        if (PlayerPrefs.GetInt("realDeep") + 1 > PlayerPrefs.GetInt("maxDeep"))
            PlayerPrefs.SetInt("maxDeep", PlayerPrefs.GetInt("realDeep") + 1);
        // In endless mode, the floors cleared this run replace the stored record for this location
        // only when they beat it.
        if (PlayerPrefs.GetInt("Endless") == 1)
            if (PlayerPrefs.GetInt("clearFloors") > PlayerPrefs.GetInt(location.ToString() + "Endless"))
                PlayerPrefs.SetInt(location.ToString() + "Endless", PlayerPrefs.GetInt("clearFloors"));

        //Play Service
        try
        {
            if (Social.localUser.authenticated)
            {
                // The full-inventory achievement fires only when the item count exactly equals the
                // base size plus the size modifier.
                if (playerChar.inventory.Count == (int)playerChar.invSize + playerChar.inv_mod)
                {
                    Social.ReportProgress("PLAY_GAMES_ID_ALL_SLOTS", 100, (bool success) =>
                    {
                    });
                }
                Social.ReportScore(PlayerPrefs.GetInt("maxDeep"), "PLAY_GAMES_ID_MAX_DEEP", (bool success) =>
                {
                });
                Social.ReportScore(PlayerPrefs.GetInt("maxRaids"), "PLAY_GAMES_ID_MAX_RAIDS", (bool success) =>
                {
                });
                Social.ReportScore(PlayerPrefs.GetInt("LvlUp"), "PLAY_GAMES_ID_LVL_UP", (bool success) =>
                {
                });
                Social.ReportScore(PlayerPrefs.GetInt("KilledMonsters"), "PLAY_GAMES_ID_KILLED_MONSTERS", (bool success) =>
                {
                });
            }
        }
        catch { }

        // Carried items are valued as follows: trash at full price; equipment at one fifth of its
        // price, using integer division so 99 gives 19; and non-passive usables at price times
        // stack count, but only while the pref under the item's name is at most 1. DeathScreen
        // uses the same rule for its items row.
        int itemsPrice = 0;

        for (int i = 0; i < playerChar.inventory.Count; i++)
        {
            if (playerChar.inventory[i] is SO_ItemTrash)
            {
                itemsPrice += playerChar.inventory[i].Price;
            }
            else if (playerChar.inventory[i] is SO_ItemEquip)
            {
                itemsPrice += (playerChar.inventory[i].Price / 5);
            }
            else if ((playerChar.inventory[i] is SO_ItemUsable) && !((SO_ItemUsable)playerChar.inventory[i]).passive)
            {
                if (PlayerPrefs.GetInt(playerChar.inventory[i].Name) <= 1)
                    itemsPrice += playerChar.inventory[i].Price * ((SO_ItemUsable)playerChar.inventory[i]).count;
            }
        }

        // The new total is clamped at zero, so a negative sum stores 0.
        PlayerPrefs.SetInt("money",
            PlayerPrefs.GetInt("money") + itemsPrice > 0 ? PlayerPrefs.GetInt("money") + itemsPrice : 0);
        PlayerPrefs.SetInt("FirstMoneyTime", 1);
        // These keys restart the next run: level 1, no cleared floors, a fresh baseline snapshot
        // ("newDungeon" 0), and depth 0. Deleting the seed means the floor cannot be resumed.
        PlayerPrefs.SetInt("curDeep", 1);
        PlayerPrefs.SetInt("clearFloors", 0);
        PlayerPrefs.SetInt("newDungeon", 0);
        PlayerPrefs.SetInt("realDeep", 0);
        PlayerPrefs.SetInt("FirstAwake", 0);
        PlayerPrefs.DeleteKey("SeedJSON");
        PlayerPrefs.Save();
        AdManager.PlayGamesSendEvent("PLAY_GAMES_ID_EVENT_MONEY", (uint)itemsPrice);
    }

    /// <summary>
    /// Each state sets the time scale along with its panels. GAME runs at 1 and clears the UI
    /// selection so gamepad Confirm acts in the world. PAUSE and INVENTORY freeze time, and select
    /// a default element for gamepad navigation. DEATHSCREEN, INPUT_SETTINGS and OTHER only freeze
    /// time and leave panel visibility to their callers.
    /// </summary>
    public void ChangeState(ScreenStates state)
    {
        screenState = state;
        switch (screenState)
        {
            case ScreenStates.GAME:
                Time.timeScale = 1f;
                PauseGO.SetActive(false);
                InventoryGO.SetActive(false);
                TextBox.SetActive(false);
                if (rightBar)
                    rightBar.MapFullscreen.SetActive(false);
                // The EventSystem is looked up again here because ChangeState can be reached
                // before Awake's cached reference is usable.
                if (!ES)
                    ES = FindObjectOfType<EventSystem>();
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates.PAUSE:
                Time.timeScale = 0f;
                PauseGO.SetActive(true);
                PauseMenuContainer.SetActive(true);
                SettingsGO.SetActive(false);
                InventoryGO.SetActive(false);
                // Pausing retranslates all active texts and rebuilds the cleared-floors line and
                // the location title, so a language change made elsewhere shows up at once.
                UpdateTranslation();
                locationCleared.text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_floorsCleaned") + ": " + PlayerPrefs.GetInt("clearFloors", 0);
                locationName.text = SmartLocalization.LanguageManager.Instance.GetTextValue("locations_" + location.ToString()) + (BossArena ? "" : " " + SmartLocalization.LanguageManager.Instance.GetTextValue("main_lvl_short") + curDungLvl);
                ES.SetSelectedGameObject(DefPause);
                break;
            case ScreenStates.INVENTORY:
                Time.timeScale = 0f;
                InventoryGO.SetActive(true);
                PauseGO.SetActive(false);
                // Opening the inventory always starts on tab 0.
                GetComponentInChildren<InventoryTabs>().ChangeTab(0);
                ES.SetSelectedGameObject(DefInventory);
                break;
            case ScreenStates.DEATHSCREEN:
            case ScreenStates.INPUT_SETTINGS:
            case ScreenStates.OTHER:
                Time.timeScale = 0f;
                break;
        }
    }

    /// <summary>
    /// Brings panels in line with screenState by inspecting the time scale. It acts only when the
    /// time scale is exactly 1 (for non-GAME states) or exactly 0 (for GAME), so slowed values such
    /// as 0.15 or 0.01 leave everything unchanged.
    /// </summary>
    private void UpdateScreen()
    {
        print("timeScale: " + Time.timeScale);
        if (screenState == ScreenStates.GAME)
        {
            if (Time.timeScale == 0f)
            {
                Time.timeScale = 1f;
                PauseGO.SetActive(false);
                InventoryGO.SetActive(false);
                HelpClose();
                rightBar.ShowMapScreen(false);
            }
        }
        else
        {
            if (Time.timeScale == 1f)
            {
                Time.timeScale = 0f;
                if (screenState == ScreenStates.PAUSE)
                {
                    PauseGO.SetActive(true);
                    SettingsGO.SetActive(false);
                    InventoryGO.SetActive(false);
                    UpdateTranslation();
                }
                else if (screenState == ScreenStates.INVENTORY)
                {
                    InventoryGO.SetActive(true);
                    PauseGO.SetActive(false);
                    GetComponentInChildren<InventoryTabs>().ChangeTab(0);
                }
            }
        }
    }

    /// <summary>
    /// Every active Text whose GameObject name is a localisation key receives that key's value.
    /// FindObjectsOfType skips inactive objects, which is why ChangeLang briefly activates
    /// stickSetComplete before calling this. The save-and-exit label is then rebuilt with the same
    /// rules as in Awake.
    /// </summary>
    public void UpdateTranslation()
    {
        Text[] texts = FindObjectsOfType<Text>();

        for (int i = 0; i < texts.Length; i++)
        {
            if (SmartLocalization.LanguageManager.Instance.HasKey(texts[i].name))
                texts[i].text = SmartLocalization.LanguageManager.Instance.GetTextValue(texts[i].name);
        }

        //ButtonExitAndSave
        ButtonExitAndSave.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSave");
        if (PlayerPrefs.GetInt("Ultimate") == 0)
        {
            Text text = ButtonExitAndSave.GetComponentInChildren<Text>();
            text.text += "\n<size=18><color=GREY>" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveUltimate") + "\n</color></size>";
            ButtonExitAndSave.interactable = false;
        }
        else if (BossArena)
        {
            Text text = ButtonExitAndSave.GetComponentInChildren<Text>();
            text.text += "\n<size=18><color=GREY>" + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_exitSaveBossArena") + "\n</color></size>";
            ButtonExitAndSave.interactable = false;
        }
    }

    /// <summary>
    /// Applies the gold-find bonus as a percentage and truncates the result. 100 coins with a 25
    /// bonus become 125, while 7 coins with a 10 bonus become (int)7.7 = 7. The coins join moneyMod
    /// and start counting into curMoney 0.5 s after the latest pickup.
    /// </summary>
    public void AddMoney(int count)
    {
        count = (int)(count * (1f + playerChar.getGoldModEffect / 100f));
        moneyMod += count;
        nextMoney = Time.time + 0.5f;
        if (moneyModText.gameObject.activeInHierarchy)
            moneyModAnim.SetTrigger("Update");
    }

    /// <summary>
    /// Adds straight to the saved gem total. curGems and the death-screen gems row are not changed.
    /// </summary>
    public void AddCrystall(int i)
    {
        PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + i);
    }

    /// <summary>
    /// Shows a message through the "Show" trigger. The sound is optional, and the SFX controller is
    /// looked up lazily because this can run before Start assigns it.
    /// </summary>
    public void ShowMessage(string message, AudioClip sound = null)
    {
        messageText.text = message;
        messageAnim.SetTrigger("Show");
        //Sound
        if (sound)
        {
            if (!SFX)
                SFX = FindObjectOfType<SFXController>();
            SFX.PlaySFX(sound, SFX.transform.position);
        }
    }

    /// <summary>
    /// SavePrefs always runs on quit. ExitPrefs runs only while deleteKey is set, so a
    /// save-and-exit or an Ultimate focus-loss save keeps the run alive.
    /// </summary>
    void OnApplicationQuit()
    {
        SavePrefs();
        if (deleteKey)
            ExitPrefs();
    }

    /// <summary>
    /// Only spawners on active objects are found, so spawners on inactive objects keep their
    /// current state.
    /// </summary>
    void ActivateSpawners(bool enable)
    {
        Spawner[] spawners = FindObjectsOfType<Spawner>();
        for (int i = 0; i < spawners.Length; i++)
        {
            spawners[i].enabled = enable;
        }
    }

    /// <summary>
    /// The loop walks backwards so RemoveAt does not shift entries that are still unvisited.
    /// Unity's overloaded null check also catches objects that have been destroyed.
    /// </summary>
    public void UpdateBloodList()
    {
        if (bloodsGo.Count > 0)
        {
            for (int i = bloodsGo.Count - 1; i >= 0; i--)
            {
                if (bloodsGo[i] == null)
                    bloodsGo.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Handles one mob death. It updates lifetime counters, clears the floor when the last mob in
    /// the list dies, or handles a boss kill. It then checks the kill-count achievements and
    /// notifies quests and analytics. Objects without a Mob component are ignored.
    /// </summary>
    public void CheckMobsOnFloor(GameObject mob)
    {
        Mob mobStat = mob.GetComponent<Mob>();

        if (!mobStat)
        {
            return;
        }

        if (Social.localUser.authenticated)
        {
            try
            {
                if (PlayerPrefs.GetInt("firstBlood") == 0)
                {
                    Social.ReportProgress("PLAY_GAMES_ID_FIRST_BLOOD", 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            PlayerPrefs.SetInt("firstBlood", 1);
                        }
                    });
                }
            }
            catch { }
            // Undead kills are counted only while the player is signed in to the social service
            // and the counter is not -1.
            if (mobStat.mobClass == Mob.MobClassess.undead && PlayerPrefs.GetInt("undeadKiller") != -1)
            {
                PlayerPrefs.SetInt("undeadKiller", PlayerPrefs.GetInt("undeadKiller") + 1);
            }
        }
        // A kill adds to "KilledMonsters" only if the mob was still in the list, so repeated calls
        // for the same mob count it once.
        if (mobsGo.Contains(mob))
        {
            PlayerPrefs.SetInt("KilledMonsters", PlayerPrefs.GetInt("KilledMonsters") + 1);
            mobsGo.Remove(mob);
        }
        // A boss kill counts as a clear on its own: it shows the fall message, adds a cleared
        // floor, spawns the stairs arrow regardless of the arrow setting, and heals fully. The
        // empty-list clear below is then skipped for this call.
        if (mobStat.mobPriority == Mob.MobPriority.boss)
        {
            ShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("GiantFallCaps"));
            PlayerPrefs.SetInt("godslayer", PlayerPrefs.GetInt("godslayer") + 1);
            PlayerPrefs.SetInt("clearFloors", PlayerPrefs.GetInt("clearFloors", 0) + 1);
            PlayerPrefs.SetInt("thisIsClear", 1);
            Instantiate(StairsArrow, playerChar.transform.position, Quaternion.identity);
            HealMe();
        }
        else if (mobsGo.Count == 0)
        {
            // An emptied list clears the floor in normal dungeons, and among boss arenas only in
            // an ambush, with a different message for each.
            if (!BossArena || location == Locations._ambush)
            {
                if (!BossArena)
                {
                    ShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("FloorCleanedCaps"));
                }
                else if (location == Locations._ambush)
                {
                    ShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("FloorClearedAmbush"));
                }
                PlayerPrefs.SetInt("clearFloors", PlayerPrefs.GetInt("clearFloors", 0) + 1);
                PlayerPrefs.SetInt("thisIsClear", 1);
                // The stairs arrow follows the saved direction-arrow setting. The pref is read
                // directly instead of the toggle.
                if (PlayerPrefs.GetInt("dirArrow", 1) == 1)
                {
                    Instantiate(StairsArrow, playerChar.transform.position, Quaternion.identity);
                }
                #region Google+ Achievs
                try
                {
                    if (Social.localUser.authenticated)
                    {
                        if (!BossArena || location == Locations._ambush)
                        {
                            // The quick-clear achievement needs the clear within 45 s of Start,
                            // measured in game time. A PlayerPrefs key latches it once the report
                            // succeeds.
                            if (Time.time - timeFloorStart <= 45f && !PlayerPrefs.HasKey("professional"))
                            {
                                Social.ReportProgress("PLAY_GAMES_ID_PROFESSIONAL", 100.0f, (bool success) =>
                                {
                                    if (success)
                                    {
                                        PlayerPrefs.SetFloat("professional", 1);
                                    }
                                });
                            }

                            if (PlayerPrefs.GetInt("normalAttack") == 0 && !PlayerPrefs.HasKey("justForLuls"))
                            {
                                Social.ReportProgress("PLAY_GAMES_ID_NORMAL_ATTACK", 100.0f, (bool success) =>
                                {
                                    if (success)
                                    {
                                        PlayerPrefs.SetFloat("justForLuls", 1);
                                    }
                                });
                            }

                            if (PlayerPrefs.GetInt("clearsList") >= 9 && !PlayerPrefs.HasKey("springClear"))
                            {
                                Social.ReportProgress("PLAY_GAMES_ID_CLEARS_LIST", 100.0f, (bool success) =>
                                {
                                    if (success)
                                    {
                                        PlayerPrefs.SetFloat("springClear", 1);
                                    }
                                });
                            }
                        }
                    }
                }
                catch
                {
                }
                #endregion

                // After a clear, spawners stop, the hold-to-heal button appears, and regen
                // triples, so the 0.1 set when the player was found becomes 0.3.
                ActivateSpawners(false);
                HealButton.SetActive(true);
                playerChar.HP_reg *= 3;
            }
        }
        // Mini-boss and elite kills add to their own counters whether or not the floor was cleared
        // by this kill.
        if (mobStat.mobPriority == Mob.MobPriority.miniBoss)
        {
            ShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("mobMiniBoss_" + mobStat.creatureID) + " "
                + SmartLocalization.LanguageManager.Instance.GetTextValue("FloorClearedMiniBoss"));
            PlayerPrefs.SetInt("monsterHunter", PlayerPrefs.GetInt("monsterHunter") + 1);
        }
        else if (mobStat.mobPriority == Mob.MobPriority.elite)
        {
            PlayerPrefs.SetInt("giantHunter", PlayerPrefs.GetInt("giantHunter") + 1);
        }

        #region Google+ Achievs
        try
        {
            if (Social.localUser.authenticated)
            {
                // Each achievement fires once its counter reaches the threshold. On a successful
                // report, a companion key is set to -1 so it is not reported again. For example,
                // "KilledMonsters" reaching 200 reports once and latches "KilledMonsters1".
                if (PlayerPrefs.GetInt("undeadKiller2") != -1 && PlayerPrefs.GetInt("undeadKiller") >= 300)
                {
                    Social.ReportProgress("PLAY_GAMES_ID_UNDEAD_KILLER", 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            PlayerPrefs.SetInt("undeadKiller2", -1);
                        }
                    });
                }

                if (PlayerPrefs.GetInt("KilledMonsters1") != -1 && PlayerPrefs.GetInt("KilledMonsters") >= 200)
                {
                    Social.ReportProgress("PLAY_GAMES_ID_KILLED_200", 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            PlayerPrefs.SetInt("KilledMonsters1", -1);
                        }
                    });
                }
                if (PlayerPrefs.GetInt("KilledMonsters2") != -1 && PlayerPrefs.GetInt("KilledMonsters") >= 800)
                {
                    Social.ReportProgress("PLAY_GAMES_ID_KILLED_800", 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            PlayerPrefs.SetInt("KilledMonsters2", -1);
                        }
                    });
                }
                if (PlayerPrefs.GetInt("KilledMonsters3") != -1 && PlayerPrefs.GetInt("KilledMonsters") >= 2000)
                {
                    Social.ReportProgress("PLAY_GAMES_ID_KILLED_2000", 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            PlayerPrefs.SetInt("KilledMonsters3", -1);
                        }
                    });
                }
                if (PlayerPrefs.GetInt("KilledMonsters4") != -1 && PlayerPrefs.GetInt("KilledMonsters") >= 10000)
                {
                    Social.ReportProgress("PLAY_GAMES_ID_KILLED_10000", 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            PlayerPrefs.SetInt("KilledMonsters4", -1);
                        }
                    });
                }

                if (PlayerPrefs.GetInt("godslayer2") != -1 && PlayerPrefs.GetInt("godslayer") >= 50)
                {
                    Social.ReportProgress("PLAY_GAMES_ID_GODSLAYER", 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            PlayerPrefs.SetInt("godslayer2", -1);
                        }
                    });
                }
                if (PlayerPrefs.GetInt("monsterHunter2") != -1 && PlayerPrefs.GetInt("monsterHunter") >= 50)
                {
                    Social.ReportProgress("PLAY_GAMES_ID_MONSTER_HUNTER", 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            PlayerPrefs.SetInt("monsterHunter2", -1);
                        }
                    });
                }
                if (PlayerPrefs.GetInt("giantHunter2") != -1 && PlayerPrefs.GetInt("giantHunter") >= 50)
                {
                    Social.ReportProgress("PLAY_GAMES_ID_GIANT_HUNTER", 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            PlayerPrefs.SetInt("giantHunter2", -1);
                        }
                    });
                }
            }
        }
        catch { }
        #endregion

        // Quests are told the creature ID and its class name, so quests can match either a
        // specific creature or a whole class.
        QM.SendCondition(QuestTypes.KILLING_MONSTERS, mobStat.creatureID, 0);
        QM.SendCondition(QuestTypes.KILLING_MONSTERS_CLASS, mobStat.mobClass.ToString(), 0);

        if (analyticsManager)
            analyticsManager.OnKillingMob(mobStat);
    }
    /// <summary>
    /// fixedDeltaTime is scaled together with timeScale so that physics keeps the same number of
    /// steps per real second: 0.6 gives 0.012, and restoring 1 gives back 0.02.
    /// </summary>
    IEnumerator SlowMo(float time)
    {
        Time.timeScale = 0.6f;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
        yield return new WaitForSeconds(time);
        Time.timeScale = 1f;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
    }

    /// <summary>
    /// Death handling runs once per death. It leaves two blood splats and consumes the first
    /// resurrection item in the inventory, removing its effect. Enemies within 5 units on the
    /// player's target layers that were targeting the player lose their target. The run then
    /// continues through RessurectionCoroutine if an item was used, otherwise through DeathScreen.
    /// </summary>
    public void ReloadDungeon()
    {
        if (!deathOnce)
        {
            playerChar.CreateBlood();
            playerChar.CreateBlood();
            deathOnce = true;

            #region Ressurection
            bool anyRessurector = false;
            foreach (SO_Item item in playerChar.inventory)
            {
                if (item is SO_ItemUsable && ((SO_ItemUsable)item).effect.buffType == BuffTypes.Ressurection)
                {
                    anyRessurector = true;
                    // Removing the item during the foreach is followed immediately by break, so
                    // enumeration does not continue over the modified list.
                    playerChar.inventory.Remove(item);
                    playerChar.RemoveEffect(((SO_ItemUsable)item).effect);
                    break;
                }
            }
            #endregion
            Collider2D[] colls = Physics2D.OverlapCircleAll(playerChar.transform.position, 5f, playerChar.ctrl.targets);
            foreach (Collider2D item in colls)
            {
                if (item.GetComponent<AIController>() && item.GetComponent<AIController>()._target == playerChar.transform)
                {
                    item.GetComponent<AIController>()._target = null;
                }
            }
            if (anyRessurector)
            {
                StartCoroutine(RessurectionCoroutine());
            }
            else
            {
                try
                {
                    if (Social.localUser.authenticated && PlayerPrefs.GetInt("firstBlood") == 0)
                    {
                        Social.ReportProgress("PLAY_GAMES_ID_FIRST_BLOOD", 100.0f, (bool success) =>
                        {
                            if (success)
                            {
                                PlayerPrefs.SetInt("firstBlood", 1);
                            }
                        });
                    }
                }
                catch { }

                // The player is hidden rather than destroyed, so Ressurect and ButtonLeave can
                // reactivate the same object.
                playerChar.gameObject.SetActive(false);
                StartCoroutine(DeathScreen());
            }
        }
    }

    /// <summary>
    /// Realtime waits are used because time is slowed while this runs. The player is hidden for 1.5
    /// real seconds. On return, every Mob within 1.5 units takes 50 damage and the player is fully
    /// healed. Then 0.3 real seconds at half speed follow before normal time and the death guard
    /// are restored.
    /// </summary>
    IEnumerator RessurectionCoroutine()
    {
        Destroy(Instantiate(playerChar.bloodParticle, playerChar.transform.position - playerChar.transform.forward, Quaternion.identity), 1f);
        playerChar.gameObject.SetActive(false);
        Time.timeScale = 0.2f;
        yield return new WaitForSecondsRealtime(1.5f);
        playerChar.gameObject.SetActive(true);
        Collider2D[] colls = Physics2D.OverlapCircleAll(playerChar.transform.position, 1.5f);
        foreach (Collider2D item in colls)
        {
            if (item.GetComponent<Mob>())
                item.GetComponent<Mob>().SetDamage(50f);
        }
        HealMe();
        Time.timeScale = 0.5f;
        yield return new WaitForSecondsRealtime(0.3f);
        Time.timeScale = 1f;
        deathOnce = false;
        yield break;
    }

    /// <summary>
    /// Slows time to 0.15 for 2 real seconds and deletes the saved seed so the floor cannot be
    /// resumed. It then freezes time, shows the death screen, and reveals result rows one at a
    /// time: levels, coins, item value, gems, floors. index advances only for rows that appear, so
    /// the rows stack without gaps. Every wait must be realtime because the time scale is 0.
    /// </summary>
    IEnumerator DeathScreen()
    {
        Time.timeScale = 0.15f;
        PlayerPrefs.DeleteKey("SeedJSON");
        yield return new WaitForSecondsRealtime(2f);
        DeathScreenAnim.gameObject.SetActive(true);
        DeathScreenAnim.GetComponentInChildren<Text>().color = new Color(1f, 0f, 0f, 0f);
        DeathScreenAnim.GetComponentInChildren<Image>().color = new Color(0f, 0f, 0f, 0f);
        DeathScreenAnim.SetBool("Show", true);
        ChangeState(ScreenStates.DEATHSCREEN);
        FindObjectOfType<CameraController>().Stop();
        locationNameDeath.text = SmartLocalization.LanguageManager.Instance.GetTextValue("locations_" + location.ToString()) + (BossArena ? "" : " " + SmartLocalization.LanguageManager.Instance.GetTextValue("main_lvl_short") + curDungLvl);
        Time.timeScale = 0f;
        DeathScreenAnim.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("YOU_DIE");
        ButLeave.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_leave");
        int index = 0;
        float value = 0;
        yield return new WaitForSecondsRealtime(0.9f);

        #region LVL
        // Levels gained this run are the current level minus the baseline stored when the run
        // began. They count up by one per frame.
        int lvl = playerChar.lvl - PlayerPrefs.GetInt("skillsDefault");
        if (lvl > 0)
        {
            yield return new WaitForSecondsRealtime(0.2f);
            deathResults[index].text = string.Empty;
            deathResults[index].GetComponentInParent<Animator>().SetBool("Show", true);
            int classIndex = PlayerPrefs.GetInt("curChar");
            yield return new WaitForSecondsRealtime(0.4f);
            while (value < lvl)
            {
                if (InputPress)
                {
                    deathResults[index].text = "+" + lvl + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_skills_points") + " " + ClassName(classIndex);
                    InputPress = false;
                    break;
                }
                SFX.PlaySFX(ScoreSound[UnityEngine.Random.Range(0, ScoreSound.Length)], SFX.transform.position);
                deathResults[index].GetComponentInParent<Animator>().SetTrigger("Up");
                value++;
                deathResults[index].text = "+" + value + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_skills_points") + " " + ClassName(classIndex);
                yield return new WaitForEndOfFrame();
            }
            index++;
        }
        #endregion
        #region GOLD
        moneyDefault = PlayerPrefs.GetInt("moneyDefault");
        // Coins gained equal banked plus pending coins minus the run's starting money, and are
        // added to the lifetime "MoneyFullTime". The count-up step is ceil(gain / 25), which takes
        // about 25 frames: a gain of 1000 steps by 40, and a gain of 30 steps by 2 and takes 15
        // frames.
        if (curMoney + moneyMod - moneyDefault > 0)
        {
            PlayerPrefs.SetInt("MoneyFullTime", PlayerPrefs.GetInt("MoneyFullTime") + curMoney + moneyMod - moneyDefault);
            yield return new WaitForSecondsRealtime(0.2f);
            deathResults[index].text = string.Empty;
            deathResults[index].GetComponentInParent<Animator>().SetBool("Show", true);
            float step = Mathf.CeilToInt((curMoney + moneyMod - moneyDefault) / 25f);
            yield return new WaitForSecondsRealtime(0.4f);
            value = 0;
            while (value < curMoney + moneyMod - moneyDefault)
            {
                if (InputPress)
                {
                    deathResults[index].text = "+" + (curMoney + moneyMod - moneyDefault < 10 ? (curMoney + moneyMod - moneyDefault).ToString() : string.Format("{0:0,0}", (curMoney + moneyMod - moneyDefault))) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_coins");
                    InputPress = false;
                    break;
                }
                SFX.PlaySFX(ScoreSound[UnityEngine.Random.Range(0, ScoreSound.Length)], SFX.transform.position);
                deathResults[index].GetComponentInParent<Animator>().SetTrigger("Up");
                value = Mathf.Clamp(value + step, 0, curMoney + moneyMod - moneyDefault);
                deathResults[index].text = "+" + (value < 10 ? value.ToString() : string.Format("{0:0,0}", value)) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_coins");
                yield return null;
            }
            index++;

            AdManager.PlayGamesSendEvent("PLAY_GAMES_ID_EVENT_MONEY", (uint)(curMoney + moneyMod - moneyDefault));
        }
        #endregion
        #region ITEMS PRICE
        // This uses the same item valuation as ExitPrefs, so the shown amount matches what leaving
        // deposits. It is also added to "MoneyFullTime" and counts up in 25 steps like the coin
        // row.
        int itemsPrice = 0;

        for (int i = 0; i < playerChar.inventory.Count; i++)
        {
            if (playerChar.inventory[i] is SO_ItemTrash)
            {
                itemsPrice += playerChar.inventory[i].Price;
            }
            else if (playerChar.inventory[i] is SO_ItemEquip)
            {
                itemsPrice += (playerChar.inventory[i].Price / 5);
            }
            else if ((playerChar.inventory[i] is SO_ItemUsable) && !((SO_ItemUsable)playerChar.inventory[i]).passive)
            {
                if (PlayerPrefs.GetInt(playerChar.inventory[i].Name) <= 1)
                    itemsPrice += playerChar.inventory[i].Price * ((SO_ItemUsable)playerChar.inventory[i]).count;
            }
        }
        if (itemsPrice > 0)
        {
            PlayerPrefs.SetInt("MoneyFullTime", PlayerPrefs.GetInt("MoneyFullTime") + itemsPrice);
            yield return new WaitForSecondsRealtime(0.2f);
            deathResults[index].text = string.Empty;
            deathResults[index].GetComponentInParent<Animator>().SetBool("Show", true);
            float step = Mathf.CeilToInt(itemsPrice / 25f);
            yield return new WaitForSecondsRealtime(0.4f);
            value = 0;
            while (value < itemsPrice)
            {
                if (InputPress)
                {
                    deathResults[index].text = "+" + (itemsPrice < 10 ? itemsPrice.ToString() : string.Format("{0:0,0}", itemsPrice)) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_coinsItems");
                    InputPress = false;
                    break;
                }
                SFX.PlaySFX(ScoreSound[UnityEngine.Random.Range(0, ScoreSound.Length)], SFX.transform.position);
                deathResults[index].GetComponentInParent<Animator>().SetTrigger("Up");
                value = Mathf.Clamp(value + step, 0, itemsPrice);
                deathResults[index].text = "+" + (value < 10 ? ((int)value).ToString() : string.Format("{0:0,0}", (int)value)) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_coinsItems");
                yield return null;
            }
            index++;
        }
        #endregion
        #region GEMS
        //добавление кристалов
        if (curGems > 0)
        {
            yield return new WaitForSecondsRealtime(0.2f);
            deathResults[index].text = string.Empty;
            deathResults[index].GetComponentInParent<Animator>().SetBool("Show", true);
            yield return new WaitForSecondsRealtime(0.4f);
            value = 0;
            while (value < curGems)
            {
                if (InputPress)
                {
                    deathResults[index].text = "+" + (curGems < 10 ? curGems.ToString() : string.Format("{0:0,0}", curGems.ToString())) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_gems");
                    InputPress = false;
                    break;
                }
                SFX.PlaySFX(ScoreSound[UnityEngine.Random.Range(0, ScoreSound.Length)], SFX.transform.position);
                deathResults[index].GetComponentInParent<Animator>().SetTrigger("Up");
                value++;
                deathResults[index].text = "+" + (value < 10 ? ((int)value).ToString() : string.Format("{0:0,0}", ((int)value).ToString())) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_gems");
                yield return new WaitForEndOfFrame();
            }
            index++;

            AdManager.PlayGamesSendEvent("PLAY_GAMES_ID_EVENT_GEMS", (uint)value);
        }
        #endregion
        #region 
        // Floors reached equal realDeep + 1. Cleared floors are capped at one fewer when the
        // current floor had mobs. With realDeep 4, clearFloors 7 and mobsCount 20, the row reads 4
        // out of 5.
        int all = PlayerPrefs.GetInt("realDeep") + 1;
        int clears = PlayerPrefs.GetInt("clearFloors", 0);
        clears = Mathf.Clamp(clears, 0, (mobsCount > 0 ? all - 1 : all));
        if (clears > 0)
        {
            yield return new WaitForSecondsRealtime(0.2f);
            deathResults[index].text = string.Empty;
            deathResults[index].GetComponentInParent<Animator>().SetBool("Show", true);
            yield return new WaitForSecondsRealtime(0.4f);
            value = 0;

            while (value < clears)
            {
                if (InputPress)
                {
                    deathResults[index].text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_floorsCleaned") + ": " + clears + "/" + all;
                    InputPress = false;
                    break;
                }
                SFX.PlaySFX(ScoreSound[UnityEngine.Random.Range(0, ScoreSound.Length)], SFX.transform.position);
                deathResults[index].GetComponentInParent<Animator>().SetTrigger("Up");
                value++;
                deathResults[index].text = SmartLocalization.LanguageManager.Instance.GetTextValue("ui_floorsCleaned") + ": " + value + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("_outOf") + " " + all;
                yield return new WaitForEndOfFrame();
            }
        }
        #endregion
        // After the rows, the closing animation runs. An interstitial ad is requested only after
        // more than 6 raids, only on even raid counts, only when ads are not turned off, and only
        // for players without "Ultimate". Failures are swallowed.
        yield return new WaitForSecondsRealtime(0.8f);
        DeathScreenAnim.SetTrigger("ShowEnd");

        try
        {
            if (PlayerPrefs.GetInt("maxRaids") > 6
                && PlayerPrefs.GetInt("maxRaids") % 2 == 0
                && PlayerPrefs.GetInt("ads") != -1
                && PlayerPrefs.GetInt("Ultimate") == 0)
            {
                AdManager.Instance.ShowInterstitial();
            }
        }
        catch { }
    }

    /// <summary>
    /// Tells the right bar whether the player currently has pets. Nothing happens until both the
    /// bar and the player exist.
    /// </summary>
    public void CheckPetsUiRightButton()
    {
        if (rightBar && playerChar)
            rightBar.HasPets((playerChar.ctrl as PlayerController).HasPets());
    }


    #region Char Class
    /// <summary>
    /// Maps the saved "curChar" index 0–5 to a localised class name. Any other index shows "???".
    /// </summary>
    private string ClassName(int index)
    {
        if (index == 0) { return SmartLocalization.LanguageManager.Instance.GetTextValue("WARRIOR"); }
        if (index == 1) { return SmartLocalization.LanguageManager.Instance.GetTextValue("ARCHER"); }
        if (index == 2) { return SmartLocalization.LanguageManager.Instance.GetTextValue("WIZARD"); }
        if (index == 3) { return SmartLocalization.LanguageManager.Instance.GetTextValue("HUNTER"); }
        if (index == 4) { return SmartLocalization.LanguageManager.Instance.GetTextValue("BERSERKER"); }
        if (index == 5) { return SmartLocalization.LanguageManager.Instance.GetTextValue("NECROMANCER"); }
        return "???";
    }
    #endregion

    /// <summary>
    /// Brings the player back after a rewarded video. It reactivates the same object, hides the
    /// death screen and its leave buttons, clears the attack trail, restores full HP and normal
    /// time, re-arms death handling, and starts the player's immortality coroutine.
    /// </summary>
    void Ressurect()
    {
        DeathScreenAnim.SetBool("Show", false);
        playerChar.gameObject.SetActive(true);
        playerChar = FindObjectOfType<Character>();
        GameObject.FindGameObjectWithTag("AttackTrail").GetComponent<SpriteRenderer>().color = Color.clear;
        ChangeState(ScreenStates.GAME);
        DeathScreenAnim.GetComponentInChildren<Text>().color = new Color(1f, 0f, 0f, 0f);
        DeathScreenAnim.GetComponentInChildren<Image>().color = new Color(0f, 0f, 0f, 0f);
        ButLeave.transform.parent.gameObject.SetActive(false);
        DeathScreenAnim.gameObject.SetActive(false);
        playerChar.HP_cur = playerChar.HP_max;
        Time.timeScale = 1f;
        deathOnce = false;
        StartCoroutine(playerChar.ImmortalCoroutine());
    }

    /// <summary>
    /// When focus is lost, "Ultimate" players get the current floor saved and deleteKey cleared, so
    /// a quit from the background keeps the run. Everyone is paused. Regaining focus re-arms
    /// deleteKey, so a normal quit ends the run again.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus == false)
        {
            if (PlayerPrefs.GetInt("Ultimate") == 1)
            {
                deleteKey = false;
                GetComponent<DungeonSaving>().SaveFloor();
                PlayerPrefs.Save();
            }
            ChangeState(ScreenStates.PAUSE);
        }
        else if (hasFocus == true)
        {
            deleteKey = true;
        }
    }

    /// <summary>
    /// Adds drops to a dead mob's loot and starts placing them. A special drop is attempted only
    /// when candidates remain, the loot list is non-empty, and the chance roll passes. The drop is
    /// added only when the pref under its item name is 0. The last entry of loot is then
    /// deactivated, and LootCoroutine activates every entry later.
    /// </summary>
    public void CreateLoot(List<GameObject> loot, Mob mob)
    {
        if (dropOnThisFloor.Count > 0 && loot.Count > 0 && UnityEngine.Random.value < chanceGenerate)
        {
            if (dropOnThisFloor.Count == 1)
            {
                if (PlayerPrefs.GetInt(dropOnThisFloor[0].GetComponent<ItemDrop>().item.Name) == 0)
                {
                    loot.Add(Instantiate(dropOnThisFloor[0]));
                    dropOnThisFloor.RemoveAt(0);
                }
            }
            else
            {
                int rnd = UnityEngine.Random.Range(0, dropOnThisFloor.Count);
                if (PlayerPrefs.GetInt(dropOnThisFloor[rnd].GetComponent<ItemDrop>().item.Name) == 0)
                {
                    loot.Add(Instantiate(dropOnThisFloor[rnd]));
                    dropOnThisFloor.RemoveAt(rnd);
                }
            }
            loot[loot.Count - 1].SetActive(false);
        }
        // Gems drop from mobs above low priority. min = (int)(1.5 × priority value), doubled and
        // clamped to 2–12 for a creature not yet recorded in prefs. The count is Range(min − 8,
        // min + boss level), with the upper bound exclusive. With a priority value of 2 and a new
        // creature, min is 6 and the roll is −2..5, and non-positive rolls give no gems.
        if (mob.mobPriority != Mob.MobPriority.low)
        {
            int min = (int)(1.5f * (int)mob.mobPriority);
            if (!PlayerPrefs.HasKey(mob.creatureID))
            {
                min *= 2;
                min = Mathf.Clamp(min, 2, 12);
            }
            int gemCount = UnityEngine.Random.Range(-8 + min, min + (mob.mobPriority == Mob.MobPriority.boss ? mob.lvl : 0));
            // "Ultimate" players re-roll a non-positive count as 1.5 × priority value plus
            // Range(−5, 3), then multiply by 1.4 and round up, so 5 becomes 7.
            if (PlayerPrefs.GetInt("Ultimate") == 1)
            {
                if (gemCount <= 0)
                    gemCount = (int)(1.5f * (int)mob.mobPriority + UnityEngine.Random.Range(-5, 3));

                gemCount = Mathf.CeilToInt(gemCount * 1.4f);
            }
            if (gemCount > 0)
            {
                for (int i = 0; i < gemCount; i++)
                {
                    loot.Add(Instantiate(gemGo));
                    loot[loot.Count - 1].SetActive(false);
                }
            }
        }
        StartCoroutine(LootCoroutine(loot, mob.transform.position));
    }

    /// <summary>
    /// Places loot that was built elsewhere at a position, without adding any special drops or
    /// gems.
    /// </summary>
    public void CreateLoot(List<GameObject> loot, Vector2 position)
    {
        StartCoroutine(LootCoroutine(loot, position));
    }

    /// <summary>
    /// Moves every drop to the position and activates it, yielding a frame after every second drop
    /// to spread the work. Gold is banked at once when the player has instant gold collection.
    /// Otherwise each drop is initialised with 0.1 on a 30% roll and 0 on the rest. Each entry
    /// needs an ItemDrop component.
    /// </summary>
    IEnumerator LootCoroutine(List<GameObject> loot, Vector2 position)
    {
        float i = 0;
        if (loot == null || loot.Count == 0)
        {
            yield break;
        }
        foreach (GameObject go in loot)
        {
            go.transform.position = position;
            go.SetActive(true);
            if (playerChar.GetGoldNow && go.GetComponent<ItemDrop>().effect == ItemDrop.dropEffect.ADD_GOLD)
            {
                AddMoney(go.GetComponent<ItemDrop>().Value);
            }
            else
            {
                go.GetComponent<ItemDrop>().Init(UnityEngine.Random.value < 0.3f ? 0.1f : 0);
            }
            i++;
            if (i % 2 == 0)
                yield return null;
        }
    }

    /// <summary>
    /// Scans from the end and removes entries whose name matches. When both the entry and obj are
    /// equipment, quality must also match. Without removeAll, only the last match is removed. An
    /// empty list returns at once.
    /// </summary>
    public void RemoveItemFromList(ref List<SO_Item> list, SO_Item obj, bool removeAll = false)
    {
        if (list.Count == 0)
        {
            return;
        }

        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i].Name == obj.Name)
            {
                if (!(obj is SO_ItemEquip) || !(list[i] is SO_ItemEquip) || ((SO_ItemEquip)list[i]).Quality == ((SO_ItemEquip)obj).Quality)
                {
                    list.RemoveAt(i);
                    if (removeAll)
                        continue;
                    else return;
                }
            }
        }
    }

    /// <summary>
    /// True on the first entry matching by name, skipping equipment whose quality differs. Null
    /// entries and a null obj never match.
    /// </summary>
    public bool ListContainsItem(List<SO_Item> list, SO_Item obj)
    {
        foreach (SO_Item item in list)
        {
            if (item && obj && item.Name == obj.Name)
            {
                if (obj is SO_ItemEquip && item is SO_ItemEquip && ((SO_ItemEquip)item).Quality != ((SO_ItemEquip)obj).Quality)
                {
                    continue;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The same name-and-quality match, for lists that hold only equipment.
    /// </summary>
    public bool ListContainsItem(List<SO_ItemEquip> list, SO_Item obj)
    {
        foreach (SO_Item item in list)
        {
            if (item.Name == obj.Name)
            {
                if (obj is SO_ItemEquip && item is SO_ItemEquip && ((SO_ItemEquip)item).Quality != ((SO_ItemEquip)obj).Quality)
                {
                    continue;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the current target. Objects marked to disable their button are dropped as the target,
    /// and the button is hidden.
    /// </summary>
    public void UseIUO()
    {
        UnityEngine.MonoBehaviour.print("USE");
        if (usableObjectTarget)
        {
            usableObjectTarget.OnUse();
            if (usableObjectTarget.disableButtonOnUse)
            {
                usableObjectTarget = null;
                UseButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Makes the object the current target and shows the use button with its icon.
    /// </summary>
    public void SetIUO(UsableObject target)
    {
        usableObjectTarget = target;
        UseButton.image.sprite = target.Icon;
        UseButton.gameObject.SetActive(usableObjectTarget != null);
    }

    /// <summary>
    /// Clears only when the given object is the current target, so one object going out of reach
    /// cannot hide another object's button.
    /// </summary>
    public void CheckIUO(UsableObject target)
    {
        if (usableObjectTarget == target)
        {
            DisableIUO();
        }
    }

    public void DisableIUO()
    {
        usableObjectTarget = null;
        UseButton.gameObject.SetActive(false);
    }
    #region Help messages (for BaseObjects)
    public void CheckDoors()
    {
    }

    /// <summary>
    /// An empty key falls back to the player's stored help ID. The box text is localised, and the
    /// OTHER state freezes time until Update sees Cancel or Confirm and calls HelpClose.
    /// </summary>
    public void HelpShow(string s)
    {
        TextBox.SetActive(true);
        if (s == string.Empty && playerChar.helpID != string.Empty)
        {
            s = playerChar.helpID;
        }
        TextBox.GetComponentInChildren<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue(s);
        ChangeState(ScreenStates.OTHER);
    }

    public void HelpClose()
    {
        TextBox.SetActive(false);
        ChangeState(ScreenStates.GAME);
    }

    public void OpenDoor()
    {
        if (doorObj != null)
        {
            doorObj.UseDoor();
        }
    }
    #endregion
    #region Languages
    /// <summary>
    /// Index 1 selects Russian, and any other value selects English and highlights the English
    /// button. The index is saved as given. stickSetComplete is switched on while texts are
    /// retranslated, since only active texts are found, and then returned to its previous state.
    /// </summary>
    public void ChangeLang(int index)
    {
        if (SFX)
            SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);
        switch (index)
        {
            default:
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("en-US");
                ButRUSSIAN.color = Color.gray;
                ButENGLISH.color = Color.white;
                break;
            case 1:
                SmartLocalization.LanguageManager.Instance.ChangeLanguage("ru-RU");
                ButRUSSIAN.color = Color.white;
                ButENGLISH.color = Color.gray;
                break;
        }
        PlayerPrefs.SetInt("lang", index);

        bool isOn = stickSetComplete.activeInHierarchy;
        stickSetComplete.SetActive(true);
        UpdateTranslation();
        stickSetComplete.SetActive(isOn);
    }
    #endregion
    // Functions that are referenced outside the script
    #region Minor Funtions
    public void DisplaySell()
    {
        Inventory.sell = true;
        ShowInventory(true);
    }

    /// <summary>
    /// Does nothing while the player object is inactive, for example after death. Opening is
    /// refused during joystick layout editing, and the first item, or null when the inventory is
    /// empty, is passed as the initial selection. Either way the slot display is refreshed and the
    /// new-item badge cleared.
    /// </summary>
    public void ShowInventory(bool show)
    {
        if (!playerChar.gameObject.activeInHierarchy) return;
        if (show)
        {
            if (screenState == ScreenStates.INPUT_SETTINGS) return;
            //Sound
            if (SFX)
                SFX.PlaySFX(Inventory.InvOpenSound, SFX.transform.position);
            ChangeState(ScreenStates.INVENTORY);
            Inventory.DisplayInventory(playerChar.inventory, playerChar.inventory.Count > 0 ? playerChar.inventory[0] : null);
            Inventory.UpdateStats();
        }
        else
        {
            //Sound
            if (SFX)
                SFX.PlaySFX(Inventory.InvCloseSound, SFX.transform.position);
            //SET UI
            ChangeState(ScreenStates.GAME);
            Inventory.sell = false;
        }
        if (playerChar)
        {
            PIM.UpdateSlots();
        }
        PlayerPrefs.SetInt("NewItem", 0);
    }

    public void ShowPauseMenu(bool show)
    {
        // Ignored on the death screen, so Escape cannot reopen play over it.
        if (screenState == ScreenStates.DEATHSCREEN) return;

        if (SFX)
            SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);
        if (show)
        {
            ChangeState(ScreenStates.PAUSE);
        }
        else
        {
            ChangeState(ScreenStates.GAME);
        }
    }

    /// <summary>
    /// Swaps the settings panel with the pause menu container and refreshes the visible settings
    /// page. Closing puts gamepad selection back on the default pause button.
    /// </summary>
    public void ShowSettings(bool show)
    {
        if (SFX)
            SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);
        SettingsGO.SetActive(show);
        PauseMenuContainer.SetActive(!show);
        UpdateSettingsScreen();
        if (!show)
            EventSystem.current.SetSelectedGameObject(DefPause);
        else SettingsManager.Instance.OnEnableMethod();
    }
    #endregion
    #region Main Buttons
    /// <summary>
    /// Heals by the gap between max HP and current HP with the current value truncated, so 100 max
    /// and 37.6 current adds 63. It also refills stamina, removes poison, heals pets, and hides the
    /// heal button.
    /// </summary>
    public void HealMe()
    {
        playerChar.AddHP(playerChar.HP_max - (int)playerChar.HP_cur);
        playerChar.ST_cur = playerChar.ST_max;
        playerChar.RemoveEffect(DebuffTypes.Poison);
        playerChar.ctrl.HealPets();

        HealButton.SetActive(false);
    }

    public void Continue()
    {
        if (SFX)
            SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);
        ChangeState(ScreenStates.GAME);
    }

    public void ButtonLeaveWarning(bool show)
    {
        LeaveWarning.SetActive(show);
    }

    /// <summary>
    /// The player is reactivated and enabled so that SavePrefs and ExitPrefs can read it. It is
    /// then destroyed before the main menu loads, which ends the run.
    /// </summary>
    public void ButtonLeave()
    {
        if (SFX)
            SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);
        playerChar.gameObject.SetActive(true);
        playerChar.enabled = true;
        SavePrefs();
        ExitPrefs();
        playerChar.enabled = false;
        Destroy(playerChar.gameObject);
        Fading.LoadScene("mainMenu", false, false);
    }

    public void ButtonSaveAndExitWarning()
    {
        SaveWarning.SetActive(true);
    }

    public void ButtonSaveAndExitCancel()
    {
        SaveWarning.SetActive(false);
    }
    
    /// <summary>
    /// Clearing deleteKey first means OnApplicationQuit will skip ExitPrefs, so the saved floor
    /// stays resumable.
    /// </summary>
    public void ButtonSaveAndExit()
    {
        deleteKey = false;
        GetComponent<DungeonSaving>().SaveFloor();
        PlayerPrefs.Save();
        Application.Quit();
    }

    public void ButtonResurrect()
    {
        if (SFX)
            SFX.PlaySFX(Inventory.SelectItemSound, SFX.transform.position);
    }
    #endregion
    #region Settings Menu
    public void ScrollSet()
    {
        CC.ScrollSet(sliderCamScroll.value);
    }

    public void AutoTarget()
    {
        autoTarget = toggleAutoTarget.isOn;
        PlayerPrefs.SetInt("autoTarget", autoTarget ? 1 : 0);
    }

    public void CursorTarget()
    {
        cursorTarget = toggleTargetCursor.isOn;
        PlayerPrefs.SetInt("cursorTarget", cursorTarget ? 1 : 0);
    }

    public void MouseTarget()
    {
        toMouseRotation = toggleMouseTarget.isOn;
        PlayerPrefs.SetInt("mouseTarget", toMouseRotation ? 1 : 0);
    }

    /// <summary>
    /// The index is cast directly to SettingsStates, so buttons must pass 0, 1 or 2.
    /// </summary>
    public void ChangeSetState(int index)
    {
        setState = (GameManager.SettingsStates)index;
        UpdateSettingsScreen();
    }

    /// <summary>
    /// Shows only the selected settings page and marks its button. settinsButtons must be at least
    /// as long as settinsScreens. Input screens are reapplied as well, because LoadPrefs may have
    /// left them all active.
    /// </summary>
    private void UpdateSettingsScreen()
    {
        for (int i = 0; i < settinsScreens.Length; i++)
        {
            settinsScreens[i].SetActive(i == (int)setState);
            settinsButtons[i].SetBool("Selected", (i == (int)setState));
        }
        UpdateTranslation();
        ChangeInputType((int)inputType);
    }

    public void ChangeDirArrow()
    {
        PlayerPrefs.SetInt("dirArrow", toggleDirArrow.isOn ? 1 : 0);
    }

    /// <summary>
    /// Reading .material gives each renderer its own material instance, and every active sprite
    /// gets the white tint scaled by the slider.
    /// </summary>
    public void ChangeBrightness()
    {
        SpriteRenderer[] sprites = FindObjectsOfType<SpriteRenderer>();
        foreach (SpriteRenderer item in sprites)
        {
            item.material.SetColor("Tint", Color.white * brightnessSlider.value);
        }
        print(Color.white * brightnessSlider.value);
    }
    #region 1.20.1 New Settings change
    /// <summary>
    /// Highlights the chosen input type and shows its screen. Stick and arrows (0 and 1) each own
    /// one inputGO entry. For gamepad (2) and PC (3), index − 2 picks which hide and minimise
    /// toggle copy is the source, 0 for the first and 1 for the second. For the other types, the
    /// full layout inputGO[2] is shown and the minimal inputGO[3] is hidden.
    /// </summary>
    public void ChangeInputType(int index)
    {
        inputType = (InputTypes)index;
        for (int i = 0; i < inputTypesButtons.Length; i++)
        {
            inputTypesButtons[i].color = i == index ? Color.white : Color.grey;
            inputTypesButtons[i].GetComponentInChildren<Text>().color = i == index ? Color.white : Color.grey;
            inputTypesScreens[i].SetActive(i == index);
            if (i < 2)
                inputGO[i].SetActive(i == index);
        }
        PlayerPrefs.SetInt("input", index);
        Debug.Log("-- " + index);
        if (index == 2 || index == 3)
        {
            GamepadUI_hide(index - 2);
            GamepadUI_min(index - 2);
        }
        else
        {
            inputGO[2].SetActive(true);
            inputGO[3].SetActive(false);
        }
        UpdateTranslation();
    }
    #endregion
    public void ChangeImEffects()
    {
        if (playerChar != null && toggleImEffects != null)
        {
            playerChar.ImEffects = toggleImEffects.isOn;
            PlayerPrefs.SetInt("imEffects", toggleImEffects.isOn ? 1 : 0);
        }
    }

    public void ChangeCameraShake()
    {
        PlayerPrefs.SetInt("camShake", toggleCamShake.isOn ? 1 : 0);
        CC.shake = toggleCamShake.isOn;
    }

    public void ChangeFloatValues()
    {
        PlayerPrefs.SetInt("popupFloat", toggleFloats.isOn ? 1 : 0);
        floatValues = toggleFloats.isOn;
    }

    public void ChangeFPS()
    {
        showFPS = toggleShowFPS.isOn;
        PlayerPrefs.SetInt("fps", toggleShowFPS.isOn ? 1 : 0);
    }

    public void ChangePopups()
    {
        FindObjectOfType<PopupTextManager>().showPopup = togglePopups.isOn;
        PlayerPrefs.SetInt("popup", togglePopups.isOn ? 1 : 0);
    }

    /// <summary>
    /// The joystick radius is clamped to 1.5–7, while the raw slider value is saved, so a value of
    /// 10 drives radius 7 but stores 10.
    /// </summary>
    public void ChangeSensivity()
    {
        GetComponentInChildren<UltimateJoystick>().radiusModifier = Mathf.Clamp(sliderSensivity.value, 1.5f, 7f);
        PlayerPrefs.SetFloat("sens2", sliderSensivity.value);
    }

    public void ChangeArrowsSize()
    {
        if (!MA)
        {
            MA = FindObjectOfType<MovementArrows>();
        }
        MA.transform.localScale = Vector3.one * sliderArrowsSize.value;
        PlayerPrefs.SetFloat("arrows", sliderArrowsSize.value);
    }

    #region 1.20.1 New Settings
    /// <summary>
    /// Syncs the two hide toggles from the side given by index (1 means the second toggle is the
    /// source). Hiding switches off both gamepad UI objects and locks the minimise toggle, and the
    /// minimise state is then reapplied.
    /// </summary>
    public void GamepadUI_hide(int index)
    {
        if (index == 1)
        {
            toggleHideUI.isOn = toggleHideUI2.isOn;
        }
        else
        {
            toggleHideUI2.isOn = toggleHideUI.isOn;
        }

        inputGO[2].SetActive(!toggleHideUI.isOn);
        inputGO[3].SetActive(!toggleHideUI.isOn);
        PlayerPrefs.SetInt("uiHide", toggleHideUI.isOn ? 1 : 0);
        if (toggleHideUI.isOn)
        {
            toggleMinUI.interactable = false;
        }
        else
        {
            toggleMinUI.interactable = true;
        }
        GamepadUI_min(index);
    }

    /// <summary>
    /// Syncs the minimise pair the same way. While the UI is not hidden, exactly one of the full
    /// (inputGO[2]) and minimal (inputGO[3]) layouts shows, and the setting is saved only in that
    /// case.
    /// </summary>
    public void GamepadUI_min(int index)
    {
        if (index == 1)
        {
            toggleMinUI.isOn = toggleMinUI2.isOn;
        }
        else
        {
            toggleMinUI2.isOn = toggleMinUI.isOn;
        }

        if (!toggleHideUI.isOn)
        {
            inputGO[2].SetActive(!toggleMinUI.isOn);
            inputGO[3].SetActive(toggleMinUI.isOn);
            PlayerPrefs.SetInt("uiMin", toggleMinUI.isOn ? 1 : 0);
        }
    }
    #endregion
    public void ChangeMobsCounter()
    {

    }

    public void ChangeSmooth()
    {
        if (CC == null)
            CC = FindObjectOfType<CameraController>();
        CC.smooth = sliderCamSmooth.value;
        PlayerPrefs.SetFloat("CamSmooth", sliderCamSmooth.value);
    }

    public void ChangeSmartCamera()
    {
        if (CC == null)
            CC = FindObjectOfType<CameraController>();
        CC.smartCamera = toggleCamOffset.isOn;
        PlayerPrefs.SetInt("camSmart", toggleCamOffset.isOn ? 1 : 0);
    }

    /// <summary>
    /// The toggle on means a 30 fps cap and off means 60, and both the pref and the frame rate
    /// follow it.
    /// </summary>
    public void ChangeFPS_limit()
    {
        PlayerPrefs.SetInt("targetFPS", toggleFPS_limit.isOn ? 30 : 60);
        Application.targetFrameRate = toggleFPS_limit.isOn ? 30 : 60;
    }

    /// <summary>
    /// Entering layout editing puts the joystick in settings mode, makes the skill buttons movable,
    /// hides the pause panels and switches to INPUT_SETTINGS with time frozen. Leaving reopens
    /// settings and returns to PAUSE.
    /// </summary>
    public void StickSettings(bool active)
    {
        GetComponentInChildren<UltimateJoystick>().settingsMod = active;
        stickSetComplete.SetActive(active);
        PauseGO.SetActive(!active);
        ShowSettings(!active);
        ChangeState(active ? ScreenStates.INPUT_SETTINGS : ScreenStates.PAUSE);

        foreach (Image item in skillsButtons)
        {
            item.GetComponent<UI_move>().moveUI = active;
        }
    }

    /// <summary>
    /// Restores the skill buttons' default positions, scale and alpha, using the same offsets as
    /// LoadPrefs, and saves them. It writes the one-time reset key that Start checks.
    /// </summary>
    public void StickSettingsReset()
    {
        foreach (Image item in skillsButtons)
        {
            item.GetComponent<UI_move>().Reset();
            item.color = new Color(item.color.r, item.color.g, item.color.b, defaultSkillAlpha - 0.2f);
            item.transform.localScale = new Vector3(defaultSkillScale + 0.5f, defaultSkillScale + 0.5f, defaultSkillScale + 0.5f);
        }

        foreach (Image item2 in skillsButtonsIcons)
        {
            item2.color = new Color(item2.color.r, item2.color.g, item2.color.b, defaultSkillAlpha + 0.3f);
            item2.transform.localScale = new Vector3(defaultSkillScale, defaultSkillScale, defaultSkillScale);
        }
        skillsButtonsAlpha.value = defaultSkillAlpha;
        skillsButtonsSize.value = defaultSkillScale;
        skillsButtonsSizeText.text = defaultSkillScale.ToString();
        skillsButtonsAlphaText.text = defaultSkillAlpha.ToString();
        Debug.Log("skillsButtonsAlpha.value: " + skillsButtonsAlpha.value);
        PlayerPrefs.SetFloat("butSkillScale", skillsButtonsSize.value);
        PlayerPrefs.SetFloat("butSkillAlpha", skillsButtonsAlpha.value);
        PlayerPrefs.SetInt("1.20.1b.inputReset", 1);
    }

    /// <summary>
    /// Slider callback: applies the current size and alpha with the same offsets as LoadPrefs, and
    /// saves both values.
    /// </summary>
    public void ButtonsSkillsChange()
    {
        skillsButtonsSizeText.text = skillsButtonsSize.value.ToString();
        skillsButtonsAlphaText.text = skillsButtonsAlpha.value.ToString();

        foreach (Image item in skillsButtons)
        {
            item.transform.localScale = new Vector3(skillsButtonsSize.value + 0.5f, skillsButtonsSize.value + 0.5f, skillsButtonsSize.value + 0.5f);
            item.color = new Color(item.color.r, item.color.g, item.color.b, skillsButtonsAlpha.value - 0.2f);
        }

        foreach (Image item2 in skillsButtonsIcons)
        {
            item2.color = new Color(item2.color.r, item2.color.g, item2.color.b, skillsButtonsAlpha.value + 0.3f);
            item2.transform.localScale = new Vector3(skillsButtonsSize.value, skillsButtonsSize.value, skillsButtonsSize.value);
        }

        PlayerPrefs.SetFloat("butSkillScale", skillsButtonsSize.value);
        PlayerPrefs.SetFloat("butSkillAlpha", skillsButtonsAlpha.value);
    }
    #endregion

    #region SuperCheats
    Coroutine killThemAll;
    /// <summary>
    /// Stops any earlier pass before starting a new one, so only one pass runs at a time.
    /// </summary>
    public void KillThemAll()
    {
        if (killThemAll != null)
            StopCoroutine(killThemAll);
        killThemAll = StartCoroutine(KillThemAllCoroutine(this));
    }

    /// <summary>
    /// Up to 10 passes, 0.1 s of game time apart, each dealing ten times max HP to every listed
    /// creature still alive. It stops early once the list is empty. The loop walks backwards so
    /// removals during a pass do not shift entries that are still unvisited.
    /// </summary>
    IEnumerator KillThemAllCoroutine(GameManager myTarget)
    {
        int counter = 0;
        while (myTarget.mobsGo.Count > 0 && counter < 10)
        {
            for (int i = myTarget.mobsGo.Count - 1; i >= 0; i--)
            {
                if (myTarget.mobsGo[i].GetComponent<Creature>() != null)
                {
                    if (myTarget.mobsGo[i].GetComponent<Creature>().HP_cur > 0)
                        myTarget.mobsGo[i].GetComponent<Creature>().SetDamage(myTarget.mobsGo[i].GetComponent<Creature>().HP_max * 10);
                }
            }
            yield return new WaitForSeconds(.1f);
            counter++;
        }
    }
    /// <summary>
    /// Saves the player's immortality cooldown, replaces it with 99999 while the toggle is on, and
    /// restores the saved value when it is switched off.
    /// </summary>
    public void ImmortalToggle()
    {
        if (imTog.isOn)
        {
            oldCD = playerChar.immortalCD;
            playerChar.immortalCD = 99999;
        }
        else
        {
            playerChar.immortalCD = oldCD;
        }
    }
    /// <summary>
    /// Saves attack damage, replaces it with 99999 while the toggle is on, and restores the saved
    /// value when it is switched off.
    /// </summary>
    public void OnePunchToggle()
    {
        if (opTog.isOn)
        {
            oldDamage = playerChar.attackDamage;
            playerChar.attackDamage = 99999;
        }
        else
        {
            playerChar.attackDamage = oldDamage;
        }
    }
    #endregion

    #region Mobile Support

    /// <summary>
    /// Deletes every saved key, including progress, settings and achievement latches.
    /// </summary>
    public void ClearAllPrefs()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// The reward amount and name are ignored; finishing the video always resurrects the player.
    /// </summary>
    public void onRewardedVideoFinished(int amount, string name)
    {
        Ressurect();
    }

    public void onRewardedVideoClosed()
    {
    }
    #endregion
    public enum ScreenStates
    {
        GAME,
        PAUSE,
        INVENTORY,
        DEATHSCREEN,
        INPUT_SETTINGS,
        OTHER
    }

    public enum SettingsStates
    {
        MAIN,
        INPUT,
        SOUND
    }

    /// <summary>
    /// The integer values are saved under "input" and used as array indices, so the order of these
    /// members must not change. TOUCHSCREEN is an alias of STICK and shares value 0.
    /// </summary>
    public enum InputTypes
    {
        STICK,
        ARROWS,
        GAMEPAD,
        PC,
        _ALL,
        TOUCHSCREEN = STICK
    }
}
