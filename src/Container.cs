/*
 * Breakable loot container. On Start it scales its price by a random factor and the dungeon level,
 * then builds its loot in advance as inactive objects held in droped, and can show their icons on
 * ShowItemsSRs. SetDamage counts hits down. On the last hit it plays a sound, poisons creatures in
 * explRange, hands droped to the GameManager to spawn, updates the coffin or hidden-object
 * counters and achievements, spawns particles, and destroys itself or its parent. Non-fatal hits
 * play a short shake coroutine, and destroying the container turns a linked Master NPC hostile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using UnityEngine.SocialPlatforms;

public class Container : MonoBehaviour
{
    /// <summary>
    /// Caps per container: maxTrashDrop limits accepted non-equipment items, and maxOtherDrop
    /// limits items taken through the other branch of GenerateLoot.
    /// </summary>
    public int maxTrashDrop = 2;
    public int maxOtherDrop = 1;

    /// <summary>
    /// Hits left, not a damage pool: each SetDamage call subtracts one, whatever dmg is passed.
    /// </summary>
    public float hp;
    /// <summary>
    /// Loot budget. Start multiplies it by 0.5–1.5 and GM.curDungLvl; for example, 20 × 1.2 × level
    /// 3 gives 72.
    /// </summary>
    public float price;
    public bool DestroyParent;

    /// <summary>
    /// Loot built by GenerateLoot. It stays inactive until the final hit passes it to
    /// GM.CreateLoot.
    /// </summary>
    List<GameObject> droped = new List<GameObject>();

    public List<GameObject> coinsDrop;
    public List<SO_Item> itemsList;
    /// <summary>
    /// With coins, higher values lower the 0.45 coin-roll chance. Without coins, they raise the 0.1
    /// chance of a spend-only pass.
    /// </summary>
    [Range(-0.35f, 0.35f)]
    public float itemDropMod;
    public float explRange;
    public float explDamage;
    public GameObject DestroyedParticles;
    public bool hide;
    public Debuff AttackDebuff;
    public bool canBarricadeArch;
    public bool coffin;

    public NPC Master;

    public SpriteRenderer[] ShowItemsSRs;

    /// <summary>
    /// Set while Shake runs, so a second hit cannot start another shake that would record an
    /// already displaced rest position.
    /// </summary>
    bool shaked;

    public AudioClip DestroySound;

    GameManager GM;
    void Start()
    {
        // GM is assigned only here, so SetDamage and OnDestroy depend on Start having run first.
        GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();

        price = price * Random.Range(0.5f, 1.5f) * GM.curDungLvl;

        // Loot is sized by the scaled price, so it must be generated after the scaling above.
        GenerateLoot();
    }

    public void SetDamage(float dmg, bool notPlayerDamage = false)
    {
        // The camera shakes only for player hits; other damage sources pass true.
        if (!notPlayerDamage)
        {
            GM.CC.Shake(0.05f, 0.05f);
        }
        hp -= 1;
        if (hp <= 0)
        {
            if (DestroySound != null)
            {
                GM.SFX.PlaySFX(DestroySound, transform.position);
            }

            // The explosion applies AttackDebuff through AddPoison to every Creature collider
            // within explRange.
            if (explRange > 0)
            {
                var colls = Physics2D.OverlapCircleAll(transform.position, explRange);
                foreach (var c in colls)
                {
                    if (c.GetComponent<Creature>())
                    {
                        c.GetComponent<Creature>().AddPoison(AttackDebuff);
                    }
                }
            }
            // Hands the prebuilt inactive drops to the GameManager to place at this position.
            GM.CreateLoot(droped, transform.position);

            if (coffin)
            {
                // Persistent count of broken coffins. Once it reaches 50 and the player is signed
                // in, the achievement is reported on every further coffin break.
                PlayerPrefs.SetInt("coffins", PlayerPrefs.GetInt("coffins") + 1);

                if (PlayerPrefs.GetInt("coffins") >= 50 && Social.localUser.authenticated)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_COFFINS", 100.0f, (bool success) => {});
                }
            }

            if (hide)
            {
                GM.GetComponent<PopupTextManager>().CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("hidenObject"), new Color(0.6f, 0.1f, 0.8f, 1.0f), 1.8f);

                // Counts destroyed hidden objects. The miner key is set only inside the report
                // callback, and once set it stops further reports.
                PlayerPrefs.SetInt("hiddenDesr", PlayerPrefs.GetInt("hiddenDesr") + 1);
                if (Social.localUser.authenticated && (!PlayerPrefs.HasKey("miner") && PlayerPrefs.GetInt("hiddenDesr") >= 50))
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_MINER", 100.0f, (bool success) => { PlayerPrefs.SetInt("miner", 1); });
                }
            }

            // The particle instance is destroyed after one second.
            Destroy(Instantiate(DestroyedParticles, transform.position, Quaternion.identity), 1f);
            // With DestroyParent the parent is destroyed, which takes this object with it. Without
            // a parent, only this object is destroyed.
            if (DestroyParent && transform.parent != null)
            {
                Destroy(transform.parent.gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
          
        }
        else
        {
            if (!shaked)
            {
                // Shakes for 0.06 s with up to 0.12 units of offset per axis.
                StartCoroutine(Shake(0.06f, 0.12f));
            }
        }
    }
    /// <summary>
    /// Spends the price budget on coins and items until spent reaches price. Nothing is built when
    /// both lists are empty or price is zero or less. Each pass is a coin roll, a spend-only skip,
    /// or one item attempt.
    /// </summary>
    void GenerateLoot()
    {
        if (itemsList.Count > 0 || coinsDrop.Count > 0)
        {
            int spent = 0;

            int trashCount = 0;
            int otherCount = 0;
            while (spent < price)
            {
                if (coinsDrop.Count > 0)
                {
                    // For example, with price 60 and mod 0, a pass has a 45% chance to spend
                    // floor(60/15) = 4. Half of those passes also spawn a random coin and add its
                    // PricePerUnit × Value.
                    if (Random.value < 0.45f - itemDropMod)
                    {
                        spent += Mathf.FloorToInt(price / 15);

                        if (coinsDrop.Count > 0)
                        {
                            if (Random.value < 0.5f)
                            {
                                int coinIndex = coinsDrop.Count == 1 ? 0 : Random.Range(0, coinsDrop.Count);
                                droped.Add(Instantiate(coinsDrop[coinIndex]));
                                droped[droped.Count - 1].GetComponent<ItemDrop>().DefInit();

                                droped[droped.Count - 1].SetActive(false);

                                spent += coinsDrop[coinIndex].GetComponent<ItemDrop>().PricePerUnit * coinsDrop[coinIndex].GetComponent<ItemDrop>().Value;
                            }
                        }
                        // Once the coin roll succeeds, the pass ends whether or not a coin
                        // spawned, so items are tried only when the roll fails.
                        continue;
                    }
                }
                else
                {
                    // Without coins, a pass that hits 0.1 + itemDropMod spends ceil(price/3), for
                    // example 20 of 60, leaving less budget for items.
                    if (Random.value < 0.1f + itemDropMod)
                    {
                        spent += Mathf.CeilToInt(price / 3);
                        continue;
                    }
                }


                if (itemsList.Count > 0)
                {
                    int itemIndex = 0;
                    int tries = 0;

                    // Makes up to 30 random picks until CanGenerateItem allows one. If none is
                    // allowed, tries ends at 31 and this pass creates nothing.
                    do
                    {
                        itemIndex = itemsList.Count == 1 ? 0 : Random.Range(0, itemsList.Count);
                        tries++;
                        if (tries > 30)
                        {
                            break;
                        }
                    } while (!itemsList[itemIndex].CanGenerateItem());

                    try
                    {
                        if (tries <= 30)
                        {
                            GameObject item = itemsList[itemIndex].CreateDrop();
                            // The picked item is removed from the list through the GameManager
                            // before the code decides whether to keep the drop.
                            GM.RemoveItemFromList(ref itemsList, itemsList[itemIndex], true);

                            // Non-equipment items are accepted until maxTrashDrop of them are
                            // taken. Equipment, and any item after that cap, goes to the branch
                            // below.
                            if (item.GetComponent<ItemDrop>().effect != ItemDrop.dropEffect.ITEM_EQUIP && trashCount < maxTrashDrop)
                            {
                                spent += item.GetComponent<ItemDrop>().item.Price;
                                droped.Add(item);
                                droped[droped.Count - 1].GetComponent<ItemDrop>().DefInit();

                                droped[droped.Count - 1].SetActive(false);
                                trashCount++;
                            }
                            else
                            {
                                // Such an item needs Price/4 no higher than price; for example,
                                // price 60 accepts Price 240 but not 260. Rejected items are
                                // destroyed and price/10 or price/30 is spent so the loop still
                                // advances.
                                if (item.GetComponent<ItemDrop>().item.Price / 4 <= price)
                                {
                                    if (otherCount < maxOtherDrop && item.GetComponent<ItemDrop>().item.CanGenerateItem())
                                    {
                                        spent += item.GetComponent<ItemDrop>().item.Price;
                                        droped.Add(item);
                                        droped[droped.Count - 1].GetComponent<ItemDrop>().DefInit();

                                        droped[droped.Count - 1].SetActive(false);
                                        itemsList.RemoveAt(itemIndex);
                                        otherCount++;
                                    }
                                    else
                                    {
                                        spent += Mathf.CeilToInt(price / 30);
                                        Destroy(item);
                                        continue;
                                    }
                                }
                                else
                                {
                                    spent += Mathf.CeilToInt(price / 10);
                                    Destroy(item);
                                    continue;
                                }
                            }
                        }
                    }
                    catch
                    {
                        // A failed item creation is logged with the container name and index, and
                        // the loop carries on.
                        Debug.Log("ОШИБКА СОЗДАНИЯ ПРЕДМЕТА: " + name + " (индекс: " + itemIndex + ")");
                    }
                }
            }
            // Fills ShowItemsSRs in order with the icons of drops whose ItemDrop has an item,
            // stopping when either runs out. With 3 renderers and 2 such drops, the third renderer
            // is left unchanged.
            if (droped != null && droped.Count > 0 && ShowItemsSRs != null && ShowItemsSRs.Length > 0)
            {
                List<ItemDrop> availableItems = new List<ItemDrop>();
                foreach(var i in droped)
                {
                    if (i.GetComponentInChildren<ItemDrop>() && i.GetComponentInChildren<ItemDrop>().item != null)
                    {
                        availableItems.Add(i.GetComponentInChildren<ItemDrop>());
                    }
                }
                if (availableItems.Count == 0)
                {
                    return;
                }
                for (int i = 0; i < ShowItemsSRs.Length; i++)
                {
                    if (i > availableItems.Count - 1)
                    {
                        return;
                    }
                    ShowItemsSRs[i].sprite = availableItems[i].item.Icon;
                    
                }
            }
        }
    }

    /// <summary>
    /// Each frame it offsets the position by up to ±str per axis, then restores the saved position
    /// at end of frame, until time seconds pass. The restore keeps the container from drifting.
    /// </summary>
    IEnumerator Shake(float time, float str)
    {
        float next = Time.time + time;
        Vector2 defPosition = transform.position;
        shaked = true;
        do
        {
            transform.position = new Vector2(transform.position.x + Random.Range(-str, str), transform.position.y + Random.Range(-str, str));

            yield return new WaitForEndOfFrame();
            transform.position = defPosition;
        } while (Time.time < next);
        shaked = false;
    }

    /// <summary>
    /// If a Master NPC is linked, it becomes HumanNoFriendly, enters fight mode and gets mass 1. If
    /// it has a UsableObject and the GameController still exists, the use button is also hidden.
    /// </summary>
    private void OnDestroy()
    {
        if (Master != null)
        {
            Master.faction = GameEnums.Factions.HumanNoFriendly;
            Master.GetComponent<AIController>().OverlapTargets(false);
            Master.atFight = true;
            Master.GetComponent<Rigidbody2D>().mass = 1;
            if (Master.GetComponentInChildren<UsableObject>() && GameObject.FindGameObjectWithTag("GameController"))
            {
                GM.UseButton.gameObject.SetActive(false);
            }
        }
    }
}
