/*
 * Drives the player's character from keyboard, mouse, gamepad, touch joystick or on-screen arrows.
 * Start keeps the object across scene loads. Init then wires up GameManager, camera, right panel
 * and target cursor, LoadDefault restores each class's chosen skills, and pets load when
 * _creature.checkPet is set. Update builds the move direction, eases the camera zoom and picks a
 * facing or target before the base Update runs. FixedUpdate applies the move, handles
 * auto-targeting and drops far targets. The chosen target and the pet lists live in inherited
 * fields.
 */
using UnityEngine;

using UnityEngine.UI;

public class PlayerController : Controller {

    [Header("PlayerController")]
    Vector2 _direction;
    public bool rotateToTarget;
    public bool autoTarget;
    Camera cam;

    MovementArrows MA;

    public RightPanel RP;

    public GameObject targetCursor;
    GameObject tC;

    UltimateJoystick UJ;

    /// <summary>
    /// Counts consecutive frames in which the mouse ray found no enemy; reaching 24 clears the
    /// target.
    /// </summary>
    int counterForResetTarget = 0;

    private void Start() {

        DontDestroyOnLoad(gameObject);
        Init();
        LoadDefault();
        if(_creature.checkPet)
            LoadPets();
    }


    /// <summary>
    /// Keys follow curSkill{class}_{spd|str|spc}, with class 0 to 5 in the order warrior, archer,
    /// wizard, hunter, berserker, necromancer; an unsaved key reads as 0, the enum's zero value.
    /// </summary>
    void LoadDefault() {
        warriorSkill_Speed = (WarriorSkillsSpeed)PlayerPrefs.GetInt("curSkill0_spd");
        warriorSkill_Strength = (WarriorSkillsStrength)PlayerPrefs.GetInt("curSkill0_str");
        warriorSkill_Special = (WarriorSkillsSpecial)PlayerPrefs.GetInt("curSkill0_spc");

        archerSkill_Speed = (ArcherSkillsSpeed)PlayerPrefs.GetInt("curSkill1_spd");
        archerSkill_Strength = (ArcherSkillsStrength)PlayerPrefs.GetInt("curSkill1_str");
        archerSkill_Special = (ArcherSkillsSpecial)PlayerPrefs.GetInt("curSkill1_spc");

        wizardSkill_Speed = (WizardSkillsSpeed)PlayerPrefs.GetInt("curSkill2_spd");
        wizardSkill_Strength = (WizardSkillsStrength)PlayerPrefs.GetInt("curSkill2_str");
        wizardSkill_Special = (WizardSkillsSpecial)PlayerPrefs.GetInt("curSkill2_spc");

        hunterSkill_Speed = (HunterSkillsSpeed)PlayerPrefs.GetInt("curSkill3_spd");
        hunterSkill_Strength = (HunterSkillsStrength)PlayerPrefs.GetInt("curSkill3_str");
        hunterSkill_Special = (HunterSkillsSpecial)PlayerPrefs.GetInt("curSkill3_spc");

        bersSkill_Speed = (BerserkerSkillsSpeed)PlayerPrefs.GetInt("curSkill4_spd");
        bersSkill_Strength = (BerserkerSkillsStrength)PlayerPrefs.GetInt("curSkill4_str");
        bersSkill_Special = (BerserkerSkillsSpecial)PlayerPrefs.GetInt("curSkill4_spc");

        NecroSPD = (NecromSkillSpeed)PlayerPrefs.GetInt("curSkill5_spd");
        NecroSTR = (NecromSkillStrength)PlayerPrefs.GetInt("curSkill5_str");
        NecroSPEC = (NecromSkillSpecial)PlayerPrefs.GetInt("curSkill5_spc");

        FindObjectOfType<PlayerInputManager>().UpdateSkillsIcons();
    }

    /// <summary>
    /// Runs from Start and again from Update whenever no camera is cached; GM must be found before
    /// PlayerInputManager is linked through it.
    /// </summary>
    public void Init() {
        GM = FindObjectOfType<GameManager>();
        GM.GetComponent<PlayerInputManager>().PC = this;
        _creature = GetComponent<Character>();
        MA = FindObjectOfType<MovementArrows>();
        cam = Camera.main;
        if(cam)
            cam.orthographicSize = ((Character)_creature).FOV_normal;
        RP = FindObjectOfType<RightPanel>();
        // The target cursor is a hidden copy of the prefab.
        tC = Instantiate(targetCursor);
        tC.SetActive(false);

        Debug.Log("INIT");
        SetSpawnedMobsPositions(true);
    }

