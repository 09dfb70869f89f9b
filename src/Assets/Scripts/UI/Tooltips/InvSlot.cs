using UnityEngine;
using UnityEngine.UI;

public class InvSlot : MonoBehaviour
{
    Image icon;

    //Предмет, который лежит в слоте
    public ItemEquip item;

    void Awake()
    {
        icon = GetComponent<Image>();
    }

    //Отобразить предмет в слоте
    void DisplaySlot()
    {
        // item must be set and Awake must have run, or this throws.
        icon.sprite = item.Icon;
    }
}
