/*
 * Weapon asset definition whose damage is a min/max range read as a new random value on each
 * access, plus critical chance, attack speed, class and weapon type. Writing Damage rescales both
 * bounds. The Copy overloads duplicate all weapon fields after the equipment fields, reading from
 * an asset or from a runtime ItemWeapon.
 */
using UnityEngine;
using SmartLocalization;

[CreateAssetMenu(fileName = "New weapon item", menuName = "Items/New weapon item", order = 1)]
public class SO_ItemWeapon : SO_ItemEquip {

    private float _damage;
    [SerializeField]
    public float _damageMin;
    [SerializeField]
    public float _damageMax;
    /// <summary>
    /// Setting moves the midpoint of the range to the value and keeps its ratio: bounds 3 and 9 set
    /// to 12 give scale 2, so the bounds become 6 and 18. A zero sum of bounds leaves them not
    /// finite. Two reads in a row can return different numbers.
    /// </summary>
    public float Damage
    {
        get
        {
            return Random.Range(_damageMin, _damageMax);
        }
        set
        {
            _damage = (int)value;
            float scale = value * 2f / (_damageMin + _damageMax);
            _damageMin *= scale;
            _damageMax *= scale;
        }
    }

    [SerializeField]
    [Range(0, 20)]
    public int CriticalChance;

    [SerializeField]
    [Range(-5, 5)]
    private float _speedAttack;
    /// <summary>
    /// The stored value in -5..5 is exposed divided by 5, so -5 reads as -1.
    /// </summary>
    public float SpeedAttack
    {
        get
        {
            return _speedAttack / 5f;
        }
        set
        {
            _speedAttack = value * 5f;
        }
    }

    public CharacterClasses characterClass;
    public WeaponTypes weaponType;

    public static new SO_ItemWeapon Copy(SO_ItemWeapon item, SO_ItemWeapon itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemWeapon>();
        }
        itemOut = (SO_ItemWeapon)SO_ItemEquip.Copy(item, itemOut);
        itemOut._damage = item._damage;
        itemOut._damageMin = item._damageMin;
        itemOut._damageMax = item._damageMax;
        itemOut.CriticalChance = item.CriticalChance;
        itemOut._speedAttack = item._speedAttack;
        itemOut.characterClass = item.characterClass;
        itemOut.weaponType = item.weaponType;

        return itemOut;
    }

    /// <summary>
    /// Reads the runtime weapon's public backing fields directly, so the bounds are copied as
    /// stored rather than through the random Damage getter.
    /// </summary>
    public static SO_ItemWeapon Copy(ItemWeapon item, SO_ItemWeapon itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemWeapon>();
        }
        itemOut = (SO_ItemWeapon)SO_ItemEquip.Copy(item, itemOut);
        itemOut._damage = item._damage;
        itemOut._damageMin = item._damageMin;
        itemOut._damageMax = item._damageMax;
        itemOut.CriticalChance = item._criticalChance;
        itemOut._speedAttack = item._speedAttack;
        itemOut.characterClass = item.characterClass;
        itemOut.weaponType = item.weaponType;

        return itemOut;
    }
}
