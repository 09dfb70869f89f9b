/*
 * Holds the health, stamina, poison and petrification state shared by player characters and mobs,
 * and runs their damage, death and timed-effect logic. SetDamage takes a raw hit and scales it
 * through facing, the wizard shield, blocking, armor, defence modifiers, crits and the player's
 * survival roll. It then subtracts the result and passes control to GetDamage for hit feedback and
 * to OnDie when the creature dies. Each frame, Update regenerates or drains HP and stamina,
 * applies damage over time once per second and counts down effect timers. AddEffect copies an
 * incoming effect and replaces any effect of the same type, and UseEffect then raises the modifier
 * fields. RemoveEffect lowers those same fields again, so the two switches must stay mirrored.
 */
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Many branches test whether this is a Character or a Mob and cast ctrl to PlayerController or
/// AIController to match. Init fetches the Controller and Animator from the same GameObject with
/// GetComponent.
/// </summary>
public class Creature : MonoBehaviour
{
    public bool lockAsTarget = true;
    public string creatureID;
    public int lvl;
    public int normalLvl;
    public Debuff stuning;
    public GameObject stuningParticles;
    public Sprite icon;

    [SerializeField] private float hpMax;
    private float HP;
    /// <summary>
    /// The getter adds the buff total hpMod to the serialized base, but the setter writes the base
    /// directly. Assigning 40 while hpMod is 10 makes the getter return 50.
    /// </summary>
    public float HP_max
    {
        get
        {
            return hpMax + hpMod;
        }
        set
        {
            hpMax = value;
        }
    }
    /// <summary>
    /// Every write is clamped to 0..HP_max, so callers that subtract damage or add healing never
    /// push HP below zero or above the maximum.
    /// </summary>
    public float HP_cur
    {
        get
        {
            return HP;
        }
        set
        {
            HP = Mathf.Clamp(value, 0, HP_max);
        }
    }
    [SerializeField] private float stMax;
    private float ST;
    public float PoisonMax = 10;
    public float PertificationMax = 8;

    /// <summary>
    /// The getter adds mpMod to the base. For a wizard character holding a shield, it also adds
    /// that shield's Armor value.
    /// </summary>
    public float ST_max
    {
        get
        {
            return stMax + mpMod + (this is Character && ((Character)this).charClass == CharacterClasses.WIZARD && ((Character)this).Shield ? ((Character)this).Shield.Armor : 0);
        }
        set
        {
            // The setter shifts the base by the difference, so afterwards the getter returns
            // exactly the assigned value under the current modifiers. Example: stMax 50 with mpMod
            // 10 reads 60. ST_max -= 15 then assigns 45, stMax becomes 35, and the getter reads
            // 45.
            stMax += value - ST_max;
        }
    }
    public float ST_cur
    {
        get
        {
            return ST;
        }
        set
        {
            ST = Mathf.Clamp(value, 0, ST_max);
        }
    }

    private float pois;
    /// <summary>
    /// Poison build-up gauge, capped at PoisonMax plus a tenth per level; with PoisonMax 10 at
    /// level 5 the cap is 10.5. AddPoison compares the gauge with a threshold one tenth lower, so
    /// the threshold can always be reached.
    /// </summary>
    public float PoisonCur
    {
        get
        {
            return pois;
        }
        set
        {
            pois = Mathf.Clamp(value, 0, (PoisonMax + lvl * 0.1f));
        }
    }

    private float pert;
    /// <summary>
    /// Petrification build-up gauge, capped the same way as the poison gauge. AddPetrification
    /// triggers at one tenth below the cap, and Update drains the gauge by one unit per second.
    /// </summary>
    public float PertificationCur
    {
        get
        {
            return pert;
        }
        set
        {
            pert = Mathf.Clamp(value, 0, (PertificationMax + lvl * 0.1f));
        }
    }

    /// <summary>
    /// Read straight from the controller, so it is only valid after Init has assigned ctrl.
    /// </summary>
    public Vector2 Direction
    {
        get
        {
            return ctrl.Direction;
        }
    }

    /// <summary>
    /// Base stamina gained per second. Update multiplies it by stMod each frame.
    /// </summary>
    public float ST_reg = 3;


    public GameEnums.Factions faction;
    public float HP_reg;
    /// <summary>
    /// When set, Init fills HP and stamina to their maxima.
    /// </summary>
    public bool FullHP = true;
    public int mobPrice;
    /// <summary>
    /// While true, SetDamage ignores every hit. ImmortalCoroutine sets it for a short window.
    /// </summary>
    protected bool Immortal;
    public GameObject bloodParticle;
    public GameObject bloodSlimeParticle;
    public GameObject bloodGo;
    public GameObject[] dead;
    public Controller ctrl;

    public PopupTextManager Popup;
    public GameManager GM;

    public Material NormalMaterial;
    public Material DamagedMaterial;

    public bool checkPet = true;

    [Header("Effects")]
    public Buff DefenceOnStart;
    /// <summary>
    /// hpDamagePerSecond is a fraction of HP_max lost per second in Update, and it blocks natural
    /// regeneration while it is nonzero. hpDamagePerSecond_temp holds the NecroRessurection value,
    /// which OnDeath_Root hands to the resurrected mob.
    /// </summary>
    public float hpDamagePerSecond, hpDamagePerSecond_temp;

    [Header("Audio")]
    public AudioClip[] StepsSound;
    public AudioClip[] HitSound;
    public AudioClip BowSound;
    public AudioClip[] GetDamageSound;
    public AudioClip DeathSound;
    public AudioClip ExplosionSound;
    public AudioClip ShieldHit;
    public AudioClip WizShieldSound, WizHealSound, WizCntrlSound;
    public AudioClip[] FireCoroutineSound;
    public AudioClip LevelUpSFX;
    public SFXController SFX;

    #region ATTACK PARAMETRS
    public float attackDistance = 0.3f;
    public float attackRange = 0.6f;
    public float attackCD = 0.2f;
    public float attackDamage = 3;
    /// <summary>
    /// Scales base damage by the accumulated damageMod fraction: attackDamage 3 with damageMod 0.2
    /// gives 3.6.
    /// </summary>
    public virtual float Damage
    {
        get
        {
            return attackDamage * (1 + damageMod);
        }
    }
    /// <summary>
    /// Length of the invulnerability window after a hit. ImmortalCoroutine halves it for
    /// non-characters.
    /// </summary>
    public float immortalCD = 0.2f;
    /// <summary>
    /// The Range attribute applies to blockMod. blockMod is the damage multiplier for blocking
    /// creatures that are not warrior characters.
    /// </summary>
    [Range(0, 1)]

    public float blockMod = 0.3f;

    public float attackSTPrice = 5;

    public float stunningMod = 1;
    #endregion

    #region EFFECTS PARAMETRS

    /// <summary>
    /// Per-frame stamina regeneration multiplier. Only characters recompute it in Update, so other
    /// creatures keep 1.
    /// </summary>
    private float stMod = 1;
    public bool canRegen = true;
    private System.Collections.Generic.List<GameObject> bloodList = new System.Collections.Generic.List<GameObject>();
    /// <summary>
    /// Running totals that UseEffect adds to and RemoveEffect subtracts from. damageMod, defenceMod
    /// and debuffGetDamageMod are fractions used as multipliers in Damage and SetDamage.
    /// </summary>
    protected float hpReg_mod, stReg_mod;
    protected float hpMod;
    protected float mpMod;
    protected float damageMod;
    protected float xpMod;
    protected float debuffDamage;
    protected float debuffGetDamageMod;
    protected float defenceMod;
    protected float necrBloodHpRes;
    protected float armorMod;

    public float getGoldModEffect = 0;
    public bool GetGoldNow;

    /// <summary>
    /// Flags raised by particular buffs or debuffs and read by SetDamage, CheckBerserkerSpecials
    /// and OnDeath_Root. Removing the effect clears the flag again.
    /// </summary>
    protected bool maxDefence,
                    rageDamageMod,
                    combatMadness,
                    battleHPonKill,
                    necroLife,
                    necroRessurection,
                    explOnDie;

    /// <summary>
    /// Active effects. Entries come from AddEffect as copies, or are the instance passed to
    /// UseEffect. Entries whose time is 0 never expire in UpdateBuffs.
    /// </summary>
    public System.Collections.Generic.List<IEffect> buffsList = new System.Collections.Generic.List<IEffect>();
    /// <summary>
    /// Stack counters for Rage and BattleMad, each capped at 15. On removal, one hundredth per
    /// stack is subtracted and the counter resets.
    /// </summary>
    private int rageKilledCount, combatMadKilledCount;

