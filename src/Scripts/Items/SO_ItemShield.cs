/*
 * Shield asset definition with armor, damage defence, a buff and the character classes it belongs
 * to. Init turns a weapon asset into a shield by taking its name, base price, icon, quality, class
 * and sprite and deriving armor from the weapon's damage range. The Copy overloads fill an asset
 * from another shield asset or from a runtime ItemShield.
 */
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;


[CreateAssetMenu(fileName = "New shield item", menuName = "Items/New shield item", order = 1)]
public class SO_ItemShield : SO_ItemEquip
{
    public Buff newPetsBuff;

    [SerializeField]
    public float Armor;

    [SerializeField]
    public float DamageDefence;

    public CharacterClasses characterClass;
    public List<CharacterClasses> characterClasses;

    /// <summary>
    /// Reading PriceNormal rather than Price keeps the shop bonus out of the stored base price.
    /// Armor is (min + max) / 4, clamped to 1–100 and truncated: bounds 6 and 12 give 4.5, which is
    /// stored as 4.
    /// </summary>
    public void Init(SO_ItemWeapon item)
    {
        Name = item.Name;
        Price = item.PriceNormal;
        Icon = item.Icon;
        Quality = item.Quality;

        characterClass = item.characterClass;
        Armor = (int)Mathf.Clamp((item._damageMin + item._damageMax) / 4f, 1f, 100f);
        EquipSprite = item.EquipSprite;
        itemClass = ItemsClasses.Arrow;
    }


    public static new SO_ItemShield Copy(SO_ItemShield item, SO_ItemShield itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemShield>();
        }
        itemOut = (SO_ItemShield)SO_ItemEquip.Copy(item, itemOut);
        itemOut.newPetsBuff = item.newPetsBuff;
        itemOut.Armor = item.Armor;
        itemOut.DamageDefence = item.DamageDefence;
        itemOut.characterClass = item.characterClass;
        // The class list is shared between source and copy, so a change made through one is seen
        // by both.
        itemOut.characterClasses = item.characterClasses;

        return itemOut;
    }

    public static SO_ItemShield Copy(ItemShield item, SO_ItemShield itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemShield>();
        }
        itemOut = (SO_ItemShield)SO_ItemEquip.Copy(item, itemOut);
        itemOut.newPetsBuff = item.newPetsBuff;
        itemOut.Armor = item.Armor;
        itemOut.DamageDefence = item.DamageDefence;
        itemOut.characterClass = item.characterClass;
        itemOut.characterClasses = item.characterClasses;

        return itemOut;
    }
}
