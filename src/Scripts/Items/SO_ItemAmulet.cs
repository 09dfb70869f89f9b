/*
 * Amulet asset type that only adds its own create-menu entry to the equipment definition.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New amulet item", menuName = "Items/New amulet item", order = 1)]
public class SO_ItemAmulet : SO_ItemEquip
{
    
}
