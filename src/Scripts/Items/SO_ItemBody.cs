/*
 * Body armor asset that adds Armor and a Speed value limited to -5..5 in the inspector, with Copy
 * overloads that read from another body asset or from a runtime ItemBody.
 */
using System;
using UnityEngine;


[CreateAssetMenu(fileName = "New body item", menuName = "Items/New body item", order = 1)]
public class SO_ItemBody : SO_ItemEquip
{

    public int Armor;
    [Range(-5, 5)]
    public float Speed;

    /// <summary>
    /// The body instance is created here before the equipment Copy is called, so the base fills it
    /// instead of creating a plain SO_ItemEquip, which the cast back would reject.
    /// </summary>
    public static new SO_ItemBody Copy(SO_ItemBody item, SO_ItemBody itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemBody>();
        }
        itemOut = (SO_ItemBody)SO_ItemEquip.Copy(item, itemOut);
        itemOut.Armor = item.Armor;
        itemOut.Speed = item.Speed;

        return itemOut;
    }

    public static SO_ItemBody Copy(ItemBody item, SO_ItemBody itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemBody>();
        }
        itemOut = (SO_ItemBody)SO_ItemEquip.Copy(item, itemOut);
        itemOut.Armor = item.Armor;
        itemOut.Speed = item.Speed;

        return itemOut;
    }

}
