/*
 * Drives the first scene and the loading scene through the test world. Each test seeds
 * PlayerPrefs, starts or resets the world, presses named UI objects with World.Run and steps
 * frames. It then checks the prefs, the persistent singletons and World.Scene. Shown, Message and
 * Until read the UI and wait for scene changes, and Boot seeds prefs and the paid flag by hand.
 * Order matters: prefs go in before the scene starts, and a language button is clicked before any
 * other menu button, because the menu waits on that choice.
 */
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs J1-J6: the first scene `mainMenu` as player/ builds it, and the loading scene.
public class MainMenuTests
{
    /// <summary>
    /// GameObject.Find returns only active objects, so a panel that is hidden by being deactivated
    /// counts as not shown here.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;

    /// <summary>
    /// Reads the first Text on the panel or its children. If the panel is inactive or absent, Find
    /// returns null and this throws instead of returning an empty text.
    /// </summary>
    static string Message(string panel) => GameObject.Find(panel).GetComponentInChildren<Text>().text;

    /// <summary>
    /// The code of the culture SmartLocalization has loaded, such as "ru-RU".
    /// </summary>
    static string Language => LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;

    static void Until(string scene)
    {
        // Polls one frame at a time for at most 300 frames, stopping as soon as the scene matches.
        // The assert after the loop turns a load that never arrives into a failure instead of a
        // hang.
        for (int i = 0; i < 300 && World.Scene != scene; i++) World.Frames(1);
        Assert.Equal(scene, World.Scene);
    }

    // The main menu with its MainMenuManager in the paid edition or not, before its Start.
    static void Boot(bool ultimate, params object[] prefs)
    {
        World.Reset();
        // The prefs come as flat key and value pairs, so the array must hold an even count. An int
        // value goes to SetInt and any other value is cast to string. For example, ("bld_war", 1,
        // "loc", "floor_crypt") sets the int bld_war to 1 and the string loc to "floor_crypt".
        for (int i = 0; i < prefs.Length; i += 2)
        {
            if (prefs[i + 1] is int n) PlayerPrefs.SetInt((string)prefs[i], n);
            else PlayerPrefs.SetString((string)prefs[i], (string)prefs[i + 1]);
        }
        Scenes.Start("mainMenu");
        // The flag is written between loading the scene and stepping any frame; the two frames
        // after it let the manager act on it.
        Object.FindObjectOfType<MainMenuManager>().ULTIMATE = ultimate;
        World.Frames(2);
    }

    [Fact]
    public void FirstBootMakesThePersistentObjectsAndAsksForTheLanguage()
    {
        // Although "lang" is seeded as 1 and the culture is already ru-RU, the first boot still
        // shows the language chooser.
        World.Start("mainMenu", "lang", 1);

        Assert.Equal(0, PlayerPrefs.GetInt("Ultimate"));
        Assert.Equal(1, PlayerPrefs.GetInt("1.20reset"));
        Assert.Equal(0.9f, PlayerPrefs.GetFloat("sound"));
        // Assert.Single fails if a persistent object was made twice, and returns the one instance
        // for the next check.
        MusicController music = Assert.Single(Object.FindObjectsOfType<MusicController>());
        Assert.Equal(MusicController.MUSIC_STATE.MAIN_MENU, music.MusicState);
        Assert.False(Assert.Single(Object.FindObjectsOfType<CameraController>()).enabled);
        Assert.Single(Object.FindObjectsOfType<SFXController>());
        Assert.Single(Object.FindObjectsOfType<AdManager>());
        Assert.Equal("ru-RU", Language);
        Assert.True(GameObject.Find("LangChange").GetComponent<Animator>().GetBool("Show"));
        Assert.True(Shown("LangButton_en"));
        Assert.False(Shown("LoadAsk"));
    }

    [Fact]
    public void LaterBootsKeepOneCameraAndRouteByProgress()
    {
        World.Start("mainMenu");
        // A round trip to the base and back runs the menu's boot a second time. The checks after
        // it show no duplicate persistent objects, and show that the saved sound of 0.2 is kept
        // rather than set to 0.9 as on a first boot.
        PlayerPrefs.SetFloat("sound", 0.2f);
        PlayerPrefs.SetInt("bld_war", 1);
        PlayerPrefs.SetInt("tutorialCheck", 1);
        Fading.LoadScene("mainMenu", false);
        Until("base");
        Fading.LoadScene("mainMenu", true, false);
        Until("mainMenu");
        World.Frames(1);

        Assert.Single(Object.FindObjectsOfType<MusicController>());
        Assert.Single(Object.FindObjectsOfType<AdManager>());
        Assert.Equal(MusicController.MUSIC_STATE.MAIN_MENU, MusicController.Instance.MusicState);
        Assert.Equal(0.2f, PlayerPrefs.GetFloat("sound"));
        // With bld_war and tutorialCheck both set, the menu moves on to the base without any
        // click.
        Until("base");

        // With progress but the tutorial never seen: straight to the tutorial floor.
        World.Start("mainMenu", "bld_war", 1);
        // tutorialCheck is set to 1 before the tutorial scene loads, so the tutorial is not
        // offered again on the next boot.
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialCheck"));
        Until("_tutorial_light");
    }

