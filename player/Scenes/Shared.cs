// Parts that several scenes hold: the settings panel (SettingsManager), the key binding (KeyBinding, its screen), the daily
// quests' data (QuestManager).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds shared objects in code and writes each widget into the public field of its manager. The
/// helpers at the end attach listeners that drop the widget's new value and call a handler with no
/// argument.
/// </summary>
public static class Shared
{
    // The inspector's default keys in AllButtons order: keyboard, alternative (keyboard/mouse), gamepad.
    static readonly KeyCode[] keys =
    {
        KeyCode.Return, KeyCode.Escape, KeyCode.E, KeyCode.Q, KeyCode.F, KeyCode.Tab, KeyCode.J, KeyCode.K, KeyCode.L,
        KeyCode.LeftShift, KeyCode.P, KeyCode.I, KeyCode.T,
    };
    /// <summary>
    /// All three arrays have thirteen entries and KeyBinding reads them by the same index i.
    /// AllButtons may have at most thirteen names, or the lookup throws IndexOutOfRangeException,
    /// and a new button needs a key at the same position in each array.
    /// </summary>
    static readonly KeyCode[] alt =
    {
        KeyCode.Space, KeyCode.Backspace, KeyCode.X, KeyCode.Z, KeyCode.R, KeyCode.M, KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2,
        KeyCode.RightShift, KeyCode.G, KeyCode.B, KeyCode.Mouse3,
    };
    /// <summary>
    /// KeyCode.None leaves that button with no gamepad key, and JoystickButton1 sits at two
    /// positions, so one pad button is the default for two actions.
    /// </summary>
    static readonly KeyCode[] pad =
    {
        KeyCode.JoystickButton0, KeyCode.JoystickButton1, KeyCode.JoystickButton5, KeyCode.JoystickButton4, KeyCode.JoystickButton3,
        KeyCode.JoystickButton9, KeyCode.JoystickButton2, KeyCode.JoystickButton1, KeyCode.None, KeyCode.JoystickButton8,
        KeyCode.JoystickButton7, KeyCode.JoystickButton6, KeyCode.None,
    };

    // The settings panel with its tabs and widgets, under a canvas; each widget calls its handler as the scene wired it.
    // The panel starts active (its Awake sets SettingsManager.Instance); the scene adds its own close button.
    public static SettingsManager Settings(Transform canvas)
    {
        // SettingsManager sits on the panel's root, so sm.transform is the parent of the tab
        // buttons, their screens, the reset button, the warning and the key-binding screen.
        SettingsManager sm = Kit.UI<SettingsManager>("Settings", canvas);
        Transform panel = sm.transform;
        // Tabs follow the enum's declaration order, so button i, screen i and tab i line up. The
        // fixed indices 0 to 4 used below need at least five names in the matching order.
        string[] tabs = Enum.GetNames(typeof(SettingsManager.tabs));
        sm.tabs_buttons = new Image[tabs.Length];
        sm.tabs_objects = new GameObject[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            // The copy gives each lambda its own index; capturing i would give every button the
            // loop's final value, tabs.Length.
            int tab = i;
            sm.tabs_buttons[i] = Kit.Button("Tab_" + tabs[i], panel, () => sm.SelectTab(tab)).image;
            sm.tabs_objects[i] = Kit.UI("Screen_" + tabs[i], panel);
        }
        sm.def_settings = sm.tabs_buttons[0].gameObject;
        Kit.Button("ResetSettings", panel, sm.ResetAllSettings);

        Transform main = sm.tabs_objects[0].transform;
        // Options are added in this order, so value 0 is English and value 1 is Русский.
        sm.main_language = Dropdown("Language", main, sm.Main_OnChangeLang, "English", "Русский");
        sm.main_vibration = Toggle("Vibration", main, sm.Main_OnChangeVibration);
        sm.main_autoTarget = Toggle("AutoTarget", main, sm.Main_OnChangeAutotarget);
        sm.main_dirArrow = Toggle("DirArrow", main, sm.Main_OnChangeDirectionArrow);
        sm.main_countMobs = Toggle("CountMobs", main, sm.Main_OnChangeMonsterCounter);
        sm.main_countFPS = Toggle("CountFPS", main, sm.Main_OnChangeFPSCounter);

        // input: one button and one screen per input type (stick, arrows, gamepad, pc; pc shows the gamepad screen too)
        Transform input = sm.tabs_objects[1].transform;
        // The count is fixed at four rather than read from the enum; the cast to
        // GameManager.InputTypes only names the objects.
        sm.inp_types = new Button[4];
        sm.inp_typeScreens = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            int type = i;
            sm.inp_types[i] = Kit.Button("InputType_" + (GameManager.InputTypes)i, input, () => sm.Inp_SetInputType(type));
            sm.inp_typeScreens[i] = Kit.UI("InputScreen_" + (GameManager.InputTypes)i, input);
        }
        // Only screens 0, 1 and 2 get widgets here, and screen 3 stays empty.
        Transform stick = sm.inp_typeScreens[0].transform, gamepad = sm.inp_typeScreens[2].transform;
        sm.inp_stickFloat = Toggle("StickFloat", stick, sm.Inp_StickFloat);
        sm.inp_stickRun = Toggle("StickRun", stick, sm.Inp_StickRun);
        // Stick sensitivity runs from 1.5 to 7, the same range as the older panel's
        // sliderSensivity.
        sm.inp_stickSens = Slider("StickSens", stick, 1.5f, 7f, sm.Inp_StickSensivity);
        sm.inp_stickButSettings = Kit.Button("StickPosSettings", stick, sm.Inp_StickPosSettings).gameObject;
        sm.inp_arrowsSize = Slider("ArrowsSize", sm.inp_typeScreens[1].transform, 0.5f, 1.5f, sm.Inp_ArrowsSize);
        sm.inp_toggleHideUI = Toggle("HideUI", gamepad, sm.Inp_GamepadUI_hide);
        sm.inp_toggleMinUI = Toggle("MinUI", gamepad, sm.Inp_GamepadUI_min);
        sm.inp_keyBindingButton = Kit.Button("KeyBindingButton", gamepad, sm.Inp_ButKeyBinding).gameObject;

