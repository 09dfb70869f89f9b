/*
 * Equipment item base that carries quality, slot, stats text, sprite and durability, and can roll
 * a quality tier. UpChance maps a numeric roll to a tier and hands it to ChangeQuality, which
 * raises Price by a random percentage for that tier and then stores the tier. Subclasses override
 * ChangeQuality, call this version first and then scale their own stat with the same tier ranges.
 * ItemPrice shows a fifth of Price as localized text.
 */
using UnityEngine;
using SmartLocalization;

public class ItemEquip : Item
{

    [SerializeField]
    private Qualities _quality;
    public Qualities Quality
    {
        get
        {
            return _quality;
        }
        set
        {
            _quality = value;
        }
    }

    [SerializeField]
    private EquipmentSlots _equipSlot;
    public EquipmentSlots EquipSlot
    {
        get
        {
            return _equipSlot;
        }
        set
        {
            _equipSlot = value;
        }
    }

    protected string _stats;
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

    public string ItemPrice
    {
        get
        {
            return LanguageManager.Instance.GetTextValue("ui_price") + ": " + Price / 5 + " " + LanguageManager.Instance.GetTextValue("ui_coins");
        }
    }

    public Sprite EquipSprite;

    [Range(1, 99)]
    public int maxDurability;

    /// <summary>
    /// Each call multiplies the current Price again, so calling twice compounds the raise. Example:
    /// Price 100, RARE, draw 0.7 gives (int)(100 * 1.7) = 170. The quality is stored only after the
    /// price change, and COMMON or an unlisted value leaves Price unchanged.
    /// </summary>
    public virtual void ChangeQuality(Qualities Quality) {

        switch (Quality) {
            case Qualities.COMMON:
                break;
            case Qualities.UNCOMMON:
                Price = (int)(Price * (1f + Random.Range(0.2f, 0.4f)));
                break;
            case Qualities.RARE:
                Price = (int)(Price * (1f + Random.Range(0.6f, 0.8f)));
                break;
            case Qualities.EPIC:
                Price = (int)(Price * (1f + Random.Range(1f, 1.5f)));
                break;
            case Qualities.LEGENDARY:
                Price = (int)(Price * (1f + Random.Range(2f, 3f)));
                break;
            default:
                break;
        }
        this.Quality = Quality;
    }

    /// <summary>
    /// Bands are half-open: below 65 is COMMON, 65 up to 94 UNCOMMON, 94 up to 97 RARE, 97 up to 99
    /// EPIC, and 99 or above LEGENDARY. A roll spread evenly over 0–100 gives 65, 29, 3, 2 and 1
    /// percent.
    /// </summary>
    public void UpChance(float chance) {
        if (chance < 65f) {
            ChangeQuality(Qualities.COMMON);
        }
        else if (chance < 94f) {
            ChangeQuality(Qualities.UNCOMMON);
        }
        else if (chance < 97f) {
            ChangeQuality(Qualities.RARE);
        }
        else if (chance < 99f) {
            ChangeQuality(Qualities.EPIC);
        }
        else {
            ChangeQuality(Qualities.LEGENDARY);
        }
    }
}
