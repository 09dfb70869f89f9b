/*
 * Head equipment that adds armor and two float values named FOW_main and FOW_mod to the equipment
 * base, each stored in a serialized field behind a property. Its ChangeQuality override first lets
 * the base raise the price and store the tier, then scales Armor with a separate random draw from
 * the same tier ranges.
 */
using SmartLocalization;
using UnityEngine;

public class ItemHead : ItemEquip
{
    [SerializeField]
    private int _armor;
    public int Armor
    {
        get
        {
            return _armor;
        }
        set
        {
            _armor = value;
        }
    }

    [SerializeField]
    private float _fow_main;
    public float FOW_main
    {
        get
        {
            return _fow_main;
        }
        set
        {
            _fow_main = value;
        }
    }

    [SerializeField]
    private float _fow_mod;
    public float FOW_mod
    {
        get
        {
            return _fow_mod;
        }
        set
        {
            _fow_mod = value;
        }
    }

    public string Stats
    {
        get
        {
            return _stats;
        }
        set
        {
            _stats = value;
        }
    }

    /// <summary>
    /// Armor is truncated to int after scaling, so small values may not grow: Armor 3 at UNCOMMON
    /// with draw 0.3 gives (int)3.9 = 3. The armor draw is independent of the price draw made in
    /// the base call.
    /// </summary>
    public override void ChangeQuality(Qualities Quality)
    {

        base.ChangeQuality(Quality);

        switch (Quality)
        {
            case Qualities.COMMON:
                break;
            case Qualities.UNCOMMON:
                Armor = (int)(Armor * (1f + Random.Range(0.2f, 0.4f)));
                break;
            case Qualities.RARE:
                Armor = (int)(Armor * (1f + Random.Range(0.6f, 0.8f)));
                break;
            case Qualities.EPIC:
                Armor = (int)(Armor * (1f + Random.Range(1f, 1.5f)));
                break;
            case Qualities.LEGENDARY:
                Armor = (int)(Armor * (1f + Random.Range(2f, 3f)));
                break;
            default:
                break;
        }
    }
}
