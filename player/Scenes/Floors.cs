// The dungeon floor scenes (`floor_<location>`) and the tutorial floor (`_tutorial_light`) as the Unity scenes hold them:
// the GameManager object (tag GameController) with the generation and, under its canvas, the HUD and its panels.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds a floor scene in code. Build chooses by location between Arena, Camp and a generated
/// floor, and Tutorial lays out the first floor. Each path ends in Scene, which makes the
/// GameManager object, its generation components and the canvas that Hud, RightBar, Inventory,
/// Panels and Dialogue fill. Hand-laid floors put their content under a Level object that Hall
/// makes before Scene runs.
/// </summary>
public static class FloorScenes
{
    /// <summary>
    /// Loaded as Heroes/&lt;name&gt; into the generation's character list, in the same order as the
    /// class buttons of the characters scene.
    /// </summary>
    static readonly string[] heroes = { "Warrior", "Archer", "Wizard", "Hunter", "Berserker", "Necromancer" };

    // The mobs (Resources "Mobs/<id>") of each depth; the last list serves every deeper floor.
    static readonly string[][] depths =
    {
        new[] { "rat", "skeleton" },
        new[] { "rat", "skeleton", "zombie" },
        new[] { "skeleton", "zombie", "skeleton_archer" },
    };
    /// <summary>
    /// Each mob id from all depths, listed once in first-seen order: rat, skeleton, zombie,
    /// skeleton_archer.
    /// </summary>
    public static string[] Mobs => depths.SelectMany(d => d).Distinct().ToArray();

    public static void Build(Locations location)
    {
        // Boss locations share two boss prefabs, the ambush is an arena without a boss, the three
        // camp locations are laid out by hand, and every other location gets a generated floor.
        switch (location)
        {
            case Locations.catacombsBoss:
            case Locations.waterDungBoss:
                Arena(location, "Bosses/Ghost");
                break;
            case Locations.prisonBoss:
            case Locations.altarBoss:
                Arena(location, "Bosses/Paladin");
                break;
            case Locations._ambush:
                Arena(location, null);
                break;
            case Locations.town:
            case Locations._shop:
            case Locations._treasury:
                Camp(location);
                break;
            default:
                // Scene passes no level or start position on this path and sets roomsCount to 0.
                // The generator is therefore found below the GameManager and given its room count
                // and map type here.
                GenerationManager gen = Scene(location, false).GetComponentInChildren<GenerationManager>();
                // The map type is the enum member spelled like the location, ignoring case;
                // Enum.Parse throws ArgumentException for a location with no such member.
                gen.mapType = (GameEnums.MapTypes)Enum.Parse(typeof(GameEnums.MapTypes), location.ToString(), true);
                gen.roomsCount = 8;
                break;
        }
    }

    // The first floor of a new game: a hall with the mentor, the trainer and their dummies.
    public static void Tutorial()
    {
        // Hall(16, 12) gives floor cells from (1,1) to (15,11); every position placed below lies
        // inside that range.
        Transform level = Hall(16, 12);
        LocationManager_Tutorial lm = Kit.Obj<LocationManager_Tutorial>("LocationManager");
        lm.NPC_Mentor = Kit.Spawn("Tutorial/mentor", level).GetComponent<NPC>();
        lm.NPC_Mentor.transform.position = new Vector3(4, 8);
        lm.NPC_Trainer = Kit.Spawn("Tutorial/trainer", level).GetComponent<NPC>();
        lm.NPC_Trainer.transform.position = new Vector3(12, 8);
        // Each NPC gets a trigger of radius 1.5 at its own position that starts its dialogue on
        // every entry, not just the first.
        OnEnter(lm.NPC_Mentor.transform, Vector3.zero, 1.5f, lm.StartDialogue_Mentor);
        OnEnter(lm.NPC_Trainer.transform, Vector3.zero, 1.5f, lm.StartDialogue_Trainer);
        lm.Dummies = new Creature[3];
        for (int i = 0; i < 3; i++)
        {
            lm.Dummies[i] = Kit.Spawn("Tutorial/dummy", level).GetComponent<Creature>();
            // The dummies stand at x 6, 8 and 10 on row 5.
            lm.Dummies[i].transform.position = new Vector3(6 + 2 * i, 5);
        }
        Kit.Spawn("Use/tutorialTable", level).transform.position = new Vector3(2, 2);
        // The GameManager is made last, after the hall, NPCs and dummies; the hero starts at
        // (8,2), and the location recorded is catacombs.
        GameManager gm = Scene(Locations.catacombs, false, new Vector3(8, 2), level);
        gm.isTutorial = true;
        gm.ShowLocationTitle = false;
    }