    public SFLight light;
    public bool torch;
    public bool shield_AddDamage, shield_heal;

    public GameObject ShieldEffectPrefab;

    #endregion EFFECTS PARAMETRS

    /// <summary>
    /// Skill levels that Init reads from PlayerPrefs, for characters only. For other creatures they
    /// stay zero, so each formula that uses them reduces to its base constant.
    /// </summary>
    private int warSpec1, warSpec2, warSpec3, wizSpec3;
    /// <summary>
    /// Time before which the player's survival roll in SetDamage cannot fire again; each trigger
    /// pushes it 30 seconds ahead.
    /// </summary>
    private float nextAliveMiracle;
    /// <summary>
    /// Earliest time an AI may switch its target to a new attacker.
    /// </summary>
    private float nextTargetChange;
    protected PlayerInputManager PIM;
    /// <summary>
    /// Time of the next once-per-second damage-over-time tick.
    /// </summary>
    private float nextPoison;

    /// <summary>
    /// Unity calls Start once. Init can also be called directly, as OnDeath_Root does for a
    /// resurrected mob.
    /// </summary>
    void Start()
    {
        Init();
    }

    public virtual void Init()
    {
        // Returns at once when PIM already holds a reference. Characters set PIM near the end of
        // this method, and UpdateBuffs sets it for any creature when an effect expires, so later
        // calls then do nothing.
        if (PIM)
        {
            return;
        }
        ctrl = GetComponent<Controller>();
        Popup = FindObjectOfType<PopupTextManager>();
        GM = FindObjectOfType<GameManager>();
        SFX = FindObjectOfType<SFXController>();

        // Boss mobs get no stun particles. For everyone else, the prefab reference is replaced by
        // an inactive instance under the first child, 0.15 units up, which stun handling toggles.
        if (!(this is Mob) || ((Mob)this).mobPriority != Mob.MobPriority.boss)
        {
            if (stuningParticles != null)
            {
                stuningParticles = Instantiate(stuningParticles, transform.GetChild(0));
                stuningParticles.transform.localPosition = new Vector2(0, 0.15f);
                stuningParticles.SetActive(false);
            }
        }

        if (FullHP)
        {
            HP_cur = HP_max;
            ST_cur = ST_max;
        }
        if (ctrl.wizShield != null)
        {
            ctrl.wizShield.SetActive(false);
        }
        // An empty or missing list is replaced with a fresh one, but a list that already holds
        // effects is kept.
        if (buffsList == null || buffsList.Count == 0)
        {
            buffsList = new System.Collections.Generic.List<IEffect>();
        }

        // PlayerPrefs.GetInt returns 0 for a missing key, so an unsaved skill counts as level 0.
        if (this is Character)
        {
            warSpec1 = PlayerPrefs.GetInt("skill_block");
            warSpec2 = PlayerPrefs.GetInt("skill_blockIron");
            warSpec3 = PlayerPrefs.GetInt("blockWalkable");
            wizSpec3 = PlayerPrefs.GetInt("skill_wizShield");
            PIM = FindObjectOfType<PlayerInputManager>();
            light = GetComponentInChildren<SFLight>();
        }

        // The name check keeps repeated Init calls from adding a second shield effect.
        if (ShieldEffectPrefab && !transform.Find("ShieldEffect"))
        {
            Instantiate(ShieldEffectPrefab, transform.GetChild(0)).name = "ShieldEffect";
        }

        // Rebind resets the animator before the speed parameters are set from the controller.
        GetComponent<Animator>().Rebind();
        GetComponent<Animator>().SetFloat("speed", ctrl.animSpeed);
        GetComponent<Animator>().SetFloat("speedAttack", 1);
    }


    /// <summary>
    /// Flips applyRootMotion twice, half a second apart, so it ends at its starting value, then
    /// rebinds the animator.
    /// </summary>
    System.Collections.IEnumerator AnimatorReset()
    {
        yield return new WaitForSeconds(0.5f);
        GetComponent<Animator>().applyRootMotion = !GetComponent<Animator>().applyRootMotion;
        yield return new WaitForSeconds(0.5f);
        GetComponent<Animator>().applyRootMotion = !GetComponent<Animator>().applyRootMotion;
        GetComponent<Animator>().Rebind();
    }

