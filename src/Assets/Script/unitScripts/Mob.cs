/*
 * Extends Creature for NPC monsters. Init runs only when an object tagged GameController exists.
 * It optionally raises the level, may mutate the mob through GetUpper, and scales HP, damage,
 * price, XP, loot cap and size by level. It then calls base.Init and pre-builds the mob's loot as
 * hidden instantiated objects in dropedGo. Death clears the player's target if needed, spawns
 * debris, gives XP, hands dropedGo to GM.CreateLoot, notifies pet UI and controllers, and destroys
 * the object. So loot is fixed at spawn, not at death.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Монстр-НИП вблизи игрока. Нужно и для врагов, и на для друзей. GameManager уже разберётся
/// </summary>
public class Mob : Creature
{
    public AudioClip SeeTargetSound;

    //How score share for this mob
    [Header("Mob's")]
    public int XP_price;

    public bool _fem;

    /***DROPING***/
    //Монстр может выбросить монету при смерти. Чекаем какую по порядку. Если есть
    public GameObject Coin1, Coin2, Coin3, Coin4, Coin5;

    //Monster can drop heals. Lists of drop items
    public List<ItemDrop> dropHeals;
    /// <summary>
    /// Passed by ref to GM.RemoveItemFromList after each trash drop in GenerateLoot.
    /// </summary>
    public List<SO_Item> dropTrash;
    public List<SO_Item> dropItems;

    /// <summary>
    /// Also stops Death from handing the loot to GM.CreateLoot, so pre-built drops are never
    /// released.
    /// </summary>
    public bool uncheckInGM; //not invoke check monsters for this mob

    public Mob.MobClassess mobClass;
    public Mob.MobPriority mobPriority;
    /// <summary>
    /// Set by GetUpper; it stays normal when no mutation happens or the rolled one is rejected.
    /// </summary>
    public Mob.MobUppers upper;


    private SpriteRenderer spriteRenderer;
    //For Target
    public Color TargetOutline;

    /// <summary>
    /// Caps drop slots. Coins, heals and trash take 1 slot and a generated item takes 2. Init
    /// scales it and clamps it to 0..40.
    /// </summary>
    public int maxLoot = 6;

    //Monster dropped game objects list - lebel
    List<GameObject> dropedGo = new List<GameObject>();

    /// <summary>
    /// When false, level scaling and mutation are skipped, but base.Init and loot generation still
    /// run.
    /// </summary>
    public bool useLevelBonuses = true;

    public override void Init()
    {
        //Инициализация нужна только в сцене с уровнем
        if (GameObject.FindGameObjectWithTag("GameController"))
        {
            if (useLevelBonuses)
            {
                // A level below 1 becomes 1. A level between 1 and normalLvl is raised to
                // normalLvl 85% of the time.
                if (lvl < 1)
                {
                    lvl = 1;
                }
                else if (lvl < normalLvl)
                {
                    if (UnityEngine.Random.value < 0.85f)
                    {
                        lvl = normalLvl;
                    }
                }

                //Может стать мутантом при рождении
                if ((ctrl is AIController) && mobPriority == MobPriority.normal && lvl >= 10)
                {
                    // && binds before ||, so there are two independent rolls. A mob above 20 ×
                    // normalLvl mutates on a 15% roll; any eligible mob also mutates on a separate
                    // 8.5% roll.
                    if (lvl > normalLvl * 20 && UnityEngine.Random.value < 0.15f || UnityEngine.Random.value < 0.085f)
                    {
                        if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.ESCAPE_APPROACHING)) //Избегает не-мутируем
                        {
                            // A mob with no followTarget is eligible; one with a followTarget
                            // mutates only on a further 10% roll.
                            if (!((AIController)ctrl).followTarget || UnityEngine.Random.value < 0.1f)
                            {
                                GetUpper();
                            }
                        }
                    }
                }

                // For example, lvl 10 gives HP × 1.45, damage × 1.4 and price × 1.6, the price
                // truncated to int.
                HP_max *= 1 + 0.045f * lvl;
                attackDamage *= 1 + 0.04f * lvl;
                mobPrice = (int)(mobPrice * (1 + 0.06f * lvl));

                //Добыча
                maxLoot += lvl / 15;
                if (mobPriority == MobPriority.elite)
                {
                    maxLoot = Mathf.RoundToInt(maxLoot * 1.8f);
                }
                else if (mobPriority == MobPriority.boss)
                {
                    maxLoot = Mathf.RoundToInt(maxLoot * 3.5f);
                }
                maxLoot = Mathf.Clamp(maxLoot, 0, 40);

                if (mobPriority != MobPriority.boss)
                {
                    // Only x is read back and applied to all axes. For example, scale 1 at lvl 50
                    // becomes 1.2, stays inside [1, 1.6], then jitters to roughly 1.116..1.23.
                    transform.localScale *= 1 + 0.004f * lvl;
                    float ResSc = transform.localScale.x;
                    if (lvl < 40)
                    {
                        ResSc = Mathf.Clamp(ResSc, 0.8f, 1.3f);
                    }
                    else if (lvl < 120)
                    {
                        ResSc = Mathf.Clamp(ResSc, 1, 1.6f);
                    }
                    else
                    {
                        ResSc = Mathf.Clamp(ResSc, 1.2f, 2f);
                    }
                    ResSc *= UnityEngine.Random.Range(0.93f, 1.025f);
                    transform.localScale = new Vector3(ResSc, ResSc, ResSc);
                }

                XP_price = (int)(XP_price * (1 + 0.04f * lvl));
            }
            // Runs after all level multipliers and before loot, so GenerateLoot reads the scaled
            // mobPrice.
            base.Init();

            spriteRenderer = this.GetComponentInChildren<SpriteRenderer>();

            // A mob with price 0 or less drops nothing.
            if (mobPrice > 0)
            {
                GenerateLoot();
            }
        }
    }

    /// <summary>
    /// Each pass adds 1 to loot plus the value of any drop. The loop ends when loot reaches
    /// mobPrice or lootCount reaches maxLoot, so passes that drop nothing still move it toward the
    /// end. Drops are spawned at the mob's position and kept inactive.
    /// </summary>
    void GenerateLoot()
    {
        int loot = 0;
        int currItem = 0;
        int lootCount = 0;

        bool droppedEquip = false;
        bool droppedLegendary = false;
        while (loot < mobPrice && lootCount < maxLoot)
        {
            loot++;

            float rand = UnityEngine.Random.value;

            // The cutoff starts at 0.965 minus 0.02 while no item or trash has dropped and minus
            // 0.01 while droppedLegendary is false; bosses lose another 0.2. For example, a boss's
            // first pass uses 0.735 and a normal mob's 0.935. Below the cutoff comes a coin or
            // heal, then items up to 0.98, then trash.
            if (rand < 0.965f - (droppedEquip ? 0 : 0.02f) - (droppedLegendary ? 0 : 0.01f) - (mobPriority == MobPriority.boss ? 0.2f : 0f))
            {
                // 70% coin, 30% heal.
                if (UnityEngine.Random.value < 0.7f)
                {
                    //Итем - деньги
                    float coinRand = UnityEngine.Random.value;
                    // Thresholds scale with mobPrice. At price 120, Coin5 needs a roll below 0.2,
                    // Coin4 below 0.3 and Coin3 below 0.5. 120 / 115 is above 1, so Coin2, when
                    // set, always wins over Coin1.
                    if (coinRand < mobPrice / 600f && Coin5 != null)
                    {
                        loot += Coin5.GetComponent<ItemDrop>().PricePerUnit * Coin5.GetComponent<ItemDrop>().Value;
                        dropedGo.Add(Instantiate(Coin5, transform.position, Quaternion.identity));
                    }
                    else if (coinRand < mobPrice / 400f && Coin4 != null)
                    {
                        loot += Coin4.GetComponent<ItemDrop>().PricePerUnit * Coin4.GetComponent<ItemDrop>().Value;
                        dropedGo.Add(Instantiate(Coin4, transform.position, Quaternion.identity));
                    }
                    else if (coinRand < mobPrice / 240f && Coin3 != null)
                    {
                        loot += Coin3.GetComponent<ItemDrop>().PricePerUnit * Coin3.GetComponent<ItemDrop>().Value;
                        dropedGo.Add(Instantiate(Coin3, transform.position, Quaternion.identity));
                    }
                    else if (coinRand < mobPrice / 115f && Coin2 != null)
                    {
                        loot += Coin2.GetComponent<ItemDrop>().PricePerUnit * Coin2.GetComponent<ItemDrop>().Value;
                        dropedGo.Add(Instantiate(Coin2, transform.position, Quaternion.identity));
                    }
                    else if (Coin1 != null)
                    {
                        loot += Coin1.GetComponent<ItemDrop>().PricePerUnit * Coin1.GetComponent<ItemDrop>().Value;
                        dropedGo.Add(Instantiate(Coin1, transform.position, Quaternion.identity));
                    }
                    else
                    {
                        // No coin prefab was available: the pass counts toward loot but uses no
                        // slot.
                        continue;
                    }

                    // Initialized and hidden; GM.CreateLoot receives these inactive objects at
                    // death.
                    dropedGo[dropedGo.Count - 1].GetComponent<ItemDrop>().DefInit();
                    dropedGo[dropedGo.Count - 1].SetActive(false);
                }
                else //Лечилка или мусор
                {
                    if (dropHeals.Count > 0)
                    {
                        // With a single entry the roll is skipped; otherwise Random.Range with an
                        // int max picks any index.
                        currItem = dropHeals.Count == 1 ? 0 : UnityEngine.Random.Range(0, dropHeals.Count);

                        loot += dropHeals[currItem].PricePerUnit * dropHeals[currItem].Value;

                        dropedGo.Add(Instantiate(dropHeals[currItem].gameObject, transform.position, Quaternion.identity));
                        dropedGo[dropedGo.Count - 1].SetActive(false);
                    }
                    else
                    {
                        continue;
                    }
                }

                lootCount++;
            }
            else if (rand < 0.98f && dropItems.Count > 0)
            {
                int count = 0;
                Character playerchar = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
                // Rerolls until the item's PriceNormal / 4 fits within mobPrice and the player
                // holds it neither in inventory nor, for equipment, equipped. After 50 tries it
                // gives up.
                do
                {
                    currItem = UnityEngine.Random.Range(0, dropItems.Count);
                    count++;
                    if (count > 50)
                    {
                        break;
                    }
                    if (!dropItems[currItem])
                    {
                        Debug.Log("DROP ITEM IS EMPtY : " + gameObject.name);
                    }
                } while (dropItems[currItem].PriceNormal / 4 > mobPrice ||
                        GM.ListContainsItem(playerchar.inventory, dropItems[currItem]) ||
                        (dropItems[currItem] is SO_ItemEquip && GM.ListContainsItem(playerchar.equiped, dropItems[currItem])));

                if (count > 50) //dropped bad item
                {
                    continue;
                }

                // Set once a candidate is chosen, even if generation below is skipped; this lowers
                // later item odds through the cutoff above.
                droppedEquip = true;
                // A boss needs rand below 0.88. The value added is Price / 3 × the quality's enum
                // number; non-equipment counts as UNCOMMON.
                if (rand < 0.98f - (mobPriority == MobPriority.boss ? 0.1f : 0f) && dropItems[currItem].CanGenerateItem())
                {
                    loot += dropItems[currItem].Price / 3 * (int)(dropItems[currItem] is SO_ItemEquip ? ((SO_ItemEquip)dropItems[currItem]).Quality : Qualities.UNCOMMON);
                    dropedGo.Add(dropItems[currItem].CreateDrop(transform.position));
                    dropedGo[dropedGo.Count - 1].GetComponent<ItemDrop>().DefInit();
                    dropedGo[dropedGo.Count - 1].SetActive(false);

                    GM.RemoveItemFromList(ref dropItems, dropItems[currItem], true);
                    // A generated item uses two loot slots.
                    lootCount += 2;
                }
            }
            else if (dropTrash.Count > 0)
            {
                currItem = dropTrash.Count == 1 ? 0 : UnityEngine.Random.Range(0, dropTrash.Count);

                // Trash adds only a tenth of its normal price to the budget.
                loot += dropTrash[currItem].PriceNormal / 10;

                dropedGo.Add(dropTrash[currItem].CreateDrop(transform.position));
                dropedGo[dropedGo.Count - 1].GetComponent<ItemDrop>().DefInit();
                dropedGo[dropedGo.Count - 1].SetActive(false);

                droppedEquip = true;

                GM.RemoveItemFromList(ref dropTrash, dropTrash[currItem], true);
                lootCount++;
            }
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes _endValue and starts at 1, so the roll is never
    /// normal. Rejected cases reset to normal and return before the shared bonuses. Accepted cases
    /// scale stats, change the AIController, tint the sprite and enlarge the mob, then fall through
    /// to the shared block.
    /// </summary>
    protected void GetUpper()
    {
        upper = (MobUppers)UnityEngine.Random.Range(1, (Int32)MobUppers._endValue);

        // Fetched here because ctrl may not be assigned yet when Init calls this.
        if (!ctrl)
        {
            ctrl = GetComponent<Controller>();
        }

        switch (upper)
        {
            case MobUppers.ghostly:
                // Friendly mobs and mobs that already have NO_BODY cannot become ghostly.
                if (faction == GameEnums.Factions.Friendly || ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.NO_BODY))
                {
                    upper = MobUppers.normal;
                    return;
                }
                HP_max *= 1.25f;
                HP_cur = HP_max;

                // The layer is looked up by name, so it must exist in the project's layer
                // settings.
                gameObject.layer = LayerMask.NameToLayer("MonNoBody");
                ((AIController)ctrl).speed_move *= 1.25f;
                ((AIController)ctrl).animSpeed *= 1.2f;
                GetComponentInChildren<SpriteRenderer>().color = new Color(1, 1, 1, 0.32f);
                ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.NO_BODY);
                float sc = transform.localScale.x * 1.2f;
                transform.localScale = new Vector3(sc, sc, sc);
                break;


            case MobUppers.big:
                HP_max *= 1.2f;
                HP_cur = HP_max;
                attackDamage *= 1.25f;
                ((AIController)ctrl).speed_move *= 0.9f;
                ((AIController)ctrl).animSpeed *= 0.8f;

                if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_ATTACK))
                {
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_ATTACK);
                }
                if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_DISTANCE) && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_DISTANCE))
                {
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_DISTANCE);
                }

                sc = transform.localScale.x * 1.45f;
                transform.localScale = new Vector3(sc, sc, sc);
                break;


            case MobUppers.poison_1:
                // Needs melee or pikeman combat and no existing POISON_ATTACK.
                if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK) || (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE) && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_PIKEMAN)))
                {
                    upper = MobUppers.normal;
                    return;
                }

                HP_max *= 0.8f;
                HP_cur = HP_max;
                ((AIController)ctrl).speed_move *= 0.9f;
                ((AIController)ctrl).animSpeed *= 0.85f;

                ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.POISON_ATTACK);

                GetComponentInChildren<SpriteRenderer>().color = new Color(0.6f, 1, 0.75f, 1f);
                sc = transform.localScale.x * 1.12f;
                transform.localScale = new Vector3(sc, sc, sc);
                break;

            case MobUppers.poison_2:
                // Same conditions as poison_1, and it also excludes friendly mobs.
                if (faction == GameEnums.Factions.Friendly || ((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.POISON_ATTACK) || (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE) && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_PIKEMAN)))
                {
                    upper = MobUppers.normal;
                    return;
                }

                HP_max *= 0.7f;
                HP_cur = HP_max;
                attackDamage *= 1.25f;
                ((AIController)ctrl).speed_move *= 0.95f;
                ((AIController)ctrl).animSpeed *= 0.95f;

                ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.POISON_ATTACK);
                ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.SPAWN_SELF_ON_DIE);

                GetComponentInChildren<SpriteRenderer>().color = new Color(0.45f, 1, 0.55f, 1f);
                sc = transform.localScale.x * 1.2f;
                transform.localScale = new Vector3(sc, sc, sc);
                break;


            // Has no preconditions: a glass cannon with 0.7 × HP and 1.4 × damage and speed.
            case MobUppers.mad:
                HP_max *= 0.7f;
                HP_cur = HP_max;
                attackDamage *= 1.4f;
                ((AIController)ctrl).speed_move *= 1.4f;
                ((AIController)ctrl).animSpeed *= 1.25f;

                GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 0.7f, 0.75f, 1f);
                sc = transform.localScale.x * 1.25f;
                transform.localScale = new Vector3(sc, sc, sc);
                break;


            case MobUppers.vampire:
                // Needs melee or pikeman combat and no existing VAMPIRE behavior.
                if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.VAMPIRE) || (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE) && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_PIKEMAN)))
                {
                    upper = MobUppers.normal;
                    return;
                }

                HP_max *= 0.8f;
                HP_cur = HP_max;
                attackDamage *= 1.15f;
                ((AIController)ctrl).speed_move *= 1.3f;
                ((AIController)ctrl).animSpeed *= 1.2f;
                ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.VAMPIRE);

                GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 0.6f, 0.85f, 0.9f);
                sc = transform.localScale.x * 1.15f;
                transform.localScale = new Vector3(sc, sc, sc);
                break;

            // The melee debuff assigned below is the Creature's stuning value.
            case MobUppers.strong:
                HP_max *= 1.2f;
                HP_cur = HP_max;
                attackDamage *= 1.35f;
                ((AIController)ctrl).speed_move *= 0.8f;
                ((AIController)ctrl).animSpeed *= 0.85f;

                if (!((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_ATTACK))
                {
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_ATTACK);
                }
                if (((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_DISTANCE) && !((AIController)ctrl).behaviorsList.Contains(AIController.BEHAVIORS.STRENGTH_DISTANCE))
                {
                    ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.STRENGTH_DISTANCE);
                }

                ((AIController)ctrl).behaviorsList.Add(AIController.BEHAVIORS.MELEE_ATTACK_DEBUFF);
                ((AIController)ctrl).AttackDebuff = stuning;

                sc = transform.localScale.x * 1.4f;
                transform.localScale = new Vector3(sc, sc, sc);
                break;
        }


        //Общее
        HP_max += 25;
        HP_cur = HP_max;
        attackDamage += 5;
        lvl += (int)UnityEngine.Random.Range(normalLvl * 0.5f, normalLvl * 1.5f);
        mobPrice = (int)(mobPrice * 1.5f);
        XP_price = (int)(XP_price * 1.5f);
        // Marks the mob as upper, so Init's normal-priority check stops further mutation.
        mobPriority = MobPriority.upper;
    }

    /// <summary>
    /// Regeneration is turned off only when the mob is selected and torch is true; any other call
    /// turns it back on.
    /// </summary>
    public void UpdateTargetProperties(bool selected, bool torch = false)
    {
        if (selected && torch)
        {
            canRegen = false;
        }
        else
        {
            canRegen = true;
        }
    }

    // Player.death - reward if killed
    public override void Death()
    {
        // Without a GameManager the method returns before Destroy, so the mob object remains.
        if (!GM)
        {
            return;
        }
        //Скрыть Цель
        if (GM.playerChar && GM.playerChar.GetComponent<PlayerController>().playerTarget == this)
        {
            // The controller's target is also reset to zero, so it stops tracking the dying mob.
            GM.playerChar.GetComponent<PlayerController>().playerTarget = null;
            GM.playerChar.GetComponent<Controller>().UpdTarget(Vector2.zero);
        }

        //Dead object
        int countDeadObj = UnityEngine.Random.Range(3, 6);
        // Each debris prefab spawns independently with a 30% chance. It gets an impulse of 28 in a
        // random direction and is destroyed after 25 seconds.
        if (dead.Length > 0)
        {
            for (int i = 0; i < dead.Length; i++)
            {
                if (UnityEngine.Random.value < 0.3f)
                {
                    GameObject deadGO = Instantiate(dead[i], transform.position, transform.rotation);
                    deadGO.GetComponent<Rigidbody2D>().AddForce(new Vector2(UnityEngine.Random.Range(-15, 15), UnityEngine.Random.Range(-15, 15)).normalized * 28, ForceMode2D.Impulse);
                    Destroy(deadGO, 25); //clear dead object
                }
            }
        }

        //xp
        if (GM.playerChar)
        {
            GM.playerChar.AddXP(XP_price);
        }

        if (!uncheckInGM)
        {
            // Hands over the inactive objects built by GenerateLoot.
            GM.CreateLoot(dropedGo, this); //Выброс Лута
        }

        CreateBlood();

        // Friendly pets update the pet UI, and the player controller refreshes its spawned-mob
        // list after 0.1 s.
        if (faction == GameEnums.Factions.Friendly)
        {
            GM.PetUI.OnDie(this);
            GM.playerChar.ctrl.Invoke("UpdateSpawnedMobsList", 0.1f);
        }

        // Bosses cast ctrl to BossAI. Everything else casts to AIController and also runs
        // OnDeath_Root.
        if (mobPriority == MobPriority.boss)
        {
            ((BossAI)ctrl).OnDeath();
        }
        else
        {
            ((AIController)ctrl).OnDeath();

            OnDeath_Root();
        }

        //Проверить остальных на прошлом уровне на отложенную "Охоту"
        if (!uncheckInGM)
        {
            GM.CheckMobsOnFloor(gameObject);
        }

        enabled = false; //no second death from Update before the object is gone
        Destroy(this.gameObject);
    }


    //********************Классы и Группы***************//
    //Тип монстра. Есть слабые и мамлюки
    public enum MobPriority
    {
        /// <summary>
        /// Init only mutates mobs that are normal; GetUpper sets upper.
        /// </summary>
        normal, upper, elite, hero, miniBoss, boss, low
    }

    public enum MobClassess
    {
        animal, undead, humanoid, mutant, elemental, demon, OTHER
    }

    public enum MobUppers
    {
        normal,
        ghostly,
        big,
        poison_1,
        poison_2,
        mad,
        vampire,
        strong,
        /// <summary>
        /// Sentinel used as the exclusive upper bound in GetUpper; new mutations go before it.
        /// </summary>
        _endValue,
    }
}