    // Town (the camp with the trader, the map and help tables, two teleports), the shop (the trader) and the treasury
    // (two locked doors, coffins): small halls laid by hand.
    static void Camp(Locations location)
    {
        // All three camps share the same 16 by 12 hall with stairs at (14,10); only the treasury
        // has no trader.
        Transform level = Hall(16, 12);
        Kit.Spawn("Tiles/stairs", level).transform.position = new Vector3(14, 10);
        if (location != Locations._treasury)
            Kit.Spawn("Use/trader", level).transform.position = new Vector3(8, 9);
        if (location == Locations.town)
        {
            // Transform.Find searches direct children by name only, so this depends on the trader
            // spawned above being a child of level under that name.
            Kit.Obj<LocationManager_Camp>("LocationManager").TraderObj = level.Find("trader").gameObject;
            Kit.Spawn("Use/mapTable", level).transform.position = new Vector3(3, 9);
            Kit.Spawn("Use/tutorialTable", level).transform.position = new Vector3(13, 6);
            Kit.Spawn("Use/teleport", level).transform.position = new Vector3(2, 2);
            Kit.Spawn("Use/teleport", level).transform.position = new Vector3(14, 2);
        }
        else if (location == Locations._treasury)
        {
            LM_TreasuryManager tm = Kit.Obj<LM_TreasuryManager>("LocationManager");
            // Both doors are created locked. The two one-shot triggers below sit at (2,4) and
            // (14,4), relative to level, with radius 0.4; each calls the left or right opening
            // method once.
            tm.doorLeft = Door(level, new Vector3(4, 6), true);
            tm.doorRight = Door(level, new Vector3(12, 6), true);
            OnEnter(level, new Vector3(2, 4), 0.4f, tm.OpenDoorLeft, true);
            OnEnter(level, new Vector3(14, 4), 0.4f, tm.OpenDoorRight, true);
            Kit.Spawn("Containers/coffin", level).transform.position = new Vector3(2, 9);
            Kit.Spawn("Containers/coffin", level).transform.position = new Vector3(14, 9);
        }
        // Scene runs after the layout. Only the town creates a LocationManager_Camp and only the
        // treasury an LM_TreasuryManager; the shop gets neither.
        Scene(location, false, new Vector3(8, 3), level);
    }

    // A boss arena (the boss, its HP bar, the spawners, the doors, the trigger that wakes the paladin) or an ambush.
    static void Arena(Locations location, string bossPath)
    {
        // A 20 by 16 hall: its floor runs from (1,1) to (19,15), with the stairs at the centre of
        // its top floor row.
        Transform level = Hall(20, 16);
        Kit.Spawn("Tiles/stairs", level).transform.position = new Vector3(10, 15);
        foreach (Vector3 at in new[] { new Vector3(3, 13), new Vector3(17, 13) })
        {
            // Two spawners in the upper corners, each with the first depth's mobs and a maximum of
            // three spawned.
            Spawner spawner = Kit.Obj<Spawner>("Spawner", level);
            spawner.transform.position = at;
            // Resources.Load returns null for a missing prefab, so a wrong id leaves a null entry
            // instead of failing here.
            spawner.mobs = depths[0].Select(id => Resources.Load<GameObject>("Mobs/" + id)).ToArray();
            spawner.maxSpawned = 3;
        }
        // the boss exists before the GameManager wakes (GameManager.Awake reads its level)
        BossAI boss = null;
        if (bossPath != null)
        {
            boss = Kit.Spawn(bossPath, level).GetComponent<BossAI>();
            boss.transform.position = new Vector3(10, 11);
        }
        // The hero starts at (10,2), just above the bottom entry door that the paladin arena
        // places at (10,1).
        GameManager gm = Scene(location, true, new Vector3(10, 2), level);
        gm.bossArenaMinPosition = Vector2.zero;
        // 21 by 17 cells from the origin match the hall's tiles, which run from 0 to 20 across and
        // 0 to 16 up, walls included.
        gm.bossArenaGridSize = new Vector2(21, 17);
        if (boss == null)
        {
            // The ambush places six mobs, alternating rat and skeleton (i % 2 over the first
            // depth), at x 4 to 14 in steps of 2 on row 10. Each is added to mobsGo and counted in
            // mobsCount by hand.
            for (int i = 0; i < 6; i++)
            {
                GameObject mob = Kit.Spawn("Mobs/" + depths[0][i % depths[0].Length], level);
                mob.transform.position = new Vector3(4 + 2 * i, 10);
                gm.mobsGo.Add(mob);
                gm.mobsCount++;
            }
            // An ambush gets no boss HP panel, doors or trigger, so it stops here.
            return;
        }
        // The HP panel goes under the canvas that Scene created below the GameManager.
        Transform panel = Kit.UI("BossHP", gm.GetComponentInChildren<Canvas>().transform).transform;
        boss.hp1 = Img("BossHP_bar", panel);
        // Only the paladin gets doors and the arena trigger; any other BossAI keeps just the HP
        // bar.
        if (boss is BossAI_Paladin paladin)
        {
            // The entry door at the bottom is open, and the exit at the top needs a key.
            paladin.doorEnter = Door(level, new Vector3(10, 1), false);
            paladin.doorExit = Door(level, new Vector3(10, 15), true);
            BoxCollider2D area = Kit.Obj<BoxCollider2D>("ArenaTrigger", level);
            area.transform.position = new Vector3(10, 8);
            // Centred at (10,8) with size 18 by 8, the box covers x 1 to 19 and y 4 to 12, so the
            // bottom rows near the entry lie outside it. Unlike OnEnter, it is placed by world
            // position.
            area.size = new Vector2(18, 8);
            area.isTrigger = true;
            // the paladin's fight starts when the hero steps into the arena, once: it starts only after the intro
            EnterTrigger t = area.gameObject.AddComponent<EnterTrigger>();
            t.act = paladin.InitBoss;
            t.once = true;
        }
    }

