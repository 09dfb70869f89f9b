/*
 * Drives the base screen between dungeon runs: the building upgrade panel, idle gold that builds
 * up for at most eight hours, daily quests with a login streak, community and rating invites,
 * local and cloud save/load dialogs, and gamepad navigation across these popups. Nearly all
 * persistent state lives in PlayerPrefs keys such as money, gems, maxRaids, guildLvl, invite and
 * rate, which these methods read and write directly. Awake applies the language, loads the
 * buildings and computes idle gold; Start then decides which popups open and finally redraws the
 * building panel. UpdateDefGamepad is the only writer of screenState and also sets the focused
 * button, and Update reads that state every frame to route back, confirm and stick input. Cloud
 * operations run as coroutines that poll SavingData flags every 0.05 s of real time behind a lock
 * screen.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using System.Linq;
using SmartLocalization;

public class BaseManager : MonoBehaviour
{
    /// <summary>
    /// Index order matters: element 0's level sets the hourly gold rate in UpdateGold, every index
    /// passed to ButtBuilding and ButBuy points into this list, and Awake rebuilds buildButtonsDB
    /// from it element by element.
    /// </summary>
    public List<Building> buildingsDB;                  // list prefab of buildings
    public Button[] buildButtonsDB;                     // list buttons in building panel

    [Header("UI")]
    public Text nextButText;                            // text on dungeon button
    public Text nameText;
    public Text descText;
    public Text updText;
    public Image iconImage;
    public Text butBuyText;
    public Text butPriceText;
    public Text butTimeText;
    public Toggle togVibr;
    public Toggle togStick;
    public Toggle togStickRun;
    public Toggle togAutosave;
    public GameObject Warning;
    public GameObject ExitWindow;
    public GameObject InviteWindow;
    public GameObject InviteInd;
    public GameObject LoadGameWarning;
    public GameObject LoadGameNotFoundWarning;
    public GameObject SaveGameCompleteWarning;
    public GameObject SetComunityScreen;
    public GameObject LockScreen;
    public GameObject InviteRateWindow;
    public GameObject InviteRateInd;

    // SCREEN STATES
    public enum ScreenStates
    {
        _default,
        ult,
        quests,
        invGP,
        invVK,
        changelog,
        settings,
        comun,
        help,
        exit
    }
    /// <summary>
    /// Tells Update how to treat back, confirm and stick input this frame. Only UpdateDefGamepad
    /// assigns it.
    /// </summary>
    private ScreenStates screenState;

    [Header("Gamepad")]
    public EventSystem ES;

    // GO TO DEFAULTS

    public GameObject def_building;                    //ButtonBuy
    public GameObject def_dailyQuestClose;             // QuestButtonClose
    public GameObject def_changelogClose;              // changelogOkay
    public GameObject def_UltGo;
    public GameObject def_invGP;
    public GameObject def_invVK;
    public GameObject def_helpClose;
    public GameObject def_comunClose;
    public Scrollbar scroll_ult;

    [Header("DailyXP")]
    public GameObject DailyXP_go;
    public Text[] days;
    public Text[] bonuses;
    public Color dayNormal;
    public Color dayToday;
    public Color xpNormal;
    public Color xpToday;

    [Header("GoldTime")]
    public Button btnGold;                       // button get gold
    public Image imgGold;                        // image on button
    public Text txtGold;                         // text on button
    public GameObject goldGo;                    // icon prefab

    [Header("Sounds")]
    public AudioClip UI_effect;

    [Header("Other")]
    public Scrollbar Changelog;
    public Scrollbar BuildDescr;
    public GameObject InviteUltimate;
    public GameObject UltimateButton;
    public GameObject SettingsGO;
    public GameObject canvasGO;
    public Sprite butImageClosed;
    public Sprite butImageOpened;
    public TutorialManager Tutor;

    [Header("DailyQuests")]
    public GameObject QuestGO_Prefab;  // quest card prefab
    public Transform QuestsContainer;  // quest container object
    public Transform QuestsListObject;  // quest menu object
    public Text EverydayQuestsText;    // text above quest menu
    public GameObject NewQuestGo;      // new quest counter
    public GameObject CompleteGo;      // complete daily quests list

    //vars

    private ShopManager SM;              // shop manager script
    public bool skipBase;                // skip scene
    private Building selectedBuilding;   // building shown in the panel
    private int selectedIndex;           // selected now building
    private SFXController SFX;           // audio controller
    /// <summary>
    /// Besides capping idle gold at eight hours' worth, it is part of the divisor for the gold
    /// button's fill amount.
    /// </summary>
    private int maxGoldTime = 8;         // const for gold, in hours
    /// <summary>
    /// Set only in UpdateGold from building 0's level. Half of it is the value given to each pooled
    /// coin.
    /// </summary>
    private int perHGold;                // per 1 hour of time income
    /// <summary>
    /// Computed once in UpdateGold and zeroed by GetCurGold. In between it decides how many coins
    /// GoldPool builds and how many CoinsSpawn releases.
    /// </summary>
    private int curGold;                 // income
    public int today;                    // date of today quests (for regenerating quests)
    /// <summary>
    /// Counts cloud save and load attempts since CloseLoadWarning last reset it.
    /// CloudLoadCheckCoroutine retries a timed-out load only while this is below 2.
    /// </summary>
    private int mainCloudCounter;        // for calling save/load routines;
    /// <summary>
    /// Set by LocalLoad or CloudLoad so that LoadComplete, run when the player confirms, knows
    /// which source to restore from.
    /// </summary>
    private bool cloud;                  // get loding data from cloud or local?
    public Vector2 coinsMainPosition;    // position to spawn gold coins

    /// <summary>
    /// Not const because Awake replaces it with the Ultimate store page when the Ultimate pref is
    /// 1. SupportConfirm opens whatever it holds.
    /// </summary>
    private string googlePlayFREE = "play.google.com/store/apps/details?id=com.example.game";
    private const string siteFB = "www.facebook.com/example-game";
    private const string siteVK = "vk.com/example_game";
    private const string site4PDA = "4pda.ru/forum/index.php?showtopic=100000";
    private const string googlePlayULTIMATE = "play.google.com/store/apps/details?id=com.example.gameultimate";
    private const string iosAppStore_ult = "itunes.apple.com/app/example-game-ultimate/id1000000001?mt=8";
    private const string iosAppStore = "itunes.apple.com/app/example-game/id1000000002?mt=8";
    private const string iosAppStoreID_ULTIMATE = "1000000001";
    private const string iosAppStoreID = "1000000002";
    /// <summary>
    /// Holds inactive coins created by GoldPool. CoinsSpawn activates them from the end of the list
    /// down to index 0.
    /// </summary>
    private List<GameObject> goldPool = new List<GameObject>();  // list of gold coins prefabs
    /// <summary>
    /// Cleared while CheckTodayQuestsToList pays out old quests through GemsSpawn, so GemsSpawn
    /// does not call back into CheckTodayQuestsToList in the middle of that loop.
    /// </summary>
    private bool CheckQuestsOnGemsSpawn = true;
    #region METHODS
    private void Awake()
    {
        // SceneManager.LoadScene only switches scenes on the next frame, so the rest of Awake
        // still runs on this scene when skipping.
        if (skipBase)
        {
            SceneManager.LoadScene("characters");
        }
        // A language pref of 0 selects English and any other value selects Russian. The texts
        // named after language keys are then refreshed.
        LanguageManager.Instance.ChangeLanguage(PlayerPrefs.GetInt("lang")==0?"en-US":"ru-RU");
        UpdateTranslation();
        ButResetWarning(false);
        // ShowSettings(true) moves the gamepad state to settings, and the later
        // ShowSettings(false) does not move it back. The state stays settings until Start's
        // ShowDailyQuests call sets it again.
        ShowSettings(true);
        ExitWindow.SetActive(false);
        InviteUltimate.SetActive(false);
        canvasGO.SetActive(false);
        canvasGO.SetActive(true);
        ShowSettings(false);
        LockScreen.SetActive(false);
        // A ShopManager must exist in the scene. SM is used here and by the purchase and reward
        // methods.
        SM = FindObjectOfType<ShopManager>();
        SM.UpdateMoneyText();
        // Buildings are loaded before UpdateGold because UpdateGold reads buildingsDB[0].lvl.
        UpdateBuildStates();
        if (PlayerPrefs.GetInt("Ultimate")==1)
        {
            googlePlayFREE = googlePlayULTIMATE;
        }
        UpdateGold();
        // SET TO FIRST FLOOR
        PlayerPrefs.SetInt("curDeep", 1);

        // QUEST DUNGEON
        PlayerPrefs.SetInt("newDungeon", 0);
        // A leftover SeedJSON key switches the music to its main-menu state. The key is then
        // deleted, so this happens only once.
        if (PlayerPrefs.HasKey("SeedJSON"))
        {
            if (FindObjectOfType<MusicController>())
            {
                FindObjectOfType<MusicController>().ChangeState(MusicController.MUSIC_STATE.MAIN_MENU);
            }
            PlayerPrefs.DeleteKey("SeedJSON");
        }

        // On iPhone builds, this environment variable is set before anything in this scene saves
        // or loads data.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        }
        
        // BUTTON

        buildButtonsDB = new Button[buildingsDB.Count];
        // Each button is taken from its building's own GameObject, so buildButtonsDB[i] always
        // matches buildingsDB[i]. The ShowSettings calls above used whatever array the inspector
        // supplied, because this rebuild runs after them.
        for (int i = 0; i < buildingsDB.Count; i++)
        {
            buildButtonsDB[i] = buildingsDB[i].GetComponent<Button>();
        }
    }

    /// <summary>
    /// Runs as a coroutine so that, once the popups and quest list are set up, it can wait 0.1 s of
    /// scaled time and then redraw the building panel for building 0.
    /// </summary>
    IEnumerator Start()
    {
        // The community invite needs an unanswered invite and at least 12 raids. The rating invite
        // needs an unanswered rating and 8 raids. If both open, the rating call runs last and its
        // gamepad state wins.
        ShowInvite(CheckInvite()&&PlayerPrefs.GetInt("maxRaids")>=12);
        ShowRateInvite(CheckRateInvite()&&PlayerPrefs.GetInt("maxRaids")>=8);
        CloseLoadWarning();
        UltimateButton.SetActive(PlayerPrefs.GetInt("Ultimate")==0);
        // The Ultimate invite shows when neither invite nor the changelog is open, the game is not
        // Ultimate, the invite was never shown, and 15 raids are reached. Otherwise there is a
        // second chance inside a hard-coded calendar window, tracked by its own flag.
        if (!InviteWindow.activeInHierarchy && !InviteRateWindow.activeInHierarchy && !FindObjectOfType<BaseChangelog>().ChangelogOBJ.activeInHierarchy
            && PlayerPrefs.GetInt("Ultimate") == 0 && PlayerPrefs.GetInt("CheckUltimate_disc")==0 &&PlayerPrefs.GetInt("maxRaids") >= 15)
        {
            ShowUltimateInvite();
        }
        else if (PlayerPrefs.GetInt("Ultimate") == 0 && PlayerPrefs.GetInt("CheckUltimate_disc_JUNE2018_2") == 0)
        {
            if (DateTime.Now.Year == 2018)
            {
                if (DateTime.Now.Month == 6)
                {
                    if (DateTime.Now.Day >= 12)
                    {
                        if (DateTime.Now.Day <= 19)
                        {
                            if (PlayerPrefs.GetInt("maxRaids") >= 15 &&!InviteWindow.activeInHierarchy && !InviteRateWindow.activeInHierarchy && !FindObjectOfType<BaseChangelog>().gameObject.activeInHierarchy)
                            {
                                ShowUltimateInvite();
                            }
                        }
                    }
                }
            }
        }

        SaveGameCompleteWarning.SetActive(false);
        // Daily quests unlock after more than 5 raids. On a new day of the year the list opens and
        // regenerates. On the same day the saved quests get cards, and the list opens only if at
        // least one quest is ready to claim.
        if (PlayerPrefs.GetInt("maxRaids")>5)
        {
            if (DateTime.Now.DayOfYear!=PlayerPrefs.GetInt("radiantQuest_DAY"))
            {
                ShowDailyQuests(true);
            }
            else
            {
                bool enoughForButton = false;
                // drawing
                List<Quest> questsList = FindObjectOfType<QuestManager>().GetRadiantQuestsList();
                if(questsList.Count>0)
                {
                    foreach(var i in questsList)
                    {
                        if(i.IsReady)
                        {
                            enoughForButton = true;
                        }
                        // These cards are added after the container's existing children.
                        // CheckTodayQuestsToList destroys every child past the first three before
                        // it draws.
                        Instantiate(QuestGO_Prefab,QuestsContainer).GetComponent<QuestBaseMenuButton>().Initialize(i);
                    }

                    NewQuestGo.GetComponentInChildren<Text>().text = questsList.Count.ToString();
                }
                else
                {
                    NewQuestGo.SetActive(false);
                }
                ShowDailyQuests(enoughForButton);
            }
        }
        else
        {
            ShowDailyQuests(false);
            // Below the raid threshold, the whole quest button (the counter's parent) is hidden.
            NewQuestGo.transform.parent.gameObject.SetActive(false);
        }
        
        // autosave
        if (!PlayerPrefs.HasKey("AutosaverCheck") && PlayerPrefs.GetInt("guildLvl")>10)
        {
            // Autosave is switched on once, the first time guild level exceeds 10. The
            // AutosaverCheck marker then stops this from overriding a later choice.
            PlayerPrefs.SetInt("AutosaverCheck", 1);
            PlayerPrefs.SetInt("Autosave", 1);
        }

        // Any exception from saving is swallowed, so the building panel setup below still runs.
        try
        {
            if (PlayerPrefs.GetInt("Autosave") == 1)
            {
                Autosave();
            }
        }
        catch
        {
        }

        // After the 0.1 s delay every building reloads and building 0 is selected, which fills the
        // info panel.
        yield return new WaitForSeconds(0.1f);
        UpdateBuildStates();
        ButtBuilding(0);
        
    }

    #region GAMEPAD UPDATE SCREEN STATES
    /// <summary>
    /// Int wrapper so UI events can pass a screen state: 1 means help, and any other value returns
    /// to the default screen.
    /// </summary>
    public void _UpdDefGamepad(int i)
    {
        switch (i)
        {
            default:
                UpdateDefGamepad(ScreenStates._default);
                break;
            case 1:
                UpdateDefGamepad(ScreenStates.help);
                break;
        }
    }
    /// <summary>
    /// Sets the focused UI object for the new state and records the state for Update. Most popup
    /// states clear the focus and leave input to Update's polling. The default state also closes
    /// every popup, settings, the quest list and help if it is open, but closes the changelog only
    /// when thisIsChangelog is true.
    /// </summary>
    public void UpdateDefGamepad(ScreenStates screenState, bool thisIsChangelog=false)
    {
        Debug.Log("CHANGE BASE STATE");
        // ES is looked up in the scene if the field is unassigned, so this works even before an
        // EventSystem is referenced.
        if(!ES)
        {
            ES = FindObjectOfType<EventSystem>();
        }
        switch (screenState)
        {
            case ScreenStates.ult:
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates.quests:
                ES.SetSelectedGameObject(def_dailyQuestClose);
                break;
            case ScreenStates.invGP:
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates.invVK:
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates.changelog:
                ES.SetSelectedGameObject(null);
                break;
            // Settings leaves the current focus untouched. ButResetWarning sets the settings
            // default itself.
            case ScreenStates.settings:
                break;
            case ScreenStates.comun:
                ES.SetSelectedGameObject(def_comunClose);
                break;
            case ScreenStates.help:
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates.exit:
                ES.SetSelectedGameObject(null);
                break;
            case ScreenStates._default:
            default:
                ES.SetSelectedGameObject(def_building);
                Warning.SetActive(false);
                ExitWindow.SetActive(false);
                InviteWindow.SetActive(false);
                InviteInd.SetActive(false);
                LoadGameWarning.SetActive(false);
                LoadGameNotFoundWarning.SetActive(false);
                SaveGameCompleteWarning.SetActive(false);
                SetComunityScreen.SetActive(false);
                LockScreen.SetActive(false);
                QuestsListObject.gameObject.SetActive(false);
                ShowSettings(false);
                if (FindObjectOfType<Help>())
                {
                    if (FindObjectOfType<Help>().TextBox.activeInHierarchy)
                    {
                        FindObjectOfType<Help>().HelpClose();
                    }
                }
                // The changelog is only closed through this path when the call came from the
                // changelog state, so other returns to default leave an open changelog alone.
                if (FindObjectOfType<BaseChangelog>())
                {
                    if (FindObjectOfType<BaseChangelog>().ChangelogOBJ.activeInHierarchy&&thisIsChangelog)
                    {
                        FindObjectOfType<BaseChangelog>().Okay();
                    }
                }
                break;
        }
        this.screenState = screenState;
        if (SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
        {
        }
    }
    #endregion
    /// <summary>
    /// Polls input through KeyBinding according to screenState. In every popup Attack_Str acts as
    /// back and Confirm as accept. On the default screen Pause opens the dungeon, Attack_Spd buys,
    /// Attack_Spec collects gold and Inventory opens the changelog.
    /// </summary>
    private void Update()
    {
        switch (screenState)
        {
            // ULTIMATE EDITION
            case ScreenStates.ult:
                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true))
                {
                    UpdateDefGamepad(ScreenStates._default);
                }
                if (KeyBinding.GetButtonDown((int)AllButtons.Confirm, true))         // ULTIMATE EDITION BUTTON
                {
                    GoToGooglePlayUltimate();
                    UpdateDefGamepad(ScreenStates._default);
                }
                // The stick moves the scrollbar by 0.3 of its range per second at full tilt.
                // deltaTime keeps this independent of frame rate.
                scroll_ult.value += Input.GetAxis("StickVertical") * 0.3f * Time.deltaTime;
                break;
            // QUESTS
            case ScreenStates.quests:
                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true))
                {
                    UpdateDefGamepad(ScreenStates._default);
                }
                break;
            // GPlay Rate
            case ScreenStates.invGP:
                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true))
                {
                    UpdateDefGamepad(ScreenStates._default);
                }
                if (KeyBinding.GetButtonDown((int)AllButtons.Confirm, true))         // RateInvite Otzovu
                {
                    InviteRateContinue();
                    UpdateDefGamepad(ScreenStates._default);
                }
                break;
            // VK 
            case ScreenStates.invVK:
                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true))
                {
                    UpdateDefGamepad(ScreenStates._default);
                }
                if (KeyBinding.GetButtonDown((int)AllButtons.Confirm, true))         // COMMUNITY Question Otzovu !!!
                {
                    InviteContinue();
                    UpdateDefGamepad(ScreenStates._default);
                }
                break;
            // CHANGELOG
            case ScreenStates.changelog:
                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true)|| KeyBinding.GetButtonDown((int)AllButtons.Confirm, true))
                {
                    UpdateDefGamepad(ScreenStates._default, true);
                }
                Changelog.value += Input.GetAxis("StickVertical") * 0.3f * Time.deltaTime;
                break;
            // SETTINGS
            case ScreenStates.settings:
                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true))           // CLOSE WARNING / MENU
                {
                    // Back first closes the settings warning if it is open. Only when no warning
                    // is open does it leave settings.
                    if(SettingsManager.Instance.warningGo.activeInHierarchy)
                    {
                        SettingsManager.Instance.WarningClose();
                    }
                    else
                    {
                        UpdateDefGamepad(ScreenStates._default);
                    }
                }
                else if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Spec, true))      // RESET SETTINGS IN WARNING WINDOW
                {
                    if (SettingsManager.Instance.warningGo.activeInHierarchy)
                    {
                        SettingsManager.Instance.ResetAllSettings();
                    }
                }
                else if (KeyBinding.GetButtonDown((int)AllButtons.Confirm, true))
                {
                    if (SettingsManager.Instance.warningGo.activeInHierarchy)
                    {
                        SettingsManager.Instance.WarningConfirm();
                    }
                }
                break;
            // COMUNITY
            case ScreenStates.comun:
                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true))
                {
                    UpdateDefGamepad(ScreenStates._default);
                }
                if (KeyBinding.GetButtonDown((int)AllButtons.Confirm, true))         // GO TO SITE
                {
                    ComunityConfirm(-1);
                    UpdateDefGamepad(ScreenStates._default);
                }
                break;
            // HELP
            case ScreenStates.help:
                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true) || KeyBinding.GetButtonDown((int)AllButtons.Confirm, false))           // CLOSE WARNING / MENU
                {
                    UpdateDefGamepad(ScreenStates._default);
                }
                break;
            // EXIT
            case ScreenStates.exit:
                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true))
                {
                    ExitCancel();
                }
                if (KeyBinding.GetButtonDown((int)AllButtons.Confirm, true))
                {
                    ExitButton();
                }
                break;
            // DEFAULT
            case ScreenStates._default:
            default:
                if (KeyBinding.GetButtonDown((int)AllButtons.Pause, true)) // keyboard for testing - G
                {
                    ButNext();
                }

                // Buy only fires while the buy button is both shown and interactable, which is the
                // affordability result ButtBuilding applied to it.
                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Spd, true) && butBuyText.transform.parent.gameObject.activeInHierarchy && (butBuyText.transform.parent.gameObject.GetComponent<Button>().interactable)) // X on gamepad
                {
                    ButBuy();
                }

                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Spec, false) && btnGold.interactable)
                {
                    GetCurGold();
                }

                if (KeyBinding.GetButtonDown((int)AllButtons.Inventory, false))
                {
                    FindObjectOfType<BaseChangelog>().ShowChangelog();
                }

                // Escape is read straight from Input rather than KeyBinding, and it opens the exit
                // confirmation.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    ButtonShowExitWarning();
                }
                // The building description scrolls at the full unscaled stick rate of 1 per
                // second, unlike the 0.3 used in the popups.
                BuildDescr.value += Input.GetAxis("StickVertical") * Time.deltaTime;
                break;
        }

    }

    /// <summary>
    /// The SFX lookup repeats every physics step until one is found. Until then, methods that play
    /// sounds skip them.
    /// </summary>
    private void FixedUpdate()
    {
        if (!SFX)
        {
            SFX = FindObjectOfType<SFXController>();
        }
        // first build tutorial
        if (PlayerPrefs.GetInt("FirstBuild") == 0 && PlayerPrefs.GetInt("money") >= 500 && PlayerPrefs.GetInt("FirstMoneyTime") == 1)
        {
            // The first-build tutorial triggers once: when money reaches 500 after FirstMoneyTime
            // is set. Setting FirstBuild to 1 stops it repeating.
            Tutor.ShowTutorial("FirstBuild");
            PlayerPrefs.SetInt("FirstBuild", 1);
        }
    }
    #region INVITE ULTIMATE FUNCTIONS
    /// <summary>
    /// Sets both the general and discount flags so Start will not show the invite again, and also
    /// sets the calendar-window flag when inside that window. It then hands gamepad input to the
    /// ult state.
    /// </summary>
    public void ShowUltimateInvite()
    {
        InviteUltimate.SetActive(true);
        PlayerPrefs.SetInt("CheckUltimate", 1);
        PlayerPrefs.SetInt("CheckUltimate_disc", 1);
        if (DateTime.Now.Year == 2018)
        {
            if (DateTime.Now.Month == 6)
            {
                if (DateTime.Now.Day >= 12)
                {
                    if (DateTime.Now.Day <= 19)
                    {
                        PlayerPrefs.SetInt("CheckUltimate_disc_JUNE2018_2", 1);
                    }
                }
            }
        }
        UpdateDefGamepad(ScreenStates.ult);
    }
    public void CloseUltimateInvite()
    {
        InviteUltimate.SetActive(false);
    }

    /// <summary>
    /// Opens the Ultimate store page, then writes a local save through the SavingData asset.
    /// </summary>
    public void GoToGooglePlayUltimate()
    {
        Application.OpenURL("https://" + googlePlayULTIMATE);
        SavingData SD = (SavingData)Resources.Load("Save");
        SD.CreateSave();
    }
    #endregion

    #region DAILY QUESTS FUNCTIONS
    /// <summary>
    /// Forces unfinished daily quests to their goal values. Ready quests are skipped. With all
    /// false only the first unfinished quest is completed, so [ready, not, not] completes the
    /// second only.
    /// </summary>
    public void CompleteQuests(bool all)
    {
        List<Quest> list = FindObjectOfType<QuestManager>().GetRadiantQuestsList();

        foreach (Quest i in list)
        {
            if(!i.IsReady)
            {
                i.SetValue(i.conditionValue);
                if(!all)
                {
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Forces regeneration on the next CheckTodayQuestsToList by making radiantQuest_DAY differ
    /// from today. -1 writes 0, which no DayOfYear (1–366) equals. Any other value decrements the
    /// stored day, e.g. 150 becomes 149.
    /// </summary>
    public void GenerateNewQuests(int today)
    {
        this.today = today;
        if (today == -1)
        {
            PlayerPrefs.SetInt("radiantQuest_DAY", 0);
        }
        else
        {
            PlayerPrefs.SetInt("radiantQuest_DAY", PlayerPrefs.GetInt("radiantQuest_DAY") - 1);
        }
    }

    /// <summary>
    /// Rebuilds the daily quest panel. It works out the login streak from the last completion day,
    /// replaces the quests with three new ones when the day has changed (paying out ready ones
    /// first), then fills the first three cards and wires gamepad navigation.
    /// </summary>
    private void CheckTodayQuestsToList()
    {
        List<Quest> list = new List<Quest>();
        int consecutive = 1;
        print("consecutive: " + PlayerPrefs.GetInt("consecutive"));
        print("Today: " + DateTime.Now.DayOfYear);
        print("radiantQuest_DAY_COMPLETED: " + PlayerPrefs.GetInt("radiantQuest_DAY_COMPLETED"));
        // Example: completion day 100, today 101 and consecutive 3 show day 4. Completion today
        // keeps 3. Any other gap clears both keys and shows day 1 without storing it.
        if (PlayerPrefs.GetInt("radiantQuest_DAY_COMPLETED") + 1 == DateTime.Now.DayOfYear)
        {
            // incremeent days + 1
            consecutive = PlayerPrefs.GetInt("consecutive") + 1;
        }
        else if (PlayerPrefs.GetInt("radiantQuest_DAY_COMPLETED") == DateTime.Now.DayOfYear)
        {
            // day already counted
            consecutive = PlayerPrefs.GetInt("consecutive");
        }
        else
        {
            // reset day
            PlayerPrefs.SetInt("consecutive", 0);
            PlayerPrefs.SetInt("radiantQuest_DAY_COMPLETED", 0);
        }
        // Set Header Text
        EverydayQuestsText.text = LanguageManager.Instance.GetTextValue("questEverydayQuests") + " (" + LanguageManager.Instance.GetTextValue("daily_dayCAPS") + " " + consecutive.ToString() + ")";
        // A day that differs from radiantQuest_DAY means the stored quests belong to an earlier
        // day and are replaced.
        if (DateTime.Now.DayOfYear != PlayerPrefs.GetInt("radiantQuest_DAY"))
        {
            // reset complete 

            string tempToday = string.Empty;
            // reset not completed changes
            if (FindObjectOfType<QuestManager>().GetRadiantQuestsList().Count>0)
            {
                // Ready quests left from the earlier day still pay their reward as gems before
                // deletion. The flag stops GemsSpawn from re-entering this method during the loop.
                foreach (Quest i in FindObjectOfType<QuestManager>().GetRadiantQuestsList())
                {
                    if(i.IsReady)
                    {
                        CheckQuestsOnGemsSpawn = false;
                        GemsSpawn(QuestGO_Prefab.GetComponent<QuestBaseMenuButton>().FloatGemPREFAB, QuestsContainer.position, i.rewardValue);
                    }
                    i.DeleteQuest();
                    CheckQuestsOnGemsSpawn = true;
                }
            }
            
            // Three quests are generated at difficulty streak−1 clamped to 0–9, so day 4 gives 3
            // and day 15 gives 9. Their IDs are stored per slot and joined with '*' into
            // radiantToday, e.g. "a*b*c".
            for (int j = 0; j < 3; j++)
            {
                Quest q = FindObjectOfType<QuestManager>().GenerateQuest(Mathf.Clamp(consecutive-1,0,9));
                list.Add(q);
                PlayerPrefs.SetString("questInList" + j, q.questID);
                // set today quest list
                tempToday += q.questID + (j != 2 ? "*" : string.Empty);
            }
            PlayerPrefs.SetInt("radiantQuest_DAY", DateTime.Now.DayOfYear);
            PlayerPrefs.SetString("radiantToday", tempToday);
            PlayerPrefs.SetInt("todayCompleted", 0);
        }
        else
        {
            // regenerate
            if (PlayerPrefs.GetString("radiantToday") != string.Empty && PlayerPrefs.GetString("radiantToday")!="**")
            {
                // On the same day, the saved list is reused unless radiantToday is empty or "**",
                // which is the form three empty IDs take. Otherwise the list stays empty and the
                // completion panel shows.
                list = FindObjectOfType<QuestManager>().GetRadiantQuestsList();
            }
        }

        // drawing
        if (QuestsContainer.childCount>3)
        {
            // Only the first three children are kept. Destroy takes effect at the end of the
            // frame, so the children drawn below are still indexed from 0 this frame.
            for (int i = QuestsContainer.childCount - 1; i >= 3; i--)
            {
                Destroy(QuestsContainer.GetChild(i).gameObject);
            }
        }

        if (list.Count > 0)
        {
            // List entry i is drawn into container child i, so the container must already have at
            // least as many children as the list has entries.
            for (int i = 0; i < list.Count; i++)
            {
                if (i < list.Count)
                {
                    QuestsContainer.GetChild(i).gameObject.SetActive(true);
                    QuestsContainer.GetChild(i).GetComponent<QuestBaseMenuButton>().Initialize(list[i]);
                    // if button - set left and right
                    if(i>0)
                    {
                        // Down navigation for each ready quest after the first goes to the next
                        // ready quest within two slots, else to the close button. For [not, ready,
                        // ready], slot 1 goes down to slot 2 and slot 2 goes down to close.
                        if(list[i].IsReady)
                        {
                            Navigation nav = QuestsContainer.GetChild(i).GetComponentInChildren<Button>().navigation;
                            if (i+1<list.Count && list[i+1].IsReady)
                            {
                                nav.selectOnDown = QuestsContainer.GetChild(i+1).GetComponentInChildren<Button>();
                            }
                            else if (i + 2 < list.Count && list[i + 2].IsReady)
                            {
                                nav.selectOnDown = QuestsContainer.GetChild(i + 2).GetComponentInChildren<Button>();
                            }
                            else
                            {
                                nav.selectOnDown = def_dailyQuestClose.GetComponent<Button>();
                            }
                            QuestsContainer.GetChild(i).GetComponentInChildren<Button>().navigation = nav;
                        }
                    }
                }
                else
                {
                    QuestsContainer.GetChild(i).gameObject.SetActive(false);
                }
            }
            // The close button's Up goes to the last ready quest, checking slots 2, 1 and 0 in
            // that order, or to nothing when none is ready.
            Navigation nav2 = def_dailyQuestClose.GetComponent<Button>().navigation;
            if (list.Count>=3 && list[2].IsReady)
            {
                nav2.selectOnUp = QuestsContainer.GetChild(2).GetComponentInChildren<Button>();
            }
            else if (list.Count >= 2 && list[1].IsReady)
            {
                nav2.selectOnUp = QuestsContainer.GetChild(1).GetComponentInChildren<Button>();
            }
            else if (list.Count >= 1 && list[0].IsReady)
            {
                nav2.selectOnUp = QuestsContainer.GetChild(0).GetComponentInChildren<Button>();
            }
            else
            {
                nav2.selectOnUp = null;
            }
            def_dailyQuestClose.GetComponent<Button>().navigation = nav2;
            // The counter shows how many quests are in the list, ready or not.
            NewQuestGo.GetComponentInChildren<Text>().text = list.Count.ToString();
            CompleteGo.SetActive(false);
        }
        else
        {
            // complete map
            NewQuestGo.SetActive(false);
            // An empty list hides the counter, shows the completion panel and removes Up
            // navigation from the close button.
            CompleteGo.SetActive(true);
            Navigation nav = def_dailyQuestClose.GetComponent<Button>().navigation;
            nav.selectOnUp = null;
            def_dailyQuestClose.GetComponent<Button>().navigation = nav;
        }
    }

    /// <summary>
    /// Opening rebuilds the list before taking gamepad focus. Closing returns to the default state,
    /// whose reset also hides the list. The last line then sets visibility to match show.
    /// </summary>
    public void ShowDailyQuests(bool show)
    {
        if (show)
        {
            CheckTodayQuestsToList();
            UpdateDefGamepad(ScreenStates.quests);
        }
        else
        {
            UpdateDefGamepad(ScreenStates._default);
        }
        if (SFX)
        {
            SFX.PlaySFX(UI_effect, SFX.transform.position);
        }
        QuestsListObject.gameObject.SetActive(show);
    }
    #endregion

    #region DAILY QUEST GEMS SPAWN FUNCTIONS
    /// <summary>
    /// Starts the spawn coroutine, then by default refreshes the quest panel at once, without
    /// waiting for the gems.
    /// </summary>
    public void GemsSpawn(GameObject go, Vector2 position, int times)
    {
        StartCoroutine(GemsSpawnCoroutine(go, position, times));
        if (CheckQuestsOnGemsSpawn)
        {
            CheckTodayQuestsToList();
        }
    }
    /// <summary>
    /// Spawns one gem every 0.05 s of real time, so it keeps going while timeScale is 0. Each gem
    /// goes under the first Canvas found, at the given position plus the same random value (−60 to
    /// 59) on x and y, so gems scatter along a diagonal.
    /// </summary>
    private IEnumerator GemsSpawnCoroutine(GameObject go, Vector2 position, int times)
    {
        // TO MAIN CANVAS 
        Transform tempCanvas = FindObjectOfType<Canvas>().transform;

        while (times > 0)
        {
            GameObject temp = Instantiate(go, tempCanvas);
            temp.transform.position = position + new Vector2(1,1)*UnityEngine.Random.Range(-60,60);
            temp.GetComponent<BaseCoinsUpper>().active = true;
            temp.GetComponent<BaseCoinsUpper>().Initialize();
            times--;
            // Waiting frame
            yield return new WaitForSecondsRealtime(0.05f);
        }
    }
    #endregion

    #region  Invite Function
    /// <summary>
    /// Invite pref states: 0 never answered, 1 declined, −1 accepted. The indicator stays visible
    /// unless the invite was accepted, and true means the invite popup should open.
    /// </summary>
    private bool CheckInvite()
    {
        InviteInd.SetActive(!(PlayerPrefs.GetInt("invite") == -1));
        return (PlayerPrefs.GetInt("invite") == 0);
    }
    /// <summary>
    /// True only while the rating request has never been answered. Declining stores 1 and accepting
    /// stores −1.
    /// </summary>
    private bool CheckRateInvite()
    {
        return (PlayerPrefs.GetInt("rate") == 0);
    }
    private void ShowInvite(bool value)
    {
        InviteWindow.SetActive(value);
        if (value)
        {
            UpdateDefGamepad(ScreenStates.invVK);
        }
    }
    private void ShowRateInvite(bool value)
    {
        InviteRateWindow.SetActive(value);
        if (value)
        {
            UpdateDefGamepad(ScreenStates.invGP);
        }
    }
    /// <summary>
    /// Declining stores 1, so CheckInvite returns false from now on and Comunity opens the link
    /// chooser instead of the invite.
    /// </summary>
    public void InviteCancel()
    {
        PlayerPrefs.SetInt("invite", 1);
        InviteWindow.SetActive(false);
        UpdateDefGamepad(ScreenStates._default);
    }
    public void InviteRateCancel()
    {
        PlayerPrefs.SetInt("rate", 1);
        InviteRateWindow.SetActive(false);
        UpdateDefGamepad(ScreenStates._default);
    }

    /// <summary>
    /// Goes through ComunityConfirm(-1), which opens the site chosen by language and grants the
    /// one-time reward.
    /// </summary>
    public void InviteContinue()
    {
        ComunityConfirm(-1);
        UpdateDefGamepad(ScreenStates._default);
    }
    public void InviteRateContinue()
    {
        SupportConfirm();
        UpdateDefGamepad(ScreenStates._default);
    }
    #endregion

    #region LocalSave/Load;
    /// <summary>
    /// Flushes PlayerPrefs, then writes the local save through the SavingData asset at
    /// Resources/Save. The result dialog opens either way, and on failure its text becomes the
    /// exception's full text. Its button is re-enabled because CloudSaveCoroutine disables it while
    /// waiting.
    /// </summary>
    public void LocalSave()
    {
        // SAVE PREFS
        PlayerPrefs.Save();
        // SAVE CLOUD
        try
        {
            SavingData SD = (SavingData)Resources.Load("Save");
            SD.CreateSave();
            SaveGameCompleteWarning.SetActive(true);
        }
        catch (Exception ex)
        {
            SaveGameCompleteWarning.SetActive(true);
            SaveGameCompleteWarning.gameObject.GetComponentInChildren<Text>().text = ex.ToString();
            Debug.LogException(ex);
        }
        SaveGameCompleteWarning.GetComponentInChildren<Button>().interactable = true;
    }
    /// <summary>
    /// Only prepares the confirmation dialog from the local save's header. LoadComplete does the
    /// restore after the player confirms.
    /// </summary>
    public void LocalLoad()
    {
        cloud = false;
        try
        {
            SavingDataClass temp = SavingData.GetDATA;
            LoadGameWarning.SetActive(true);
            // The minute is zero-padded, so 7 shows as 07, while day, month and hour are not
            // padded.
            LoadGameWarning.GetComponentInChildren<Text>().text = (LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning1")) + " " + temp.date_day + "/" +
                                                                    temp.date_month + "/" + temp.date_year + " " + temp.date_hour + ":" +
                                                                     (temp.date_minute < 10 ? "0" + temp.date_minute.ToString() : temp.date_minute.ToString())
                                                                    + "\n (" + LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning2") + ": " + temp.guildLvl + ")?" + "\n" + LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning3");
        }
        catch (Exception ex)
        {
            LoadGameNotFoundWarning.SetActive(true);
            Debug.LogException(ex);
        }
    }
    /// <summary>
    /// Runs in the order prefs flush, cloud save, local save. Any exception silently abandons the
    /// remaining steps, so a cloud failure also skips the local write.
    /// </summary>
    public void Autosave()
    {
        try
        {
            // save prefs
            PlayerPrefs.Save();
            // save cloud
            ((SavingData)Resources.Load("Save")).SaveDataCloud();
            // save local
            ((SavingData)Resources.Load("Save")).CreateSave();
        }
        catch
        {

        }
    }
    #endregion

    #region CloudSave/Load
    /// <summary>
    /// Counts the attempt, flushes prefs, opens the result dialog and starts the polling coroutine.
    /// The catch only covers exceptions thrown while starting it.
    /// </summary>
    public void CloudSave()
    {
        mainCloudCounter++;
        // SAVE PREFS
        PlayerPrefs.Save();
        // SAVE CLOUD
        try
        {
            SaveGameCompleteWarning.SetActive(true);
            StartCoroutine(CloudSaveCoroutine((SavingData)Resources.Load("Save")));
        }
        catch (Exception ex)
        {
            SaveGameCompleteWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_SaveFail");
            SaveGameCompleteWarning.GetComponentInChildren<Button>().interactable = true;
            LockScreen.SetActive(false);
            Debug.LogException(ex);
        }
    }
    
    /// <summary>
    /// Requests a cloud save and polls every 0.05 s of real time until SavingData reports
    /// saveComplete and the user is signed in. After 120 polls, about 6 s, it shows failure. The
    /// lock screen covers input in the meantime.
    /// </summary>
    private IEnumerator CloudSaveCoroutine(SavingData SD)
    {
        SD.saveComplete = false;
        SaveGameCompleteWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_SaveProcess");
        SaveGameCompleteWarning.GetComponentInChildren<Button>().interactable = false;
        SD.SaveDataCloud();
        LockScreen.SetActive(true);
        int counter = 0;
        while (!SD.saveComplete || !Social.localUser.authenticated)
        {
            counter++;
            // save failed
            if (counter>120)
            {
                SaveGameCompleteWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_SaveFail");
                SaveGameCompleteWarning.GetComponentInChildren<Button>().interactable = true;
                LockScreen.SetActive(false);
                yield break;
            }
            // waiting for cloud save
            yield return new WaitForSecondsRealtime(0.05f);
        }
        LockScreen.SetActive(false);
        SaveGameCompleteWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_SaveComplete");
        SaveGameCompleteWarning.GetComponentInChildren<Button>().interactable = true;
    }
    /// <summary>
    /// Marks cloud as the restore source and counts the attempt before starting the check.
    /// </summary>
    public void CloudLoad()
    {
        cloud = true;
        // SAVE CLOUD
        try
        {
            mainCloudCounter++;
            LoadGameWarning.SetActive(true);
            // StopAllCoroutines ends every coroutine on this component, including an earlier load
            // check and any running gem or coin spawn, before the new check starts.
            StopAllCoroutines();
            StartCoroutine(CloudLoadCheckCoroutine((SavingData)Resources.Load("Save")));
        }
        catch (Exception ex)
        {
            LockScreen.SetActive(false);
            LoadGameWarning.SetActive(false);
            LoadGameNotFoundWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_LoadFail");
            LoadGameNotFoundWarning.SetActive(true);
            Debug.LogException(ex);
        }
    }
    /// <summary>
    /// Works in three phases: sign in to Google Play Games with saved games enabled if needed, wait
    /// up to 80 polls (about 4 s) for authentication, then wait up to 25 polls (about 1.25 s) for
    /// cloud data. The dialog buttons stay disabled until the header text is shown or sign-in
    /// fails.
    /// </summary>
    private IEnumerator CloudLoadCheckCoroutine(SavingData SD)
    {
        LoadGameWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_LoadProcess");
        LockScreen.SetActive(true);
        // Block all buttons
        foreach (Button b in LoadGameWarning.GetComponentsInChildren<Button>())
        {
            b.interactable = false;
        }
        int counter = 0;
        bool haveInternet = true;
        // Login
        if (!Social.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((bool authenticated) =>
            {
                if (!authenticated)
                {
                    LockScreen.SetActive(false);
                    foreach (Button b in LoadGameWarning.GetComponentsInChildren<Button>()) b.interactable = true;
                    LoadGameWarning.SetActive(false);
                    LoadGameNotFoundWarning.SetActive(true);
                    LoadGameNotFoundWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_LoadFail");
                    haveInternet = false;
                }
            });
        }
        // The flag is read right after Authenticate is called. It stops here only if the callback
        // has already run with a failure; otherwise the authentication loop below limits the wait.
        if(!haveInternet)
        {
            yield break;
        }

        while (!Social.localUser.authenticated)
        {
            yield return new WaitForSecondsRealtime(0.05f);
            counter++;
            if (counter > 80)
            {
                LockScreen.SetActive(false);
                LoadGameWarning.SetActive(false);
                LoadGameNotFoundWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_LoadFail");
                LoadGameNotFoundWarning.SetActive(true);
                yield break;
            }
        }

        counter = 0;
        SavingDataClass SDC = SD.GetDATA_Cloud();
        while (!SD.isCloudDataLoaded || SDC==null)
        {
            counter++;

            // On the first timeout (mainCloudCounter is 1), CloudLoad runs again, which raises the
            // counter to 2 and stops this coroutine. A second timeout shows "not found".
            // CloseLoadWarning resets the counter.
            if (counter > 25)
            {
                if (mainCloudCounter >= 2)
                {
                    LockScreen.SetActive(false);
                    LoadGameWarning.SetActive(false);
                    LoadGameNotFoundWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_LoadNotFound");
                    LoadGameNotFoundWarning.SetActive(true);
                }
                else
                {
                    CloudLoad();
                }
                
                yield break;
            }
            yield return new WaitForSecondsRealtime(0.05f);
            // Data is fetched only after SavingData flags it as loaded. A null result keeps the
            // loop waiting.
            if (SD.isCloudDataLoaded)
                SDC = SD.GetDATA_Cloud();
        }
        Debug.Log("Load complete; Try to update text...");
        LoadGameWarning.GetComponentInChildren<Text>().text =
        (LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning1"))
            + " " + SDC.date_day + "/" +
                                                                SDC.date_month + "/" + SDC.date_year + " " + SDC.date_hour + ":" +
                                                                 (SDC.date_minute < 10 ? "0" + SDC.date_minute.ToString() : SDC.date_minute.ToString())
                                                                + "\n (" + LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning2") + ": " + SDC.guildLvl + ")?\n" + LanguageManager.Instance.GetTextValue("cloudSave_LoadWarning3");
        LockScreen.SetActive(false);
        // Unblock button
        foreach (Button b in LoadGameWarning.GetComponentsInChildren<Button>())
        {
            b.interactable = true;
        }
    }
    
    /// <summary>
    /// Closing the dialogs also resets mainCloudCounter, so the next cloud load gets its one retry
    /// again.
    /// </summary>
    public void CloseLoadWarning()
    {
        LoadGameNotFoundWarning.SetActive(false);
        LoadGameWarning.SetActive(false);
        SaveGameCompleteWarning.SetActive(false);
        mainCloudCounter = 0;
    }
    /// <summary>
    /// Runs when the player confirms the load dialog. For cloud, the restore runs in a coroutine
    /// whose wait continues after this method returns. For local, PlayerPrefs are wiped only if a
    /// local save exists, then SavingData.LoadData runs and the main menu reloads.
    /// </summary>
    public void LoadComplete()
    {
        try
        {
            if(cloud)
            {
                LoadGameWarning.SetActive(true);
                StartCoroutine(LoadFromCloudCoroutine());
            }
            else
            {
                if(SavingData.GetDATA != null)
                {
                    PlayerPrefs.DeleteAll();
                }
                SavingData SD = (SavingData)Resources.Load("Save");
                SD.LoadData();
                Fading.LoadScene("mainMenu", true, false);
            }

            Debug.Log("CheckUltimateBonus: " + PlayerPrefs.GetInt("CheckUltimateBonus"));
            // Ultimate owners get 150 gems once, if the bld_bers pref is above 0.
            // CheckUltimateBonus keeps this to a single grant.
            if (PlayerPrefs.GetInt("Ultimate") == 1 && PlayerPrefs.GetInt("CheckUltimateBonus") == 0)
            {
                Debug.Log("BERS: " + PlayerPrefs.GetInt("bld_bers"));
                if (PlayerPrefs.GetInt("bld_bers") > 0)
                {
                    PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 150);
                }

                PlayerPrefs.SetInt("CheckUltimateBonus", 1);
            }
        }
        catch(Exception ex)
        {
            LockScreen.SetActive(false);
            LoadGameWarning.SetActive(false);
            LoadGameNotFoundWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_LoadNotFound");
            LoadGameNotFoundWarning.SetActive(true);
            Debug.LogException(ex);
        }
    }
    /// <summary>
    /// Starts the cloud restore, then polls every 0.05 s of real time with no limit until the data
    /// is loaded, then reloads the main menu. The CheckUltimate gem grant runs before the wait
    /// begins.
    /// </summary>
    private IEnumerator LoadFromCloudCoroutine()
    {
        SavingData SD = (SavingData)Resources.Load("Save");
        SD.LoadDataCloud(true);
        LockScreen.SetActive(true);
        LoadGameWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("cloudSave_LoadProcess");
        int counter = 0;
        if (PlayerPrefs.GetInt("CheckUltimate") == 0)
        {
            if (PlayerPrefs.GetInt("bld_bers") > 0)
            {
                PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 150);
            }
            
            PlayerPrefs.SetInt("CheckUltimate", 1);
        }
        while (!SD.isCloudDataLoaded)
        {
            counter++;
            yield return new WaitForSecondsRealtime(0.05f);
        }
        Fading.LoadScene("mainMenu", true, false);
    }
    #endregion

    #region ShowDailyXP
    /// <summary>
    /// Keeps a daily login streak of 1–5 for an XP bonus, based on calendar day and month. Missing
    /// keys default to today, so a first run counts as the same day. Day+1 extends the streak (4
    /// becomes 5, and 5 stays 5). The same day with the popup not yet shown only shows it. A gap of
    /// 2 or more days resets to 1.
    /// </summary>
    private void CheckEveryday()
    {
        // dailyXP_today marks the popup as shown for the stored day. It is cleared whenever the
        // stored day or month differs from now.
        if (DateTime.Now.Day!=PlayerPrefs.GetInt("dailyXP_day", DateTime.Now.Day)|| DateTime.Now.Month!= PlayerPrefs.GetInt("dailyXP_month", DateTime.Now.Month))
        {
            PlayerPrefs.SetInt("dailyXP_today", 0);
        }
        if (DateTime.Now.Day != 1)
        {
            if (DateTime.Now.Day - PlayerPrefs.GetInt("dailyXP_day", DateTime.Now.Day) == 1)
            {
                PlayerPrefs.SetInt("dailyXP_day", DateTime.Now.Day);
                PlayerPrefs.SetInt("dailyXP_month", DateTime.Now.Month);
                DailyXP_go.SetActive(true);
                PlayerPrefs.SetInt("dailyXP_today", 1);
                PlayerPrefs.SetInt("dailyXP", Mathf.Clamp(PlayerPrefs.GetInt("dailyXP") + 1, 1, 5));
            }
            else if (DateTime.Now.Day - PlayerPrefs.GetInt("dailyXP_day", DateTime.Now.Day) == 0 && PlayerPrefs.GetInt("dailyXP_today") == 0)
            {
                PlayerPrefs.SetInt("dailyXP_day", DateTime.Now.Day);
                PlayerPrefs.SetInt("dailyXP_month", DateTime.Now.Month);
                DailyXP_go.SetActive(true);
                PlayerPrefs.SetInt("dailyXP_today", 1);
            }
            else if (DateTime.Now.Day - PlayerPrefs.GetInt("dailyXP_day", DateTime.Now.Day) > 1)
            {
                PlayerPrefs.SetInt("dailyXP_day", DateTime.Now.Day);
                PlayerPrefs.SetInt("dailyXP_month", DateTime.Now.Month);
                DailyXP_go.SetActive(true);
                PlayerPrefs.SetInt("dailyXP_today", 1);
                PlayerPrefs.SetInt("dailyXP", 1);
            }
        }
        else
        {
            // On the 1st of a month, the streak continues only if the stored day was the last day
            // of its month (31 for month 1, 28 or 29 for month 2 by the current year). Otherwise
            // it resets to 1.
            if(PlayerPrefs.GetInt("dailyXP_day", DateTime.Now.Day)==maxInMonth(PlayerPrefs.GetInt("dailyXP_month", DateTime.Now.Month)))
            {
                PlayerPrefs.SetInt("dailyXP_day", DateTime.Now.Day);
                PlayerPrefs.SetInt("dailyXP_month", DateTime.Now.Month);
                DailyXP_go.SetActive(true);
                PlayerPrefs.SetInt("dailyXP_today", 1);
                PlayerPrefs.SetInt("dailyXP", Mathf.Clamp(PlayerPrefs.GetInt("dailyXP") + 1, 1, 5));
            }
            else
            {
                PlayerPrefs.SetInt("dailyXP_day", DateTime.Now.Day);
                PlayerPrefs.SetInt("dailyXP_month", DateTime.Now.Month);
                DailyXP_go.SetActive(true);
                PlayerPrefs.SetInt("dailyXP_today", 1);
                PlayerPrefs.SetInt("dailyXP", 1);
            }
        }
    }
    /// <summary>
    /// Highlights entry dailyXP−1 as today at 1.5× scale, so streak 3 highlights index 2 with
    /// ×150%. bonuses needs at least as many entries as days.
    /// </summary>
    private void DrawDailyToday()
    {
        for (int i = 0; i < days.Length; i++)
        {
            if (i == (PlayerPrefs.GetInt("dailyXP") - 1))
            {
                days[i].color = dayToday;
                days[i].text = LanguageManager.Instance.GetTextValue("daily_today");
                days[i].transform.localScale = Vector3.one * 1.5f;
                bonuses[i].color = xpToday;
                bonuses[i].text = "×" + (XP_Bonus(i + 1)).ToString() + "%";
                bonuses[i].transform.localScale = Vector3.one * 1.5f;
            }
            else
            {
                days[i].color = dayNormal;
                days[i].text = LanguageManager.Instance.GetTextValue("daily_day") + " " + (i + 1).ToString();
                days[i].transform.localScale = Vector3.one;
                bonuses[i].color = xpNormal;
                bonuses[i].text = "×" + (XP_Bonus(i + 1)).ToString() + "%";
                bonuses[i].transform.localScale = Vector3.one;
            }
        }
        UpdateTranslation();
    }
    /// <summary>
    /// Percent by streak day: 2 gives 120, 3 gives 150, 4 gives 170, 5 gives 200, and anything
    /// else, including day 1, gives 100.
    /// </summary>
    private int XP_Bonus(int i)
    {
        switch (i)
        {
            case 2:
                return 120;
            case 3:
                return 150;
            case 4:
                return 170;
            case 5:
                return 200;
            default:
                return 100;
        }
    }
    public void DailyClose()
    {
        DailyXP_go.SetActive(false);
    }
    #endregion

    #region Gold Time mechanics
    /// <summary>
    /// The hourly rate comes from building 0's level: 1→50, 2→100, then 100 more per level up to
    /// 9→800, and 10→1000. Other levels leave perHGold unchanged. Example: at level 3 with 5 hours
    /// elapsed, 1000 of a possible 1600, fill 0.625. At 11 hours it is capped at 1600.
    /// </summary>
    private void UpdateGold()
    {
        switch (buildingsDB[0].lvl)
        {
            case 1:
                perHGold = 50;
                break;
            case 2:
                perHGold = 100;
                break;
            case 3:
                perHGold = 200;
                break;
            case 4:
                perHGold = 300;
                break;
            case 5:
                perHGold = 400;
                break;
            case 6:
                perHGold = 500;
                break;
            case 7:
                perHGold = 600;
                break;
            case 8:
                perHGold = 700;
                break;
            case 9:
                perHGold = 800;
                break;
            case 10:
                perHGold = 1000;
                break;
        }
        int hourOfset;
        if (needCount(PlayerPrefs.GetInt("hour"), PlayerPrefs.GetInt("day"), PlayerPrefs.GetInt("month"), PlayerPrefs.GetInt("year"), out hourOfset))
        {
            // A zero or negative offset, such as a stamp later in the same day, gives no gold.
            if (hourOfset > 0)
            {
                curGold = Math.Min(hourOfset, maxGoldTime) * perHGold;
            }
            else
            {
                curGold = 0;
            }
        }
        else
        {
            curGold = maxGoldTime * perHGold;
        }
        txtGold.text = (curGold > 0 ? "+" : string.Empty) + curGold.ToString();
        imgGold.fillAmount = (float)curGold / (maxGoldTime * perHGold);
        btnGold.interactable = curGold > 0;
        btnGold.GetComponent<Animator>().SetBool("Ready", btnGold.interactable);
        // Coins are only pooled when there is something to collect.
        if (btnGold.interactable)
        {
            GoldPool();
        }
    }

    /// <summary>
    /// Releases curGold/(perHGold/2) pooled coins, which is two per hour: 1000 at 200/h gives 10
    /// coins. Each coin's value was set in GoldPool. This method itself only clears curGold,
    /// refreshes the money text and restamps the start time.
    /// </summary>
    public void GetCurGold()
    {
        // EFFECT
        StartCoroutine(CoinsSpawn(curGold / (perHGold / 2)));
        // FUNC
        curGold = 0;
        SM.UpdateMoneyText();
        txtGold.text = (curGold > 0 ? "+" : string.Empty) + curGold.ToString();
        imgGold.fillAmount = (float)(curGold / (maxGoldTime * perHGold));
        btnGold.interactable = false;
        // This stamp is what needCount measures elapsed hours from on the next visit.
        PlayerPrefs.SetInt("year", DateTime.Now.Year);
        PlayerPrefs.SetInt("month", DateTime.Now.Month);
        PlayerPrefs.SetInt("day", DateTime.Now.Day);
        PlayerPrefs.SetInt("hour", DateTime.Now.Hour);
        btnGold.GetComponent<Animator>().SetBool("Ready", btnGold.interactable);
    }

    /// <summary>
    /// Example: 1600 at 200/h gives coinValue 100 and 16 inactive coins, placed around
    /// coinsMainPosition and offset diagonally by −30 to 29.
    /// </summary>
    private void GoldPool()
    {
        Transform tempCanvas = FindObjectOfType<Canvas>().transform;
        int coinValue = perHGold / 2;
        for (int i = 0; i < (curGold / coinValue); i++)
        {
            goldPool.Add(Instantiate(goldGo));
            goldPool[goldPool.Count - 1].transform.SetParent(tempCanvas);
            goldPool[goldPool.Count - 1].transform.localPosition = (coinsMainPosition + new Vector2(1, 1) * UnityEngine.Random.Range(-30, 30));
            goldPool[goldPool.Count - 1].GetComponent<BaseCoinsUpper>().value = coinValue;
            goldPool[goldPool.Count - 1].SetActive(false);
        }
    }

    /// <summary>
    /// Activates goldPool entries from times−1 down to 0, one every 0.05 s of real time. times must
    /// not exceed the number of pooled coins.
    /// </summary>
    private IEnumerator CoinsSpawn(int times)
    {
        while (times > 0)
        {
            goldPool[times - 1].SetActive(true);
            goldPool[times - 1].GetComponent<BaseCoinsUpper>().active = true;
            goldPool[times - 1].GetComponent<BaseCoinsUpper>().Initialize();
            times--;
            // Waiting frame
            yield return new WaitForSecondsRealtime(0.05f);
        }
    }

    /// <summary>
    /// Days in the given month. February uses the current year's leap status, not the stored
    /// year's.
    /// </summary>
    private int maxInMonth(int month)
    {
        switch (month)
        {
            case 1:
            case 3:
            case 5:
            case 7:
            case 8:
            case 10:
            case 12:
                return 31;
            case 2:
                return DateTime.IsLeapYear(DateTime.Now.Year) ? 29 : 28;
            default:
                return 30;
        }
    }

    /// <summary>
    /// Measures whole hours since the stored stamp. Returns true with that offset when it falls
    /// within about 12 hours, and false when the time is longer or cannot be worked out (a
    /// different year, or a gap of days or months). UpdateGold treats false as the full eight-hour
    /// cap. A first run has year 0 stored and so gets the cap.
    /// </summary>
    private bool needCount(int hour, int day, int month, int year, out int offset)
    {
        offset = 0;
        if (year != DateTime.Now.Year)
        {
            return false;
        }

        // Same month and day: a stamp at 10 and now 15 gives offset 5. A stamp at 2 and now 14
        // differs by 12, so the result is false and the cap applies.
        if (DateTime.Now.Month - month == 0)
        {
            // The same month
            if (DateTime.Now.Day - day == 0)
            {
                // Same day
                if (DateTime.Now.Hour - hour < 12)
                {
                    offset = (DateTime.Now.Hour - hour);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (DateTime.Now.Day - day == 1)
            {
                //Next day
                if (DateTime.Now.Hour < 12 && hour > 18)
                {
                    // Next day counts only a stamp after 18:00 with now before noon. A stamp at 20
                    // and now 3 gives hourSpace 4, and 3 < 8, so offset is 7. A stamp at 20 and
                    // now 9 fails because 9 ≥ 8.
                    int hourSpace = 24 - hour;
                    if (DateTime.Now.Hour < 12 - hourSpace)
                    {
                        offset = hourSpace + DateTime.Now.Hour;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (DateTime.Now.Day - day > 1)
            {
                return false;
            }

        }
        else
        if (DateTime.Now.Month - month == 1)
        {
            //next month
            if (DateTime.Now.Day - day == -(maxInMonth(month) - 1))
            {
                //next month
                int hourSpace = 24 - hour;
                // The previous month's last day against today the 1st gives a day difference of 1
                // − 31 = −30 for a 31-day month. The same hour arithmetic as the next-day case
                // applies, without its after-18 and before-noon check.
                if (DateTime.Now.Hour < 12 - hourSpace)
                {
                    offset = hourSpace + DateTime.Now.Hour;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else if (DateTime.Now.Month - month > 1)
        {
            return false;
        }
        // A stored date later in the same year reaches here and returns true with offset 0, which
        // means no gold.
        return true;
    }
    #endregion

    #region Translations
    /// <summary>
    /// FindObjectsOfType only returns active objects, so the settings panel, reset warning and exit
    /// window are switched on for the scan and then put back as they were.
    /// </summary>
    private void UpdateTranslation()
    {
        bool tempSettings = SettingsGO.activeInHierarchy;
        bool tempBaseWarning = Warning.activeInHierarchy;
        bool tempBaseExitWarning = ExitWindow.activeInHierarchy;
        SettingsGO.SetActive(true);
        Warning.SetActive(true);
        ExitWindow.SetActive(true);

        Text[] texts = FindObjectsOfType<Text>();
        for (int i = 0; i < texts.Length; i++)
        {
            // A Text is translated only when its GameObject's name is a language key. Other texts
            // keep whatever they show.
            if (LanguageManager.Instance.HasKey(texts[i].name))
                texts[i].text = LanguageManager.Instance.GetTextValue(texts[i].name);
        }

        SettingsGO.SetActive(tempSettings);
        Warning.SetActive(tempBaseWarning);
        ExitWindow.SetActive(tempBaseExitWarning);
    }
    #endregion

    #region Building win

    /// <summary>
    /// Plays the building's icon size effect. ButBuy calls it after each purchase.
    /// </summary>
    public void ButtBuildingAnimation(int index)
    {
        buildingsDB[index].GetComponent<Building>().SizeOfIcon();
    }

    /// <summary>
    /// Selects a building by its buildingsDB index and fills the name, description, icon, upgrade
    /// text and buy button. There are three cases: not built (level 0), upgradable (level below
    /// levels.Length), or maxed.
    /// </summary>
    public void ButtBuilding(int index)
    {
        Debug.Log("BUTT: " + index);
        // SOUND
        if (SFX)
        {
            SFX.PlaySFX(UI_effect, SFX.transform.position);
        }
        // --
        selectedBuilding = buildingsDB[index];
        selectedIndex = index;
        // A null entry is logged and leaves the panel as it was, although selectedIndex has
        // already changed.
        if (!selectedBuilding)
        {
            Debug.LogWarning("Building " + index + " not found");
            return;
        }
        //NAME
        if (LanguageManager.Instance.HasKey("bld_" + selectedBuilding.nameID))
        {
            nameText.text = LanguageManager.Instance.GetTextValue("bld_" + selectedBuilding.nameID);
            // The level suffix appears only for built, non-maxed buildings, as the level plus the
            // short level label.
            if (selectedBuilding.lvl > 0 && selectedBuilding.lvl < selectedBuilding.levels.Length)
            {
                nameText.text += " (" + selectedBuilding.lvl.ToString() + " " + LanguageManager.Instance.GetTextValue("main_lvl_short") + ")";
            }
        }
        else
        {
            Debug.LogWarning("Name " + index + " not found");
        }
        //DESC
        descText.text = LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID);
        //--
        //ICON
        iconImage.sprite = selectedBuilding.icon;

        //PRICE / BUT
        if (selectedBuilding.lvl == 0)
        {
            // Gain-type buildings add 3 per level, so the first purchase shows +3.
            if (selectedBuilding.updType == Building.UpdTypes.gain)
            {
                updText.text = " +" + 3 + LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + "_value");
            }
            else
            {
                updText.text = LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + selectedBuilding.lvl);
            }
            // buy
            butBuyText.transform.parent.gameObject.SetActive(true);
            butBuyText.text = LanguageManager.Instance.GetTextValue("ui_buyBut");
            // IF PAY BY GEMS
            if (selectedBuilding.FirstByGems)
            {
                // FirstByGems buildings price their first purchase in gems. ButBuy uses the same
                // rule to pick the currency.
                butBuyText.transform.parent.GetComponent<Button>().interactable = PlayerPrefs.GetInt("gems") >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].gems;
                butPriceText.text = selectedBuilding.levels[selectedBuilding.lvl].gems.ToString() + " " + LanguageManager.Instance.GetTextValue("ui_gemsCaps");
            }
            else
            {
                butBuyText.transform.parent.GetComponent<Button>().interactable = PlayerPrefs.GetInt("money") >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].price;
                // Zero is special-cased because the format {0:0,0} would render 0 as "00". Larger
                // prices get group separators, so 12500 shows as 12,500 under comma grouping.
                butPriceText.text = selectedBuilding.levels[selectedBuilding.lvl].price == 0 ? "0" : string.Format("{0:0,0}", selectedBuilding.levels[selectedBuilding.lvl].price) + " " + LanguageManager.Instance.GetTextValue("ui_coinsCaps");
            }

            // Affordable prices show in light gray, with gem prices in green. Unaffordable ones
            // show in darker gray, with gem prices in dark olive.
            if (selectedBuilding.FirstByGems && PlayerPrefs.GetInt("gems") >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].gems)
            {
                butBuyText.color = new Color(.8f, .8f, .8f);
                butPriceText.color = new Color(.6f, .8f, .1f);
            }
            else if (!selectedBuilding.FirstByGems && PlayerPrefs.GetInt("money") >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].price)
            {
                butBuyText.color = new Color(.8f, .8f, .8f);
                butPriceText.color = new Color(.8f, .8f, .8f);
            }
            else if (selectedBuilding.FirstByGems)
            {
                butBuyText.color = new Color(.4f, .4f, .4f);
                butPriceText.color = new Color(.3f, .4f, .0f);
            }
            else
            {
                butBuyText.color = new Color(.4f, .4f, .4f);
                butPriceText.color = new Color(.4f, .4f, .4f);
            }
        }
        else if (selectedBuilding.lvl < selectedBuilding.levels.Length)
        {
            if (selectedBuilding.updType == Building.UpdTypes.gain)
            {
                // The next gain upgrade shows (lvl+1)*3, so level 2 shows +9.
                updText.text = LanguageManager.Instance.GetTextValue("ui_nextUpd") + ":  +" + ((selectedBuilding.lvl + 1) * 3).ToString() + LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + "_value");
            }
            else
            {
                // Manual types and level 1 use a per-level description key. Other types show a
                // generic label plus the next level, so level 3 shows 4.
                if (selectedBuilding.updType == Building.UpdTypes.manual || selectedBuilding.lvl==1)
                {
                    updText.text = LanguageManager.Instance.GetTextValue("ui_nextUpd") + ": " + LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + selectedBuilding.lvl);
                }
                else
                {
                    updText.text = LanguageManager.Instance.GetTextValue("ui_nextUpd") + ": " + LanguageManager.Instance.GetTextValue("bld_dsc_char") +" "+ (selectedBuilding.lvl + 1).ToString();
                }
            }
            // upd
            butBuyText.transform.parent.gameObject.SetActive(true);
            // Upgrades past level 0 always cost coins, even for FirstByGems buildings.
            butBuyText.transform.parent.GetComponent<Button>().interactable = PlayerPrefs.GetInt("money") >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].price;
            butBuyText.text = LanguageManager.Instance.GetTextValue("ui_updBut");
            butPriceText.text = selectedBuilding.levels[selectedBuilding.lvl].price == 0 ? "0" : string.Format("{0:0,0}", selectedBuilding.levels[selectedBuilding.lvl].price) + " " + LanguageManager.Instance.GetTextValue("ui_coinsCaps");
            if (PlayerPrefs.GetInt("money") >= buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].price)
            {
                butBuyText.color = new Color(.8f, .8f, .8f);
                butPriceText.color = new Color(.8f, .8f, .8f);
            }
            else
            {
                butBuyText.color = new Color(.4f, .4f, .4f);
                butPriceText.color = new Color(.4f, .4f, .4f);
            }
        }
        else
        {
            // A maxed building hides the buy button, which also stops the gamepad buy in Update.
            butBuyText.transform.parent.gameObject.SetActive(false);
            if (selectedBuilding.updType == Building.UpdTypes.gain)
            {
                updText.text = "+" + (selectedBuilding.lvl * 3).ToString() + LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + "_value");
            }
            else
            {
                updText.text = LanguageManager.Instance.GetTextValue("bld_dsc_" + selectedBuilding.nameID + (selectedBuilding.lvl - 1).ToString());
            }
            updText.text = LanguageManager.Instance.GetTextValue("ui_skills_max");
        }
        selectedBuilding.LoadBuilding();
    }

    /// <summary>
    /// The currency matches ButtBuilding: gems only for level 0 of a FirstByGems building, coins
    /// otherwise. If affordable, it deducts the price in PlayerPrefs, reports the spend, upgrades
    /// the building, reloads all buildings, redraws the panel and refreshes money. If not
    /// affordable, nothing happens.
    /// </summary>
    public void ButBuy()
    {
        bool condition = buildingsDB[selectedIndex].FirstByGems && buildingsDB[selectedIndex].lvl == 0;
        int price = (condition ? buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].gems : buildingsDB[selectedIndex].levels[buildingsDB[selectedIndex].lvl].price);
        if (condition ? PlayerPrefs.GetInt("gems") >= price : PlayerPrefs.GetInt("money") >= price)
        {

            //SFX
            if (SFX)
            {
                SFX.PlaySFX(UI_effect, SFX.transform.position);
            }
            if (condition)
            {
                PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - price);
                AdManager.PlayGamesSendEvent("EVENT_ID_SPENT_GEMS", (uint)price);
            }
            else
            {
                PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - price);
                AdManager.PlayGamesSendEvent("EVENT_ID_SPENT_COINS", (uint)price);
            }
            buildingsDB[selectedIndex].UpBuilding();
            UpdateBuildStates();
            ButtBuilding(selectedIndex);
            ButtBuildingAnimation(selectedIndex);
            SM.UpdateMoneyText();
        }
    }

    /// <summary>
    /// Calls LoadBuilding on every building. Awake, Start and ButBuy each call this.
    /// </summary>
    private void UpdateBuildStates()
    {
        foreach (Building t in buildingsDB)
        {
            t.LoadBuilding();
        }
    }

    /// <summary>
    /// Disabling the button found by name blocks further presses while the characters scene fades
    /// in. Guild level is stored as the sum of all building levels, so levels 3, 2 and 0 give 5.
    /// Start turns on autosave once this exceeds 10.
    /// </summary>
    public void ButNext()
    {
        //EXIT -- HARDCODE
        GameObject.Find("ButtonNext").GetComponent<Button>().interactable = false;
        Fading.LoadScene("characters", false, false);
        //SOUND
        if (SFX)
        {
            SFX.PlaySFX(UI_effect, SFX.transform.position);
        }
        // subrang guild lvl
        int guildLvl = 0;
        foreach (Building t in buildingsDB)
        {
            guildLvl += t.lvl;
        }
        PlayerPrefs.SetInt("guildLvl", guildLvl);
    }

    #endregion
    #region Reset all settings
    /// <summary>
    /// Deletes every PlayerPrefs key, including language, Ultimate and save flags, then reloads the
    /// main menu.
    /// </summary>
    public void ButResetAll()
    {
        PlayerPrefs.DeleteAll();
        Fading.LoadScene("mainMenu", true, false);
    }

    /// <summary>
    /// Hiding the warning returns gamepad focus to the settings panel's default. Showing it clears
    /// the focus.
    /// </summary>
    public void ButResetWarning(bool show)
    {
        Warning.SetActive(show);
        ES.SetSelectedGameObject(show ? null : SettingsManager.Instance.def_settings);
    }
    #endregion
    #region Achievements and Leadership
    /// <summary>
    /// If not signed in, activates Play Games and opens achievements only after sign-in succeeds. A
    /// failed sign-in shows nothing.
    /// </summary>
    public void ShowAchievements()
    {
        //SOUND
        if (SFX)
        {
            SFX.PlaySFX(UI_effect, SFX.transform.position);
        }
        if (!Social.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((bool authenticated) =>
            {
                if (authenticated)
                {
                    Social.ShowAchievementsUI();
                }
            });
        }
        else
            Social.ShowAchievementsUI();
    }
    /// <summary>
    /// Same sign-in flow as ShowAchievements, but opens the leaderboard.
    /// </summary>
    public void ShowLeadership()
    {
        //SOUND
        if (SFX)
        {
            SFX.PlaySFX(UI_effect, SFX.transform.position);
        }
        if (!Social.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((bool authenticated) =>
            {
                if (authenticated)
                {
                    Social.ShowLeaderboardUI();
                }
            });
        }
        else
            Social.ShowLeaderboardUI();
    }
    #endregion
    #region Auxiliary func
    /// <summary>
    /// Only opening changes the gamepad state. Closing leaves the state to the caller, which is why
    /// callers follow it with UpdateDefGamepad. A Help object must exist in the scene.
    /// </summary>
    public void ShowSettings(bool show)
    {
        //SOUND
        if (SFX)
        {
            SFX.PlaySFX(UI_effect, SFX.transform.position);
        }
        // show screen
        if (show)
        {
            UpdateDefGamepad(ScreenStates.settings);
        }
        SettingsGO.SetActive(show);
        // block MAIN MENU buttons
        for (int i = 0; i < buildButtonsDB.Length; i++)
        {
            // Building buttons and the help button are disabled while settings are open and
            // re-enabled when they close.
            buildButtonsDB[i].enabled = !show;
        }
        FindObjectOfType<Help>().GetComponentInChildren<Button>().enabled = !show;
    }

    /// <summary>
    /// An unanswered invite opens the invite popup; otherwise the link chooser opens. Either way
    /// the gamepad state ends as comun, whose Confirm opens the language-default site.
    /// </summary>
    public void Comunity()
    {
        if (CheckInvite())
        {
            ShowInvite(true);
        }
        else
        {
            SetComunityScreen.SetActive(true);
        }
        UpdateDefGamepad(ScreenStates.comun);
    }
    /// <summary>
    /// Index −1 picks one of the two social sites by the language pref, and 0, 1 and 2 open fixed
    /// pages. Any other index opens nothing but still runs the reward logic below.
    /// </summary>
    public void ComunityConfirm(int index=-1) // -1 site, 0 FB, 1 VK, 2 4pda
    {
        switch (index)
        {
            case -1:
                Application.OpenURL("https://" + (PlayerPrefs.GetInt("lang") == 1 ? siteVK : siteFB));
                break;
            case 0:
                Application.OpenURL("https://" + siteFB);
                break;
            case 1:
                Application.OpenURL("https://" + siteVK);
                break;
            case 2:
                Application.OpenURL("https://" + site4PDA);
                break;
        }
        // The first use grants 25 gems and stores −1. CheckInvite then hides the indicator, and
        // the reward cannot repeat.
        if(PlayerPrefs.GetInt("invite")!=-1)
        {
            PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 25);
            SM.UpdateMoneyText();
            PlayerPrefs.SetInt("invite", -1);
        }
        CheckInvite();
        InviteWindow.SetActive(false);
        SetComunityScreen.SetActive(false);
        UpdateDefGamepad(ScreenStates._default);
        //SOUND
        if (SFX)
        {
            SFX.PlaySFX(UI_effect, SFX.transform.position);
        }
    }
    public void ComunityClose()
    {
        SetComunityScreen.SetActive(false);
        UpdateDefGamepad(ScreenStates._default);
        //SOUND
        if (SFX)
        {
            SFX.PlaySFX(UI_effect, SFX.transform.position);
        }
    }
    /// <summary>
    /// The first time (rate 0) shows the rating popup. After a decline or acceptance, it opens the
    /// store page directly.
    /// </summary>
    public void SupportMessage()
    {
        if(CheckRateInvite())
        {
            ShowRateInvite(true);
        }
        else
        {
            SupportConfirm();
        }
        //SOUND
        if (SFX)
        {
            SFX.PlaySFX(UI_effect, SFX.transform.position);
        }
    }
    /// <summary>
    /// Opens the store page held in googlePlayFREE, which is the Ultimate page for Ultimate owners.
    /// It then marks the rating as answered so the popup never opens on its own again.
    /// </summary>
    private void SupportConfirm()
    {
        Application.OpenURL("https://" + googlePlayFREE);
        if(PlayerPrefs.GetInt("rate")!=-1)
        {
            PlayerPrefs.SetInt("rate", -1);
        }
        CheckRateInvite();
        InviteRateWindow.SetActive(false);
    }

    #region EXIT WINDOW
    /// <summary>
    /// Opens the exit confirmation and hands input to the exit state, where back cancels and
    /// confirm quits.
    /// </summary>
    public void ButtonShowExitWarning()
    {
        ExitWindow.SetActive(true);
        UpdateDefGamepad(ScreenStates.exit);
    }
    public void ExitCancel()
    {
        ExitWindow.SetActive(false);
        UpdateDefGamepad(ScreenStates._default);
        //SOUND
        if (SFX)
        {
            SFX.PlaySFX(UI_effect, SFX.transform.position);
        }
    }

    /// <summary>
    /// Flushes prefs and, with autosave on, starts a cloud save, then calls Application.Quit
    /// straight away.
    /// </summary>
    public void ExitButton()
    {
        //SOUND
        if (SFX)
        {
            SFX.PlaySFX(UI_effect, SFX.transform.position);
        }
        Debug.Log("EXIT");
        // save

        PlayerPrefs.Save();
        
        if (PlayerPrefs.GetInt("Autosave")==1)
        {
            CloudSave();
        }
        Application.Quit();
    }
    #endregion
    #endregion
    #endregion
}
