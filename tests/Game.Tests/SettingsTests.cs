/*
 * Tests the settings panels by driving the world with command strings such as "click X", "set X
 * v", "drag X x y", "key K", "wait n" and "frames n". It checks the results through Prefs, which
 * turns keys into one "name=value" string so a single comparison covers many settings. Base brings
 * the game to the camp and Floor to a fresh catacombs floor, each with its settings panel open.
 * NextFloor reloads the floor scene to show that choices read back from prefs after a scene load.
 * Every test starts from a fresh world through World.Start.
 */
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs J50-J52: the settings panel (SettingsManager), the key binding, and the dungeon's own settings and button layout,
// in the scenes player/ builds.
public class SettingsTests
{
    /// <summary>
    /// The prefs the camp settings panel writes. The first test snapshots them before any change
    /// and compares them again after a reset, so a key left out here is not checked by that reset.
    /// </summary>
    static readonly string[] keys = { "vibration", "autoTarget", "dirArrow", "uiMobsC", "fps", "stick", "run", "sens", "arrows",
        "input", "uiHide", "set_fps", "set_fullscreen", "set_otherLight", "set_blur", "set_efPoisn", "set_efDmg", "set_popFloat",
        "CamSmooth", "camSmart", "camShake", "sound", "music" };

    /// <summary>
    /// Looked up on every use, so after NextFloor it returns the new floor's GameManager.
    /// </summary>
    static GameManager GM => Object.FindObjectOfType<GameManager>();

    /// <summary>
    /// Joins "key=value" for each name in the order given, separated by single spaces: Prefs("fps",
    /// "run") gives "fps=1 run=1".
    /// </summary>
    static string Prefs(params string[] names) => string.Join(" ", names.Select(k => k + "=" + PlayerPrefs.ValueText(k)));

    static bool Shown(string name) => GameObject.Find(name) != null;

    static void Run(params string[] commands)
    {
        // The commands run one after another, each finishing before the next.
        foreach (string c in commands) World.Run(c);
    }

    // The camp reached from the main menu (its first boot resets the settings), with the settings open.
    static void Base()
    {
        // Seeded progress makes the menu route on to the base. The 30 frames let the menu settle
        // before the language click releases it.
        World.Start("mainMenu", "bld_war", 1, "bld_base", 1, "tutorialCheck", 1, "invite", 1, "rate", 1);
        World.Frames(30);
        World.Run("click LangButton_en");
        // Waits at most 300 frames for the base, then ten more so its UI exists before Settings is
        // clicked.
        for (int i = 0; i < 300 && World.Scene != "base"; i++) World.Frames(1);
        World.Frames(10);
        World.Run("click ButtonSettings");
    }

    // The first floor of a new run, its pause and settings open, then these commands.
    static void Floor(params string[] commands)
    {
        // Starts straight in the floor scene with character 0. Sixty frames pass before the pause
        // button is pressed.
        World.Start("floor_catacombs", "curChar", 0, "bld_war", 1, "bld_base", 1, "catacombs", 1, "tutorialCheck", 1, "gems", 50);
        World.Frames(60);
        Run("click PauseButton", "click SettingsButton");
        Run(commands);
    }

    static void NextFloor()
    {
        // Loads the floor scene directly, without the loading scene, so its new objects must take
        // their state from the saved prefs.
        UnityEngine.SceneManagement.SceneManager.LoadScene("floor_catacombs");
        World.Frames(60);
    }