    [Fact]
    public void ChoosingALanguageSavesItAndAsksToLoad()
    {
        World.Start("mainMenu");

        World.Run("click LangButton_ru");

        // Choosing Russian stores lang 1 and Autosave 1. The load question comes back already
        // localized: it matches the cloudSave_AskOnLoad value and begins with the Russian text.
        Assert.Equal(1, PlayerPrefs.GetInt("lang"));
        Assert.Equal(1, PlayerPrefs.GetInt("Autosave"));
        Assert.Equal("ru-RU", Language);
        Assert.Equal(LanguageManager.Instance.GetTextValue("cloudSave_AskOnLoad"), Message("LoadAsk"));
        Assert.StartsWith("У вас", Message("LoadAsk"));
        World.Frames(1);
        // One more frame later the language buttons are gone and the scene has not changed.
        Assert.False(Shown("LangButton_ru"));
        Assert.Equal("mainMenu", World.Scene);
    }

    [Fact]
    public void NewGameWritesTheStartAndOpensTheTutorialThroughTheLoadingScreen()
    {
        World.Start("mainMenu");
        World.Run("click LangButton_en");
        // The sound is set to 0.2 first, so the 0.9 checked below shows that New Game writes its
        // own start value.
        PlayerPrefs.SetFloat("sound", 0.2f);

        World.Run("click ButtonNewGame");

        // The click switches at once to the loading scene. Until then waits for it to hand over to
        // the tutorial floor.
        Assert.Equal("loading", World.Scene);
        Assert.Equal(0, PlayerPrefs.GetInt("Autosave"));
        foreach (string key in new[] { "bld_war", "bld_base", "catacombs", "loadAds", "dirArrow", "HelloWorldWarrior120", "tutorialCheck" })
            Assert.Equal(1, PlayerPrefs.GetInt(key));
        Assert.Equal(50, PlayerPrefs.GetInt("gems"));
        // The stored year is one less than the current one, while the stored month is the current
        // one.
        Assert.Equal(System.DateTime.Now.Year - 1, PlayerPrefs.GetInt("year"));
        Assert.Equal(System.DateTime.Now.Month, PlayerPrefs.GetInt("month"));
        Assert.Equal(0.9f, PlayerPrefs.GetFloat("sound"));
        Until("_tutorial_light");
    }

    [Fact]
    public void ALocalSaveIsFoundShownAndLoaded()
    {
        World.Reset();
        PlayerPrefs.SetInt("bld_war", 4);
        PlayerPrefs.SetInt("guildLvl", 7);
        PlayerPrefs.SetInt("money", 1234);
        PlayerPrefs.SetString("radiantToday", "1:undead:10:5:7");
        PlayerPrefs.SetInt("1:undead:10:5:7_value", 6);
        ((SavingData)Resources.Load("Save")).CreateSave();
        // a key the game does not save (the paid edition) put into the file is not restored
        string file = System.IO.Path.Combine(Application.persistentDataPath, "save.json");
        // Both array openings are rewritten in step, so index 0 of intKeys ("Ultimate") lines up
        // with index 0 of intValues (1).
        System.IO.File.WriteAllText(file, System.IO.File.ReadAllText(file).Replace("\"intKeys\":[", "\"intKeys\":[\"Ultimate\",").Replace("\"intValues\":[", "\"intValues\":[1,"));
        // With every pref deleted, anything that reads back after the load can only have come from
        // save.json.
        PlayerPrefs.DeleteAll();
        Scenes.Start("mainMenu");
        World.Frames(2);
        World.Run("click LangButton_en");

        World.Run("click ButtonLoad");
        // Five frames give the save lookup time to finish before any panel is checked.
        World.Frames(5);

        System.DateTime now = System.DateTime.Now;
        // The date is built from the fields of DateTime.Now with no zero padding, for example
        // "5/3/2024".
        Assert.StartsWith("A save was found from " + now.Day + "/" + now.Month + "/" + now.Year, Message("LoadWarning"));
        Assert.Contains("(guild level: 7)", Message("LoadWarning"));
        Assert.False(Shown("LoadAsk"));
        World.Run("click ButtonLoadConfirm");
        Assert.Equal(4, PlayerPrefs.GetInt("bld_war"));
        Assert.Equal(1234, PlayerPrefs.GetInt("money"));
        // The progress key, made of the quest id plus "_value", is restored, so saved quest
        // progress comes back along with the plain keys.
        Assert.Equal(6, PlayerPrefs.GetInt("1:undead:10:5:7_value"));
        Assert.Equal(0, PlayerPrefs.GetInt("Ultimate"));
        Until("base");
    }

