/*
 * Runs a paladin boss with a second phase and a rock petrification phase. Start scales health and
 * Container prices by a saved level, sets regeneration and hides the health bar. InitBoss starts a
 * coroutine that locks both doors, switches the music and camera, holds the player, and sets
 * FightStarted after 1.5 s. FixedUpdate then chooses among moving, hammer throw, shield arch,
 * block toggling, melee, the 360 attack and a walk to rockPosition that starts the rock phase.
 * Update only rotates toward the target outside rock states. Public methods such as RockEvent,
 * SecondPhaseEvent, HummerSkillEvent and Attack360Event apply the effects themselves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossAI_Paladin : BossAI
{
    public GameObject HummerChild;
    public GameObject SecondHandLeft;
    public GameObject SecondHandRight;
    public GameObject HummerGo;
    public GameObject Particles2;

    public UO_Door doorEnter;
    public UO_Door doorExit;

    /// <summary>
    /// Alternates on each HummerSkillEvent call. False means the hammer is held and the next call
    /// throws it.
    /// </summary>
    bool hummerSkill;
    float nextSkill;
    bool block;
    float blockNext;
    bool secondPhase;

    public GameObject RockParticles;
    public GameObject RockParticlesBack;
    public Debuff RockDebuff;
    public Vector2 rockPosition;
    /// <summary>
    /// rockPhaseStart means the boss is walking to rockPosition. rockPhase means it is frozen and
    /// casting, and FixedUpdate skips all logic while it is set.
    /// </summary>
    bool rockPhase;
    bool rockPhaseStart;
    public float rockMainCD = 20;
    public float rockTime = 5;
    public float rockCD = 0.05f;
    /// <summary>
    /// Time.time before which no new rock phase may begin. It starts at 0, so a rock phase is
    /// possible as soon as HP allows.
    /// </summary>
    float rockTimer;
    public float rockRange = 2;
    /// <summary>
    /// Current petrification radius. It grows during RockCoroutine and is drawn by OnDrawGizmos.
    /// </summary>
    float range;

    [Header("Paladin SFXs")]
    public AudioClip SFX_Scream;
    public AudioClip[] SFX_Abyss;
    public AudioClip[] SFX_StoneCrashes;

    void Start ()
    {        
        // The health bar stays hidden until InitBossCoroutine shows it.
        hp1.transform.parent.gameObject.SetActive(false);

        _creature.lvl = PlayerPrefs.GetInt("PaladinBoss");
        // Each level adds half the base maximum, e.g. 200 at level 2 becomes 400.
        _creature.HP_max += ((_creature.HP_max * _creature.lvl) / 2);
        _creature.HP_cur = _creature.HP_max;

        Container[] cList = FindObjectsOfType<Container>();

        if (cList.Length > 0)
        {
            foreach (Container c in cList)
            {
                c.price += c.price * 0.15f * Mathf.Clamp(_creature.lvl, 0, 10);
            }
        }

        _creature.Init();
        // Set after Init. The boss regenerates 30 before the fight, and InitBossCoroutine drops
        // this to 0.
        _creature.HP_reg = 30;

        FindObjectOfType<CameraController>().useBossArenaOffset = false;
        FindObjectOfType<CameraController>().transform.position = FindObjectOfType<GenerationManager>().customCharacterPosition;       

        // The second-phase hands stay invisible until SecondPhaseEvent sets them to white.
        SecondHandLeft.GetComponent<SpriteRenderer>().color = Color.clear;
        SecondHandRight.GetComponent<SpriteRenderer>().color = Color.clear;
        anim.SetFloat("animSpeed", animSpeed);
    }

    public void InitBoss()
    {
        StartCoroutine(InitBossCoroutine());
    }

    IEnumerator InitBossCoroutine()
	{
        _creature.HP_reg = 0;

        FindObjectOfType<CameraController>().useBossArenaOffset = true;
        FindObjectOfType<MusicController>().ChangeState(MusicController.MUSIC_STATE.BOSS);

        anim.SetTrigger("Init");
        SecondHandLeft.GetComponent<SpriteRenderer>().color = Color.clear;
        SecondHandRight.GetComponent<SpriteRenderer>().color = Color.clear;
        StartCoroutine(CameraClampCoroutine());
        anim.SetFloat("animSpeed", animSpeed);

        // OnUse is called only when the door shows open, which shuts the player in. Both doors
        // then require a key.
        if (doorEnter.Opened.activeInHierarchy)
            doorEnter.OnUse();

        doorEnter.needKey = true;
        doorExit.needKey = true;


        hp1.transform.parent.gameObject.SetActive(true);
        targetPC = FindObjectOfType<PlayerController>();
		mob = GetComponent<Mob>();

		targetPC.playerTarget = mob;

		ActivateSpawners(false);        
        
        targetPC.Staing(0);
        targetPC.SetSpawnedMobsPositions(false);

        
        UpdateStatsUI();

        yield return new WaitForSeconds(1.0f);

        // The floor name comes from the localization key "locations_" plus the current location.
        FindObjectOfType<GameManager>().ShowMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("locations_" + FindObjectOfType<GameManager>().location), FindObjectOfType<GameManager>().ShowFloorNameSound);
        Camera.main.GetComponent<CameraController>().controled = true;

        yield return new WaitForSeconds(0.5f);
        targetPC.Staing(1);

        _target = targetPC.transform;        
        FightStarted = true;
	}

    IEnumerator CameraClampCoroutine()
    {
        CameraController CC = FindObjectOfType<CameraController>();

        // Raises the camera's minimum y by 10 units per second until it reaches 8.8, about 0.88 s
        // from 0. The minimum x is set to 0 on every step.
        while (CC.minPosition.y < 8.8f)
        {            
            CC.minPosition = new Vector2(0, CC.minPosition.y + 10 * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }

	void FixedUpdate()
	{
        if (!FightStarted || rockPhase)
            return;
        
        oncePerUpdateMove = true;
        oncePerUpdateAI = true;

        CheckOtherTargets();
        // mag is a squared distance, so the thresholds below mean 3 ≈ 1.73, 5 ≈ 2.24, 2.4 ≈ 1.55
        // and 0.6 ≈ 0.77 units.
        float mag = (_target.position - transform.position).sqrMagnitude;
        Vector3 dir = _target.position - transform.position;
        float angle = Vector2.Angle(dir, transform.right);

        // While heading to rockPosition, all other behaviour is skipped. Within 1 unit the rock
        // phase begins.
        if (rockPhaseStart)
        {
            mag = (rockPosition - (Vector2)transform.position).sqrMagnitude;
            MoveMain(rockPosition, mag);                       

            if (mag < 1)
            {
                StartRockPhase();                
            }

            return;
        }

        // At staing 0 the body is stopped each tick, and every branch below that moves or attacks
        // also requires staing > 0.
        if (staing == 0)
            rigid.velocity = Vector2.zero;

        // secondPhase is set as soon as HP drops below 45%, so the trigger fires only once. The
        // visual and stat changes happen in SecondPhaseEvent.
        if (!secondPhase && _creature.HP_cur < _creature.HP_max * 0.45f)
        {
            anim.SetTrigger("SecondPhase");
            secondPhase = true;
            return;
        }

        // Below 60% HP and past rockTimer, each tick has a 5% chance to begin the walk to
        // rockPosition.
        if (!rockPhase && Time.time > rockTimer && _creature.HP_cur < _creature.HP_max * 0.6f && Random.value < 0.05f)
        {
            rockPhaseStart = true;          
            return;
        }

        anim.SetBool("Block", block);

        // && binds tighter than ||, so this reads (mag > 3 or a 20% roll while facing within 45
        // degrees) and staing > 0.
        if ((mag > 3 || Random.value < 0.2f && angle < 45) && staing > 0)
			{
					if (ObstacleToTarget(_target.position))
                    {
						MoveMain(_target.position, mag);                          
                    }
					else if (mag > 5 && angle < 15 && Random.value < 0.25f)
					{
					    if (Random.value < 0.1f && Time.time > nextSkill && !HummerGo.activeInHierarchy)
						{					
		      				UseHummerSkill();
						}
                        else if (Random.value < 0.03f && Time.time > archNext)
                        {
                            ShieldArch();
                        }
					}
                    else if (!secondPhase && Random.value < 0.1f && Time.time > blockNext)
					{
						// First phase only: toggles the shield, slowing to 0.8 speed while
						// blocking, then waits shieldCD before toggling again.
						block = !block;

						if (block)
						{
                            speed_mod = 0.8f;
                        }
						else
                        {
                            speed_mod = 1f;
						}

                            anim.SetBool("Block", block);
                            blockNext = Time.time + shieldCD;
						
					}
					else if (mag > 0.6f)
					{
						MoveMain(_target.position, mag);                            
					}	                 
            }
            else if (secondPhase && angle > 40 && Random.value < 0.2f && Time.time > nextSkill && staing > 0)
            {
                // Used when the target is more than 40 degrees off the facing direction, with a 6
                // s skill cooldown.
                anim.SetTrigger("Attack360");
                nextSkill = Time.time + 6f;
            }
            else if (mag < 2.4f && Time.time > nextAttack && staing > 0 && angle < 30)
			{
				if (secondPhase && Random.value < 0.5f)
				{
                    if (Random.value < 0.75f)
                        anim.SetTrigger("AttackStr2");
                    else
                        anim.SetTrigger("AttackHunt2");
                }
				else if (angle < 15 && Random.value < 0.3f)
				{
	                 anim.SetTrigger("AttackHunt");
				}
				else if (Random.value < 0.75f)
				{		
	                Attack(0);
				}
				else
				{
	                Attack(3);
				}

                // The second phase halves the melee cooldown, e.g. attackCD 2 becomes 1 s.
                nextAttack = Time.time + (secondPhase ? _creature.attackCD * 0.5f : _creature.attackCD);                     
			}
			else if (mag > 0.6f)
			{				
			    MoveMain(_target.position, mag);                   
			}                    
	}

	void Update()
	{
        if (_target == null)
            return;

        UpdateStatsUI();

		if (!rockPhaseStart && !rockPhase)
        {			
			Rotate((_target.position - transform.position));
		}
	}

    private void StartRockPhase()
    {
        // Sets the frozen casting state. The effect starts from RockEvent, and RockCoroutine
        // clears the state when it finishes.
        rockPhase = true;
        staing = 0;
        rigid.velocity = Vector2.zero;
        rigid.constraints = RigidbodyConstraints2D.FreezeAll;        

        anim.SetBool("rockPhase", true);
    }

    public void RockEvent()
    {
        InstParticles(0);
        StartCoroutine(RockCoroutine());
    }

    /// <summary>
    /// Every rockCD seconds for rockTime seconds, petrifies enemy creatures on the targets mask
    /// inside a radius that grows from rockRange up to 6.5.
    /// </summary>
    IEnumerator RockCoroutine()
    {
        RockParticles.SetActive(true);
        float time = Time.time + rockTime;
        range = rockRange;
        bool inst = false;

        while (Time.time < time)
        {
            // Growth is per loop pass, not per second. With fixedDeltaTime 0.02 and rockCD 0.05 it
            // is about 1 unit per second, so 2 to 6.5 takes around 4.5 s.
            range += Time.fixedDeltaTime * 2.5f;
            range = Mathf.Clamp(range, rockRange, 6.5f);

            Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, range, targets);
                        
            foreach (var coll in colls)
            {
                if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction)
                {
                    coll.GetComponent<Creature>().AddPetrification(RockDebuff);
                }
            }

            // Once, in the last 0.4 s, spawns the closing effect, which is removed after 5 s.
            if (!inst && time - Time.time < 0.4f && RockParticlesBack != null)
            {
                Destroy(Instantiate(RockParticlesBack, transform.position, Quaternion.identity), 5f);
                inst = true;
            }

            yield return new WaitForSeconds(rockCD);
        }

        // The next rock phase may start no sooner than rockMainCD after this one ends. Both rock
        // flags are cleared and rotation-only freezing is restored.
        rockTimer = Time.time + rockMainCD;
        rockPhaseStart = false;
        rockPhase = false;

        anim.SetBool("rockPhase", false);

        RockParticles.SetActive(false);

        rigid.constraints = RigidbodyConstraints2D.FreezeRotation;        
    }

    void OnDrawGizmos()
    {
        if (rockPhase)
            Gizmos.DrawWireSphere(transform.position, range);
    }

    public void InstParticles(int i)
    {
        // i 0 spawns at the boss with a 0.4 shake, and i 1 spawns one unit ahead along
        // transform.right with a 0.3 shake.
        Destroy(Instantiate(Particles2, i == 0 ? transform.position : transform.position + transform.right, Random.rotation), 2);
        FindObjectOfType<CameraController>().Shake(0.4f - (i * 0.1f), 0.4f - (i * 0.1f));
        _creature.SFX.PlaySFX(SFX_StoneCrashes[Random.Range(0, SFX_StoneCrashes.Length)], transform.position);
    }

    public void SecondPhaseEvent()
    {
        for (int i = 0; i < 3; i++)
        {
            Instantiate(_creature.bloodSlimeParticle, transform.position - Vector3.forward + Vector3.one * (Random.value / 2), Quaternion.identity);
        }

        SecondHandLeft.GetComponent<SpriteRenderer>().color = Color.white;
        SecondHandRight.GetComponent<SpriteRenderer>().color = Color.white;

        ((Mob)_creature).mobClass = Mob.MobClassess.mutant;
        // The animation speed goes up 15% and is pushed to the animator.
        animSpeed *= 1.15f;
        anim.SetFloat("animSpeed", animSpeed);

        speed_rotate = 3;
        transform.localScale = Vector3.one * 1.6f;

        block = false;
        speed_mod = 1.3f;
        anim.SetBool("Block", block);
        // Blocking is dropped. The far-off blockNext matches the block branch, which already
        // requires the first phase.
        blockNext = Time.time + 99;
        
        // The phase change ends with an immediate 360 hit around the boss.
        Attack360Event();        
    }

    void UseHummerSkill()
	{
        // A short 5 s guard. HummerSkillEvent then sets the full useSkillCD.
        nextSkill = Time.time + 5f;
		anim.SetTrigger("Hummer");

		block = false;
		speed_mod = 1f;
		anim.SetBool("Block", block);
	}

    void ShieldArch()
    {
        archNext = Time.time + _creature.attackCD * 2f;        
        
        // More arches as HP falls: 3 above 88%, 5 above 15%, otherwise 7.
        if (_creature.HP_cur > _creature.HP_max * 0.88f)
            multiArch = 3;
        else if (_creature.HP_cur > _creature.HP_max * 0.15f)
            multiArch = 5;
        else
            multiArch = 7;

        anim.SetTrigger("Arch");
    }

	public void HummerSkillEvent()
	{
		// The first call throws: HummerGo appears at the held hammer's pose and the held copy
		// hides. The next call returns it. Each second-phase throw adds 1 to timeToActive and
		// makes the hammer follow.
		if (hummerSkill)
		{
			HummerChild.SetActive(true);
			HummerGo.SetActive(false);
		}
		else
		{
			HummerGo.SetActive(true);
			HummerGo.transform.position = HummerChild.transform.position;
			HummerGo.transform.rotation = HummerChild.transform.rotation;
			if (secondPhase)
				HummerGo.GetComponent<PaladinHummer>().timeToActive += 1;
			HummerGo.GetComponent<PaladinHummer>().follow = secondPhase;
			HummerChild.SetActive(false);
		}

		nextSkill = Time.time + useSkillCD;
		hummerSkill = !hummerSkill;
	}

	public void Attack360Event()
	{
        _creature.SFX.PlaySFX(SFX_Abyss[Random.Range(0, SFX_Abyss.Length)], transform.position);

		// Radius 1.8 on the targets mask. Enemy creatures take a fixed 2 damage and containers
		// take 1.
		Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, 1.8f, targets);
        
		foreach (var coll in colls)
		{
			if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction)
			{
				coll.GetComponent<Creature>().SetDamage(2, 1, false, null, false, false, null);
			}
			else if (coll.GetComponent<Container>())
			{
				coll.GetComponent<Container>().SetDamage(1, false);
			}
		}
	}

    public void PlaySFX_Scream()
    {
        _creature.SFX.PlaySFX(SFX_Scream, transform.position);
    }
}
