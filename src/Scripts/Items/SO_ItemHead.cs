/*
 * Head armor asset that adds Armor, FOW_main and FOW_mod to the equipment definition, copyable
 * from another head asset or from a runtime ItemHead after the shared equipment fields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New head item", menuName = "Items/New head item", order = 1)]
public class SO_ItemHead : SO_ItemEquip
{
    public int Armor;

    public float FOW_main;
    public float FOW_mod;

    /// <summary>
    /// Creating the SO_ItemHead first keeps the result of SO_ItemEquip.Copy castable back to this
    /// type.
    /// </summary>
    public static new SO_ItemHead Copy(SO_ItemHead item, SO_ItemHead itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemHead>();
        }
        itemOut = (SO_ItemHead)SO_ItemEquip.Copy(item, itemOut);
        itemOut.Armor = item.Armor;
        itemOut.FOW_main = item.FOW_main;
        itemOut.FOW_mod = item.FOW_mod;

        return itemOut;
    }

    public static SO_ItemHead Copy(ItemHead item, SO_ItemHead itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemHead>();
        }
        itemOut = (SO_ItemHead)SO_ItemEquip.Copy(item, itemOut);
        itemOut.Armor = item.Armor;
        itemOut.FOW_main = item.FOW_main;
        itemOut.FOW_mod = item.FOW_mod;

        return itemOut;
    }
}
