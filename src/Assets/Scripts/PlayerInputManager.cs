/*
 * Acts as the in-game HUD and input bridge for the player. Each LateUpdate it reads the player's
 * Character stats to drive the HP, stamina and XP bars, each with a delayed "old" trail bar, plus
 * the poison and petrification sliders and the target panel. Each Update it turns key, trigger and
 * stick input into class-specific PlayerController calls and moves a consumable-slot selection
 * whose index is mirrored in PlayerPrefs under "curUsableIndex". Setup is lazy: Init runs from
 * LateUpdate, UpdateBarsSize and UpdateSlots while player is null. Until Init finds GameManager
 * and the player, Update does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInputManager : MonoBehaviour
{
    // Link object
    [HideInInspector]
    public PlayerController PC;
    /// <summary>
    /// Character on the same object as PC. It stays null until Init succeeds, and most methods test
    /// it to decide whether to run or to call Init.
    /// </summary>
    Character player;

    // Character parts
    public Image HP_bar, ST_bar, HP_barOld, ST_barOld, HP_barInd, ST_barInd, XP_bar;

	/// <summary>
	/// Each slider is shown only while the matching current value on the player is above zero, and
	/// is hidden again when it drops back.
	/// </summary>
	public Slider PoisonBar, PertificationBar;

    /// <summary>
    /// One button per usable slot index. UpdateSlots reads children by position: 0 holds a label
    /// Text, 1 the icon Image, 2 the count Text and 3 the selection highlight Image. The PC
    /// number-key loop reads indices 0 to 4, so at least five buttons are expected.
    /// </summary>
    public Button[] usSlots;
    public Text HP_text, ST_text, XP_text, LVL_text;

    public Image pointBg;
    public Sprite pointBgWar, pointBgArch, pointBgWiz, pointBgHunt, pointBgBers, pointBgNecr;

    // Mob's HealthBar
    public Image mobHp1, mobHp2, mobHp1_old, mobHp2_old;
    public Text mobStatsText, mobClassText;
    /// <summary>
    /// Indexed by a mob's priority enum cast to int, so it needs an entry for every priority value
    /// that reaches the target panel.
    /// </summary>
    public Color[] mobNameColor = new Color[3];

    // Skills
    [Header("Skills icons")]
    public Image SpeedAttack;
    public Image StrengthAttack, SpecialAttack, SpeedAttackMin, StrengthAttackMin, SpecialAttackMin;
    /// <summary>
    /// In each class array the speed sprite sits at the speed skill's enum value, the strength
    /// sprite at 3 plus its value, and the special sprite at 6 plus its value.
    /// </summary>
    public Sprite[] warriorSkills, archerSkills, wizardSkills, hunterSkills, bersSkills, necrSkills;

    // Settings
    public UltimateJoystick joystick;
    public Toggle togVibr, togStick, togStickRun;
    /// <summary>
    /// Mirrors togVibr and is written in OnChangeVibration.
    /// </summary>
    public bool vibration;

    // UI
    public Image RedScreen;

    /// <summary>
    /// Filled in Init in the order warrior, archer, wizard, hunter, berserker, necromancer.
    /// UpdateSkillsIcons indexes it with that same order.
    /// </summary>
    private Sprite[][] skillsIcons;

    private GameManager GM;

    [Header("Buffs")]
    public GameObject Buff;
    public Transform buffsParent;
    /// <summary>
    /// Icons currently on screen. UpdateBuffsList reconciles this list against player.buffsList.
    /// </summary>
    List<EffectIcon> buffsObjects = new List<EffectIcon>();

    private bool initialized = false;
    private DialogueSystem DS;
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static PlayerInputManager Instance;
    /// <summary>
    /// -1 means no slot is selected; otherwise it is an index into player.usables and is saved to
    /// PlayerPrefs whenever it changes.
    /// </summary>
    int curUsableIndex = -1;
    /// <summary>
    /// Edge flags for analog axes and the trigger. A held push fires its action once, and the flag
    /// clears when the axis returns past zero.
    /// </summary>
    bool rt, ar, ar_right = false, ar_left = false, ar_up = false;

    UI_RightTopBar RightTopBar;

    /// <summary>
    /// Time each trail bar has waited since it fell behind. The waits are 0.65 s for HP, 0.35 s for
    /// stamina and 0.3 s for the target, after which the trail starts sliding.
    /// </summary>
    private float hpOld_time = 0f, stOld_time = 0f, enemyOld = 0f;

    /// <summary>
    /// Bar widths from UpdateBarsSize, used to place each end marker at the fill edge.
    /// </summary>
    private float sizeHP, sizeST;
    /// <summary>
    /// Cached marker positions: y is taken once from the marker, and x is rewritten every
    /// LateUpdate.
    /// </summary>
    private Vector2 tempHp = Vector2.zero, tempSt = Vector2.zero;

    void Awake()
    {
        Instance = this;
        // Resets the flag each time the HUD wakes; Attack sets it back to 1 on its first call.
        PlayerPrefs.SetInt("normalAttack", 0);
        // Starts the overlay fully transparent, because RedScreenImpulse fades from whatever alpha
        // it finds.
        RedScreen.color = new Color(1f, 1f, 1f, 0f);
        
        // Used by Update to block number-key slot use while a dialogue is shown.
        DS = FindObjectOfType<DialogueSystem>();
    }

    void Init()
    {
        // Skips only when both the flag and the player are set, so Init runs again if the player
        // object is lost.
        if (initialized && player != null)
            return;
        
        GM = FindObjectOfType<GameManager>();
        // On the death screen, or with no object tagged Player, player stays null and LateUpdate
        // retries on the next frame.
        if (GM.screenState == GameManager.ScreenStates.DEATHSCREEN || !GameObject.FindGameObjectWithTag("Player"))
            return;

        PC = FindObjectOfType<PlayerController>();
        player = PC.GetComponent<Character>();

        RightTopBar = FindObjectOfType<UI_RightTopBar>();

        if (player.usables.Length > 0)
        {
            // A saved index is kept only if it is above 0, within range and the slot is filled.
            // For example, saved 2 with usables[2] filled keeps 2. A saved 0 falls to the
            // neighbour search, which still returns 0 if slot 0 is filled.
            if (PlayerPrefs.GetInt("curUsableIndex") > 0 && PlayerPrefs.GetInt("curUsableIndex") < player.usables.Length && player.usables[PlayerPrefs.GetInt("curUsableIndex")] != null)
                curUsableIndex = PlayerPrefs.GetInt("curUsableIndex");
            else
            {
                // Searches outward from slot 0, up to four slots away; it returns -1 and stores -1
                // when nothing is found.
                curUsableIndex = UsableGetNeighbour(0);
                PlayerPrefs.SetInt("curUsableIndex", curUsableIndex);
            }
        }

        UpdateSlots();
        UpdateBuffsList();

        // The order must match the class branches in UpdateSkillsIcons and the block offsets in
        // Attack.
        skillsIcons = new Sprite[6][];
        skillsIcons[0] = warriorSkills;
        skillsIcons[1] = archerSkills;
        skillsIcons[2] = wizardSkills;
        skillsIcons[3] = hunterSkills;
        skillsIcons[4] = bersSkills;
        skillsIcons[5] = necrSkills;

        UpdateSkillsIcons();
        initialized = true;

        UpdateBarsSize();
    }

    /// <summary>
    /// Tints the three skill frames in the class colour and picks each icon by enum offset. The
    /// small copies then mirror the frames and sprites. It is public so the icons can be refreshed
    /// after a skill change.
    /// </summary>
    public void UpdateSkillsIcons()
    {
        if (!player)
            return;

        // The alpha is taken from the strength frame's current colour, so retinting keeps whatever
        // fade the frames had.
        Color clr1 = new Color(0.6f, 0.06f, 0.06f, StrengthAttack.transform.parent.GetComponent <Image>().color.a);
        Color clr2 = new Color(0.08f, 0.4f, 0.08f, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        Color clr3 = new Color(0.15f, 0.15f, 0.5f, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        Color clr4 = new Color(0.5f, 0.25f, 0.1f, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        Color clr5 = new Color(0.75f, 0.15f, 0.15f, StrengthAttack.transform.parent.GetComponent<Image>().color.a);
        Color clr6 = new Color(0.5f, 0.25f, 0.5f, StrengthAttack.transform.parent.GetComponent<Image>().color.a);

        if (player.charClass == CharacterClasses.WARRIOR)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = clr1;
            SpecialAttack.transform.parent.GetComponent<Image>().color = clr1;
            StrengthAttack.transform.parent.GetComponent<Image>().color = clr1;
            SpeedAttack.sprite = skillsIcons[0][(int)PC.warriorSkill_Speed];
            // For example, a warrior whose strength skill has enum value 1 gets sprite 3 + 1 = 4.
            StrengthAttack.sprite = skillsIcons[0][3 + (int)PC.warriorSkill_Strength];
            SpecialAttack.sprite = skillsIcons[0][6 + (int)PC.warriorSkill_Special];
            pointBg.sprite = pointBgWar;
        }
        else if (player.charClass == CharacterClasses.ARCHER)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = clr2;
            SpecialAttack.transform.parent.GetComponent<Image>().color = clr2;
            StrengthAttack.transform.parent.GetComponent<Image>().color = clr2;
            SpeedAttack.sprite = skillsIcons[1][(int)PC.archerSkill_Speed];
            StrengthAttack.sprite = skillsIcons[1][3 + (int)PC.archerSkill_Strength];
            SpecialAttack.sprite = skillsIcons[1][6 + (int)PC.archerSkill_Special];
            pointBg.sprite = pointBgArch;
        }
        else if (player.charClass == CharacterClasses.WIZARD)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = clr3;
            SpecialAttack.transform.parent.GetComponent<Image>().color = clr3;
            StrengthAttack.transform.parent.GetComponent<Image>().color = clr3;
            SpeedAttack.sprite = skillsIcons[2][(int)PC.wizardSkill_Speed];
            StrengthAttack.sprite = skillsIcons[2][3 + (int)PC.wizardSkill_Strength];
            SpecialAttack.sprite = skillsIcons[2][6 + (int)PC.wizardSkill_Special];
            pointBg.sprite = pointBgWiz;
        }
        else if (player.charClass == CharacterClasses.HUNTER)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = clr4;
            SpecialAttack.transform.parent.GetComponent<Image>().color = clr4;
            StrengthAttack.transform.parent.GetComponent<Image>().color = clr4;
            SpeedAttack.sprite = skillsIcons[3][(int)PC.hunterSkill_Speed];
            StrengthAttack.sprite = skillsIcons[3][3 + (int)PC.hunterSkill_Strength];
            SpecialAttack.sprite = skillsIcons[3][6 + (int)PC.hunterSkill_Special];
            pointBg.sprite = pointBgHunt;
        }
        else if (player.charClass == CharacterClasses.BERSERKER)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = clr5;
            SpecialAttack.transform.parent.GetComponent<Image>().color = clr5;
            StrengthAttack.transform.parent.GetComponent<Image>().color = clr5;
            SpeedAttack.sprite = skillsIcons[4][(int)PC.bersSkill_Speed];
            StrengthAttack.sprite = skillsIcons[4][3 + (int)PC.bersSkill_Strength];
            SpecialAttack.sprite = skillsIcons[4][6 + (int)PC.bersSkill_Special];
            pointBg.sprite = pointBgBers;
        }
        else if (player.charClass == CharacterClasses.NECROM)
        {
            SpeedAttack.transform.parent.GetComponent<Image>().color = clr6;
            SpecialAttack.transform.parent.GetComponent<Image>().color = clr6;
            StrengthAttack.transform.parent.GetComponent<Image>().color = clr6;
            SpeedAttack.sprite = skillsIcons[5][(int)PC.NecroSPD];
            StrengthAttack.sprite = skillsIcons[5][3 + (int)PC.NecroSTR];
            SpecialAttack.sprite = skillsIcons[5][6 + (int)PC.NecroSPEC];
            pointBg.sprite = pointBgNecr;
        }

        // If the class matches no branch, the small copies simply take over whatever the main
        // icons currently show.
        SpeedAttackMin.transform.parent.GetComponent<Image>().color = SpeedAttack.transform.parent.GetComponent<Image>().color;
        SpecialAttackMin.transform.parent.GetComponent<Image>().color = SpecialAttack.transform.parent.GetComponent<Image>().color;
        StrengthAttackMin.transform.parent.GetComponent<Image>().color = StrengthAttack.transform.parent.GetComponent<Image>().color;

        SpeedAttackMin.sprite = SpeedAttack.sprite;
        StrengthAttackMin.sprite = StrengthAttack.sprite;
        SpecialAttackMin.sprite = SpecialAttack.sprite;
    }
    /// <summary>
    /// Sizes the HP and stamina bar frames from the max values using a piecewise rule. The first 10
    /// points give a width of 100, each point from 10 to 19 adds 5, 20 to 29 adds 6, 30 to 39 adds
    /// 4, 40 to 49 adds 3, and 50 to 74 adds 2. The loop stops at 75. HP_max 25 gives 100 + 50 + 30
    /// = 180, and any max of 75 or more gives 330. A max of 0 or less leaves the width at 0.
    /// </summary>
    public void UpdateBarsSize()
    {
        float HP_x = 0;
        if (player == null)
            Init();

        for (int i = 0; i < player.HP_max; ++i)
        {

            if (i < 10)
            {
                HP_x = 100;
            }
            else if (i < 20)
            {
                HP_x += 5;
            }
            else if (i < 30)
            {
                HP_x += 6;
            }
            else if (i < 40)
            {
                HP_x += 4;
            }
            else if (i < 50)
            {
                HP_x += 3;
            }
            else if (i < 75)
            {
                HP_x += 2;
            }
            else
            {
                break;
            }
        }
        sizeHP = HP_x;
        HP_bar.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(HP_x, HP_bar.transform.parent.GetComponent<RectTransform>().sizeDelta.y);
        // Stores the marker's resting position so LateUpdate keeps its y and only moves it along
        // x.
        tempHp.x = HP_barInd.rectTransform.localPosition.x;
        tempHp.y = HP_barInd.rectTransform.localPosition.y;

        float ST_x = 0;
        for (int j = 0; j < player.ST_max; j++)
        {
            if (j < 10)
            {
                ST_x = 100;
            }
            else if (j < 20)
            {
                ST_x += 5;
            }
            else if (j < 30)
            {
                ST_x += 6;
            }
            else if (j < 40)
            {
                ST_x += 4;
            }
            else if (j < 50)
            {
                ST_x += 3;
            }
            else if (j < 75)
            {
                ST_x += 2;
            }
            else
            {
                break;
            }
        }
        sizeST = ST_x;
        ST_bar.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(ST_x, ST_bar.transform.parent.GetComponent<RectTransform>().sizeDelta.y);
        // Only y matters here; x is replaced every LateUpdate with sizeST times the stamina fill.
        tempSt.x = HP_barInd.rectTransform.localPosition.x;
        tempSt.y = ST_barInd.rectTransform.localPosition.y;
    }
    /// <summary>
    /// Shows one button for each of the first usablesSize slots and hides the rest. A filled slot
    /// shows its icon and count on a half-transparent background. An empty slot shows a clear icon,
    /// a blank count and a faint background. The highlight is lit only on the selected slot, and
    /// only when the saved input type is gamepad.
    /// </summary>
    public void UpdateSlots()
    {
        if (!player)
            Init();

        Debug.Log("curIndex: " + curUsableIndex);

        for (int i = 0; i < usSlots.Length; i++)
        {
            usSlots[i].gameObject.SetActive(i < player.usablesSize);
            // The highlight and label are reset on every button first, so a slot left inactive
            // keeps neither.
            usSlots[i].transform.GetChild(3).GetComponentInChildren<Image>().color = Color.clear;
            usSlots[i].transform.GetChild(0).GetComponentInChildren<Text>().enabled = false;

            if (usSlots[i].gameObject.activeInHierarchy)
            {
                if (player.usables[i] != null)
                {
                    if (curUsableIndex == i && PlayerPrefs.GetInt("input") == (int)GameManager.InputTypes.GAMEPAD)
                    {
                        usSlots[i].transform.GetChild(3).GetComponentInChildren<Image>().color = Color.white;
                    }

                    usSlots[i].transform.GetChild(0).GetComponentInChildren<Text>().enabled = true;
                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.white;
                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().sprite = player.usables[i].Icon;
                    // GetComponentInChildren returns the first Image on the button object itself
                    // or below it, which is used as the slot background.
                    usSlots[i].transform.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.5f);
                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = player.usables[i].count.ToString();
                }
                else
                {
                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.clear;
                    usSlots[i].transform.GetComponentInChildren<Image>().color = new Color(1, 1, 1, 0.05f);
                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = string.Empty;
                }
            }
        }
    }
    /// <summary>
    /// Consumes one unit of the item in a slot by applying its effect to the player and playing its
    /// sound. Nothing happens at exactly 0 HP. Passive items only trigger the slot refresh. The
    /// index is not range-checked; callers pass 0 to 4 or curUsableIndex.
    /// </summary>
    public void UseSlotButton(int index)
    {
        if (player.HP_cur == 0)
            return;
        if (player.usables[index] != null && !player.usables[index].passive)
        {
            player.AddEffect(player.usables[index].effect, true);
            if (player.SFX && player.usables[index].useSound)
            {
                player.SFX.PlaySFX(player.usables[index].useSound, player.SFX.transform.position);
            }
            // The saved count under the item's name is only lowered while it is above 1, so this
            // path never takes it below 1.
            if (PlayerPrefs.GetInt(player.usables[index].Name) > 1)
            {
                PlayerPrefs.SetInt(player.usables[index].Name, PlayerPrefs.GetInt(player.usables[index].Name) - 1);
            }

            player.usables[index].count--;
            // When the last unit is used, the item leaves the inventory and the slot. If a
            // selection exists, it moves to the nearest filled slot, or to -1 when none is within
            // four slots.
            if (player.usables[index].count == 0)
            {
                player.inventory.Remove(player.usables[index]);
                player.usables[index] = null;
                if (curUsableIndex != -1)
                {
                    curUsableIndex = UsableGetNeighbour(index);
                    PlayerPrefs.SetInt("curUsableIndex", curUsableIndex);
                }
            }
        }
        if (player)
        {
            UpdateSlots();
        }
    }

    void Update()
    {
        if (!GM || !player)
            return;

        // Input is read only on the GAME screen and once the game clock has started.
        if (Time.time > 0 && GM.screenState == GameManager.ScreenStates.GAME)
        {
            if (GM.inputType == GameManager.InputTypes.PC || GM.inputType == GameManager.InputTypes.GAMEPAD)
            {
                // Down and up events are both forwarded, so hold-type skills can start on press
                // and stop on release.
                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Spd))
                    Attack(true);
                if (KeyBinding.GetButtonUp((int)AllButtons.Attack_Spd))
                    Attack(false);

                if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Str))
					AttackStr(true);
                if (KeyBinding.GetButtonUp((int)AllButtons.Attack_Str))
					AttackStr(false);

				// The special button is routed through Block, which dispatches to each class's
				// special.
				if (KeyBinding.GetButtonDown((int)AllButtons.Attack_Spec))
                    Block(true);
                if (KeyBinding.GetButtonUp((int)AllButtons.Attack_Spec))
                    Block(false);
            }

            Vector2 move = Vector2.zero;

            if (GM.inputType == GameManager.InputTypes.GAMEPAD)
            {
                // The trigger is an analog axis, so rt turns it into one press when it leaves zero
                // and one release when it returns.
                if (Input.GetAxisRaw("RT") != 0 && !rt)
                {
                    Block(true);
                    rt = true;
                }
                if (Input.GetAxisRaw("RT") == 0 && rt)
                {
                    Block(false);
                    rt = false;
                }

                if (Input.GetAxisRaw("ArrowsVertical") < 0 && !ar)
                {
                    // Each push down on the arrows advances the right-top bar to the next tab,
                    // once per push.
                    RightTopBar.ChangeTab((int)RightTopBar.cur_state+1);
                    ar = true;
                }
                if (Input.GetAxisRaw("ArrowsVertical") >= 0)
                {
                    ar = false;
                }

                move.x = Input.GetAxisRaw("StickHorizontal");
                move.y = Input.GetAxisRaw("StickVertical");
                // Clamps a diagonal stick to length 1 while keeping small tilts as they are.
                if (move.magnitude > 1f)
                    move.Normalize();

                // With no selection, one is picked as soon as any slot fills. From -1 the search
                // first reaches slot 0 and can reach up to slot 3.
                if (curUsableIndex == -1 && UsableGetNeighbour(-1) != -1)
                {
                    curUsableIndex = UsableGetNeighbour(-1);
                    PlayerPrefs.SetInt("curUsableIndex", curUsableIndex);
                    UpdateSlots();
                }

                // Pushing up uses the selected item once per push. Both the use and the release
                // then reselect from slot 0, so after each use the selection returns to the first
                // filled slot near the start.
                if (curUsableIndex != -1 && Input.GetAxisRaw("ArrowsVertical") > 0 && !ar_up)
                {
                    ar_up = true;
                    UseSlotButton(curUsableIndex);
                    curUsableIndex = UsableGetNeighbour(0);
                    PlayerPrefs.SetInt("curUsableIndex", curUsableIndex);
                    UpdateSlots();
                }
                else if (ar_up && Input.GetAxisRaw("ArrowsVertical") <= 0)
                {
                    ar_up = false;
                    curUsableIndex = UsableGetNeighbour(0);
                    PlayerPrefs.SetInt("curUsableIndex", curUsableIndex);
                    UpdateSlots();
                }

                if (player.usables.Length > 0 && Input.GetAxisRaw("ArrowsHorizontal") < 0 && !ar_left)
                {
                    // Left skips the current slot and looks up to four slots lower. If nothing is
                    // found, it wraps by searching down from the end. For example, with 5 slots,
                    // slots 0 and 3 filled and slot 0 selected: left finds nothing below 0, so the
                    // wrap from 5 checks 4 (empty) and then 3, which becomes the selection. If
                    // both searches fail, the index is left unchanged.
                    if (UsableGetNeighbour(curUsableIndex, true, false) != -1 || UsableGetNeighbour(player.usables.Length, true, false) != -1)
                    {
                        curUsableIndex = UsableGetNeighbour(curUsableIndex, true, false);
                        if (curUsableIndex < 0)
                        {
                            curUsableIndex = UsableGetNeighbour(player.usables.Length, true, false);
                        }
                        PlayerPrefs.SetInt("curUsableIndex", curUsableIndex);
                    }
                    ar_left = true;
                    UpdateSlots();
                }
                else if (Input.GetAxisRaw("ArrowsHorizontal") >= 0)
                {
                    ar_left = false;
                }

                if (player.usables.Length > 0 && Input.GetAxisRaw("ArrowsHorizontal") > 0 && !ar_right)
                {
                    // Right mirrors left: it looks up to four slots higher, then wraps by
                    // searching up from -1, which starts at slot 0.
                    if (UsableGetNeighbour(curUsableIndex, false, true) != -1 || UsableGetNeighbour(-1, false, true) != -1)
                    {
                        curUsableIndex = UsableGetNeighbour(curUsableIndex, false, true);
                        if (curUsableIndex < 0)
                        {
                            curUsableIndex = UsableGetNeighbour(-1, false, true);
                        }
                        PlayerPrefs.SetInt("curUsableIndex", curUsableIndex);
                    }
                    ar_right = true;
                    UpdateSlots();
                }
                else if (Input.GetAxisRaw("ArrowsHorizontal") <= 0)
                {
                    ar_right = false;
                }

                // The stick only retargets while a target is already set.
                if (move != Vector2.zero && PC.playerTarget)
                {
                    PC.SetTarget(move);
                }
            }

            if (KeyBinding.GetButtonUp((int)AllButtons.GetTarget))
            {
                // Move is zero here unless the gamepad stick set it this frame.
                PC.UpdTarget(move);
            }

            if (GM.inputType == GameManager.InputTypes.PC)
            {
                if (Input.anyKey)
                {
                    if (KeyBinding.GetButtonDown((int)AllButtons.Pause))
                        GM.ShowPauseMenu(true);
                    if (!DS.show)
                    {
                        // Keys 1 to 5 map to slots 0 to 4 by adding i to Alpha1, which relies on
                        // the digit key codes being consecutive.
                        for (int i = 0; i < 5; i++)
                        {
                            if (usSlots[i].gameObject.activeInHierarchy && Input.GetKeyDown(KeyCode.Alpha1 + i))
                            {
                                UseSlotButton(i);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Finds a filled slot near index, checking up to four slots away. At each distance it checks
    /// right before left and returns the first hit, or -1 if none is found. With only one
    /// direction, distance 0 is skipped, so the starting slot is never returned. With both
    /// directions, index itself is checked first. For example, index 2 with slot 2 empty and slots
    /// 1 and 3 filled returns 3.
    /// </summary>
    public int UsableGetNeighbour(int index, bool left = true, bool right = true)
    {
        int size = player.usables.Length;
        for (int i = 0; i < 5; i++)
        {
            if (left != right && i == 0)
                continue;
            if (right && index + i >= 0 && index + i < size && player.usables[index + i] != null)
            {
                return index + i;
            }
            if (left && index - i >= 0 && index - i < size && player.usables[index - i] != null)
            {
                return index - i;
            }
        }
        return -1;
    }

    private void LateUpdate()
    {
        if (player == null)
        {
            Init();
        }

        // The death screen freezes every bar at its last value.
        if (player == null || GM.screenState == GameManager.ScreenStates.DEATHSCREEN)
            return;

        // For example, 30 of 60 HP gives a fill of 0.5.
        HP_bar.fillAmount = player.HP_cur / player.HP_max;
        ST_bar.fillAmount = player.ST_cur / player.ST_max;
        XP_bar.fillAmount = player.xp_cur / player.xp_max;

        // The marker rides the fill edge: sizeHP 180 at fill 0.5 puts it at x 90.
        tempHp.x = sizeHP * HP_bar.fillAmount;
        HP_barInd.rectTransform.localPosition = tempHp;

        if (HP_bar.fillAmount == 0 && HP_barInd.gameObject.activeInHierarchy)
            HP_barInd.gameObject.SetActive(false);
        else if (HP_bar.fillAmount > 0 && !HP_barInd.gameObject.activeInHierarchy) HP_barInd.gameObject.SetActive(true);

        

        // When HP drops, the trail bar holds for 0.65 s and then eases toward the new fill, moving
        // a fraction of the gap each frame. If HP is empty it starts at once. The wait counts
        // scaled time while the slide uses unscaled time. Any rise or equal value snaps the trail
        // and resets the wait.
        if (HP_barOld.fillAmount > HP_bar.fillAmount)
        {
            if (hpOld_time > 0.65f || HP_bar.fillAmount == 0)
            {
                HP_barOld.fillAmount = Mathf.Lerp(HP_barOld.fillAmount, HP_bar.fillAmount, Time.unscaledDeltaTime * 2f);
            }
            else
            {
                hpOld_time += Time.deltaTime;
            }
        }
        else
        {
            hpOld_time = 0;
            HP_barOld.fillAmount = HP_bar.fillAmount;
        }

        tempSt.x = sizeST * ST_bar.fillAmount;
        ST_barInd.rectTransform.localPosition = tempSt;

        // Same trail rule for stamina, with a 0.35 s wait and a 3.5 rate.
        if (ST_barOld.fillAmount > ST_bar.fillAmount)
        {
            if (stOld_time > 0.35f || ST_bar.fillAmount == 0)
            {
                ST_barOld.fillAmount = Mathf.Lerp(ST_barOld.fillAmount, ST_bar.fillAmount, Time.unscaledDeltaTime * 3.5f);
            }
            else
            {
                stOld_time += Time.deltaTime;
            }
        }
        else
        {
            stOld_time = 0;
            ST_barOld.fillAmount = ST_bar.fillAmount;
        }
			 
        if(player.PoisonCur > 0)
        {
            PoisonBar.gameObject.SetActive(true);
            // The level raises the divisor: 3 poison with max 10 at level 20 gives 3 / 12 = 0.25.
            PoisonBar.value = player.PoisonCur / (player.PoisonMax + player.lvl * 0.1f);
        }
        else if (PoisonBar.gameObject.activeInHierarchy)
        {
            PoisonBar.gameObject.SetActive(false);
        }

		if(player.PertificationCur > 0)
        {
            PertificationBar.gameObject.SetActive(true);
            PertificationBar.value = player.PertificationCur / (player.PertificationMax + player.lvl * 0.1f);
        }
        else if (PertificationBar.gameObject.activeInHierarchy)
        {
            PertificationBar.gameObject.SetActive(false);
        }

        // HP and stamina round up, so a fraction of a point still reads as 1. XP is truncated.
        HP_text.text = Mathf.CeilToInt(player.HP_cur) + "/" + Mathf.CeilToInt(player.HP_max);
        ST_text.text = Mathf.CeilToInt(player.ST_cur) + "/" + Mathf.CeilToInt(player.ST_max);
        XP_text.text = (int)player.xp_cur + "/" + (int)player.xp_max;
        LVL_text.text = player.lvl.ToString();

        // If mob has a target
        if (PC.playerTarget != null)
        {
            // The panel shows for any non-Mob target and for mobs that are neither boss nor
            // miniBoss; boss targets hide it.
            if (!(PC.playerTarget is Mob) || (((Mob)PC.playerTarget).mobPriority != Mob.MobPriority.boss && ((Mob)PC.playerTarget).mobPriority != Mob.MobPriority.miniBoss))
            {
                mobStatsText.transform.parent.gameObject.SetActive(true);

                if (mobNameColor.Length > 0 && PC.playerTarget is Mob)
                    mobStatsText.color = mobNameColor[(int)((Mob)PC.playerTarget).mobPriority];

                mobStatsText.text = string.Empty;
                // The name is built from an optional upper prefix (the fem_ key variant when _fem
                // is set), then the localized name by creatureID, then the level for mobs only.
                if (PC.playerTarget is Mob && ((Mob)PC.playerTarget).upper != global::Mob.MobUppers.normal)
                {
                    mobStatsText.text += SmartLocalization.LanguageManager.Instance.GetTextValue("mobUpper_" + (((Mob)PC.playerTarget)._fem ? "fem_" : string.Empty) + ((Mob)PC.playerTarget).upper.ToString());
                }
                mobStatsText.text += SmartLocalization.LanguageManager.Instance.GetTextValue("mobName_" + PC.playerTarget.creatureID) +
                    " " + (PC.playerTarget is Mob ? SmartLocalization.LanguageManager.Instance.GetTextValue("main_lvl_short") + " " + PC.playerTarget.lvl : string.Empty);
                if (PC.playerTarget is Mob)
                {
                    mobClassText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("mobClass_" + ((Mob)PC.playerTarget).mobClass.ToString());
                }
                else
                {
                    mobClassText.text = string.Empty;
                }

                mobHp1.fillAmount = PC.playerTarget.HP_cur / PC.playerTarget.HP_max;
                mobHp2.fillAmount = PC.playerTarget.HP_cur / PC.playerTarget.HP_max;

                // On a target switch, the trail bars snap to the new target's health, so the
                // previous target's damage trail is not carried over.
                if (oldTarget != PC.playerTarget)
                {
                    mobHp1_old.fillAmount = mobHp1.fillAmount;
                    mobHp2_old.fillAmount = mobHp2.fillAmount;
                    oldTarget = PC.playerTarget;
                }

                // Same trail rule for the target, with a 0.3 s wait and a 3.2 rate.
                if (mobHp2_old.fillAmount > mobHp2.fillAmount)
                {
                    if (enemyOld > 0.3f || mobHp2.fillAmount == 0)
                    {
                        mobHp1_old.fillAmount = Mathf.Lerp(mobHp1_old.fillAmount, mobHp1.fillAmount, Time.unscaledDeltaTime * 3.2f);
                        mobHp2_old.fillAmount = Mathf.Lerp(mobHp2_old.fillAmount, mobHp2.fillAmount, Time.unscaledDeltaTime * 3.2f);
                    }
                    else
                    {
                        enemyOld += Time.deltaTime;
                    }
                }
                else
                {
                    enemyOld = 0;
                    mobHp1_old.fillAmount = mobHp1.fillAmount;
                    mobHp2_old.fillAmount = mobHp2.fillAmount;
                }
            }
            else
            {
                mobStatsText.transform.parent.gameObject.SetActive(false);
            }

        }
        else
        {
            mobStatsText.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lets Attack write "normalAttack" = 1 to PlayerPrefs only once per instance.
    /// </summary>
    bool normalAttack = false;

    /// <summary>
    /// Maps the speed skill to a PC.Attack index. Classes use blocks of 9: warrior 0, archer 9,
    /// wizard 18, hunter 27, berserker 36, necromancer 45. Speed adds the enum value to the block
    /// start, so an archer speed skill of value 1 gives 10. The necromancer health skill is held
    /// instead: true on press and false on release. Other releases are ignored, and nothing runs on
    /// the input settings screen.
    /// </summary>
    public void Attack(bool press)
    {
        if (GM.screenState == GameManager.ScreenStates.INPUT_SETTINGS)
            return;
        if (!normalAttack)
        {
            PlayerPrefs.SetInt("normalAttack", 1);
            normalAttack = true;
        }
        if (press)
        {
            switch (player.charClass)
            {
                case CharacterClasses.WARRIOR:
                    PC.Attack((int)PC.warriorSkill_Speed);
                    break;

                case CharacterClasses.ARCHER:
                    PC.Attack(9 + (int)PC.archerSkill_Speed);
                    break;

                case CharacterClasses.WIZARD:
                    PC.Attack(18 + (int)PC.wizardSkill_Speed);
                    break;

                case CharacterClasses.HUNTER:
                    PC.Attack(27 + (int)PC.hunterSkill_Speed);
                    break;

                case CharacterClasses.BERSERKER:
                    PC.Attack(36 + (int)PC.bersSkill_Speed);
                    break;

                case CharacterClasses.NECROM:
                    if( PC.NecroSPD == NecromSkillSpeed.necrSpdHealth)
                        PC.Necr_AttackSpd_Health(true);
                    else
                        PC.Attack(45 + (int)PC.NecroSPD);
                    break;
            }
        }
        else
        {
            if (player.charClass == CharacterClasses.NECROM && PC.NecroSPD == NecromSkillSpeed.necrSpdHealth)
                PC.Necr_AttackSpd_Health(false);
        }
    }
    /// <summary>
    /// Strength uses the class block start plus 3, so an archer strength value of 2 gives 12 + 2 =
    /// 14. The necromancer fires the "hunterSpec" trigger only when PC.staing is nonzero. Release
    /// only matters for the berserker rotate skill, whose loop is told to stop.
    /// </summary>
    public void AttackStr(bool press)
    {
        if (GM.screenState == GameManager.ScreenStates.INPUT_SETTINGS)
            return;
        if (press)
        {
            switch (player.charClass)
            {
                case CharacterClasses.WARRIOR:
                    PC.Attack(3 + (int)PC.warriorSkill_Strength);
                    break;

                case CharacterClasses.ARCHER:
                    PC.Attack(12 + (int)PC.archerSkill_Strength);
                    break;

                case CharacterClasses.WIZARD:
                    PC.Attack(21 + (int)PC.wizardSkill_Strength);
                    break;

                case CharacterClasses.HUNTER:
                    PC.Attack(30 + (int)PC.hunterSkill_Strength);
                    break;

                case CharacterClasses.BERSERKER:
                    PC.Attack(39 + (int)PC.bersSkill_Strength);
                    break;

                case CharacterClasses.NECROM:
                    if (PC.staing != 0)
                        PC.anim.SetTrigger("hunterSpec");
                    break;
            }
        }
        else
        {
            if (player.charClass == CharacterClasses.BERSERKER && PC.bersSkill_Strength == BerserkerSkillsStrength.bersStrRotate)
                PC.BersRotateAttackLoop(press);
        }
    }
	/// <summary>
	/// Passes the press state to each class's special handler. It is reached from the special
	/// button and from the gamepad trigger.
	/// </summary>
	public void Block(bool press)
    {
        if (GM.screenState == GameManager.ScreenStates.INPUT_SETTINGS)
            return;
        switch (player.charClass)
        {
            case CharacterClasses.WARRIOR:
                PC.Block(press);
                break;
            case CharacterClasses.ARCHER:
                PC.ArchSpecial(press);
                break;
            case CharacterClasses.WIZARD:
                PC.WizSpecial(press);
                break;
            case CharacterClasses.HUNTER:
                PC.HunterSpecial(press);
                break;
            case CharacterClasses.BERSERKER:
                PC.BersSpecFunction(press);
                break;
            case CharacterClasses.NECROM:
                PC.NecrSpecial(press);
                break;
        }
    }
    /// <summary>
    /// The toggle handlers save 1 or 0 in PlayerPrefs. They play the select sound only if
    /// GameManager and its SFX are already set, which may not be true before Init.
    /// </summary>
    public void OnChangeVibration()
    {
        vibration = togVibr.isOn;
        PlayerPrefs.SetInt("vibration", togVibr.isOn ? 1 : 0);
        if (GM && GM.SFX)
        {
            GM.SFX.PlaySFX(GM.Inventory.SelectItemSound, GM.SFX.transform.position);
        }
    }
    public void OnChangeMoveVJ()
    {
        // The joystick is looked up among children on first use. Without one, the stick setting is
        // neither applied nor saved.
        if (joystick == null)
            joystick = GetComponentInChildren<UltimateJoystick>();
        if (joystick != null)
        {
            joystick.dynamicPositioning = togStick.isOn;
            joystick.UpdatePositioning();
            PlayerPrefs.SetInt("stick", togStick.isOn ? 1 : 0);
            if (GM && GM.SFX)
            {
                GM.SFX.PlaySFX(GM.Inventory.SelectItemSound, GM.SFX.transform.position);
            }
        }
    }
    public void OnChangeStickRun()
    {
        if (joystick == null)
            joystick = GetComponentInChildren<UltimateJoystick>();
        if (joystick != null)
        {
            joystick.stickRun = togStickRun.isOn;
            PlayerPrefs.SetInt("run", togStickRun.isOn ? 1 : 0);
            if (GM && GM.SFX)
            {
                GM.SFX.PlaySFX(GM.Inventory.SelectItemSound, GM.SFX.transform.position);
            }
        }
    }

    /// <summary>
    /// Keeps one icon per active effect. It walks the shown icons backwards so RemoveAt does not
    /// skip entries, destroys icons whose effect is gone and records the rest. It then creates an
    /// icon for every listed buff not yet shown. An effect listed twice in buffsList gets two
    /// icons, since the shown list is not updated in the second loop.
    /// </summary>
    public void UpdateBuffsList()
    {
        List<IEffect> shownEffects = new List<IEffect>();
        if (buffsObjects.Count > 0)
        {
            for (int i = buffsObjects.Count - 1; i >= 0; i--)
            {
                if (!player.BuffsContains(buffsObjects[i].effect))
                {
                    if(buffsObjects[i] != null)
                        Destroy(buffsObjects[i].gameObject);
                    buffsObjects.RemoveAt(i);
                }
                else
                {
                    shownEffects.Add(buffsObjects[i].effect);
                }
            }
        }

        if (player != null && player.buffsList.Count > 0)
        {
            foreach (IEffect item in player.buffsList)
            {
                if (!shownEffects.Contains(item))
                {
                    EffectIcon buff = Instantiate(Buff, buffsParent).GetComponent<EffectIcon>();
                    buff.Init(item);
                    buffsObjects.Add(buff);
                }
            }
        }
    }
    /// <summary>
    /// Last target seen by LateUpdate, used to detect a target switch.
    /// </summary>
    Creature oldTarget = null;
    /// <summary>
    /// True while a red-screen pulse runs, so the low-HP check does not start another.
    /// </summary>
    bool colored = false;

    /// <summary>
    /// Below 20% of max HP (under 10 for a max of 50), a 0.65 pulse starts whenever none is
    /// running, so it repeats like a heartbeat.
    /// </summary>
    void FixedUpdate()
    {
        // red screen
        if (player && !colored && player.HP_cur < player.HP_max * 0.2f)
        {
            rsCoroutine = RedScreenImpulse(0.65f, 0.3f);
            StartCoroutine(rsCoroutine);
        }
    }

    /// <summary>
    /// A hit cuts any running pulse short and starts a brighter 0.8 pulse with a short 0.07 hold.
    /// </summary>
    public void GetDamageScreen()
    {
        if (rsCoroutine != null)
            StopCoroutine(rsCoroutine);
        rsCoroutine = RedScreenImpulse(0.8f, 0.07f);
        StartCoroutine(rsCoroutine);
    }

    IEnumerator rsCoroutine;
    /// <summary>
    /// Does nothing when SettingsManager is missing or its damage-effect toggle is off. Otherwise
    /// it raises the overlay alpha toward value, waits time seconds, then fades it back to 0. Each
    /// frame adds the remaining gap divided by time, times deltaTime: from 0 toward 0.65 with time
    /// 0.3 and a 0.02 frame, the first step is about 0.043. Steps shrink near the goal, and each
    /// fade stops within 0.02. It starts from the current alpha, so an interrupted pulse continues
    /// smoothly.
    /// </summary>
    IEnumerator RedScreenImpulse(float value, float time)
    {
        if (!SettingsManager.Instance || SettingsManager.Instance.vid_efDmg.isOn == false)
            yield break;

        colored = true;
        Color targetColor = new Color(1f, 1f, 1f, value);
        Color startColor = new Color(1f, 1f, 1f, 0f);
        Color newColor = RedScreen.color;
        while (Mathf.Abs(RedScreen.color.a - targetColor.a) > 0.02f)
        {
            newColor.a += (targetColor.a - RedScreen.color.a) / time * Time.deltaTime;
            RedScreen.color = newColor;
            yield return null;
        }

        yield return new WaitForSeconds(time);

        while (Mathf.Abs(RedScreen.color.a - startColor.a) > 0.02f)
        {
            newColor.a += (startColor.a - RedScreen.color.a) / time * Time.deltaTime;
            RedScreen.color = newColor;
            yield return null;
        }
        // Clearing both lets FixedUpdate start the next low-HP pulse, and GetDamageScreen skips
        // StopCoroutine.
        colored = false;
        rsCoroutine = null;
    }
}