        Transform video = sm.tabs_objects[2].transform;
        // The dropdown below gets no options here; the five sizes reach the manager only as width
        // and height pairs, from 800x480 up to 2560x1440.
        sm.resolutions = new[] { new Vector2(800, 480), new Vector2(1280, 720), new Vector2(1280, 800), new Vector2(1920, 1080), new Vector2(2560, 1440) };
        sm.vid_resolutions = Dropdown("Resolution", video, sm.Vid_SetResolution);
        sm.vid_fps = Slider("FrameRate", video, 0, 3, sm.Vid_SetFPS);
        // With wholeNumbers on, the 0 to 3 slider snaps to four steps: 0, 1, 2 and 3.
        sm.vid_fps.wholeNumbers = true;
        sm.vid_fullscreen = Toggle("Fullscreen", video, sm.Vid_SetFullscreen);
        sm.vid_light = Toggle("Light", video, sm.Vid_SetLight);
        sm.vid_otherLight = Toggle("OtherLight", video, sm.Vid_SetOtherLight);
        sm.vid_blur = Toggle("Blur", video, sm.Vid_Blur);
        sm.vid_efPoisn = Toggle("EffectPoison", video, sm.Vid_EfPois);
        sm.vid_efDmg = Toggle("EffectDamage", video, sm.Vid_EfDmg);
        sm.vid_popups = Toggle("Popups", video, sm.Vid_Popups);
        sm.vid_popFloat = Toggle("PopupsFloat", video, sm.Vid_PopFloat);

        Transform cam = sm.tabs_objects[3].transform;
        // Camera speed runs from 0.2 to 1, so it never reaches zero.
        sm.cam_speed = Slider("CamSpeed", cam, 0.2f, 1, sm.Cam_OnChangeSpeed);
        sm.cam_offset = Toggle("CamSmart", cam, sm.Cam_FollowDirection);
        sm.cam_shake = Toggle("CamShake", cam, sm.Cam_Shake);

        Transform sound = sm.tabs_objects[4].transform;
        // Both volumes run from 0 to 1.
        sm.sound_volSound = Slider("VolumeSound", sound, 0, 1, sm.Sound_ChangeVolumeSound);
        sm.sound_volMusic = Slider("VolumeMusic", sound, 0, 1, sm.Sound_ChangeVolumeMusic);

