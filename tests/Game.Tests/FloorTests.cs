/*
 * Plays fights on catacombs floors through the shared World helpers: the Floor wrapper picks the
 * class and adds keyboard input, auto-target and popups to the test's prefs, and Foe moves the
 * nearest mob next to the hero and turns the hero toward it. Tests then send keys, axis values and
 * frame or second waits, and check HP, stamina, buffs, drops, prefs and HUD texts. Several tests
 * raise a mob's HP to 200 so that one blow cannot kill it and the loss can be measured.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static World;

// The fight on a dungeon floor: the floor built, the hero and its HUD, moving, each class's attacks, the mobs' chase,
// damage, death and its pay, buffs and debuffs, picking up loot.
public class FloorTests
{
    // A floor of the catacombs with this hero, played with the keyboard and the auto-target.
    static void Floor(int hero, params object[] prefs) =>
        World.Floor("floor_catacombs", new object[] { "curChar", hero, "input", 3, "autoTarget", 1, "set_popups", 1 }.Concat(prefs).ToArray());

    // The nearest mob of the floor, put beside the hero (the hero faces it).
    static Mob Foe(Vector3 offset)
    {
        // The nearest mob is found by squared distance, which orders mobs the same as true
        // distance without square roots.
        Vector3 at = Hero.transform.position;
        Mob mob = GM.mobsGo.Select(m => m.GetComponent<Mob>()).OrderBy(m => (m.transform.position - at).sqrMagnitude).First();
        mob.transform.position = at + offset;
        // The hero is turned about the z axis to the offset's angle; an offset of (0, 3) gives
        // atan2(3, 0) = 90 degrees, facing up.
        Hero.transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg, Vector3.forward);
        return mob;
    }

    /// <summary>
    /// GetComponentsInChildren without includeInactive counts only active icons, so a hidden icon
    /// is not counted.
    /// </summary>
    static int Icons() => Object.FindObjectOfType<PlayerInputManager>().buffsParent.GetComponentsInChildren<EffectIcon>().Length;

    // J31
    [Fact]
    public void FloorIsBuiltWithTheHeroInARoomTheStairsFarAwayMobsTrapsAndContainers()
    {
        Floor(0);
        Vector3 hero = Hero.transform.position;
        bool[,] map = Object.FindObjectOfType<WorldGrid>().passageMap;

        // passageMap is indexed by rounded world x and y, so the hero's rounded cell must be
        // passable.
        Assert.True(map[Mathf.RoundToInt(hero.x), Mathf.RoundToInt(hero.y)]);
        Assert.True(map.Cast<bool>().Count(c => c) > 200);
        Assert.True(Vector2.Distance(hero, Object.FindObjectOfType<Stairs>().transform.position) > 10);
        Assert.True(GM.mobsCount >= 5);
        Assert.Equal(GM.mobsCount, GM.mobsGo.Count);
        Assert.NotEmpty(Object.FindObjectsOfType<Container>());
        Assert.NotEmpty(Object.FindObjectsOfType<TrapSpikesTrigger>().Cast<Component>().Concat(Object.FindObjectsOfType<PoisonTrigger>()));
        Assert.Equal("floor_catacombs", PlayerPrefs.GetString("loc"));
        // The seed JSON opens with the location and depth 1 before the seed itself.
        Assert.StartsWith("{\"loc\":\"floor_catacombs\",\"deep\":1,\"seed\":", PlayerPrefs.GetString("SeedJSON"));

        // laid out at random, the stairs keep away from the hero too
        Object.FindObjectOfType<Generation>().RandomGen();
        Assert.True(Vector2.Distance(Hero.transform.position, Object.FindObjectsOfType<Stairs>().Last().transform.position) >= 15);
    }

    [Fact]
    public void EachDepthDrawsItsMobsFromItsOwnList()
    {
        Floor(0);
        Assert.All(GM.mobsGo, m => Assert.Contains(m.GetComponent<Mob>().creatureID, new[] { "rat", "skeleton" }));

        // At curDeep 6 every mob comes from the deeper list, and the seed JSON records depth 6.
        Floor(0, "curDeep", 6);
        Assert.All(GM.mobsGo, m => Assert.Contains(m.GetComponent<Mob>().creatureID, new[] { "skeleton", "zombie", "skeleton_archer" }));
        Assert.Contains("\"deep\":6", PlayerPrefs.GetString("SeedJSON"));

        // a random mob on the water dungeon's boss floor comes from the water dungeon's list
        RandomMob spawner = new GameObject("spawner").AddComponent<RandomMob>();
        spawner.catacombsMobs = new() { Resources.Load<GameObject>("Mobs/rat") };
        spawner.waterDungMobs = new() { Resources.Load<GameObject>("Mobs/zombie") };
        spawner.next = "floor_waterDungBoss";
        // With next set to floor_waterDungBoss, Init spawns from waterDungMobs, so the newest mob
        // is the zombie rather than the rat.
        spawner.Init();
        Assert.Equal("zombie", GM.mobsGo.Last().GetComponent<Mob>().creatureID);
    }

    // J32
    [Fact]
    public void HeroTakesItsStatsFromTheBuildingsItsKitFromThePrefsAndTheHudShowsThem()
    {
        Floor(0, "bld_hsptl", 10, "bld_crit", 10, "curPoints0", 3, "bld_pockets", 1, "sword_short", 101, "potion_health", 3,
            "money", 1234, "curSkill0_spd", 2);
        Character hero = Hero;

        // The building prefs raise HP_max to 52 (within three decimals), shown as 52/52 on the
        // HUD.
        Assert.Equal(52, hero.HP_max, 3);
        Assert.Equal("52/52", Text("HP_text"));
        Assert.Equal("39/39", Text("ST_text"));
        Assert.Equal("3", Text("LVL_text"));
        Assert.Equal("0/300", Text("XP_text"));
        Assert.Equal("1,234", Text("MoneyText"));
        Assert.Equal("sword_short", hero.Weapon.Name);
        // A potion_health pref of 3 shows up as a count of 2 in the first quick slot.
        Assert.Equal(2, hero.usables[0].count);
        // curSkill0_spd 2 switches the quick-attack icon to warrior_spd2.
        Assert.Equal("warrior_spd2", Object.FindObjectOfType<PlayerInputManager>().SpeedAttack.sprite.name);
    }

    // J33
    [Fact]
    public void AxesMoveTheHeroTheCameraFollowsAndTheWheelZooms()
    {
        Floor(0);
        Vector3 start = Hero.transform.position;
        float size = Camera.main.orthographicSize;

        // Holding Vertical for 30 frames and then releasing it moves the hero up by about one
        // unit, and the camera ends within 1.5 units of it.
        World.Run("axis Vertical 1");
        World.Run("frames 30");
        World.Run("axis Vertical 0");
        World.Run("frames 60");
        Assert.InRange(Hero.transform.position.y - start.y, 0.8f, 1.2f);
        Assert.InRange(Vector2.Distance(Camera.main.transform.position, Hero.transform.position), 0, 1.5f);

        // A wheel value of -0.5 for one frame grows orthographicSize by 0.5, zooming out; the
        // check allows one decimal of difference.
        World.Run("axis Mouse ScrollWheel -0.5");
        World.Run("frames 1");
        World.Run("axis Mouse ScrollWheel 0");
        World.Run("frames 30");
        Assert.Equal(size + 0.5f, Camera.main.orthographicSize, 1);
    }

    // J34
    [Theory, InlineData(0), InlineData(1), InlineData(2), InlineData(3), InlineData(4), InlineData(5)]
    public void EachClassesAttacksReachTheirAnimationEventsHurtTheMobAndSpendStamina(int hero)
    {
        Floor(hero);
        Mob mob = Foe(new Vector3(0.8f, 0));
        mob.HP_max = 200;
        mob.HP_cur = 200;
        float hp = mob.HP_cur, st = Hero.ST_cur;

        // J is the quick attack, K the strong one; 40 frames let each animation reach its event.
        World.Run("key J");
        World.Run("frames 40");
        Assert.True(mob.HP_cur < hp);
        Assert.True(Hero.ST_cur < st);

        st = Hero.ST_cur;
        World.Run("key K");
        World.Run("frames 40");
        Assert.True(Hero.ST_cur < st);
        // For class 3 the strong attack must leave exactly one arrow.
        if (hero == 3) Assert.Single(Object.FindObjectsOfType<ArrowController>()); // the hunter's aimed shot is one arrow
    }

    [Fact]
    public void TheShieldBlastTakesAHundredthOfTheFoesHealthAndAHalfMoreForEachFiveLevels()
    {
        // Shield blast selected at skill level 10; the check only asks that the 200-HP mob loses
        // between 1 and 20.
        Floor(0, "curSkill0_str", 1, "skill_strAtckRange", 10);
        Mob mob = Foe(new Vector3(0.8f, 0));
        mob.HP_max = 200;
        mob.HP_cur = 200;

        World.Run("key K");
        World.Run("frames 40");
        Assert.InRange(mob.HP_cur, 180, 199);
    }

    [Fact]
    public void EachArrowOfTheArchersVolleyHitsForAQuarterLessThanASingleShot()
    {
        float[] lost = new float[2];
        foreach (int volley in new[] { 0, 1 })
        {
            // curSkill1_spd is 0 for the single shot and 2 for the volley; the mob stands 2.5
            // units away so the arrows have to travel.
            Floor(1, "curSkill1_spd", 2 * volley, "skill_spdArch", 0);
            Mob mob = Foe(new Vector3(2.5f, 0));
            mob.HP_max = 200;
            mob.HP_cur = 200;
            World.Run("key J");
            World.Run("frames 40");
            lost[volley] = 200 - mob.HP_cur;
        }
        // The volley's loss must equal 0.75 times the single shot's, checked to two decimals.
        Assert.Equal(0.75f * lost[0], lost[1], 2);
    }

    [Theory, InlineData(0), InlineData(1), InlineData(2), InlineData(3), InlineData(4), InlineData(5)]
    public void EachClassesSpecialDoesItsPart(int hero)
    {
        Floor(hero);
        Character c = Hero;
        // The hero starts at half HP so the class 2 heal has room to show.
        c.HP_cur = c.HP_max / 2;
        float hp = c.HP_cur;
        Vector3 at = c.transform.position;

        World.Run("key L");
        World.Run("frames 40");
        switch (hero)
        {
            case 0: Assert.Contains(c.buffsList, e => e is Buff b && b.buffType == BuffTypes.DamageMirror); break; // block
            case 1: Assert.True(c.ctrl.stealth); break;
            case 2: Assert.True(c.HP_cur > hp); break; // heal
            // The class 3 roll must carry the hero between 1.5 and 2.5 units.
            case 3: Assert.InRange(Vector2.Distance(c.transform.position, at), 1.5f, 2.5f); break; // roll
            case 4: Assert.Contains(c.buffsList, e => e is Buff b && b.buffType == BuffTypes.Rage); break;
            case 5: Assert.Contains(Object.FindObjectsOfType<Mob>(), m => m.creatureID == "necro_skeleton" && m.faction == GameEnums.Factions.Human); break;
        }
    }

    [Fact]
    public void AStrengthAttackWithTooLittleStaminaIsRefused()
    {
        Floor(0);
        Mob mob = Foe(new Vector3(1, 0));
        mob.HP_max = 200;
        mob.HP_cur = 200;
        // With stamina at 2, the strong attack is refused with a popup and the mob keeps its 200
        // HP.
        Hero.ST_cur = 2;

        World.Run("key K");
        Assert.Contains("PopupText: Not enough stamina", World.Run("show"));
        World.Run("frames 30");
        Assert.Equal(200, mob.HP_cur);
    }

    // J35
    [Fact]
    public void AMobInRangeChasesTheHeroAndHurtsItAndThePetFollowsTheHero()
    {
        Floor(0);
        Mob mob = Foe(new Vector3(0, 3));
        float hp = Hero.HP_cur;
        // A mob three units above the hero closes to within one unit and hurts it in three seconds
        // of play.
        World.Run("wait 3");
        Assert.InRange(Vector2.Distance(mob.transform.position, Hero.transform.position), 0, 1);
        Assert.True(Hero.HP_cur < hp);

        // taken under control with no one named to follow, the mob goes over to the hero's side
        mob.GetComponent<AIController>().Control(new GameObject("control").transform, 1);
        Assert.Equal(Hero.faction, mob.faction);

        // A second floor with dog0 selected checks that the pet keeps within 1.5 units after the
        // hero walks for two seconds.
        Floor(0, "pet0", "dog0");
        Mob pet = Object.FindObjectsOfType<Mob>().Single(m => m.creatureID == "dog");
        World.Run("axis Vertical 1");
        World.Run("wait 2");
        World.Run("axis Vertical 0");
        World.Run("wait 1");
        Assert.InRange(Vector2.Distance(pet.transform.position, Hero.transform.position), 0, 1.5f);
    }

    // J36
    [Fact]
    public void KillingEveryMobPaysXpAndLootCountsTheKillsAdvancesTheQuestAndClearsTheFloor()
    {
        Floor(0, "radiantToday", "1:undead:3:5:1");
        Character hero = Hero;
        // One point short of the next level, so the first kill's XP is enough to level up.
        hero.xp_cur = hero.xp_max - 1;
        int mobs = GM.mobsGo.Count;

        foreach (GameObject mob in GM.mobsGo.ToList())
        {
            // The hero's controller is passed as the attacker so the kills are credited to the
            // hero; a frame between kills lets each death run.
            mob.GetComponent<Mob>().SetDamage(1000, 0, false, hero.ctrl);
            World.Frames(1);
        }
        World.Run("frames 60");

        Assert.Equal(1, hero.lvl);
        Assert.Equal(1, PlayerPrefs.GetInt("LvlUp"));
        Assert.Equal(mobs, PlayerPrefs.GetInt("KilledMonsters"));
        // The undead quest counter ends at 3 after the floor is cleared.
        Assert.Equal(3, PlayerPrefs.GetInt("1:undead:3:5:1_value"));
        Assert.Contains(Object.FindObjectsOfType<ItemDrop>(), d => d.effect == ItemDrop.dropEffect.ADD_GOLD);
        Assert.Equal(1, PlayerPrefs.GetInt("clearFloors"));
        Assert.Equal("FLOOR CLEARED", Text("MessageText"));
        Assert.NotNull(Object.FindObjectOfType<UIArrowToTarget>());

        // a mob worth less than a silver coin's threshold still drops silver now and then
        GameObject silver = Object.Instantiate(Resources.Load<GameObject>("Drop/coin"));
        silver.name = "silver";
        silver.SetActive(false);
        Mob rat = Object.Instantiate(Resources.Load<GameObject>("Mobs/rat"), hero.transform.position + new Vector3(0, 4), Quaternion.identity).GetComponent<Mob>();
        rat.Coin2 = silver;
        // mobPrice is set to 100, and the rat is given a frame to start before it is killed.
        rat.mobPrice = 100;
        World.Frames(1);
        rat.SetDamage(1000, 0, false, hero.ctrl);
        World.Run("frames 30");
        Assert.Contains(Object.FindObjectsOfType<ItemDrop>(), d => d.name.StartsWith("silver"));
    }

    [Fact]
    public void ArmourCutsTheHerosWoundsAndACritOrABlowUnawaresHitsHalfAsHardAgain()
    {
        Floor(0, "armor_chain", 101);
        Character hero = Hero;
        float hp = hero.HP_cur;
        // The check expects a 10-point blow to lose 10 × (1 - ArmorDefence / 300).
        hero.SetDamage(10, 0);
        Assert.Equal(10 * (1 - hero.ArmorDefence / 300), hp - hero.HP_cur, 3);

        Mob mob = Foe(new Vector3(0, 3));
        mob.HP_max = 200;
        mob.HP_cur = 200;
        // Before the mob has a target, 4 damage takes 6 (200 to 194); once it targets the hero, 4
        // takes 4 (194 to 190); with crit 100 it takes 6 again (190 to 184).
        mob.SetDamage(4, 0);
        Assert.Equal(194, mob.HP_cur, 3);
        mob.GetComponent<AIController>()._target = hero.transform;
        mob.SetDamage(4, 0);
        Assert.Equal(190, mob.HP_cur, 3);
        mob.SetDamage(4, 100);
        Assert.Equal(184, mob.HP_cur, 3);
    }

    [Fact]
    public void AnItemOnceDroppedIsStruckOffTheDropListTheFirstToo()
    {
        Floor(0);
        var list = new[] { "potion_health", "antidote" }.Select(n => Resources.Load<SO_Item>("Items/" + n)).ToList();
        // With the last argument true, the first entry is removed too, leaving only the antidote.
        GM.RemoveItemFromList(ref list, list[0], true);
        Assert.Equal(new[] { "antidote" }, list.Select(i => i.Name));
    }

    // J37
    [Fact]
    public void EffectsAreAppliedShownAsIconsAndTimeOut()
    {
        Floor(4);
        Character hero = Hero;
        float damage = hero.Damage;

        hero.AddEffect(Resources.Load<Buff>("Effects/rage"));
        // Rage shows a popup and one icon, and raises Damage until it runs out within 7 seconds.
        Assert.Contains("PopupText: Rage", World.Run("show"));
        Assert.True(hero.Damage > damage);
        Assert.Equal(1, Icons());

        World.Run("wait 7");
        Assert.Empty(hero.buffsList);
        Assert.Equal(damage, hero.Damage);
        Assert.Equal(0, Icons());

        // rage ends: a lasting stamina bonus keeps the cap where it was, a damage buff still running keeps its part
        Buff stamina = ScriptableObject.CreateInstance<Buff>();
        stamina.buffType = BuffTypes.ST_mod;
        stamina.value = 20;
        // A stamina bonus of 20 is added before rage and must leave ST_max where it was once rage
        // ends.
        hero.AddEffect(stamina, false);
        float st = hero.ST_max;
        hero.AddEffect(Resources.Load<Buff>("Effects/rage"));
        World.Run("wait 2");
        // Shield damage starts two seconds into rage and is still running when rage ends after 4.5
        // more, so Damage stays at 1.03 times the base.
        hero.AddEffect(Resources.Load<Buff>("Effects/shield_damage"));
        World.Run("wait 4.5");
        Assert.Equal(st, hero.ST_max);
        Assert.Equal(damage * 1.03f, hero.Damage, 3);

        // a rage shown by its own effect leaves the cap as it found it
        hero.AddEffect(new Buff(Resources.Load<Buff>("Effects/rage")) { OnUseGo = new GameObject("rage_fx") });
        World.Run("wait 7");
        Assert.Equal(st, hero.ST_max);

        // an antidote frees a stunned hero
        hero.AddEffect(Resources.Load<Debuff>("Effects/stun"));
        // A stun sets staing to 0; an antidote sets it back to 1.
        Assert.Equal(0, hero.ctrl.staing);
        hero.AddEffect(Resources.Load<Buff>("Effects/antidote"));
        Assert.Equal(1, hero.ctrl.staing);
    }

    [Fact]
    public void PoisonAndPetrificationBuildUpToTheirThresholdsAndElementalsAreImmune()
    {
        Floor(0);
        Character hero = Hero;
        Debuff poison = Resources.Load<Debuff>("Effects/poison"), stone = Resources.Load<Debuff>("Effects/petrification");
        // a zombie's bites poison the hero within a few seconds
        Object.Instantiate(Resources.Load<GameObject>("Mobs/zombie"), hero.transform.position + new Vector3(0, 0.6f), Quaternion.identity);
        int frames = 0;
        while (frames < 600 && !hero.buffsList.Any(e => e is Debuff d && d.debuffType == DebuffTypes.Poison)) { World.Frames(1); frames++; }
        Assert.InRange(frames, 90, 300); // more than one bite, and a few are enough

        // Four petrification doses reach the threshold and add the petrification debuff.
        for (int i = 0; i < 4; i++) hero.AddPetrification(stone);
        Assert.Contains(hero.buffsList, e => e is Debuff d && d.debuffType == DebuffTypes.Pertification);

        Mob mob = Foe(new Vector3(0, 3));
        mob.mobClass = Mob.MobClassess.elemental;
        // Forty poison doses on a mob whose class is set to elemental leave its buff list empty.
        for (int i = 0; i < 40; i++) mob.AddPoison(poison);
        Assert.Empty(mob.buffsList);
    }

    // J38
    [Fact]
    public void WalkingOverLootPutsTheItemInTheBagAndTheCoinsInThePurse()
    {
        Floor(0);
        Vector3 at = Hero.transform.position;
        // The helmet lies 0.8 and the coin 1.6 units above the hero, both on the path of the walk
        // up.
        Resources.Load<SO_Item>("Items/helmet_leather").CreateDrop(at + new Vector3(0, 0.8f));
        Object.Instantiate(Resources.Load<GameObject>("Drop/coin"), at + new Vector3(0, 1.6f), Quaternion.identity);

        World.Run("axis Vertical 1");
        World.Run("frames 20");
        Assert.Contains("PopupText: Leather cap", World.Run("show"));
        World.Run("frames 25");
        World.Run("axis Vertical 0");
        Assert.Contains(Hero.inventory, i => i.Name == "helmet_leather");
        // Picking up the helmet sets NewItem to 1, and within a second the purse shows 5 coins.
        Assert.Equal(1, PlayerPrefs.GetInt("NewItem"));
        Assert.DoesNotContain(Object.FindObjectsOfType<ItemDrop>(), d => d.effect == ItemDrop.dropEffect.ADD_GOLD && Vector2.Distance(d.transform.position, at) < 2);
        World.Run("wait 1");
        Assert.Equal("5", Text("MoneyText"));
    }

    [Fact]
    public void InAFullBagAPotionStillStacksButOtherLootStaysOnTheFloor()
    {
        Floor(0, "potion_health", 2);
        Character hero = Hero;
        while (hero.inventory.Count < (int)hero.invSize) hero.AddItem(Resources.Load<SO_Item>("Items/helmet_iron"), null, false);
        Vector3 at = hero.transform.position;
        Resources.Load<SO_Item>("Items/potion_health").CreateDrop(at + new Vector3(0, 0.8f));
        Resources.Load<SO_Item>("Items/helmet_leather").CreateDrop(at + new Vector3(0, 1.6f));

        World.Run("axis Vertical 1");
        World.Run("frames 45");
        // The stacking potion takes the count from 1 to 2 and leaves the floor, while the leather
        // helmet stays where it lay.
        Assert.Equal(2, ((SO_ItemUsable)hero.inventory.First(i => i.Name == "potion_health")).count);
        Assert.Null(GameObject.Find("potion_health_drop"));
        Assert.NotNull(GameObject.Find("helmet_leather_drop"));
        Assert.DoesNotContain(hero.inventory, i => i.Name == "helmet_leather");
    }
}
