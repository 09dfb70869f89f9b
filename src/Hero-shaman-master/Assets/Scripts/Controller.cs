/*
 * Drives combat and movement for both the player and AI creatures, branching on whether this
 * instance is a PlayerController or an AIController and on the Character class. Attack(index)
 * resets the per-attack modifiers, sets new ones for the chosen skill and fires an animator
 * trigger. The event methods (AttackEvent, ArchEvent, HunterAttack, ExplosionEvent, WizEvent and
 * others) later read those modifiers when they run, spend stamina (ST_cur), spawn projectiles and
 * damage creatures and containers of other factions. Skill strength comes from upgrade levels,
 * which the player's instance loads from PlayerPrefs in Awake. Line-of-sight checks go through
 * ObstacleToTarget, which caches raycast results in the GameManager. Summoned pets are kept in two
 * lists that are pruned before use and destroyed together with this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.Serialization;

/// <summary>
/// Player and AI controllers both run through this class. The many modifier fields below are
/// per-attack state: Attack writes them and the event methods read them afterwards, so they must
/// not be reset between those two steps.
/// </summary>
public class Controller : MonoBehaviour {

	/// <summary>
	/// Fetched in OnEnable. Move and PushCoroutine write its velocity, and Direction reads it back.
	/// </summary>
	protected Rigidbody2D rigid;
	/// <summary>
	/// Game time before which Attack ignores calls. Each accepted Attack sets it to Time.time +
	/// attackCD, whether the skill fired or ran out of stamina.
	/// </summary>
	public float nextAttack;
	/// <summary>
	/// Re-fetched from this GameObject in OnEnable. Almost every method reads stats, stamina and
	/// sounds through it.
	/// </summary>
	public Creature _creature;
	/// <summary>
	/// Set only on objects tagged "Player", by SetTarget. It is cast to Mob whenever its highlight
	/// is switched on or off, so only Mob creatures should end up here.
	/// </summary>
	public Creature playerTarget;
	
	//WARRIOR SKILLS/////////////////////////////////////////////////////////////
	[Header("Warrior")]
	public WarriorSkillsSpeed warriorSkill_Speed;
	public WarriorSkillsStrength warriorSkill_Strength;
	public WarriorSkillsSpecial warriorSkill_Special;

	/// <summary>
	/// Buffs that Block adds on press for the warrior's chosen special skill. Releasing the block
	/// adds nothing.
	/// </summary>
	public Buff shield_Mirror;
	public Buff shield_DamageMod;
	public Buff shield_UndeadStun;
	public Buff shield_PushOnDamage;
	
	//
	[SerializeField]
	private float 			warSpAtck1;
	[SerializeField]
	private float 			warSpAtck2;
	[SerializeField]
	private float 			warSpAtck3;
	//
	[SerializeField]
	private float 			warStrAtck1;
	[SerializeField]
	private float 			warStrAtck2;
	[SerializeField]
	private float 			warStrAtck3;
	//
	[SerializeField]
	private float 			warSpec3;
	//
	public Debuff BloodDebuff;
	
	//ARCHER/////////////////////////////////////////////////////////////////////
	[Header("Archer")]
	public ArcherSkillsSpeed		archerSkill_Speed;
	public ArcherSkillsStrength		archerSkill_Strength;
	public ArcherSkillsSpecial		archerSkill_Special;
	//
	public GameObject				arrowGo;
	public GameObject				arrowGoKnive;
	/// <summary>
	/// Prefab used only for the hunter's huntArchStun shot. Its debuff is copied before the upgrade
	/// level changes it.
	/// </summary>
	public GameObject				arrowGoSlowly;
	/// <summary>
	/// Dust effect spawned at the start and end of rolls and around the berserker dash.
	/// </summary>
	public GameObject				rollParticles;
	//
	[SerializeField]
	private float					archSpAtck1;
	[SerializeField]
	private float					archSpAtck2;
	[SerializeField]
	private float					archSpAtck3;
	//
	[SerializeField]
	private float					archStrAtck1;
	[SerializeField]
	private float					archStrAtck2;
	[SerializeField]
	private float					archStrAtck3;
	//
	[SerializeField]
	private float					archSpec1;
	[SerializeField]
	private float					archSpec2;
	[SerializeField]
	private float					archSpec3;
	
	//WIZARD ////////////////////////////////////////////////////////////////////
	[Header("Wizard")]
	public WizardSkillsSpeed	wizardSkill_Speed;
	public WizardSkillsStrength	wizardSkill_Strength;
	public WizardSkillsSpecial	wizardSkill_Special;
	//
	public GameObject			fireball;
	public GameObject			lightball;
	public GameObject 			lightsword;
	public GameObject 			darkFlame;
	public GameObject			healParticles;
	public GameObject 			fireExpl;
	/// <summary>
	/// Toggled on and off by WizEvent strength when the wizShield skill is chosen. That skill
	/// spends no stamina.
	/// </summary>
	public GameObject 			wizShield;
	public GameObject 			controlParticles;
	/// <summary>
	/// The single mob currently under the wizard's control. Taking control of a new mob first calls
	/// ControllOff on the previous one.
	/// </summary>
	public AIController			controlledMob;
	public Sprite				ctrl_icon;
	/// <summary>
	/// Shared asset: WizEvent overwrites its time and timeReal with 8 + level before adding it, so
	/// the last cast sets the value for every user.
	/// </summary>
	public Buff					ctrl_effect;
	//
	[SerializeField]
	private float				wizSpAtck1;
	[SerializeField]
	private float				wizSpAtck2;
	[SerializeField]
	private float				wizSpAtck3;
	//
	[SerializeField]
	private float				wizStrAtck1;
	[SerializeField]
	private float				wizStrAtck2;
	[SerializeField]
	private float				wizStrAtck3;
	//
	[SerializeField]
	private float				wizSpec1;
	[SerializeField]
	private float				wizSpec2;

	[Header("Hunter")]
	//HUNTER ////////////////////////////////////////////////////////////////////
    public HunterSkillsSpeed hunterSkill_Speed;
    public HunterSkillsStrength hunterSkill_Strength;
    public HunterSkillsSpecial hunterSkill_Special;
	//
    public GameObject hunterSignParticles;
    /// <summary>
    /// Also used by the berserker's bersAtckDefence proc in AttackEvent. HunterSign copies it and
    /// raises the copy's value by 0.03 per level.
    /// </summary>
    public Debuff hunterSignDebuff;
	//
	[SerializeField]
	private float huntSpAtck1;
	[SerializeField]
	private float huntSpAtck2;
	[SerializeField]
	private float huntSpAtck3;
	//
	[SerializeField]
	private float huntStrAtck1;
	[SerializeField]
	private float huntStrAtck2;
	[SerializeField]
	private float huntStrAtck3;
	//
	[SerializeField]
	private float huntSpec1;
	[SerializeField]
	private float huntSpec2;
	[SerializeField]
	private float huntSpec3;
	
	//BERSERKER ////////////////////////////////////////////////////////////////////
	[Header("Berserker")]
	public BerserkerSkillsSpeed bersSkill_Speed;
	public BerserkerSkillsStrength bersSkill_Strength;
	public BerserkerSkillsSpecial bersSkill_Special;
	//
	public Buff BersRage;
	public Buff BersCombatMad;
	public Buff BersVampHP;
	//
	[SerializeField]
	private float				bersSpAtck1;
	[SerializeField]
	private float				bersSpAtck2;
	[SerializeField]
	private float				bersSpAtck3;
	//
	[SerializeField]
	private float				bersStrAtck1;
	[SerializeField]
	private float				bersStrAtck2;
	[SerializeField]
	private float				bersStrAtck3;
	//
	[SerializeField]
	private float				bersSpec1;
	[SerializeField]
	private float				bersSpec2;
	[SerializeField]
	private float				bersSpec3;
	
	//NECROMANCER ////////////////////////////////////////////////////////////////////
	[Header("Necromancer")]
	public NecromSkillSpeed NecroSPD;
	public NecromSkillStrength NecroSTR;
	public NecromSkillSpecial NecroSPEC;
	//
	public GameObject[] necroArrows;
	public GameObject necroFire;
	public GameObject necroSoul;
	public GameObject necroRune_Spawner;
	public GameObject necroRune_Blood;
	public GameObject necroRune_Ressurection;
	public Debuff mp_seal;
	//
	public GameObject[] Skeletons;
	public GameObject[] SkeletonArchers;
	public GameObject[] Zombies;
	//
	[SerializeField]
	private float				necrSpAtck1;
	[SerializeField]
	private float				necrSpAtck2;
	[SerializeField]
	private float				necrSpAtck3;
	//
	[SerializeField]
	private float				necrStrAtck1;
	[SerializeField]
	private float				necrStrAtck2;
	[SerializeField]
	private float				necrStrAtck3;
	//
	[SerializeField]
	private float				necrSpec1;
	[SerializeField]
	private float				necrSpec2;
	[SerializeField]
	private float				necrSpec3;

	/// <summary>
	/// The Header attribute applies to the next serialized field, stealth.
	/// </summary>
	[Header("Other")]
	//STATES
	public bool stealth;
	public LayerMask obstaclesLayer;
	public GameObject ExplClouds;
	public Debuff AttackDebuff;
	public Debuff SlowlyDebuff;
	/// <summary>
	/// Global multiplier on movement velocity and rotation speed. 0 freezes the creature and blocks
	/// Attack, and 1 is normal. HUNTER_MultiArch and the wizard specials set it to 0.
	/// </summary>
	public float staing = 1;
	/// <summary>
	/// Temporary movement factor set by stealth, channelled spells and the spin attack, and reset
	/// to 1 when they end.
	/// </summary>
	protected float speed_mod = 1;
	/// <summary>
	/// Separate slow factor multiplied into Move. It is left for other code to change.
	/// </summary>
	public float speed_modSlowly = 1;
	/// <summary>
	/// Base movement speed. Awake scales it by 0.725, so the inspector value 8 becomes 5.8.
	/// </summary>
	public float speed_move = 8;
	public float speed_rotate = 10;
	/// <summary>
	/// Radius basis for SetTarget, which searches 1.3 times this value around the offset point.
	/// </summary>
	public float attackRotateRange = 2;
	//

	public float animSpeed = 1;
	/// <summary>
	/// Number of arrows in the next ArchEvent: 1, 3, 5 or 7. Attack resets it to 1 and sets more
	/// only for the player's case 11.
	/// </summary>
	protected int multiArch = 1;
	
	//SPAWNED
	protected List<GameObject> SpawnedMobs = new List<GameObject>();
	/// <summary>
	/// Second companion list, kept and placed in the same way as SpawnedMobs. UpdateSpawnedMobsList
	/// prunes it and OnDestroy destroys it.
	/// </summary>
	protected List<GameObject> Pets = new List<GameObject>();


	//PROPERTIES
	public float explRadius = 1.5f;
	/// <summary>
	/// Multipliers reset to 1 at the start of every accepted Attack and then set by its switch.
	/// AttackEvent and the projectile events scale damage, range and stun with them.
	/// </summary>
	protected float attackDamageMod = 1;
	protected float attackStunningMod = 1;
	protected float rangeMod = 1;
	protected float attackDistanceMod = 1;
	private float stealthDamageMod = 1;
	/// <summary>
	/// Pierce count passed to arrow Init. ArchEvent raises it for the archer's through-shot
	/// upgrade.
	/// </summary>
	private int arrowThroughs = 1;
	protected float attackSpeedMod = 1;
	/// <summary>
	/// Berserker proc chances. Attack sets them only in cases 36 and 37 and never resets them, so
	/// they keep the last value set.
	/// </summary>
	protected float slowlyChance = 0;
	protected float defenceDebuffChance = 0;
	/// <summary>
	/// Cleared only while the warrior blocks with spec2_getPain. Move sets it back to true on every
	/// call that is not blocked by a push.
	/// </summary>
	private bool canRotate = true;
	protected bool roll;
	/// <summary>
	/// Time of the next allowed footstep sound, spaced by stepTime in Move.
	/// </summary>
	private float stepNext = 0;
	protected Transform myTransform;
	
	//PRIVATE ROTATE PARAMS
	private bool oncePerFrame = true;
	/// <summary>
	/// Cache key for ObstacleToTarget: x and y hold the rounded source, z and w the rounded target.
	/// </summary>
	private Vector4 key = Vector4.zero;
	private Vector2 source = Vector2.zero;
	/// <summary>
	/// Reusable fields for SetTarget and RotateToTarget, kept between calls to avoid new locals.
	/// </summary>
	private Collider2D[] colls;
	private float minRange;
	private Transform target;
	private Vector3 direction;

	//OTHER
	protected GameManager GM;
	/// <summary>
	/// The shield currently in flight. While it is set, Block and Attack case 5 recall it instead
	/// of throwing again, and ShieldThrowGet clears it.
	/// </summary>
	private ArrowController shieldThrowTemp;
	
	/// <summary>
	/// Written by WizSpecial when inferno is pressed.
	/// </summary>
	private float nextSkill = 0;
	private bool stunAttack = false;
	public LayerMask targets;

	//ROTATE ATTACK
	private IEnumerator rotateAttackCor;

	//BERS MOVE TO TARGET ATTACK
	public GameObject BersMoveToTargetTrail;
	/// <summary>
	/// The running dash. BersMoveToTargetAttack stops it before starting a new one, and the
	/// coroutine clears it once it lands.
	/// </summary>
	private IEnumerator bersMoveToTargetCoroutine;

	//WIZARD FIRE
	private IEnumerator _wizFireCoroutine;

	//NECROMANCER HEADL FIRE
	private IEnumerator _necroHealCoroutine;

	//NEXROMANCER SPEC
	private float specTimePress = 0;
	/// <summary>
	/// Long-press state for the necromancer special. NecrSpecial sets specPressed, Update counts
	/// the held time, and specTimeDestroyed records that a pet was already removed during this
	/// press.
	/// </summary>
	private bool specTimeDestroyed = false;
	private bool specPressed = false;

	//NECROMER STR RUNE
	private GameObject NecrCurrentRune;

	/// <summary>
	/// Saved regen value from before a channel starts. The release paths restore a fixed 4 instead
	/// of reading it back.
	/// </summary>
	private float normalST_reg = 4;
	/// <summary>
	/// Run multiplier in the range 1 to 1.35, ramped in Move while the run panel is held.
	/// </summary>
	protected float runSpeed = 1;
	private float stepTime = 0.45f;
	public bool run;
	/// <summary>
	/// False while PushCoroutine runs, which makes Move return at once.
	/// </summary>
	private bool canMove = true;

	/// <summary>
	/// Current physics velocity, exposed for other components.
	/// </summary>
	public Vector2 Direction
	{
		get
		{
			return rigid.velocity;
		}
	}
	/// <summary>
	/// Animator found in OnEnable. Its "speed" and "speedAttack" floats are set there.
	/// </summary>
	public Animator anim { get; private set; }

	/// <summary>
	/// Runs once per instance. Upgrade levels come from PlayerPrefs only for the player, so AI
	/// controllers keep the serialized inspector values.
	/// </summary>
	protected void Awake()
	{
		if (this is PlayerController) {
			// LoadPrefs reads every upgrade level as an int and stores it in a float field. The
			// first skill of each branch defaults to 1 and the others to 0, except skill_wizHeal,
			// which also defaults to 1.
			LoadPrefs();
		}
		speed_move *= 0.725f;
	}


	/// <summary>
	/// Runs on every enable, so the cached components and the animator floats are set up again
	/// after the object is re-enabled.
	/// </summary>
	public void OnEnable () 
	{
		rigid = GetComponent <Rigidbody2D>();
		anim = GetComponent <Animator>();
		_creature = GetComponent <Creature>();
		anim.SetFloat("speed", animSpeed);
		myTransform = transform;
		anim.SetFloat("speedAttack", 1);
		// Looks for the GameManager only when none is cached and an object tagged GameController
		// exists. ObstacleToTarget reads GM.raycastsCash and needs this to have succeeded.
		if (GM == null && GameObject.FindGameObjectWithTag("GameController"))
		{
			GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
		}
	}

	//LOAD UPGRADES///////////////////////////////////////////////////////////////
	private void LoadPrefs()
	{
		//WARRIOR
		warSpAtck1 = PlayerPrefs.GetInt("skill_spdAtck", 1);
		warSpAtck2 = PlayerPrefs.GetInt("skill_spdAtckStun", 0);
		warSpAtck3 = PlayerPrefs.GetInt("skill_spdAtckDmg", 0);
		//
		warStrAtck1 = PlayerPrefs.GetInt("skill_strAtck", 1);
		warStrAtck2 = PlayerPrefs.GetInt("skill_strAtckRange", 0);
		warStrAtck3 = PlayerPrefs.GetInt("skill_strAtck360", 0);
		//
		warSpec3 = PlayerPrefs.GetInt("blockWalkable", 0);

		//ARCHER
		archSpAtck1 = PlayerPrefs.GetInt("skill_spdArch", 1);
		archSpAtck2 = PlayerPrefs.GetInt("skill_spdArchSpeed", 0);
		archSpAtck3 = PlayerPrefs.GetInt("skill_spdArchMulti", 0);
		//
		archStrAtck1 = PlayerPrefs.GetInt("skill_strArch", 1);
		archStrAtck2 = PlayerPrefs.GetInt("skill_strAtckSniper", 0);
		archStrAtck3 = PlayerPrefs.GetInt("skill_strArchThrough", 0);
		//
		archSpec1 = PlayerPrefs.GetInt("skill_spcArchHide", 1);
		archSpec2 = PlayerPrefs.GetInt("skill_spcArchExpl", 0);
		archSpec3 = PlayerPrefs.GetInt("skill_spcArchRoll", 0);

		//WIZARD
		wizSpAtck1 = PlayerPrefs.GetInt("skill_wizFireball", 1);
		wizSpAtck2 = PlayerPrefs.GetInt("skill_wizLightball", 0);
		wizSpAtck3 = PlayerPrefs.GetInt("skill_wizLightblade", 0);
		//
		wizStrAtck1 = PlayerPrefs.GetInt("skill_wizControl", 1);
		wizStrAtck2 = PlayerPrefs.GetInt("skill_wizPoison", 0);
		wizStrAtck3 = PlayerPrefs.GetInt("skill_wizHeal", 1);
		//
		wizSpec1 = PlayerPrefs.GetInt("skill_wizInferno", 0);
		wizSpec2 = PlayerPrefs.GetInt("skill_wizBlackFire", 0);

		//HUNTER
		huntSpAtck1 = PlayerPrefs.GetInt("skill_huntAtckSpd", 1);
		huntSpAtck2 = PlayerPrefs.GetInt("skill_huntAtckBlood", 0);
		huntSpAtck3 = PlayerPrefs.GetInt("skill_huntAtckRange", 0);
		huntStrAtck1 = PlayerPrefs.GetInt("skill_huntArchMain", 1);
		huntStrAtck2 = PlayerPrefs.GetInt("skill_huntArchMulti", 0);
		huntStrAtck3 = PlayerPrefs.GetInt("skill_huntArchStun", 0);
		huntSpec1 = PlayerPrefs.GetInt("skill_huntSpecStep", 1);
		huntSpec2 = PlayerPrefs.GetInt("skill_huntSpecThrow", 0);
		huntSpec3 = PlayerPrefs.GetInt("skill_huntSpecSign", 0);

		//BERSERKER
		bersSpAtck1 = PlayerPrefs.GetInt("skill_bersAtckStun", 1);
		bersSpAtck2 = PlayerPrefs.GetInt("skill_bersAtckDefence", 0);
		bersSpAtck3 = PlayerPrefs.GetInt("skill_bersAtckBloodMP", 0);
		bersStrAtck1 = PlayerPrefs.GetInt("skill_bersStrRotate", 1);
		bersStrAtck2 = PlayerPrefs.GetInt("skill_bersStrRandom", 0);
		bersStrAtck3 = PlayerPrefs.GetInt("skill_bersStrRangeOnce", 0);
		bersSpec1 = PlayerPrefs.GetInt("skill_bersSpecAngry", 1);
		bersSpec2 = PlayerPrefs.GetInt("skill_bersSpecMad", 0);
		bersSpec3 = PlayerPrefs.GetInt("skill_bersSpecBloodHP", 0);

		//NECROMANCER
		necrSpAtck1 = PlayerPrefs.GetInt("skill_necrSpd_DarkSphere", 1);
		necrSpAtck2 = PlayerPrefs.GetInt("skill_necrSpd_Flame", 0);
		necrSpAtck3 = PlayerPrefs.GetInt("skill_necrSpd_Soul", 0);
		necrStrAtck1 = PlayerPrefs.GetInt("skill_necrStr_Spawner", 1);
		necrStrAtck2 = PlayerPrefs.GetInt("skill_necrStr_Blood", 0);
		necrStrAtck3 = PlayerPrefs.GetInt("skill_necrStr_Ress", 0);
		necrSpec1 = PlayerPrefs.GetInt("skill_necrSpec_Skeletons", 1);
		necrSpec2 = PlayerPrefs.GetInt("skill_necrSpec_Archers", 0);
		necrSpec3 = PlayerPrefs.GetInt("skill_necrSpec_Zombies", 0);
	}
	///////////////////////////////////////////////////////////////////////////////
	public bool ObstacleToTarget(Vector3 target)
	{
		//FORMATION X AND Y TO 1 DECIMAL PLACE
		source.x = (int)(myTransform.position.x * 10) / 10.0f;
		// The int cast truncates toward zero at 0.1 precision, e.g. x = 3.47 gives 34, which gives
		// 3.4, and -3.47 gives -3.4. Any two positions in the same 0.1 cell therefore share one
		// cache entry.
		source.y = (int)(myTransform.position.y * 10) / 10.0f;
		target.x = (int)(target.x * 10) / 10.0f;
		target.y = (int)(target.y * 10) / 10.0f;

		// The key pairs the rounded source with the rounded target, so the same pair always hits
		// the cache, while the reverse direction is a separate entry.
		key.x = source.x;
		key.y = source.y;
		key.z = target.x;
		key.w = target.y;
		//CHECK IF WE HAVE THIS RAYCAST CASH
		if (GM.raycastsCash != null && GM.raycastsCash.ContainsKey(key))
		{
			// A cached answer is returned without raycasting. The result was computed from the
			// exact positions of whichever call first filled this key.
			return GM.raycastsCash[key];
		}
		//OBSTACLE TO TARGET
		if (Physics2D.Raycast(myTransform.position, target - myTransform.position, Vector2.Distance(myTransform.position, target), obstaclesLayer.value))
		{
			//ADD CASH
			if (GM.raycastsCash != null)
			{
				// Add is only reached when the key is missing, because a cached key returns
				// earlier, so duplicate-key exceptions cannot come from this path.
				GM.raycastsCash.Add(key, true);
			}
			Debug.DrawLine(source, target, Color.red);
			return true;
		}
		//ELSE
		Debug.DrawLine(source, target, Color.green);
		// A clear line is cached as false in the same way, so a repeated call with the same key
		// also skips the raycast.
		if (GM.raycastsCash != null)
		{
			GM.raycastsCash.Add(key, false);
		}
		return false;
	}

	/// <summary>
	/// Necromancer long press: once the special has been held for more than 0.75 s, the first pet
	/// in SpawnedMobs is killed. This happens at most once per press, because specTimeDestroyed
	/// stays true until NecrSpecial handles the release.
	/// </summary>
	protected void Update()
	{
		if (specPressed)
		{
			specTimePress += Time.deltaTime;
			if (specTimePress > 0.75f && !specTimeDestroyed)
			{
				if (SpawnedMobs.Count >= 1 && SpawnedMobs[0] != null)
				{
					// Deals damage equal to the pet's current HP, which kills it through the
					// normal damage path. The list is then pruned and the pet UI refreshed.
					SpawnedMobs[0].GetComponent<Creature>().SetDamage(SpawnedMobs[0].GetComponent<Creature>().HP_cur, 1, false, null);
					UpdateSpawnedMobsList();
					specTimeDestroyed = true;
				}
			}
		}
	}

	public void FixedUpdate()
	{
		// Reset every physics step.
		oncePerFrame = true;
	}

	/// <summary>
	/// Empty hook that subclasses can override.
	/// </summary>
	public virtual void OnDamage() {}
	///ATTACK/////////////////////////////////////////////////////
	public void Attack(int index) 
	{
		// Needs a non-frozen creature and an expired cooldown. Any other call is dropped without
		// changing anything.
		if (staing > 0 && nextAttack < Time.time) 
		{
			// Every modifier goes back to neutral first, so a previous skill's bonus cannot leak
			// into this attack. slowlyChance and defenceDebuffChance are not part of this reset.
			attackDamageMod = 1;
			attackStunningMod = 1;
			rangeMod = 1;
			multiArch = 1;
			attackSpeedMod = 1;
			attackDistanceMod = 1;
			arrowThroughs = 1;
			stealthDamageMod = 1;
			stunAttack = false;
			
			// Index groups: 0 to 5 warrior, 9 to 14 archer, 18 to 23 wizard, 27 to 32 hunter, 36
			// to 41 berserker, and 45 and 47 necromancer. Any other index matches no case but
			// still starts the cooldown.
			switch (index) 
			{
				//WARRIOR
				case 0:
					// Light warrior swing: 3% damage per level, e.g. warSpAtck1 = 10 gives 1.3.
					attackDamageMod = 1 + 0.03f*warSpAtck1;
					anim.SetTrigger("Attack");
					break;
					
				case 1:
					attackDamageMod = 1 + 0.03f*warSpAtck2;
					anim.SetTrigger("Attack");
					break;
					
				case 2:
					attackDamageMod = 1 + 0.03f*warSpAtck3;
					anim.SetTrigger("Attack");
					break;
					
				case 3:
					// Needs strictly more stamina than attackSTPrice. The cost is paid later by
					// AttackEvent, which is called with mod > 1 for power hits.
					if (_creature.ST_cur > _creature.attackSTPrice)
					{
						anim.SetTrigger("AttackStr");
						attackDamageMod = 1.35f + 0.05f*warStrAtck1;
					}
					else
					{
						NoMana();
					}
					break;
					
				case 4:
					// AI warriors use case 4 as a wider, slower strong swing. For the player it is
					// the shield explosion, which only checks for twice the price here, while
					// ExplosionEvent spends it.
					if (this is AIController)
					{
						attackSpeedMod = 1.4f;
						attackDamageMod = 1.5f + 0.05f*warStrAtck2;
						rangeMod = 1.15f + 0.03f*warStrAtck2;
						anim.SetTrigger("AttackStr");
					}
					//PLAYER SHIELDTHROW EXPL
					else if (_creature.ST_cur > _creature.attackSTPrice*2)
					{
						anim.SetTrigger("ArchExpl");
					}
					else
					{
						NoMana();
					}
					break;
					
					
				case 5:
					if (this is AIController)
					{
						attackDistanceMod = 0;
						attackDamageMod = 1.6f + 0.05f*warStrAtck3;
						rangeMod = 1.27f + 0.03f*warStrAtck3;
						attackStunningMod = 0.6f - 0.01f*warStrAtck3;
						anim.SetTrigger("Attack360");
					}
					//PLAYER SHIELDTHROW RET
					else if (shieldThrowTemp != null)
					{
						ShieldThrowReturns();
					}	
					else if (_creature.ST_cur > _creature.attackSTPrice)
					{
						// Starts the throw animation. The stamina is only checked here.
						anim.SetTrigger("Arch");
					}
					else
					{
						NoMana();
					}
					break;
				
				
				//ARCHER
				case 9:
					_creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
					anim.SetTrigger("Arch");
					break;
					
				case 10:
					_creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
					attackSpeedMod = 1.1f*(1f + 0.05f*archSpAtck2);
					anim.SetTrigger("Arch");
					break;
					
				case 11:
					if (this is PlayerController)
					{
						_creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
						// Arrow count grows with the upgrade: level 0 to 9 gives 3 arrows, 10 to
						// 19 gives 5 and 20 or more gives 7. AI archers keep multiArch at 1 and
						// fire a single arrow.
						if (archSpAtck3 < 10)
						{
							multiArch = 3;
						}
						else if (archSpAtck3 < 20) 
						{
							multiArch = 5;
						}
						else
						{
							multiArch = 7;
						}
					}
					anim.SetTrigger("Arch");
					break;
				
				case 12:
					if (_creature.ST_cur > (_creature.attackSTPrice*2))
					{
						_creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
						anim.SetTrigger("ArchStr");
					}
					else
					{
						NoMana();
					}
					break;
					
				case 13:
					if (_creature.ST_cur > (_creature.attackSTPrice*2))
					{
						_creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
						// The sniper bonus applies only when this shot starts from stealth, adding
						// 5% per archStrAtck2 level.
						if (stealth)
						{
							attackDamageMod += 0.05f*archStrAtck2;
						}
						attackSpeedMod = 0.7f;
						attackStunningMod = 1.3f;
						// Passed to the arrow as its stealth multiplier. ArchEvent adds half the
						// upgrade level on top for the player.
						stealthDamageMod = 2;
						anim.SetTrigger("ArchStr");
					}
					else
					{
						NoMana();
					}
					break;
					
				case 14:
					if (_creature.ST_cur > (_creature.attackSTPrice*2))
					{
						_creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
						attackDamageMod = 0.8f;
						// The 0.8 damage factor trades damage for pierce: the arrow can pass
						// through 2 targets, before ArchEvent adds more.
						arrowThroughs = 2;
						anim.SetTrigger("ArchStr");
					}
					else
					{
						NoMana();
					}
					break;
				
				//WIZARD
				case 18:
					anim.SetTrigger("WizAtckSpd");
					break;
					
				case 19:
					anim.SetTrigger("WizAtckSpd");
					break;
					
				case 20:
					anim.SetTrigger("WizAtckSpd");
					break;
					
				case 21:
					anim.SetTrigger("WizStr");
					break;
					
				case 22:
					anim.SetTrigger("WizStr");
					break;
					
				case 23:
					anim.SetTrigger("WizStr");
					break;
				
				//HUNTER
				case 27:
					attackDamageMod = 1 + 0.05f * huntSpAtck1;
                    anim.SetTrigger("attackForward");
					break;

				case 28:
					attackDamageMod = 1 + 0.03f * huntSpAtck2;
                    anim.SetTrigger("attackForward");
					break;

				case 29:
					attackDamageMod = 1 + 0.05f*huntSpAtck3;
					rangeMod = 1.15f + 0.03f*huntSpAtck3;
					anim.SetTrigger("AttackStr");
					break;

				case 30:
					_creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
					anim.SetTrigger("Arch");
					break;

				case 31:
					_creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
					anim.SetTrigger("ArchStr");
					break;

				case 32:
					_creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
					anim.SetTrigger("Arch");
					break;

				//BERSERKER
				case 36:
					attackDamageMod = 1 + 0.05f*bersSpAtck1;
					// Slow proc chance for the next normal hits, e.g. level 5 gives 0.15 + 0.15 =
					// 0.30.
					slowlyChance = 0.15f + 0.03f*bersSpAtck1;
					anim.SetTrigger("Attack");
					break;
					
				case 37:
					attackDamageMod = 1 + 0.04f*bersSpAtck2;
					// Chance that later normal hits apply hunterSignDebuff, e.g. level 5 gives
					// 0.30.
					defenceDebuffChance = 0.15f + 0.03f*bersSpAtck2;
					anim.SetTrigger("Attack");
					break;
					
				case 38:
					attackDamageMod = 1 + 0.06f*bersSpAtck3;
					anim.SetTrigger("Attack");
					break;
					
				case 39:
					// The spin runs as a loop coroutine rather than a single trigger. It ends when
					// BersRotateAttackLoop(false) is called or stamina runs out.
					BersRotateAttackLoop(true);
					break;
					
				case 40:
					anim.SetTrigger("DarkOn");
					break;
					
				case 41:
					attackSpeedMod = 0.8f;
					attackDamageMod = 1.25f + 0.05f*bersStrAtck3;
					rangeMod = 1.08f + 0.02f*bersStrAtck3;
					anim.SetTrigger("AttackStr");
					break;
					
				//NECROMANCER
				case 45:
					attackDamageMod = 1 + 0.02f*necrSpAtck1;
					anim.SetTrigger("WizAtckSpd");
					break;
				
				case 47:
					attackDamageMod = 1 + 0.03f*necrSpAtck1;
					anim.SetTrigger("WizAtckSpd");
					break;

			}
			
			// The cooldown starts even when a case showed the no-stamina popup, so a failed
			// attempt also waits attackCD.
			nextAttack = Time.time + _creature.attackCD;
		}
	}

	/// <summary>
	/// Sets the animator's Block flag, which AttackEvent and Move read to cut damage and speed.
	/// Shield buffs are added only on press, for warriors.
	/// </summary>
	public void Block(bool press)
	{
		anim.SetBool("Block", press);
		//SHIELDS BUFFS
		if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.WARRIOR)
		{
			switch (warriorSkill_Special)
			{
				case WarriorSkillsSpecial.spec1_block:
					if (press)
					{
						_creature.AddEffect(shield_Mirror);
					}
					break;
				
				case WarriorSkillsSpecial.spec2_getPain:
					if (press)
					{
						_creature.AddEffect(shield_PushOnDamage);
					}
					break;
					
				case WarriorSkillsSpecial.spec3_hollowBlock:
					if (press)
					{
						_creature.AddEffect(shield_UndeadStun);
					}
					break;
			}
			
			// Any Block call by a warrior, press or release, also recalls a thrown shield.
			if (shieldThrowTemp)
			{
				ShieldThrowReturns();
			}
		}
	}

	/// <summary>
	/// Acts only on press. AttackEvent and ArchEvent call it with false, which none of these
	/// branches respond to.
	/// </summary>
	public void ArchSpecial(bool press)
	{
		if (archerSkill_Special == ArcherSkillsSpecial.stealth)
		{
			if (press)
			{
				// Slows the archer to 20% while the stealth animation plays. ChangeAlpha then sets
				// the stealth speed.
				speed_mod = 0.2f;
				anim.SetTrigger("DarkOn");
			}
		}
		else if (archerSkill_Special == ArcherSkillsSpecial.roll)
		{
			if (press)
			{
				anim.SetTrigger("BackRoll");
			}
		}
		else if (archerSkill_Special == ArcherSkillsSpecial.explosion)
		{
			if (press)
			{
				anim.SetTrigger("ArchExpl");
			}
		}
	}
	
	/// <summary>
	/// Clears stealth 0.15 s after it is started. It does not restore the sprite colours or speed
	/// as AlphaOff does.
	/// </summary>
	private IEnumerator StealthTimeOut()
	{
		yield return new WaitForSeconds(0.15f);
		stealth = false;
	}
	
	public void ExplosionEvent(int index)
	{
		// Every variant needs at least attackSTPrice. Falling short shows the popup and does
		// nothing else.
		if (_creature.ST_cur < _creature.attackSTPrice)
		{
			NoMana();
			return;
		}
		// Non-characters and archers get the cloud burst, and warrior characters get the shield
		// explosion. Other classes match neither branch.
		if (!(_creature is Character) || ((Character)_creature).charClass == CharacterClasses.ARCHER)
		{
			float stunChance = 1;
			// Only index 0 spends twice the price, spawns clouds and lowers the stun modifier to
			// 0.35. Other indices deal the same damage for free with the stun modifier at 1.
			if (index == 0)
			{
				_creature.ST_cur-= _creature.attackSTPrice*2;
				Instantiate(ExplClouds, myTransform.position, Quaternion.identity);
				stunChance = 0.35f;
			}

			// The radius grows 5% per archSpec2 level, e.g. explRadius 1.5 at level 10 gives 2.25.
			Collider2D[] coll = Physics2D.OverlapCircleAll(myTransform.position, explRadius*(1+0.05f*archSpec2));
			
			foreach(Collider2D c in coll)
			{
				if (c.GetComponent<Creature>())
				{
					Creature cr = c.GetComponent<Creature>();
					//CHECK FRACTION
					if (cr.faction != _creature.faction)
					{
						cr.stunningMod = stunChance;
						// Flat damage that does not depend on the creature's stats: 0.5 + 0.05 per
						// level, e.g. level 10 gives 1.0.
						cr.SetDamage(0.5f + archSpec2*0.05f, 1, false, this, true);
						// Stun chance is level / 40, e.g. level 20 gives 50%. Bosses never get the
						// stun.
						if (Random.value < archSpec2 / 40f)
						{
							//CHECK STUN
							if (!(cr is Mob) || ((Mob)cr).mobPriority != Mob.MobPriority.boss)
							{
								cr.AddEffect(_creature.stuning);
							}
						}
					}
				}
			}
		}
		else if ((_creature is Character) && ((Character)_creature).charClass == CharacterClasses.WARRIOR)
		{
			_creature.SFX.PlaySFX(_creature.BowSound, myTransform.position);
			_creature.ST_cur-= _creature.attackSTPrice*2;
			// The cloud effect is destroyed after 1 s, while the archer's clouds are left in
			// place.
			Destroy(Instantiate(ExplClouds, myTransform.position, Quaternion.identity), 1);

			// Damage is a share of each target's own maximum HP, rising 0.5% per 5 levels. For
			// example warStrAtck2 = 12 gives floor(2.4) = 2, so 0.01 + 0.01 = 2% of HP_max.
			float attDamage = (0.01f + Mathf.FloorToInt(warStrAtck2/5)/200f);
            // Fixed radius of 1.5 times explRadius, which the upgrade level does not change.
            Collider2D[] coll = Physics2D.OverlapCircleAll(myTransform.position, explRadius * 1.5f);
			
			foreach(Collider2D c in coll)
			{
				//GUIDED MISSILE
				if (c.GetComponent<Creature>() && !ObstacleToTarget(c.transform.position))
				{
					Creature cr = c.GetComponent<Creature>();
					//CHECK FRACTION
					if (cr.faction != _creature.faction && cr.lockAsTarget)
					{
						cr.SetDamage(cr.HP_max*attDamage, 1, false, this, true);
						if (Random.value < 0.2f+warStrAtck2*0.01f)
						{
							//CHECK STUN
							if (!(cr is Mob) || ((Mob)cr).mobPriority != Mob.MobPriority.boss)
							{
								cr.AddEffect(_creature.stuning);
							}
						}
						// Knocks each hit enemy back through its own controller.
						cr.ctrl.PushMe(70);
					}
				}
				else if (c.GetComponent<Container>() && !ObstacleToTarget(c.transform.position))
				{
					c.GetComponent<Container>().SetDamage(0.5f, false);
				}
			}
		}
	}
	
	/// <summary>
	/// Shared event: berserkers go to the dash instead. The cast assumes a Character creature.
	/// </summary>
	public void ChangeAlpha()
	{
		if (((Character)_creature).charClass == CharacterClasses.BERSERKER)
		{
			BersMoveToTargetAttack();
			return;
		}
		
		//STEAL OFF
		if (!stealth)
		{
			SpriteRenderer[] sprs = transform.GetComponentsInChildren<SpriteRenderer>();
			foreach(SpriteRenderer spr in sprs)
			{
				//skip on mini shield
				if (spr.gameObject.name == "ShieldEffect")
				{
					continue;
				}
				spr.color = new Color(1,1,1,0.3f);
			}
			speed_mod = 0.35f + 0.03f*archSpec1;
			// Each mob in GM.mobsGo that has a target and has an obstacle between itself and the
			// archer may lose it. The chance is 0.23 + 0.02 per level, e.g. level 5 gives 33%.
			foreach (GameObject mob in _creature.GM.mobsGo)
			{
				//SET NULL TARGET
				if (Random.value < 0.23f + archSpec1 * 0.02f && mob.GetComponent<AIController>()._target != null && ObstacleToTarget(mob.transform.position))
				{
					mob.GetComponent<AIController>()._target = null;
					mob.GetComponent<AIController>().rigid.velocity = Vector2.zero;
					// The mob stops and its AIController's Walk method is invoked 1 s later.
					mob.GetComponent<AIController>().Invoke("Walk", 1);
				}
			}
		}
		//STEAL ON
		else
		{
			SpriteRenderer[] sprs = transform.GetComponentsInChildren<SpriteRenderer>();
			foreach(SpriteRenderer spr in sprs)
			{
				//skip on mini shield
				if (spr.gameObject.name == "ShieldEffect")
				{
					continue;
				}
				spr.color = new Color(1,1,1,1);
			}
			speed_mod = 1;
		}
		stealth = !stealth;
	}
	
	/// <summary>
	/// Full reset out of stealth. Unlike ChangeAlpha it also recolours the ShieldEffect sprite.
	/// </summary>
	private void AlphaOff()
	{
		SpriteRenderer[] sprs = transform.GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer spr in sprs)
		{
			spr.color = new Color(1,1,1,1);
		}
		speed_mod = 1;
		stealth = false;
	}
	
	
	/// <summary>
	/// Melee hit resolution. mod &gt; 1 marks a power hit, which widens the circle, raises the
	/// stamina cost and sets the power flag passed to SetDamage.
	/// </summary>
	public void AttackEvent(float mod = 1) 
	{
		// Circle centred attackDistance × attackDistanceMod in front of the creature.
		// attackDistanceMod = 0 centres it on the creature itself, as the AI's 360 swing does.
		Collider2D[] coll = Physics2D.OverlapCircleAll(myTransform.position + myTransform.right*_creature.attackDistance*attackDistanceMod, _creature.attackRange*rangeMod*mod, targets.value);
		bool power = (mod > 1);
		//BLOCK
		if (anim.GetBool("Block"))
		{
			// Hitting while blocking keeps only one eighth of the damage modifier.
			attackDamageMod *= 0.125f;
		}

		// Any non-empty sound array plays a random clip.
		if (_creature.HitSound.Length > 0)
		{
			_creature.SFX.PlaySFX(_creature.HitSound[Random.Range(0, _creature.HitSound.Length)], _creature.SFX.transform.position);
		}
		else if (_creature.HitSound.Length == 1)
		{
			_creature.SFX.PlaySFX(_creature.HitSound[0], _creature.SFX.transform.position);
		}

		// Power hits cost attackSTPrice × mod, e.g. price 5 and mod 1.5 gives 7.5. Normal hits
		// cost a flat 3.
		if (mod > 1)
		{
			_creature.ST_cur = _creature.ST_cur - _creature.attackSTPrice*mod;
		}
		else
		{
			_creature.ST_cur = _creature.ST_cur - 3;
		}
		
		if (coll.Length > 0)
		{
			for(int i=0; i<coll.Length; i++)
			{
				if (coll[i].GetComponent<Creature>())
				{
					Creature cr = coll[i].GetComponent<Creature>();
					//CHECK FRACTION
					if (cr.faction != _creature.faction && !ObstacleToTarget(cr.transform.position))
					{
						// The stun modifier is written onto the target before SetDamage runs.
						cr.stunningMod = attackStunningMod;
						//POISON
						if (this is AIController) 
						{
							// AI behaviour flags add poison, a 5% debuff proc, and HP or stamina
							// leech.
							if (((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                            {
								cr.AddPoison(AttackDebuff);
                            }
							//ADD MELEE ATTACK AURA
							if (((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.MELEE_ATTACK_DEBUFF))
							{
								//5% CHANCE
								if (Random.value < 0.05f)
								{
                                    cr.AddEffect(AttackDebuff);
                                }
                            }

							//VAMPIARE
							if (((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE) && _creature.HP_cur < _creature.HP_max)
							{
								// Leech heals half of the attacker's own Damage per target hit,
								// not a share of the damage dealt, and only while below maximum
								// HP.
								_creature.HP_cur += _creature.Damage*0.5f;
								_creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+"+Mathf.CeilToInt(_creature.Damage*0.5f), Color.green);
							}
							//VAMPIARE MP
							if ( ((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE_MP) && _creature.ST_cur< _creature.ST_max)
							{
								_creature.ST_cur += _creature.Damage * 0.5f;
								_creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + Mathf.CeilToInt(_creature.Damage * 0.5f), Color.blue);
								// Stamina leech also drains the same amount from the target.
								cr.ST_cur -= _creature.Damage * 0.5f;
							}
						}
						//BERSERK
						if (mod == 1 && _creature is Character)
						{
							if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.BERSERKER)
							{
								//SPEED
								if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckStun && Random.value <= slowlyChance)
								{
									cr.AddEffect(SlowlyDebuff);
								}
								//STRENGTH
								else if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckDefence && Random.value <= defenceDebuffChance)
								{
									cr.AddEffect(hunterSignDebuff);
								}
								//SPECIAL
								else if (bersSkill_Speed == BerserkerSkillsSpeed.bersAtckBloodMP)
								{
									// Restores stamina when this hit would bring the target to
									// within 1 HP of death. For example Damage 20 + weapon 10 with
									// a modifier of 1.2 gives 36, and level 5 restores ceil(36 ×
									// 0.15) = ceil(5.4) = 6.
									if ((_creature.Damage + (this is PlayerController ? ((Character) _creature).WeaponDamage : 0))*attackDamageMod >= cr.HP_cur-1)
									{
										_creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + Mathf.CeilToInt((_creature.Damage + ((Character) _creature).WeaponDamage) * attackDamageMod * (0.05f + 0.02f * bersSpAtck3)).ToString("F1"), Color.blue);
										_creature.ST_cur += Mathf.CeilToInt((_creature.Damage + ((Character) _creature).WeaponDamage) * attackDamageMod * (0.05f + 0.02f * bersSpAtck3));
									}
								}
							}
							//WARRIOR
							else if (((Character) _creature).charClass == CharacterClasses.WARRIOR)
							{
								if (warriorSkill_Speed == WarriorSkillsSpeed.spd1_Humans && cr is Mob && ((Mob) cr).mobClass == Mob.MobClassess.humanoid)
								{
									// Adds to the shared modifier, so the bonus also holds for
									// targets handled later in this swing until the next Attack
									// resets it.
									attackDamageMod += 0.25f;
								}
								else if (warriorSkill_Speed == WarriorSkillsSpeed.spd2_Undead && cr is Mob && (((Mob) cr).mobClass == Mob.MobClassess.undead || ((Mob) cr).mobClass == Mob.MobClassess.demon))
								{
									attackDamageMod += 0.1f;
								}
								else if (warriorSkill_Speed == WarriorSkillsSpeed.spd3_Blood && Random.value < 0.15f + 0.01f*warSpAtck3)
								{
									// Each proc gets its own copy, with value set to a quarter of
									// the attacker's Damage, so the template stays unchanged.
									Debuff bleeding = new Debuff(BloodDebuff);
									bleeding.value = _creature.Damage*0.25f;
									cr.AddEffect(bleeding);
								}
							}
						}
						//HUNTER
						if (_creature is Character && ((Character) _creature).charClass == CharacterClasses.HUNTER && (hunterSkill_Speed == HunterSkillsSpeed.huntAtckRange) && (cr.HP_cur <= cr.HP_max*0.3f))
						{
							cr.SetDamage((_creature.Damage + (this is PlayerController ? ((Character) _creature).WeaponDamage : 0))*attackDamageMod, ((Character) _creature).CriticalChance + 20 + huntSpAtck3, false, this, power);
						}
						else
						{
							// Crit chance is the Character's own value. Mobs use 5 if they are not
							// normal priority and 1 otherwise.
							cr.SetDamage((_creature.Damage + (this is PlayerController ? ((Character) _creature).WeaponDamage : 0))*attackDamageMod, _creature is Character ? ((Character) _creature).CriticalChance : (_creature is Mob && ((Mob) _creature).mobPriority != Mob.MobPriority.normal) ? 5 : 1, false, this, power);
						}
						//ADD STUN
						if(stunAttack)
						{
							//CHECK STUN
							if (!(cr is Mob) || ((Mob)cr).mobPriority != Mob.MobPriority.boss)
							{
								cr.AddEffect(_creature.stuning);
							}
						}
					}
				}
				//icontainer set damage
				else if (coll[i].GetComponent<Container>() && !ObstacleToTarget(coll[i].transform.position))
				{
					// Containers take 1 damage per hit. The second argument is true when an AI
					// strikes.
					coll[i].GetComponent<Container>().SetDamage(1, this is AIController);
				}
			}
		}
		ArchSpecial(false);//CHANGE USE TO DAMAGE
	}
	
	//ARCHER
	public void ArchEvent(float mod = 1)
	{
		// Firing from stealth ends it 0.35 s later through AlphaOff.
		if (stealth)
		{
			Invoke("AlphaOff", 0.35f);
		}
		float attDamage = 0;
		bool power = (mod > 1);
		// Power shot: pays attackSTPrice × mod, then adds the class upgrade to mod before
		// computing damage.
		if (mod > 1)
		{
			_creature.ST_cur -= _creature.attackSTPrice*mod;
			//PLAYER
			if (this is PlayerController)
			{
				//ARCHER
				if( ((Character) _creature).charClass == CharacterClasses.ARCHER)
				{
					if (archerSkill_Strength == ArcherSkillsStrength.strengthArchMain)
					{
						mod += 0.05f*archStrAtck1;
					}
					else if (archerSkill_Strength == ArcherSkillsStrength.stealthArchAttack)
					{
						mod += 0.03f*archStrAtck2;
						// The sniper branch also adds half its level to the stealth multiplier,
						// e.g. level 6 adds 3.
						stealthDamageMod += archStrAtck2/2f;
					}
					else
					{
						mod += 0.03f*archStrAtck3;
						// The pierce bonus is the integer half of the level, e.g. 7 gives 3, so
						// together with case 14's 2 the arrow passes 5 targets.
						arrowThroughs += (int)(archStrAtck3/2f);
					}
					attDamage = (_creature.Damage + ((Character) _creature).WeaponDamage) * mod;
				}
				//HUNTER
				else if (((Character)_creature).charClass == CharacterClasses.HUNTER)
				{
					//MULTIARCH
					if (hunterSkill_Strength == HunterSkillsStrength.huntArchMulti)
					{
						// The hunter's multi-shot leaves to a coroutine and skips the rest of this
						// method. Its count is 2 + floor(level / 8), e.g. 17 gives 4 arrows.
						StartCoroutine(HUNTER_MultiArch(2+Mathf.FloorToInt(huntStrAtck2/8)));
						return;
					}
					// Hunter strong-shot damage uses 60% of Damage plus the equipped shield's
					// Armor, not weapon damage.
					attDamage = (_creature.Damage)*0.6f + (((Character) _creature).Shield != null? ((Character) _creature).Shield.Armor:0);
				}
			}
			//AI
			else
			{
				attDamage = (_creature.Damage)*0.8f;
				if (this is AIController && ((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.MULTIARCH_HUNTER))
				{
					// AI hunters use the same volley coroutine, sized by their serialized
					// huntStrAtck2.
					StartCoroutine(HUNTER_MultiArch(2 + Mathf.FloorToInt(huntStrAtck2 / 8)));
					return;
				}
			}
		}
		//NO UPGRADE SHOT
		else
		{
			// Plain shots cost a flat 3 stamina.
			_creature.ST_cur -= 3;
			//PLAYER
			if (this is PlayerController)
			{
				//ARCHER
				if( ((Character) _creature).charClass == CharacterClasses.ARCHER)
				{
					if (archerSkill_Speed == ArcherSkillsSpeed.speedArchMain)
					{
						mod += 0.05f*archSpAtck1;
					}
					else if (archerSkill_Speed == ArcherSkillsSpeed.speedArchNoStunAttack)
					{
						mod += 0.03f*archSpAtck2;
					}
					else
					{
						mod += 0.03f*archSpAtck3;
					}
					// Weapon damage is added after mod is applied, so only the base Damage is
					// scaled.
					attDamage = (_creature.Damage) * mod + (this is PlayerController ? ((Character) _creature).WeaponDamage : 0);
				}
				//HUNTER
				else
				{
					attDamage = _creature.Damage + (((Character)_creature).Shield != null? ((Character)_creature).Shield.Armor : 0);
				}
			}
			//AI
			else
			{
				attDamage = (_creature.Damage)*mod + (this is PlayerController ? ((Character) _creature).WeaponDamage : 0);
			}
		}
		//EXTRA LOGIC
		if (multiArch > 1)
		{
			// Splitting into several arrows lowers the damage of each: 3 arrows keep 75%, 5 keep
			// about 58% and 7 keep about 42%.
			attDamage*=1-(multiArch/12f);
		} 
		// Arrows start an eighth of a unit in front of the creature.
		Vector2 arrSpawnPoint = myTransform.position + myTransform.right/8;
		//ONE ARROW
		if (multiArch == 1)
		{
			//HUNTER MAIN ARCH
			if (this is PlayerController && ((Character)_creature).charClass == CharacterClasses.HUNTER)
			{
				//LEG DAMAGE
				if (hunterSkill_Strength == HunterSkillsStrength.huntArchStun)
				{
					attDamage *= 1+0.025f*huntStrAtck3;
					GameObject arr = Instantiate(arrowGoSlowly, arrSpawnPoint, Quaternion.identity);
					var arrow = arr.GetComponent<ArrowController>();
					arrow.Init(myTransform.right, _creature.faction, attDamage*attackDamageMod, attackStunningMod, arrowThroughs, _creature is Character ? ((Character) _creature).CriticalChance : 1, stealthDamageMod, 0, 1, GM.SFX, power, this);
					//ARROW EFFECT DESCEND
					arrow.debuff = new  Debuff(arrow.debuff);
					arrow.debuffChance += huntStrAtck3;
					// Each level adds 1 to the debuff chance and lowers the debuff value by 0.01.
					arrow.debuff.value -= huntStrAtck3 * 0.01f;
				}
                //DAMAGE
				else if (hunterSkill_Strength == HunterSkillsStrength.huntArchDamage)
				{
					attDamage *= 1+0.03f*huntStrAtck1;
					ArrowController added = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
					added.Init(myTransform.right, _creature.faction, attDamage*attackDamageMod, attackStunningMod, arrowThroughs, _creature is Character ? ((Character) _creature).CriticalChance : 1, stealthDamageMod, 0, 1, GM.SFX, power, this);
				}
			}
			//WARRIOR SHIELD THROW
			else if (this is PlayerController && ((Character)_creature).charClass == CharacterClasses.WARRIOR)
				{
					//shild melee attack
                    attDamage = (_creature.Damage) + (((Character)_creature).Shield != null ? ((Character)_creature).Shield.Armor*(0.1f + 0.02f * warStrAtck3) : 0);
					// The shield is kept in shieldThrowTemp and the right-hand sprite is hidden
					// until ShieldThrowGet catches it.
					shieldThrowTemp = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
					shieldThrowTemp.debuffChance = 10 + 1 * warStrAtck3;
					((Character)_creature).RightHandSprite.color = Color.clear;
			        // The shield pierces 1 + floor(level / 4) targets, e.g. level 9 gives 3.
			        shieldThrowTemp.Init(myTransform.right, _creature.faction, attDamage*attackDamageMod, attackStunningMod, 1+Mathf.FloorToInt(warStrAtck3/4), _creature is Character ? ((Character) _creature).CriticalChance : 1, stealthDamageMod, 0, 1, GM.SFX, power, this);
				}
			//OTHER
			else
			{
				ArrowController arr = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
				arr.Init(myTransform.right, _creature.faction, attDamage*attackDamageMod, attackStunningMod, arrowThroughs, _creature is Character ? ((Character) _creature).CriticalChance : 1, stealthDamageMod, 0, 1, GM.SFX, power, this);
			}
		}
		else if (multiArch == 3)
		{
			ArrowController arr = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			// Multi-shot arrows use fixed neutral values: stun 1, pierce 1, crit 1, stealth 1, and
			// no power flag.
			arr.Init(myTransform.right, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr2 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			// right ± up / 3 tilts the side arrows by about 18°.
			arr2.Init(myTransform.right - myTransform.up / 3, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr3 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			arr3.Init(myTransform.right + myTransform.up / 3f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
		}
		else if (multiArch == 7)
		{
			ArrowController arr = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			arr.Init(transform.right, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr2 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			// The 7-arrow fan spreads at about ±11° (/5), ±16° (/3.5) and ±27° (/2) around the
			// centre arrow.
			arr2.Init(myTransform.right - myTransform.up / 5, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr3 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			arr3.Init(myTransform.right + myTransform.up / 5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr4 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			arr4.Init(myTransform.right + myTransform.up / 3.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr5 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			arr5.Init(myTransform.right - myTransform.up / 3.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr6 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			arr6.Init(myTransform.right - myTransform.up / 2, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr7 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			arr7.Init(myTransform.right + myTransform.up / 2, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
		}
		else if (multiArch == 5)
		{
			ArrowController arr = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			arr.Init(myTransform.right, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr2 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			// The 5-arrow fan uses about ±14° (/4) and ±27° (/2).
			arr2.Init(myTransform.right - myTransform.up / 4, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr3 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			arr3.Init(myTransform.right + myTransform.up / 4, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr4 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			arr4.Init(myTransform.right + myTransform.up / 2, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr5 = Instantiate(arrowGo, arrSpawnPoint, Quaternion.identity).GetComponent<ArrowController>();
			arr5.Init(myTransform.right - myTransform.up / 2, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
		}
		ArchSpecial(false);
	}
	
	//WARRIOR///////////////////////////
	public void ShieldThrowReturns()
	{
		// Recalls the flying shield by calling Init again with zeroed arguments and this
		// controller. ArrowController decides how the shield then comes back.
		if (shieldThrowTemp)
		{
			shieldThrowTemp.Init(Vector3.zero, GameEnums.Factions.Human, 0, 0, 0, 0, 0, 0, 0, null, false, this);
		}
    }
	
	/// <summary>
	/// Called when the shield is caught: the hand sprite becomes visible again, the projectile is
	/// destroyed and the reference is cleared, so a new throw is allowed.
	/// </summary>
	public void ShieldThrowGet()
	{
		if (shieldThrowTemp)
		{
			((Character) _creature).RightHandSprite.color = Color.white;
			Destroy(shieldThrowTemp.gameObject);
			shieldThrowTemp = null;
		}
    }

	//HUNTER////////////////////////////////////////////////////////////////////////////
	//HUNTER MULTYARCH
	private IEnumerator HUNTER_MultiArch(int count)
	{
		// Damage is Damage plus shield Armor for the player, times 1 + 2% per level. For example
		// 10 + 4 at level 10 gives 16.8, and each later arrow gets half of the previous one: 8.4,
		// then 4.2.
		float damage = _creature.Damage;
		if (this is PlayerController)
		{
			damage += ((Character) _creature).Shield != null ? ((Character) _creature).Shield.Armor : 0;
		}
		damage *= 1 + 0.02f*huntStrAtck2; 
		// The direction is captured once, so every arrow in the volley flies the same way even if
		// the hunter turns.
		Vector2 trans = myTransform.right;
		while (count > 0)
		{
			ArrowController arr = Instantiate(arrowGo, myTransform.position+myTransform.right/8, Quaternion.identity).GetComponent<ArrowController>();
			// Each arrow has a 50% chance to carry the power flag.
			arr.Init(trans, _creature.faction, damage, 1, 1, 1, 1, 0, 1, GM.SFX, (Random.value < 0.5f), this);
			//movement fixer
			damage /= 2;
			// staing stays 0 for the whole volley, freezing movement and rotation, and returns to
			// 1 after the last 0.14 s wait.
			staing = 0;
			
			count--;
			yield return new WaitForSeconds(0.14f);
		}
		staing = 1;
	}
	/// <summary>
	/// BACKROLL
	/// </summary>
	/// <param name="speed"></param>
	public void BackRollEvent(float speed)
	{
		// A speed of 0 is ignored. Hunters roll forward instead, through FrontRollEvent.
		if (speed != 0)
		{
			//HUNTER BACK ROLL = FRONT ROLL
			if (((Character) _creature).charClass == CharacterClasses.HUNTER)
			{
				FrontRollEvent(speed);
				return;
			}

			//ARCHER BACK ROLL
			if (_creature.ST_cur >= _creature.attackSTPrice)
			{
				// The distance grows 6% per archSpec3 level, e.g. speed 2 at level 5 gives 2.6.
				speed = speed*(1 + 0.06f*archSpec3);
				_creature.ST_cur -= _creature.attackSTPrice;
				Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 2);

				RaycastHit2D hit;
				// If an obstacle lies behind within range, the roll is shortened to end half a
				// unit short of the hit point. Translate works in local space, so -right is
				// backwards.
				if (hit = Physics2D.Raycast(myTransform.position, -myTransform.right, speed, obstaclesLayer.value))
				{
					speed = Vector2.Distance(myTransform.position, hit.point + (Vector2)myTransform.right/2);
				}
				myTransform.Translate(-Vector2.right*speed);
				Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 0.5f);
			}
			else
			{
				NoMana();
			}
		}
	}
	
	/// <summary>
	/// HUNTER attack
	/// </summary>
	public void HunterAttack()
	{
		// Hunter thrust: unlike AttackEvent it raycasts along the facing over twice attackDistance
		// and hits everything on that line.
		if (_creature.HitSound.Length > 0)
		{
			_creature.SFX.PlaySFX(_creature.HitSound[Random.Range(0, _creature.HitSound.Length)], _creature.SFX.transform.position);
		}
		else if (_creature.HitSound.Length == 1)
		{
			_creature.SFX.PlaySFX(_creature.HitSound[0], _creature.SFX.transform.position);
		}

		// Every thrust costs a flat 3 stamina.
		_creature.ST_cur -= 3;
		RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, transform.right, _creature.attackDistance*2, targets.value);
		foreach (RaycastHit2D hit in hits)
		{
			Debug.DrawRay(transform.position, transform.right);
			if (hit.transform.GetComponent<Creature>() && !ObstacleToTarget(hit.transform.position))
			{
				Creature cr = hit.transform.GetComponent<Creature>();
				//CHECK FRACTION
				if (cr.faction != _creature.faction)
				{
					cr.stunningMod = attackStunningMod;
					//POISON
					if (this is AIController && ((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK))
                    {
						cr.AddPoison(AttackDebuff);
                    }
					//VAMPIARE
					if (this is AIController && ((AIController)this).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE) &&_creature.HP_cur< _creature.HP_max)
					{
                        _creature.HP_cur += _creature.Damage * 0.5f;
                        _creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + Mathf.CeilToInt(_creature.Damage * 0.5f), Color.green);
                    } 
					//HUNTER BLOOD
					float dmgLocal = _creature.Damage*attackDamageMod + (this is PlayerController ? ((Character) _creature).WeaponDamage : 0);
					float rndCheker = Random.value;
					// When this hit kills, the hunter may heal a share of the victim's maximum HP.
					// The chance is 0.7 + 0.01 per level and the share 20% + 1% per level, e.g.
					// level 10 heals 30% of HP_max at 80% odds.
					if (_creature is Character && ((Character) _creature).charClass == CharacterClasses.HUNTER && hunterSkill_Speed == HunterSkillsSpeed.huntAtckBlood && dmgLocal >= cr.HP_cur && rndCheker < 0.7f + 0.01f * huntSpAtck2)
					{
						_creature.HP_cur += cr.HP_max * (0.2f + 0.01f*huntSpAtck2);
						_creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+" + Mathf.CeilToInt(cr.HP_max * (0.2f + 0.01f * huntSpAtck2)), Color.green);
					}
					//ADD CHECK STUN
					if (stunAttack) {
						//CHECK STUN
						if (!(cr is Mob) || ((Mob)cr).mobPriority != Mob.MobPriority.boss)
						{
							cr.AddEffect(_creature.stuning);
						}
					}
					// Here the stun is applied before the damage, the reverse of the order in
					// AttackEvent.
					cr.SetDamage(dmgLocal, _creature is Character ? ((Character) _creature).CriticalChance : 1, false, this);
				}
			}
			//icontainer set damage
			else if (hit.transform.GetComponent<Container>() && !ObstacleToTarget(hit.transform.position))
			{
				hit.transform.GetComponent<Container>().SetDamage(1, this is AIController);
			}
		}
	}
	
	/// <summary>
	/// Fires the animator trigger for the chosen hunter special. Releasing does nothing.
	/// </summary>
	public void HunterSpecial(bool press)
    {
        if (press)
        {
            // roll
            if (hunterSkill_Special == HunterSkillsSpecial.huntSpecRoll)
            {
                anim.SetTrigger("BackRoll");
            }
            //knife attack
            else if (hunterSkill_Special == HunterSkillsSpecial.huntSpecThrow)
            {
                anim.SetTrigger("knives360");
            }
            //mark
            else if (hunterSkill_Special == HunterSkillsSpecial.huntSpecSign)
            {
                anim.SetTrigger("hunterSpec");
            }
        }
    }
	
	//ADD DEBUFF TO TARGET
	public void HunterSign()
	{
		//BERSERKER
		if (((Character) _creature).charClass == CharacterClasses.BERSERKER)
		{
			// Shared event: berserkers cast their buff and necromancers place a rune. Only hunters
			// reach the marking code below.
			BersSpec();
			return;
		}
		//NECROMANCER
		else if (((Character) _creature).charClass == CharacterClasses.NECROM)
		{
			Necr_StrAttack_RUNES();
			return;
		}
		//HUNTER
		Collider2D[] coll = Physics2D.OverlapCircleAll(transform.position, 3*(1+huntSpec3*0.1f));
		// One copy, strengthened by 0.03 per level, is applied to every marked target.
		Debuff deb = new Debuff(hunterSignDebuff);
		deb.value += huntSpec3*0.03f;
		
		foreach(Collider2D c in coll)
		{
			// Marking stops as soon as stamina reaches 0. Each new mark costs 3.
			if (_creature.ST_cur <= 0)
			{
				return;
			}
			// Targets that already carry this debuff are skipped, and so is anything behind an
			// obstacle.
			if (c.GetComponent<Creature>() && c.GetComponent<Creature>().faction != _creature.faction && !c.GetComponent<Creature>().BuffsContains(deb) && !ObstacleToTarget(c.transform.position))
			{
				_creature.ST_cur -= 3;
				c.GetComponent<Creature>().AddEffect(deb);
				GameObject part = Instantiate(hunterSignParticles, c.transform);
				part.transform.localScale = Vector3.one;
				part.transform.localPosition = Vector2.zero;
				// The particles are parented to the target and live exactly as long as the debuff.
				Destroy(part, deb.time);
			}
		}
	}
	
	//ROLL
	public void FrontRollEvent(float speed)
	{
		// Dash forward with damage on landing. It costs attackSTPrice, and a speed of 0 is
		// ignored.
		if (speed != 0)
		{
			if (_creature.ST_cur >= _creature.attackSTPrice)
			{
				speed = speed*(1 + 0.06f*huntSpec1);
				_creature.ST_cur -= _creature.attackSTPrice;
				Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 2);
				
				RaycastHit2D hit;
				if (hit = Physics2D.Raycast(myTransform.position, myTransform.right, speed, obstaclesLayer.value))
				{
					// An obstacle ahead shortens the dash to end half a unit before the hit.
					speed = Vector2.Distance(myTransform.position, hit.point - (Vector2)myTransform.right/2);
				}
				//CHECK TARGET DISTANCE
				if (target != null)
				{
					// With a locked target the dash is clamped between 0.5 and the target's
					// distance, so it cannot overshoot.
					speed = Mathf.Clamp(speed, 0.5f, Vector2.Distance(myTransform.position, target.position));
				}
				
				myTransform.Translate(Vector2.right*speed);
				//DAMAGE
				Destroy(Instantiate(rollParticles, myTransform.position, Quaternion.identity), 0.5f);
				// Landing damage is flat, 0.5 + 0.1 per level, in a radius of 1 + 0.05 per level.
				// It hits every other-faction creature without a line-of-sight check.
				Collider2D[] coll = Physics2D.OverlapCircleAll(myTransform.position, 1+0.05f*huntSpec1);
				foreach(Collider2D c in coll)
				{
					if (c.GetComponent<Creature>() && c.GetComponent<Creature>().faction != _creature.faction)
					{
						c.GetComponent<Creature>().SetDamage(0.5f + 0.1f*huntSpec1, 1, false, this);
					}
				}
			}
			else
			{
				NoMana();
			}
		}
	}
	
	//THROW KNIVES
	public void ThrowKnives()
	{
		// The cost is spent without checking the current stamina first.
		_creature.ST_cur -= _creature.attackSTPrice;
		// Knife damage is Damage × (0.5 + 0.05 per level) and also hits everything within 1.2
		// units at once.
		float attDamage = (_creature.Damage)*(0.5f+0.05f*huntSpec2);
		Collider2D[] coll = Physics2D.OverlapCircleAll(myTransform.position, 1.2f);
		foreach(Collider2D c in coll)
		{
			if (c.GetComponent<Creature>() && c.GetComponent<Creature>().faction != _creature.faction)
			{
				c.GetComponent<Creature>().SetDamage(attDamage, 1, false, this);
			}
		}

		Vector2 trans = myTransform.position;
		//STEP ONE
		float csMod = 3 + (huntSpec2 * 0.4f);
		if (csMod < 5)
		{
			ArrowController arr = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr.Init(myTransform.right, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);

			ArrowController arr2 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr2.Init(-myTransform.right - myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);

			ArrowController arr3 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr3.Init(-myTransform.right + myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
		}
		//STEP 2
		else if (csMod < 7)
		{
			ArrowController arr = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr.Init(myTransform.right, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);

			ArrowController arr2 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr2.Init(-myTransform.right - myTransform.up*1.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);

			ArrowController arr3 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr3.Init(-myTransform.right + myTransform.up*1.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr4 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr4.Init(-myTransform.right - myTransform.up*0.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr5 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr5.Init(-myTransform.right + myTransform.up*0.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
		}
		//STEP 3
		else if (csMod < 9)
		{
			ArrowController arr = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr.Init(myTransform.right, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);

			ArrowController arr2 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr2.Init(myTransform.right + myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);

			ArrowController arr3 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr3.Init(myTransform.right - myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr4 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr4.Init(-myTransform.right - myTransform.up*1.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);

			ArrowController arr5 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr5.Init(-myTransform.right + myTransform.up*1.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr6 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr6.Init(-myTransform.right - myTransform.up*0.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr7 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr7.Init(-myTransform.right + myTransform.up*0.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
		}
		//STEP 4
		else if (csMod < 11)
		{
			ArrowController arr = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr.Init(myTransform.right, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr2 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr2.Init(myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr3 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr3.Init(-myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr4 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr4.Init(myTransform.right + myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr5 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr5.Init(myTransform.right - myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr6 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr6.Init(-myTransform.right - myTransform.up*1.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr7 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr7.Init(-myTransform.right + myTransform.up*1.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr8 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr8.Init(-myTransform.right - myTransform.up*0.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr9 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr9.Init(-myTransform.right + myTransform.up*0.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
		}
		//FINAL
		else
		{
			ArrowController arr = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr.Init(myTransform.right, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr2 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr2.Init(myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr3 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr3.Init(-myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr4 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr4.Init(myTransform.right + myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr5 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr5.Init(myTransform.right - myTransform.up*0.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr6 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr6.Init(myTransform.right + myTransform.up*0.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr7 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr7.Init(myTransform.right - myTransform.up, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr8 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr8.Init(-myTransform.right - myTransform.up*1.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr9 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr9.Init(-myTransform.right + myTransform.up*1.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr10 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr10.Init(-myTransform.right - myTransform.up*0.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false, this);
			
			ArrowController arr11 = Instantiate(arrowGoKnive, trans, Quaternion.identity).GetComponent<ArrowController>();
			arr11.Init(-myTransform.right + myTransform.up*0.5f, _creature.faction, attDamage, 1, 1, 1, 1, 0, 1, GM.SFX, false,this);
		}
	}

	/// <summary>
	/// Press starts the spin if stamina is above 4, with regen set to 0 and speed at 0.35 + 0.02
	/// per level. Release undoes this only while a spin is still recorded in rotateAttackCor.
	/// </summary>
	public void BersRotateAttackLoop(bool press)
	{
		if (press)
		{
			if (_creature.ST_cur <= 4)
			{
				NoMana();
				return;
			}

			_creature.ST_reg = 0;
			anim.SetBool("bersRotateLoop", true);
			speed_mod = 0.35f + 0.02f * bersStrAtck1;

			rotateAttackCor = BersRotateAttackCoroutine();
			StartCoroutine(rotateAttackCor);
		}
		else
		{
			if (rotateAttackCor != null)
			{
				_creature.ST_reg = 4;
				anim.SetBool("bersRotateLoop", false);
				speed_mod = 1;
				StopCoroutine(rotateAttackCor);
			}
		}
	}

	/// <summary>
	/// Ticks every 0.3 s while the spin lasts: it damages enemies and containers within 1 unit,
	/// then drains stamina.
	/// </summary>
	private IEnumerator BersRotateAttackCoroutine()
	{
		while (true)
		{
			Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, 1);
			foreach (Collider2D coll in colls)
			{
				//CHECK CREATURE
				if (coll.GetComponent<Creature>() && coll.GetComponent<Creature>().faction != _creature.faction)
				{
					Creature cr = coll.GetComponent<Creature>();
					// Tick damage is Damage × modifier × (0.3 + 0.05 per level), e.g. 20 at level
					// 4 gives 10.
					float localDamage = _creature.Damage * attackDamageMod * (0.3f + 0.05f * bersStrAtck1);
					cr.SetDamage(localDamage, 1, this is AIController, this);
				}
				//CHECK CONTAINER
				else if (coll.GetComponent<Container>())
				{
					coll.GetComponent<Container>().SetDamage(1, this is AIController);
				}
			}

			// The drain per tick falls 2% per level, e.g. level 10 costs 3.2.
			_creature.ST_cur -= 4 * (1 - 0.02f * bersStrAtck1);
			if (_creature.ST_cur <= 0)
			{
				anim.SetBool("bersRotateLoop", false);
				_creature.ST_reg = 4;
				speed_mod = 1;
				NoMana();
				// Running out clears the reference, so a later release call finds nothing to stop.
				rotateAttackCor = null;
				break;
			}
			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// The dash needs 7 stamina, which is charged when it lands.
	/// </summary>
	private void BersMoveToTargetAttack()
	{
		if (_creature.ST_cur < 7)
		{
			NoMana();
			return;
		}

		// Any dash still in flight is cut short and its collider and trail are restored before a
		// new one starts.
		if (bersMoveToTargetCoroutine != null)
		{
			StopCoroutine(bersMoveToTargetCoroutine);
			GetComponent<Collider2D>().enabled = true;
			BersMoveToTargetTrail.SetActive(false);
		}

		// The search radius is 4 × (1 + 0.05 per level), e.g. level 10 gives 6.
		Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, 4 * (1 + 0.05f * bersStrAtck2), targets.value);
		List<Collider2D> resultList = new List<Collider2D>(colls);

		if (resultList.Count > 0)
		{
			// Removal walks backwards so indices stay valid. Null entries, non-creatures, allies
			// and anything behind an obstacle are dropped.
			for (int i = resultList.Count - 1; i >= 0; i--)
			{
				//CHECK ITS NULL remove it
				if (resultList[i] == null || !resultList[i].GetComponent<Creature>() || resultList[i].GetComponent<Creature>().faction == _creature.faction || ObstacleToTarget(resultList[i].transform.position))
				{
					resultList.RemoveAt(i);
				}
			}
		}
		if (resultList.Count == 0)
		{
			return;
		}
		// One remaining candidate is picked at random, not the nearest.
		int rnd = Random.Range(0, resultList.Count);
		bersMoveToTargetCoroutine = BersMoveToTargetCoroutine(resultList[rnd].transform);
		StartCoroutine(bersMoveToTargetCoroutine);
	}

	private IEnumerator BersMoveToTargetCoroutine(Transform target)
	{
		if (!GM)
		{
			GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
		}
		if (GM)
		{
			// The GameManager's UseButton is hidden during the dash.
			GM.UseButton.gameObject.SetActive(false);
		}

		BersMoveToTargetTrail.SetActive(true);
		Vector3 startPosition = transform.position;
		Vector3 direction = transform.right;
		float distance = Vector2.Distance(target.position, transform.position);
		Destroy(Instantiate(rollParticles, transform.position, transform.rotation), 1);

		// The own collider is off while moving at 35 units per second. The loop ends within about
		// 0.22 units (square root of 0.05) of the target, or when the target is destroyed.
		GetComponent<Collider2D>().enabled = false;
		while (target && (target.position - transform.position).sqrMagnitude > 0.05f)
		{
			transform.position = Vector2.MoveTowards(transform.position, target.position, Time.deltaTime * 35);
			yield return new WaitForEndOfFrame();
		}
		GetComponent<Collider2D>().enabled = true;

		//LINE PATH
		Debug.DrawRay(startPosition, direction, Color.red, 1);

		// The ray for passers-by starts from the original position and uses the original facing
		// and distance, so creatures between start and target take half-strength hits (0.5 + 0.03
		// per level).
		RaycastHit2D[] hits = Physics2D.RaycastAll(startPosition, direction,distance, targets.value);


		foreach (RaycastHit2D hit in hits)
		{
			if (hit.transform != transform && hit.transform != target)
			{
				if ((hit.transform.GetComponent<Creature>() && hit.transform.GetComponent<Creature>().faction != _creature.faction))
				{
					//damage to hit
					Creature cr = hit.transform.GetComponent<Creature>();
					float localDamage = (_creature.Damage * attackDamageMod + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * (0.5f + 0.03f * bersStrAtck2);
					cr.SetDamage(localDamage, 1, this is AIController, this);
				}
			}
		}

		//full damage to target
		Creature norm = target ? target.GetComponent<Creature>() : null;
		// The chosen target takes the full hit, 1 + 0.05 per level, with the power flag set.
		float fullDamage = (_creature.Damage * attackDamageMod + (this is PlayerController ? ((Character)_creature).WeaponDamage : 0)) * (1 + 0.05f * bersStrAtck2);
		if (norm)
		{
			norm.SetDamage(fullDamage, 1, this is AIController, this, true);
		}

		//make dust effect
		Destroy(Instantiate(rollParticles, transform.position, transform.rotation), 1);

		//SET MOVEMENT ST COST
		_creature.ST_cur -= 7;

		// The reference is cleared before the final 0.2 s wait, so a new dash can start while the
		// trail is still fading.
		bersMoveToTargetCoroutine = null;
		yield return new WaitForSeconds(0.2f);
		BersMoveToTargetTrail.SetActive(false);
	}

	public void CheckBerserkerSpecials(float hp_max)
	{
		_creature.CheckBerserkerSpecials(hp_max);
	}

	public void BersSpecAddHP(float hpMax)
	{
		// The heal is a share of the given maximum HP, and a crit doubles it. For example hpMax
		// 200 at level 5 heals ceil(200 × 0.10) = 20, or 40 with the 18% crit chance.
		int localHp = Mathf.CeilToInt(hpMax*(0.05f + bersSpec3*0.01f));
		bool critical = Random.value < 0.08f + bersSpec3*0.02f;
		//heal
		_creature.HP_cur +=  (critical? 2*localHp : localHp);
		_creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+"+(critical? 2*localHp : localHp).ToString(), Color.green);
	}

	public void BersSpecFunction(bool press)
	{
		if (press)
		{
			// Fires the same animator trigger the hunter's sign skill uses.
			anim.SetTrigger("hunterSpec");
		}
	}

	private void BersSpec()
	{
		// Needs more than 10 stamina but does not spend it. Each buff is a copy, and timeReal is
		// synced to the lengthened time.
		if (_creature.ST_cur > 10)
		{
			switch (bersSkill_Special)
			{
				case BerserkerSkillsSpecial.bersSpecAngry:
					Buff rageLocal = new Buff(BersRage);
					rageLocal.value += bersSpec1*0.01f;
					// Rage gains +0.01 value and +0.2 s per level, e.g. level 10 gives +0.1 and +2
					// s.
					rageLocal.time += bersSpec1*0.2f;
					rageLocal.timeReal = rageLocal.time;
					_creature.AddEffect(rageLocal);
					break;
				case BerserkerSkillsSpecial.bersSpecMad:
					Buff madLocal = new Buff(BersCombatMad);
					madLocal.value += bersSpec2*0.02f;
					madLocal.time += bersSpec2*0.2f;
					madLocal.timeReal = madLocal.time;
					_creature.AddEffect(madLocal);
					break;
				case BerserkerSkillsSpecial.bersSpecBloodHP:
					Buff vampLocal = new Buff(BersVampHP);
					vampLocal.time += bersSpec3*0.3f;
					vampLocal.timeReal = vampLocal.time;
					_creature.AddEffect(vampLocal);
					break;
			}
		}
		else
		{
			NoMana();
		}
	}
	//WIZARD/////////////////////////////////////////////////////////////////////
	//WIZ EVENT		0 - attack
	//				1 - strenth
	//				2 - special
	public void WizEvent(int index)
	{
		// The shield's DamageDefence lowers spell prices. For example price 5 and defence 0.2
		// gives localDef 1, so a strength spell costs (5 - 1) × 3 = 12.
		float localDef = 0;
		if (_creature is Character && ((Character)_creature) && ((Character)_creature).Shield != null)
		{
			localDef = _creature.attackSTPrice*((Character)_creature).Shield.DamageDefence;
		}
		// AI casters never reach the player spell code: they run their magic or run-attack
		// behaviour and return.
		if (this is AIController)
		{
			if (((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.USE_MAGIC_DEBUFF) || ((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.USE_MAGIC_BUFF))
			{
				((AIController) this).MagicEvent();
				Destroy(Instantiate(healParticles, myTransform.position, Quaternion.identity), 2);
				_creature.SFX.PlaySFX(_creature.WizHealSound, _creature.SFX.transform.position);
			}
			else if (((AIController) this).behaviorsList.Contains(AIController.BEHAVIORS.RUN_ATTACK))
			{
				((AIController) this).RunAttackEvent();
			}
			return;
		}
		//PLAYER
		if (_creature is Character && ((Character)_creature).charClass == CharacterClasses.NECROM)
		{
			//SPEED
			if (index == 0)
			{
				//DARK SPHERE
				if (NecroSPD == NecromSkillSpeed.necrSpdSphere)
				{
					//ARROW PREFAB
					int ind = 0;
					// The sphere prefab moves up at levels 10 and 20.
					if (necrSpAtck1 >= 20)
					{
						ind = 2;
					}
					else if (necrSpAtck1 >= 10)
					{
						ind = 1;
					}
					GameObject arr = Instantiate(necroArrows[ind], myTransform.position+myTransform.right/2, Quaternion.identity);
					// Sphere damage is Damage × modifier × (1 + 0.02 per level) plus weapon
					// damage.
					arr.GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, (_creature.Damage) * attackDamageMod*(1+0.02f*necrSpAtck1) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 1, (_creature is Character) ? ((Character) _creature).CriticalChance : 1, stealthDamageMod,  0, 1, GM.SFX, false, this);
				    // The sphere's debuff chance is 3 + 0.5 per level, e.g. level 10 gives 8.
				    arr.GetComponent<ArrowController>().debuffChance = 3+0.5f*necrSpAtck1;
				}
				//SOUL
				else if (NecroSPD == NecromSkillSpeed.necrSpdSoul)
				{
					ArrowController added = Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity).GetComponentInChildren<ArrowController>();
					added.Init(myTransform.right, _creature.faction, (_creature.Damage) * attackDamageMod * (1 + 0.03f * necrSpAtck3) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 1, (_creature is Character) ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 1.5f, 1, GM.SFX, false, this);
					// Exactly level 25 fires three souls at about ±9°. Levels 12 to 24 add one
					// soul with a small random tilt, and lower levels fire one.
					if (necrSpAtck3 == 25)
					{
						ArrowController added2 = Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity).GetComponentInChildren<ArrowController>();
						added2.Init(myTransform.right + myTransform.up *0.15f, _creature.faction, (_creature.Damage) * attackDamageMod * (1 + 0.03f * necrSpAtck3) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 1, (_creature is Character) ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 1.5f, 1, GM.SFX, false, this);
		
						ArrowController added3 = Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity).GetComponentInChildren<ArrowController>();
						added3.Init(myTransform.right - myTransform.up*0.15f, _creature.faction, (_creature.Damage) * attackDamageMod * (1 + 0.03f * necrSpAtck3) + ((this is PlayerController) ? ((Character) _creature).WeaponDamage : 0), attackStunningMod, 1, (_creature is Character) ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 1.5f, 1, GM.SFX, false, this);
					}
					else if (necrSpAtck3 >= 12)
					{
						ArrowController added3 = Instantiate(necroSoul, myTransform.position + myTransform.right / 2, Quaternion.identity).GetComponentInChildren<ArrowController>();
						added3.Init(myTransform.right + myTransform.up * Random.Range(-0.1f, 0.1f) * 3, _creature.faction, (_creature.Damage) * attackDamageMod * (1 + 0.03f * necrSpAtck3) + ((this is PlayerController) ? ((Character)_creature).WeaponDamage : 0), attackStunningMod, 1, (_creature is Character) ? ((Character)_creature).CriticalChance : 1, stealthDamageMod, 1.5f, 1, GM.SFX, false, this);
					}
				}
				// The 3 stamina is charged for index 0 even if neither speed skill matched.
				_creature.ST_cur -= 3;
			}
			//STRENGTH
			if (index == 2)
			{
				// The check needs 16 while Necr_SpawnPet spends 14.
				if (_creature.ST_cur >= 16)
				{
					Necr_SpawnPet();
				}
				else
				{
					NoMana();
				}
			}
		}
		else
		{
			//SPEED///////////////////////////////////////////////////
			if (index == 0)
			{
				// The check needs more than 1 stamina, yet the cast always takes 3, so stamina can
				// drop below zero.
				if (_creature.ST_cur > 1)
				{
					_creature.ST_cur -= 3;
					//FIREBALL
					if (wizardSkill_Speed == WizardSkillsSpeed.speedWizFireball)
					{
						Instantiate(fireball, myTransform.position+myTransform.right/2, Quaternion.identity).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, _creature.Damage*attackDamageMod*(1+0.05f*wizSpAtck1) + ((this is PlayerController) ? ((Character) _creature).WeaponDamage : 0), attackStunningMod, 1, (_creature is Character) ? ((Character) _creature).CriticalChance : 1, stealthDamageMod, 1.5f, 1, GM.SFX, false, this);
					}
					//LIGTHBALL
					else if (wizardSkill_Speed == WizardSkillsSpeed.speedWizLightball)
					{
						// The light ball pierces 2 + floor(level / 2) targets, e.g. level 6 gives
						// 5.
						Instantiate(lightball, myTransform.position+myTransform.right/2, Quaternion.identity).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, _creature.Damage*attackDamageMod*(1+0.05f*wizSpAtck2)+((this is PlayerController) ? ((Character) _creature).WeaponDamage : 0), attackStunningMod, 2+Mathf.FloorToInt(wizSpAtck2/2), (_creature is Character) ? ((Character) _creature).CriticalChance : 1, stealthDamageMod, 2, 2+Mathf.FloorToInt(wizSpAtck2/2), GM.SFX, false, this);
					}
					//LIGHTSWORD
					else if (wizardSkill_Speed == WizardSkillsSpeed.speedWizLightblade)
					{
						// The light sword pierces up to 10 targets and spawns only a quarter unit
						// ahead.
						Instantiate(lightsword, myTransform.position+myTransform.right/4, Quaternion.identity).GetComponent<ArrowController>().Init(myTransform.right, _creature.faction, _creature.Damage*attackDamageMod*(1+0.05f*wizSpAtck3)+((this is PlayerController) ? ((Character) _creature).WeaponDamage : 0), attackStunningMod, 10, (_creature is Character) ? ((Character) _creature).CriticalChance : 1, stealthDamageMod, 0, 1, GM.SFX, false, this);
					}
				}
				else
				{
					NoMana();
				}
			}
			//STRENGTH//////////////////////////////////////////////
			else if (index == 1)
			{
				//WIZARD SHIELD
				if (wizardSkill_Strength == WizardSkillsStrength.wizShield)
				{
					// The shield is toggled with no stamina cost.
					wizShield.SetActive(!wizShield.activeInHierarchy);
					_creature.SFX.PlaySFX(_creature.WizShieldSound, _creature.SFX.transform.position);
				}
				else if (_creature.ST_cur > (_creature.attackSTPrice-localDef)*3)
				{
					//CONTROLL MOB
					if (wizardSkill_Strength == WizardSkillsStrength.strengthWizControl)
					{
						//find any mob
						Collider2D[] colliders = Physics2D.OverlapCircleAll(myTransform.position, 4);
						Transform targ = null;
						// Holds the squared distance to the current pick. Inside a 4-unit radius
						// it is at most 16, so the start value 99 never blocks the first pick.
						float dist = 99;
						foreach(Collider2D coll in colliders)
						{
							//HAS AI COMPONENT AND FACTION
							if (coll.GetComponent<AIController>() && coll.GetComponent<Creature>().faction != _creature.faction)
							{
								//CHECK LUCK
								if (_creature.lvl+wizStrAtck1*2 >= coll.GetComponent<Creature>().lvl || Random.value < 0.03f + wizStrAtck1*0.01f)
								{
									//ONLY NORMAL MOBS!
									if (coll.GetComponent<Mob>().mobPriority == Mob.MobPriority.normal && !ObstacleToTarget(coll.transform.position))
									{
										//CHECK DIST if targ has higher lvl - skip
											if (targ != null && targ.GetComponent<Creature>().lvl >= coll.GetComponent<Creature>().lvl)
											{
												//but if targ and curr has sum lvl - we should check range
												if (targ.GetComponent<Creature>().lvl != coll.GetComponent<Creature>().lvl || (myTransform.position-coll.transform.position).sqrMagnitude >= dist){
													// A mob is skipped when the current pick has a
													// higher level, or the same level and is not farther
													// away. The highest-level mob wins, and ties go to
													// the nearest.
													continue;
                                                }
										}
										dist = (myTransform.position-coll.transform.position).sqrMagnitude;
										targ = coll.transform;
									}
								}
							}
						}
						if (targ != null)
						{
							// Stamina is spent only when a target was found. A miss shows the
							// localized fail popup for free.
							_creature.ST_cur -= (_creature.attackSTPrice - localDef) * 3;
							GameObject p = Instantiate(controlParticles, targ.position, Quaternion.identity);
							p.transform.SetParent(targ);
							_creature.SFX.PlaySFX(_creature.WizCntrlSound, _creature.SFX.transform.position);
							if (controlledMob != null)
							{
								controlledMob.ControllOff();
							}
							controlledMob = targ.GetComponent<AIController>();
							// Control lasts 8 + level seconds. The caster gets ctrl_effect with
							// the same duration.
							controlledMob.Control(p.transform, 8+wizStrAtck1, transform);
							//UI PORTRAIT
							GM.PetUI.AddCompanion(controlledMob._creature, ctrl_icon);
							//EFFECT
							ctrl_effect.time = 8 + wizStrAtck1;
							ctrl_effect.timeReal = 8 + wizStrAtck1;
							_creature.AddEffect(ctrl_effect);
						}
						else
						{
							_creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), SmartLocalization.LanguageManager.Instance.GetTextValue("ui_fail"), Color.red);
						}
					}
					//DEAD EXPLEPOSION (size of spell depends on wizStrAtck2)
					else if (wizardSkill_Strength == WizardSkillsStrength.strengthWizDeadExplosion)
					{
						// Pays first, then arms poison traps from GM.bloodsGo that are within
						// range.
						_creature.ST_cur -= (_creature.attackSTPrice-localDef)*3;
						//find posion traps
						GameObject[] baits = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>().bloodsGo.ToArray();
						// range is compared with a squared distance, so the real radius is its
						// square root: level 0 gives about 3.46 units and level 10 about 5.66.
						float range = 12 + wizStrAtck2*2;
						foreach(GameObject b in baits)
						{
							if ((b.transform.position-myTransform.position).sqrMagnitude < range && b.GetComponent<PoisonTrigger>())
							{
								float g = Random.Range(0,0.5f);
								float rand = Random.Range(0, 0.2f);
								// Armed traps get a random green tint and their CircleCollider2D
								// is switched on.
								b.GetComponent<SpriteRenderer>().color = new Color(rand,1-g,rand,Random.Range(0.75f,1f));
								b.GetComponent<CircleCollider2D>().enabled = true;
							}
						}
					}
				}
				else
				{
					NoMana();
				}
			}
			///////////////////////////////////////////////////
			else if (index == 2)
			{
				//HEAL SPECIAL
				if (wizardSkill_Special == WizardSkillsSpecial.heal)
				{
					// Heal costs 4 × (price - def) and only goes ahead while HP is below maximum.
					// It restores price + def + wizStrAtck3, e.g. 5 + 1 + 3 = 9 HP.
					if (_creature.ST_cur >= (_creature.attackSTPrice-localDef)*4)
					{
						if (_creature.HP_cur < _creature.HP_max)
						{
							Destroy(Instantiate(healParticles, myTransform.position, Quaternion.identity), 2);
							_creature.SFX.PlaySFX(_creature.WizHealSound, _creature.SFX.transform.position);
							_creature.ST_cur -= (_creature.attackSTPrice-localDef)*4;
							_creature.HP_cur += _creature.attackSTPrice+localDef+wizStrAtck3;
							_creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), "+"+(int)(_creature.attackSTPrice+localDef+wizStrAtck3)+"HP", Color.green);
						}
					}
					else
					{
						NoMana();
					}
				}
				//FIRE EXPLOSION
				else if (wizardSkill_Special == WizardSkillsSpecial.inferno)
				{
					// Inferno costs 2 × (price - def) and hits within 3 + 0.05 per level. Damage
					// is attackDamage × (1 + 0.1 per level), and containers take plain
					// attackDamage.
					if (_creature.ST_cur > (_creature.attackSTPrice-localDef)*2)
					{
						_creature.ST_cur -= (_creature.attackSTPrice-localDef)*2;
						GameObject expl = Instantiate(fireExpl, myTransform.position, Quaternion.identity);
						expl.transform.SetParent(myTransform);
						Destroy (expl, 1);
                        Collider2D[] coll = Physics2D.OverlapCircleAll(myTransform.position, 3 + 0.05f*wizSpec1);

                        foreach (Collider2D c in coll)
						{

							if (c.GetComponent<Creature>() && c.GetComponent<Creature>().faction != _creature.faction && !ObstacleToTarget(c.transform.position))
							{
								c.GetComponent<Creature>().SetDamage(_creature.attackDamage*(1+0.1f*wizSpec1), 1, false, this);
							}
							else if (c.GetComponent<Container>() && !ObstacleToTarget(c.transform.position))
							{
								c.GetComponent<Container>().SetDamage(_creature.attackDamage, false);
							}
						}
						// Any camera shake in progress is stopped before the new one starts.
						_creature.GM.CC.Stop();
						_creature.GM.CC.Shake(0.2f, 0.35f);
						if (_creature.ExplosionSound)
						{
							_creature.SFX.PlaySFX(_creature.ExplosionSound, _creature.SFX.transform.position);
						}
					}
					else
					{
						NoMana();
					}
				}
			}
		}
	}
	
	public void WizSpecial(bool press)
	{
		float localDef = 0;
		if (_creature is Character && ((Character)_creature) && ((Character)_creature).Shield != null)
		{
			localDef = _creature.attackSTPrice*((Character)_creature).Shield.DamageDefence;
		}
		// A frozen caster cannot start a special, but releases still go through.
		if (staing == 0 && press)
		{
			return;
		}

		if (wizardSkill_Special == WizardSkillsSpecial.darkFlame)
		{
			// The flame and its animation stay on only while held with at least 3.5 stamina. Each
			// press takes 1.5 up front, sets regen to 0 and starts the tick coroutine.
			darkFlame.SetActive(press && _creature.ST_cur >= 3.5f);
			anim.SetBool("WizSpecial", press && _creature.ST_cur >= 3.5f);
			if (press && _creature.ST_cur >= 3.5f)
			{
				_creature.ST_cur -= 1.5f;
				speed_mod = 0.1f;
				normalST_reg = _creature.ST_reg;
				_creature.ST_reg = 0;
				_wizFireCoroutine = FireTimedDamage(0.35f);
				StartCoroutine(_wizFireCoroutine);
			}
			else if (!press)
			{
				speed_mod = 1;
				// Release restores regen to a fixed 4 and stops the ticks.
				_creature.ST_reg = 4;
                if (_wizFireCoroutine != null)
				{
					StopCoroutine(_wizFireCoroutine);
                }
			}
			else if (_creature.ST_cur < 3.5f)
			{
				NoMana();
			}
		}
		else if (press && wizardSkill_Special == WizardSkillsSpecial.heal)
		{
			// Heal and inferno only start the animation and freeze the caster with Staing(0).
			// staing stays 0 until something calls Staing again.
			anim.SetTrigger("WizHeal");
			Staing (0);
		}
		else if (press && wizardSkill_Special == WizardSkillsSpecial.inferno)
		{
			if (_creature.ST_cur > (_creature.attackSTPrice - localDef) * 2)
			{
				nextSkill = Time.time + 0.1f;
				anim.SetTrigger("WizHeal");
				Staing (0);
			}
			else
			{
				NoMana();
			}
		}
	}
	
	private void NoMana()
	{
		// Only the player sees the localized no-stamina popup, and AI calls do nothing.
		if (this is PlayerController)
		{
			_creature.Popup.CreatePopupText(Camera.main.WorldToScreenPoint(myTransform.position), SmartLocalization.LanguageManager.Instance.GetTextValue("ui_noMP"), Color.cyan, 1.5f);
		}
	}
	
	
	/// <summary>
	/// Tick loop for the dark flame. Each tick costs (price - def) / 3 and hits a 2-unit circle
	/// centred 2 units ahead for Damage × (0.3 + 0.1 per level).
	/// </summary>
	private IEnumerator FireTimedDamage(float cooldown)
	{
		float stMod = 0;
		if (_creature is Character && ((Character)_creature) && ((Character)_creature).Shield != null)
		{
			stMod = _creature.attackSTPrice*((Character)_creature).Shield.DamageDefence;
		}
		while(cooldown > 0)
		{
			if (_creature.ST_cur > (_creature.attackSTPrice - stMod) / 3 && _creature.HP_cur > 0)
			{
				_creature.ST_cur -= (_creature.attackSTPrice  -stMod)/3;
				//DAMAGE
				Collider2D[] colls = Physics2D.OverlapCircleAll(myTransform.position+myTransform.right*2, 2);
				_creature.SFX.PlaySFX(_creature.FireCoroutineSound[Random.Range(0,_creature.FireCoroutineSound.Length)], myTransform.position);
				foreach(Collider2D c in colls)
				{
					// The line-of-sight test runs before the component checks, so anything behind
					// an obstacle is skipped.
					if (!ObstacleToTarget(c.transform.position))
					{
						if (c.GetComponent<Creature>() && c.GetComponent<Creature>().faction != _creature.faction)
						{
							c.GetComponent<Creature>().SetDamage(_creature.Damage*(0.3f+0.1f*wizSpec2), 1, false, this);
						}
						else if (c.GetComponent<Container>())
						{
							c.GetComponent<Container>().SetDamage(1, false);
						}
					}
				}
				yield return new WaitForSeconds(cooldown);
			}
			else
			{
				// Out of stamina or dead: WizSpecial(false) resets speed and regen, and cooldown =
				// 0 ends the loop.
				NoMana();
				WizSpecial(false);
				cooldown = 0;
			}
		}
	}

	public void Necr_AttackSpd_Health(bool press)
	{
		// The flame shows when held with at least 1 stamina, but the channel only starts from 1.5
		// and takes 2 up front. Any other call, including a low-stamina press, resets speed and
		// regen and stops the channel.
		necroFire.SetActive(press && _creature.ST_cur >= 1);
		anim.SetBool("WizSpecial", press && _creature.ST_cur >= 1);
		if (press && _creature.ST_cur >= 1.5f)
		{
			_creature.ST_cur -= 2;
			speed_mod = 0.4f;
			normalST_reg = _creature.ST_reg;
			_creature.ST_reg = 0;
			_necroHealCoroutine = NecroHealCoroutine(0.35f);
			StartCoroutine(_necroHealCoroutine);
		}
		else
		{
			speed_mod = 1;
			_creature.ST_reg = 4;
			if (_necroHealCoroutine != null)
			{
				StopCoroutine(_necroHealCoroutine);
				_necroHealCoroutine = null;
			}
		}
	}

	private IEnumerator NecroHealCoroutine(float cooldown)
	{
		//defence
		float stMod = 0;
		if (_creature is Character && ((Character)_creature) && ((Character)_creature).Shield != null)
		{
			stMod = _creature.attackSTPrice * ((Character)_creature).Shield.DamageDefence;
		}
		//BUFF LOGIC
		float mod_1 = 0.4f;
		//speed
		if (_creature is Character && ((Character)_creature).Weapon != null)
		{
			// Weapon speed shortens the tick interval by up to a third. For example 0.35 with
			// SpeedAttack 0.6 gives 0.35 - 0.07 = 0.28.
			cooldown -= ((cooldown / 3)*((Character)_creature).Weapon.SpeedAttack);
		}
		Debug.Log("CD: " + cooldown);
		//CHECK MP - STOP
		while(cooldown > 0 && necroFire.activeInHierarchy && staing > 0)
		{
			// Each tick costs 1 stamina and raycasts 4 units forward through every target on the
			// line. The loop also stops once the flame is hidden or the caster is frozen.
			if(_creature.HP_cur > 0)
			{
				_creature.ST_cur -= 1;
				//raycast
				RaycastHit2D[] colls = Physics2D.RaycastAll(myTransform.position, myTransform.right, 4, targets.value);
				foreach(RaycastHit2D c in colls)
				{
					//OBSTACLE
					if (!ObstacleToTarget(c.transform.position))
					{
						//CREATURE
						if (c.transform.GetComponent<Creature>() && c.transform.GetComponent<Creature>().faction != _creature.faction)
						{
							// The player's weapon adds only half its damage here, and the total
							// grows 3% per level.
							float damage = (_creature.Damage + (this is PlayerController ? ((Character) _creature).WeaponDamage*0.5f : 0)) * attackDamageMod * (1 + 0.03f * necrSpAtck2);
							//heal part
							if (_creature.HP_cur < _creature.HP_max)
							{
								// While hurt, the caster deals damage × mod_1 and heals a share of
								// it. For example damage 20, mod_1 0.4 and level 4 deal 8 and heal
								// 20 × 0.10 × 0.4 = 0.8. At full HP the hit drops to 70%.
								c.transform.GetComponent<Creature>().SetDamage(damage * mod_1, 1, false, this);

								//add hp
								damage *= 0.06f + 0.01f * necrSpAtck2;
								_creature.AddHP(damage * mod_1);
							}
							else
							{
								c.transform.GetComponent<Creature>().SetDamage(damage*0.7f*mod_1, 1, false, this);
							}
							//buff mod
							if (mod_1 < 1f)
							{
								// mod_1 ramps with every creature hit during the channel, 0.4,
								// 0.55, 0.7 and so on, +0.15 below 1, +0.08 below 1.4, then +0.03.
								// It never resets until the coroutine ends.
								mod_1 += 0.15f;
							}
							else if (mod_1 < 1.4f)
							{
								mod_1 += 0.08f;
							}
							else
							{
								mod_1 += 0.03f;
							}
						}
						//CONTAINER
						else if (c.transform.GetComponent<Container>())
						{
							c.transform.GetComponent<Container>().SetDamage(1, false);
						}
					}
				}
				_creature.SFX.PlaySFX(_creature.FireCoroutineSound[Random.Range(0, _creature.FireCoroutineSound.Length)], myTransform.position);
				yield return new WaitForSeconds(cooldown);
			}
			//STOP
			if (_creature.ST_cur < 1 || _creature.HP_cur <= 0)
			{
				NoMana();
				cooldown = 0;
				break;
			}
		}
		// Every exit path turns the flame off through the release branch.
		Necr_AttackSpd_Health(false);
	}


	//NECROMANCER

	public void NecrSpecial(bool press)
	{
		// Holding is timed by Update. A short release casts the animation, while a release after a
		// long press that removed a pet does not. The timers reset either way.
		specPressed = press;
		if (!press)
		{
			if (!specTimeDestroyed)
			{
				anim.SetTrigger("WizHeal");
			}
			specTimePress = 0;
			specTimeDestroyed = false;
		}
	}

	/// <summary>
	/// lvl is the pet cap and ind the prefab index, both set from the chosen summon's upgrade
	/// level. The list is pruned first so dead pets do not count.
	/// </summary>
	public void Necr_SpawnPet()
	{
		int lvl = 1;
		int ind = 0;
		UpdateSpawnedMobsList();
		//SKELETONS
		if (NecroSPEC == NecromSkillSpecial.necrSkeleton)
		{
			// Skeleton cap by level: 2 or more allows 2, 4 allows 3, 10 allows 4, 18 allows 5 and
			// 25 allows 6.
			if (necrSpec1 >= 25)
			{
				lvl = 6;
			}
			else if (necrSpec1 >= 18)
			{
                lvl = 5;
            }
			else if (necrSpec1 >= 10)
			{
                lvl = 4;
            }
			else if (necrSpec1 >= 4)
			{
                lvl = 3;
            }
			else if (necrSpec1 >= 2)
			{
                lvl = 2;
            }
			//modify
			if (((Character) _creature).Shield && ((Character) _creature).Shield.newPetsBuff != null && ((Character) _creature).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
			{
				// A shield whose newPetsBuff is MaxPets raises the cap by its value.
				lvl += (int) ((Character)_creature).Shield.newPetsBuff.value;
			}
			//remove extra
			for (int j = 0; j < SpawnedMobs.Count; j++)
			{
				if (j >= lvl-1)
				{
					SpawnedMobs[j].GetComponent<Creature>().SetDamage(SpawnedMobs[j].GetComponent<Creature>().HP_cur, 1, false, null);
				}
			}
			//LOGIC PART
			if (necrSpec1 >= 25)
			{
				// At level 25 the top prefab is summoned only when no pet with its creatureID
				// exists. Otherwise the next best is used, so at most one top-tier skeleton is
				// present.
				if (SpawnedMobs.Count == 0 || !ListContainsMob(SpawnedMobs, Skeletons[3].GetComponent<Mob>()))
				{
					ind = 3;
				}
				else
				{
					ind = 2;
				}
			}
			else if (necrSpec1 >= 15)
			{
				ind = 2;
			}
			else if (necrSpec1 >= 6)
			{
				ind = 1;
			}
		}
		else if (NecroSPEC == NecromSkillSpecial.necrSkeletonArcher)
		{
			// Archer cap: 2 from level 5, 3 from 12, 4 from 20, 5 from 25.
			if (necrSpec2 >= 25)
			{
				lvl = 5;
            }
			else if (necrSpec2 >= 20)
            {
				lvl = 4;
            }
			else if (necrSpec2 >= 12)
            {
				lvl = 3;
            }
			else if (necrSpec2 >= 5)
			{
				lvl = 2;
            }
			//modify
			if (((Character) _creature).Shield && ((Character) _creature).Shield.newPetsBuff != null && ((Character) _creature).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
			{
				lvl += (int) ((Character)_creature).Shield.newPetsBuff.value;
			}
			//remove extra
			for (int j = 0; j < SpawnedMobs.Count; j++)
			{
				if (j >= lvl-1)
				{
					SpawnedMobs[j].GetComponent<Creature>().SetDamage(SpawnedMobs[j].GetComponent<Creature>().HP_cur, 1, false, null);
				}
			}
			//LOGIC PART
			if (necrSpec2 >= 25)
			{
				if (SpawnedMobs.Count == 0 ||!ListContainsMob(SpawnedMobs, SkeletonArchers[2].GetComponent<Mob>()))
				{
					ind = 2;
				}
				else
				{
					ind = 1;
				}
			}
			else if (necrSpec2 >= 16)
			{
				ind = 1;
			}
		}
		else if (NecroSPEC == NecromSkillSpecial.necrSkeletonZombie)
		{
			// Zombie cap: 2 from level 12, 3 from 20.
			if (necrSpec3 >= 20)
			{
				lvl = 3;
            }
			else if (necrSpec3 >= 12)
			{
				lvl = 2;
            }
			//modify
			if (((Character) _creature).Shield && ((Character) _creature).Shield.newPetsBuff != null && ((Character) _creature).Shield.newPetsBuff.buffType == BuffTypes.MaxPets)
			{
				lvl += (int) ((Character)_creature).Shield.newPetsBuff.value;
			}
			//remove extra
			for (int j = 0; j < SpawnedMobs.Count; j++)
			{
				if (j >= lvl-1)
				{
					SpawnedMobs[j].GetComponent<Creature>().SetDamage(SpawnedMobs[j].GetComponent<Creature>().HP_cur, 1, false, null);
				}
			}
			//LOGIC PART
			if (necrSpec3 >= 25)
			{
				if (SpawnedMobs.Count == 0 ||!ListContainsMob(SpawnedMobs, Zombies[3].GetComponent<Mob>()))
				{
					ind = 3;
				}
				else
				{
					ind = 2;
				}
			}
			else if (necrSpec3 >= 16)
			{
				ind = 2;
			}
			else if (necrSpec3 >= 4)
			{
				ind = 1;
			}
		}
		//SPAWN MOB
		Vector2 point = transform.position+transform.right*0.5f;
		int k2 = 0;
		do
		{
			// Random-walks the spawn point in steps of up to 0.3 until it has a clear line. After
			// 26 tries it falls back to the caster's own position.
			point +=new Vector2(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));
			if (k2 > 25)
			{
				point = transform.position;
				break;
			}
			k2++;
		} while(ObstacleToTarget(point));
		Creature cr = Instantiate(NecroSPEC == NecromSkillSpecial.necrSkeleton ? Skeletons[ind] : NecroSPEC == NecromSkillSpecial.necrSkeletonArcher ? SkeletonArchers[ind] : Zombies[ind] , point, transform.rotation).GetComponent<Creature>();
		// The pet's lvl equals the summon skill's upgrade level.
		cr.lvl = (int)(NecroSPEC == NecromSkillSpecial.necrSkeleton ? necrSpec1 : NecroSPEC == NecromSkillSpecial.necrSkeletonArcher ? necrSpec2 : necrSpec3);
		cr.faction = _creature.faction;
		// Other shield pet buffs: Lvl_mod is added before Init so it affects the pet's stats. Any
		// other type is added after Init with its value set to a tenth of the pet's HP_max, which
		// writes into the shield's buff object itself.
		if (this is PlayerController && ((Character) _creature).Shield != null && ((Character) _creature).Shield.newPetsBuff != null && ((Character) _creature).Shield.newPetsBuff.buffType != BuffTypes.MaxPets)
		{
			//mod buffs
			if (((Character) _creature).Shield.newPetsBuff.buffType == BuffTypes.Lvl_mod)
			{
				cr.AddEffect(((Character) _creature).Shield.newPetsBuff);
				cr.Init();
			}
			else
			{
				cr.Init();
				Buff added = ((Character) _creature).Shield.newPetsBuff;
				added.value = cr.HP_max/10;
				cr.AddEffect(added);
			}
		}
		else
		{
			cr.Init();
		}
		// The pet follows this creature and takes targets as its AI decides.
		cr.GetComponent<AIController>().followTarget = transform;
		cr.GetComponent<AIController>().firstTarget = true;
		cr.GetComponent<AIController>().OverlapTargets(false);
		SpawnedMobs.Add(cr.gameObject);
		GM.PetUI.AddCompanion(cr, cr.icon);
		GM.playerChar.ctrl.UpdateSpawnedMobsList();
		// Pets survive scene loads. SetSpawnedMobsPositions places them next to the owner again
		// afterwards.
		DontDestroyOnLoad(cr.gameObject);
		//-XX ST
		_creature.ST_cur-=14;
		//EFFECT
		_creature.GM.CC.Stop();
		_creature.GM.CC.Shake(0.1f, 0.15f);
		_creature.SFX.PlaySFX(cr.DeathSound);
		Destroy(Instantiate(cr.bloodParticle, cr.transform.position, cr.transform.rotation), 1);
    }

	/// <summary>
	/// Moves every surviving pet near the owner after a load and reinitialises its AI. With addToUI
	/// it also re-adds the pet portraits.
	/// </summary>
	public void SetSpawnedMobsPositions(bool addToUI = true)
	{
		if (GM == null)
		{
			GM = FindObjectOfType<GameManager>();
		}
		if (GM.PetUI == null)
		{
			GM.PetUI = GM.GetComponentInChildren<PetUI_container>();
		}
		UpdateSpawnedMobsList();
		//NORMAL SPAWNED MOBS
		if (SpawnedMobs.Count > 0)
		{
			for (int i = SpawnedMobs.Count - 1; i >= 0; i--)
			{
				// Same random-walk search as when summoning, with 0.5 steps starting one unit
				// ahead, and the owner's position as the fallback.
				Vector2 point = transform.position+transform.right*1;
				int k = 0;
				do
				{
					point +=new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));
					if (k > 25)
					{
						point = transform.position;
						break;
					}
					k++;
				} while(ObstacleToTarget(point));
				SpawnedMobs[i].transform.position = point;
				SpawnedMobs[i].GetComponent<AIController>().InitPetAfterLoad();
				if (addToUI)
				{
					GM.PetUI.AddCompanion(SpawnedMobs[i].GetComponent<Creature>(), SpawnedMobs[i].GetComponent<Creature>().icon);
				}
			}
		}
		//PETS HUNTER
		if (Pets.Count > 0)
		{
			for (int i = Pets.Count - 1; i >= 0; i--)
			{
				Vector2 point = transform.position+transform.right*1;
				int k = 0;
				do
				{
					point +=new Vector2(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));
					if (k > 25)
					{
						point = transform.position;
						break;
					}
					k++;
				} while(ObstacleToTarget(point));
				Pets[i].transform.position = point;
				Pets[i].GetComponent<AIController>().InitPetAfterLoad();
				if (addToUI)
				{
					GM.PetUI.AddCompanion(Pets[i].GetComponent<Creature>(), Pets[i].GetComponent<Creature>().icon);
				}
			}
		}
	}

	/// <summary>
	/// Compares by creatureID, so any spawned copy of a prefab matches that prefab's Mob.
	/// </summary>
	public static bool ListContainsMob(List<GameObject> list, Mob mob)
	{
		foreach (GameObject mobGo in list)
		{
			//CHECK CREATURE AND TAG
			if (mobGo.GetComponent<Creature>() && mobGo.GetComponent<Creature>().creatureID == mob.creatureID)
			{
				return true;
			}
		}

		return false;
	}

	//CLEAN UP BEFORE USING LIST FOR ABILITIES/BUFFS
	public void UpdateSpawnedMobsList()
	{
		// Destroyed Unity objects compare equal to null. Walking backwards keeps RemoveAt from
		// skipping entries.
		if (SpawnedMobs.Count > 0)
		{
			for (int i = SpawnedMobs.Count - 1; i >= 0; i--)
			{
				if (SpawnedMobs[i] == null)
				{
					SpawnedMobs.RemoveAt(i);
				}
			}
		}
		
		if (Pets.Count > 0)
		{
			for (int i = Pets.Count - 1; i >= 0; i--)
			{
				if (Pets[i] == null)
				{
					Pets.RemoveAt(i);
				}
			}
		}
		if (GM)
		{
			// The pet UI is refreshed only when a GameManager is cached.
			GM.PetUI.CheckComp();
			GM.CheckPetsUiRightButton();
		}
	}

	//HUNTER PETS HEAL
	public void HealPets()
	{
		//MOBS
		foreach(GameObject g in SpawnedMobs)
		{
			// Heals each pet by exactly its missing HP through AddHP.
			if (g.GetComponent<Creature>())
			{
				g.GetComponent<Creature>().AddHP(g.GetComponent<Creature>().HP_max-g.GetComponent<Creature>().HP_cur);
			}
		} 
		//PETS
		foreach(GameObject g in Pets)
		{
			if (g.GetComponent<Creature>())
			{
				g.GetComponent<Creature>().AddHP(g.GetComponent<Creature>().HP_max-g.GetComponent<Creature>().HP_cur);
			}
		} 
	}
	
	
	public void Necr_StrAttack_RUNES()
	{
		//DAMAGE PART
		if (_creature.ST_cur >= 12)
		{
			Necr_CreateRune();
			return;
		}
		NoMana();
	}

	public void Necr_CreateRune()
	{
		//REMOVE OLD
		if (NecrCurrentRune != null)
		{
			// Only one rune exists at a time, so the previous one is destroyed.
			Destroy(NecrCurrentRune);
		}

		//POINT
		Vector2 point = transform.position + transform.right;
		int k = 0;
		// Random-walk placement like the pet spawn, starting one unit ahead.
		do
		{
			point += new Vector2(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));
			if (k > 25)
			{
				point = transform.position;
				break;
			}
			k++;
		} while (ObstacleToTarget(point));
		//SPEND MP
		_creature.ST_cur -= 12;
		//CREATE
		Debuff localMP = new Debuff(mp_seal);

		if (NecroSTR == NecromSkillStrength.necrStrSpawner)
		{
			NecrCurrentRune = Instantiate(necroRune_Spawner, point, Quaternion.identity);
			Destroy(NecrCurrentRune, 4.5f + necrStrAtck1 * 0.5f);
			localMP.time = 4.5f + necrStrAtck1 * 0.5f;
		}
		else if (NecroSTR == NecromSkillStrength.necrStrBlood)
		{
			NecrCurrentRune = Instantiate(necroRune_Blood, point, Quaternion.identity);
			Destroy(NecrCurrentRune, 8 + necrStrAtck2*0.5f);
			NecrCurrentRune.GetComponent<DeBuffZone>().Init();
			// The zone effect's value is set after Init: 1 + 0.01 per level for blood, 0.4 + 0.02
			// per level for resurrection.
			NecrCurrentRune.GetComponent<DeBuffZone>().effect.value = 1 + 0.01f * necrStrAtck2;

			localMP.time = 8 + necrStrAtck2 * 0.5f;
		}
		else if (NecroSTR == NecromSkillStrength.necrStrRessurection)
		{
			NecrCurrentRune = Instantiate(necroRune_Ressurection, point, Quaternion.identity);
			Destroy(NecrCurrentRune, 7 + necrStrAtck3 * 0.5f);
			NecrCurrentRune.GetComponent<DeBuffZone>().Init();
			NecrCurrentRune.GetComponent<DeBuffZone>().effect.value = 0.4f + 0.02f * necrStrAtck3;

			localMP.time = 7 + necrStrAtck3 * 0.5f;
		}
		localMP.timeReal = localMP.time;

		_creature.AddEffect(localMP);
		_creature.SFX.PlaySFX(_creature.WizShieldSound);
	}


	//MOVE
	protected void Move(Vector3 direction)
	{
		//CHECK DISABLE BUFF - ALLOW TO MOVE BUT NOT ROTATE
		if (!canMove)
		{
			// During a push Move does nothing, so the knockback velocity is not overwritten.
			return;
		}
		//CHECK z
		canRotate = true;
		float spd = 0;

		//CHECK BLOCK
		if (anim.GetBool("Block"))
		{
			//MOB SLOW
			if (_creature is Mob)
			{
				// spd is a percentage bonus on speed_move. A blocking mob keeps -0.7, about 0.7%
				// slower, because only Characters overwrite spd below.
				spd = -0.7f;
			}
			//PLAYER
			else
			{
				switch (warriorSkill_Special)
				{
					case WarriorSkillsSpecial.spec1_block:
						// Blocking warriors move at 20%, 10% with rotation locked, or 50% + level
						// / 30, depending on the special.
						direction *= 0.2f;
						break;
					case WarriorSkillsSpecial.spec2_getPain:
						canRotate = false;
						direction *= 0.1f;
						break;
					case WarriorSkillsSpecial.spec3_hollowBlock:
						direction *= 0.5f + warSpec3/30f;
						break;
				}
			}
		}
		//NORMAL
		else if (!(_creature is Mob) || ((Mob) _creature).mobPriority != Mob.MobPriority.boss) 
		{
			if (anim.GetFloat("speed") != animSpeed)
			{
				anim.SetFloat("speed", animSpeed);
			}
		}
		
		// Only long input vectors are clamped, so partial stick input keeps its smaller speed.
		if (direction.magnitude > 1)
		{
			direction.Normalize();
		}
		if (_creature is Character)
		{
			if (((Character) _creature).Body != null)
			{
				// A Character's body item sets the percentage. For example Speed 10 with
				// speed_move 5.8 gives 5.8 + 0.58 = 6.38.
				spd = ((Character) _creature).Body.Speed;
			}
		}
		//RUNNING
		if (this is PlayerController)
		{
			// Holding the run panel while moving leaves stealth, ramps runSpeed by 0.4 per second
			// up to 1.35 (about 0.9 s), and speeds up animation and footsteps. Letting go ramps it
			// back down by 1.4 per second.
			if (((PlayerController) this).RP.panelPress && direction != Vector3.zero)
			{
				if (stealth)
				{
					AlphaOff();
				}
				runSpeed = Mathf.Clamp(runSpeed + Time.deltaTime * 0.4f, 1, 1.35f);
				run = true;
				animSpeed = 1.32f;
				stepTime = 0.2f;
				anim.SetFloat("speed", animSpeed);
			}
			else
			{
				runSpeed = Mathf.Clamp(runSpeed - Time.deltaTime * 1.4f, 1, 1.35f);
				run = false;
				animSpeed = 1;
				stepTime = 0.45f;
				anim.SetFloat("speed", animSpeed);
			}
		}
		// Speed is scaled by fixedDeltaTime. For example a unit direction with 20 × 5.8 × 0.02
		// gives 2.32 when every factor is 1.
		rigid.velocity = direction * 20 * staing *(speed_move + speed_move*spd/100) * speed_mod * speed_modSlowly * runSpeed * Time.fixedDeltaTime;
		// Footsteps play at most once per stepTime while moving.
		if (rigid.velocity != Vector2.zero && Time.time > stepNext && _creature.StepsSound.Length > 0)
		{
			_creature.SFX.PlaySFX(_creature.StepsSound[Random.Range(0, _creature.StepsSound.Length)], myTransform.position);
			stepNext = Time.time + stepTime;
		}
		// The Move animation runs only above about 0.32 units per second and when not frozen.
		anim.SetBool("Move",rigid.velocity.sqrMagnitude > 0.1f && staing != 0);
	}

	/// <summary>
	/// A new push replaces any push still running, so they do not stack.
	/// </summary>
	public void PushMe(float str)
	{
		if (PushCoroutineTemp != null)
		{
			StopCoroutine(PushCoroutineTemp);
        }
		PushCoroutineTemp = PushCoroutine(str);
		StartCoroutine(PushCoroutineTemp);
	}

	private IEnumerator PushCoroutine(float str)
	{
		canMove = false;
		float time = 0;
		while (time < 0.12f)
		{
			// Drives the body backwards at a fixed 5 units per second for 0.12 s, then lets Move
			// work again.
			rigid.velocity = 5*-transform.right;
			time+=Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		canMove = true;
	}

	private IEnumerator PushCoroutineTemp;
	
	
	//ROTATE
	//z
	protected void RotateToTarget(bool rotate = true)
	{
		// Does nothing while paused. With GM.autoTarget the target is re-picked on every call, and
		// the facing then snaps straight to it.
		if (Time.timeScale == 0) {return;}
		////
		if (GM == null) {GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager> ();}
		if (GM.autoTarget) {SetTarget(Vector2.zero);}
		if (rotate && target)
		{
			direction = (target.position - myTransform.position).normalized;
			myTransform.rotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg, Vector3.forward);
		}
	}
	
	//offset += dir of sensor
	public void UpdTarget(Vector2 offset)
	{
		// Acts as a toggle: with a locked target it clears the highlight and the lock, otherwise
		// it searches around the offset point.
		if (playerTarget)
		{
			((Mob) playerTarget).UpdateTargetProperties(false, false);
			playerTarget = null;
		}
		else
		{
			SetTarget(offset);
		}
	}

	public void SetTarget(Vector2 offset)
	{		
		colls =	Physics2D.OverlapCircleAll(myTransform.position+(Vector3)offset, attackRotateRange*1.3f, targets.value);
		// minRange holds a squared distance, and 99 exceeds any result inside the search circle.
		minRange = 99;
		target = null;
		
		foreach(Collider2D c in colls)
		{
			// Only lockable creatures of another faction with a clear line count. The nearest one
			// to the offset point wins.
			if (c.GetComponent<Creature>() && c.GetComponent<Creature>().lockAsTarget && c.GetComponent<Creature>().faction != _creature.faction)
			{
				if ((myTransform.position+(Vector3)offset-c.transform.position).sqrMagnitude < minRange && !ObstacleToTarget(c.transform.position))
				{
					minRange = (myTransform.position+(Vector3)offset-c.transform.position).sqrMagnitude;
					target = c.transform;
				}
			}
		}
		//UPDATE TARGET COMPONENT (UI HEALTH BAR)
		if (playerTarget)
		{
			((Mob) playerTarget).UpdateTargetProperties(false, false);
		}
		//VALIDATE TARGET (GAMMER INTERUPT LOCK -> TARGET OFF)
		if (target != null)
		{
			// Only the Player-tagged object updates playerTarget and its highlight, passing the
			// creature's torch state.
			if (CompareTag("Player"))
			{
				playerTarget = target.GetComponent<Creature>();
				((Mob) playerTarget).UpdateTargetProperties(true, _creature.torch);
			}
		}
		else if (CompareTag("Player"))
		{
			playerTarget = null;
		}
	}
	
	//x, y
	public void Rotate(Vector2 direction, bool nonDirection = false)
	{
		if (Time.timeScale == 0) {return;}
		if (direction.magnitude > 1)
		{
			direction = direction.normalized;
		}
		if (direction != Vector2.zero && canRotate)
		{
			float angle = Mathf.Atan2(direction.y, direction.x)*Mathf.Rad2Deg;
			// Turns partway toward the input each call. For example speed_rotate 10 gives a slerp
			// factor of 0.5, and staing 0 stops turning.
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.AngleAxis(angle, Vector3.forward), staing*speed_rotate*0.05f);
		}
	}
	
	
	///ETC/////////////////////////////////////////////////////////////////////////////
	public void Staing(float mod)
	{
		// 0 freezes movement, rotation and attacks, and 1 is normal.
		staing = mod;
	}
	
	
	///DESTROY/////////////////////////////////////////////////////////////////////////////
	void OnDestroy()
	{
		//DESTROY MY PETS
		UpdateSpawnedMobsList();
		// Pets are destroyed along with their owner, after pruning entries that are already gone.
		if (SpawnedMobs != null && SpawnedMobs.Count > 0)
		{
			for (int i = SpawnedMobs.Count - 1; i >= 0; i--) 
			{
				Destroy(SpawnedMobs[i]);
			}
		}
		if (Pets != null && Pets.Count > 0)
		{
			for (int i = Pets.Count - 1; i >= 0; i--) 
			{
				Destroy(Pets[i]);
			}
		}
	}
}
