/*
 * Holds the item catalogue and what the player owns: fixed arrays of usable, passive, head, body,
 * weapon and second-weapon items per hero class, and matching lists filled with what was bought or
 * found. Berserker has weapon entries but no second-weapon array or list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemsDataBase : MonoBehaviour
{
    [Header("Catalogue")]
    public SO_ItemUsable[] usableItems;
    public SO_ItemUsable[] passiveItems;
    public SO_Item[] defaultItems; //known from the start

    public SO_ItemHead[] equipmentHead;
    public SO_ItemBody[] equipmentBody;

    /// <summary>
    /// One weapon array per hero class; each pairs with the itemsWeapon_ list of the same class
    /// below.
    /// </summary>
    public SO_ItemWeapon[] equipmentWeapon_WARRIOR;
    public SO_ItemWeapon[] equipmentWeapon_ARCHER;
    public SO_ItemWeapon[] equipmentWeapon_WIZARD;
    public SO_ItemWeapon[] equipmentWeapon_HUNTER;
    public SO_ItemWeapon[] equipmentWeapon_BERSERKER;
    public SO_ItemWeapon[] equipmentWeapon_NECROMANCER;

    /// <summary>
    /// Second-hand items use the shield type for every class, with no berserker entry.
    /// </summary>
    public SO_ItemShield[] equipmentSecondWeapon_WARRIOR;
    public SO_ItemShield[] equipmentSecondWeapon_ARCHER;
    public SO_ItemShield[] equipmentSecondWeapon_WIZARD;
    public SO_ItemShield[] equipmentSecondWeapon_HUNTER;
    public SO_ItemShield[] equipmentSecondWeapon_NECROMANCER;

    [Header("Bought (usables, passives) and found (equipment)")]
    public List<SO_Item> items = new List<SO_Item>();

    public List<SO_ItemHead> itemsHead = new List<SO_ItemHead>();
    public List<SO_ItemBody> itemsBody = new List<SO_ItemBody>();

    public List<SO_ItemWeapon> itemsWeapon_WARRIOR = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> itemsWeapon_ARCHER = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> itemsWeapon_WIZARD = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> itemsWeapon_HUNTER = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> itemsWeapon_BERSERKER = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> itemsWeapon_NECROMANCER = new List<SO_ItemWeapon>();

    public List<SO_ItemShield> itemsSecondWeapon_WARRIOR = new List<SO_ItemShield>();
    public List<SO_ItemShield> itemsSecondWeapon_ARCHER = new List<SO_ItemShield>();
    public List<SO_ItemShield> itemsSecondWeapon_WIZARD = new List<SO_ItemShield>();
    public List<SO_ItemShield> itemsSecondWeapon_HUNTER = new List<SO_ItemShield>();
    public List<SO_ItemShield> itemsSecondWeapon_NECROMANCER = new List<SO_ItemShield>();
}