    /// <summary>
    /// The saved pet string for the current character is a creatureID with the character index
    /// appended, e.g. creatureID Wolf with curChar 2 is stored as Wolf2. At most one matching pet
    /// is added per call, and a pet already present under that enum name stops the call.
    /// </summary>
    public void LoadPets() {
        if(PetsDB.Instance == null)
            Instantiate(Resources.Load("PetsDB"));
        if(PetsDB.Instance) {
            for(int i = 0; i < PetsDB.Instance.AllPets.Length; i++) {
                if(PlayerPrefs.GetString("pet" + PlayerPrefs.GetInt("curChar")) == PetsDB.Instance.AllPets[i].GetComponent<Mob>().creatureID + PlayerPrefs.GetInt("curChar").ToString()) {
                    if(Pets != null && Pets.Count > 0) {
                        Debug.Log("Список не пустой, проверка...");

                        foreach(GameObject p in Pets) {
                            if(string.Equals(p.GetComponent<Mob>().creatureID, ((PetsDB.Pets)i).ToString())) {
                                Debug.Log("Найден дубликат, остановка."); return;
                            }
                        }

                    }
                    // The new pet follows this transform, takes a target immediately and survives
                    // scene loads like the player.
                    Pets.Add(PetsDB.Instance.LoadPet((PetsDB.Pets)i, true));
                    Pets[Pets.Count - 1].GetComponent<AIController>().followTarget = transform;
                    Pets[Pets.Count - 1].GetComponent<AIController>().firstTarget = true;
                    Pets[Pets.Count - 1].GetComponent<AIController>().OverlapTargets();
                    GM.PetUI.AddCompanion(Pets[Pets.Count - 1].GetComponent<Mob>(), Pets[Pets.Count - 1].GetComponent<Mob>().icon);
                    Debug.Log("Существо добавлено");
                    DontDestroyOnLoad(Pets[Pets.Count - 1]);
                    SetSpawnedMobsPositions(false);
                    // Returning here skips CheckPetsUiRightButton, which runs only when no saved
                    // pet matched.
                    return;
                }
            }
        }
        GM.CheckPetsUiRightButton();
    }

