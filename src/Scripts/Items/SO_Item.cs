/*
 * Asset-based item definition holding identity, titles and descriptions in two languages, icon,
 * base price, class and drop prefab. Price adds a shop bonus read from PlayerPrefs to every
 * non-usable item. The static Copy overloads fill an existing or newly created asset from another
 * asset or from a runtime Item. CreateDrop spawns the drop prefab in the scene and links it back
 * to this asset, and CanGenerateItem decides whether this item may be rolled given the player's
 * weapon type and class and the current dungeon or boss level.
 */
using UnityEngine;
using SmartLocalization;


public class SO_Item : ScriptableObject {

    //Main
    public int id;
    public string TitleRU;
    public string TitleEN;
    public string Name; //name of the item
    public Sprite Icon;
    public int PriceNormal;

    /// <summary>
    /// Usable items always sell at PriceNormal. Other items add 5% per point of the bld_shop
    /// preference, which reads as 0 when unset, and round down: PriceNormal 200 with bld_shop 3
    /// gives floor(230) = 230. The setter writes PriceNormal, so reading the value back may return
    /// a larger number.
    /// </summary>
    public int Price
    {
        get
        {
            if (this is SO_ItemUsable)
            {
                return PriceNormal;
            }
            return Mathf.FloorToInt(PriceNormal * (1f + 0.05f * PlayerPrefs.GetInt("bld_shop")));
        }
        set
        {
            PriceNormal = value;
        }
    }
    public ItemsClasses itemClass;
    [SerializeField]
	private GameObject dropObj; //object that will be dropped on terrain
	public string savingObjectPath;


	public bool unique = false;

    [TextArea]
    public string DescriptionRU;
    [TextArea]
    public string DescriptionEN;
    public string DescriptionRU_short;
    public string DescriptionEN_short;

    
    /// <summary>
    /// Subclass Copy methods rely on this method accepting a non-null itemOut of their own type;
    /// only a null itemOut makes it create a plain SO_Item. Sprites and other asset references are
    /// shared, not duplicated.
    /// </summary>
    public static SO_Item Copy(SO_Item item, SO_Item itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_Item>();    
        }
        itemOut.id = item.id;
        itemOut.TitleRU = item.TitleRU;
        itemOut.TitleEN = item.TitleEN;
        itemOut.Name = item.Name;
        itemOut.Icon = item.Icon;
        itemOut.PriceNormal = item.PriceNormal;
        itemOut.itemClass = item.itemClass;
        itemOut.unique = item.unique;
        itemOut.DescriptionRU = item.DescriptionRU;
        itemOut.DescriptionEN = item.DescriptionEN;
        itemOut.DescriptionRU_short = item.DescriptionRU_short;
        itemOut.DescriptionEN_short = item.DescriptionEN_short;
        itemOut.savingObjectPath = item.savingObjectPath;
        itemOut.name = item.name;


        // The drop prefab is never taken from the source. Every copy gets the prefab loaded from
        // Resources at Drop/_DropItem, or null if no GameObject is found there.
        itemOut.dropObj = Resources.Load("Drop/_DropItem") as GameObject;

        return itemOut;
    }
    
    public static SO_Item Copy(Item item, SO_Item itemOut)
    {
        if (itemOut == null)
        {
            itemOut = CreateInstance<SO_Item>();
        }
        itemOut.id = item.id;
        itemOut.TitleRU = item.TitleRU;
        itemOut.TitleEN = item.TitleEN;
        itemOut.Name = item.Name;
        itemOut.Icon = item.Icon;
        itemOut.PriceNormal = item.PriceNormal;
        itemOut.itemClass = item.itemClass;
        itemOut.unique = item.unique;
        itemOut.DescriptionRU = item.DescriptionRU;
        itemOut.DescriptionEN = item.DescriptionEN;
        itemOut.DescriptionRU_short = item.DescriptionRU_short;
        itemOut.DescriptionEN_short = item.DescriptionEN_short;
        
        itemOut.dropObj = Resources.Load("Drop/_DropItem") as GameObject;

        return itemOut;
    }


    /// <summary>
    /// Needs dropObj to be set and an ItemDrop component on the root of the spawned object. The
    /// drop effect is chosen by subtype: equipment gets Move_Rotate_ItemColor, usables get
    /// Move_Rotate_ItemColor_Item, and anything else gets Move_Rotate_GlobalColor.
    /// </summary>
    public GameObject CreateDrop() {
		GameObject go = Instantiate(dropObj);
		go.name = Name + "_drop";
        var dropItem = go.GetComponent<ItemDrop>();
        dropItem.item = this;
        dropItem.effect = this is SO_ItemEquip ? 
            ItemDrop.dropEffect.Move_Rotate_ItemColor 
            : (this is SO_ItemUsable 
            ? ItemDrop.dropEffect.Move_Rotate_ItemColor_Item 
            : ItemDrop.dropEffect.Move_Rotate_GlobalColor);

        return go;
	}

    /// <summary>
    /// Same as the parameterless overload, but places the instance at position with no rotation.
    /// </summary>
    public GameObject CreateDrop(Vector2 position)
    {
        GameObject go = Instantiate(dropObj, position, Quaternion.identity);
        go.name = Name + "_drop";
        var dropItem = go.GetComponent<ItemDrop>();
        dropItem.item = this;
        dropItem.effect = this is SO_ItemEquip ? 
            ItemDrop.dropEffect.Move_Rotate_ItemColor 
            : (this is SO_ItemUsable 
            ? ItemDrop.dropEffect.Move_Rotate_ItemColor_Item 
            : ItemDrop.dropEffect.Move_Rotate_GlobalColor);

        return go;
    }

    /// <summary>
    /// A weapon whose weaponType differs from the player's, or a shield whose characterClass
    /// differs from the player's class, is always rejected; other items skip this check. Needs
    /// objects tagged Player and GameController in the scene.
    /// </summary>
    public bool CanGenerateItem()
    {
        var ch = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
        if ((this is SO_ItemWeapon && ((SO_ItemWeapon)this).weaponType != ch.weaponType) || (this is SO_ItemShield && ((SO_ItemShield)this).characterClass != ch.charClass))
            return false;
        var GMan = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
        // Outside the boss arena, PriceNormal limits tied to the dungeon level reject the item on
        // 98.5% of calls: above 600 before level 3, above 1000 before level 5, and above 1400
        // before level 10. Above 2000 before level 16 is rejected on every call. Example: at level
        // 4 a price of 1200 is rejected unless the roll is 0.985 or more.
        if ((UnityEngine.Random.value < 0.985f && ((!GMan.BossArena && GMan.curDungLvl < 3 && PriceNormal > 600) || (!GMan.BossArena && GMan.curDungLvl < 5 && PriceNormal > 1000) || (!GMan.BossArena && GMan.curDungLvl < 10 && PriceNormal > 1400))) || (!GMan.BossArena && GMan.curDungLvl < 16 && PriceNormal > 2000))
            return false;
        // In the boss arena, on 95% of calls the item is rejected when PriceNormal exceeds 1000
        // before boss level 3, 1400 before boss level 5, or 2000 before boss level 10. No limit
        // here applies on every call.
        if(UnityEngine.Random.value < 0.95f)
        {
            if(((GMan.BossArena && GMan.curBossLvl < 3 && PriceNormal > 1000) || (GMan.BossArena && GMan.curBossLvl < 5 && PriceNormal > 1400) || (GMan.BossArena && GMan.curBossLvl < 10 && PriceNormal > 2000)))
            {
                return false;
            }
        }
        return true;

    }
}