    [Fact]
    public void EachTabAppliesAndSavesItsChoiceAndTheResetRestoresTheDefaults()
    {
        Base();
        // The snapshot is taken after Base, whose first boot has already reset the settings, so it
        // holds the defaults.
        string defaults = Prefs(keys);
        // Choosing ARROWS and then GAMEPAD leaves input at 2 while the arrow size of 1.25 stays
        // saved.
        Run("set Language 1", "click Vibration", "click AutoTarget", "click DirArrow", "click CountMobs", "click CountFPS",
            "click Tab_input", "click StickFloat", "click StickRun", "set StickSens 5", "click InputType_ARROWS", "set ArrowsSize 1.25",
            "click InputType_GAMEPAD", "click HideUI",
            "click Tab_video", "set FrameRate 1", "click Fullscreen", "click OtherLight", "click Blur", "click EffectPoison",
            "click EffectDamage", "click PopupsFloat",
            "click Tab_camera", "set CamSpeed 0.5", "click CamSmart", "click CamShake",
            "click Tab_sound", "set VolumeSound 0.3", "set VolumeMusic 0.4");

        Assert.Equal("vibration=0 autoTarget=0 dirArrow=0 uiMobsC=0 fps=1 stick=0 run=1 sens=5 arrows=1.25 input=2 uiHide=1 set_fps=1 "
            + "set_fullscreen=0 set_otherLight=1 set_blur=1 set_efPoisn=0 set_efDmg=0 set_popFloat=0 CamSmooth=0.5 camSmart=0 camShake=0 "
            + "sound=0.3 music=0.4", Prefs(keys));
        Assert.Equal(1, PlayerPrefs.GetInt("lang"));
        Assert.Equal("ru-RU", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        // Frame-rate option 1 gives 60 fps; after the reset it gives 30, with the dropdown back at
        // index 0.
        Assert.Equal(60, Application.targetFrameRate);
        Assert.False(Screen.fullScreen);

        // The reset acts only through its warning, which needs a short wait to appear, and the
        // confirm closes the warning.
        Run("click Tab_main", "click ResetSettings", "wait 0.2", "click SettingsWarningConfirm");
        Assert.Equal(defaults, Prefs(keys));
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(0, SettingsManager.Instance.vid_fps.value);
        Assert.True(Screen.fullScreen);
        Assert.False(Shown("SettingsWarning"));
    }

    [Fact]
    public void KeyBindingWritesItsDefaultsRebindsAKeyThePauseAnswersToAndResets()
    {
        // Opening key binding writes default keys for Pause: P, and JoystickButton7 as its alt2
        // key.
        Floor("click Tab_input", "click InputType_GAMEPAD", "click KeyBindingButton");
        Assert.Equal((int)KeyCode.P, PlayerPrefs.GetInt("key_Pause"));
        Assert.Equal((int)KeyCode.JoystickButton7, PlayerPrefs.GetInt("key_alt2_Pause"));

        // Five frames pass after clicking the slot, and only then is F2 pressed, which becomes the
        // new key.
        Run("click Key_Pause", "frames 5", "key F2");
        Assert.Equal((int)KeyCode.F2, PlayerPrefs.GetInt("key_Pause"));
        Assert.Equal("F2", GameObject.Find("Key_Pause").GetComponentInChildren<Text>().text);
        // Once play resumes, the rebound F2 pauses the game.
        Run("click KeyBindingClose", "click CloseSettings", "click ContinueButton", "key F2");
        Assert.Equal(GameManager.ScreenStates.PAUSE, GM.screenState);

        Run("click SettingsButton", "click Tab_input", "click KeyBindingButton", "click KeyBindingReset", "wait 0.2", "click SettingsWarningConfirm");
        Assert.Equal((int)KeyCode.P, PlayerPrefs.GetInt("key_Pause"));
        Assert.Equal("P", GameObject.Find("Key_Pause").GetComponentInChildren<Text>().text);
        Run("click KeyBindingClose", "click CloseSettings", "click ContinueButton", "key F2");
        // After the reset F2 no longer pauses, but P does.
        Assert.Equal(GameManager.ScreenStates.GAME, GM.screenState);
        World.Run("key P");
        Assert.Equal(GameManager.ScreenStates.PAUSE, GM.screenState);
    }

    [Fact]
    public void DungeonSettingsAndMovedButtonsKeepTheirPrefsOnTheNextFloor()
    {
        // The dungeon panel has its own controls, which write keys such as sens2 and popup. The
        // drag takes place in layout mode, so Attack_Spd's place is stored as butt_Attack_Spd_x
        // and butt_Attack_Spd_y.
        Floor("click toggleShowFPS", "click togglePopups", "click toggleCamShake", "click SetTab_INPUT",
            "set sliderSensivity 5", "click togStickRun", "click StickSettingsButton", "drag Attack_Spd 900 300", "set skillsButtonsAlpha 0.5", "click StickSettingsDone");
        Assert.Equal("fps=1 popup=0 camShake=0 sens2=5 run=1 butt_Attack_Spd_x=900 butt_Attack_Spd_y=300 butSkillAlpha=0.5",
            Prefs("fps", "popup", "camShake", "sens2", "run", "butt_Attack_Spd_x", "butt_Attack_Spd_y", "butSkillAlpha"));

        NextFloor();
        Assert.Equal("fps=1 popup=0 camShake=0 sens2=5 run=1 butt_Attack_Spd_x=900 butt_Attack_Spd_y=300 butSkillAlpha=0.5",
            Prefs("fps", "popup", "camShake", "sens2", "run", "butt_Attack_Spd_x", "butt_Attack_Spd_y", "butSkillAlpha"));
        // The new floor puts the button at its saved place and applies the saved FPS choice.
        Assert.Equal(new Vector3(900, 300), GameObject.Find("Attack_Spd").transform.position);
        Assert.True(GM.showFPS);
    }

    [Fact]
    public void AResolutionLeftAloneRevertsAndOnlyAConfirmedOneIsSaved()
    {
        Base();
        // Option 3 switches to a 1920-wide screen at once and shows a keep-or-revert question.
        Run("click Tab_video", "set Resolution 3", "wait 0.2");
        Assert.StartsWith("Keep this resolution?", GameObject.Find("SettingsWarningText").GetComponent<Text>().text);
        Assert.Equal(1920, Screen.currentResolution.width);
        // Left without an answer, the choice reverts to 1280x800, the dropdown goes back to option
        // 2 and the saved prefs stay at 1280x800.
        World.Run("wait 11");
        Assert.False(Shown("SettingsWarning"));
        Assert.Equal((1280, 800), (Screen.currentResolution.width, Screen.currentResolution.height));
        Assert.Equal(2, SettingsManager.Instance.vid_resolutions.value);
        Assert.Equal("set_resX=1280 set_resY=800", Prefs("set_resX", "set_resY"));

        // A confirmed choice outlasts the same wait and is saved as 1280x720.
        Run("set Resolution 1", "wait 0.2", "click SettingsWarningConfirm", "wait 11");
        Assert.Equal((1280, 720), (Screen.currentResolution.width, Screen.currentResolution.height));
        Assert.Equal("set_resX=1280 set_resY=720", Prefs("set_resX", "set_resY"));

        // a reset left unconfirmed changes nothing
        Run("click Tab_main", "click Vibration", "click ResetSettings", "wait 0.2", "click SettingsWarningCancel");
        // The vibration toggle made before the reset still stands, and so does the saved
        // resolution.
        Assert.Equal("vibration=0 set_resY=720", Prefs("vibration", "set_resY"));
    }

    [Fact]
    public void ChoicesThatDependOnOthersFollowThem()
    {
        Base();
        // Turning Light off also forces OtherLight off and locks its toggle. Turning Popups off
        // does the same for PopupsFloat.
        Run("click Tab_video", "click OtherLight", "click Light");
        Assert.Equal("set_light=0 set_otherLight=0", Prefs("set_light", "set_otherLight"));
        Assert.False(SettingsManager.Instance.vid_otherLight.interactable);
        World.Run("click Popups");
        Assert.Equal("set_popups=0 set_popFloat=0", Prefs("set_popups", "set_popFloat"));
        Assert.False(SettingsManager.Instance.vid_popFloat.interactable);
        // In PC input HideUI locks the MinUI toggle, and the key-binding button is shown.
        Run("click Tab_input", "click InputType_PC", "click HideUI");
        Assert.False(SettingsManager.Instance.inp_toggleMinUI.interactable);
        Assert.True(Shown("KeyBindingButton"));

        // in the dungeon the gamepad layout hides the skill buttons, or shows the small ones
        Floor("click Tab_input", "click InputType_GAMEPAD", "click HideUI");
        Assert.False(GM.inputGO[2].activeSelf || GM.inputGO[3].activeSelf);
        // Turning HideUI back off and MinUI on shows inputGO[3] only, saved as uiHide 0 and uiMin
        // 1.
        Run("click HideUI", "click MinUI");
        Assert.True(GM.inputGO[3].activeSelf && !GM.inputGO[2].activeSelf);
        Assert.Equal("input=2 uiHide=0 uiMin=1", Prefs("input", "uiHide", "uiMin"));
    }

    [Fact]
    public void ButtonsMoveOnlyInTheLayoutModeWithinTheirAreaAndResetToTheirPlaces()
    {
        // a button with no saved place stands at its own place
        World.Start("floor_catacombs", "curChar", 0, "bld_war", 1);
        // With no saved place, Attack_Str stands at (1180, 240).
        Assert.Equal(new Vector3(1180, 240), GameObject.Find("Attack_Str").transform.position);

        Floor();
        // Outside layout mode the drag is ignored, and the saved x still reads 1180.
        World.Run("drag Attack_Str 700 500");
        Assert.Equal("butt_Attack_Str_x=1180", Prefs("butt_Attack_Str_x"));

        // In layout mode a drag to (100, 900) ends at (640, 800), held inside the button's area.
        Run("click Tab_input", "click StickPosSettings", "drag Attack_Str 100 900");
        Assert.Equal(GameManager.ScreenStates.INPUT_SETTINGS, GM.screenState);
        Assert.Equal("butt_Attack_Str_x=640 butt_Attack_Str_y=800", Prefs("butt_Attack_Str_x", "butt_Attack_Str_y"));
        // The layout reset undoes both the move and the size change: x is 1180, scale 1 and alpha
        // 0.8, and the button is back at its own place.
        Run("set skillsButtonsSize 1.5", "click StickSettingsReset");
        Assert.Equal("butt_Attack_Str_x=1180 butSkillScale=1 butSkillAlpha=0.8", Prefs("butt_Attack_Str_x", "butSkillScale", "butSkillAlpha"));
        Assert.Equal(new Vector3(1180, 240), GameObject.Find("Attack_Str").transform.position);
        // Done leaves layout mode and returns to the pause screen.
        World.Run("click StickSettingsDone");
        Assert.Equal(GameManager.ScreenStates.PAUSE, GM.screenState);
    }
}