    // A spot the hero steps on and what the scene wired to it (talking to an NPC, picking up a treasury key, the arena).
    static void OnEnter(Transform parent, Vector3 at, float radius, Action act, bool once = false)
    {
        // The trigger object is a child of parent and placed by local position, so Vector3.zero
        // puts it on the parent itself, as for the tutorial NPCs.
        CircleCollider2D area = Kit.Obj<CircleCollider2D>("Trigger", parent);
        area.transform.localPosition = at;
        area.radius = radius;
        area.isTrigger = true;
        EnterTrigger t = area.gameObject.AddComponent<EnterTrigger>();
        t.act = act;
        t.once = once;
    }

    /// <summary>
    /// Runs an action when a collider enters. Unity raises OnTriggerEnter2D only when one of the
    /// two objects has a Rigidbody2D, so this relies on the hero or the trigger carrying one.
    /// </summary>
    class EnterTrigger : MonoBehaviour
    {
        public Action act;
        public bool once;

        void OnTriggerEnter2D(Collider2D coll)
        {
            // Colliders not tagged Player, such as mobs, are ignored.
            if (!coll.CompareTag("Player"))
                return;
            act();
            // With once set, the trigger object is destroyed after the action runs; if act throws,
            // the destroy is skipped and the trigger stays.
            if (once)
                Destroy(gameObject);
        }
    }

    static UO_Door Door(Transform level, Vector3 at, bool locked)
    {
        UO_Door door = Kit.Spawn("Use/door", level).GetComponent<UO_Door>();
        door.transform.position = at;
        // The treasury doors and the arena exit pass true here, and the arena entry passes false.
        door.needKey = locked;
        return door;
    }

    // A hall laid by hand: floor cells from (1,1) to (w-1,h-1) inside a wall.
    static Transform Hall(int w, int h)
    {
        Transform level = Kit.Obj("Level").transform;
        // Both loops include w and h, so a 16 by 12 hall spawns 17 × 13 = 221 tiles: 56 walls on
        // the border and 165 floor cells.
        for (int x = 0; x <= w; x++)
            for (int y = 0; y <= h; y++)
                Kit.Spawn(x == 0 || y == 0 || x == w || y == h ? "Tiles/wall" : "Tiles/floor", level).transform.position = new Vector3(x, y);
        return level;
    }

