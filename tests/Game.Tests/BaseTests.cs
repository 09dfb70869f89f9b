/*
 * Drives the base scene through the World host and checks PlayerPrefs, UI texts and which objects
 * exist. Each test calls Enter, which starts the scene with prefs for a returning player plus its
 * own pairs and runs ten frames. The test then issues click, key and wait commands on objects
 * found by name, so renaming a scene object breaks these tests. Logged captures Debug output for
 * the commands it runs, and Until waits frame by frame for a scene change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs J7-J17: the `base` scene as player/ builds it.
public class BaseTests
{
    static BaseManager BM => UnityEngine.Object.FindObjectOfType<BaseManager>();

    /// <summary>
    /// Find gives null for a missing name, which Shown relies on, so reading the text of a missing
    /// object throws a NullReferenceException.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    static bool Shown(string name) => GameObject.Find(name) != null;

    static Button Building(string id) => GameObject.Find("Building_" + id).GetComponent<Button>();

    // Chooses the building, sees its price and buys it.
    static void Buy(string building, string price)
    {
        World.Run("click Building_" + building);
        Assert.Equal(price, Text("PriceText"));
        World.Run("click ButtonBuy");
    }

    // The base of a player back from the first run (invites answered), after its Start; these prefs on top.
    static void Enter(params object[] prefs)
    {
        // Later pairs repeat keys from these defaults, e.g. invite 0 over invite 1, so the tests
        // depend on World.Start letting the later value win.
        World.Start("base", new object[] { "bld_war", 1, "bld_base", 1, "tutorialCheck", 1, "invite", 1, "rate", 1 }.Concat(prefs).ToArray());
        World.Frames(10);
    }

    static void Until(string scene)
    {
        // At most 300 frames; if the change never came, the assert fails and names the scene
        // actually reached.
        for (int i = 0; i < 300 && World.Scene != scene; i++) World.Frames(1);
        Assert.Equal(scene, World.Scene);
    }

    // What the game logs while it runs the commands.
    static List<string> Logged(params string[] commands)
    {
        var log = new List<string>();
        Debug.Sink = log.Add;
        // finally restores Console output even when a command throws, so later tests still print.
        try { foreach (string c in commands) World.Run(c); }
        finally { Debug.Sink = Console.WriteLine; }
        return log;
    }

    [Fact]
    public void EnterLoadsBuildingsMoneyAndTodaysQuests()
    {
        Enter("money", 1234, "gems", 56, "curDeep", 4, "SeedJSON", "{}", "maxRaids", 6);

        Assert.True(Building("war").interactable);
        Assert.True(Building("arch").interactable);
        Assert.False(Building("wzrd").interactable);
        Assert.Equal("1,234", Text("CoinsText"));
        Assert.Equal("56", Text("GemsText"));
        Assert.Equal(1, PlayerPrefs.GetInt("curDeep"));
        Assert.False(PlayerPrefs.HasKey("SeedJSON"));
        // radiantToday holds the day's three quest ids joined by '*', and its third id must equal
        // questInList2.
        Assert.Equal(3, PlayerPrefs.GetString("radiantToday").Split('*').Length);
        Assert.Equal(PlayerPrefs.GetString("questInList2"), PlayerPrefs.GetString("radiantToday").Split('*')[2]);
        Assert.True(Shown("Quests"));
    }

    [Fact]
    public void InvitesFollowTheNumberOfRaids()
    {
        // maxRaids 8 with invite and rate at 0 shows only the rate window. At 12, with rate back
        // at its default 1, the invite window shows. At 15 the paid-edition offer shows unless
        // Ultimate is 1, which also hides its button.
        Enter("invite", 0, "rate", 0, "maxRaids", 8);
        Assert.True(Shown("InviteRateWindow"));
        Assert.False(Shown("InviteWindow"));

        Enter("invite", 0, "maxRaids", 12);
        Assert.True(Shown("InviteWindow"));

        Enter("maxRaids", 15);
        Assert.True(Shown("InviteUltimate"));
        Enter("maxRaids", 15, "Ultimate", 1);
        Assert.False(Shown("InviteUltimate"));
        Assert.False(Shown("ButtonUltimate"));
    }

    [Fact]
    public void UpgradeShowsThePriceAndTakesCoinsOrGems()
    {
        // Worked numbers: barracks level 1 costs 800 coins, so 1000 − 800 = 200 remain and bld_war
        // becomes 2; bers then costs 100 gems, so 120 − 100 = 20 remain.
        Enter("money", 1000, "gems", 120);
        World.Run("click Building_war");
        Assert.Equal("Barracks (1 lvl)", Text("BuildingName"));
        Assert.Equal("Trains warriors.", Text("BuildingDescription"));
        Assert.Equal("800 COINS", Text("PriceText"));

        World.Run("click ButtonBuy");
        Assert.Equal(200, PlayerPrefs.GetInt("money"));
        Assert.Equal(2, PlayerPrefs.GetInt("bld_war"));
        Assert.Equal("200", Text("CoinsText"));

        Buy("bers", "100 GEMS");
        Assert.Equal(20, PlayerPrefs.GetInt("gems"));
        Assert.Equal(1, PlayerPrefs.GetInt("bld_bers"));
    }

    [Fact]
    public void TooLittleMoneyBuysNothingAndThePaidEditionBuysGemBuildingsForCoins()
    {
        // 700 coins are below the 800 barracks price and 99 gems are below the 100 bers price, so
        // neither buy may go through and no pref changes.
        Enter("money", 700, "gems", 99);
        foreach (string building in new[] { "war", "bers" })
        {
            World.Run("click Building_" + building);
            // A disabled button shows up as this phrase in the reply World.Run returns; later
            // tests use the same check.
            Assert.Contains("not an interactable", World.Run("click ButtonBuy"));
        }
        Assert.Equal(700, PlayerPrefs.GetInt("money"));
        Assert.Equal(99, PlayerPrefs.GetInt("gems"));
        Assert.Equal(1, PlayerPrefs.GetInt("bld_war"));
        Assert.Equal(0, PlayerPrefs.GetInt("bld_bers"));

        // With Ultimate 1, bers is priced in coins at 500, so 700 − 500 = 200 remain even with no
        // gems.
        Enter("money", 700, "gems", 0, "Ultimate", 1);
        Buy("bers", "500 COINS");
        Assert.Equal(200, PlayerPrefs.GetInt("money"));
        Assert.Equal(1, PlayerPrefs.GetInt("bld_bers"));
    }

    [Fact]
    public void IdleGoldFliesInAsCoins()
    {
        Enter("money", 10);
        Assert.Equal("+400", Text("GoldText"));

        World.Run("click ButtonGold");
        // Collecting spawns BaseCoinsUpper objects. After 120 frames all of them must be gone, 10
        // + 400 = 410 coins credited, the hour stored and the button disabled.
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<BaseCoinsUpper>());
        World.Frames(120);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<BaseCoinsUpper>());
        Assert.Equal(410, PlayerPrefs.GetInt("money"));
        Assert.Equal("410", Text("CoinsText"));
        Assert.Equal(DateTime.Now.Hour, PlayerPrefs.GetInt("hour"));
        Assert.False(GameObject.Find("ButtonGold").GetComponent<Button>().interactable);
    }

    [Fact]
    public void IdleGoldCountsHoursAtTheGuildRateUpToEight()
    {
        DateTime now = DateTime.Now;
        // Pinning today's date with bld_base 2 gives 100 coins per hour: 3 hours show +300, and
        // the current hour shows 0 with the button disabled. Ten hours are capped at 8 × 100 =
        // 800, and a stored year one behind also shows +800.
        object[] today = { "year", now.Year, "month", now.Month, "day", now.Day, "bld_base", 2 };
        Enter(today.Concat(new object[] { "hour", now.Hour - 3 }).ToArray());
        Assert.Equal("+300", Text("GoldText"));

        Enter(today.Concat(new object[] { "hour", now.Hour }).ToArray());
        Assert.Equal("0", Text("GoldText"));
        Assert.Contains("not an interactable", World.Run("click ButtonGold"));

        Enter(today.Concat(new object[] { "hour", now.Hour - 10 }).ToArray());
        Assert.Equal("+800", Text("GoldText"));
        Enter("year", now.Year - 1, "bld_base", 2);
        Assert.Equal("+800", Text("GoldText"));
    }

    [Fact]
    public void FinishedDailyQuestPaysItsGemsAndLeavesTheList()
    {
        Enter("maxRaids", 6, "gems", 0);
        string[] ids = PlayerPrefs.GetString("radiantToday").Split('*');
        BM.CompleteQuests(false);
        World.Run("click ButtonQuests");

        World.Run("click GetReward");
        World.Frames(60);

        // The claimed quest pays 5 gems from 0 and leaves radiantToday as the other two ids, each
        // followed by '*'. The panel's buttons must then list the remaining quests' descriptions
        // in QuestManager's order.
        Assert.Equal(5, PlayerPrefs.GetInt("gems"));
        Assert.Equal(ids[1] + "*" + ids[2] + "*", PlayerPrefs.GetString("radiantToday"));
        List<Quest> left = UnityEngine.Object.FindObjectOfType<QuestManager>().GetRadiantQuestsList();
        Assert.Equal(left.Select(q => q.Description()), BM.QuestsContainer.GetComponentsInChildren<QuestBaseMenuButton>().Select(c => c.questDescription.text));
    }

    [Fact]
    public void QuestsStayForTheDayAndANewDayPaysTheFinishedOnes()
    {
        Enter("maxRaids", 6, "gems", 0);
        string today = PlayerPrefs.GetString("radiantToday");
        // A radiantQuest_DAY equal to today's DayOfYear keeps the stored list unchanged.
        Enter("maxRaids", 6, "radiantToday", today, "radiantQuest_DAY", DateTime.Now.DayOfYear);
        Assert.Equal(today, PlayerPrefs.GetString("radiantToday"));

        Quest first = UnityEngine.Object.FindObjectOfType<QuestManager>().GetRadiantQuestsList()[0];
        // Here the stored day is yesterday and the first quest's _value pref already meets its
        // conditionValue, so entering must pay its rewardValue in gems and drop its id from the
        // list.
        Enter("maxRaids", 6, "gems", 0, "radiantToday", today, first.questID + "_value", first.conditionValue, "radiantQuest_DAY", DateTime.Now.DayOfYear - 1);
        World.Frames(60);
        Assert.Equal(first.rewardValue, PlayerPrefs.GetInt("gems"));
        Assert.DoesNotContain(first.questID, PlayerPrefs.GetString("radiantToday"));
    }

    [Fact]
    public void LocalSaveAndLoadBringProgressBack()
    {
        Enter("money", 700, "bld_arch", 2);
        World.Run("click ButtonSettings");
        World.Run("click ButtonLocalSave");
        Assert.Equal("Saved.", Text("cloudSave_SaveComplete"));
        World.Run("click ButtonSaveClose");
        PlayerPrefs.SetInt("money", 5);
        PlayerPrefs.DeleteKey("bld_arch");

        World.Run("click ButtonLocalLoad");
        // The warning gives the save's day/month as DateTime.Now.Day and Month print them, with no
        // leading zeros.
        Assert.StartsWith("Load the save from " + DateTime.Now.Day + "/" + DateTime.Now.Month, Text("LoadGameWarningText"));
        World.Run("click ButtonLoadConfirm");
        // Confirming goes through mainMenu and then back to base; each Until allows up to 300
        // frames.
        Until("mainMenu");
        Until("base");
        Assert.Equal(700, PlayerPrefs.GetInt("money"));
        Assert.Equal(2, PlayerPrefs.GetInt("bld_arch"));
    }

    [Fact]
    public void CloudIsRefusedWithoutSignInAndNoLocalSaveIsReported()
    {
        Enter("Autosave", 0);
        World.Run("click ButtonSettings");
        World.Run("click ButtonLocalLoad");
        Assert.Equal("No save was found.", Text("cloudSave_LoadNotFound"));
        World.Run("click ButtonNotFoundClose");

        World.Run("click ButtonCloudSave");
        // Cloud save fails without sign-in; "wait 7" gives it time before its result text is read,
        // and no LockScreen may stay shown afterwards.
        World.Run("wait 7");
        Assert.Equal("Could not save.", Text("cloudSave_SaveComplete"));
        World.Run("click ButtonSaveClose");
        World.Run("click ButtonCloudLoad");
        Assert.Equal("Could not load the save.", Text("cloudSave_LoadNotFound"));
        Assert.False(Shown("LockScreen"));

        World.Run("click ButtonNotFoundClose");
        World.Run("click ButtonLocalSave");
        World.Run("click ButtonLocalLoad");
        Assert.True(GameObject.Find("ButtonLoadConfirm").GetComponent<Button>().interactable);
    }

    [Fact]
    public void ResetDeletesAllProgressAndGoesToTheMainMenu()
    {
        Enter("money", 900);
        World.Run("click ButtonSettings");
        World.Run("click ButtonResetProgress");
        Assert.True(Shown("ResetWarning"));
        World.Run("click ButtonResetAll");

        Assert.False(PlayerPrefs.HasKey("money"));
        Assert.False(PlayerPrefs.HasKey("bld_war"));
        Until("mainMenu");
    }

    [Fact]
    public void CommunityPaysOnceAndLinksAreLogged()
    {
        Enter("invite", 0, "rate", 0, "gems", 0);
        // Opening a link appears in the log as an OpenURL line. The first community visit pays 25
        // gems and sets invite to -1; the second link leaves gems at 25, and rating later sets
        // rate to -1.
        Assert.Contains("OpenURL https://www.facebook.com/example-game", Logged("click ButtonComunity", "click ButtonInviteContinue"));
        Assert.Equal(25, PlayerPrefs.GetInt("gems"));
        Assert.Equal(-1, PlayerPrefs.GetInt("invite"));
        Assert.Contains("OpenURL https://vk.com/example_game", Logged("click ButtonComunity", "click ButtonComunity1"));
        Assert.Equal(25, PlayerPrefs.GetInt("gems"));

        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.game", Logged("click ButtonRate", "click ButtonRateContinue"));
        Assert.Equal(-1, PlayerPrefs.GetInt("rate"));
        World.Run("click ButtonUltimate");
        Assert.True(Shown("InviteUltimate"));
        World.Run("click ButtonUltimateClose");
        Assert.False(Shown("InviteUltimate"));
    }

    [Fact]
    public void ExitSavesThePrefsAndQuits()
    {
        // With Autosave 1, exiting tries a cloud save, which logs an AuthenticationError here,
        // then writes prefs.json under persistentDataPath and requests quitting; spaces are
        // stripped before the check so JSON spacing does not matter.
        Enter("money", 321, "Autosave", 1);
        World.Run("key Escape");
        Assert.True(Shown("ExitWindow"));
        Assert.Contains("Cloud save: AuthenticationError", Logged("click ButtonExitConfirm"));

        Assert.True(Engine.QuitRequested);
        Assert.Contains("\"money\":321", File.ReadAllText(Path.Combine(Application.persistentDataPath, "prefs.json")).Replace(" ", ""));
    }

    [Fact]
    public void HeaderShowsMoneyAndChangesGoldToGems()
    {
        Enter("money", 2500, "gems", 10);
        // 2500 coins and 10 gems become 500 and 35: 2000 coins buy 25 gems.
        World.Run("click ButtonGoldToGems");
        Assert.Equal("500", Text("CoinsText"));
        Assert.Equal("35", Text("GemsText"));

        World.Run("click ButtonSpecial");
        World.Run("click ButtonSpecial");
        Assert.Equal("MAIN", Text("SpecialNavText"));
        World.Run("click ButtonHideHeader");
        Assert.True(GameObject.Find("Header").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hide"));
    }

    [Fact]
    public void FirstBuildTutorialPausesPagesOnceAfterTheFirstMoney()
    {
        Enter("money", 600);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("not an interactable", World.Run("click TutorialText"));
        Assert.Equal(0, PlayerPrefs.GetInt("FirstBuild"));

        // FirstMoneyTime 1 pauses time (timeScale 0), sets FirstBuild to 1 and shows the first
        // page; one click moves to the next page, and the last click resumes time at 1.
        Enter("money", 600, "FirstMoneyTime", 1);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1, PlayerPrefs.GetInt("FirstBuild"));
        Assert.StartsWith("Gold piles up", Text("TutorialText"));
        World.Run("click TutorialText");
        World.Frames(10);
        Assert.StartsWith("Choose a building", Text("TutorialText"));
        World.Run("click TutorialText");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void KeysDoWhatTheButtonsDo()
    {
        Enter("money", 700);
        // L collects the gold, giving 700 + 400 = 1100 after 120 frames. JoystickButton2 then buys
        // the chosen base upgrade: 1100 − 1000 = 100 coins and bld_base 2.
        World.Run("key L");
        World.Frames(120);
        Assert.Equal(1100, PlayerPrefs.GetInt("money"));
        World.Run("click Building_base");
        World.Run("key JoystickButton2");
        Assert.Equal(2, PlayerPrefs.GetInt("bld_base"));
        Assert.Equal(100, PlayerPrefs.GetInt("money"));

        // Escape opens the exit window, JoystickButton1 closes it, and G leads to the characters
        // scene.
        World.Run("key Escape");
        Assert.True(Shown("ExitWindow"));
        World.Run("key JoystickButton1");
        Assert.False(Shown("ExitWindow"));
        World.Run("key G");
        Until("characters");
    }
}
