/*
 * Ring asset type that only adds its own create-menu entry to the equipment definition.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New ring item", menuName = "Items/New ring item", order = 1)]
public class SO_ItemRing : SO_ItemEquip
{
	
}
