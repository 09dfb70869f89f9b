/*
 * A dropped pickup. Init sends it on a short fly-out to a random nearby point, NotActive blocks
 * pickup for 1.5 seconds, and a touch by a Character adds gold, gems or the item. An item pickup
 * stays on the ground when the inventory had no free slot and nothing stacked.
 */
using System.Collections;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public enum dropEffect
    {
        Move_Rotate_ItemColor, Move_Rotate_ItemColor_Item, Move_Rotate_GlobalColor, ADD_GOLD, ITEM_EQUIP
    }

    public SO_Item item; //no item: gold (ADD_GOLD) or gems
    public dropEffect effect;
    public int PricePerUnit = 1;
    public int Value = 1;
    public bool isPlayerDrop;

    private bool canTake = true;
    private Vector2 target;
    private float flyTime;

    public void DefInit()
    {
        if (item && GetComponentInChildren<SpriteRenderer>())
        {
            GetComponentInChildren<SpriteRenderer>().sprite = item.Icon;
        }
    }

    public void Init(float force) //flies out a little from where it was dropped
    {
        DefInit();
        // The offset is up to 0.4 on each axis, times 1 + force; with force 1 it reaches up to
        // 0.8.
        target = (Vector2)transform.position + new Vector2(Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f)) * (1 + force);
        flyTime = 0.3f;
    }

    /// <summary>
    /// Has to be started with StartCoroutine; until it ends, OnTriggerEnter2D ignores every touch.
    /// </summary>
    public IEnumerator NotActive() //a dropped thing cannot be taken at once
    {
        canTake = false;
        yield return new WaitForSeconds(1.5f);
        canTake = true;
    }

    void Update()
    {
        if (flyTime > 0)
        {
            flyTime -= Time.deltaTime;
            // Covers a quarter of the remaining gap each frame for 0.3 seconds, so the drop eases
            // toward target.
            transform.position = Vector2.Lerp(transform.position, target, 0.25f);
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        Character ch = coll.GetComponentInParent<Character>();
        if (!canTake || !ch)
        {
            return;
        }
        GameManager GM = FindObjectOfType<GameManager>();
        if (effect == dropEffect.ADD_GOLD)
        {
            GM.AddMoney(Value);
        }
        else if (!item)
        {
            GM.curGems += Value;
            GM.AddCrystall(Value);
        }
        else
        {
            // Checked before AddItem: with a free slot the pickup always counts as taken and is
            // destroyed.
            bool room = ch.inventory.Count < (int)ch.invSize + ch.inv_mod;
            int stacked = Stacked(ch);
            ch.AddItem(item, null, !isPlayerDrop);
            // With a full inventory the pickup still counts as taken if it merged into a stack,
            // which shows as a higher total of usable counts.
            if (!room && Stacked(ch) == stacked) //inventory full
            {
                return;
            }
        }
        Destroy(gameObject);
    }

    int Stacked(Character ch)
    {
        int count = 0;
        foreach (SO_Item i in ch.inventory)
        {
            if (i is SO_ItemUsable)
            {
                count += ((SO_ItemUsable)i).count;
            }
        }
        return count;
    }
}