    private void Update() {
        // A cached camera that is null or destroyed causes Init and the character's Init to run
        // again.
        if(cam == null) {
            Init();
            _creature.Init();
        }
        if(!UJ) UJ = UltimateJoystick.GetUltimateJoystick("Movement");

        // On the death screen nothing else runs this frame, including base.Update.
        if(GM.screenState == GameManager.ScreenStates.DEATHSCREEN)
            return;

        // Attack animation speed is refreshed only while the right panel is not held.
        if(!RP.panelPress) {
            anim.SetFloat("speedAttack", ((Character)_creature).AttackSpeed * attackSpeedMod);
        }
        // Keyboard axes and the touch joystick or on-screen arrows are summed, so using both can
        // push a component past 1.
        _direction.x = Input.GetAxis("Horizontal");
        _direction.y = Input.GetAxis("Vertical");
        if(GM.inputType == GameManager.InputTypes.TOUCHSCREEN) {
            _direction.x += UJ.GetHorizontalAxis();
            _direction.y += UJ.GetVerticalAxis();
        } else if(GM.inputType == GameManager.InputTypes.ARROWS) {
            if(!MA) MA = FindObjectOfType<MovementArrows>();
            _direction += MA.Direction();
        }

        if(Time.timeScale > 0) { // либо на паузе, либо в меню.
            // Each frame the zoom moves 20% of the way to its goal. The goal is FOV_mod while
            // blocking, in stealth or during WizSpecial, 1.12 times FOV_normal while running, and
            // FOV_normal otherwise. Example: size 10 heading to 11.2 becomes 10.24.
            if(anim.GetBool("Block") || stealth || anim.GetBool("WizSpecial"))
                cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, ((Character)_creature).FOV_mod * 1f, 0.2f);
            else if(run)
                cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, ((Character)_creature).FOV_normal * 1.12f, 0.2f);
            else
                cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, ((Character)_creature).FOV_normal * 1f, 0.2f);
        }

        // Mouse targeting applies on PC input when there is no target or auto-target is off.
        if(GM.inputType == GameManager.InputTypes.PC && (playerTarget == null || !GM.autoTarget)) {
            // выбор цели мышкой
            GM.mouseWorldPosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 dir = (GM.mouseWorldPosition - (Vector2)transform.position).normalized;
            bool check = false;
            float selectedDist = 99;
            // The ray runs along the current facing, transform.right, for the distance to the
            // mouse, and hits only layers in targets.
            RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, transform.right, (GM.mouseWorldPosition - (Vector2)transform.position).magnitude, targets);
            foreach(var hit in hits) {
                if(hit.transform.GetComponent<Creature>() && hit.transform.GetComponent<Creature>().faction != _creature.faction) {
                    // selectedDist starts at a squared 99 (about 9.95 units) and shrinks to each
                    // accepted hit. The nearest unobstructed enemy on the ray therefore ends as
                    // the target, and earlier picks get UpdateTargetProperties(false).
                    if((transform.position - hit.transform.position).sqrMagnitude < selectedDist) {
                        if(!ObstacleToTarget(hit.transform.position)) {
                            if(playerTarget)
                                ((Mob)playerTarget).UpdateTargetProperties(false);
                            playerTarget = hit.transform.GetComponent<Creature>();
                            ((Mob)playerTarget).UpdateTargetProperties(true, _creature.torch);
                            selectedDist = (transform.position - hit.transform.position).sqrMagnitude;
                            check = true;
                            counterForResetTarget = 0;
                        }
                    }
                }
            }
            // The counter is reset only by a hit, so after 24 missed frames each further miss
            // clears the target at once.
            if(!check) {
                counterForResetTarget++;
                if(counterForResetTarget >= 24) {
                    if(playerTarget)
                        ((Mob)playerTarget).UpdateTargetProperties(false);
                    playerTarget = null;
                }
            }
            Rotate(dir);
        } else if(playerTarget != null && (GM.autoTarget || GM.inputType != GameManager.InputTypes.PC)) {
            RotateToTarget();
        } else if(GM.inputType == GameManager.InputTypes.GAMEPAD && (Input.GetAxis("StickHorizontal") != 0 || Input.GetAxis("StickVertical") != 0)) {
            if(!playerTarget) Rotate(new Vector2(Input.GetAxis("StickHorizontal"), Input.GetAxis("StickVertical")));
        } else
            Rotate(_direction);

        if(!stealth)
            ArchSpecial(false);

        base.Update();
    }

    private float nextRotate;
    void FixedUpdate() {
        Move(_direction);
        // Auto-target re-evaluation is limited to once every 0.5 seconds.
        if(Time.time > nextRotate && GM.autoTarget) {
            RotateToTarget(false);
            nextRotate = Time.time + 0.5f;
        }
        // A target farther than about 4.24 units (squared 18) is released through UpdTarget with a
        // zero vector.
        if(playerTarget && (myTransform.position-playerTarget.transform.position).sqrMagnitude > 18) {
            UpdTarget(Vector2.zero);
        }
    }

    /// <summary>
    /// Uses the same saved-pet match as LoadPets and reports whether that pet is already in Pets;
    /// loads PetsDB from Resources if needed.
    /// </summary>
    public bool HasOwnPet() {
        if(PetsDB.Instance == null)
            Instantiate(Resources.Load("PetsDB"));
        if(PetsDB.Instance && Pets != null && Pets.Count > 0) {
            for(int i = 0; i < PetsDB.Instance.AllPets.Length; i++) {
                if(PlayerPrefs.GetString("pet" + PlayerPrefs.GetInt("curChar")) == PetsDB.Instance.AllPets[i].GetComponent<Mob>().creatureID + PlayerPrefs.GetInt("curChar").ToString()) {
                    foreach(GameObject p in Pets) {
                        if(string.Equals(p.GetComponent<Mob>().creatureID, ((PetsDB.Pets)i).ToString())) {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Counts both pets and SpawnedMobs.
    /// </summary>
    public bool HasPets() {
        return Pets.Count > 0 || SpawnedMobs.Count > 0;
    }
}
