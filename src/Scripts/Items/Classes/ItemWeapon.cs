/*
 * Weapon equipment whose damage is stored as a min/max range and read as a fresh random value in
 * that range on each access. Writing Damage rescales both bounds around the new value.
 * ChangeQuality uses that setter to scale damage for the tier, and it adds critical chance at RARE
 * and above.
 */
using System;
using UnityEngine;
using SmartLocalization;

public class ItemWeapon : ItemEquip
{

    [SerializeField]
    public int _damage;
    [SerializeField]
    public float _damageMin;
    [SerializeField]
    public float _damageMax;
    /// <summary>
    /// The setter keeps the ratio between the bounds and moves their midpoint to the value: bounds
    /// 4 and 6 set to 10 give scale 2, so the bounds become 8 and 12. If both bounds sum to zero,
    /// the scale is not a finite number.
    /// </summary>
    public float Damage
    {
        get {
            return UnityEngine.Random.Range(_damageMin, _damageMax);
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
    public int _criticalChance;
    public int CriticalChance
    {
        get
        {
            return _criticalChance;
        }
        set
        {
            _criticalChance = value;
        }
    }

    [SerializeField]
    [Range(-5, 5)]
    public float _speedAttack;
    /// <summary>
    /// The inspector value in -5..5 is exposed divided by 5, so a stored 2.5 reads as 0.5 and
    /// writing 0.5 stores 2.5.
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

    /// <summary>
    /// Damage read here is a single random roll, so the new midpoint depends on it. With bounds 4
    /// and 6, a roll of 5.2 and an UNCOMMON draw of 0.3, the result is (int)6.76 = 6, which scales
    /// the bounds to 4.8 and 7.2. Critical chance grows by 1, 2 or 3 for RARE, EPIC and LEGENDARY.
    /// </summary>
    public override void ChangeQuality(Qualities Quality)
    {

        base.ChangeQuality(Quality);

        switch (Quality)
        {
            case Qualities.COMMON:
                break;
            case Qualities.UNCOMMON:
                Damage = (int)(Damage * (1f + UnityEngine.Random.Range(0.2f, 0.4f)));
                break;
            case Qualities.RARE:
                Damage = (int)(Damage * (1f + UnityEngine.Random.Range(0.6f, 0.8f)));
                CriticalChance++;
                break;
            case Qualities.EPIC:
                Damage = (int)(Damage * (1f + UnityEngine.Random.Range(1f, 1.5f)));
                CriticalChance += 2;
                break;
            case Qualities.LEGENDARY:
                Damage = (int)(Damage * (1f + UnityEngine.Random.Range(2f, 3f)));
                CriticalChance += 3;
                break;
            default:
                break;
        }
    }
}