        // the warning (resolution countdown, input reset, settings reset)
        sm.warningGo = Kit.UI("SettingsWarning", panel);
        // The warning text is created empty; confirm and cancel go to separate handlers, so each
        // of the three warning cases shares these two buttons.
        Kit.Text("SettingsWarningText", sm.warningGo.transform);
        Kit.Button("SettingsWarningConfirm", sm.warningGo.transform, sm.WarningConfirm);
        Kit.Button("SettingsWarningCancel", sm.warningGo.transform, sm.WarningClose);

        // the key-binding screen: one row per AllButtons, title and the three key buttons (children 1-3)
        sm.inp_keyBindingScreen = Kit.UI("KeyBindingScreen", panel);
        // The component goes on the screen created just above, so ui.transform is the screen and
        // the rows, scrollbar and its two buttons sit under it.
        KeyBinding_UI ui = sm.inp_keyBindingScreen.AddComponent<KeyBinding_UI>();
        ui.ContainerTransform = Kit.UI("KeyContainers", ui.transform).transform;
        ui.VerticalScroll = Kit.UI<Scrollbar>("KeysScroll", ui.transform);
        // One row per AllButtons value, in declaration order, each named after its value.
        foreach (AllButtons b in Enum.GetValues(typeof(AllButtons)))
        {
            KeyContainer kc = Kit.UI<KeyContainer>(b.ToString(), ui.ContainerTransform);
            kc.keyCode = b;
            kc.title = Kit.Text("Title", kc.transform);
            // The indices 0, 1 and 2 passed to SetNewKey follow the same order as the keys, alt
            // and pad defaults.
            kc.but1 = KeyButton("Key", kc, 0);
            kc.but2 = KeyButton("KeyAlt", kc, 1);
            kc.but3 = KeyButton("KeyAlt2", kc, 2);
            // The first row built also serves as KeyContainer_Prefab; later rows leave it as it
            // is, and with an empty AllButtons it stays null.
            if (ui.KeyContainer_Prefab == null) ui.KeyContainer_Prefab = kc.gameObject;
        }
        sm.inp_keyResetButton = Kit.Button("KeyBindingReset", ui.transform, sm.Inp_ResetBindingButton).gameObject;
        Kit.Button("KeyBindingClose", ui.transform, sm.Inp_CloseKeyBinding);
        return sm;
    }

    // The daily quests' data: the mobs the floors spawn are the ones to hunt.
    public static QuestManager Quests()
    {
        QuestManager qm = Kit.Obj<QuestManager>("QuestManager");
        // The mob list is read from FloorScenes.Mobs once, when the manager is built.
        qm.monsters = FloorScenes.Mobs;
        return qm;
    }

    // The KeyBinding object with its default keys.
    public static KeyBinding KeyBinding(Transform parent = null)
    {
        // With no parent, the object is created at the scene root.
        KeyBinding kb = Kit.Obj<KeyBinding>("KeyBinding", parent);
        string[] names = Enum.GetNames(typeof(AllButtons));
        for (int i = 0; i < names.Length; i++)
        {
            // Fields are found by name through reflection: for each AllButtons name N, KeyBinding
            // needs public fields N, Alt_N and Alt2_N, or GetField returns null and SetValue
            // throws NullReferenceException. For the name at index 0, N gets Return, Alt_N gets
            // Space and Alt2_N gets JoystickButton0.
            typeof(KeyBinding).GetField(names[i]).SetValue(kb, keys[i]);
            typeof(KeyBinding).GetField("Alt_" + names[i]).SetValue(kb, alt[i]);
            typeof(KeyBinding).GetField("Alt2_" + names[i]).SetValue(kb, pad[i]);
        }
        return kb;
    }

    // The GameManager's own settings (the older panel, tabs MAIN, INPUT, SOUND, widgets named after its fields; on the canvas,
    // as the settings panel's first load runs while the pause is hidden and colours the input buttons' labels), the vibration
    // and stick toggles of PlayerInputManager, and the edit mode of the skill buttons' layout: dragged (UI_move, places kept
    // in 1280x800 units, right half of the screen), resized and faded.
    public static void GameSettings(GameManager gm)
    {
        // The PlayerInputManager is taken from the GameManager's own object; its toggles and skill
        // icons are wired below alongside gm's fields.
        PlayerInputManager pim = gm.GetComponent<PlayerInputManager>();
        // The canvas is whatever holds PauseGO, so both the panel and the layout editor are
        // siblings of the pause object.
        Transform canvas = gm.PauseGO.transform.parent;
        Transform panel = Kit.UI("GameSettings", canvas).transform;
        string[] tabs = Enum.GetNames(typeof(GameManager.SettingsStates));
        gm.settinsScreens = new GameObject[tabs.Length];
        gm.settinsButtons = new Animator[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            int tab = i;
            // An Animator is added to each tab button, and settinsButtons holds those animators,
            // not the buttons.
            gm.settinsButtons[i] = Kit.Button("SetTab_" + tabs[i], panel, () => gm.ChangeSetState(tab)).gameObject.AddComponent<Animator>();
            gm.settinsScreens[i] = Kit.UI("SetScreen_" + tabs[i], panel);
        }

        Transform main = gm.settinsScreens[0].transform;
        // Only the buttons' images are kept; the index passed to ChangeLang is 0 for English and 1
        // for Russian.
        gm.ButENGLISH = Kit.Button("ButENGLISH", main, () => gm.ChangeLang(0)).image;
        gm.ButRUSSIAN = Kit.Button("ButRUSSIAN", main, () => gm.ChangeLang(1)).image;
        pim.togVibr = Toggle("togVibr", main, pim.OnChangeVibration);
        gm.toggleShowFPS = Toggle("toggleShowFPS", main, gm.ChangeFPS);
        gm.toggleFPS_limit = Toggle("toggleFPS_limit", main, gm.ChangeFPS_limit);
        gm.togglePopups = Toggle("togglePopups", main, gm.ChangePopups);
        gm.toggleFloats = Toggle("toggleFloats", main, gm.ChangeFloatValues);
        gm.toggleImEffects = Toggle("toggleImEffects", main, gm.ChangeImEffects);
        gm.toggleDirArrow = Toggle("toggleDirArrow", main, gm.ChangeDirArrow);
        gm.toggleAutoTarget = Toggle("toggleAutoTarget", main, gm.AutoTarget);
        gm.toggleTargetCursor = Toggle("toggleTargetCursor", main, gm.CursorTarget);
        gm.toggleMouseTarget = Toggle("toggleMouseTarget", main, gm.MouseTarget);
        gm.toggleCamOffset = Toggle("toggleCamOffset", main, gm.ChangeSmartCamera);
        gm.toggleCamShake = Toggle("toggleCamShake", main, gm.ChangeCameraShake);
        gm.sliderCamSmooth = Slider("sliderCamSmooth", main, 0, 1, gm.ChangeSmooth);
        // The scroll slider is the only one with a negative minimum, running from -0.35 to 0.6.
        gm.sliderCamScroll = Slider("sliderCamScroll", main, -0.35f, 0.6f, gm.ScrollSet);
        gm.brightnessSlider = Slider("brightnessSlider", main, 0, 2, gm.ChangeBrightness);

        // input: one screen per input type (stick, arrows, gamepad, pc) and its button, whose label (a child Text) the
        // code colours whenever the type is applied, so the buttons stay on the panel, out of the tabs' screens
        Transform input = gm.settinsScreens[1].transform;
        gm.inputTypesButtons = new Image[4];
        gm.inputTypesScreens = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            int type = i;
            string name = ((GameManager.InputTypes)i).ToString();
            gm.inputTypesButtons[i] = Kit.Button("inputType_" + name, panel, () => gm.ChangeInputType(type)).image;
            // The label is a child of its button, named after the input type, and created without
            // text.
            Kit.Text("inputTypeText_" + name, gm.inputTypesButtons[i].transform);
            gm.inputTypesScreens[i] = Kit.UI("inputScreen_" + name, input);
        }
        Transform stick = gm.inputTypesScreens[0].transform, gamepad = gm.inputTypesScreens[2].transform, pc = gm.inputTypesScreens[3].transform;
        pim.togStick = Toggle("togStick", stick, pim.OnChangeMoveVJ);
        pim.togStickRun = Toggle("togStickRun", stick, pim.OnChangeStickRun);
        gm.sliderSensivity = Slider("sliderSensivity", stick, 1.5f, 7f, gm.ChangeSensivity);
        Kit.Button("StickSettingsButton", stick, () => gm.StickSettings(true));
        gm.sliderArrowsSize = Slider("sliderArrowsSize", gm.inputTypesScreens[1].transform, 0.5f, 1.5f, gm.ChangeArrowsSize);
        // The gamepad toggles pass 0 and the pc toggles pass 1, so the same two handlers serve
        // both screens.
        gm.toggleHideUI = Toggle("toggleHideUI", gamepad, () => gm.GamepadUI_hide(0));
        gm.toggleMinUI = Toggle("toggleMinUI", gamepad, () => gm.GamepadUI_min(0));
        gm.toggleHideUI2 = Toggle("toggleHideUI2", pc, () => gm.GamepadUI_hide(1));
        gm.toggleMinUI2 = Toggle("toggleMinUI2", pc, () => gm.GamepadUI_min(1));

        // the layout edit mode, over the HUD while the pause is hidden; the full skill buttons move, their icons scale
        gm.stickSetComplete = Kit.UI("StickSettings", canvas);
        Transform edit = gm.stickSetComplete.transform;
        Kit.Button("StickSettingsDone", edit, () => gm.StickSettings(false));
        Kit.Button("StickSettingsReset", edit, gm.StickSettingsReset);
        // Size and alpha share ButtonsSkillsChange, so moving either slider runs the same handler.
        gm.skillsButtonsSize = Slider("skillsButtonsSize", edit, 0.5f, 1.5f, gm.ButtonsSkillsChange);
        gm.skillsButtonsAlpha = Slider("skillsButtonsAlpha", edit, 0.2f, 1, gm.ButtonsSkillsChange);
        gm.skillsButtonsSizeText = Kit.Text("skillsButtonsSizeText", edit);
        gm.skillsButtonsAlphaText = Kit.Text("skillsButtonsAlphaText", edit);
        // The icons come from PlayerInputManager in this order, and the places below follow the
        // same order.
        gm.skillsButtonsIcons = new[] { pim.SpeedAttack, pim.StrengthAttack, pim.SpecialAttack };
        gm.skillsButtons = new Image[3];
        Vector2[] places = { new Vector2(1060, 140), new Vector2(1180, 240), new Vector2(1180, 100) };
        for (int i = 0; i < 3; i++)
        {
            // Each icon's parent must carry an Image; without one GetComponent returns null and
            // the next line throws.
            gm.skillsButtons[i] = gm.skillsButtonsIcons[i].transform.parent.GetComponent<Image>();
            UI_move move = gm.skillsButtons[i].gameObject.AddComponent<UI_move>();
            // Ids are built from the buttons' names, so two buttons with the same name would share
            // one id.
            move.id = "butt_" + gm.skillsButtons[i].name;
            // Each default place lies inside the clamp: (1060, 140) has x between 640 and 1280 and
            // y between 0 and 800.
            move.defaultPosition = places[i];
            move.clampPositionMin = new Vector2(640, 0);
            move.clampPositionMax = new Vector2(1280, 800);
        }
    }

    static Button KeyButton(string name, KeyContainer kc, int index)
    {
        // A row for value V gets buttons named Key_V, KeyAlt_V and KeyAlt2_V, each with an empty
        // label.
        Button b = Kit.Button(name + "_" + kc.keyCode, kc.transform, () => kc.SetNewKey(index));
        Kit.Text(name + "Text", b.transform);
        return b;
    }

    static Toggle Toggle(string name, Transform parent, UnityAction changed)
    {
        Toggle t = Kit.UI<Toggle>(name, parent);
        // The bool is discarded, so the handler is called with no argument whether the toggle
        // turned on or off.
        t.onValueChanged.AddListener(on => changed());
        return t;
    }

    static Slider Slider(string name, Transform parent, float min, float max, UnityAction changed)
    {
        Slider s = Kit.UI<Slider>(name, parent);
        // Only the range is set; the slider's starting value is left as it is.
        s.minValue = min;
        s.maxValue = max;
        s.onValueChanged.AddListener(v => changed());
        return s;
    }

    static Dropdown Dropdown(string name, Transform parent, UnityAction changed, params string[] options)
    {
        Dropdown d = Kit.UI<Dropdown>(name, parent);
        // Options are appended to whatever list the dropdown already holds, in the order given.
        foreach (string o in options) d.options.Add(new Dropdown.OptionData(o));
        d.onValueChanged.AddListener(v => changed());
        return d;
    }
}