    // The GameManager object: the generation (a generated floor, or the hero's place on a floor laid by hand),
    // the key binding, the dialogue system and the canvas with the HUD, the panels and the settings.
    static GameManager Scene(Locations location, bool arena, Vector3 start = default, Transform level = null)
    {
        GameObject root = Kit.Obj("GameManager");
        root.tag = "GameController";
        GameManager gm = root.AddComponent<GameManager>();
        PlayerInputManager pim = root.AddComponent<PlayerInputManager>();
        Kit.None(pim, "PC");
        root.AddComponent<DungeonSaving>();
        root.AddComponent<WorldGrid>();
        root.AddComponent<PopupTextManager>();
        root.AddComponent<QuestManager>();
        root.AddComponent<QuestList>();
        Kit.None(gm, "usableObjectTarget", "playerChar", "doorObj", "SFX", "CC");
        gm.location = location;
        // BossArena is true only on the Arena path, whether it holds a boss or an ambush.
        gm.BossArena = arena;
        gm.CAMERA = Resources.Load<GameObject>("CAMERA");
        gm.StairsArrow = Resources.Load<GameObject>("UI/StairsArrow");
        gm.gemGo = Resources.Load<GameObject>("Drop/gem");
        gm.ScoreSound = new AudioClip[1];
        gm.defaultSkillScale = 1;
        gm.defaultSkillAlpha = 0.8f;

        // The generator sits on a child named Generation; Build later reaches its
        // GenerationManager through GetComponentInChildren.
        Generation gen = Kit.Obj<Generation>("Generation", root.transform);
        GenerationManager genM = gen.gameObject.AddComponent<GenerationManager>();
        genM.GEN = gen;
        // No rooms by default: hand-laid floors keep 0, and Build sets 8 for generated ones after
        // this returns.
        genM.roomsCount = 0;
        // For generated floors, start is left at its default of (0,0,0).
        genM.customCharacterPosition = start;
        gen.characters = heroes.Select(h => Resources.Load<GameObject>("Heroes/" + h)).ToArray();
        // One LevelLists per depth, three in all, each with its mobs loaded from Mobs/<id>.
        gen.monstersLevelLists = depths.Select(d => new LevelLists { mobsList = d.Select(id => Resources.Load<GameObject>("Mobs/" + id)).ToArray() }).ToArray();
        gen.wallsObj = Prefabs("Tiles/wall");
        gen.floorObj = Prefabs("Tiles/floor");
        gen.stairs = Resources.Load<GameObject>("Tiles/stairs");
        gen.Altars = Prefabs("Altars/health", "Altars/mana");
        gen.destrObjects1 = Prefabs("Containers/box");
        gen.destrObjects2 = Prefabs("Containers/barrel");
        gen.destrObjects3 = Prefabs("Containers/coffin");
        gen.trapsObjects1 = Prefabs("Traps/spikes", "Traps/poison");
        gen.trapsObjects2 = Prefabs("Traps/fire");
        gen.trapsOnWalls = Prefabs("Traps/arrows");
        // Both fields receive the same array instance.
        gen.decorations = gen.decorOnWalls = Prefabs("Tiles/decor");
        if (level != null)
            gen.sizeX = gen.sizeY = 24; // a floor laid by hand: its extent
        Shared.KeyBinding(root.transform);

        Transform canvas = Kit.Canvas();
        // worldPositionStays false keeps the canvas's local layout when it moves under the
        // GameManager.
        canvas.SetParent(root.transform, false);
        Transform templates = Kit.Obj("(templates)", root.transform).transform;
        // Inactive, so the templates made under it (buff icon, minimap, quest button, pet card,
        // item count) stay out of play and are kept as prefabs.
        templates.gameObject.SetActive(false);
        Hud(gm, pim, canvas, templates);
        RightBar(gm, canvas, templates);
        Inventory(gm, canvas, templates);
        Panels(gm, canvas);
        Dialogue(canvas);
        return gm;
    }

    static void Hud(GameManager gm, PlayerInputManager pim, Transform canvas, Transform templates)
    {
        Transform hud = Kit.UI("HUD", canvas).transform;
        // Bar returns the value text and hands back the fill, old-value and marker images through
        // out parameters.
        pim.HP_text = Bar("HP", hud, out pim.HP_bar, out pim.HP_barOld, out pim.HP_barInd);
        pim.ST_text = Bar("ST", hud, out pim.ST_bar, out pim.ST_barOld, out pim.ST_barInd);
        // XP still gets the old-value and marker images, but they are discarded.
        pim.XP_text = Bar("XP", hud, out pim.XP_bar, out _, out _);
        pim.LVL_text = Kit.Text("LVL_text", hud);
        pim.pointBg = Img("PointBg", hud);
        pim.PoisonBar = Kit.UI<Slider>("PoisonBar", hud);
        pim.PertificationBar = Kit.UI<Slider>("PertificationBar", hud);
        pim.RedScreen = Img("RedScreen", canvas);
        pim.buffsParent = Kit.UI("Buffs", hud).transform;
        EffectIcon buff = Kit.UI<EffectIcon>("Buff", templates);
        buff.icon = Img("Icon", buff.transform);
        buff.CD = Kit.Text("CD", buff.transform);
        pim.Buff = buff.gameObject;

        pim.usSlots = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            int slot = i;
            // Quick slots 0 to 4 are labelled with keys 1 to 5.
            pim.usSlots[i] = Slot("UsableSlot" + i, hud, () => pim.UseSlotButton(slot), (i + 1).ToString());
        }
        Transform target = Kit.UI("Target", hud).transform;
        pim.mobStatsText = Kit.Text("MobStats", target);
        pim.mobClassText = Kit.Text("MobClass", target);
        pim.mobHp1_old = Img("MobHP1_old", target);
        pim.mobHp1 = Img("MobHP1", target);
        pim.mobHp2_old = Img("MobHP2_old", target);
        pim.mobHp2 = Img("MobHP2", target);
        pim.mobNameColor = new[] { Color.white, Color.yellow, new Color(1, 0.5f, 0), Color.magenta, Color.red, Color.red, Color.grey };

