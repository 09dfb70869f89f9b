/*
 * Moves a thrown projectile, such as an arrow or a shield, after Init sets its direction, faction,
 * damage and hit limits. OnTriggerEnter2D handles each contact. Obstacles stop it or make it
 * burst, creatures of another faction take damage and may get debuffs, and containers take one
 * point of damage when the source is a Controller. Each hit lowers the maxTargets and
 * maxNeighbours counters. With explOnDestr or findNeighbours set, an overlap circle of explRadius
 * either damages nearby foes or picks the nearest one, and Init is called again to relaunch. A
 * returning projectile is steered back to its thrower by FixedUpdate until ShieldThrowGet is
 * called.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour
{
    public LayerMask obstacles;
    public bool explOnDestr;
    public RangeTrigger findTargetTrigger;
    public GameObject explParticles;
    public bool findNeighbours;
    public Debuff debuff;
    public Debuff[] randomDebuffArray;
    /// <summary>
    /// Percent chance, rolled separately for debuff and for randomDebuffArray; a roll applies when
    /// Random.value is below debuffChance/100, so 25 applies about one time in four.
    /// </summary>
    [Range(0, 100f)]
    public float debuffChance;
    private float explRadius;

    //Mods
    public float speedMod = 1f;
    /// <summary>
    /// Hits left before the projectile stops; lowered by every obstacle, creature or container hit
    /// and passed back into Init on each relaunch.
    /// </summary>
    private int maxTargets = 1;
    /// <summary>
    /// Chain jumps left when findNeighbours is set; when it reaches 0 the chain ends.
    /// </summary>
    private int maxNeighbours=1;
    public bool useDoubleDamage;
    /// <summary>
    /// Mob class that takes 1.5x direct damage and 0.75x instead of 0.5x splash damage when
    /// useDoubleDamage is set.
    /// </summary>
    public Mob.MobClassess doubleDamage;
    private float stunMod = 1;
    private float criticalChance = 1;
    private float criticalMod = 1;

    //For manual input
    [Header("For manual input")]
    public GameEnums.Factions parent;
    public bool returnToFather;
    [SerializeField]
    private float dmg;
    public Vector2 dir;
    private bool strAttack;

    //Audio
    [Header("AUDIO")]
    public AudioClip StartSound;
    public AudioClip HitSound;
    public AudioClip HitWallSound;
    public AudioClip HitContainterSound;
    private SFXController SFX;
    
    /// <summary>
    /// Whatever fired the projectile; passed to SetDamage, and turned into thrower as either a
    /// Transform or a MonoBehaviour's transform.
    /// </summary>
    private Object source;
    private Transform thrower;
    /// <summary>
    /// Makes the homing turn in FixedUpdate happen only once.
    /// </summary>
    private bool aimedAtTarget = false;
    

    /// <summary>
    /// Used both for the first launch and for every relaunch, with the current counters passed back
    /// in. Speed is direction*12*speedMod, so a unit direction at speedMod 1 gives 12 units/s, and
    /// the callers' 1.5 and 3 scalings make it faster.
    /// </summary>
    public void Init(Vector2 direction, GameEnums.Factions parent, float dmg,float stunMod=1,int maxTargets=1,float criticalChance=1,float criticalMod = 1, float explRadius=0, int maxNeighbours = 1, SFXController sfx =null, bool strAttack = false, Object source=null)
    {
        // A relaunch without a source keeps the stored one.
        if(source != null)
        {
            this.source = source;
        }
        // Launched with no budget left: either a chain with no jumps or a returning non-chaining
        // projectile with no targets. A returning one is aimed at the thrower at 1.5x (18 units/s
        // at speedMod 1); any other is destroyed, which Unity defers, so the setup below still
        // runs.
        if ((findNeighbours&&maxNeighbours == 0) || (!findNeighbours&&returnToFather&&maxTargets <= 0))
        {
            if (returnToFather)
            {
                if(source is Transform)
                {
                    thrower = (Transform)source;
                }
                else
                {
                    thrower = ((MonoBehaviour)source).transform;  
                }
                direction = (thrower.position- transform.position).normalized*1.5f;
            }
            else
            {
                
                Destroy(gameObject);
            }
        }
        // Relaunches pass the existing SFX, so the scene lookup happens only when none is given.
        if (sfx == null)  SFX = FindObjectOfType<SFXController>();
        else SFX = sfx;
        SFX.PlaySFX(StartSound, SFX.transform.position);
        GetComponent<Rigidbody2D>().velocity = direction * 12*speedMod;
        // Atan2 in degrees turns the sprite to face its travel; direction (0,1) gives 90.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        this.parent = parent;
        this.dmg = dmg;
        dir = direction;
        this.stunMod = stunMod;
        this.maxTargets = maxTargets;
        this.maxNeighbours = maxNeighbours;
        this.criticalChance = criticalChance;
        this.criticalMod = criticalMod;
        this.explRadius = explRadius;        
        this.strAttack = strAttack;
    }
    private void FixedUpdate()
    {
        if(findTargetTrigger != null)
        {
            
            if(findTargetTrigger.targetsList.Count > 0)
            {
                if(findTargetTrigger.targetsList[0] != null)
                {
                    // The speedMod field is raised by 1.3 once, so this turn and every later Init
                    // use the higher speed: 12 becomes 15.6 units/s.
                    if (!aimedAtTarget)
                    {
                        speedMod *= 1.3f;
                        dir = (findTargetTrigger.targetsList[0].position - transform.position).normalized;
                        GetComponent<Rigidbody2D>().velocity = dir * 12 * speedMod;
                        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
                        aimedAtTarget = true;
                    }
                }
            }
        }
        // Within a squared distance of 0.15 (about 0.39 units), the thrower's Controller takes the
        // projectile back; otherwise it is pulled toward the thrower at a fixed 12 units/s,
        // ignoring speedMod.
        if (returnToFather && thrower)
        {
            if((thrower.position-transform.position).sqrMagnitude < 0.15f)
            {
                thrower.GetComponent<Controller>().ShieldThrowGet();
            }
            else GetComponent<Rigidbody2D>().velocity = (thrower.position - transform.position).normalized * 12;
        }
    }
    /// <summary>
    /// The branches are checked in order: obstacle layer, then Creature, then Container.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Tests the collider's layer bit against the mask; layer 8 gives 256, and a non-zero AND
        // means an obstacle.
        if (((1 << (coll.gameObject.layer)) & obstacles) != 0)
        {
            SFX.PlaySFX(HitWallSound, SFX.transform.position);
            if (explOnDestr || findNeighbours)
            {
                Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1f);
                Collider2D[] targets = Physics2D.OverlapCircleAll(transform.position, explRadius);
                // Searches by squared distance, so only candidates with a squared distance under
                // 99 can become the nearest.
                float dist = 99;
                Transform newTarget = null;
                maxTargets--;
                maxNeighbours--;
                foreach (Collider2D targ in targets)
                {
                    // Candidates must not be the collider just hit, must be a Creature of another
                    // faction, and must have no obstacle to this point according to their
                    // Controller.
                    if (targ != coll && targ.GetComponent<Creature>() && targ.GetComponent<Creature>().faction != parent && !targ.GetComponent<Controller>().ObstacleToTarget(transform.position))
                    {
                        if (explOnDestr)
                        {
                            // Splash from a wall burst deals full dmg, with 1 as the critical
                            // argument.
                            targ.GetComponent<Creature>().SetDamage(dmg, 1, false);
                        }
                        else if(findNeighbours)
                        {
                            if((targ.transform.position - transform.position).sqrMagnitude < dist)
                            {
                                newTarget = targ.transform;
                                dist = (targ.transform.position - transform.position).sqrMagnitude;
                            }
                        }
                    }
                }
                // Relaunches toward the nearest foe while targets remain; a returning projectile
                // always relaunches, with a zero direction.
                if((newTarget != null&&maxTargets> 0) ||returnToFather)
                {
                    // Each relaunch deals 80% of the previous damage (10, 8, 6.4). The *3
                    // direction gives 36 units/s at speedMod 1.
                    Init(returnToFather ? Vector3.zero : (newTarget.position - transform.position).normalized * 3, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, SFX, strAttack, source);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                // A plain projectile sticks in the wall: with its physics removed it stays visible
                // for 6 seconds.
                Destroy(GetComponent<Rigidbody2D>());
                Destroy(GetComponent<Collider2D>());
                Destroy(gameObject, 6);
            }
        }
        else if (coll.GetComponent<Creature>())
        {
            // A creature of the same faction is passed through with no effect.
            Creature targ = coll.GetComponent<Creature>();
            if (targ.faction == parent)
            {
                return;
            }
            if (explParticles) Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1f);
            if (HitSound != null)
            {
                if (SFX)
                    SFX.PlaySFX(HitSound, SFX.transform.position);
            }
            // Set before SetDamage so that the hit uses this projectile's stun modifier.
            targ.stunningMod = stunMod;
            // The doubled class takes 1.5x damage, and the argument in the strAttack position is
            // forced to true.
            if (useDoubleDamage && targ is Mob&&doubleDamage == ((Mob)targ).mobClass)
            {
                targ.SetDamage(dmg * 1.5f, criticalChance * criticalMod, false, source, true, false, this);
            }
            else
            {
                targ.SetDamage(dmg, criticalChance*criticalMod, false, source, strAttack, false, this);
            }  
            // The two rolls are independent, so both debuffs can land on the same hit.
            if (debuff && UnityEngine.Random.value < debuffChance / 100)
            {
                targ.AddEffect(debuff, true);
            }
            if (randomDebuffArray != null && randomDebuffArray.Length > 0 && UnityEngine.Random.value < debuffChance / 100)
            {
                // Random.Range with ints excludes the upper bound, so any index is valid.
                targ.AddEffect(randomDebuffArray.Length == 1 ? randomDebuffArray[0] : randomDebuffArray[UnityEngine.Random.Range(0, randomDebuffArray.Length)], true);
            }
            maxTargets--;
            maxNeighbours--;
            if (explOnDestr || findNeighbours)
            {
                Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1f);
                // The chain is spent: return or destroy it, while the neighbour scan below still
                // runs in this call.
                if (findNeighbours&&maxNeighbours == 0)
                {
                    if (returnToFather)
                    {
                        Init(Vector3.zero, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, SFX, strAttack, source);
                    }
                    else
                    {
                        
                        Destroy(gameObject);
                    }
                }
                Collider2D[] targets = Physics2D.OverlapCircleAll(transform.position, explRadius);
                float dist = 99;
                Transform newTarget = null;
                foreach (Collider2D targ2 in targets)
                {
                    if ( targ2 != coll && targ2.GetComponent<Creature>() && targ2.GetComponent<Creature>().faction != parent && !targ2.GetComponent<Controller>().ObstacleToTarget(transform.position))
                    {
                        if (explOnDestr)
                        {
                            // Splash is half of dmg, or three quarters for the doubled class: dmg
                            // 10 gives 5 or 7.5.
                            if (useDoubleDamage && targ2.GetComponent<Mob>() && doubleDamage == targ2.GetComponent<Mob>().mobClass)
                            {

                                targ2.GetComponent<Creature>().SetDamage(dmg * 0.75f, 1, false);
                            }
                            else
                            {
                                targ2.GetComponent<Creature>().SetDamage(dmg * 0.5f, 1, false);
                            }                            
                        }
                        else if (findNeighbours)
                        {
                            if ((targ2.transform.position - transform.position).sqrMagnitude < dist)
                            {
                                newTarget = targ2.transform;
                                dist = (targ2.transform.position - transform.position).sqrMagnitude;
                            }
                        }
                    }
                }
                // Jumps to the nearest foe with a unit direction, so speed stays at 12*speedMod.
                if (findNeighbours &&newTarget != null&&maxNeighbours>0)
                {
                    Debug.Log("find target ("+maxTargets+", "+maxNeighbours+")");
                    Init((newTarget.position - transform.position).normalized , parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, SFX, strAttack, source);
                }
                else if(maxTargets <= 0 || (findNeighbours && maxNeighbours <= 0)|| (findNeighbours && newTarget == null))
                {
                    
                    // No jump was possible or the budget is spent: a returning projectile heads
                    // back, any other is destroyed.
                    if (returnToFather)
                    {
                        Init(Vector3.zero, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, SFX, strAttack, source);
                    }
                    else
                    {
                        
                        Destroy(gameObject);
                    }
                }
            }
            else if (maxTargets == 0)
            {
                // A non-splash projectile whose targets are exactly used up either returns or
                // sticks in the creature.
                if (returnToFather)
                {
                    Init(Vector3.zero, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, SFX, strAttack, source);
                }
                else
                {
                    // Physics is removed after a very short delay. The object is then parented to
                    // the creature's first child so it moves with it, which needs the creature to
                    // have at least one child, and is removed after 10 seconds.
                    Destroy(GetComponent<Rigidbody2D>(), 0.003f);
                    Destroy(GetComponent<Collider2D>(), 0.003f);
                    transform.SetParent(coll.transform.GetChild(0));
                    Destroy(gameObject, 10f);
                }               
            }
            // While piercing continues, damage drops 20% per hit: 10, 8, 6.4.
            if (maxTargets > 0)
            {
                dmg *= 0.8f;
            }
        }
        else if (coll.GetComponent<Container>()&&source is Controller)
        {
            // A barricade container within 1 unit (squared distance 1 or less) of the shooting
            // Controller is ignored.
            if(!coll.GetComponent<Container>().canBarricadeArch||(coll.transform.position-((Controller)source).transform.position).sqrMagnitude > 1)
            {
                if (SFX)
                {
                    if (HitContainterSound)
                    {
                        SFX.PlaySFX(HitContainterSound, SFX.transform.position);
                    }
                }
                // A container always takes exactly 1 damage, whatever dmg is.
                coll.GetComponent<Container>().SetDamage(1);
                maxTargets--;
                maxNeighbours--;
                if (explOnDestr || findNeighbours)
                {
                    Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1f);
                    Collider2D[] targets = Physics2D.OverlapCircleAll(transform.position, explRadius);
                    float dist = 99;
                    Transform newTarget = null;
                    foreach (Collider2D targ in targets)
                    {
                        if (targ != coll && targ.GetComponent<Creature>() && targ.GetComponent<Creature>().faction != parent && !targ.GetComponent<Controller>().ObstacleToTarget(transform.position))
                        {
                            if (explOnDestr)
                            {
                               targ.GetComponent<Creature>().SetDamage(dmg, 1, false);
                            }
                            else if (findNeighbours)
                            {
                                if ((targ.transform.position - transform.position).sqrMagnitude < dist)
                                {
                                    newTarget = targ.transform;
                                    dist = (targ.transform.position - transform.position).sqrMagnitude;
                                }
                            }
                        }
                    }
                    // Relaunches at 1.5x direction scale when a foe is found and jumps remain.
                    if (newTarget != null && maxNeighbours > 0)
                    {
                        Debug.Log("find target (" + maxTargets + ")");
                        Init((newTarget.position - transform.position).normalized *1.5f, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, SFX, strAttack, source);
                    }
                    else
                    {
                        if (returnToFather)
                        {
                            Init(Vector3.zero, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, SFX, strAttack, source);
                        }
                        else
                        {
                            
                            Destroy(gameObject);
                        }
                    }
                }
                else
                {
                    // A non-splash projectile sticks in the container and moves with it for 10
                    // seconds.
                    if(coll.transform != null)
                    {
                        Destroy(GetComponent<Rigidbody2D>());
                        Destroy(GetComponent<Collider2D>());
                        transform.SetParent(coll.transform);
                        Destroy(gameObject, 10f);
                    }
                    else Destroy(gameObject);
                }
            }
        }
    }
}
