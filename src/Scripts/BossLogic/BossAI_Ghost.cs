/*
 * Runs a ghost boss fight. Start scales the boss's health and every Container price by a saved
 * level, clears old orbs, and plays a short camera and player-hold intro before setting
 * FightStarted. FixedUpdate then chases the target and, whenever the shared circleOrbsTime passes,
 * fires one of three animation triggers (Skill, Arch or Expl); it makes a melee attack when close
 * and off cooldown. UseSkill and InstanceExpl push circleOrbsTime further out and carry out the
 * orb and explosion actions, and ExplEffect deals the explosion damage. The orbs are children of
 * circleParent, which Update keeps centred on the boss so the ring travels with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossAI_Ghost : BossAI
{
    [Header("Custom")]
	public Transform circleParent;

	public GameObject circleOrb;

    /// <summary>
    /// Time.time after which FixedUpdate may pick its next action. Start, FixedUpdate, InstanceExpl
    /// and UseSkill all write it.
    /// </summary>
    float circleOrbsTime;
    public float circleOrbsTimeActive = 8f;
	public float circleOrbsTimeNext = 15f;
    skills currentSkill;
    
    IEnumerator Start ()
    {
        _creature.lvl = PlayerPrefs.GetInt("GhostBoss");
        // Each saved level adds half of the base maximum, e.g. HP_max 100 at level 3 becomes 100 +
        // 300 / 2 = 250, and current HP starts full.
        _creature.HP_max += ((_creature.HP_max * _creature.lvl) / 2);
        _creature.HP_cur = _creature.HP_max;

        Container[] cList = FindObjectsOfType<Container>();

        if (cList.Length > 0)
        {
            foreach (Container c in cList)
            {
                // Prices rise 15% per level, capped at level 10, e.g. level 4 multiplies each
                // price by 1.6.
                c.price += c.price * 0.15f * Mathf.Clamp(_creature.lvl, 0, 10);
            }
        }

        if (circleParent.childCount > 0)
        {
            for (int i = circleParent.childCount - 1; i >= 0; --i)
            {
                Destroy(circleParent.GetChild(i).gameObject);
            }
        }
		
		_creature.Init();

		targetPC = FindObjectOfType<PlayerController>();
        mob = GetComponent<Mob>();

        targetPC.playerTarget = mob;

		ActivateSpawners(false);
		
		// For the intro, camera control is switched off and the camera sits 2 units below the boss
		// while the player is held with Staing(0). Control returns after 1.6 s and Staing(1) after
		// another 0.2 s.
		Camera.main.GetComponent<CameraController>().controled = false;
		Camera.main.transform.position = transform.position - Vector3.up * 2;
		targetPC.Staing(0);
		
		UpdateStatsUI();		
		yield return new WaitForSeconds(1.6f);		
		Camera.main.GetComponent<CameraController>().controled = true;				
		yield return new WaitForSeconds(0.2f);	
		targetPC.Staing(1);
				
		FightStarted = true;

        _target = targetPC.transform;
        archNext = Time.time + 1f;
        // The first action choice waits 10 s after the intro ends.
        circleOrbsTime = Time.time + 10f;
	}	

	void Update()
	{
        if (!FightStarted)
            return;         

        UpdateStatsUI();

        circleParent.position = transform.position;
        
        if (_creature.HP_cur <= 0)
		{			
			OnDeath();
		}
        
        if (_target)
            Rotate((_target.position - transform.position));
	}
	    
	void FixedUpdate()
	{        
		if (!FightStarted)
            return;

        oncePerUpdateMove = true;
        oncePerUpdateAI = true;

        CheckOtherTargets();            
        
        // Compares squared distance, so 2 means about 1.41 units. The boss melees only inside that
        // range and off cooldown; otherwise it chases and may act.
        if ((transform.position - _target.position).sqrMagnitude > 2 || Time.time < nextAttack)
        {
            if (Time.time > circleOrbsTime)
            {
                // Split: above 0.8 Skill (20%), 0.2 to 0.8 Arch (60%), otherwise Expl (20%).
                float chance = Random.value;

                if (chance > 0.8f)
                    anim.SetTrigger("Skill");
                else if (chance > 0.2f)
                {
                    // Below level 4 it fires 3 arches above 60% HP and 5 below that. From level 4
                    // it fires 5 above 50% HP and 7 below.
                    if (_creature.lvl < 4)
                    {
                        if (_creature.HP_cur > (_creature.HP_max * 0.6f))
                            multiArch = 3;
                        else
                            multiArch = 5;
                    }
                    else if (_creature.HP_cur > (_creature.HP_max * 0.5f))
                        multiArch = 5;
                    else
                        multiArch = 7;

                    anim.SetTrigger("Arch");
                }
                else
                    anim.SetTrigger("Expl");

                // Short default delay, 3 s with circleOrbsTimeNext 15. UseSkill and InstanceExpl
                // replace it with a longer random delay.
                circleOrbsTime = Time.time + circleOrbsTimeNext * 0.2f;
            }

            // Movement uses a 2-unit real distance. Between about 1.41 and 2 units while on
            // cooldown, the boss holds position.
            if (Vector2.Distance(transform.position, _target.position) > 2)
                Move((_target.position - transform.position).normalized);
		}        
		else
		{
            Attack(0);
            nextAttack = Time.time + _creature.attackCD;            
		}        
	}

	public enum skills
	{
		createCircleOrbs
	}
	
    public void InstanceExpl()
    {
        // Next action in 9 to 21 s with circleOrbsTimeNext 15.
        circleOrbsTime = Time.time + circleOrbsTimeNext * Random.Range(0.6f,1.4f);
        
        GameObject fire = Instantiate(fireExpl, transform.position, Quaternion.identity);
        // Parenting to the boss lets the effect follow it until it is destroyed 2 s later.
        fire.transform.SetParent(transform);
        Destroy(fire, 2);
    }    

	public void ExplEffect()
	{
        // Hits every collider within 4 units. The Creature check comes first, so an object with
        // both components takes only creature damage. Same-faction creatures fall through to the
        // Container test.
        Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, 4);
        
		foreach (var coll in colls)
		{
			if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction)
			{
				coll.GetComponent<Creature>().SetDamage(_creature.attackDamage, 1f, false, null, false, false, null);
			}
			else if (coll.GetComponent<Container>())
			{
				coll.GetComponent<Container>().SetDamage(1, false);
			}
		}

        Camera.main.GetComponent<CameraController>().Shake(0.8f, 0.12f);        
	}

	public void UseSkill()
	{
        circleOrbsTime = Time.time + circleOrbsTimeNext * Random.Range(0.6f, 1.4f);

        SkillCircleOrbs();
	}

    private void SkillCircleOrbs()
    {
        // Removes any earlier ring so that only one set of orbs exists.
        if (circleParent.childCount > 0)
        {
            for (int i = circleParent.childCount - 1; i >= 0; --i)
            {
                Destroy(circleParent.GetChild(i).gameObject);
            }
        }

        // Four orbs 3 units away along the axes, each turned a further 90 degrees. Subtracting z
        // -1 places them one unit further along z than the boss.
        Instantiate(circleOrb, transform.position - new Vector3(0, 3, -1), Quaternion.Euler(0, -270, 0)).transform.parent = circleParent;
        Instantiate(circleOrb, transform.position - new Vector3(3, 0, -1), Quaternion.Euler(0, -180, 0)).transform.parent = circleParent;
        Instantiate(circleOrb, transform.position - new Vector3(0, -3, -1), Quaternion.Euler(0, -90, 0)).transform.parent = circleParent;
        Instantiate(circleOrb, transform.position - new Vector3(-3, 0, -1), Quaternion.Euler(0, -0, 0)).transform.parent = circleParent;

        if (_creature.HP_cur < _creature.HP_max * 0.4f)
        {            
            // Below 40% HP, four diagonal orbs are added. The normalized vector includes z, so
            // (3,3,-1) scaled to length 2 gives about 1.38 on each axis, roughly 1.95 units out in
            // the plane.
            Instantiate(circleOrb, transform.position - new Vector3(3, 3, -1).normalized * 2, Quaternion.Euler(45, -270, 0)).transform.parent = circleParent;
            Instantiate(circleOrb, transform.position - new Vector3(3, -3, -1).normalized * 2, Quaternion.Euler(135, -180, 0)).transform.parent = circleParent;
            Instantiate(circleOrb, transform.position - new Vector3(-3, -3, -1).normalized * 2, Quaternion.Euler(225, -90, 0)).transform.parent = circleParent;
            Instantiate(circleOrb, transform.position - new Vector3(-3, 3, -1).normalized * 2, Quaternion.Euler(315, 0, 0)).transform.parent = circleParent;
        }

        if (circleParent.childCount > 0)
        {
            for (int i = circleParent.childCount - 1; i >= 0; --i)
            {
                // Every orb in the ring is scheduled for removal after circleOrbsTimeActive (8 s
                // by default).
                Destroy(circleParent.GetChild(i).gameObject, circleOrbsTimeActive);
            }
        }
    }
}
