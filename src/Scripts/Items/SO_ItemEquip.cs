/*
 * Equipment asset definition that adds quality, slot, stats text, equip sprite and a durability
 * limit to the base item. Its Copy overloads fill these fields after the base fields, reading from
 * an asset or from a runtime ItemEquip.
 */
using System;
using UnityEngine;
using SmartLocalization;


[CreateAssetMenu(fileName = "New equip item", menuName = "Items/New equip item", order = 1)]
public class SO_ItemEquip : SO_Item
{
    public Qualities Quality;

    public EquipmentSlots EquipSlot;

    public string Stats;

    public string ItemPrice
    {
        get
        {
            // Price is an int, so this is integer division on the shop-adjusted price: 230 shows
            // as 46 and 124 shows as 24.
            return LanguageManager.Instance.GetTextValue("ui_price") + ": " + (Price / 5) + " " + LanguageManager.Instance.GetTextValue("ui_coins");
        }
    }

    public Sprite EquipSprite;

    [Range(1, 99)]
    public int maxDurability;


    /// <summary>
    /// Creates a plain SO_ItemEquip only when itemOut is null. Derived assets pass in their own
    /// instance so the cast after SO_Item.Copy holds.
    /// </summary>
    public static SO_ItemEquip Copy(SO_ItemEquip item, SO_ItemEquip itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemEquip>();
        }
        itemOut = (SO_ItemEquip)SO_Item.Copy(item, itemOut);
        itemOut.Quality = item.Quality;
        itemOut.EquipSlot = item.EquipSlot;
        itemOut.Stats = item.Stats;
        itemOut.EquipSprite = item.EquipSprite;
        itemOut.maxDurability = item.maxDurability;

        return itemOut;
    }

    public static SO_ItemEquip Copy(ItemEquip item, SO_ItemEquip itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemEquip>();
        }
        itemOut = (SO_ItemEquip)SO_Item.Copy(item, itemOut);
        itemOut.Quality = item.Quality;
        itemOut.EquipSlot = item.EquipSlot;
        itemOut.Stats = item.Stats;
        itemOut.EquipSprite = item.EquipSprite;
        itemOut.maxDurability = item.maxDurability;

        return itemOut;
    }
}