        // the skill buttons (a tap presses and releases), full and minimal, with their icons
        Transform full = Kit.UI("Skills", hud).transform;
        // Each skill button's click calls its press action with true and then false in the same
        // call, so a tap is a press and an immediate release; the special button is wired to
        // Block.
        pim.SpeedAttack = Skill("Attack_Spd", full, pim.Attack);
        pim.StrengthAttack = Skill("Attack_Str", full, pim.AttackStr);
        pim.SpecialAttack = Skill("Attack_Spec", full, pim.Block);
        Transform min = Kit.UI("SkillsMin", hud).transform;
        pim.SpeedAttackMin = Skill("Attack_Spd_min", min, pim.Attack);
        pim.StrengthAttackMin = Skill("Attack_Str_min", min, pim.AttackStr);
        pim.SpecialAttackMin = Skill("Attack_Spec_min", min, pim.Block);
        // nine blank icons a class: speed, strength, special skills, three of each (e.g. "warrior_str1")
        pim.warriorSkills = Icons("warrior");
        pim.archerSkills = Icons("archer");
        pim.wizardSkills = Icons("wizard");
        pim.hunterSkills = Icons("hunter");
        pim.bersSkills = Icons("berserker");
        pim.necrSkills = Icons("necromancer");

        // switched by the input type: the stick, the arrows, the full and the minimal skill buttons
        gm.inputGO = new GameObject[4];
        UltimateJoystick stick = Kit.UI<UltimateJoystick>("Joystick", hud);
        stick.joystickName = "Movement";
        pim.joystick = stick;
        gm.inputGO[0] = stick.gameObject;
        MovementArrows arrows = Kit.UI<MovementArrows>("MovementArrows", hud);
        gm.inputGO[1] = arrows.gameObject;
        gm.inputGO[2] = full.gameObject;
        gm.inputGO[3] = min.gameObject;
        Kit.UI<RightPanel>("RightPanel", hud);

