/*
 * Starts a boss floor with a hero given weapon and armor prefs, then advances frames and checks
 * the boss AI's intro, attacks, phases and death through its fields, PlayerPrefs and GameManager.
 * Until polls a condition once per frame, and FightToTheEnd plays the hero in 30-frame rounds
 * until the boss is destroyed. AssertFloorCleared checks what a won fight must leave behind. The
 * intro is read through staing: 0 while the hero is held, 1 once the fight starts.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The boss arenas (J49): the Ghost (catacombsBoss) and the Paladin (prisonBoss), their intro, attacks, phases and death.
public class BossTests
{
    static Character Hero => GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
    /// <summary>
    /// Searches inactive children too, so the bar is found while hidden; First throws if
    /// GameManager has no BossHP.
    /// </summary>
    static GameObject BossBar => GameManager.Instance.transform.GetComponentsInChildren<Transform>(true).First(t => t.name == "BossHP").gameObject;

    static void Arena(string scene, params object[] prefs)
    {
        World.Start(scene, new object[] { "curChar", 0, "bld_war", 1, "lang", 0, "sword_long", 101, "armor_chain", 101 }.Concat(prefs).ToArray());
    }

    // Runs frames until the condition holds (at most max frames); says whether it did.
    static bool Until(Func<bool> done, int max)
    {
        for (int i = 0; i < max; i++)
        {
            if (done()) return true;
            World.Frames(1);
        }
        // A last check after max frames means a condition met on the final frame still counts.
        return done();
    }

    // The hero strikes whenever the boss is in reach and drinks a potion when low, until the boss falls; `watch` sees
    // every frame.
    static bool FightToTheEnd(BossAI boss, Action watch = null)
    {
        // At most 120 rounds of 30 frames (3600 frames). A destroyed boss tests false as a Unity
        // object, which ends both loops and makes the result true. A hero death or running out of
        // rounds returns false.
        for (int i = 0; i < 120 && boss && Hero.HP_cur > 0; i++)
        {
            if (Hero.HP_cur < 18)
                World.Run("click UsableSlot0");
            if ((boss.transform.position - Hero.transform.position).magnitude < 1.6f)
            {
                World.Run("click Attack_Spd");
            }
            for (int f = 0; f < 30 && boss; f++)
            {
                World.Frames(1);
                if (boss && watch != null) watch();
            }
        }
        return !boss;
    }

    static void AssertFloorCleared(string bossKey)
    {
        // A kill raises the boss's level pref by one (the last test shows 3 becoming 4), so 2 is
        // expected after a fight begun without that pref.
        Assert.Equal(2, PlayerPrefs.GetInt(bossKey));
        Assert.Equal(1, PlayerPrefs.GetInt("clearFloors"));
        Assert.Equal(1, PlayerPrefs.GetInt("thisIsClear"));
        Assert.Equal("THE GIANT HAS FALLEN", GameManager.Instance.messageText.text);
        Assert.Equal(MusicController.MUSIC_STATE.DUNGEON, MusicController.Instance.MusicState);
        Assert.False(BossBar.activeSelf);
        Assert.True(Hero.HP_cur > 0);
    }

    [Fact]
    public void GhostIntroAttacksAndDeathClearTheFloor()
    {
        Arena("floor_catacombsBoss");
        BossAI_Ghost ghost = UnityEngine.Object.FindObjectOfType<BossAI_Ghost>();
        CameraController cam = Camera.main.GetComponent<CameraController>();
        Assert.Equal(MusicController.MUSIC_STATE.BOSS, MusicController.Instance.MusicState);

        World.Frames(30);
        // For the first 30 frames the hero is held (staing 0) and the camera is not controlled;
        // within 120 more frames both change.
        Assert.False(ghost.FightStarted);
        Assert.Equal(0, Hero.ctrl.staing);
        Assert.False(cam.controled);
        Assert.True(Until(() => ghost.FightStarted, 120));
        Assert.Equal(1, Hero.ctrl.staing);
        Assert.True(cam.controled);

        Assert.True(Until(() => Hero.HP_cur < Hero.HP_max, 900));
        // Skill and Expl are triggered on the animator directly: Skill must spawn 4 circles, and
        // Expl an exploding particle child that hurts the hero.
        ghost.anim.SetTrigger("Skill");
        World.Frames(30);
        Assert.Equal(4, ghost.circleParent.childCount);
        float hp = Hero.HP_cur;
        ghost.anim.SetTrigger("Expl");
        World.Frames(40);
        Assert.Contains(ghost.GetComponentsInChildren<Transform>(), t => t.name == "particles(Clone)");
        Assert.True(Hero.HP_cur < hp);

        Assert.True(FightToTheEnd(ghost));
        AssertFloorCleared("GhostBoss");
    }

    [Fact]
    public void PaladinWakesAtTheArenaFightsInPhasesAndFalls()
    {
        Arena("floor_prisonBoss", "helmet_iron", 101, "bld_hsptl", 10, "bld_fght", 10, "potion_health", 3, "bld_pockets", 2);
        BossAI_Paladin paladin = UnityEngine.Object.FindObjectOfType<BossAI_Paladin>();
        Vector3 home = paladin.transform.position;
        World.Frames(60);
        Assert.False(paladin.FightStarted);
        Assert.False(BossBar.activeSelf);
        Assert.Equal(home, paladin.transform.position);

        // the hero steps into the arena: doors locked, bar shown, hero held for the intro while the boss waits
        World.Run("axis Vertical 1");
        Assert.True(Until(() => BossBar.activeSelf, 120));
        World.Run("axis Vertical 0");
        Assert.True(paladin.doorEnter.needKey && paladin.doorExit.needKey);
        Assert.Equal(0, Hero.ctrl.staing);
        // Even 60 frames into the intro the boss has not started, moved or hurt the hero.
        World.Frames(60);
        Assert.False(paladin.FightStarted);
        Assert.Equal(Hero.HP_max, Hero.HP_cur);
        Assert.Equal(home, paladin.transform.position);
        Assert.True(Until(() => paladin.FightStarted, 60));
        Assert.Equal(1, Hero.ctrl.staing);

        // the fight: the hammer thrown, below 60 % the rock phase (after it the boss moves again), below 45 % the
        // second phase (bigger, a mutant)
        bool hammer = false, rock = false, afterRock = false, second = false;
        Assert.True(FightToTheEnd(paladin, () =>
        {
            hammer |= paladin.HummerGo.activeSelf;
            // afterRock is updated before rock, so it needs rock particles seen in an earlier
            // frame, now switched off, with the boss moving again (staing 1).
            afterRock |= rock && !paladin.RockParticles.activeSelf && paladin.staing == 1;
            rock |= paladin.RockParticles.activeSelf;
            // The second phase is recognised by an exact scale of 1.6 together with the creature's
            // mob class.
            second |= paladin.transform.localScale.x == 1.6f && ((Mob)paladin._creature).mobClass == Mob.MobClassess.mutant;
        }));
        Assert.True(hammer && rock && afterRock && second);
        AssertFloorCleared("PaladinBoss");
    }

    [Fact]
    public void PaladinHealsUntilWokenOnlyByTheHeroWhoIsHeldDuringTheIntro()
    {
        Arena("floor_prisonBoss");
        BossAI_Paladin paladin = UnityEngine.Object.FindObjectOfType<BossAI_Paladin>();
        Creature body = paladin._creature;
        float half = body.HP_max / 2;
        body.HP_cur = half;
        World.Frames(60);
        // Before waking, the boss must heal more than 20 HP in 60 frames from half.
        Assert.True(body.HP_cur > half + 20);

        // a mob in the arena does not wake him
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Mobs/rat"), new Vector3(4, 6), Quaternion.identity);
        World.Frames(30);
        Assert.False(BossBar.activeSelf);

        World.Run("axis Vertical 1");
        Assert.True(Until(() => BossBar.activeSelf, 120));
        World.Run("axis Vertical 0");
        World.Run("click Attack_Spd");
        // During the intro an attack click must not start the hero's Attack state, and HP set back
        // to half must stay there, so healing has stopped once the boss is woken.
        Assert.False(Hero.ctrl.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"));
        body.HP_cur = half;
        World.Frames(30);
        Assert.Equal(half, body.HP_cur);

        Assert.True(Until(() => paladin.FightStarted, 90));
        World.Run("click Attack_Spd");
        Assert.True(Hero.ctrl.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack"));
    }

    [Fact]
    public void BossDeathActsOnceTakesItsMobsAlongAndRaisesItsLevel()
    {
        Arena("floor_catacombsBoss", "GhostBoss", 3);
        BossAI_Ghost ghost = UnityEngine.Object.FindObjectOfType<BossAI_Ghost>();
        Assert.Equal(3, ghost._creature.lvl);
        // GhostBoss 3 gives level 3 and at least 150 × 2.5 = 375 max HP.
        Assert.True(ghost._creature.HP_max >= 150 * 2.5f);
        Assert.True(Until(() => ghost.FightStarted, 120));

        GameObject rat = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Mobs/rat"), new Vector3(3, 13), Quaternion.identity);
        // Registering the rat in GameManager.mobsGo lets the boss's death take it along.
        GameManager.Instance.mobsGo.Add(rat);
        World.Frames(2);
        // Damage of the whole HP plus 1000 kills in one hit. Sixty frames later the ghost and rat
        // are destroyed, the level pref is 4 and clearFloors is only 1.
        ghost._creature.SetDamage(ghost._creature.HP_cur + 1000);
        World.Frames(60);
        Assert.False(ghost);
        Assert.False(rat);
        Assert.Equal(4, PlayerPrefs.GetInt("GhostBoss"));
        Assert.Equal(1, PlayerPrefs.GetInt("clearFloors"));
        Assert.Equal(MusicController.MUSIC_STATE.DUNGEON, MusicController.Instance.MusicState);
    }
}
