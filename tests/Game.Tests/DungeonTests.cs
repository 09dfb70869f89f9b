/*
 * Plays the hero's side of dungeon floors through the shared World helpers (Floor, Hero, GM, Text,
 * brought in with using static), sending clicks, keys, axis values and waits, and checks
 * inventory, HP, prefs, scenes and UI. Put, Found and StepTo place prefabs, hand the hero items
 * and move it directly, so each test reaches the state it needs without playing its way there.
 * Several tests start a second floor partway through, and each Floor call begins again from the
 * prefs it is given.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static World;

// The hero's side of a floor: inventory, quick slots, traps, use-objects, pets, death, leaving, pause, right bar, locations.
public class DungeonTests
{
    // twice: a blow that would kill spares the hero once in a while (the "alive miracle")
    static void Kill(Creature c)
    {
        c.SetDamage(1000);
        c.SetDamage(1000);
    }

    /// <summary>
    /// Loads the prefab from Resources by path and instantiates it at the given point with no
    /// rotation.
    /// </summary>
    static GameObject Put(string prefab, Vector3 at) => Object.Instantiate(Resources.Load<GameObject>(prefab), at, Quaternion.identity);

    /// <summary>
    /// Adds the item straight to the hero's inventory, as if it had just been picked up.
    /// </summary>
    static void Found(string item) => Hero.AddItem(Resources.Load<SO_Item>("Items/" + item), null, false);

    static void Until(string scene)
    {
        // Waits at most 300 frames, half of the characters tests' limit.
        for (int i = 0; i < 300 && World.Scene != scene; i++) World.Frames(1);
        Assert.Equal(scene, World.Scene);
    }

    static void StepTo(float x, float y)
    {
        // The hero is moved directly, then given two frames to react to its new position before
        // the caller clicks.
        Hero.transform.position = new Vector3(x, y);
        World.Frames(2);
    }

    // J39
    [Fact]
    public void InventoryEquipsUsesDropsAndDestroysItems()
    {
        Floor("floor_catacombs", "potion_health", 3);
        Found("armor_leather");
        Found("sword_long");
        Character hero = Hero;
        hero.HP_cur = 5;

        World.Run("click InventoryButton");
        Assert.Equal(0f, Time.timeScale);
        // Slot 0 holds the potion, so the first found item, the leather armour, sits in slot 1.
        World.Run("click Slot1");
        Assert.Equal("Leather armour", Text("DetTitle"));
        World.Run("click ButEquip");
        Assert.Equal("armor_leather", hero.Body.Name);
        Assert.Equal(3, hero.ArmorDefence);

        World.Run("click Slot0");
        World.Run("click ButUse");
        Assert.Equal(35, hero.HP_cur);
        Assert.Equal(1, ((SO_ItemUsable)hero.inventory[0]).count);

        // Once the armour is equipped it leaves the bag, the sword moves up into slot 1, and
        // dropping it leaves only the potion.
        World.Run("click Slot1");
        World.Run("click ButDrop");
        Assert.Single(hero.inventory);
        Assert.NotNull(GameObject.Find("sword_long_drop"));

        World.Run("click Slot0");
        World.Run("click ButUse");
        Assert.Empty(hero.inventory);
        // Equip4 is the body slot showing the leather armour; destroying it clears Body and takes
        // ArmorDefence back to 0.
        World.Run("click Equip4");
        World.Run("click ButDestroy");
        World.Run("click DestroyConfirm");
        Assert.Null(hero.Body);
        Assert.Equal(0, hero.ArmorDefence);

        // a berserker's shield goes back to the bag, taken off or pushed out by a second axe
        Floor("floor_catacombs", "curChar", 4, "axe_hand", 101);
        Found("shield_wood");
        Found("axe_battle");
        World.Run("click InventoryButton");
        World.Run("click Slot0");
        World.Run("click ButEquip");
        // Taking the shield off again puts it back in the bag after the axe.
        World.Run("click Equip3");
        World.Run("click ButEquip");
        Assert.Equal(new[] { "axe_battle", "shield_wood" }, Hero.inventory.Select(i => i.Name));
        World.Run("click Slot1");
        World.Run("click ButEquip");
        // Equipping the second axe takes the shield slot and pushes the shield back into the bag.
        World.Run("click Slot0");
        World.Run("click ButEquip");
        Assert.Equal("shield_wood", Hero.inventory.Single().Name);
        Assert.Equal("axe_battle", Hero.Shield.Name);
    }

    [Fact]
    public void UnequippingIntoAFullInventoryDropsTheItemAndSellingNeedsTheTrader()
    {
        Floor("floor_catacombs", "helmet_leather", 101, "bld_trader", 3);
        Character hero = Hero;
        // Found is called invSize times to fill the bag completely before the helmet is taken off.
        for (int i = 0; i < (int)hero.invSize; i++) Found("sword_short");
        World.Run("click InventoryButton");
        World.Run("click Slot0");
        // The sell button is inactive without a trader nearby, so the click reply starts with "no
        // active object".
        Assert.StartsWith("no active object", World.Run("click ButSell"));
        World.Run("click Equip1");
        World.Run("click ButEquip");
        Assert.Null(hero.Head);
        Assert.Equal((int)hero.invSize, hero.inventory.Count);
        Assert.NotNull(GameObject.Find("helmet_leather_drop"));
    }

    // J40
    [Fact]
    public void QuickSlotKeyUsesThePotionCountsDownAndEmptiesTheSlot()
    {
        // bld_pockets 2 gives two quick slots; the potion takes the first and the second stays
        // empty.
        Floor("floor_catacombs", "potion_health", 3, "bld_pockets", 2, "input", 3);
        Character hero = Hero;
        hero.HP_cur = 1;
        // Alpha1 uses quick slot 0: HP goes from 1 to 31, the slot shows 1 left and potion_health
        // drops from 3 to 2.
        World.Run("key Alpha1");
        Assert.Equal(31, hero.HP_cur, 0);
        Assert.Equal("1", GameObject.Find("UsableSlot0").transform.GetChild(2).GetComponent<Text>().text);
        Assert.Equal(2, PlayerPrefs.GetInt("potion_health"));

        hero.HP_cur = 1;
        // Alpha2 presses the empty second slot, so HP stays at 1.
        World.Run("key Alpha2");
        Assert.Equal(1, hero.HP_cur, 0);
        World.Run("key Alpha1");
        // The last potion used empties both the quick slot and the bag.
        Assert.Null(hero.usables[0]);
        Assert.Empty(hero.inventory);
    }

    // J41
    [Fact]
    public void ContainerBreaksIntoLootAndTrapsHurtOrPoisonTheHero()
    {
        Floor("floor_catacombs");
        // The container with hp 2 is chosen so two hits of 1 break it.
        Container box = Object.FindObjectsOfType<Container>().First(c => c.hp == 2);
        int drops = Object.FindObjectsOfType<ItemDrop>().Length;
        box.SetDamage(1);
        box.SetDamage(1);
        World.Frames(10);
        Assert.True(box == null);
        Assert.True(Object.FindObjectsOfType<ItemDrop>().Length > drops);

        // a cheap container without coins fills up and breaks into its loot too
        Container chest = Put("Containers/box", Hero.transform.position + new Vector3(0, 3)).GetComponent<Container>();
        chest.coinsDrop.Clear();
        chest.maxTrashDrop = 0;
        chest.price = 2;
        drops = Object.FindObjectsOfType<ItemDrop>().Length;
        World.Frames(1);
        Assert.Equal(drops, Object.FindObjectsOfType<ItemDrop>().Length); // the loot it turns down is not left lying about
        chest.SetDamage(1);
        chest.SetDamage(1);
        World.Frames(10);
        Assert.True(chest == null);

        Character hero = Hero;
        // Spikes placed at the hero's feet hurt within two frames; an altar there heals it back
        // above 20 over 60 frames.
        Put("Traps/spikes", hero.transform.position);
        World.Frames(2);
        Assert.True(hero.HP_cur < hero.HP_max);
        hero.HP_cur = 20;
        Put("Altars/health", hero.transform.position);
        World.Frames(60);
        Assert.True(hero.HP_cur > 20);
        Put("Traps/poison", hero.transform.position);
        World.Frames(120);
        Assert.True(hero.BuffsContainsType(DebuffTypes.Poison));
    }

    [Fact]
    public void PoisonScreenEffectFollowsItsSetting()
    {
        foreach (int on in new[] { 1, 0 })
        {
            // set_efPoisn decides whether the poison screen effect switches on; the test runs once
            // with it set to 1 and once with 0.
            Floor("floor_catacombs", "set_efPoisn", on);
            Hero.AddEffect(Resources.Load<Debuff>("Effects/poison_trap"));
            World.Frames(5);
            Assert.Equal(on == 1, Object.FindObjectOfType<UnityStandardAssets.ImageEffects.ContrastStretch>().enabled);
        }
    }

    // J42
    [Fact]
    public void UseObjectsTeleportOpenTheMapShowHelpAndOpenSelling()
    {
        Floor("floor_town", "bld_trader", 3, "bld_map", 1, "helloWorld", 1);
        // In the town the use point at (2,2) sends the hero to (14,2).
        StepTo(2, 2);
        World.Run("click UseButton");
        Assert.Equal(new Vector3(14, 2), Hero.transform.position);

        // The map point at (3,8) opens the full map and pauses the game; the help point is at
        // (13,5) and the trader at (8,8).
        StepTo(3, 8);
        World.Run("click UseButton");
        Assert.NotNull(GameObject.Find("MapFullscreen"));
        Assert.Equal(0f, Time.timeScale);
        World.Run("click CloseMap");

        StepTo(13, 5);
        World.Run("click UseButton");
        Assert.NotNull(GameObject.Find("HelpBox"));
        World.Run("click HelpClose");

        Found("sword_long");
        StepTo(8, 8);
        World.Run("click UseButton");
        Assert.NotNull(GameObject.Find("Inventory"));
        World.Run("click Slot0");
        // The long sword sells for 90 coins, which go into GM.moneyMod rather than the saved
        // money.
        Assert.Equal("Sell (90 coins)", Text("itemStats_sell"));
        World.Run("click ButSell");
        Assert.Empty(Hero.inventory);
        Assert.Equal(90, GM.moneyMod);
    }

    // J53
    [Fact]
    public void StairsTakeTheHeroWithItsRunToTheNextFloor()
    {
        Floor("floor_catacombs", "potion_health", 3, "maxRaids", 6, "radiantToday", "3:catacombs:2:5:2");
        // Away from any use point, the use button is inactive.
        Assert.StartsWith("no active object", World.Run("click UseButton"));
        Character hero = Hero;
        hero.HP_cur = 7;
        // The hero's HP, coins and potions are set by hand so the next floor can be checked to
        // keep them.
        GM.moneyMod = 40;
        Assert.Equal(2, ((SO_ItemUsable)hero.inventory[0]).count);
        Vector3 stairs = Object.FindObjectOfType<Stairs>().transform.position;
        StepTo(stairs.x, stairs.y);
        Assert.StartsWith("clicked", World.Run("click UseButton"));
        // Going down passes through the loading scene and then reloads the same catacombs scene
        // for the next depth.
        Until("loading");
        Until("floor_catacombs");
        World.Run("wait 4");

        Assert.Equal(2, PlayerPrefs.GetInt("curDeep"));
        Assert.Equal(1, PlayerPrefs.GetInt("realDeep"));
        Assert.Contains("\"deep\":2", PlayerPrefs.GetString("SeedJSON"));
        // The same Character object comes through the load, with HP, potions and the 40 coins
        // (whether in curMoney or moneyMod) unchanged.
        Assert.Same(hero, Hero);
        Assert.Equal(7, Hero.HP_cur, 0);
        Assert.Equal(2, ((SO_ItemUsable)Hero.inventory[0]).count);
        Assert.Equal(40, GM.curMoney + GM.moneyMod);
        // The catacombs quest counter reaches 2 after the descent.
        Assert.Equal(2, PlayerPrefs.GetInt("3:catacombs:2:5:2_value"));
    }

    // J43
    [Fact]
    public void PetFollowsWithItsLevelIsHealedWithTheHeroAndSummonsJoinThePetsBar()
    {
        // Selecting dog0 with its hp and dmg prefs brings in a dog of level 4 that follows the
        // hero and appears in the pets bar.
        Floor("floor_catacombs", "pet0", "dog0", "dog0_hp", 2, "dog0_dmg", 1);
        Mob dog = Object.FindObjectsOfType<Mob>().First(m => m.creatureID == "dog");
        Assert.Equal(4, dog.lvl);
        Assert.Equal(Hero.transform, dog.GetComponent<AIController>().followTarget);
        Assert.Equal(dog, GM.PetUI.container.GetComponentInChildren<PetUI_stats>(true).creature);
        dog.HP_cur = 1;
        // Healing the hero through GM.HealMe fills the pet's HP too.
        GM.HealMe();
        Assert.Equal(dog.HP_max, dog.HP_cur);

        // Class 5's special summons a skeleton, which is added to the pets bar.
        Floor("floor_catacombs", "curChar", 5);
        World.Run("click Attack_Spec");
        World.Run("wait 1");
        Assert.Equal("necro_skeleton", GM.PetUI.container.GetComponentInChildren<PetUI_stats>(true).creature.creatureID);
    }

    // J44
    [Fact]
    public void DeathScreenCountsUpTheRunAndTheInterstitialStaysShut()
    {
        // 50 coins and a long sword found on the floor are counted on the death screen as +50 and
        // +180, so leaving ends at 230 saved coins from none.
        Floor("floor_catacombs", "maxRaids", 8, "clearFloors", 1, "realDeep", 1);
        Found("sword_long");
        GM.AddMoney(50);
        World.Frames(60);
        Kill(Hero);
        World.Run("wait 8");
        Assert.Equal("YOU DIED", Text("DeathTitle"));
        // Empty result lines are filtered out, so only the lines that have text are compared.
        Assert.Equal(new[] { "+50 coins", "+180 coins for items", "Floors cleared: 1 of 2" }, GM.deathResults.Select(t => t.text).Where(t => t != "").ToArray());
        // The death screen stays on the floor scene until DeathLeave is clicked.
        Assert.Equal("floor_catacombs", World.Scene);
        World.Run("click DeathLeave");
        Until("mainMenu");
        Assert.Equal(230, PlayerPrefs.GetInt("money"));
    }

    [Fact]
    public void ResurrectionAmuletRevivesTheHeroOnce()
    {
        // The amulet comes in as the bag's only item and is used up by the first revive, which
        // also restores full HP.
        Floor("floor_catacombs", "amulet_ressurection", 2);
        Character hero = Hero;
        Assert.Single(hero.inventory);
        Kill(hero);
        World.Run("wait 3");
        Assert.True(hero.gameObject.activeSelf);
        Assert.Equal(hero.HP_max, hero.HP_cur);
        Assert.Empty(hero.inventory);
        Assert.Null(GameObject.Find("DeathScreen"));

        // revived by a watched video (the test's call stands for the video's end), the hero can die again
        Kill(hero);
        World.Run("wait 8");
        // The rewarded-video callback with reward "revive" brings the hero back; after that, a
        // third death deactivates the hero.
        GM.onRewardedVideoFinished(1, "revive");
        Assert.True(hero.gameObject.activeSelf);
        World.Run("wait 1");
        Kill(hero);
        World.Run("wait 3");
        Assert.False(hero.gameObject.activeSelf);
    }

    // J45
    [Fact]
    public void LeavingSellsTheFoundItemsResetsTheRunAndOpensTheMenu()
    {
        // Leaving pays 100 coins plus 180 for the found long sword (280) and sets curDeep,
        // clearFloors and the saved seed back for a fresh run.
        Floor("floor_catacombs", "money", 100, "curDeep", 2, "clearFloors", 1, "realDeep", 1);
        Found("sword_long");
        World.Run("key Escape");
        World.Run("click LeaveButton");
        World.Run("click LeaveWarningConfirm");
        Until("mainMenu");
        Assert.Equal(280, PlayerPrefs.GetInt("money"));
        Assert.Equal(1, PlayerPrefs.GetInt("curDeep"));
        Assert.Equal(0, PlayerPrefs.GetInt("clearFloors"));
        Assert.Equal(1, PlayerPrefs.GetInt("maxRaids"));
        Assert.Equal(1, PlayerPrefs.GetInt("FirstMoneyTime"));
        Assert.False(PlayerPrefs.HasKey("SeedJSON"));
    }

    [Fact]
    public void SaveAndExitIsRefusedInTheFreeEditionAndRestoresTheFloorInThePaidOne()
    {
        Floor("floor_catacombs");
        // Without Ultimate the save-and-exit button is not interactable, and the click reply says
        // so.
        Assert.StartsWith("SaveExitButton is not an interactable", World.Run("click SaveExitButton"));

        Floor("floor_catacombs", "Ultimate", 1);
        Found("potion_stamina");
        Vector3 at = Hero.transform.position;
        Resources.Load<SO_Item>("Items/sword_long").CreateDrop(at + Vector3.right);
        int mobs = GM.mobsGo.Count;
        World.Run("click SaveExitButton");
        World.Run("click SaveWarningConfirm");
        // Saving asks the engine to quit and writes the _data0 and _data3 files under
        // persistentDataPath/data.
        Assert.True(Engine.QuitRequested);
        string data = Path.Combine(Application.persistentDataPath, "data");
        Assert.True(File.Exists(Path.Combine(data, "_data0.json")) && File.Exists(Path.Combine(data, "_data3.json")));

        // After an engine reset the floor scene is started again and, given 60 frames, restores
        // the hero's position, the mob count, the dropped sword and the found potion.
        Engine.Reset();
        Scenes.Start("floor_catacombs");
        World.Frames(60);
        Assert.Equal(at, Hero.transform.position);
        Assert.Equal(mobs, GM.mobsGo.Count);
        Assert.Single(Object.FindObjectsOfType<ItemDrop>(), d => d.item != null && d.item.Name == "sword_long");
        Assert.Equal("potion_stamina", Hero.inventory.Single().Name);
    }

    // J46
    [Fact]
    public void PauseHelpAndInventoryFollowTheScreenState()
    {
        Floor("floor_catacombs", "input", 3);
        // Escape pauses the game and Continue sets timeScale back to 1.
        World.Run("key Escape");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Continue", Text("ui_continue"));
        World.Run("click ContinueButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find("Pause"));

        // HelpShow stops time within a frame and the Return key closes the help box.
        GM.HelpShow("help_move");
        World.Frames(1);
        Assert.Equal(0f, Time.timeScale);
        Assert.StartsWith("Move with the stick", Text("HelpText"));
        World.Run("key Return");
        Assert.Null(GameObject.Find("HelpBox"));

        World.Run("key I");
        Assert.Equal(GameManager.ScreenStates.INVENTORY, GM.screenState);
        World.Run("key Escape");
        Assert.Equal(1f, Time.timeScale);
    }

    // J47
    [Fact]
    public void RightBarOpensTabsByProgressKeepsTheZoomAndQuestsAdvance()
    {
        Floor("floor_catacombs", "bld_map", 1, "maxRaids", 6, "curDeep", 2, "radiantToday", "0:rat:5:8:3*3:catacombs:2:5:2");
        World.Run("click Tab_minimap");
        // Two zoom-ins leave currentFov at 8 in the prefs.
        World.Run("click ZoomIn");
        World.Run("click ZoomIn");
        Assert.Equal(8, PlayerPrefs.GetFloat("currentFov"));
        World.Run("click FullMap");
        Assert.Equal(0f, Time.timeScale);
        World.Run("click CloseMap");
        World.Run("click Tab_quests");
        // Opening the quests tab saves RTB_state as 2.
        Assert.Equal(2, PlayerPrefs.GetInt("RTB_state"));

        // the small map draws each frame on a new texture and lets the last one go
        RawImage map = new GameObject("SmallMap").AddComponent<RawImage>();
        map.gameObject.AddComponent<Minimap>();
        World.Frames(2);
        Texture drawn = map.texture;
        World.Frames(1);
        // A destroyed Unity object compares equal to null, so this shows the previous frame's
        // texture was destroyed.
        Assert.True(drawn == null);

        // Killing a rat advances the rat quest to 1, while the catacombs quest holds 2 from
        // curDeep.
        Object.FindObjectsOfType<Mob>().First(m => m.creatureID == "rat").SetDamage(1000);
        World.Run("wait 4");
        Assert.Equal(1, PlayerPrefs.GetInt("0:rat:5:8:3_value"));
        Assert.Equal(2, PlayerPrefs.GetInt("3:catacombs:2:5:2_value"));
    }

    // J48
    [Fact]
    public void TutorialMentorStartsTheLessonAndHittingADummyAdvancesIt()
    {
        Floor("_tutorial_light");
        LocationManager_Tutorial lm = Object.FindObjectOfType<LocationManager_Tutorial>();
        // The hero walks left and then up to reach the mentor, whose dialogue opens by itself.
        Walk("Horizontal", -1, 2);
        Walk("Vertical", 1, 2.5f);
        Assert.Equal("Welcome to the guild, recruit. Hit the dummies to warm up.", Text("DialogueText"));
        World.Run("click Answer0");
        Assert.Null(GameObject.Find("DialogueWindow"));
        Assert.Equal(LocationManager_Tutorial.States.useQuickAttack, lm.currentState);

        // After the talk the hero walks to a dummy; two quick attacks 0.4 s apart move the lesson
        // on to talkWithMentor2.
        Walk("Horizontal", 1, 1);
        Walk("Vertical", -1, 0.4f);
        World.Run("click Attack_Spd");
        World.Run("wait 0.4");
        World.Run("click Attack_Spd");
        World.Run("wait 0.4");
        Assert.Equal(LocationManager_Tutorial.States.talkWithMentor2, lm.currentState);
    }

    static void Walk(string axis, float value, float seconds)
    {
        // The axis is held for the given seconds, released, and then given five more frames to
        // settle.
        World.Run("axis " + axis + " " + value);
        World.Run("wait " + seconds);
        World.Run("axis " + axis + " 0");
        World.Frames(5);
    }

    [Fact]
    public void TreasuryNamesItsFloorAndItsDoorsOpenOnlyWithTheirKeys()
    {
        Floor("floor__treasury", "loc", "floor_prison");
        // The floor's message names the floor stored in loc before "Treasury".
        Assert.Equal("Prison: \nTreasury", GM.messageText.text);
        UO_Door left = Object.FindObjectOfType<LM_TreasuryManager>().doorLeft;
        StepTo(4, 5);
        // Standing at the left door without its key shows no use button.
        Assert.Null(GameObject.Find("UseButton"));

        StepTo(2, 4); // the key
        StepTo(4, 5);
        // With the key picked up at (2,4), the door opens, and the use button is gone while the
        // hero stays put.
        World.Run("click UseButton");
        Assert.True(left.Opened.activeSelf);
        Assert.Null(GameObject.Find("UseButton"));
        // Stepping away and back brings the button back, and using it again closes the door.
        StepTo(8, 3);
        StepTo(4, 5);
        World.Run("click UseButton");
        Assert.True(left.Closed.activeSelf);
    }

    [Fact]
    public void CampWithoutProgressHasNoTraderMapOrQuestTab()
    {
        // A camp with no trader building, no map building and RTB_state 1 has no trader and no map
        // or quest tab.
        Floor("floor_town", "helloWorld", 1, "RTB_state", 1);
        Assert.Null(GameObject.Find("trader"));
        Assert.False(GameObject.Find("Tab_minimap").GetComponent<Button>().interactable);
        Assert.False(GameObject.Find("Tab_quests").GetComponent<Button>().interactable);
        Assert.Null(GameObject.Find("Bar_minimap"));
    }
}
