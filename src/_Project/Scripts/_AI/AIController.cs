/*
 * Drives a non-player creature on every physics step. FixedUpdate chooses between fleeing to the
 * stairs, idling, wandering or following, and chasing a target; AI() then picks attacks and skills
 * from the flags in behaviorsList. Movement goes through MoveMain, which asks PathFinding for a
 * route over the WorldGrid passage map and steps along it with MoveTo, while UpdateTarget takes
 * the nearest hostile from the child RangeTrigger's list. The skill coroutines for the beam, the
 * area fire and the charge overwrite shared movement fields such as speed_mod, speed_rotate,
 * staing and animSpeed, restore them when they end, and share curUseSkillTime as a cooldown stamp.
 * Control and ControllOff switch the creature's faction for a time, and OnDeath runs death effects
 * such as an explosion, killing summoned minions and splitting into weaker copies.
 */
using uDestiny.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIController : Controller {

    /// <summary>
    /// Flags that switch features on. A creature can hold several at once, and they are only ever
    /// tested with Contains, so their order in behaviorsList does not matter and a duplicate has no
    /// extra effect.
    /// </summary>
    public enum BEHAVIORS {
        COMBAT_MELEE,
        COMBAT_DISTANCE,
        WALKABLE,
        ESCAPE_APPROACHING,
        ESCAPE_HEALTH,
        ESCAPE_STAMINA,
        CALLS_PACK,
        SPAWN_SELF_ON_DIE,
        POISON_ATTACK,
        STRENGTH_ATTACK,
        STRENGTH_DISTANCE,
        NO_BODY,
        VAMPIRE,
        SPAWN_AT_FIGHT,
        USE_SHIELD,
        MULTIARCH,
        VAMPIRE_MP,
        MULTIARCH_HUNTER,
        FIRE_ON_DISTANCE,
        EXPLORATION_ON_DIE,
        MELEE_ATTACK_DEBUFF,
        USE_MAGIC_BUFF,
        USE_MAGIC_DEBUFF,
        CONTINUS_FIRE_COROUTINE,
        COMBAT_PIKEMAN,
        RUN_ATTACK,
        NOT_PLAYER_KILLER,
        RETURN_HOME //Guardian
    }

    public enum STATE_MACHINE {
        IDLE,
        MOVETO,
        MOVE_ATTACK,
        DISTANCE_ATTACK,
        ESCAPES,
    }
    STATE_MACHINE CurrentState;

    /// <summary>
    /// The flags this creature uses. Every AI decision below checks this list, and OnDeath edits
    /// the lists of split copies.
    /// </summary>
    public List<BEHAVIORS> behaviorsList;
    public float useSkillCD = 1.5f;
    public float spawnTimeOffset = 10;
    CircleCollider2D coll;
    public List<Buff> MagicBuffsList;
    public List<Debuff> MagicDebuffsList;
    public LayerMask NotMovementZone;

    public GameObject spawnedGo;
    public GameObject childParticleFire;
    public GameObject explorationGo;
    /// <summary>
    /// Set the first time UpdateTarget accepts a target and never cleared here. After that, idle
    /// creatures no longer slow to 0.65, and ESCAPE_APPROACHING starts the flight to the stairs.
    /// </summary>
    public bool firstTarget;
    /// <summary>
    /// Aggro radius used by UpdateTarget. It is squared before being compared with squared
    /// distances.
    /// </summary>
    public float agrRange = 5;
    /// <summary>
    /// AI drops the target once the squared distance exceeds the square of this value, so the
    /// default 10 means beyond 10 units.
    /// </summary>
    public float pursuitDistance = 10;
    public Transform _target;
    float curUseSkillTime;
    float spawnNext;
    /// <summary>
    /// Set by Control to the creature being followed. While it is set, Walk trails it and
    /// FixedUpdate teleports onto it when too far away.
    /// </summary>
    public Transform followTarget;
    bool friendly;
    /// <summary>
    /// Current wander destination. Vector2.zero serves as the "none" marker, so a destination
    /// exactly at the origin counts as no destination.
    /// </summary>
    Vector2 targetPos = Vector2.zero;
    public bool limitedPathLenght = true;
    public bool explorateAll = true;
    public float explorateRange = 3;
    /// <summary>
    /// Live minions created by SPAWN_AT_FIGHT. Destroyed entries are pruned by UpdateSpawnedList,
    /// and the count is capped at 3.
    /// </summary>
    List<GameObject> spawnList = new List<GameObject>();

    [Header("Not player killer")]
    [Range(0,100)]
    public float notPlayerKiller_HP = 15;

    RangeTrigger trigger;
    int targetIndex;
    Transform _player;

    protected WorldGrid WG;
    /// <summary>
    /// Waypoints from PathFinding. The last element is compared with the requested target to decide
    /// whether the path must be recomputed.
    /// </summary>
    List<Vector2> Path = null;
    /// <summary>
    /// Position at the end of the previous MoveMain call, used to detect a creature that is pushing
    /// but not moving.
    /// </summary>
    Vector3 oldPos;
    /// <summary>
    /// Index of the waypoint being walked to. A new multi-point path starts at 1, skipping the
    /// first entry.
    /// </summary>
    int pathIndex;
    Vector2 oldTargetPos;
    LineRenderer LR;
    [Header("Return home (Guardian)")]
    Vector2 startPosition;
    Quaternion startRotation;
    public float startPosDistance = 1;
    float aiTime;
    float nextTargetOverlap;
    /// <summary>
    /// Both flags are set back to true at the start of each FixedUpdate. AI clears the AI flag only
    /// when it runs to its end, so another call in the same step returns at once.
    /// </summary>
    protected bool oncePerUpdateMove = true;
    protected bool oncePerUpdateAI = true;
    /// <summary>
    /// Once true it is never reset here. From then on FixedUpdate only walks toward the stairs.
    /// </summary>
    bool escapeFromFloor;
    float nextObstacleCheck;

    [Header("Continus Attack")]
    public float CA_timeOffset = 0.2f;
    public bool CA_setDamage = true;
    public float CA_distance = 1;
    public List<Debuff> CA_Debuffs;
    public GameObject CA_effectGO;
    public GameObject CA_effectGO_End;
    /// <summary>
    /// Zero means the beam is a ray of length CA_distance along the facing. Any other value makes
    /// it a circle of this radius centred CA_distance ahead.
    /// </summary>
    public float CA_range;
    public bool continusAttack;
    float rotateSpeedOld;
    /// <summary>
    /// Holds the running continuous-attack enumerator so that UseContinusAttack can stop that exact
    /// instance.
    /// </summary>
    IEnumerator CA;
    float defaultAnimSpeed;

    /// <summary>
    /// True while AreaFireCoroutine runs. AI checks it so a second fire area is not started on top
    /// of the first.
    /// </summary>
    public bool fireEffect;

    [Header("Run attack")]
    public float RA_distance = 10;
    public float RA_mainCD = 10;
    public Debuff RA_stanOnWallRun;
    public AudioClip RA_OnWallSFX;
    public float RA_collisionDamage = 5;
    public float RA_collisionCrit = 10;
    public float RA_maxTime = 6;
    float RA_timer;
    /// <summary>
    /// While true, FixedUpdate does nothing but push the creature straight ahead. It is cleared by
    /// RunAttackCoroutine or by hitting a static collider.
    /// </summary>
    bool runAttack;
    IEnumerator RA;

    [Header("Debug")]
    public bool petsDebug;
    float debugOldTime;

    float moveNext;
    Vector2 startPath;
    Vector2 endPath;
    Transform particle;
    GameEnums.Factions oldFaction;
    /// <summary>
    /// Absolute time after which a raised shield may be lowered.
    /// </summary>
    float shieldDownNext;
    /// <summary>
    /// Compared with Time.time and set to Time.time plus 3–6 seconds, so it holds a timestamp, not
    /// a duration.
    /// </summary>
    public float shieldCD;

    Transform stairs; 

    /// <summary>
    /// Caches components and records the home pose used by RETURN_HOME, so enabling the object
    /// again resets home to wherever it stands then.
    /// </summary>
    void OnEnable() {
        trigger = GetComponentInChildren<RangeTrigger>();
        WG = FindObjectOfType<WorldGrid>();
        defaultAnimSpeed = animSpeed;
        rotateSpeedOld = speed_rotate;
        // An instance is created up front so that StopCoroutine(CA) always has an enumerator to
        // refer to.
        CA = ContinusAttackCoroutine();
        RA_timer = Time.time + RA_maxTime;
        coll = GetComponent<CircleCollider2D>();
        startPosition = transform.position;
        startRotation = transform.rotation;
        // The effect object is briefly activated around the LineRenderer lookup and left inactive,
        // so the beam stays hidden until a continuous attack starts.
        if (CA_effectGO) {
            CA_effectGO.SetActive(true);
            if (CA_effectGO.GetComponent<LineRenderer>()) {
                LR = CA_effectGO.GetComponent<LineRenderer>();
            }
            CA_effectGO.SetActive(false);
        }
        base.OnEnable();
    }

    /// <summary>
    /// Fetches the grid again only if one exists; otherwise WG keeps its previous reference.
    /// </summary>
    public void InitPetAfterLoad() {
        if (FindObjectOfType<WorldGrid>()) {
            WG = FindObjectOfType<WorldGrid>();
        }
    }

    IEnumerator control_IE;
    void FixedUpdate() {
        base.FixedUpdate();
        // Nothing runs until the range trigger is found and the creature has a game manager.
        if (trigger == null || !_creature.GM) {
            return;
        }
        // During a charge, targeting, escape checks and animator updates are skipped;
        // RunAttackCoroutine decides when the charge stops.
        if (runAttack) {
            MoveTo(transform.position + myTransform.right);
            return;
        }
        oncePerUpdateMove = true;
        oncePerUpdateAI = true;
        if (_player == null && GameObject.FindGameObjectWithTag("Player")) {
            _player = GameObject.FindGameObjectWithTag("Player").transform;
        }
        if (!escapeFromFloor) {
            // && binds tighter than ||. Escape therefore starts when firstTarget is set together
            // with ESCAPE_APPROACHING, or with ESCAPE_HEALTH below 20% HP; for example, with
            // HP_max 50 that means under 10 HP.
            if (firstTarget && behaviorsList.Contains(BEHAVIORS.ESCAPE_APPROACHING) || behaviorsList.Contains(BEHAVIORS.ESCAPE_HEALTH) && _creature.HP_cur < _creature.HP_max * 0.2f) {
                print("Try to escape...");
                escapeFromFloor = true;
            }
        }
        // Once set, escaping replaces all other behaviour on every later step.
        if (escapeFromFloor) {
            EscapeFromFloor();
            return;
        }
        // Squared distance, so the thresholds below are squared units: 7f*7f means 7 units.
        float distance = (_player.position - myTransform.position).sqrMagnitude;
        // A creature with no target more than 7 units from the player either snaps to its
        // followTarget or disables its trigger and skips the step. With the trigger off this
        // branch no longer matches, and the else-if below turns the trigger back on during the
        // next step.
        if (distance > 7f * 7f && _target == null && trigger.enabled) {
            if (followTarget) {
                transform.position = followTarget.position;
                UpdateTarget();
            } else {
                trigger.enabled = false;
            }
            return;
        }
        // A follower more than 15 units from the player is teleported to its followTarget even
        // while it has a target.
        if (distance > 15f * 15f && followTarget) {
            transform.position = followTarget.position;
            UpdateTarget();
        } else if (!trigger.enabled) {
            trigger.enabled = true;
        }
        // For followers, distance is switched to the target; otherwise it stays the distance to
        // the player until AI recomputes it.
        if (followTarget && _target) {
            distance = (_target.position - myTransform.position).sqrMagnitude;
        }
        // While the GetDamage animation plays, its speed follows the creature's stunningMod;
        // otherwise it returns to animSpeed.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("GetDamage")) {
            anim.speed = _creature.stunningMod;
        } else if (anim.speed != animSpeed) {
            anim.speed = animSpeed;
        }
        if (_target == null) {
            // Non-Human creatures that have never had a target amble at 0.65 speed. Once
            // firstTarget is set, this slowdown stops.
            if (!firstTarget && speed_mod > 0.5f && _creature.faction != GameEnums.Factions.Human) {
                speed_mod = 0.65f;
            }
            Walk(distance);
        } else {
            // Melee-type creatures, or any creature whose target is more than about 2.65 units
            // away (squared 7) or out of sight, chase at full speed. Ranged creatures inside that
            // range keep their distance instead.
            if (behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE) || behaviorsList.Contains(BEHAVIORS.COMBAT_PIKEMAN) || behaviorsList.Contains(BEHAVIORS.STRENGTH_ATTACK) || distance > 7 || ObstacleToTarget(_target.position)) {
                speed_mod = 1f;
                MoveMain(_target.position, distance);
            } else if (distance <= 7 && _target) {
                speed_mod = 0.55f;
                // Closer than about 2.24 units (squared 5), the creature backs off 2 units behind
                // its facing. Otherwise it strafes 2 units to one side, trying up first and then
                // down. rotateMe is false, so it keeps facing the target.
                if (distance < 5f) {
                    MoveMain(myTransform.position - myTransform.right*2f, distance, false);
                } else if (!ObstacleToTarget(myTransform.position + myTransform.up*2f)) {
                    MoveMain(myTransform.position + myTransform.up*2f, distance, false);
                } else if (!ObstacleToTarget(myTransform.position - myTransform.up*2f)) {
                    MoveMain(myTransform.position - myTransform.up*2f, distance, false);
                }
            }
            // Attacks are only considered when nothing blocks the line to the target.
            if (!ObstacleToTarget(_target.position)) {
                AI(distance);
            }
        }
        // Stretches the beam line from the effect to the first obstacle hit along the facing, or
        // to the full CA_distance when nothing is hit.
        if (continusAttack && CA_effectGO.activeInHierarchy && LR) {
            LR.SetPosition(0, CA_effectGO.transform.position);
            Vector2 pos = myTransform.position + myTransform.right*CA_distance;
            if (Physics2D.Raycast(transform.position, myTransform.right, CA_distance, obstaclesLayer)) {
                pos = Physics2D.Raycast(transform.position, myTransform.right, CA_distance, obstaclesLayer).point;
            }
            LR.SetPosition(1, pos);
        }
        UpdateAnimator();
    }

    /// <summary>
    /// Heads for the first Stairs object found. Within about 0.71 units (squared 0.5) it runs the
    /// death handling, tells the game manager to recount mobs on the floor, and destroys itself.
    /// </summary>
    void EscapeFromFloor() {
        if (stairs == null) {
            stairs = FindObjectOfType<Stairs>().transform;
        }
        float distance = (stairs.position - myTransform.position).sqrMagnitude;
        if (distance < 0.5f) {
            OnDeath();
            _creature.GM.CheckMobsOnFloor(gameObject);
            Destroy(gameObject);
        } else {
            MoveMain(stairs.gameObject.transform.position, distance);
        }
        UpdateAnimator();
    }

    /// <summary>
    /// Idle behaviour, used only while there is no target. The distance argument is passed to
    /// MoveMain when following or returning home.
    /// </summary>
    public void Walk(float distance = 10f) {
        UpdateTarget();
        if (_target != null) {
            return;
        }
        if (followTarget != null) {
            // Thresholds are squared. The creature moves once farther than about 1.14 units and
            // runs faster beyond about 2.24 units. Closer than that, it stops and only turns to
            // face the leader.
            if ((transform.position - followTarget.position).sqrMagnitude > 1.3f) {
                if ((transform.position - followTarget.position).sqrMagnitude > 5f) {
                    runSpeed = 1.35f;
                } else {
                    runSpeed = 0.95f;
                }
                speed_mod = 1f;
                MoveMain(followTarget.position, distance);
            } else {
                rigid.velocity = Vector2.zero;
                UpdateAnimator();
                anim.SetBool("Move", false);
                Rotate(followTarget.position - myTransform.position, false);
            }
        } else {
            bool posAtHome = true;
            bool rotAtHome = true;
            float distanceToHome = 0;
            // startPosDistance is compared with a squared distance, so the default of 1 means
            // within 1 unit. Position is restored first; only then is rotation eased toward the
            // start, using speed_rotate as the lerp fraction each step.
            if (behaviorsList.Contains(BEHAVIORS.RETURN_HOME)) {
                distanceToHome = ((Vector2)transform.position - startPosition).sqrMagnitude;
                posAtHome = distanceToHome < startPosDistance;
                rotAtHome = transform.rotation == startRotation;
            }
            if (behaviorsList.Contains(BEHAVIORS.RETURN_HOME) && (!posAtHome || !rotAtHome)) {
                if (!posAtHome) {
                    MoveMain(startPosition, distanceToHome);
                } else {
                    transform.rotation = Quaternion.Lerp(transform.rotation, startRotation, speed_rotate);
                }
                return;
            } 
            // With no destination there is a 2% chance per step to pick one. Random.Range with
            // ints excludes the upper bound, so offsets are whole units from -4 to 3. Tracing
            // tries: the first three candidates are tested against obstacles and NotMovementZone,
            // and the fourth is dropped, giving no destination.
            if (behaviorsList.Contains(BEHAVIORS.WALKABLE) && targetPos == Vector2.zero && UnityEngine.Random.value < 0.02) {
                int tries = 0;
                do {
                    targetPos = (Vector2)transform.position + new Vector2(UnityEngine.Random.Range(-4, 4), UnityEngine.Random.Range(-4, 4));
                    tries++;
                    if (tries > 3) {
                        targetPos = Vector2.zero;
                        break;
                    }
                } while (ObstacleToTarget(targetPos) || Physics2D.OverlapPoint(targetPos, NotMovementZone));
            }
            if (targetPos != Vector2.zero) {
                MoveTo(targetPos);
                Rotate(targetPos - (Vector2)transform.position, false);
                // Arriving within about 0.32 units (squared 0.1) clears the destination so a new
                // one can be rolled.
                if (((Vector2)transform.position - targetPos).sqrMagnitude < 0.1) {
                    targetPos = Vector2.zero;
                }
            }
            // Target acquisition is checked again after moving, so a hostile that came into range
            // is picked up in the same step.
            UpdateTarget();
        }
    }

    /// <summary>
    /// distance is squared; it is square-rooted before being compared with attack reach. NO_BODY
    /// creatures outside reach fly straight at the target, ignoring the path.
    /// </summary>
    public void MoveMain(Vector2 target, float distance, bool rotateMe = true) {
        if (behaviorsList.Contains(BEHAVIORS.NO_BODY) && Mathf.Sqrt(distance) > _creature.attackDistance+_creature.attackRange*0.5f) {
            MoveTo(target);
            if (rotateMe) {
                Rotate(target - (Vector2)myTransform.position);
            }
            return;
        }
        // The path is rebuilt when there is none or when its end rounds to a different integer
        // cell than the target. A target moving within one cell keeps the old path.
        if (Path == null || Path.Count == 0 || !VectorsEquals(target, Path[Path.Count - 1])) {
            Path = PathFinding.FindPath(WG.passageMap, myTransform.position, target, limitedPathLenght);
            if (Path != null && Path.Count > 0) {
                // A one-point path means the creature is already in the target's cell, so it moves
                // directly. Otherwise walking starts at the second waypoint.
                if (Path.Count == 1) {
                    MoveTo(target);
                } else {
                    pathIndex = 1;
                }
            }
        } else if (pathIndex < Path.Count) {
            // A waypoint counts as reached within about 0.32 units (squared 0.1).
            if (((Vector2)myTransform.position - Path[pathIndex]).sqrMagnitude < 0.1f) {
                pathIndex++;
            }
        }
        // Reach is attackDistance plus half of attackRange. For example, 1 + 0.6/2 = 1.3 units.
        // Inside reach with a clear line, the creature steps straight at the target unless
        // something on the targets layer lies within 0.1 units ahead, so it does not shove into
        // it.
        if (Mathf.Sqrt(distance) < _creature.attackDistance+_creature.attackRange*0.5f && !ObstacleToTarget(target)) {
            if (!Physics2D.Raycast(transform.position, transform.right, 0.1f, targets)) {
                MoveTo(target);
            }
        } else if (Path != null && Path.Count - 1 >= pathIndex) {
            // Stuck check: the creature moved less than about 0.022 units since the last call
            // while not slowed and able to act, and an unhidden Container lies just ahead. It then
            // attacks the container; ObstacleDestroyed has already turned it to face that
            // container.
            if ((oldPos - myTransform.position).sqrMagnitude < 0.0005 && !behaviorsList.Contains(BEHAVIORS.NO_BODY) && speed_modSlowly > 0.8f && staing > 0 && ObstacleDestroyed()) {
                Attack(0);
            }
            MoveTo(Path[pathIndex]);
            if (rotateMe) {
                Rotate(Path[pathIndex]-(Vector2)myTransform.position);
            }
        }
        oldPos = myTransform.position;
    }

    /// <summary>
    /// Compares two points by their rounded integer coordinates, so (3.4, 2.6) equals (3, 3).
    /// </summary>
    bool VectorsEquals(Vector2 a, Vector2 b) {
        return Mathf.RoundToInt(a.x) == Mathf.RoundToInt(b.x) && Mathf.RoundToInt(a.y) == Mathf.RoundToInt(b.y);
    }

    /// <summary>
    /// Despite its name, this destroys nothing. It looks for an unhidden Container in a 0.15 radius
    /// half a unit ahead, turns toward the first one found, and returns true.
    /// </summary>
    bool ObstacleDestroyed() {
        Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position + myTransform.right / 2, 0.15f);
        foreach (Collider2D coll in colls) {
            if (coll.GetComponent<Container>() && !coll.GetComponent<Container>().hide) {
                Rotate(coll.transform.position - myTransform.position);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Combat decisions, evaluated at most once per physics step. Any step below can clear _target,
    /// which is why null checks are repeated between stages.
    /// </summary>
    void AI(float distance) {
        if (!oncePerUpdateAI) {
            return;
        }
        // For non-followers chasing something other than the player, distance is recomputed to the
        // actual target.
        if (_player != _target && !followTarget) {
            distance = (_target.position - myTransform.position).sqrMagnitude;
        }
        // Gives up on a Character target whose HP minus 5 falls under the percentage. For example,
        // with HP_max 100 and 15%, the threshold is 15, so it stops once HP_cur drops below 20.
        // The creature then turns Human, leaves the fight, and clears its stun animation flag.
        if (behaviorsList.Contains(BEHAVIORS.NOT_PLAYER_KILLER) && _target.GetComponent<Character>() && _target.GetComponent<Character>().HP_cur-5 < _target.GetComponent<Character>().HP_max * (notPlayerKiller_HP*0.01)) {
            _creature.faction = GameEnums.Factions.Human;
            if (_creature is NPC) {
                (_creature as NPC).atFight = false;
            }
            _target = null;
            anim.SetBool("stun", false);
            return;
        }
        // A target that now shares this faction, for example after Control, is dropped; the null
        // check further down then ends the pass.
        if (_target.GetComponent<Creature>().faction == _creature.faction) {
            _target = null;
        }
        // The squared distance is compared with the squared pursuit limit.
        if (distance > pursuitDistance * pursuitDistance) {
            _target = null;
            anim.SetBool("Move", false);
            return;
        }
        // Beyond 3 units (squared 9), the target is re-evaluated, which can switch to a closer
        // hostile.
        if (distance > 9f) {
            UpdateTarget();
        }
        // A staing of 0 stops all further actions this step.
        if (_target == null || staing == 0f || escapeFromFloor) {
            return;
        }
        // Mobs whose priority is not normal add a random 0–3 to their attack index (the integer
        // upper bound is exclusive).
        int deltaUp = 0;
        if (_creature is Mob && (_creature as Mob).mobPriority != Mob.MobPriority.normal) {
            deltaUp = UnityEngine.Random.Range(0, 4);
        }
        // Within about 3.87 units (squared 15), casters have a 1% chance per step to trigger the
        // WizHeal animation. spawnNext is shared with SPAWN_AT_FIGHT, so each sets the other's
        // cooldown.
        if (distance < 15) {
            if (behaviorsList.Contains(BEHAVIORS.USE_MAGIC_BUFF) || behaviorsList.Contains(BEHAVIORS.USE_MAGIC_DEBUFF)) {
                if (Time.time > spawnNext && UnityEngine.Random.value < 0.01f) {
                    anim.SetTrigger("WizHeal");
                    spawnNext = Time.time + spawnTimeOffset;
                }
            }
        }
        Vector3 delta = _target.position - myTransform.position;
        float angle = Vector2.Angle(delta, myTransform.right);
        // While the attack is cooling down, or the target is more than 30° off the facing, the
        // creature only turns.
        if (Time.time < nextAttack || angle > 30f) {
            Rotate(_target.position - myTransform.position);
            return;
        }
        // RA_distance is compared with a squared distance, so the default 10 means farther than
        // about 3.16 units. The charge also needs alignment within 10° and a 5% roll.
        if (behaviorsList.Contains(BEHAVIORS.RUN_ATTACK) && distance > RA_distance && angle < 10 && Time.time > curUseSkillTime && UnityEngine.Random.value < 0.05f) {
            RunAttack();
            return;
        }
        if (behaviorsList.Contains(BEHAVIORS.COMBAT_DISTANCE) || behaviorsList.Contains(BEHAVIORS.MULTIARCH_HUNTER) || behaviorsList.Contains(BEHAVIORS.MULTIARCH) || behaviorsList.Contains(BEHAVIORS.STRENGTH_DISTANCE)) {
            if (!continusAttack) {
                // The range limit is attackDistance*18 in squared units; for example, an
                // attackDistance of 2 gives 36, which is 6 units. Beyond that, or with no line of
                // sight, the wander point is cleared and nothing is fired.
                if (distance > _creature.attackDistance*18f || ObstacleToTarget(_target.position)) {
                    targetPos = Vector2.zero;
                } else if (distance > 2f*_creature.attackRange || !behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE)) {
                    if (staing > 0f) {
                        // Volley shot: 65% chance when off cooldown. It sets three arrows, plays
                        // the bow sound and returns, skipping every later stage this step.
                        if (behaviorsList.Contains(BEHAVIORS.MULTIARCH) && UnityEngine.Random.value < 0.65f && Time.time > curUseSkillTime) {
                            multiArch = 3;
                            _creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
                            anim.SetTrigger("ArchStr");
                            curUseSkillTime = Time.time + useSkillCD;
                            return;
                        } else {
                            // Single shot. Hunter and strength skills roll 35% and 20%
                            // respectively against the shared skill cooldown; otherwise a normal
                            // ranged attack fires if nextAttack allows.
                            multiArch = 1;
                            if (behaviorsList.Contains(BEHAVIORS.MULTIARCH_HUNTER) && Time.time > curUseSkillTime) {
                                if (UnityEngine.Random.value < 0.35f) {
                                    Attack(10 + 21);
                                    curUseSkillTime = Time.time + useSkillCD;
                                }
                            } else if (behaviorsList.Contains(BEHAVIORS.STRENGTH_DISTANCE) && UnityEngine.Random.value < 0.2f && Time.time > curUseSkillTime) {
                                Attack(10 + 2 + deltaUp);
                                curUseSkillTime = Time.time + useSkillCD;
                            } else if (Time.time > nextAttack) {
                                Attack(9 + deltaUp);
                            }
                        }
                    }
                }
            }
        }
        if (_target == null || staing == 0f) {
            return;
        }
        // Toggles the beam: it stops a running one, or starts one when aligned and close enough.
        if (behaviorsList.Contains(BEHAVIORS.CONTINUS_FIRE_COROUTINE) && Time.time > curUseSkillTime) {
            UseContinusAttack(angle, distance);
        }
        if (_target == null || staing == 0f) {
            return;
        }
        // FIRE_ON_DISTANCE needs the target within about 1.64 units (squared 2.7), a 3% roll, and
        // at least 5 HP, because the effect burns the creature's own HP. The cooldown is three
        // skill cooldowns, 4.5 s by default.
        if (behaviorsList.Contains(BEHAVIORS.FIRE_ON_DISTANCE) && !fireEffect && distance <= 2.7f && UnityEngine.Random.value < 0.03f && Time.time > curUseSkillTime && _creature.HP_cur >= 5) {
            StartCoroutine(AreaFireCoroutine());
            curUseSkillTime = Time.time + useSkillCD * 3;
        }
        if (_target == null || staing == 0f) {
            return;
        }
        // At most 3 live minions at a time. Each gets half the caster's level rounded up (level 7
        // gives 4) and is registered with the GameManager so the floor's mob count includes it.
        if (behaviorsList.Contains(BEHAVIORS.SPAWN_AT_FIGHT)) {
            UpdateSpawnedList();
            if (UnityEngine.Random.value < 0.05f && spawnList.Count < 3 && Time.time > spawnNext) {
                GameObject spawned = Instantiate(spawnedGo, myTransform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f)), myTransform.rotation);
                spawned.GetComponent<Mob>().lvl = Mathf.CeilToInt(_creature.lvl / 2f);
                spawned.GetComponent<Mob>().Init();
                Destroy(Instantiate(_creature.bloodParticle, spawned.transform.position, Quaternion.identity), 1f);
                spawnList.Add(spawned);
                spawnNext = Time.time + spawnTimeOffset;
                GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().mobsGo.Add(spawned);
                GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().mobsCount++;
            }
        }
        if (_target == null || staing == 0f) {
            return;
        }
        if (behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE) || behaviorsList.Contains(BEHAVIORS.STRENGTH_ATTACK) || behaviorsList.Contains(BEHAVIORS.USE_SHIELD) || behaviorsList.Contains(BEHAVIORS.COMBAT_PIKEMAN)) {
            // attackDistance*1.8 is compared with a squared distance. Outside it, the shield is
            // raised with a 10% roll once the cooldown has passed and held for 2.8–4.5 s; when
            // lowered, the next raise is blocked for 3–6 s.
            if (distance > _creature.attackDistance*1.8) {
                if (behaviorsList.Contains(BEHAVIORS.USE_SHIELD) && !anim.GetBool("Block") && Time.time > shieldCD && UnityEngine.Random.value < 0.1f) {
                    Block(true);
                    shieldDownNext = Time.time + UnityEngine.Random.Range(2.8f, 4.5f);
                }  else if (Time.time > shieldDownNext && anim.GetBool("Block")) {
                    Block(false);
                    shieldCD = Time.time + UnityEngine.Random.Range(3f, 6f);
                }
            } else {
                // In melee reach, the shield is dropped on a 5% roll or when its hold time has run
                // out, and the raise cooldown restarts either way.
                if (UnityEngine.Random.value < 0.05 || (Time.time > shieldDownNext && anim.GetBool("Block"))) {
                    Block(false);
                    shieldCD = Time.time + UnityEngine.Random.Range(3f, 6f);
                }
                if (behaviorsList.Contains(BEHAVIORS.STRENGTH_ATTACK) && UnityEngine.Random.value < 0.2f && Time.time > curUseSkillTime) {
                    Attack(3 + deltaUp);
                    curUseSkillTime = Time.time + useSkillCD;
                } else {
                    // A pikeman without the COMBAT_MELEE flag always uses the pike attack; with
                    // it, it picks 50/50 between pike and normal melee.
                    if (behaviorsList.Contains(BEHAVIORS.COMBAT_PIKEMAN) && (!behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE) || UnityEngine.Random.value < 0.5f)) {
                        Attack(10 + 17);
                    } else if (behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE)) {
                        Attack(deltaUp);
                    }
                }
            }
        }

        // Reached only when no stage above returned early.
        oncePerUpdateAI = false;
    }

    /// <summary>
    /// Applies magic effects within 6 units to creatures that are in view. When buffs exist, there
    /// is a 50% chance, or a certain one if no debuffs exist, to give one randomly chosen buff to
    /// every same-faction creature, then return. Otherwise one debuff goes to every creature of
    /// another faction.
    /// </summary>
    public void MagicEvent() {
        if (behaviorsList.Contains(BEHAVIORS.USE_MAGIC_BUFF) && MagicBuffsList.Count > 0) {
            if (UnityEngine.Random.value < 0.5f || MagicDebuffsList.Count == 0) {
                int index = 0; 
                if (MagicBuffsList.Count > 1) {
                    index = UnityEngine.Random.Range(0, MagicBuffsList.Count);
                }
                Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, 6f, targets);
                foreach (Collider2D coll in colls) {
                    if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction == _creature.faction && !ObstacleToTarget(coll.transform.position)) {
                        coll.GetComponent<Creature>().AddEffect(MagicBuffsList[index]);
                    }
                }
                return;
            }
        } 
        if (behaviorsList.Contains(BEHAVIORS.USE_MAGIC_DEBUFF) && MagicDebuffsList.Count > 0) {
            int index = 0; 
            if (MagicDebuffsList.Count > 1) {
                index = UnityEngine.Random.Range(0, MagicDebuffsList.Count);
            }
            Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, 6f, targets);
            foreach (Collider2D coll in colls) {
                if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction && !ObstacleToTarget(coll.transform.position)) {
                    coll.GetComponent<Creature>().AddEffect(MagicDebuffsList[index]);
                }
            }
        }
    }

    /// <summary>
    /// The distance check mixes units: the squared distance is compared with 2*CA_distance, so
    /// CA_distance 1 allows about 1.41 units. A new enumerator is made for each start because a
    /// finished one cannot be run again.
    /// </summary>
    public void UseContinusAttack(float angle, float distance) {
        if (continusAttack) {
            StopCoroutine(CA);
            EndContinusAttack();
        } else if (angle < 10f && distance < 2f * CA_distance) {
            CA = ContinusAttackCoroutine();
            StartCoroutine(CA);
        }
    }

    /// <summary>
    /// Sets staing and speed_mod to 1 regardless of their earlier values. The cooldown is 2.5 ×
    /// useSkillCD × 0.6–1.2, which is 2.25–4.5 s with the default 1.5.
    /// </summary>
    void EndContinusAttack() {
        staing = 1f;
        speed_rotate = rotateSpeedOld;
        speed_mod = 1f;
        continusAttack = false;
        CA_effectGO.SetActive(false);
        curUseSkillTime = Time.time + useSkillCD * 2.5f * UnityEngine.Random.Range(0.6f,1.2f);
        print("Stop use contuinus attack");
    }

    /// <summary>
    /// curUseSkillTime doubles as the beam's end time (0.75–2.1 s by default), so another skill
    /// that sets it while the beam is running changes how long the beam lasts.
    /// </summary>
    IEnumerator ContinusAttackCoroutine() {
        print("Start use contuinus attack");
        continusAttack = true;
        CA_effectGO.SetActive(true);
        curUseSkillTime = Time.time + useSkillCD * UnityEngine.Random.Range(0.5f,1.4f);
        bool inst = false;
        while (Time.time < curUseSkillTime && _target != null) {
            if (!continusAttack) {
                yield break;
            }
            // These are reapplied every tick, keeping the creature slow and slow-turning while the
            // beam lasts.
            speed_rotate = 0.75f;
            speed_mod = 0.25f;
            staing = 0.22f;
            Rotate(_target.position - myTransform.position);
            List<Collider2D> colls = new List<Collider2D>();
            if (CA_range == 0) {
                RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, myTransform.right, CA_distance, targets);
                for (int k = 0; k < hits.Length; k++) {
                    colls.Add(hits[k].collider);
                }
            } else {
                colls = new List<Collider2D>(Physics2D.OverlapCircleAll(transform.position + myTransform.right * CA_distance, CA_range, targets));
            }         
            if (colls.Count > 0) {
                // Iterates backwards so RemoveAt does not skip entries. Containers take 1 damage;
                // enemy creatures take Damage/12 and same-faction ones 0.1. A debuff is added only
                // if the target does not already carry it.
                for (int i = colls.Count-1; i >= 0; i--) {
                    if (!ObstacleToTarget(colls[i].transform.position)) {
                        if (CA_setDamage && colls[i].GetComponent<Container>()) {
                            colls[i].GetComponent<Container>().SetDamage(1f);
                        } else if (colls[i].GetComponent<Creature>()) {
                            if (CA_setDamage) {
                                colls[i].GetComponent<Creature>().SetDamage(colls[i].GetComponent<Creature>().faction != _creature.faction ? _creature.Damage / 12f : .1f, 1f, false, this);
                            }
                            if (CA_Debuffs.Count > 0) {
                                int index = CA_Debuffs.Count == 1 ? 0 : UnityEngine.Random.Range(0, CA_Debuffs.Count);
                                if (!colls[i].GetComponent<Creature>().BuffsContains(CA_Debuffs[index])) {
                                    if (CA_Debuffs[index].debuffType == DebuffTypes.Pertification) {
                                        colls[i].GetComponent<Creature>().AddPetrification(CA_Debuffs[index]);
                                    } else if (CA_Debuffs[index].debuffType == DebuffTypes.Poison) {
                                        colls[i].GetComponent<Creature>().AddPoison(CA_Debuffs[index]);
                                    } else {
                                        colls[i].GetComponent<Creature>().AddEffect(CA_Debuffs[index]);
                                    }
                                }
                            }
                        }
                    } else if (colls.Count == 1) {                    
                    } else {
                        colls.RemoveAt(i);
                    }
                }
            }
            // The end effect is spawned once, when less than 0.3 s remains, and destroyed after 5
            // seconds.
            if (!inst && curUseSkillTime - Time.time < 0.3f && CA_effectGO_End != null) {
                Destroy(Instantiate(CA_effectGO_End, CA_effectGO.transform.position + CA_effectGO.transform.right, CA_effectGO.transform.rotation),5f);
                inst = true;
            }
            yield return new WaitForSeconds(CA_timeOffset);
        }   
        // Runs when time is up or the target is gone. The early yield break above skips it,
        // because whatever cleared continusAttack has already restored state.
        EndContinusAttack();
        yield break;
    }

    /// <summary>
    /// Every 0.5 s the creature pins itself in place and pays 0.5 of its own HP. It runs until time
    /// reaches useSkillCD, so the default 1.5 gives ticks at 0, 0.5 and 1.0, costing 1.5 HP. It
    /// stops early once HP is 4 or less after paying.
    /// </summary>
    IEnumerator AreaFireCoroutine() {
        float time = 0;
        childParticleFire.SetActive(true);
        speed_mod = 0.1f;
        animSpeed = 0f;
        fireEffect = true;
        while (time < useSkillCD) {
            rigid.velocity = Vector2.zero;
            Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, explorateRange);
            _creature.HP_cur -= 0.5f;
            if (_creature.HP_cur <= 4f) {
                break;
            }
            time += 0.5f;
            // Containers take 0.25 damage. Other creatures take Damage/8, excluding the caster and
            // demon-class mobs; explorateAll includes allies.
            foreach (Collider2D coll in colls) {
                if (coll.GetComponent<Container>()) {
                    coll.GetComponent<Container>().SetDamage(0.25f);
                } else if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>() != _creature) {
                    if (explorateAll || coll.GetComponent<Creature>().faction != _creature.faction) {
                        if (!coll.GetComponent<Mob>() || coll.GetComponent<Mob>().mobClass != Mob.MobClassess.demon) {
                            coll.GetComponent<Creature>().SetDamage(_creature.Damage / 8f, 1f, true, this);
                        }
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
        }

        StopAreaFireCoroutine();
        yield break;
    }

    /// <summary>
    /// Resets only the fire state and effect. It does not halt a running AreaFireCoroutine.
    /// </summary>
    public void StopAreaFireCoroutine() {
        fireEffect = false;
        speed_mod = 1f;
        animSpeed = defaultAnimSpeed;
        childParticleFire.SetActive(false);
    }

    /// <summary>
    /// Starts the charge's wind-up animation and cooldown. The charge itself begins only when
    /// RunAttackEvent is invoked.
    /// </summary>
    void RunAttack() {
        anim.SetTrigger("WizHeal");
        curUseSkillTime = Time.time + useSkillCD * UnityEngine.Random.Range(0.8f, 1.2f);
    }

    public void RunAttackEvent() {
        RA = RunAttackCoroutine();
        StartCoroutine(RA);
    }

    /// <summary>
    /// Each physics step it checks for an obstacle 1 unit ahead, the RA_maxTime limit, and whether
    /// the creature stayed in exactly the same place since the last step. Any of these ends the
    /// charge and restores speed and animation. Hitting an obstacle also plays the sound, shakes
    /// the camera, and applies the stun effect to itself.
    /// </summary>
    IEnumerator RunAttackCoroutine() {
        runAttack = true;
        // The current animSpeed is saved here, overwriting the value OnEnable stored and that
        // StopAreaFireCoroutine restores.
        defaultAnimSpeed = animSpeed;
        animSpeed = 1.3f;
        run = true;
        speed_mod = 7f;
        rotateSpeedOld = speed_rotate;
        speed_rotate = 0f;
        RA_timer = Time.time + RA_maxTime;
        Vector2 oldPosition = Vector2.zero;
        while (runAttack) {
            bool hasObstacle = Physics2D.Raycast(transform.position, myTransform.right, 1, obstaclesLayer);

            if (hasObstacle
                || Time.time > RA_timer || (Vector2)transform.position == oldPosition) {
                runAttack = false;
                run = false;
                speed_mod = 1f;
                animSpeed = defaultAnimSpeed;
                curUseSkillTime = Time.time + useSkillCD * UnityEngine.Random.Range(0.8f, 1.2f);
                speed_rotate = rotateSpeedOld;
                if (hasObstacle) {
                    if (RA_OnWallSFX) {
                        FindObjectOfType<SFXController>().PlaySFX(RA_OnWallSFX, myTransform.position);
                    }
                    FindObjectOfType<CameraController>().Shake(0.25f, 0.4f);
                    _creature.AddEffect(RA_stanOnWallRun);
                }
                yield break;
            }
            speed_rotate = rotateSpeedOld;
            UpdateAnimator();
            oldPosition = myTransform.position;
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// While charging, enemies take RA_collisionDamage with RA_collisionCrit and get the stun
    /// effect, containers take 10, and a static collider ends the charge.
    /// </summary>
    void OnCollisionEnter2D (Collision2D collision) {
        if (runAttack) {
            if (collision.gameObject.GetComponent<Creature>() && collision.gameObject.GetComponent<Creature>().faction != _creature.faction) {
                collision.gameObject.GetComponent<Creature>().SetDamage(RA_collisionDamage, RA_collisionCrit, true, null);
                collision.gameObject.GetComponent<Creature>().AddEffect(RA_stanOnWallRun);
            } else if (collision.gameObject.GetComponent<Container>()) {
                collision.gameObject.GetComponent<Container>().SetDamage(10);
            } else if (collision.gameObject.isStatic) {
                runAttack = false;
            }
        }
    }

    /// <summary>
    /// Editor view: cyan shows attack reach, yellow shows the beam area, and red cubes show the
    /// current path.
    /// </summary>
    void OnDrawGizmos() {
        if (_creature) {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position + myTransform.right * _creature.attackDistance, _creature.attackRange);
        }
        if (runAttack) {
            Debug.DrawRay(transform.position, myTransform.right, Color.magenta);
        }
        if (continusAttack) {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position + myTransform.right * CA_distance, CA_range);
        }
        if (Path != null) {
            Gizmos.color = Color.red;
            foreach (Vector2 pos in Path) {
                Gizmos.DrawCube(pos, Vector2.one / 5);
            }
        }
    }

    /// <summary>
    /// Destroyed Unity objects compare equal to null; removing entries backwards keeps the indices
    /// valid.
    /// </summary>
    void UpdateSpawnedList() {
        if (spawnList.Count > 0) {
            for (int i = spawnList.Count - 1; i >= 0; i--) {
                if (spawnList[i] == null) {
                    spawnList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Moves toward the point with a unit direction scaled by speed_mod; when already at the point,
    /// the direction is zero.
    /// </summary>
    void MoveTo(Vector2 targetPosition) {
        Vector2 direction = (targetPosition - (Vector2)transform.position).normalized;
        Move(direction*speed_mod);
    }

    /// <summary>
    /// Keeps the nearest hostile inside agrRange that has lockAsTarget; dist shrinks with each
    /// accepted candidate, so a later one must be closer. If none qualifies, an existing target is
    /// left as it is.
    /// </summary>
    void UpdateTarget() {
        if (!trigger.isActiveAndEnabled || trigger.targetsList.Count == 0) {
            return;
        }
        float dist = agrRange * agrRange;
        for (int i = trigger.targetsList.Count - 1; i >= 0; i--) {
            // Null or inactive entries are pruned while iterating backwards.
            if (trigger.targetsList[i] == null || !trigger.targetsList[i].gameObject.activeInHierarchy) {
                trigger.targetsList.RemoveAt(i);
                continue;
            }
            if (trigger.targetsList.Count == 0) {
                break;
            }

            // update target
            if (trigger.targetsList[i].GetComponent<Creature>().faction != _creature.faction && (transform.position - trigger.targetsList[i].position).sqrMagnitude < dist) {
                if (trigger.targetsList[i].GetComponent<Creature>().lockAsTarget) {
                    dist = (transform.position - trigger.targetsList[i].position).sqrMagnitude;
                    _target = trigger.targetsList[i];
                }
            }
        }
        // The chosen target is dropped if it is stealthed, friendly, or out of sight. Otherwise
        // the wander point is cleared and the first acquisition sets full speed.
        if (_target != null) {
            if (_target.GetComponent<Controller>().stealth || _target.GetComponent<Creature>().faction == _creature.faction || ObstacleToTarget(_target.position)) {
                _target = null;
                return;
            }
            targetPos = Vector2.zero;
            if (!firstTarget) {
                firstTarget = true;
                speed_mod = 1f;
            }
        }
    }

    void UpdateAnimator() {
        anim.SetBool("Move", rigid.velocity.sqrMagnitude != 0);
    }
          
    /// <summary>
    /// Makes the creature fight for another side for time seconds (default 20), following wizard if
    /// one is given. The trigger list is reset so old enemies are forgotten.
    /// </summary>
    public void Control(Transform particle, float time = 20, Transform wizard = null) {
        friendly = true;
        this.particle = particle;
        trigger.targetsList.Clear();
        trigger.UpdateList();
        control_IE = controlTime(particle, time, wizard);
        StartCoroutine(control_IE);
    }

    /// <summary>
    /// Does nothing unless the creature is controlled. It restores the saved faction, drops the
    /// leader, rescans for enemies with a call for nearby creatures to rescan too, and tells PetUI
    /// this pet is gone.
    /// </summary>
    public void ControllOff() {
        if (friendly) {
            if (particle != null) {
                Destroy(particle.gameObject);
            }
            particle = null;
            followTarget = null;
            _creature.faction = oldFaction;
            friendly = false;
            OverlapTargets(true);
            _creature.GM.PetUI.OnDie(_creature);
        }
    }

    /// <summary>
    /// Rebuilds the target list from creatures of other factions within 8 units of a point 1 unit
    /// ahead. With callToFind, each AIController found rescans as well, passing false, so the calls
    /// go only one level deep.
    /// </summary>
    public void OverlapTargets(bool callToFind = false) {
        if (!trigger || !trigger.isActiveAndEnabled) {
            return;
        }
        trigger.targetsList.Clear();
        trigger.UpdateList();
        Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position + myTransform.right, 8, targets);
        foreach (Collider2D coll in colls) {
            if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction) {
                trigger.targetsList.Add(coll.transform);
                if (callToFind && coll.GetComponent<AIController>()) {
                    coll.GetComponent<AIController>().OverlapTargets();
                }
            }
        }
        UpdateTarget();
    }

    /// <summary>
    /// Saves the current faction and takes the leader's faction, or Human when there is no leader.
    /// It then waits the given time and releases control.
    /// </summary>
    IEnumerator controlTime(Transform particle, float time, Transform wizard) {
        followTarget = wizard;
        oldFaction = _creature.faction;
        _creature.faction = followTarget ? followTarget.GetComponent<Creature>().faction : GameEnums.Factions.Human;
        _target = null;
        targetPos = Vector2.zero;
        OverlapTargets();
        yield return new WaitForSeconds(time);
        ControllOff();
    }

    /// <summary>
    /// A Human-faction creature first reports to the player character and PetUI. Control is
    /// released before any death effects run.
    /// </summary>
    public void OnDeath() {
        if (_creature.faction == GameEnums.Factions.Human) {
            _creature.GM.playerChar.CheckControlled(this);
            _creature.GM.PetUI.OnDie(_creature);
        }
        ControllOff();
        // The explosion deals half of Damage to creatures within explorateRange, allies included
        // when explorateAll is set, and 1 damage to containers.
        if (behaviorsList.Contains(BEHAVIORS.EXPLORATION_ON_DIE)) {
            Destroy(Instantiate(explorationGo, myTransform.position, myTransform.rotation), 2f);
            Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, explorateRange);
            foreach (Collider2D coll in colls) {
                if (coll.GetComponent<Container>()) {
                    coll.GetComponent<Container>().SetDamage(1f);
                } else if (coll.GetComponent<Creature>()) {
                    if (explorateAll || coll.GetComponent<Creature>().faction != _creature.faction) {
                        coll.GetComponent<Creature>().SetDamage(_creature.Damage / 2f, 1f, true, this);
                    }
                }
            }
        }
        // Minions are killed by dealing their current HP plus 1.
        if (behaviorsList.Contains(BEHAVIORS.SPAWN_AT_FIGHT) && spawnList.Count > 0) {
            foreach (GameObject go in spawnList) {
                if (go != null) {
                    go.GetComponent<Creature>().SetDamage(go.GetComponent<Creature>().HP_cur + 1, 1f, false, null);
                }
            }
        }
        if (behaviorsList.Contains(BEHAVIORS.SPAWN_SELF_ON_DIE)) {
            // Only above level 10 does the creature split, into 1–3 copies (the integer upper
            // bound is exclusive). Copies are clones of this object, so they start from its
            // current state.
            if (_creature.lvl > 10) {
                int K = UnityEngine.Random.Range(1, 4);
                print(_creature.creatureID + " particles (before instance) : " + particle);
                for (; K > 0; K--) {
                    GameObject spawned = Instantiate(this.gameObject, (Vector2)transform.position + new Vector2(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f)), myTransform.rotation);
                    spawned.SetActive(true);
                    Mob spawnedMob = spawned.GetComponent<Mob>();
                    // Stats are divided in place, and integer fields truncate: level 12 becomes 2,
                    // and XP 25 becomes 2 and is then clamped to 1–999.
                    spawnedMob.HP_cur /= 5f;
                    spawnedMob.HP_max /= 5f;
                    spawnedMob.attackDamage /= 6f;
                    spawnedMob.lvl /= 5;
                    spawnedMob.mobPrice /= 15;
                    spawnedMob.mobPriority = Mob.MobPriority.normal;
                    spawnedMob.upper = Mob.MobUppers.normal;
                    spawnedMob.XP_price /= 10;
                    spawnedMob.XP_price = Mathf.Clamp(spawnedMob.XP_price, 1, 999);
                    spawnedMob.buffsList.Clear();
                    // A controlled parent's copies get back its saved faction, since the clone
                    // carries the borrowed one.
                    if (friendly) {
                        spawnedMob.faction = oldFaction;
                    }
                    if (spawnedMob.transform.childCount > 2) {
                        Destroy(spawnedMob.transform.GetChild(2).gameObject);
                    }
                    spawned.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                    AIController ai = spawned.GetComponent<AIController>();
                    ai.friendly = false;
                    ai.speed_move *= 1.25f;
                    // Removing these flags keeps copies from splitting again and makes them chase
                    // at full speed.
                    if (ai.behaviorsList.Contains(BEHAVIORS.SPAWN_SELF_ON_DIE)) {
                        ai.behaviorsList.Remove(BEHAVIORS.SPAWN_SELF_ON_DIE);
                    }
                    if (ai.behaviorsList.Contains(BEHAVIORS.COMBAT_DISTANCE)) {
                        ai.behaviorsList.Remove(BEHAVIORS.COMBAT_DISTANCE);
                    }
                    spawned.transform.localScale /= 1.5f;
                    spawned.GetComponent<Animator>().SetTrigger("GetDamage");
                    GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().mobsGo.Add(spawned);
                    GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().mobsCount++;
                }
            }
        }
    }
}
