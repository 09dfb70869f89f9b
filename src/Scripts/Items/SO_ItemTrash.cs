/*
 * Trash item asset whose displayed price is the full shop-adjusted Price rather than a fraction,
 * with Copy overloads that read from another trash asset or from a runtime ItemTrash.
 */
using UnityEngine;
using SmartLocalization;


[CreateAssetMenu(fileName = "New trash item", menuName = "Items/New trash item", order = 1)]
public class SO_ItemTrash : SO_Item
{

    public string ItemPrice
    {
        get
        {
			return LanguageManager.Instance.GetTextValue("ui_price") + ": " + Price + " " + LanguageManager.Instance.GetTextValue("ui_coins");
        }
    }

    /// <summary>
    /// Only the base item fields are copied. The SO_ItemTrash is created here so the cast after
    /// SO_Item.Copy succeeds.
    /// </summary>
    public static new SO_ItemTrash Copy(SO_ItemTrash item, SO_ItemTrash itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemTrash>();
        }
        itemOut = (SO_ItemTrash)SO_Item.Copy(item, itemOut);

        return itemOut;
    }

    public static SO_ItemTrash Copy(ItemTrash item, SO_ItemTrash itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_ItemTrash>();
        }
        itemOut = (SO_ItemTrash)SO_Item.Copy(item, itemOut);

        return itemOut;
    }
}