    [Fact]
    public void WithoutASaveTheLookupFailsAndNothingIsLoaded()
    {
        World.Start("mainMenu");
        World.Run("click LangButton_en");

        World.Run("click ButtonLoad");
        World.Frames(5);

        // With no save, only the failure panel shows and no pref is restored. A retry shows the
        // same panel again and stays in the menu.
        Assert.True(Shown("LoadAskFail"));
        Assert.False(Shown("LoadWarning"));
        Assert.False(Shown("LoadAsk"));
        Assert.False(PlayerPrefs.HasKey("bld_war"));
        World.Run("click ButtonRetry");
        World.Frames(5);
        Assert.True(Shown("LoadAskFail"));
        Assert.Equal("mainMenu", World.Scene);
    }

    [Fact]
    public void ASceneChangeShowsATipAndProgressOnTheLoadingScreen()
    {
        // Seeded progress sends the menu toward the base through the loading scene, which reads
        // its target from sceneName.
        World.Start("mainMenu", "bld_war", 1, "tutorialCheck", 1);

        Assert.Equal("base", PlayerPrefs.GetString("sceneName"));
        Assert.Equal("loading", World.Scene);
        string[] tips = { "tip_0", "tip_1", "tip_2" };
        // The tip shown must be the localized text of one of these three keys.
        Assert.Contains(GameObject.Find("Tip").GetComponent<Text>().text, tips.Select(LanguageManager.Instance.GetTextValue));
        World.Frames(10);
        float progress = GameObject.Find("ProgressBar").GetComponent<Image>().fillAmount;
        // After ten frames the bar has moved but the load is not done.
        Assert.InRange(progress, 0.01f, 0.8f);
        // The label is the fill amount as a truncated whole percent: 0.456 becomes "45%".
        Assert.Equal((int)(progress * 100) + "%", GameObject.Find("LoadingTextProgress").GetComponent<Text>().text);
        Until("base");
    }

    [Fact]
    public void TheTutorialPanelAndThePaidResumePromptLeadOn()
    {
        // With progress but no tutorialCheck, the tutorial panel is offered, and skipping it still
        // marks the tutorial as seen.
        World.Start("mainMenu", "bld_war", 1, "catacombsBoss", 1);
        Assert.True(Shown("LoadTutorial"));
        World.Run("click ButtonSkipTutorial");
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialCheck"));
        Until("base");

        // Starting the tutorial from the panel also clears Endless to 0.
        World.Start("mainMenu", "bld_war", 1, "cryptEndless", 1, "Endless", 1);
        World.Run("click ButtonStartTutorial");
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialCheck"));
        Assert.Equal(0, PlayerPrefs.GetInt("Endless"));
        Until("_tutorial_light");

        string seed = "{\"loc\":\"floor_crypt\",\"deep\":3,\"seed\":5}";
        // In the paid edition, a saved run (SeedJSON, loc, curDeep) brings up the resume prompt,
        // and confirming it reopens that floor at depth 3.
        Boot(true, "bld_war", 1, "tutorialCheck", 1, "SeedJSON", seed, "loc", "floor_crypt", "curDeep", 3);
        Assert.True(Shown("LoadDungWarn"));
        World.Run("click LoadDungConfirm");
        Until("floor_crypt");
        Assert.Equal(3, PlayerPrefs.GetInt("curDeep"));
    }

    [Fact]
    public void TheResumePromptIsOnlyForAPaidRunAndCancelGoesToTheBase()
    {
        string seed = "{\"loc\":\"floor_crypt\",\"deep\":3,\"seed\":5}";
        // In the free edition the same saved run gives no prompt, and the menu goes on to the
        // base.
        Boot(false, "bld_war", 1, "tutorialCheck", 1, "SeedJSON", seed, "loc", "floor_crypt", "curDeep", 3);
        Assert.False(Shown("LoadDungWarn"));
        Until("base");

        Boot(true, "bld_war", 1, "tutorialCheck", 1, "SeedJSON", seed, "loc", "floor_crypt", "curDeep", 3);
        World.Run("click LoadDungCancel");
        Assert.False(Shown("LoadDungWarn"));
        // Cancelling the resume prompt sets curDeep back to 1 before going to the base.
        Assert.Equal(1, PlayerPrefs.GetInt("curDeep"));
        Until("base");
    }
}