        gm.UseButton = Kit.Button("UseButton", hud, gm.UseIUO);
        gm.B_Long = Img("B_Long", gm.UseButton.transform);
        gm.HealButton = Kit.Button("HealButton", hud, gm.HealMe).gameObject;
        Button inventory = Kit.Button("InventoryButton", hud, () => gm.ShowInventory(true));
        gm.InvNew = Kit.UI("InvNew", inventory.transform);
        Kit.Button("PauseButton", hud, () => gm.ShowPauseMenu(true));
        // on screen all along: its label is rewritten whenever the language is applied
        gm.ButtonExitAndSave = Labeled("SaveExitButton", hud, gm.ButtonSaveAndExitWarning, "ui_exitSave", "Save and exit");
        gm.SaveWarning = Kit.Warning("SaveWarning", canvas, gm.ButtonSaveAndExit, gm.ButtonSaveAndExitCancel);
        Transform money = Kit.UI("Money", hud).transform;
        gm.curMoneyText = Kit.Text("MoneyText", money);
        gm.moneyModText = Kit.Text("MoneyModText", Kit.UI("MoneyMod", money).transform);
        gm.moneyModText.gameObject.AddComponent<Animator>();
        gm.messageText = Kit.Text("MessageText", hud);
        gm.messageText.gameObject.AddComponent<Animator>();
        gm.mobCountText = Kit.Text("MobCount", hud);
        gm.fpsText = Kit.Text("FPS", hud);
    }

    // The right top bar: minimap, followed quests (the quest journal), pets; the full-screen map.
    static void RightBar(GameManager gm, Transform canvas, Transform templates)
    {
        UI_RightTopBar bar = Kit.UI<UI_RightTopBar>("RightTopBar", canvas);
        PetUI_container pets = bar.gameObject.AddComponent<PetUI_container>();
        bar.buttons = new Button[4];
        bar.bars = new GameObject[4];
        // The tab names come from UI_RightTopBar.States and the loop takes the first four, so the
        // enum needs at least four members or tabs[i] throws.
        string[] tabs = Enum.GetNames(typeof(UI_RightTopBar.States));
        for (int i = 0; i < 4; i++)
        {
            int tab = i;
            bar.buttons[i] = Kit.Button("Tab_" + tabs[i], bar.transform, () => bar.ChangeTab(tab));
            bar.bars[i] = Kit.UI("Bar_" + tabs[i], bar.transform);
        }
        // Tab 1 holds the minimap, tab 2 the quest journal and tab 3 the pet list; tab 0 gets only
        // its button and an empty bar here.
        Transform map = bar.bars[1].transform;
        Kit.UI<RawImage>("Minimap", map);
        Kit.Button("ZoomIn", map, () => bar.MinimapZoom(true));
        Kit.Button("ZoomOut", map, () => bar.MinimapZoom(false));
        Kit.Button("FullMap", map, () => bar.ShowMapScreen(true));
        bar.FOW_go = Kit.UI("FogOfWar", map);
        bar.MapFullscreen = Kit.UI("MapFullscreen", canvas);
        Kit.Button("CloseMap", bar.MapFullscreen.transform, () => bar.ShowMapScreen(false));

        // The minimap is a template: its camera object carries a Camera and a FollowForCharacter,
        // and the bar keeps the whole object as MinimapPrefab.
        MinimapController minimap = Kit.Obj<MinimapController>("Minimap", templates);
        GameObject mapCamera = Kit.Obj("MinimapCamera", minimap.transform, typeof(Camera), typeof(FollowForCharacter));
        minimap.FFC = mapCamera.GetComponent<FollowForCharacter>();
        bar.MinimapPrefab = minimap.gameObject;

        QuestManagerUI quests = bar.bars[2].AddComponent<QuestManagerUI>();
        quests.MainQuestsContainer = Kit.UI("MainQuests", quests.transform).transform;
        quests.RadiantQuestsContainer = Kit.UI("DailyQuests", quests.transform).transform;
        quests.QuestTitle = Kit.Text("QuestTitle", quests.transform);
        quests.QuestGoal = Kit.Text("QuestGoal", quests.transform);
        quests.QuestReward = Kit.Text("QuestReward", quests.transform);
        quests.QuestDescription = Kit.Text("QuestDescription", quests.transform);
        quests.FollowButton = Kit.Button("FollowButton", quests.transform, quests.ButtonFollowThisQuest).gameObject;
        Kit.Text("FollowText", quests.FollowButton.transform);
        Text[] followed = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            Transform row = Kit.UI("Followed" + i, quests.transform).transform;
            Kit.UI("DoneMark", Img("Check", row).transform);
            followed[i] = Kit.Text("FollowedText", row);
        }
        // questTexts is a non-public instance field, so it is set by reflection. GetField returns
        // null if no such field exists, and SetValue then throws.
        typeof(QuestManagerUI).GetField("questTexts", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(quests, followed);
        QuestButton questButton = Kit.UI<QuestButton>("QuestButton", templates);
        // The template gets its Button here, wired to its own SelectQuestButton.
        questButton.gameObject.AddComponent<Button>().onClick.AddListener(questButton.SelectQuestButton);
        questButton.Icon = Img("Icon", questButton.transform);
        questButton.Title = Kit.Text("Title", questButton.transform);
        questButton.Description = Kit.Text("Description", questButton.transform);
        quests.QuestButton_Prefab = questButton.gameObject;

        pets.container = Kit.UI("PetsList", bar.bars[3].transform).transform;
        PetUI_stats pet = Kit.UI<PetUI_stats>("PetUI", templates);
        Kit.None(pet, "creature");
        pet.icon = Img("Icon", pet.transform);
        pet.hp_bar = Img("HP", pet.transform);
        pet.mp_bar = Img("ST", pet.transform);
        pet.lvl = Kit.Text("Lvl", pet.transform);
        pets.PetUI_prefab = pet.gameObject;
    }

    // The inventory screen: the items tab (slots, equipment, details and their buttons, quick slots) and the stats tab.
    static void Inventory(GameManager gm, Transform canvas, Transform templates)
    {
        InventoryManager im = Kit.UI<InventoryManager>("Inventory", canvas);
        gm.Inventory = im;
        gm.InventoryGO = im.gameObject;
        InventoryTabs tabs = im.gameObject.AddComponent<InventoryTabs>();
        // Two tabs switched by index: 0 for items, 1 for stats.
        tabs.tabs = new[] { Kit.UI("TabItems", im.transform), Kit.UI("TabStats", im.transform) };
        Kit.Button("TabItemsButton", im.transform, () => tabs.ChangeTab(0));
        Kit.Button("TabStatsButton", im.transform, () => tabs.ChangeTab(1));
        Kit.Button("CloseInventory", im.transform, () => gm.ShowInventory(false));
        Transform items = tabs.tabs[0].transform, stats = tabs.tabs[1].transform;

        Transform scroll = Kit.UI<ScrollRect>("Scroll", items).transform;
        im.invSizeRect = Kit.UI<RectTransform>("Slots", scroll);
        im.VerticalBar = Kit.UI<Scrollbar>("VerticalBar", scroll);
        // 32 bag slots. slot is copied on each iteration so each lambda keeps its own index
        // instead of the loop variable's final value.
        im.inventoryMain = new Image[32];
        for (int i = 0; i < im.inventoryMain.Length; i++)
        {
            int slot = i;
            im.inventoryMain[i] = Kit.Button("Slot" + i, im.invSizeRect, () => im.OnSlotDown(slot)).image;
        }
        Text count = Kit.Text("ItemCount", templates);
        im.itemSlotCount = count.gameObject;
        im.equips = new Image[6];
        for (int i = 0; i < 6; i++)
        {
            int slot = i;
            im.equips[i] = Kit.Button("Equip" + i, items, () => im.OnEquipDown(slot)).image;
        }
        im.DefaultHeadIcon = Img("DefaultHead", items);
        im.DefaultBodyIcon = Img("DefaultBody", items);
        im.DefaultLeftHandIcon = Img("DefaultLeftHand", items);
        im.DefaultRightHandIcon = Img("DefaultRightHand", items);

        Transform details = Kit.UI("Details", items).transform;
        im.detImage = Img("DetImage", details);
        im.detTitle = Kit.Text("DetTitle", details);
        im.detClass = Kit.Text("DetClass", details);
        im.detStats1 = Kit.Text("DetStats1", details);
        im.detStats2 = Kit.Text("DetStats2", details);
        im.detStats3 = Kit.Text("DetStats3", details);
        im.detDetails = Kit.Text("DetDetails", details);
        im.butEquip = Labeled("ButEquip", details, im.EquipThisItemButton, "itemEquip", "Equip");
        im.butDrop = Labeled("ButDrop", details, im.DropItemButton, "itemDrop", "Drop");
        im.butSell = Labeled("ButSell", details, im.SellThisButton, "itemStats_sell", "Sell");
        im.butUse = Labeled("ButUse", details, im.UseItem, "itemUsable_use", "Use");
        im.butDestroy = Labeled("ButDestroy", details, im.DestroyWarningButton, "ui_itemDestroy", "Destroy");
        im.butDestroyAll = Labeled("ButDestroyAll", details, im.DestroyALL_WarningButton, "ui_itemDestroyAll", "Destroy all");
        im.usSlots = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            int slot = i;
            // Five buttons labelled 1 to 5 like the HUD's quick slots, each calling
            // SetUsableSlotButton with its index.
            im.usSlots[i] = Slot("SetSlot" + i, details, () => im.SetUsableSlotButton(slot), (i + 1).ToString());
        }
        im.DestroyWarning = Kit.UI("DestroyWarning", items);
        Kit.Text("DestroyWarningText", im.DestroyWarning.transform);
        Kit.Button("DestroyConfirm", im.DestroyWarning.transform, im.DestroyWarningConfirm);
        Kit.Button("DestroyCancel", im.DestroyWarning.transform, im.DestroyWarningCancel);
        gm.DefInventory = im.inventoryMain[0].gameObject;

        im.bar_HP = Img("Bar_HP", stats);
        im.bar_MP = Img("Bar_MP", stats);
        im.txt_HP = Kit.Text("Txt_HP", stats);
        im.txt_MP = Kit.Text("Txt_MP", stats);
        im.txt_Coins = Kit.Text("Txt_Coins", stats);
        im.txt_Gems = Kit.Text("Txt_Gems", stats);
    }

    // Pause (with the settings and the leave warning), help box, death screen, welcome panel.
    static void Panels(GameManager gm, Transform canvas)
    {
        gm.PauseGO = Kit.UI("Pause", canvas);
        Transform pause = gm.PauseGO.transform;
        gm.PauseMenuContainer = Kit.UI("PauseMenu", pause);
        Transform menu = gm.PauseMenuContainer.transform;
        gm.locationName = Kit.Text("LocationName", menu);
        gm.locationCleared = Kit.Text("LocationCleared", menu);
        gm.DefPause = Labeled("ContinueButton", menu, gm.Continue, "ui_continue", "Continue").gameObject;
        Labeled("PauseInventoryButton", menu, () => gm.ShowInventory(true), "ui_inventory", "Inventory");
        Labeled("SettingsButton", menu, () => gm.ShowSettings(true), "ui_settings", "Settings");
        Labeled("LeaveButton", menu, () => gm.ButtonLeaveWarning(true), "ui_leave", "Leave the dungeon");
        gm.LeaveWarning = Kit.Warning("LeaveWarning", pause, gm.ButtonLeave, () => gm.ButtonLeaveWarning(false));
        // The settings panel sits inside Pause, and Shared.GameSettings gets the GameManager only
        // after gm.settings and SettingsGO are set.
        gm.settings = Shared.Settings(pause);
        gm.SettingsGO = gm.settings.gameObject;
        Kit.Button("CloseSettings", gm.SettingsGO.transform, () => gm.ShowSettings(false));
        Shared.GameSettings(gm);

        gm.TextBox = Kit.UI("HelpBox", canvas);
        Kit.Text("HelpText", gm.TextBox.transform);
        Kit.Button("HelpClose", gm.TextBox.transform, gm.HelpClose);

        Animator death = Kit.UI<Animator>("DeathScreen", canvas);
        gm.DeathScreenAnim = death;
        Kit.Text("DeathTitle", death.transform);
        Img("DeathShade", death.transform);
        gm.locationNameDeath = Kit.Text("DeathLocation", death.transform);
        gm.deathResults = new Text[5];
        for (int i = 0; i < 5; i++)
            gm.deathResults[i] = Kit.Text("Result" + i, Kit.UI("DeathResult" + i, death.transform, typeof(Animator)).transform);
        // Leave on the death screen calls the same ButtonLeave that the pause menu's leave warning
        // confirms with.
        gm.ButLeave = Labeled("DeathLeave", death.transform, gm.ButtonLeave, "ui_leave", "Leave the dungeon");
        gm.ButRes = Labeled("DeathResurrect", death.transform, gm.ButtonResurrect, "ui_resurrect", "Resurrect");

        gm.HelloWorldGo = Kit.UI("HelloWorld", canvas);
        Kit.Text("HelloWorldText", gm.HelloWorldGo.transform);
        Kit.Button("HelloWorldClose", gm.HelloWorldGo.transform, gm.HelloWorldClose);
    }

    // DialogueSystem with its window: the node's text and the answer buttons.
    static void Dialogue(Transform canvas)
    {
        DialogueSystem ds = Kit.UI<DialogueSystem>("Dialogue", canvas);
        Kit.None(ds, "target");
        ds.dialogueWindow = Kit.UI("DialogueWindow", ds.transform);
        ds.dialogueText = Kit.Text("DialogueText", ds.dialogueWindow.transform);
        ds.answerTexts = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            int answer = i;
            // The answer buttons are added onto the Text objects themselves, passing indices 0 to
            // 2 to Answer.
            ds.answerTexts[i] = Kit.UI<Text>("Answer" + i, ds.dialogueWindow.transform);
            ds.answerTexts[i].gameObject.AddComponent<Button>().onClick.AddListener(() => ds.Answer(answer));
        }
        ds.dialogueWindow.SetActive(false);
    }

    // A bar under its own rect: the old value, the fill, the end marker and the value text.
    static Text Bar(string name, Transform parent, out Image fill, out Image old, out Image marker)
    {
        // Children are added back to front (old value, then fill, marker and text), and later
        // siblings draw over earlier ones in the UI.
        Transform bar = Kit.UI(name, parent, typeof(Image)).transform;
        old = Img(name + "_barOld", bar);
        fill = Img(name + "_bar", bar);
        marker = Img(name + "_barInd", bar);
        return Kit.Text(name + "_text", bar);
    }

    // A quick slot: the key text, the item icon, the count text and the selection frame (children 0-3).
    static Button Slot(string name, Transform parent, UnityAction onClick, string key)
    {
        Button b = Kit.Button(name, parent, onClick);
        Kit.Text("Key", b.transform, key);
        Img("Icon", b.transform);
        Kit.Text("Count", b.transform);
        Img("Select", b.transform);
        return b;
    }

    static Image Skill(string name, Transform parent, Action<bool> press)
    {
        Button b = Kit.Button(name, parent, () => { press(true); press(false); });
        return Img(name + "_icon", b.transform);
    }

    // A button whose label is a Text named by its localization key, with the English text the scene holds.
    static Button Labeled(string name, Transform parent, UnityAction onClick, string key, string text)
    {
        Button b = Kit.Button(name, parent, onClick);
        Kit.Text(key, b.transform, text);
        return b;
    }

    static Image Img(string name, Transform parent) => Kit.UI<Image>(name, parent);

    /// <summary>
    /// For hero "archer", i = 7 gives i / 3 = 2 and i % 3 = 1, so the sprite is named archer_spc1.
    /// </summary>
    static Sprite[] Icons(string hero) =>
        Enumerable.Range(0, 9).Select(i => new Sprite { name = hero + "_" + new[] { "spd", "str", "spc" }[i / 3] + i % 3 }).ToArray();

    /// <summary>
    /// Missing paths give null entries, since Resources.Load returns null for them.
    /// </summary>
    static GameObject[] Prefabs(params string[] paths) => paths.Select(p => Resources.Load<GameObject>(p)).ToArray();
}
