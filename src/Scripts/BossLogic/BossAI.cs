using UnityEngine;
using UnityEngine.UI;

// Base of the bosses (BossAI_Ghost, BossAI_Paladin): the boss fight, its HP bar and its death.
public class BossAI : AIController
{
    [Header("Boss")]
    public Image hp1;

    [HideInInspector] public PlayerController targetPC;
    [HideInInspector] public Mob mob;
    [HideInInspector] public bool FightStarted;
    [HideInInspector] public float archNext;
    bool dead;

    public void ActivateSpawners(bool enable)
    {
        foreach (Spawner spawner in FindObjectsOfType<Spawner>())
        {
            spawner.enabled = enable;
        }
    }

    public void UpdateStatsUI()
    {
        hp1.fillAmount = _creature.HP_cur / _creature.HP_max;
    }

    // the nearest enemy in range (a pet or a summon), else the player
    public void CheckOtherTargets()
    {
        _target = targetPC.transform;
        float dist = (_target.position - transform.position).sqrMagnitude;
        foreach (Collider2D coll in Physics2D.OverlapCircleAll(transform.position, agrRange, targets))
        {
            Creature c = coll.GetComponent<Creature>();
            if (c && c.faction != _creature.faction && c.HP_cur > 0 && (coll.transform.position - transform.position).sqrMagnitude < dist)
            {
                dist = (coll.transform.position - transform.position).sqrMagnitude;
                _target = coll.transform;
            }
        }
    }

    // called every frame while HP is 0 and from Mob.Death: acts once
    public new void OnDeath()
    {
        if (dead)
            return;
        dead = true;
        FightStarted = false;

        // "GhostBoss" / "PaladinBoss": the next level of this boss (LocationsClass shows it)
        PlayerPrefs.SetInt(GetType().Name.Replace("BossAI_", "") + "Boss", _creature.lvl + 1);

        hp1.transform.parent.gameObject.SetActive(false);
        ActivateSpawners(false);
        MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.DUNGEON);

        // clear the floor: the boss's mobs fall with it
        foreach (GameObject go in GM.mobsGo.ToArray())
        {
            if (go && go != gameObject && go.GetComponent<Creature>().faction == _creature.faction)
            {
                go.GetComponent<Creature>().SetDamage(go.GetComponent<Creature>().HP_cur + 1, 1f, false, null);
            }
        }
    }
}
