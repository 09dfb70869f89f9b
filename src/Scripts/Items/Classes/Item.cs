/*
 * A plain item record with Russian and English titles and descriptions, a price, an icon and a
 * drop object. Copy fills an existing Item field by field.
 */
using UnityEngine;

//Older twin of SO_Item
public class Item
{
    public int id;
    public string TitleRU;
    public string TitleEN;
    public string Name;
    public Sprite Icon;
    public int PriceNormal;
    /// <summary>
    /// Price reads and writes PriceNormal.
    /// </summary>
    public int Price
    {
        get
        {
            return PriceNormal;
        }
        set
        {
            PriceNormal = value;
        }
    }
    public ItemsClasses itemClass;
    public GameObject dropObj;
    public bool unique = false;
    public string DescriptionRU;
    public string DescriptionEN;
    public string DescriptionRU_short;
    public string DescriptionEN_short;

    /// <summary>
    /// Writes into the caller's itemOut and returns it. Icon and dropObj are copied as references,
    /// so both items share the same Sprite and GameObject.
    /// </summary>
    public static Item Copy(Item item, Item itemOut)
    {
        itemOut.id = item.id;
        itemOut.TitleRU = item.TitleRU;
        itemOut.TitleEN = item.TitleEN;
        itemOut.Name = item.Name;
        itemOut.Icon = item.Icon;
        itemOut.PriceNormal = item.PriceNormal;
        itemOut.itemClass = item.itemClass;
        itemOut.dropObj = item.dropObj;
        itemOut.unique = item.unique;
        itemOut.DescriptionRU = item.DescriptionRU;
        itemOut.DescriptionEN = item.DescriptionEN;
        itemOut.DescriptionRU_short = item.DescriptionRU_short;
        itemOut.DescriptionEN_short = item.DescriptionEN_short;
        return itemOut;
    }
}
