/*
 * Runs a class-and-skill screen: it loads saved progress from PlayerPrefs, draws the skill tree of
 * the current class, lets the player spend that class's points on skill levels, and lets them pick
 * one active skill in each of three groups before saving and loading another scene. Awake runs
 * AwakeLoad, which reads saved fields in LoadDefault, builds skillsDB in class order 0 to 5, sets
 * the language, then redraws through SelectClass and Load. Shared state is classIndex, skillIndex
 * and the per-class arrays curPoints, curPrice and maxLvls, all indexed by class. In every class
 * array, indices 0–2, 3–5 and 6–8 form the groups that map onto the speed, strength and special
 * enum fields. Update turns keyboard and gamepad input into calls to the same handlers the UI
 * buttons use, and SaveAll writes selections back before any scene change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using SmartLocalization;

/// <summary>
/// The methods index the six skill arrays, point labels, class buttons and SkillsGoDb panels by
/// classIndex without null checks, so every one of these Inspector references must be assigned for
/// classes 0 to 5.
/// </summary>
public class ChoseCharsManager : MonoBehaviour
{
    public TutorialManager Tutor;

    /// <summary>
    /// Built in AwakeLoad, not in the Inspector; its first index is classIndex and must follow the
    /// same 0–5 order as the curSkillN_, curPointsN and curPriceN keys.
    /// </summary>
    public Skill[][] skillsDB;              //DB for all childrened skills in database
    /// <summary>
    /// Each class array is read in groups of three; indices 0, 3 and 6 are the first skill of each
    /// group and are the only ones left usable when the class's building level is 1.
    /// </summary>
    public Skill[] skillsWarrior;           //DB for current skilltree for Warrior
    public Skill[] skillsArcher;            //DB for current skilltree for Archer
    public Skill[] skillsWizard;            //DB for current skilltree for Wizzard
    public Skill[] skillsHunter;            //DB for current skilltree for Hunter
    public Skill[] skillsBerserker;         //DB for current skilltree for Berserker
    public Skill[] skillsNecromancer;       //DB for current skilltree for Necromancer
    /// <summary>
    /// Entries are LanguageManager keys, looked up in DrawDetails when a skill is locked or capped
    /// by building level.
    /// </summary>
    public string[] buildingNames;          //DB for building nemes for each class(by index)
    /// <summary>
    /// One panel per class; SelectClass activates only the entry at classIndex.
    /// </summary>
    public GameObject[] SkillsGoDb;

    [Space]
    public Image icon;
    /// <summary>
    /// The six point labels show curPoints; Load tints each label's parent Image with the matching
    /// Enabled or Disabled color.
    /// </summary>
    public Text title, description, upgrade, warPoints, archPoints, wizPoints, huntPoints, bersPoints, necrPoints;
    public Button BuyButton, SelectButton, NextButton;
    public GameObject WarningWindow;
    /// <summary>
    /// Shown by Start only while no PlayerPrefs key of the same name exists; HelloWarriorOkay sets
    /// that key and hides it.
    /// </summary>
    public GameObject HelloWorldWarrior120;
    public Sprite defaultIcon;

    [Header("Colors")]
    public Color WarriorEnabled = new Color(0.9f,0.1f,0.1f);
    public Color WarriorDisabled = new Color(0.2f,0.1f,0.1f);
    public Color ArcherEnabled = new Color(0.1f,0.9f,0.1f);
    public Color ArcherDisabled = new Color(0.1f,0.2f,0.1f);
    public Color WizardEnabled = new Color(0.1f,0.1f,0.9f);
    public Color WizardDisabled = new Color(0.1f,0.1f,0.2f);
    public Color HunterEnabled = new Color(0.5f,0.25f,0.05f);
    public Color HunterDisabled = new Color(0.3f,0.15f,0.05f);
    public Color BerserkerEnabled = new Color(0.6f, 0.45f, 0.10f);
    public Color BerserkerDisabled = new Color(0.4f, 0.25f, 0.05f);
    public Color NecromancerEnabled;
    public Color NecromancerDisabled;

    [Header("Warrior's skills")]
    public Button WarriorButton;
    /// <summary>
    /// Each enum field stores a position 0–2 within its group, read from a curSkillN_ key; Load
    /// adds 0, 3 or 6 to reach the array index.
    /// </summary>
    public WarriorSkillsSpeed warriorSkill_Speed;
    public WarriorSkillsStrength warriorSkill_Strength;
    public WarriorSkillsSpecial warriorSkill_Special;

    [Header("Archer's skills")]
    public Button ArcherButton;
    public ArcherSkillsSpeed archerSkill_Speed;
    public ArcherSkillsStrength archerSkill_Strength;
    public ArcherSkillsSpecial archerSkill_Special;

    [Header("Wizard's skills")]
    public Button WizardButton;
    public WizardSkillsSpeed wizardSkill_Speed;
    public WizardSkillsStrength wizardSkill_Strength;
    public WizardSkillsSpecial wizardSkill_Special;

    [Header("Hunter's skills")]
    public Button HunterButton;
    public HunterSkillsSpeed hunterSkill_Speed;
    public HunterSkillsStrength hunterSkill_Strength;
    public HunterSkillsSpecial hunterSkill_Special;

    [Header("Berserker's skills")]
    public Button BerserkerButton;
    public BerserkerSkillsSpeed bersSkill_Speed;
    public BerserkerSkillsStrength bersSkill_Strength;
    public BerserkerSkillsSpecial bersSkill_Special;

    [Header("Necromancer's skills")]
    public Button NecromButton;
    public NecromSkillSpeed necrSkill_Speed;
    public NecromSkillStrength necrSkill_Strength;
    public NecromSkillSpecial necrSkill_Special;

    [Header("Header UI")]
    public Text CoinsText;
    public Text GemsText;

    [Header("Sounds")]
    public AudioClip UI_effect;

    /// <summary>
    /// Current class, 0 to 5; LoadDefault reads it from curChar and SelectClass writes it back at
    /// once.
    /// </summary>
    [HideInInspector]
    public int classIndex;                                       //Current class
    /// <summary>
    /// -100 means no skill picked and makes DrawDetails show the tutorial text; values of 0 or more
    /// index skillsDB[classIndex], and Update routes buy and select input only then.
    /// </summary>
    private int skillIndex;                                      //Current selected skill
    /// <summary>
    /// Mirrors the curPointsN keys; UpdateSkillPoints reloads it from PlayerPrefs, so a change must
    /// be saved before that call or it is lost.
    /// </summary>
    private int[] curPoints;                                     //Current skill points for all classes
    /// <summary>
    /// Defaults to 1, grows by one per purchase and is reset to 1 by ResetSkills; the cost actually
    /// charged comes from the skill level, not from this value.
    /// </summary>
    private int[] curPrice;                                      //Next skill price
    /// <summary>
    /// Building level per class from the bld_ keys: 0 hides the class button, 1 locks all but the
    /// first skill of each group, and DrawDetails compares skill levels against it.
    /// </summary>
    private int[] maxLvls;                                       //Array of current "Main tower of village" levels
    /// <summary>
    /// Found lazily in FixedUpdate, so every use checks it first; sounds requested before the first
    /// FixedUpdate are skipped.
    /// </summary>
    private SFXController SFX;

    void Awake()
    {
        AwakeLoad();
    }

    private void AwakeLoad()
    {
        // LoadDefault must run first: it sets classIndex for the SelectClass call below and
        // applies the building-level locks to the arrays that skillsDB then references.
        LoadDefault();

        skillsDB = new Skill[6][];
        skillsDB[0] = skillsWarrior;
        skillsDB[1] = skillsArcher;
        skillsDB[2] = skillsWizard;
        skillsDB[3] = skillsHunter;
        skillsDB[4] = skillsBerserker;
        skillsDB[5] = skillsNecromancer;

        // A lang value of 0 selects English; any other value, including a missing key read as 0
        // only when absent, selects Russian. Setting it here comes before UpdateTranslation and
        // DrawDetails read any text.
        LanguageManager.Instance.ChangeLanguage((PlayerPrefs.GetInt("lang") == 0)? "en-US" : "ru-RU");

        // SelectClass already calls Load; the explicit Load afterwards redraws once more. When
        // reached from ResetSkills, SFX may already be set, so SelectClass's click sound can play
        // then.
        SelectClass(classIndex);
        UpdateTranslation();
        Load();

        WarningWindow.SetActive(false);
    }
    
    void Start()
    {
        
        // On later visits the EventSystem's first selected object gets focus for keyboard and
        // gamepad navigation; on the first visit nothing is selected while the intro panel is
        // open.
        FindObjectOfType<EventSystem>().SetSelectedGameObject(PlayerPrefs.HasKey("HelloWorldWarrior120")? FindObjectOfType<EventSystem>().firstSelectedGameObject : null);
        HelloWorldWarrior120.SetActive(!PlayerPrefs.HasKey("HelloWorldWarrior120"));
    }

    /// <summary>
    /// Closes the intro panel: forces the warrior class, records the PlayerPrefs flag, then refunds
    /// and rebuilds through ResetSkills; the null clip means no potion sound, and focus returns to
    /// the first selectable object.
    /// </summary>
    public void HelloWarriorOkay()
    {
        SelectClass(0);
        PlayerPrefs.SetInt("HelloWorldWarrior120", 1);
        ResetSkills(null, true);
        HelloWorldWarrior120.SetActive(false);
        if (SFX) { SFX.PlaySFX(SFX.DefMenuSound); }
        FindObjectOfType<EventSystem>().SetSelectedGameObject(FindObjectOfType<EventSystem>().firstSelectedGameObject);
    }

    void Update()
    {
        // Input is handled in priority order: the intro panel takes Confirm first, then open shop
        // warnings, then the Escape/back chain; the Pause and skill bindings further down still
        // run in every case.
        if (HelloWorldWarrior120.activeInHierarchy)
        {
            if (KeyBinding.GetButtonDown((int)AllButtons.Confirm)) HelloWarriorOkay();
        }
        else
        if ((ItemsShopManager.Instance.BuyWarning.activeInHierarchy) ||
            (ItemsShopManager.Instance.BuyGoldWarning.activeInHierarchy) ||
            (ItemsShopManager.Instance.BuyGoldByGemsWarning.activeInHierarchy))
        {
            // Escape, or the gamepad Attack_Str binding, dismisses whichever shop warning is open.
            if (Input.GetKeyDown(KeyCode.Escape) || (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, false) && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD))
            {
                FindObjectOfType<ItemsShopManager>().CloseWarning();
            }
            // Gamepad Confirm accepts the open warning, picking the gold purchase, the
            // gold-by-gems exchange, or the generic confirm, checked in that order.
            if (KeyBinding.GetButtonDown((int)AllButtons.Confirm) && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD)
            { 
                if (ItemsShopManager.Instance.BuyGoldWarning.activeInHierarchy) ItemsShopManager.Instance.BuyGold();
                else
                if (ItemsShopManager.Instance.BuyGoldByGemsWarning.activeInHierarchy) ItemsShopManager.Instance.BuyGemsByGold(); else
                    ItemsShopManager.Instance.WarningComplete();
            }
        }
        else if (Input.GetKeyDown(KeyCode.Escape) || (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str, true) && SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD))
        {
            // Back input closes the innermost layer: the help box, else an open shop, else the
            // scene itself through ButBack when ButtonBack is still interactable.
            if (Help.Instance.TextBox.activeInHierarchy)
            {
                Help.Instance.HelpClose();
            }
            else
            if ((ItemsShopManager.Instance.Shop.activeInHierarchy) ||
                (ItemsShopManager.Instance.CrystalShop.activeInHierarchy))
            {
                FindObjectOfType<ItemsShopManager>().ShowShop(false);
            }
            else
            if (GameObject.Find("ButtonBack").GetComponent<Button>().interactable) ButBack();
        }

        // LoadNext disables ButtonNext, so repeated Pause presses after the first do not start a
        // second scene load.
        if (KeyBinding.GetButtonDown((int)AllButtons.Pause) && GameObject.Find("ButtonNext").GetComponent<Button>().interactable) { LoadNext(); }

        if (skillIndex >= 0)
        {
            // Confirm buys only while BuyButton is shown, which DrawDetails hides for locked and
            // capped skills; Attack_Spd tries to equip, and SelectSkill returns early when the
            // select button is disabled.
            if (KeyBinding.GetButtonDown((int)AllButtons.Confirm) && BuyButton.gameObject.activeInHierarchy) BuySkillButton();
            if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Spd)) SelectSkill();
        }
    }

    void FixedUpdate()
    {
        // Retries every physics step until an SFXController exists, since it may not be present
        // when this object wakes.
        if (!SFX) SFX = FindObjectOfType<SFXController>();
    }

    private void LoadDefault()
    {
        // Missing keys read as 0, so a fresh save starts on class 0 with the first skill of each
        // group chosen.
        classIndex              = PlayerPrefs.GetInt("curChar");

        warriorSkill_Speed      = (WarriorSkillsSpeed)PlayerPrefs.GetInt("curSkill0_spd");
        warriorSkill_Strength   = (WarriorSkillsStrength)PlayerPrefs.GetInt("curSkill0_str");
        warriorSkill_Special    = (WarriorSkillsSpecial)PlayerPrefs.GetInt("curSkill0_spc");

        archerSkill_Speed       = (ArcherSkillsSpeed)PlayerPrefs.GetInt("curSkill1_spd");
        archerSkill_Strength    = (ArcherSkillsStrength)PlayerPrefs.GetInt("curSkill1_str");
        archerSkill_Special     = (ArcherSkillsSpecial)PlayerPrefs.GetInt("curSkill1_spc");

        wizardSkill_Speed       = (WizardSkillsSpeed)PlayerPrefs.GetInt("curSkill2_spd");
        wizardSkill_Strength    = (WizardSkillsStrength)PlayerPrefs.GetInt("curSkill2_str");
        wizardSkill_Special     = (WizardSkillsSpecial)PlayerPrefs.GetInt("curSkill2_spc");

        hunterSkill_Speed       = (HunterSkillsSpeed)PlayerPrefs.GetInt("curSkill3_spd");
        hunterSkill_Strength    = (HunterSkillsStrength)PlayerPrefs.GetInt("curSkill3_str");
        hunterSkill_Special     = (HunterSkillsSpecial)PlayerPrefs.GetInt("curSkill3_spc");

        bersSkill_Speed         = (BerserkerSkillsSpeed)PlayerPrefs.GetInt("curSkill4_spd");
        bersSkill_Strength      = (BerserkerSkillsStrength)PlayerPrefs.GetInt("curSkill4_str");
        bersSkill_Special       = (BerserkerSkillsSpecial)PlayerPrefs.GetInt("curSkill4_spc");

        necrSkill_Speed         = (NecromSkillSpeed)PlayerPrefs.GetInt("curSkill5_spd");
        necrSkill_Strength      = (NecromSkillStrength)PlayerPrefs.GetInt("curSkill5_str");
        necrSkill_Special       = (NecromSkillSpecial)PlayerPrefs.GetInt("curSkill5_spc");

        // Values below 10 are printed raw because the "0,0" format pads to two digits (5 would
        // show as "05"); larger values get group separators, e.g. 12345 as "12,345" under an
        // English culture.
        CoinsText.text          = (PlayerPrefs.GetInt("money") < 10) ? PlayerPrefs.GetInt("money").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("money"));
        GemsText.text           = (PlayerPrefs.GetInt("gems")  < 10) ? PlayerPrefs.GetInt("gems").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("gems"));

        //Load
        maxLvls = new int[6];
        // Building levels in class order; every class block below applies the same two rules to
        // its own button and array.
        maxLvls[0] = PlayerPrefs.GetInt("bld_war");
        maxLvls[1] = PlayerPrefs.GetInt("bld_arch");
        maxLvls[2] = PlayerPrefs.GetInt("bld_wzrd");
        maxLvls[3] = PlayerPrefs.GetInt("bld_hunt");
        maxLvls[4] = PlayerPrefs.GetInt("bld_bers");
        maxLvls[5] = PlayerPrefs.GetInt("bld_necr");

        // Level 0 hides the class button entirely. Level 1 sets every skill except indices 0, 3
        // and 6 to lvl -1, the locked state that DrawDetails and Load test for.
        if (maxLvls[0] == 0)
        {
            WarriorButton.gameObject.SetActive(false);
        }
        else
        if (maxLvls[0] == 1)
        {
            for (int i = 0; i < skillsWarrior.Length; i++)
                if ((i != 0) && (i != 3) && (i != 6)) skillsWarrior[i].lvl = -1;
        }

        if (maxLvls[1] == 0)
        {
            ArcherButton.gameObject.SetActive(false);
        }
        else
        if (maxLvls[1] == 1)
        {
            for (int i = 0; i < skillsArcher.Length; i++)
                if ((i != 0) && (i != 3) && (i != 6)) skillsArcher[i].lvl = -1;
        }

        if (maxLvls[2] == 0)
        {
            WizardButton.gameObject.SetActive(false);
        }
        else
        if (maxLvls[2] == 1)
        {
            for (int i = 0; i < skillsWizard.Length; i++)
                if ((i != 0) && (i != 3) && (i != 6)) skillsWizard[i].lvl = -1;
        }

        if (maxLvls[3] == 0)
        {
            HunterButton.gameObject.SetActive(false);
        }
        else
        if (maxLvls[3] == 1)
        {
            for (int i = 0; i < skillsHunter.Length; i++)
                if ((i != 0) && (i != 3) && (i != 6)) skillsHunter[i].lvl = -1;
        }

        if (maxLvls[4] == 0)
        {
            BerserkerButton.gameObject.SetActive(false);
        }
        else
        if (maxLvls[4] == 1)
        {
            for (int i = 0; i < skillsBerserker.Length; i++)
                if ((i != 0) && (i != 3) && (i != 6)) skillsBerserker[i].lvl = -1;
        }

        if (maxLvls[5] == 0)
        {
            NecromButton.gameObject.SetActive(false);
        }
        else
        if (maxLvls[5] == 1)
        {
            for (int i = 0; i < skillsNecromancer.Length; i++)
                if ((i != 0) && (i != 3) && (i != 6)) skillsNecromancer[i].lvl = -1;
        }
    }

    private void Load()
    {
        // Load first fills in the Next button label, then rebuilds the tree of the current class
        // only.
        NextButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_next");
        
        Debug.Log("bld_war: " + PlayerPrefs.GetInt("bld_war"));
        for (int i = 0; i < skillsDB[classIndex].Length; i++)
        {
            // ReloadSkill runs before the building check, so for building level 1 the lvl -1 lock
            // set just after it always wins for the non-first skills.
            skillsDB[classIndex][i].ReloadSkill();

            // Same building-level-1 rule as in LoadDefault, read straight from PlayerPrefs for the
            // current class.
            if (((classIndex == 0) && (PlayerPrefs.GetInt("bld_war") == 1)) ||
                ((classIndex == 1) && (PlayerPrefs.GetInt("bld_arch") == 1)) ||
                ((classIndex == 2) && (PlayerPrefs.GetInt("bld_wzrd") == 1)) ||
                ((classIndex == 3) && (PlayerPrefs.GetInt("bld_hunt") == 1)) ||
                ((classIndex == 4) && (PlayerPrefs.GetInt("bld_bers") == 1)) ||
                ((classIndex == 5) && (PlayerPrefs.GetInt("bld_necr") == 1)))
            { 
                if ((i != 0) && (i != 3) && (i != 6)) skillsDB[classIndex][i].lvl = -1;
            }
           
            // Guarantees that child 0 of the skill button carries an Image, which every tint line
            // below reaches through GetChild(0).
            CreateChildImage(skillsDB[classIndex][i].transform, skillsDB[classIndex][i].icon);

            // The level label is cleared first and only refilled for skills already bought.
            skillsDB[classIndex][i].GetComponentInChildren<Text>().text = string.Empty;

            if (skillsDB[classIndex][i].lvl == -1)
            {
                // Tint by state: locked (-1) almost black, unbought (0) dark grey, owned (1 or
                // more) light grey with the level number; chosen skills are turned white
                // afterwards.
                skillsDB[classIndex][i].transform.GetChild(0).GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
            }
            else
            if (skillsDB[classIndex][i].lvl == 0)
            {                
                skillsDB[classIndex][i].transform.GetChild(0).GetComponent<Image>().color = new Color(0.05f, 0.05f, 0.05f, 0.7f);
            }
            else
            {
                skillsDB[classIndex][i].transform.GetChild(0).GetComponent<Image>().color = new Color(0.55f, 0.55f, 0.55f, 0.7f);
                skillsDB[classIndex][i].GetComponentInChildren<Text>().text = skillsDB[classIndex][i].lvl.ToString();
            }              
        }

        // Marks the chosen skill of every group for all six classes, not just the current one.
        // Example: warriorSkill_Strength = 2 gives index 2 + 3 = 5 in the warrior array.
        skillsDB[0][(int)warriorSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[0][(int)warriorSkill_Strength + 3].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[0][(int)warriorSkill_Special + 6].transform.GetChild(0).GetComponent<Image>().color = Color.white;

        skillsDB[1][(int)archerSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[1][(int)archerSkill_Strength + 3].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[1][(int)archerSkill_Special + 6].transform.GetChild(0).GetComponent<Image>().color = Color.white;

        skillsDB[2][(int)wizardSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[2][(int)wizardSkill_Strength + 3].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[2][(int)wizardSkill_Special + 6].transform.GetChild(0).GetComponent<Image>().color = Color.white;

        skillsDB[3][(int)hunterSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[3][(int)hunterSkill_Strength + 3].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[3][(int)hunterSkill_Special + 6].transform.GetChild(0).GetComponent<Image>().color = Color.white;

        skillsDB[4][(int)bersSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[4][(int)bersSkill_Strength + 3].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[4][(int)bersSkill_Special + 6].transform.GetChild(0).GetComponent<Image>().color = Color.white;

        skillsDB[5][(int)necrSkill_Speed].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[5][(int)necrSkill_Strength + 3].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        skillsDB[5][(int)necrSkill_Special + 6].transform.GetChild(0).GetComponent<Image>().color = Color.white;

        // Per-class points default to 0; UpdateSkillPoints below reads the same keys again and
        // writes them to the labels.
        curPoints = new int[6];
        for (int i = 0; i < curPoints.Length; i++)
        { 
            curPoints[i] = PlayerPrefs.GetInt("curPoints" + i, 0);
        }

        // Only the counter of the current class gets its Enabled color; a classIndex outside 0 to
        // 5 leaves all six tints as they were.
        if (classIndex == 0)
        {
            warPoints.transform.parent.GetComponent<Image>().color = WarriorEnabled;
            archPoints.transform.parent.GetComponent<Image>().color = ArcherDisabled;
            wizPoints.transform.parent.GetComponent<Image>().color = WizardDisabled;
            huntPoints.transform.parent.GetComponent<Image>().color = HunterDisabled;
            bersPoints.transform.parent.GetComponent<Image>().color = BerserkerDisabled;
            necrPoints.transform.parent.GetComponent<Image>().color = NecromancerDisabled;
        }
        else
        if (classIndex == 1)
        {
            warPoints.transform.parent.GetComponent<Image>().color = WarriorDisabled;
            archPoints.transform.parent.GetComponent<Image>().color = ArcherEnabled;
            wizPoints.transform.parent.GetComponent<Image>().color = WizardDisabled;
            huntPoints.transform.parent.GetComponent<Image>().color = HunterDisabled;
            bersPoints.transform.parent.GetComponent<Image>().color = BerserkerDisabled;
            necrPoints.transform.parent.GetComponent<Image>().color = NecromancerDisabled;
        }
        else
        if (classIndex == 2)
        {
            warPoints.transform.parent.GetComponent<Image>().color = WarriorDisabled;
            archPoints.transform.parent.GetComponent<Image>().color = ArcherDisabled;
            wizPoints.transform.parent.GetComponent<Image>().color = WizardEnabled;
            huntPoints.transform.parent.GetComponent<Image>().color = HunterDisabled;
            bersPoints.transform.parent.GetComponent<Image>().color = BerserkerDisabled;
            necrPoints.transform.parent.GetComponent<Image>().color = NecromancerDisabled;
        }
        else
        if (classIndex == 3)
        {
            warPoints.transform.parent.GetComponent<Image>().color = WarriorDisabled;
            archPoints.transform.parent.GetComponent<Image>().color = ArcherDisabled;
            wizPoints.transform.parent.GetComponent<Image>().color = WizardDisabled;
            huntPoints.transform.parent.GetComponent<Image>().color = HunterEnabled;
            bersPoints.transform.parent.GetComponent<Image>().color = BerserkerDisabled;
            necrPoints.transform.parent.GetComponent<Image>().color = NecromancerDisabled;
        }
        else
        if (classIndex == 4)
        {
            warPoints.transform.parent.GetComponent<Image>().color = WarriorDisabled;
            archPoints.transform.parent.GetComponent<Image>().color = ArcherDisabled;
            wizPoints.transform.parent.GetComponent<Image>().color = WizardDisabled;
            huntPoints.transform.parent.GetComponent<Image>().color = HunterDisabled;
            bersPoints.transform.parent.GetComponent<Image>().color = BerserkerEnabled;
            necrPoints.transform.parent.GetComponent<Image>().color = NecromancerDisabled;
        }
        else
        if (classIndex == 5)
        {
            warPoints.transform.parent.GetComponent<Image>().color = WarriorDisabled;
            archPoints.transform.parent.GetComponent<Image>().color = ArcherDisabled;
            wizPoints.transform.parent.GetComponent<Image>().color = WizardDisabled;
            huntPoints.transform.parent.GetComponent<Image>().color = HunterDisabled;
            bersPoints.transform.parent.GetComponent<Image>().color = BerserkerDisabled;
            necrPoints.transform.parent.GetComponent<Image>().color = NecromancerEnabled;
        }

        UpdateSkillPoints();
        UpdatePetsPoints();

        curPrice = new int[6];
        for (int i = 0; i < curPrice.Length; i++)
        { 
            // A missing price key defaults to 1, the same value ResetSkills restores.
            curPrice[i] = PlayerPrefs.GetInt("curPrice" + i, 1);
        }
    }

    /// <summary>
    /// Reuses child 0 when it exists, so repeated Load calls do not stack extra image children on
    /// the same button.
    /// </summary>
    private void CreateChildImage(Transform parent, Sprite icon)
    {
        GameObject go;

        if (parent.childCount == 0)
        {
            // The new child is parented, stretched over the parent with anchors 0 to 1, turned
            // -45° about z, and given an Image.
            go = new GameObject();
            go.transform.SetParent(parent);
            go.AddComponent<RectTransform>();
            go.GetComponent<RectTransform>().anchorMin = Vector2.zero;
            go.GetComponent<RectTransform>().anchorMax = Vector2.one;
            go.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, -45);
            go.AddComponent<Image>();
        }
        else
        {
            go = parent.GetChild(0).gameObject;
        }

        //Empty
        if (icon == null)
        {
            // A null icon makes the child fully transparent; otherwise it shows the sprite in grey
            // until Load applies its state tint.
            go.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        }
        else
        //add icon
        {
            go.GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f, 0.8f);
            go.GetComponent<Image>().sprite = icon; 
        }
    }

    private void DrawDetails()
    {
        // Fills the detail panel for skillsDB[classIndex][skillIndex] in one of four states chosen
        // by the skill's level; the -100 branch shows tutorial text, and other negative values
        // change nothing.
        if (skillIndex >= 0)
        {
            icon.gameObject.SetActive(true);
            icon.sprite = skillsDB[classIndex][skillIndex].icon;
            title.text = skillsDB[classIndex][skillIndex].Name;
            description.text = skillsDB[classIndex][skillIndex].Description;
            upgrade.text = string.Empty;
            // Both buttons are shown and reset here, and each state below only hides or disables
            // what it needs.
            SelectButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_slctBut");
            BuyButton.gameObject.SetActive(true);
            SelectButton.gameObject.SetActive(true);                        

            //Need unlock
            if (skillsDB[classIndex][skillIndex].lvl == -1)
            {
                // Locked skill: no buy button, select disabled, and a red note naming the building
                // of this class.
                BuyButton.gameObject.SetActive(false);
                SelectButton.interactable = false;
                upgrade.text = "<color=RED>" + LanguageManager.Instance.GetTextValue("ui_skillNeedUpdateBuilding") + " \n'"
                                + LanguageManager.Instance.GetTextValue(buildingNames[classIndex]) + "'</color>\n";
            }
            else
            //Buy first
            if (skillsDB[classIndex][skillIndex].lvl == 0)
            {
                // Unbought skill: buying costs lvl + 1 = 1 point, and select stays disabled until
                // it is owned.
                BuyButton.interactable = true;
                SelectButton.interactable = false;
                BuyButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_buyBut") + " ("
                    + (skillsDB[classIndex][skillIndex].lvl + 1) + " " + LanguageManager.Instance.GetTextValue("ui_skills_pointsShort") + ")";
            }
            else
            //UPDATE
            if ((skillsDB[classIndex][skillIndex].lvl < maxLvls[classIndex])||
                (maxLvls[classIndex] <= 3 && skillsDB[classIndex][skillIndex].lvl < 3 && ((skillIndex == 0)||(skillIndex == 3)||(skillIndex == 6) )))
            {
                // Upgrading is allowed while lvl is below the building level, or for indices 0, 3
                // and 6 up to lvl 3 while the building level is 3 or less. Example: building 2,
                // skill 3 at lvl 2 can still be upgraded for 3 points, while skill 4 at lvl 2
                // cannot.
                BuyButton.interactable = true;
                SelectButton.interactable = true;
                BuyButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_updBut") + " ("
                    + (skillsDB[classIndex][skillIndex].lvl + 1) + " " + LanguageManager.Instance.GetTextValue("ui_skills_pointsShort") + ")";
            }
            else
            {
                // Upgrade capped: the select button stays visible but its interactable state is
                // not set here, so it keeps whatever the previous draw left.
                SelectButton.gameObject.SetActive(true);
                BuyButton.gameObject.SetActive(false);
                //Need update builds
                if (skillsDB[classIndex][skillIndex].lvl < 25)
                {
                    // Below level 25 the cap comes from the building, so the red note asks for a
                    // building upgrade; at 25 or more the max text is shown.
                    upgrade.text = "<color=RED>" + LanguageManager.Instance.GetTextValue("ui_skillNeedUpdateBuilding") + " '"
                                + LanguageManager.Instance.GetTextValue(buildingNames[classIndex]) + "'</color>\n";
                }
                //Max
                else {
                    upgrade.text = LanguageManager.Instance.GetTextValue("ui_skills_max");
                }
            }

            // The skill's Upgrage text is appended after the state message in every branch above.
            upgrade.text += skillsDB[classIndex][skillIndex].Upgrage;
        }
        else
        if (skillIndex == -100)
        {
            // The -100 state shows the base tutorial text and hides the icon and both buttons.
            icon.gameObject.SetActive(false);
            title.text = string.Empty;
            description.text = LanguageManager.Instance.GetTextValue("tutorial_baseChars");
            upgrade.text = string.Empty;
            BuyButton.gameObject.SetActive(false);
            SelectButton.gameObject.SetActive(false);
        }
    }

    private void UpdateTranslation()
    {
        // Every active Text whose GameObject name is a localization key is replaced by its
        // translation; other texts stay untouched.
        Text[] texts = FindObjectsOfType<Text>();
        for (int i = 0; i < texts.Length; i++)
        {
            // Names serve as keys here, so renaming a Text object in the scene can drop it from
            // translation.
            if (LanguageManager.Instance.HasKey(texts[i].name)) texts[i].text = LanguageManager.Instance.GetTextValue(texts[i].name);
        }
    }

    private void SaveAll()
    {
        //Global
        PlayerPrefs.SetInt       ("curChar"                      ,   classIndex  );
        // Writes the current class, every class's points and prices, and the chosen enum values;
        // skill levels are not written here but by Skill.SaveSkill. curPoints and curPrice must
        // already exist, which Load ensures.
        PlayerPrefs.SetInt       ("curPoints0"                   ,   curPoints[0]);
        PlayerPrefs.SetInt       ("curPoints1"                   ,   curPoints[1]);
        PlayerPrefs.SetInt       ("curPoints2"                   ,   curPoints[2]);
        PlayerPrefs.SetInt       ("curPoints3"                   ,   curPoints[3]);
        PlayerPrefs.SetInt       ("curPoints4"                   ,   curPoints[4]);
        PlayerPrefs.SetInt       ("curPoints5"                   ,   curPoints[5]);
        PlayerPrefs.SetInt       ("curPrice0"                    ,   curPrice[0] );
        PlayerPrefs.SetInt       ("curPrice1"                    ,   curPrice[1] );
        PlayerPrefs.SetInt       ("curPrice2"                    ,   curPrice[2] );
        PlayerPrefs.SetInt       ("curPrice3"                    ,   curPrice[3] );
        PlayerPrefs.SetInt       ("curPrice4"                    ,   curPrice[4] );
        PlayerPrefs.SetInt       ("curPrice5"                    ,   curPrice[5] );

        //Skills
        PlayerPrefs.SetInt       ("curSkill0_spd"                ,   (int)warriorSkill_Speed     );
        PlayerPrefs.SetInt       ("curSkill0_str"               ,   (int)warriorSkill_Strength  );
        PlayerPrefs.SetInt       ("curSkill0_spc"               ,   (int)warriorSkill_Special   );

        PlayerPrefs.SetInt       ("curSkill1_spd"               ,   (int)archerSkill_Speed      );
        PlayerPrefs.SetInt       ("curSkill1_str"               ,   (int)archerSkill_Strength   );
        PlayerPrefs.SetInt       ("curSkill1_spc"               ,   (int)archerSkill_Special    );

        PlayerPrefs.SetInt       ("curSkill2_spd"               ,   (int)wizardSkill_Speed      );
        PlayerPrefs.SetInt       ("curSkill2_str"               ,   (int)wizardSkill_Strength   );
        PlayerPrefs.SetInt       ("curSkill2_spc"               ,   (int)wizardSkill_Special    );

        PlayerPrefs.SetInt       ("curSkill3_spd"               ,   (int)hunterSkill_Speed      );
        PlayerPrefs.SetInt       ("curSkill3_str"               ,   (int)hunterSkill_Strength   );
        PlayerPrefs.SetInt       ("curSkill3_spc"               ,   (int)hunterSkill_Special    );
        
        PlayerPrefs.SetInt       ("curSkill4_spd"               ,   (int)bersSkill_Speed        );
        PlayerPrefs.SetInt       ("curSkill4_str"               ,   (int)bersSkill_Strength     );
        PlayerPrefs.SetInt       ("curSkill4_spc"               ,   (int)bersSkill_Special      );

        PlayerPrefs.SetInt       ("curSkill5_spd"               ,   (int)necrSkill_Speed        );
        PlayerPrefs.SetInt       ("curSkill5_str"               ,   (int)necrSkill_Strength     );
        PlayerPrefs.SetInt       ("curSkill5_spc"               ,   (int)necrSkill_Special      );
    }

    public void ResetSkills(AudioClip AudioPotion, bool returnPoints)
    {
        // Saves first because AwakeLoad below re-reads everything from PlayerPrefs; otherwise
        // unsaved selections of other classes would be lost.
        SaveAll();
        if (returnPoints)
        {
            // Only the current class is refunded and reset; other classes keep their levels and
            // choices.
            foreach (Skill skill in skillsDB[classIndex])
            { 
                // Each step refunds the current level and then lowers it, mirroring the lvl + 1
                // purchase cost. Example: a normal skill at 3 returns 3 + 2 + 1 = 6 points; a
                // _default skill stops at level 1 and returns 3 + 2 = 5.
                while ((skill._default && skill.lvl > 1) || (skill._default == false && skill.lvl > 0))
                {
                    curPoints[classIndex] += skill.lvl;
                    skill.lvl--;
                }
                    
                skill.SaveSkill();
            }
        }


        // Chosen skills of the current class go back to the first of each group; the enum fields
        // themselves are refreshed when LoadDefault reads these keys in AwakeLoad.
        PlayerPrefs.SetInt("curSkill" + classIndex + "_spd", 0);
        PlayerPrefs.SetInt("curSkill" + classIndex + "_str", 0);
        PlayerPrefs.SetInt("curSkill" + classIndex + "_spc", 0);

        // The price returns to 1 even when returnPoints is false and no levels were refunded.
        curPrice[classIndex] = 1;

        // Points and prices for all classes are written before AwakeLoad, since Load and
        // UpdateSkillPoints reload them from PlayerPrefs.
        PlayerPrefs.SetInt("curPoints0", curPoints[0]);
        PlayerPrefs.SetInt("curPoints1", curPoints[1]);
        PlayerPrefs.SetInt("curPoints2", curPoints[2]);
        PlayerPrefs.SetInt("curPoints3", curPoints[3]);
        PlayerPrefs.SetInt("curPoints4", curPoints[4]);
        PlayerPrefs.SetInt("curPoints5", curPoints[5]);

        PlayerPrefs.SetInt("curPrice0", curPrice[0]);
        PlayerPrefs.SetInt("curPrice1", curPrice[1]);
        PlayerPrefs.SetInt("curPrice2", curPrice[2]);
        PlayerPrefs.SetInt("curPrice3", curPrice[3]);
        PlayerPrefs.SetInt("curPrice4", curPrice[4]);
        PlayerPrefs.SetInt("curPrice5", curPrice[5]);


        // Rebuilds the whole screen, including the building-level locks and the class selection,
        // from the values just saved.
        AwakeLoad();

        UpdateSkillPoints();
        UpdatePetsPoints();

        // The potion sound plays only when both a clip and an SFXController are present;
        // HelloWarriorOkay passes null.
        if (SFX && AudioPotion) SFX.PlaySFX(AudioPotion, SFX.transform.position);
    }

    public void AddLvl(AudioClip AudioLvlUp)
    {
        // Grants one point to the current class and saves it at once, because UpdateSkillPoints
        // overwrites curPoints from PlayerPrefs.
        curPoints[classIndex]++;
        PlayerPrefs.SetInt("curPoints" + classIndex, curPoints[classIndex]);
        UpdateSkillPoints();
        UpdatePetsPoints();

        if (SFX && AudioLvlUp) SFX.PlaySFX(AudioLvlUp, SFX.transform.position);
    }

    public void AddLvlGreat(AudioClip AudioLvlUp)
    {
        // Same as AddLvl but grants 10 points in one call.
        curPoints[classIndex] += 10;
        PlayerPrefs.SetInt("curPoints" + classIndex, curPoints[classIndex]);
        UpdateSkillPoints();
        UpdatePetsPoints();

        if (SFX && AudioLvlUp) SFX.PlaySFX(AudioLvlUp, SFX.transform.position);
    }

    public void UpdateSkillPoints()
    {
        // PlayerPrefs is the source of truth: all six counts are reloaded from it before the
        // labels are drawn.
        for (int i = 0; i < curPoints.Length; i++)
        {
            curPoints[i] = PlayerPrefs.GetInt("curPoints" + i, 0);
        }

        warPoints.text = curPoints[0].ToString();
        archPoints.text = curPoints[1].ToString();
        wizPoints.text = curPoints[2].ToString();
        huntPoints.text = curPoints[3].ToString();
        bersPoints.text = curPoints[4].ToString();
        necrPoints.text = curPoints[5].ToString();
    }

    private void UpdatePetsPoints()
    {
        // Searches the scene for the pet controller on every call and asks it to recheck its state
        // after a points change.
        FindObjectOfType<PetUI_controller>().CheckUPD();
    }

    public void SelectClass(int index)
    {
        // Switching class saves curChar immediately and clears the skill selection to -100, so the
        // details panel shows the tutorial text.
        if (SFX) SFX.PlaySFX(UI_effect, SFX.transform.position);
        classIndex = index;
        PlayerPrefs.SetInt("curChar", classIndex);
        skillIndex = -100;
        for (int i = 0; i < SkillsGoDb.Length; i++)
        {
            // Only the panel of the chosen class stays active; the others are hidden.
            if (i == classIndex) SkillsGoDb[i].SetActive(true);
            else SkillsGoDb[i].SetActive(false);
        }
        // Shop slots and the pet view are refreshed for the new class before the tree is drawn.
        // Because skillIndex is -100, DrawDetails can run here before Load has created curPoints.
        ItemsShopManager.Instance.UpdateSlotsScreen();
        FindObjectOfType<PetUI_controller>().CheckMyPet();
        DrawDetails();
        Load();


    }

    /// <summary>
    /// Called from the skill buttons; index is used directly in skillsDB[classIndex], so it must be
    /// within that class's array.
    /// </summary>
    public void ChoseSkillButton(int index)
    {
        if (SFX) SFX.PlaySFX(UI_effect, SFX.transform.position);
        skillIndex = index;
        DrawDetails();
    }

    public void SelectSkill()
    {
        // SelectButton is enabled by DrawDetails only for bought skills, so locked or unbought
        // skills cannot be equipped.
        if (!SelectButton.interactable) return;
        if (SFX) SFX.PlaySFX(UI_effect, SFX.transform.position);

        if (classIndex == 0)
        {
            // The group follows from skillIndex: 0–2 speed, 3–5 strength, 6–8 special, stored as
            // an offset within the group. Example: skillIndex 7 sets the special choice to 1;
            // indices of 9 or more change nothing.
            if (skillIndex < 3)
                warriorSkill_Speed = (WarriorSkillsSpeed)skillIndex;        //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 6)
                warriorSkill_Strength = (WarriorSkillsStrength)(skillIndex - 3); //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 9)
                warriorSkill_Special = (WarriorSkillsSpecial)(skillIndex - 6); //try to cast skill index to class Skill(0-2)
        }
        else
        if (classIndex == 1)
        {
            if (skillIndex < 3)
                archerSkill_Speed = (ArcherSkillsSpeed)skillIndex;        //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 6)
                archerSkill_Strength = (ArcherSkillsStrength)(skillIndex - 3); //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 9)
                archerSkill_Special = (ArcherSkillsSpecial)(skillIndex - 6); //try to cast skill index to class Skill(0-2)
        }
        else
        if (classIndex == 2)
        {
            if (skillIndex < 3)
                wizardSkill_Speed = (WizardSkillsSpeed)skillIndex;        //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 6)
                wizardSkill_Strength = (WizardSkillsStrength)(skillIndex - 3); //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 9)
                wizardSkill_Special = (WizardSkillsSpecial)(skillIndex - 6); //try to cast skill index to class Skill(0-2)
        }
        else
        if (classIndex == 3)
        {
            if (skillIndex < 3)
                hunterSkill_Speed = (HunterSkillsSpeed)skillIndex;        //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 6)
                hunterSkill_Strength = (HunterSkillsStrength)(skillIndex - 3); //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 9)
                hunterSkill_Special = (HunterSkillsSpecial)(skillIndex - 6); //try to cast skill index to class Skill(0-2)
        }
        else
        if (classIndex == 4)
        {
            if (skillIndex < 3)
                bersSkill_Speed = (BerserkerSkillsSpeed)skillIndex;        //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 6)
                bersSkill_Strength = (BerserkerSkillsStrength)(skillIndex - 3); //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 9)
                bersSkill_Special = (BerserkerSkillsSpecial)(skillIndex - 6); //try to cast skill index to class Skill(0-2)
        }
        else
        if (classIndex == 5)
        {
            if (skillIndex < 3)
                necrSkill_Speed = (NecromSkillSpeed)skillIndex;        //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 6)
                necrSkill_Strength = (NecromSkillStrength)(skillIndex - 3); //try to cast skill index to class Skill(0-2)
            else
            if (skillIndex < 9)
                necrSkill_Special = (NecromSkillSpecial)(skillIndex - 6); //try to cast skill index to class Skill(0-2)
        }

        // Redraws the panel and the tree so the new choice appears white; it is saved only by a
        // later SaveAll.
        DrawDetails();
        Load();
    }

    public void BuySkillButton()
    {
        // A level costs its new value: lvl 0 to 1 costs 1 point, 4 to 5 costs 5. With too few
        // points nothing happens; level caps are left to DrawDetails, which hides BuyButton.
        if (curPoints[classIndex] >= skillsDB[classIndex][skillIndex].lvl + 1)
        {
            //Buy and level UP
            curPoints[classIndex] -= (skillsDB[classIndex][skillIndex].lvl + 1);
            // The level is saved on the Skill first; SaveAll then writes the reduced points before
            // Load reloads them through UpdateSkillPoints, which would otherwise restore the old
            // count.
            skillsDB[classIndex][skillIndex].lvl++;
            skillsDB[classIndex][skillIndex].SaveSkill();            
            curPrice[classIndex]++;                   

            // After the redraw, SelectSkill equips the bought skill when DrawDetails has made the
            // select button interactable.
            SaveAll();
            Load();
            DrawDetails();
            SelectSkill();
        }
    }

    public void WarningCancel()
    {
        if (SFX) SFX.PlaySFX(UI_effect, SFX.transform.position);
        // Hides the warning window; nothing else changes.
        WarningWindow.SetActive(false);
    }

    public void ButNext()
    {
        if (SFX) SFX.PlaySFX(UI_effect, SFX.transform.position);
        // Plays the click sound, then saves and leaves through LoadNext.
        LoadNext();
    }

    public void ButBack()
    {
        // The interactable check keeps a second press from saving and loading again; the button is
        // disabled only after SaveAll.
        if (GameObject.Find("ButtonBack").GetComponent<Button>().interactable)
        {
            if (SFX) SFX.PlaySFX(UI_effect, SFX.transform.position);
            SaveAll();
            GameObject.Find("ButtonBack").GetComponent<Button>().interactable = false;
            // Returns to the "base" scene through the Fading helper.
            Fading.LoadScene("base", false, false);
        }
    }

    public void LoadNext()
    {
        // Saves before the scene change, then disables ButtonNext, which Update checks before
        // calling here again.
        SaveAll();
        GameObject.Find("ButtonNext").GetComponent<Button>().interactable = false;
        Fading.LoadScene("world", false, false);
    }
}