    /// <summary>
    /// Stops every coroutine this component started whenever the component becomes enabled.
    /// </summary>
    void OnEnable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Does nothing while canRegen is false. Otherwise the gain goes through HP_cur and is clamped
    /// to HP_max, but the popup still shows the full requested amount to one decimal.
    /// </summary>
    public void AddHP(float value)
    {
        if (canRegen)
        {
            HP_cur += value;

            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), value.ToString("F1"), Color.green);
        }
    }


    /// <summary>
    /// Parameters as used below: critical is a percent chance, and notPlayerDamage suppresses the
    /// untargeted-AI bonus. source is cast to MonoBehaviour and Controller, and strAttack can break
    /// a block. ignoreShield skips both the wizard shield and blocking, and arrowSource enables
    /// reflected projectiles.
    /// </summary>
    public void SetDamage(float dmg, float critical = 1, bool notPlayerDamage = false, UnityEngine.Object source = null, bool strAttack = false, bool ignoreShield = false, ArrowController arrowSource = null)
    {
        if (Immortal)
        {
            return;
        }


        // A creature with no HP left ignores further hits.
        if (HP_cur <= 0)
        {
            return;
        }


        // angle is measured between the direction to the attacker and the creature's right axis.
        // Above 80 degrees damage rises by 25%, and above 140 by 50%. With no source the angle
        // stays 0, which the warrior block step later treats as within 60 degrees and halves.
        float angle = 0;
        if (source != null)
        {
            Vector3 hitFrom = ((MonoBehaviour)source).transform.position - transform.position;
            angle = Vector2.Angle(hitFrom, transform.right);
            if (angle > 140)
            {
                dmg *= 1.5f;
            }
            else if (angle > 80)
            {
                dmg *= 1.25f;
            }
        }



        // While the wizard shield is up, stamina pays for the hit and the hit shrinks. With
        // wizSpec3 at 2, a 10-damage hit costs 11.6 stamina and lands as 6.5. The shield switches
        // off once stamina reaches zero, but this hit still gets the reduction.
        if (!ignoreShield && this is Character && ((Character)this).charClass == CharacterClasses.WIZARD && ctrl.wizShield.activeInHierarchy)
        {
            ST_cur -= dmg * (1.2f - 0.02f * wizSpec3);
            dmg -= dmg * (0.15f + 0.1f * wizSpec3);

            if (ST_cur <= 0)
            {
                ctrl.wizShield.SetActive(false);
            }
        }
        // Blocking applies to non-mobs, ordinary mobs, and bosses controlled by BossAI_Paladin.
        // Short-circuiting means the Mob cast is only reached for mobs.
        if (!ignoreShield && (!(this is Mob) || ctrl is BossAI_Paladin || ((Mob)this).mobPriority != Mob.MobPriority.boss) && ctrl.anim.GetBool("Block"))
        {
            if (ShieldHit != null)
            {
                SFX.PlaySFX(ShieldHit, SFX.transform.position);
            }
            // Stamina is charged for the full hit before any block reduction, at 1.5 times the hit
            // under the detoxicate special. Running out ends the block, but this hit is still
            // reduced.
            ST_cur -= dmg * (ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec1_detoxicate ? 1.5f : 1);
            if (ST_cur <= 0)
            {
                ctrl.Block(false);
            }
           

            // A warrior character multiplies by BlockDefence first, then by a factor for its
            // special, then halves hits that arrive within 60 degrees of the right axis.
            if (this is Character && ((Character)this).charClass == CharacterClasses.WARRIOR)
            {
                /// war spec 1 - damage to arrows
                dmg *= ((Character)this).BlockDefence;
                // Mirrored damage uses the hit after BlockDefence but before this branch's
                // reduction. With warSpec1 at 3, 31% of that value is sent back, either as a
                // reversed copy of the incoming arrow or directly to a melee attacker. The warrior
                // keeps only 12%.
                if (ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec1_detoxicate )
                {
                    if (BuffsContainsType(BuffTypes.DamageMirror))
                    {
                        if (arrowSource)
                        {
                            Instantiate(arrowSource.gameObject, transform.position, transform.rotation).GetComponent<ArrowController>()
                                .Init(-arrowSource.dir, faction, dmg * (0.25f + 0.02f * warSpec1), 1, 1, 1, 1, 0, 1, null, false, ctrl);
                        }
                        // damage to melee attacker
                        else if (source is Controller)
                        {
                            ((Controller)source)._creature.SetDamage(dmg * (0.25f + 0.02f * warSpec1), 0, false, ctrl);
                        }
                    }
                    dmg *= Mathf.Clamp(0.15f - 0.01f * warSpec1, 0, 1);
                }
                /// war spec2
                else if (ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec2_getPain)
                {
                    // While damageMod is below 0.25 plus 0.02 per level, this adds a copy of
                    // ctrl.shield_DamageMod. Its value is the current DamageModMulti value plus 3,
                    // and AddEffect replaces any existing effect of the same type. With warSpec2
                    // at 2 the warrior keeps 23% of the hit.
                    if (damageMod < 0.25f + 0.02f * warSpec2)
                    {
                        Buff mod = new Buff
                            (ctrl.shield_DamageMod)
                        {
                            value = (BuffsContainsType(BuffTypes.DamageModMulti) ? BuffsGet(BuffTypes.DamageModMulti).value : 0) + 3
                        };
                        AddEffect(mod);
                    }
                    // With PushOnEnemyAttack active, a melee attacker is pushed back with force
                    // 50.
                    if (source is Controller)
                    {
                        if (BuffsContainsType(BuffTypes.PushOnEnemyAttack))
                        {
                            ((Controller)source).PushMe(50);
                        }
                    }
                    dmg *= Mathf.Clamp(0.25f - 0.01f * warSpec2, 0, 1);
                }
                /// war spec3
                else
                {
                    // Undead AI attackers have a 25% chance, plus 1% per level, to be stunned.
                    // Their hits are also cut to a tenth before the general factor of 0.35 minus
                    // 0.01 per level.
                    if (BuffsContainsType(BuffTypes.UndeadStunOnAttack))
                    {
                        if (source is AIController && ((Mob)((Controller)source)._creature).mobClass == Mob.MobClassess.undead)
                        {
                            if (UnityEngine.Random.value < 0.25f + 0.01f * warSpec3)
                            {
                                ((Controller)source)._creature.AddEffect(stuning);
                            }
                            dmg *= 0.1f;
                        }
                    }
                    dmg *= Mathf.Clamp(0.35f - 0.01f * warSpec3, 0, 1);
                }
                if (angle < 60)
                {
                    dmg *= 0.5f;
                }
            }
            else
            {
                // Any other blocker simply multiplies by blockMod, which defaults to 0.3.
                dmg *= blockMod;
            }
            // A strong attack can break the block. Mobs always roll, and characters roll only when
            // below 2 stamina; the chance is 8% for characters and 35% otherwise. A broken block
            // stuns the defender, and an AI defender cannot shield again for 4 seconds.
            if (strAttack)
            {
                if (!(this is Character) || ST_cur < 2)
                {
                    if (UnityEngine.Random.value < (this is Character ? 0.08f : 0.35f))
                    {
                        ctrl.Block(false);
                        if (ctrl is AIController)
                        {
                            ((AIController)ctrl).shieldCD = UnityEngine.Time.time + 4;
                        }
                        AddEffect(stuning);
                    }
                }

            }
        }

        // An AI hit by a controller of another faction switches its target to that attacker with a
        // 50% chance, at most once every 4 seconds.
        if ((ctrl is AIController && UnityEngine.Random.value < 0.5f && source != null && source is Controller && ((Controller)source).GetComponent<Creature>().faction != faction && Time.time > nextTargetChange))
        {
            ((AIController)ctrl)._target = ((Controller)source).transform;
            nextTargetChange = Time.time + 4;
        }

        // For characters, the armor reduction divides ArmorDefence by 300, 400 or 500 depending on
        // its band. From 450 upward a flat 0.1 multiplier applies instead.
        if (this is Character)
        {
            if (((Character)this).ArmorDefence > 0)
            {
                if (((Character)this).ArmorDefence < 200)
                {
                    dmg *= (1 - ((Character)this).ArmorDefence / 300);
                }
                else if (((Character)this).ArmorDefence < 300)
                {
                    dmg *= (1 - ((Character)this).ArmorDefence / 400);
                }
                else if (((Character)this).ArmorDefence < 450)
                {
                    dmg *= (1 - ((Character)this).ArmorDefence / 500);
                }
                else
                {
                    dmg *= 0.1f;
                }
            }
        }
        // Rage gains a stack on every hit taken, adding 0.01 to damageMod each time up to 15
        // stacks. RemoveEffect subtracts the gathered stacks.
        if (rageDamageMod && rageKilledCount < 15)
        {
            rageKilledCount++;
            damageMod += 0.01f;
        }

        // defenceMod lowers and debuffGetDamageMod raises incoming damage as fractions. With 0.1
        // and 0.2, a hit of 10 becomes 10.8.
        dmg *= 1 - defenceMod;
        dmg *= 1 + debuffGetDamageMod;

        bool isCrit = false;

        // Random.Range with integers returns 0..99, so critical is a percent chance. The default
        // of 1 crits 1% of the time, and 0 never crits.
        if (UnityEngine.Random.Range(0, 100) < critical)
        {
            isCrit = true;
            dmg *= 1.5f;
        }

        // An AI with no target that is hit by anything not flagged notPlayerDamage takes 1.5x,
        // shown as a crit, and targets a Controller source. This only applies when the crit roll
        // failed, so the two 1.5x factors never combine.
        if (!notPlayerDamage && !isCrit && GetComponent<AIController>() && GetComponent<AIController>()._target == null)
        {
            dmg *= 1.5f;
            if (source != null)
            {
                if (source is Controller)
                {
                    GetComponent<AIController>()._target = ((Controller)source).transform;
                }
            }
            isCrit = true;
        }

        // An AI with fireEffect answers an arrow hit by firing its own arrowGo back along the
        // reversed arrow direction, at half its Damage.
        if ((ctrl is AIController && ((AIController)ctrl).fireEffect && arrowSource != null && ctrl.arrowGo != null))
        {
            Instantiate(ctrl.arrowGo, transform.position, transform.rotation).GetComponent<ArrowController>()
                .Init(-arrowSource.dir, faction, Damage / 2f);
        }

        // The camera shakes when the player is hit or deals player damage, harder on crits. A
        // stealthed player also gets ChangeAlpha.
        if (ctrl is PlayerController || (source != null && source is PlayerController && !notPlayerDamage))
        {
            GM.CC.Shake(0.1f, isCrit ? 0.4f : 0.15f);
            if (GM.playerChar != null && GM.playerChar.ctrl.stealth)
            {
                GM.playerChar.ctrl.ChangeAlpha();
            }
        }

        // FullDefence cuts the final damage to 2%.
        if (maxDefence)
        {
            dmg *= 0.02f;
        }

        // The player's survival roll can fire at most once per 30 seconds. A lethal hit has a 10%
        // chance (20% for warriors) to leave 0.5 to 1.5 HP. Otherwise, a hit that would leave 6 HP
        // or less has a 10% chance to shrink to 30–60% of its size. With under 1.5 HP left, the
        // first case can make dmg negative, which heals.
        if (ctrl is PlayerController)
        {
            if (dmg > HP_cur && Time.time > nextAliveMiracle
                && UnityEngine.Random.value < 0.1f + ((this is Character && ((Character)this).charClass == CharacterClasses.WARRIOR) ? 0.1f : 0))
            {
                dmg = HP_cur - UnityEngine.Random.Range(0.5f, 1.5f);
                nextAliveMiracle = UnityEngine.Time.time + 30;
            }
            else if (HP_cur - dmg <= 6 && Time.time > nextAliveMiracle && UnityEngine.Random.value < 0.1f)
            {
                dmg *= UnityEngine.Random.Range(0.3f, 0.6f);
                nextAliveMiracle = UnityEngine.Time.time + 30;
            }
        }

        HP_cur -= dmg;

        // Negative damage, such as a mutant's inverted poison tick, shows a green heal popup and
        // returns before hit feedback and the death check. GM.floatValues decides whether one
        // decimal is shown.
        if (dmg >= 0)
        {
            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "-" + dmg.ToString(GM.floatValues ? "F1" : "F0"), Color.red, isCrit ? 3 : 1);
        }
        else
        {
            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + Mathf.Abs(dmg).ToString(GM.floatValues ? "F1" : "F0"), Color.green, isCrit ? 3 : 1);
            return;
        }

        GetDamage();

        // Non-characters die below 1 HP, while characters die only at 0, so a mob left with 0.6 HP
        // counts as dead. Survivors get ctrl.OnDamage.
        if (!(this is Character) && HP_cur < 1 || (this is Character) && HP_cur <= 0)
        {
            OnDie(source, strAttack);
        }
        else
        {
            ctrl.OnDamage();
        }
    }

    /// <summary>
    /// Passes the victim's HP_max to the killer's controller for its kill specials. A strong-attack
    /// kill under the conversion skill also heals the killer by 5% of that HP_max. It then shows
    /// one blood burst and plays the death sound before the overridable Death. Update also calls it
    /// on every frame while HP_cur is zero or below.
    /// </summary>
    void OnDie(UnityEngine.Object source = null, bool str = false)
    {
        if (source != null && source is Controller)
        {
            ((Controller)source).CheckBerserkerSpecials(HP_max);

            if (str && ((Controller)source).warriorSkill_Strength == WarriorSkillsStrength.spec1_conversion)
            {
                ((Controller)source)._creature.AddHP(HP_max * 0.05f);
            }
        }
        if (bloodParticle)
        {
            Destroy(Instantiate(bloodParticle, transform.position - transform.forward, Quaternion.identity), 1);
        }
        else if (bloodSlimeParticle)
        {
            Destroy(Instantiate(bloodSlimeParticle, transform.position - transform.forward, Quaternion.identity), 1);
        }
        if (SFX && DeathSound)
        {
            SFX.PlaySFX(DeathSound, transform.position);
        }
        Death();
    }

    void GetDamage()
    {
        // Bosses roll 30% for a continuous fire attack when that behaviour and its flag are set.
        // They flinch only 3.5% of the time, and only while staing is nonzero.
        if (this is Mob && ((Mob)this).mobPriority == Mob.MobPriority.boss)
        {
            if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.CONTINUS_FIRE_COROUTINE)
                    && ((AIController)ctrl).continusAttack
                    && UnityEngine.Random.value < 0.3f)
            {
                ((AIController)ctrl).UseContinusAttack(0, 0);
            }
            if (UnityEngine.Random.value < 0.035f && ctrl.staing != 0)
            {
                ctrl.anim.SetTrigger("GetDamage");
            }
        }
        else if (UnityEngine.Random.value < 0.35f)
        {
            // Other creatures flinch 35% of the time; characters flinch only when necroFire exists
            // and is inactive.
            if (!(this is Character) || (ctrl.necroFire && !ctrl.necroFire.activeInHierarchy))
            {
                ctrl.anim.SetTrigger("GetDamage");
            }
        }

        CreateBlood();

        // Characters fetch PlayerInputManager from the GameManager object if it is missing, then
        // flash the damage screen.
        if (this is Character)
        {
            if (PIM == null)
            {
                PIM = GM.GetComponent<PlayerInputManager>();
            }
            PIM.GetDamageScreen();
        }

        // A single sound plays directly, and with several a random one is picked. An empty array
        // plays nothing.
        if (GetDamageSound.Length == 1)
        {
            SFX.PlaySFX(GetDamageSound[0], transform.position);
        }
        else if (GetDamageSound.Length > 1)
        {
            SFX.PlaySFX(GetDamageSound[UnityEngine.Random.Range(0, GetDamageSound.Length)], transform.position);
        }
    }

    /// <summary>
    /// Checks every AIController within radius 4 that has no target. Each one for which
    /// ObstacleToTarget toward this position returns true is told to OverlapTargets(false).
    /// </summary>
    void AttackNoise()
    {
        Collider2D[] near = Physics2D.OverlapCircleAll(transform.position, 4);
        foreach (var obj in near)
        {
            if (obj.GetComponent<AIController>()
                    && obj.GetComponent<AIController>()._target == null
                    && obj.GetComponent<AIController>().ObstacleToTarget(transform.position))
            {
                obj.GetComponent<AIController>().OverlapTargets(false);
            }
        }
    }

    public void CreateBlood()
    {
        // 30% chance of a short blood burst, destroyed after one second.
        if (UnityEngine.Random.value < 0.3)
        {
            if (bloodParticle)
            {
                Destroy(Instantiate(bloodParticle, transform.position - transform.forward, Quaternion.identity), 1);
            }
            else if (bloodSlimeParticle)
            {
                Destroy(Instantiate(bloodSlimeParticle, transform.position - transform.forward, Quaternion.identity), 1);
            }
        }


        // Blood decals are skipped for undead mobs. One to three are spawned, since integer Range
        // excludes 4. On a dead creature the count doubles and the scatter square grows from ±0.5
        // to ±0.75.
        if (bloodGo != null)
        {
            if (!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.undead)
            {
                int count = UnityEngine.Random.Range(1, 4);
                float value = 1;
                if (HP_cur <= 0)
                {
                    count *= 2;
                    value = 1.5f;
                }
                for (int i = 0; i < count; i++)
                {
                    GameObject blood = Instantiate(bloodGo, (Vector2)transform.position + new Vector2(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f)) * value, Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)));
                    float g = UnityEngine.Random.Range(0, 0.5f);
                    float rand = UnityEngine.Random.Range(0, 0.2f);
                    Color OriginalColor = blood.GetComponent<SpriteRenderer>().color;
                    // Mutant blood gets a random green-dominant tint and an enabled
                    // CircleCollider2D. Other blood darkens the prefab colour by up to 0.2 per
                    // channel, with alpha between 0.6 and 1.
                    if (this is Mob && ((Mob)this).mobClass == Mob.MobClassess.mutant)
                    {
                        blood.GetComponent<SpriteRenderer>().color = new Color(rand, 1 - g, rand, UnityEngine.Random.Range(0.75f, 1));
                        blood.GetComponent<CircleCollider2D>().enabled = true;
                    }
                    else
                    {
                        blood.GetComponent<SpriteRenderer>().color = new Color(OriginalColor.r - rand, OriginalColor.g - rand, OriginalColor.b - rand, UnityEngine.Random.Range(0.6f, 1));
                    }
                    // Decal lifetime shrinks as GM.bloodsGo grows. Under 35 decals each lives
                    // 35–80 s, under 50 it lives 15–25 s, and otherwise 6–18 s. UpdateBloodList
                    // runs before each new decal is added to that list.
                    if (GM.bloodsGo.Count < 35)
                    {
                        Destroy(blood, UnityEngine.Random.Range(35f, 80f));
                    }
                    else if (GM.bloodsGo.Count < 50)
                    {
                        Destroy(blood, UnityEngine.Random.Range(15f, 25f));
                    }
                    else
                    {
                        Destroy(blood, UnityEngine.Random.Range(6f, 18f));
                    }
                    GM.UpdateBloodList();
                    GM.bloodsGo.Add(blood);
                }
            }
        }
    }

    //virtual this can be overrided

    public virtual void Death()
    {
    }



    /// <summary>
    /// This is root function of death to handle all opperations
    /// </summary>
    public void OnDeath_Root()
    {
        // Explosion on death hits targets within 1.5 units that ObstacleToTarget reports as
        // unobstructed. Enemies take twice Damage, allies take 1, and containers take twice
        // Damage. Each creature hit still rolls the default 1% crit, and the optional OnUseGo
        // visual lasts 1.5 s.
        if (explOnDie)
        {
            if (BuffsContainsType(BuffTypes.DieExplosion) && BuffsGet(BuffTypes.DieExplosion).OnUseGo)
            {
                Destroy(Instantiate(BuffsGet(BuffTypes.DieExplosion).OnUseGo, transform.position, transform.rotation), 1.5f);
            }
            Collider2D[] around = Physics2D.OverlapCircleAll(transform.position, 1.5f);
            foreach (var obj in around)
            {
                if (obj.GetComponent<Creature>() && !ctrl.ObstacleToTarget(obj.transform.position))
                {
                    if (obj.GetComponent<Creature>().faction != faction)
                    {
                        obj.GetComponent<Creature>().SetDamage(Damage * 2, 1, false, null);
                    }
                    else if (obj.GetComponent<Creature>().faction == faction)
                    {
                        obj.GetComponent<Creature>().SetDamage(1, 1, false, null);
                    }
                }
                else if (obj.GetComponent<Container>() && !ctrl.ObstacleToTarget(obj.transform.position))
                {
                    obj.GetComponent<Container>().SetDamage(Damage * 2);
                }
            }
        }

        if (necroRessurection)
        {
            // Resurrection respawns the prefab whose path a child SavingObject holds. The new mob
            // joins the Human faction with no gold or XP value, keeps the same level and gets a
            // black tint. It searches for targets immediately. Its drain rate comes from
            // hpDamagePerSecond_temp, so if that is above zero it loses that fraction of HP_max
            // per second and never regenerates.
            Mob mob = Instantiate((GameObject)Resources.Load(GetComponentInChildren<SavingObject>().path), transform.position, transform.rotation).GetComponent<Mob>();
            if (mob)
            {
                mob.faction = GameEnums.Factions.Human;
                mob.mobPrice = 0;
                mob.XP_price = 0;
                mob.lvl = lvl;
                mob.Init();
                mob.hpDamagePerSecond = hpDamagePerSecond_temp;
                mob.uncheckInGM = true;
                mob.GetComponentInChildren<SpriteRenderer>().color = Color.black;
                mob.GetComponent<AIController>().OverlapTargets();
            }
        }
        else if (necroLife)
        {
            // Otherwise NecroLife heals each creature of another faction within radius 4 that has
            // a clear line. Each gets (HP_max + necrBloodHpRes) divided by the number of all
            // colliders found, not only the healed ones. With 3 colliders, HP_max 30 and 6 bonus,
            // each gets 12.
            Collider2D[] around = Physics2D.OverlapCircleAll(transform.position, 4);
            if (around.Length > 0)
            {
                foreach (var obj in around)
                {
                    if (obj.gameObject.GetComponent<Creature>() && obj.gameObject.GetComponent<Creature>().faction != faction && !ctrl.ObstacleToTarget(obj.transform.position))
                    {
                        obj.GetComponent<Creature>().AddHP((HP_max + necrBloodHpRes) / around.Length);
                    }
                }
            }
        }
    }
    protected void Update()
    {
        // Finds any missing scene references every frame, and does nothing further while no
        // GameManager exists.
        if (!SFX)
        {
            SFX = FindObjectOfType<SFXController>();
        }
        if (!Popup)
        {
            Popup = FindObjectOfType<PopupTextManager>();
        }
        if (!GM)
        {
            GM = FindObjectOfType<GameManager>();
        }
        if (!GM)
        {
            return;
        }



        // Natural regeneration runs only while canRegen is set and no percentage drain is active.
        // HunterSign sets hpReg_mod to -HP_reg, so the sum becomes zero.
        if (HP_cur < HP_max && hpDamagePerSecond == 0 && canRegen)
        {
            HP_cur += Time.deltaTime * (HP_reg + hpReg_mod);
        }

        // Warriors with the hollow-block special heal 0.5 plus 0.1 per warSpec3 level each second
        // while blocking, even during a drain.
        if (ctrl.warriorSkill_Special == WarriorSkillsSpecial.spec3_hollowBlock && this is Character && ctrl.anim.GetBool("Block"))
        {
            HP_cur += (0.5f + 0.1f * warSpec3) * UnityEngine.Time.deltaTime;
        }

        // hpDamagePerSecond is a fraction of HP_max per second: 0.05 on an HP_max of 40 drains 2
        // HP each second.
        if (hpDamagePerSecond > 0)
        {
            HP_cur -= HP_max * hpDamagePerSecond * Time.deltaTime;
        }

        // Checked every frame, with no source passed, so no killer is credited.
        if (HP_cur <= 0)
        {
            OnDie();
        }



        // Poison and bleeding damage ticks once per second through SetDamage, with shields
        // ignored. Mutant mobs receive it negated, which heals them. AI-controlled victims pass
        // notPlayerDamage, so their tick never gets the untargeted 1.5x bonus.
        if (debuffDamage > 0)
        {
            if (UnityEngine.Time.time > nextPoison)
            {
                SetDamage(this is Character || (this is Mob && ((Mob)this).mobClass != Mob.MobClassess.mutant) ? debuffDamage : -debuffDamage, 1, !(ctrl is PlayerController), null, false, true);
                nextPoison = UnityEngine.Time.time + 1;
            }
        }
        else
        {
            // With no poison active, the gauge drains one unit per second.
            PoisonCur -= UnityEngine.Time.deltaTime;
        }

        if (PertificationCur > 0)
        {
            PertificationCur -= UnityEngine.Time.deltaTime;
        }


        // For characters, blocking regenerates stamina at 30%, an active wizard shield drains it
        // at 30%, and stealth or running drains it at 50%. Otherwise the rate is 1 plus stReg_mod.
        // With ST_reg 3, a running character loses 1.5 stamina per second.
        if (this is Character)
        {
            stMod = ctrl.anim.GetBool("Block") ? 0.3f : ctrl.wizShield.activeInHierarchy ? -0.3f : (ctrl.stealth || ctrl.run) ? -0.5f : 1 + stReg_mod;
        }

        ST_cur += UnityEngine.Time.deltaTime * ST_reg * stMod;
        ST_cur = Mathf.Clamp(ST_cur, 0, ST_max);

        // Empty stamina drops the wizard shield and stealth and releases the RP panel. The cast
        // assumes every Character runs a PlayerController.
        if (ST_cur <= 0 && this is Character)
        {
            if (ctrl.wizShield) ctrl.wizShield.SetActive(false);
            if (ctrl.stealth) ctrl.ChangeAlpha();
            ((PlayerController)ctrl).RP.panelPress = false;
        }
        UpdateBuffs();
    }

    /// <summary>
    /// Counts down timeReal for effects whose time is nonzero; time 0 marks a permanent effect. At
    /// the first expired entry it removes it and calls itself to rescan the shortened list. It then
    /// refreshes the buff panel and returns, so the loop never continues over indexes shifted by
    /// the removal.
    /// </summary>
    private void UpdateBuffs()
    {
        if (buffsList.Count > 0)
        {
            for (int j = 0; j < buffsList.Count; j++)
            {
                if (buffsList[j].time != 0)
                {
                    if (buffsList[j].timeReal > 0)
                    {
                        buffsList[j].timeReal -= UnityEngine.Time.deltaTime;
                    }
                    else
                    {
                        RemoveEffect(buffsList[j]);
                        UpdateBuffs();
                        if (PIM == null)
                        {
                            PIM = FindObjectOfType<PlayerInputManager>();
                        }
                        PIM.UpdateBuffsList();
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// While combat madness is on, each call raises debuffGetDamageMod by 0.01, up to 15 times.
    /// While rapture is on, the slain creature's HP_max is passed on to the controller's heal.
    /// </summary>
    public void CheckBerserkerSpecials(float hp_Max)
    {
        if (combatMadness && combatMadKilledCount < 15)
        {
            combatMadKilledCount++;
            debuffGetDamageMod += 0.01f;
        }

        if (battleHPonKill)
        {
            ctrl.BersSpecAddHP(hp_Max);
        }
    }

    /// <summary>
    /// HP_add, MP_add, HealMe, Antidot and ThrowKnife act at once and are never stored. Other
    /// effects are copied into a new ScriptableObject, so timers run on the copy instead of the
    /// shared asset. Any existing effect of the same type is removed first, then UseEffect applies
    /// and stores the copy. Any effect that is not a Buff is cast as a Debuff.
    /// </summary>
    public void AddEffect(IEffect effect, bool pop = true)
    {
        if (effect == null)
        {
            return;
        }

        if (buffsList == null || buffsList.Count == 0)
        {
            buffsList = new System.Collections.Generic.List<IEffect>();
        }

        var buff = effect as Buff;

        if (buff != null && buff.buffType == BuffTypes.HP_add)
        {
            HP_cur += effect.value;
            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + effect.value.ToString("F1"), Color.green);
        }
        else if (buff != null && buff.buffType == BuffTypes.MP_add)
        {
            ST_cur += effect.value;
            Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + effect.value.ToString("F1"), Color.blue);
        }
        else if (buff != null && buff.buffType == BuffTypes.HealMe)
        {
            // Characters heal by HP_max minus the truncated current HP through Character.AddHP,
            // and their pets are healed too. At 20.7 of 50 HP this adds 30, clamped to 50. Every
            // creature also refills stamina and clears poison.
            if (this is Character)
            {
                ((Character)this).AddHP(HP_max - (int)HP_cur);
                ctrl.HealPets();
            }
            else
            {
                HP_cur = HP_max;
            }
            ST_cur = ST_max;
            RemoveEffect(DebuffTypes.Poison);
        }
        else if (buff != null && buff.buffType == BuffTypes.Antidot)
        {
            // Each RemoveEffect(DebuffTypes) call zeroes that debuff's whole contribution, not
            // just one entry's value.
            RemoveEffect(DebuffTypes.HunterSign);
            RemoveEffect(DebuffTypes.Slowly);
            RemoveEffect(DebuffTypes.Poison);
            RemoveEffect(DebuffTypes.Stun);
            RemoveEffect(DebuffTypes.Bleeding);
        }
        else if (buff != null && buff.buffType == BuffTypes.ThrowKnife)
        {
            // Costs one stamina and plays the GetDamage trigger. It then fires OnUseGo 0.3 units
            // ahead along the right axis, with effect.value as damage.
            ST_cur--;
            ctrl.anim.SetTrigger("GetDamage");
            Instantiate(effect.OnUseGo, transform.position + transform.right * 0.3f, Quaternion.identity).GetComponent<ArrowController>()
                .Init(transform.right, faction, effect.value, 1, 1, 1, 1, 0, 1, GM.SFX, false, ctrl);
        }
        else
        {
            // Replacement rather than stacking: earlier entries of the same type are reverted and
            // dropped before the copy is applied.
            NormalizeEffects(effect);

            IEffect newEffect;
            if (buff != null)
            {
                newEffect = ScriptableObject.CreateInstance<Buff>();
                ((Buff)newEffect).buffType = ((Buff)effect).buffType;
                newEffect.OnUseGo = ((Buff)effect).OnUseGo;
            }
            else
            {
                newEffect = ScriptableObject.CreateInstance<Debuff>();
                ((Debuff)newEffect).debuffType = ((Debuff)effect).debuffType;
            }
            newEffect.icon = effect.icon;
            newEffect.time = effect.time;
            newEffect.timeReal = effect.timeReal;
            newEffect.value = effect.value;
            // Any entry of the same type still present is removed here as well. For a character
            // the buff panel is then refreshed, which expects PIM to be set.
            if (buffsList.Count > 0)
            {
                if (BuffsContains(newEffect))
                {
                    RemoveEffect(newEffect);
                    if (this is Character)
                    {
                        PIM.UpdateBuffsList();
                    }
                }
            }


            UseEffect(newEffect, pop);
        }
    }



    #region BUFFS METHODS
    /// <summary>
    /// Matches by type enum only, never by instance. A Buff never matches a Debuff, even with equal
    /// enum values.
    /// </summary>
    public bool BuffsContains(IEffect effect)
    {
        if (buffsList.Count > 0)
        {
            foreach (var one in buffsList)
            {
                if (effect is Buff && one is Buff && ((Buff)effect).buffType == ((Buff)one).buffType)
                {
                    return true;
                }
                else if (effect is Debuff && one is Debuff && ((Debuff)effect).debuffType == ((Debuff)one).debuffType)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when any stored Buff has the given type. SetDamage and OnDeath_Root use this to test
    /// for passive buffs.
    /// </summary>
    public bool BuffsContainsType(BuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var one in buffsList)
            {
                if (one is Buff && type == ((Buff)one).buffType)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool BuffsContainsType(DebuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var one in buffsList)
            {
                if (one is Debuff && type == ((Debuff)one).debuffType)
                {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Returns the first stored entry of the same type, so callers read the live copy and its
    /// value; returns null when none is stored.
    /// </summary>
    public IEffect BuffsGet(IEffect effect)
    {
        if (buffsList.Count > 0)
        {
            foreach (var one in buffsList)
            {
                if (effect is Buff && one is Buff && ((Buff)effect).buffType == ((Buff)one).buffType)
                {
                    return one;
                }
                else if (effect is Debuff && one is Debuff && ((Debuff)effect).debuffType == ((Debuff)one).debuffType)
                {
                    return one;
                }
            }
        }
        return null;
    }

    public IEffect BuffsGet(BuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var one in buffsList)
            {
                if (one is Buff && type == ((Buff)one).buffType)
                {
                    return one;
                }
            }
        }
        return null;
    }

    public IEffect BuffsGet(DebuffTypes type)
    {
        if (buffsList.Count > 0)
        {
            foreach (var one in buffsList)
            {
                if (one is Debuff && type == ((Debuff)one).debuffType)
                {
                    return one;
                }
            }
        }
        return null;
    }
    #endregion

    /// <summary>
    /// Walks backwards so removals do not skip entries. Each RemoveEffect call both reverses the
    /// modifier and drops every entry of that type.
    /// </summary>
    void NormalizeEffects(IEffect effect)
    {
        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (effect is Buff && buffsList[i] is Buff && ((Buff)buffsList[i]).buffType == ((Buff)effect).buffType
                || effect is Debuff && buffsList[i] is Debuff && ((Debuff)buffsList[i]).debuffType == ((Debuff)effect).debuffType)
            {
                RemoveEffect(buffsList[i]);
            }
        }
    }

    /// <summary>
    /// Applies the given instance directly through UseEffect, without AddEffect's copy and
    /// replacement, and removes it after effect.time seconds. When time is nonzero, UpdateBuffs
    /// also counts down the same entry.
    /// </summary>
    public System.Collections.IEnumerator BuffCoroutine(IEffect effect)
    {
        UseEffect(effect);
        yield return new WaitForSeconds(effect.time);
        RemoveEffect(effect);
    }

    /// <summary>
    /// Shows the effect's localized name unless pop is false; the key is itemUsableTypes_ plus the
    /// enum name. It then applies the effect's modifiers, restarts its timer and appends it to
    /// buffsList. The matching cases in RemoveEffect(IEffect) subtract these values again.
    /// </summary>
    public void UseEffect(IEffect effect, bool pop = true)
    {
        if (!Popup && pop)
        {
            Popup = FindObjectOfType<PopupTextManager>();
        }
        if (effect is Buff)
        {
            if (pop)
            {
                Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("itemUsableTypes_" + (((Buff)effect)).buffType), Color.cyan, 1.2f);
            }
            switch (((Buff)effect).buffType)
            {
                case BuffTypes.HP_reg:
                    hpReg_mod += effect.value;
                    break;
                case BuffTypes.ST_reg:
                    stReg_mod += effect.value;
                    break;
                case BuffTypes.HP_mod:
                    hpMod += effect.value;
                    HP_cur += effect.value;
                    break;
                case BuffTypes.ST_mod:
                    mpMod += effect.value;
                    ST_cur += effect.value;
                    break;
                // Percent values: 20 adds 0.2 to damageMod.
                case BuffTypes.damageMod:
                    damageMod += effect.value / 100;
                    break;
                case BuffTypes.XP_mod:
                    xpMod += effect.value;
                    break;
                case BuffTypes.Gold_mod:
                    getGoldModEffect += effect.value;
                    break;
                case BuffTypes.Gold_GetMe:
                    GetGoldNow = true;
                    break;
                case BuffTypes.FullDefence:
                    maxDefence = true;
                    break;
                // Raises both defence and damage by 0.1 plus value. With OnUseGo, the visual lasts
                // effect.time. Without it, the buff costs 15 maximum stamina instead, and
                // RemoveEffect uses the same OnUseGo test to decide whether to give the stamina
                // back.
                case BuffTypes.Rage:
                    rageDamageMod = true;
                    defenceMod += 0.1f + effect.value;
                    damageMod += 0.1f + effect.value;
                    if (effect.OnUseGo)
                    {
                        Destroy(Instantiate(effect.OnUseGo, transform), effect.time);
                    }
                    else
                    {
                        ST_max -= 15;
                    }
                    break;
                // Adds 0.2 plus value to damage, at the cost of 20% more damage taken and 15
                // maximum stamina.
                case BuffTypes.BattleMad:
                    combatMadness = true;
                    debuffGetDamageMod += 0.2f;
                    damageMod += 0.2f + effect.value;
                    ST_max -= 15;
                    break;
                case BuffTypes.RaptureOfBattle:
                    battleHPonKill = true;
                    ST_max -= 20;
                    break;
                case BuffTypes.DieExplosion:
                    explOnDie = true;
                    break;
                // For an AI, adds the poison attack behaviour once. If the behaviour is already
                // present the method returns here, so the effect is not stored and no timer
                // starts.
                case BuffTypes.PoisonDamage:
                    if (ctrl is AIController)
                    {
                        if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                        {
                            ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.POISON_ATTACK);
                        }
                        else
                        {
                            return;
                        }
                    }
                    break;
                case BuffTypes.Lvl_mod:
                    // Adds five levels, which raises the poison and petrification caps by 0.5
                    // each.
                    lvl += 5;
                    break;
                case BuffTypes.AddInvSlots:
                    // Only characters gain inventory slots, with value truncated to an integer.
                    if (this is Character)
                    {
                        ((Character)this).inv_mod += (int)effect.value;
                    }
                    break;
                // Clears the right-hand children, hides the hand sprite, mounts OnUseGo there and
                // disables the character's light. The GetWeapon_Torch cases in both RemoveEffect
                // overloads reverse each step.
                case BuffTypes.GetWeapon_Torch:
                    if (this is Character)
                    {
                        if (((Character)this).RightHandSprite.transform.childCount > 0)
                        {
                            for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                            {
                                Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                            }
                        }
                        ((Character)this).RightHandSprite.color = Color.clear;
                        Debug.Log(" ` On Use Go: " + effect.OnUseGo);
                        Instantiate(effect.OnUseGo, ((Character)this).RightHandSprite.transform);
                        light.enabled = false;
                        this.torch = true;
                    }
                    break;
                // The visual lasts effect.time while armorMod rises by value.
                case BuffTypes.ArmorDefence_Mod:
                    Destroy(Instantiate(effect.OnUseGo, transform), effect.time);
                    armorMod += effect.value;
                    break;
                case BuffTypes.DamageModMulti:
                    damageMod += effect.value / 100;
                    break;
                // These three only show a one-second visual here. SetDamage checks whether they
                // are in buffsList while blocking.
                case BuffTypes.DamageMirror:
                case BuffTypes.UndeadStunOnAttack:
                case BuffTypes.PushOnEnemyAttack:
                    Destroy(Instantiate(effect.OnUseGo, transform), 1);
                    break;
                default:
                    break;
            }
        }
        else
        {
            if (pop)
            {
                Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position) + Vector3.up / 2, LanguageManager.Instance.GetTextValue("itemUsableTypes_" + (((Debuff)effect)).debuffType), new Color(1, 0.1f, 0.4f), 1.2f);
            }
            switch (((Debuff)effect).debuffType)
            {
                // Poison damage adds up across sources, and Update deals the total once per
                // second.
                case DebuffTypes.Poison:
                    debuffDamage += effect.value;
                    break;
                case DebuffTypes.ItemBroken:
                    break;
                case DebuffTypes.Slowly:
                    ctrl.speed_modSlowly = effect.value;
                    break;
                // Stops the rigidbody, calls Staing(0), sets the stun animator flag and shows the
                // particles. RemoveEffect calls Staing(1) to undo this.
                case DebuffTypes.Stun:
                    GetComponent<Rigidbody2D>().velocity = Vector2.zero;

                    ctrl.Staing(0);
                    ctrl.anim.SetBool("stun", true);

                    if (stuningParticles)
                    {
                        stuningParticles.SetActive(true);
                    }

                    break;
                // Sets hpReg_mod to -HP_reg so total regeneration is zero, and raises damage taken
                // by value.
                case DebuffTypes.HunterSign:
                    hpReg_mod = -HP_reg;
                    debuffGetDamageMod += effect.value;
                    break;
                // Slows to 15% speed and swaps every child sprite to DamagedMaterial.
                case DebuffTypes.Pertification:
                    ctrl.speed_modSlowly = 0.15f;
                    if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                    {
                        foreach (SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer>())
                        {
                            sp.material = DamagedMaterial;
                        }
                    }
                    break;
                // These only set state that OnDeath_Root reads when the creature dies.
                case DebuffTypes.NecroLife:
                    necroLife = true;
                    necrBloodHpRes = effect.value;
                    break;
                case DebuffTypes.NecroRessurection:
                    necroRessurection = true;
                    hpDamagePerSecond_temp = effect.value;
                    break;
                case DebuffTypes.MP_Seal:
                    ST_max -= 12;
                    break;
                // Hits at once for 5% of HP_max through the full SetDamage pipeline, then adds
                // value to the per-second tick shared with poison.
                case DebuffTypes.Bleeding:
                    SetDamage(HP_max * 0.05f, 1, false, null, false, false, null);
                    debuffDamage += effect.value;
                    break;

                default:
                    break;
            }
        }
        // Restarting timeReal from time means a reapplied effect always runs its full duration.
        effect.timeReal = effect.time;
        buffsList.Add(effect);
        if (this is Character && PIM != null)
        {
            PIM.UpdateBuffsList();
            PIM.UpdateBarsSize();
        }
    }

    public void RemoveEffect(IEffect effect)
    {
        // Reverses one entry's contribution using its own value, clamping several totals at zero.
        // It then drops every list entry of the same type through RemoveEffectType.
        if (effect is Buff)
        {
            switch (((Buff)effect).buffType)
            {
                case BuffTypes.HP_reg:
                    hpReg_mod -= effect.value;
                    if (hpReg_mod < 0) hpReg_mod = 0;
                    break;
                case BuffTypes.ST_reg:
                    stReg_mod -= effect.value;
                    if (stReg_mod < 0) stReg_mod = 0;
                    break;
                // Shrinking HP_max can leave HP_cur above it, so HP_cur is pulled down; the ST_mod
                // case does the same for stamina.
                case BuffTypes.HP_mod:
                    hpMod -= effect.value;
                    if (hpMod < 0) hpMod = 0;
                    if (HP_cur > HP_max) HP_cur = HP_max;
                    break;
                case BuffTypes.ST_mod:
                    mpMod -= effect.value;
                    if (mpMod < 0) mpMod = 0;
                    if (ST_cur > ST_max) ST_cur = ST_max;
                    break;
                case BuffTypes.damageMod:
                case BuffTypes.DamageModMulti:
                    damageMod -= effect.value / 100;
                    if (damageMod < 0) damageMod = 0;
                    break;
                case BuffTypes.XP_mod:
                    xpMod -= effect.value;
                    break;
                case BuffTypes.Gold_mod:
                    getGoldModEffect -= effect.value;
                    break;
                case BuffTypes.Gold_GetMe:
                    GetGoldNow = false;
                    break;
                case BuffTypes.FullDefence:
                    maxDefence = false;
                    break;
                // Rage and BattleMad also strip the per-stack hundredths gathered in SetDamage and
                // CheckBerserkerSpecials, then reset their counters. Example: Rage with value 0.1
                // and 7 stacks subtracts 0.27 from damageMod.
                case BuffTypes.Rage:
                    rageDamageMod = false;
                    defenceMod -= 0.1f + effect.value;
                    damageMod -= 0.1f + effect.value + 0.01f * rageKilledCount;
                    rageKilledCount = 0;
                    if (!effect.OnUseGo)
                    {
                        ST_max += 15;
                    }
                    break;
                case BuffTypes.BattleMad:
                    combatMadness = false;
                    damageMod -= 0.2f + effect.value;
                    debuffGetDamageMod -= 0.2f + 0.01f * combatMadKilledCount;
                    combatMadKilledCount = 0;
                    ST_max += 15;
                    break;
                case BuffTypes.RaptureOfBattle:
                    battleHPonKill = false;
                    ST_max += 20;
                    break;
                case BuffTypes.DieExplosion:
                    explOnDie = false;
                    break;
                case BuffTypes.PoisonDamage:
                    if (ctrl is AIController && ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                    {
                        ((AIController)ctrl).behaviorsList.Remove(AIController.BEHAVIORS.POISON_ATTACK);
                    }
                    break;
                case BuffTypes.GetWeapon_Torch:
                    if (this is Character)
                    {
                        if (((Character)this).RightHandSprite.transform.childCount > 0)
                        {
                            for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                            {
                                Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                            }
                        }
                        ((Character)this).RightHandSprite.color = Color.white;
                        light.enabled = true;
                        this.torch = false;
                    }
                    break;
                case BuffTypes.ArmorDefence_Mod:
                    armorMod -= effect.value;
                    break;
                case BuffTypes.DamageMirror:

                    break;
                case BuffTypes.UndeadStunOnAttack:

                    break;
                case BuffTypes.PushOnEnemyAttack:

                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (((Debuff)effect).debuffType)
            {
                // Poison and bleeding share debuffDamage, so each subtracts its own value, floored
                // at zero.
                case DebuffTypes.Poison:
                case DebuffTypes.Bleeding:
                    debuffDamage -= effect.value;
                    if (debuffDamage < 0)
                        debuffDamage = 0;
                    break;

                // Slowly and Pertification both restore full speed and NormalMaterial on every
                // child sprite, whichever of the two was applied.
                case DebuffTypes.Slowly:
                case DebuffTypes.Pertification:
                    ctrl.speed_modSlowly = 1;
                    if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                    {
                        foreach (SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer>())
                        {
                            sp.material = NormalMaterial;
                        }
                    }
                    break;
                case DebuffTypes.ItemBroken:
                    break;
                case DebuffTypes.Stun:
                    ctrl.Staing(1);
                    if (stuningParticles)
                    {
                        stuningParticles.SetActive(false);
                    }
                    ctrl.anim.SetBool("stun", false);
                    break;
                // HunterSign resets hpReg_mod and debuffGetDamageMod to zero outright, which also
                // drops any other contributions to them.
                case DebuffTypes.HunterSign:
                    hpReg_mod = 0;
                    debuffGetDamageMod = 0;
                    break;
                case DebuffTypes.NecroLife:
                    necroLife = false;
                    necrBloodHpRes = 0;
                    break;
                case DebuffTypes.NecroRessurection:
                    necroRessurection = false;
                    hpDamagePerSecond_temp = 0;
                    break;
                case DebuffTypes.MP_Seal:
                    ST_max += 12;
                    break;

                default:
                    break;
            }
        }
        RemoveEffectType(effect);
        if (this is Character && PIM != null)
        {
            PIM.UpdateBuffsList();
            PIM.UpdateBarsSize();
        }
    }

    /// <summary>
    /// Removes every entry that shares the effect's type, not only the instance passed in.
    /// </summary>
    private void RemoveEffectType(IEffect effect)
    {
        if (buffsList.Count > 0)
        {
            for (int i = buffsList.Count - 1; i >= 0; i--)
            {
                if (buffsList[i] is Buff && effect is Buff && ((Buff)buffsList[i]).buffType == ((Buff)effect).buffType)
                {
                    buffsList.RemoveAt(i);
                }
                else if (buffsList[i] is Debuff && effect is Debuff && ((Debuff)buffsList[i]).debuffType == ((Debuff)effect).debuffType)
                {
                    buffsList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Remove Debuff of type and setting necessary variable to zero value
    /// </summary>
    public void RemoveEffect(DebuffTypes debuffType)
    {
        // Removal by type resets each total outright instead of subtracting a value, so clearing
        // Poison also ends any bleeding damage.
        switch (debuffType)
        {
            case DebuffTypes.Poison:
            case DebuffTypes.Bleeding:
                debuffDamage = 0;
                break;
            case DebuffTypes.Slowly:
            case DebuffTypes.Pertification:
                ctrl.speed_modSlowly = 1;
                if (GetComponentsInChildren<SpriteRenderer>().Length > 0)
                {
                    foreach (SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer>())
                    {
                        sp.material = NormalMaterial;
                    }
                }
                break;
            case DebuffTypes.Stun:
                // Staing(1) runs only when a Stun entry exists, but the particles and the animator
                // flag are always cleared.
                if (BuffsContainsType(DebuffTypes.Stun))
                {
                    ctrl.Staing(1);
                }
                if (stuningParticles)
                {
                    stuningParticles.SetActive(false);
                }
                ctrl.anim.SetBool("stun", false);
                break;
            case DebuffTypes.HunterSign:
                hpReg_mod = 0;
                debuffGetDamageMod = 0;
                break;
            case DebuffTypes.NecroLife:
                necroLife = false;
                necrBloodHpRes = 0;
                break;
            case DebuffTypes.NecroRessurection:
                necroRessurection = false;
                hpDamagePerSecond_temp = 0;
                break;
            case DebuffTypes.MP_Seal:
                ST_max += 12;
                break;
            default:
                break;
        }

        // Removes only the last matching entry, then refreshes the buff panel for characters,
        // which expects PIM to be set.
        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (buffsList[i] is Debuff && ((Debuff)buffsList[i]).debuffType == debuffType)
            {
                buffsList.RemoveAt(i);
                break;
            }
        }
        if (this is Character)
        {
            PIM.UpdateBuffsList();
        }
    }

    public void RemoveEffect(BuffTypes buffType)
    {
        // Resets totals outright for buff types. Types without a case here are only removed from
        // the list.
        switch (buffType)
        {
            case BuffTypes.HP_reg:
                hpReg_mod = 0;
                break;
            case BuffTypes.ST_reg:
                stReg_mod = 0;
                break;
            case BuffTypes.HP_mod:
                hpMod = 0;
                if (HP_cur > HP_max) HP_cur = HP_max;
                break;
            case BuffTypes.ST_mod:
                mpMod = 0;
                if (ST_cur > ST_max) ST_cur = ST_max;
                break;
            case BuffTypes.damageMod:
                damageMod = 0;
                break;
            case BuffTypes.FullDefence:
                maxDefence = false;
                break;
            case BuffTypes.XP_mod:
                xpMod = 0;
                break;
            case BuffTypes.Gold_mod:
                getGoldModEffect = 0;
                break;
            case BuffTypes.Gold_GetMe:
                GetGoldNow = false;
                break;
            case BuffTypes.DieExplosion:
                explOnDie = false;
                break;
            case BuffTypes.PoisonDamage:
                if (ctrl is AIController && ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                {
                    ((AIController)ctrl).behaviorsList.Remove(AIController.BEHAVIORS.POISON_ATTACK);
                }
                break;
            case BuffTypes.GetWeapon_Torch:
                if (this is Character)
                {
                    if (((Character)this).RightHandSprite.transform.childCount > 0)
                    {
                        for (int i = ((Character)this).RightHandSprite.transform.childCount - 1; i >= 0; i--)
                        {
                            Destroy(((Character)this).RightHandSprite.transform.GetChild(i).gameObject);
                        }
                    }
                    ((Character)this).RightHandSprite.color = Color.white;
                    light.enabled = true;
                    this.torch = false;
                }
                break;
            case BuffTypes.ArmorDefence_Mod:
                armorMod = 0;
                break;
            default:
                break;
        }

        for (int i = buffsList.Count - 1; i >= 0; i--)
        {
            if (buffsList[i] is Buff && ((Buff)buffsList[i]).buffType == buffType)
            {
                buffsList.RemoveAt(i);
                break;
            }
        }
        if (this is Character)
        {
            PIM.UpdateBuffsList();
        }
    }

    public void AddPoison(Debuff poison)
    {
        // Elementals are immune, and the gauge only builds while no poison or bleeding is ticking.
        // Each call adds value divided by time. Reaching PoisonMax plus a tenth per level above 1
        // applies the debuff and empties the gauge. Example: value 6 and time 3 with PoisonMax 10
        // at level 1 take five calls.
        if (!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.elemental)
        {
            if (debuffDamage == 0)
            {
                PoisonCur += poison.value / poison.time;
                if (PoisonCur >= PoisonMax + (lvl - 1) * 0.1f)
                {
                    AddEffect(poison);
                    PoisonCur = 0;

                    if (!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.mutant)
                    {
                        // Mutants get no popup text. On characters the popup is drawn at twice the
                        // size.
                        Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("PoisonedCaps"), Color.red, this is Character ? 2 : 1);
                    }
                }
            }
        }
    }
    public void AddPetrification(Debuff effect)
    {
        // Elementals are immune, and an existing petrification blocks further build-up. Each call
        // adds value. At PertificationMax plus a tenth per level above 1 (8 at level 1, so four
        // calls of 2) the debuff is applied. The creature then loses a third of its current HP,
        // with shields ignored and no untargeted bonus, and the gauge resets.
        if (!(this is Mob) || ((Mob)this).mobClass != Mob.MobClassess.elemental)
        {
            if (!BuffsContains(effect))
            {
                PertificationCur += effect.value;
                if (PertificationCur >= PertificationMax + (lvl - 1) * 0.1f)
                {
                    AddEffect(effect);

                    SetDamage(HP_cur * 0.33334f, 1, true, null, false, true);
                    PertificationCur = 0;
                    Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("PertificationCaps"), Color.red, this is Character ? 2 : 1);
                }
            }
        }
    }

    public System.Collections.IEnumerator ImmortalCoroutine()
    {
        // Does nothing while already immortal, so overlapping hits cannot extend the window.
        // Non-characters get half the time: 0.1 s with the default immortalCD.
        if (!Immortal)
        {
            Immortal = true;
            yield return new WaitForSeconds(immortalCD / (this is Character ? 1 : 2));
            Immortal = false;
        }
    }
}
