/*
 * Drives the characters scene through World.Start, simulated clicks and key presses, then checks
 * PlayerPrefs, UI texts and component fields. Prefs are passed as alternating key and value
 * objects. Enter supplies a warrior building and the dismissed 1.20 notice, so most tests start on
 * a plain scene and add only the prefs they need. Click asserts the reply to each click, and Until
 * waits for a scene change, so a missing or disabled button or a stalled load fails the test at
 * the step that caused it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Jobs J18-J27: the `characters` scene as player/ builds it (hero and skill selection, the items and pets shop).
public class CharactersTests
{
    /// <summary>
    /// Looked up on every access, so after a test restarts the scene it returns the new scene's
    /// manager rather than a stale one.
    /// </summary>
    static ChoseCharsManager Chars => Object.FindObjectOfType<ChoseCharsManager>();

    /// <summary>
    /// GameObject.Find only sees active objects, so Text and Clickable throw a null reference on a
    /// hidden object, while Shown uses the same rule to report visibility.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    static bool Shown(string name) => GameObject.Find(name) != null;

    static bool Clickable(string name) => GameObject.Find(name).GetComponent<Button>().interactable;

    static int Pref(string key) => PlayerPrefs.GetInt(key);

    /// <summary>
    /// The kit size is the count of the ItemsDataBase items list, which grows on a buy and shrinks
    /// on a sell-back.
    /// </summary>
    static int Kit => Object.FindObjectOfType<ItemsDataBase>().items.Count;

    // The scene of a player past the 1.20 notice, warrior building at 3; these prefs on top.
    static void Enter(params object[] prefs)
    {
        World.Start("characters", new object[] { "bld_war", 3, "HelloWorldWarrior120", 1 }.Concat(prefs).ToArray());
    }

    static void Click(params string[] names)
    {
        // World.Run answers with several lines, and only the first is compared with "clicked "
        // plus the name, so a click on a hidden or non-interactable object stops the test right
        // there.
        foreach (string n in names) Assert.Equal("clicked " + n, World.Run("click " + n).Split('\n')[0]);
    }

    static void Until(string scene)
    {
        // Advances one frame at a time for at most 600 frames and stops as soon as the scene
        // matches; the assert then fails if the load took longer.
        for (int i = 0; i < 600 && World.Scene != scene; i++) World.Frames(1);
        Assert.Equal(scene, World.Scene);
    }

    [Fact]
    public void EnterHidesClassesWithoutBuildingAndLoadsSkillsPointsAndMoney()
    {
        // This test starts the scene directly rather than through Enter, so bld_arch is never set,
        // the archer stays hidden, and the notice still shows because HelloWorldWarrior120 is
        // absent.
        World.Start("characters", "bld_war", 1, "bld_wzrd", 2, "money", 1234, "gems", 56, "curPoints0", 3, "skill_spdAtck", 2);

        Assert.True(Shown("WARRIORButton") && Shown("WIZARDButton"));
        Assert.False(Shown("ARCHERButton"));
        Assert.Equal(2, GameObject.Find("spdAtck").GetComponent<Skill>().lvl);
        // A skill with no stored pref loads as level -1, while spdAtck takes its level 2 from
        // skill_spdAtck.
        Assert.Equal(-1, GameObject.Find("spdAtckStun").GetComponent<Skill>().lvl);
        Assert.Equal("3", Chars.warPoints.text);
        Assert.Equal("1,234", Text("CoinsText"));
        Assert.Equal("56", Text("GemsText"));
        Assert.True(Shown("HelloWorldWarrior120"));

        // Closing the notice changes the prefs: skill_spdAtck drops from 2 to 1 and curPoints0
        // rises from 3 to 5.
        Click("ButtonHelloWarriorOkay");
        Assert.False(Shown("HelloWorldWarrior120"));
        Assert.Equal(1, Pref("skill_spdAtck"));
        Assert.Equal(5, Pref("curPoints0"));
    }

    [Fact]
    public void SelectClassShowsItsSkillTreeSlotsAndPet()
    {
        // The pet slot for class 1 is pet1, holding dog1, so selecting the archer (curChar 1)
        // brings in the dog and the bow_short entry.
        Enter("bld_arch", 3, "bow_short", 130, "dog1", 1, "pet1", "dog1");

        Click("ARCHERButton");

        Assert.Equal(1, Pref("curChar"));
        Assert.True(Shown("SkillsARCHER"));
        Assert.False(Shown("SkillsWARRIOR"));
        Assert.Equal("30/40", Text("WeaponButton"));
        Assert.Equal("Dog", Object.FindObjectOfType<PetUI_controller>().Title.text);
    }

    [Fact]
    public void SkillLevelsAreBoughtForPointsAndTheBranchSkillSelected()
    {
        Enter("curPoints0", 5);

        // The first level's price shows as "(1 " on the buy button; two buys then take 1 and 2
        // points, so 5 - 1 - 2 = 2 are left, curPrice0 ends at 3 and the branch's skill becomes
        // the selected one.
        Click("strAtckRange");
        Assert.Contains("(1 ", Text("ButtonBuySkill"));
        Click("ButtonBuySkill", "ButtonBuySkill");

        Assert.Equal(2, Pref("skill_strAtckRange"));
        Assert.Equal(2, Pref("curPoints0"));
        Assert.Equal(3, Pref("curPrice0"));
        Assert.Equal(1, (int)Chars.warriorSkill_Strength);
    }

    [Fact]
    public void SkillIsNotBoughtLockedPastTheBuildingOrWithoutPoints()
    {
        // locked at building level 1, by click or by the confirm key
        Enter("bld_war", 1, "curPoints0", 5);
        // At building level 1 the skill is locked: the buy button stays hidden and the Return key
        // buys nothing either.
        Click("spdAtckStun");
        Assert.False(Shown("ButtonBuySkill"));
        World.Run("key Return");
        Assert.Equal(-1, GameObject.Find("spdAtckStun").GetComponent<Skill>().lvl);
        // GetInt is given a default of 1, so the check passes whether curPrice0 was never written
        // or still holds 1, but fails if a buy advanced it.
        Assert.Equal(1, PlayerPrefs.GetInt("curPrice0", 1));

        // capped by the building level
        Enter("bld_war", 2, "curPoints0", 9, "skill_spdAtckStun", 2);
        // With building level 2 and the skill already at 2, the cap is reached and the buy button
        // is hidden despite 9 points.
        Click("spdAtckStun");
        Assert.False(Shown("ButtonBuySkill"));
        World.Run("key Return");
        Assert.Equal(2, Pref("skill_spdAtckStun"));

        // too few points
        Enter("curPoints0", 1, "skill_spdAtckStun", 1);
        // Here the button is shown and the click goes through, but with one point neither the
        // skill level nor the points change.
        Click("spdAtckStun", "ButtonBuySkill");
        Assert.Equal(1, Pref("skill_spdAtckStun"));
        Assert.Equal(1, Pref("curPoints0"));
    }

    [Fact]
    public void PetStatsAreRaisedForPointsAndRefundedByOblivion()
    {
        Enter("curPoints0", 4, "lynx0", 1, "pet0", "lynx0", "potion_oblivion", 1, "gems", 100);

        // Two health raises and one damage raise use up all four points, and with none left every
        // raise button is off.
        Click("TabPets", "ButtonUpdHp", "ButtonUpdHp", "ButtonUpdDmg");
        Assert.Equal(2, Pref("lynx0_hp"));
        Assert.Equal(1, Pref("lynx0_dmg"));
        Assert.Equal(0, Pref("curPoints0"));
        Assert.Equal("4", Text("PetLvl"));
        Assert.False(Clickable("ButtonUpdHp") || Clickable("ButtonUpdDmg") || Clickable("ButtonUpdSpd"));

        // The confirmed buy of list item 4 takes 30 gems (100 to 70), clears both pet stats and
        // returns all four points to curPoints0.
        Click("TabUsables", "Slot0", "BuyButton(Clone)~4", "BuyWarningConfirm");
        Assert.Equal(0, Pref("lynx0_hp") + Pref("lynx0_dmg"));
        Assert.Equal(4, Pref("curPoints0"));
        Assert.Equal(70, Pref("gems"));
    }

    [Fact]
    public void EquipmentIsBoughtForGemsThenUnequippedAndEquipped()
    {
        Enter("gems", 100);

        Click("HeadButton");
        // With 100 gems the second head item is out of reach while the first, costing 30, can be
        // bought.
        Assert.False(Clickable("BuyButton(Clone)~1"));
        Click("BuyButton(Clone)~0", "BuyWarningConfirm");
        Assert.Equal(130, Pref("helmet_leather"));
        Assert.Equal(70, Pref("gems"));
        Assert.Equal("30/30", Text("HeadButton"));

        // Each click on the bought item flips the sign of the stored value, 130 to -30 and back to
        // 130, and spends no more gems.
        Click("HeadButton", "BuyButton(Clone)~0");
        Assert.Equal(-30, Pref("helmet_leather"));
        Click("HeadButton", "BuyButton(Clone)~0");
        Assert.Equal(130, Pref("helmet_leather"));
    }

    [Fact]
    public void UsablesAreBoughtIntoTheKitActAndAreSoldBack()
    {
        Enter("gems", 100, "potion_health", 3, "tome_experience", 1);

        // Buying list item 0 into kit slot 7 takes 10 gems (100 to 90), raises potion_health from
        // 3 to 4, grows the kit from 2 to 3 and closes the shop.
        Click("TabUsables", "Slot7", "BuyButton(Clone)~0", "BuyWarningConfirm");
        Assert.Equal(3, Kit);
        Assert.Equal(4, Pref("potion_health"));
        Assert.Equal(90, Pref("gems"));
        Assert.False(Shown("Shop"));

        // List item 3 costs 50 gems (90 to 40) and adds a point to curPoints0; unlike the potion,
        // the shop stays open afterwards.
        Click("Slot7", "BuyButton(Clone)~3", "BuyWarningConfirm");
        Assert.Equal(1, Pref("curPoints0"));
        Assert.Equal(40, Pref("gems"));
        Assert.True(Shown("Shop"));

        // Selling back kit slot 0 returns the potion's 10 gems (40 to 50) and lowers potion_health
        // to 3.
        Click("ButtonShopClose", "Slot0", "BuyWarningConfirm");
        Assert.Equal(2, Kit);
        Assert.Equal(3, Pref("potion_health"));
        Assert.Equal(50, Pref("gems"));
    }

    [Fact]
    public void FullKitOwnedPassiveOrNoPetBlockTheBuy()
    {
        // These prefs fill the kit to 8 entries, which blocks any further usable buy.
        Enter("gems", 1000, "potion_health", 8, "ring_gold", 2, "potion_oblivion", 1);
        Assert.Equal(8, Kit);

        // The passives tab is clicked twice; on both visits the owned passive at list item 0 stays
        // unbuyable.
        Click("TabPassives", "TabPassives");
        Assert.False(Clickable("BuyButton(Clone)~0"));
        Click("TabUsables");
        Assert.False(Clickable("BuyButton(Clone)~0"));
        Assert.False(Clickable("BuyButton(Clone)~4"));

        // selling back a slot whose number is a special usable's closes the list like any other
        Click("ButtonShopClose", "Slot3", "BuyWarningConfirm");
        Assert.Equal(7, Kit);
        // After the sell-back, focus goes to the usables tab, as it does for any other slot.
        Assert.Equal("TabUsables", EventSystem.current.currentSelectedGameObject.name);
    }

    [Fact]
    public void PetIsBoughtForGemsThenUnselectedAndSelected()
    {
        // dog0 at -1 marks a dog that is owned but not selected; buying lynx0 for 150 gems (200 to
        // 50) selects it into pet0.
        Enter("gems", 200, "dog0", -1);

        Click("TabPets", "ButtonPetsList", "BuyButton(Clone)~1", "BuyWarningConfirm");
        Assert.Equal(1, Pref("lynx0"));
        Assert.Equal("lynx0", PlayerPrefs.GetString("pet0"));
        Assert.Equal(50, Pref("gems"));

        // Clicking the selected pet again sets it to -1 and empties pet0 without refunding gems.
        Click("ButtonPetsList", "BuyButton(Clone)~1");
        Assert.Equal(-1, Pref("lynx0"));
        Assert.Equal("", PlayerPrefs.GetString("pet0"));

        // Selecting the lynx and then the dog leaves only the dog at 1 and in pet0, with the lynx
        // back at -1.
        Click("ButtonPetsList", "BuyButton(Clone)~1", "ButtonPetsList", "BuyButton(Clone)~0");
        Assert.Equal(1, Pref("dog0"));
        Assert.Equal(-1, Pref("lynx0"));
        Assert.Equal("dog0", PlayerPrefs.GetString("pet0"));
    }

    [Fact]
    public void GemsBuyGoldAndTheFullEditionGoldBuysGems()
    {
        Enter("gems", 150, "money", 20000, "Ultimate", 1);

        // 100 gems buy 15000 gold: 150 to 50 gems and 20000 to 35000 coins.
        Click("TabCrystals", "ButtonBuyGold", "BuyGoldWarningConfirm");
        Assert.Equal(50, Pref("gems"));
        Assert.Equal(35000, Pref("money"));

        // With Ultimate set, 15000 gold buy 80 gems back: 35000 to 20000 coins and 50 to 130 gems,
        // and both counters on screen follow.
        Click("ButtonBuyGemsByGold", "BuyGoldByGemsWarningConfirm");
        Assert.Equal(130, Pref("gems"));
        Assert.Equal(20000, Pref("money"));
        Assert.Equal("130", Text("GemsText"));
        Assert.Equal("20,000", Text("CoinsText"));
    }

    [Fact]
    public void ShopRefusesWhatThePlayerCannotPay()
    {
        // 99 gems cover a 30-gem helmet but not the 150-gem pet or the 100-gem gold pack, and
        // 14999 coins fall one short of the 15000 needed for gems.
        Enter("gems", 99, "money", 14999, "Ultimate", 1);
        Click("HeadButton");
        Assert.True(Clickable("BuyButton(Clone)~0"));
        Click("TabPets", "ButtonPetsList");
        Assert.False(Clickable("BuyButton(Clone)~0"));
        Click("TabCrystals");
        Assert.False(Clickable("ButtonBuyGold"));
        Assert.False(Clickable("ButtonBuyGemsByGold"));

        // Without Ultimate the gold-for-gems button is not shown at all, and 29 gems fall one
        // short of the helmet.
        Enter("gems", 29, "money", 20000);
        Click("HeadButton");
        Assert.False(Clickable("BuyButton(Clone)~0"));
        Click("TabCrystals");
        Assert.False(Shown("ButtonBuyGemsByGold"));
    }

    [Fact]
    public void GemPackGoesUnpaidAndNoVideoIsReady()
    {
        // This test goes through mainMenu and base into characters instead of World.Start, waiting
        // for the menu to move on to base before clicking Next.
        World.Start("mainMenu", "bld_war", 1, "bld_base", 1, "tutorialCheck", 1, "HelloWorldWarrior120", 1, "invite", 1, "rate", 1, "gems", 10);
        Until("base");
        World.Run("click ButtonNext");
        Until("characters");

        var log = new List<string>();
        // The game's log is redirected into a list only around the purchase click; the finally
        // restores console output even if a click assert fails.
        Debug.Sink = log.Add;
        try { Click("TabCrystals", "gems_pack_small"); }
        finally { Debug.Sink = System.Console.WriteLine; }
        Assert.Contains("IAP: purchase of gems_pack_small failed: PaymentDeclined", log);
        Assert.Equal(10, Pref("gems"));
        Assert.False(Clickable("ButtonRewardedVideo"));

        // Makes the next purchase succeed; the small pack then adds 300 gems (10 to 310) and sets
        // ads to -1.
        UnityEngine.Purchasing.StandardPurchasingModule.TestPaysNextPurchase = true;
        Click("gems_pack_small");
        Assert.Equal(310, Pref("gems"));
        Assert.Equal(-1, Pref("ads"));
        Assert.Equal("310", Text("GemsText"));
    }

    [Fact]
    public void LeavingSavesSkillsAndGoesToBaseOrWorld()
    {
        Enter("skill_strAtckRange", 1);
        // Leaving by Back saves the selected strength skill as curSkill0_str and returns to base.
        Click("strAtckRange", "ButtonSelectSkill", "ButtonBack");
        Until("base");
        Assert.Equal(1, Pref("curSkill0_str"));

        Enter("curChar", 0);
        // With curChar 0, Next leads to the world scene and keeps the chosen class.
        Click("ButtonNext");
        Until("world");
        Assert.Equal(0, Pref("curChar"));
    }
}
