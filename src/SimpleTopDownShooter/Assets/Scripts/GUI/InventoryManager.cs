/*
 * Drives an inventory and equipment screen that draws item slots, six equipment slots, an item
 * details panel with action buttons, and a bar of quick-use slots, all from the shared Character
 * found in the scene. The slot handlers store the current choice in selectedIndex, and the equip,
 * drop, use, sell and destroy handlers read it. A zero or positive value is a position in
 * character.inventory, and -1 to -6 name the equipment slots. Every handler that changes the
 * character's items ends by calling DisplayInventory, which redraws each slot and then calls
 * DisplayItemDetails to rebuild the panel. Character lookups are made lazily by Init, which runs
 * on the first draw or scroll call that finds no character.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// A MonoBehaviour whose public methods are hooked to UI buttons and slots. The character, SFX and
/// GM references are filled by Init, so the methods that reach them directly assume a draw has
/// already happened.
/// </summary>
public class InventoryManager : MonoBehaviour {
    //Link variables
    private int curItemsCount;
    /// <summary>
    /// The Character whose inventory, equipment and quick-use slots are shown and changed. A null
    /// value makes DisplayInventory and OnSelectMoveVerticalBar run Init again.
    /// </summary>
    private Character character;
    /// <summary>
    /// When true, the details panel may show a sell button. Trash can then always be sold, while
    /// the other item classes also need the "bld_trader" PlayerPrefs value to be at least 3.
    /// </summary>
    public bool sell = false;

    #region INSPECTOR
    /// <summary>
    /// The inventoryMain images are the grid slots, four to a row. Init disables every image at or
    /// beyond the character's capacity, and DisplayInventory fills the ones below it by index.
    /// </summary>
    [Header("Slots")]
    public Image[] inventoryMain;
    /// <summary>
    /// The scrolling content rect of the grid. Init sets its height from the number of full rows.
    /// </summary>
    public RectTransform invSizeRect;
    /// <summary>
    /// Holds the sprite shown in an empty slot.
    /// </summary>
    public Sprite defaultSprite;
    /// <summary>
    /// A prefab containing a Text. CreateChildImage instantiates it under a slot image the first
    /// time a stack of more than one usable is shown there.
    /// </summary>
    public GameObject itemSlotCount;
    
    /// <summary>
    /// The equips images are in the order Ring, Head, Amulet, Shield, Body, Weapon. This matches
    /// OnEquipDown's index and the -1 to -6 codes in selectedIndex.
    /// </summary>
    [Header("Equip")]
    public Image[] equips;

    /// <summary>
    /// The detail texts and action buttons below are cleared, filled or toggled on each call to
    /// DisplayItemDetails.
    /// </summary>
    [Header("Details")]
    public Image detImage;
    public Text detTitle;
    public Text detClass; //itemClass
    public Text detStats1;
    public Text detStats2;
    public Text detStats3;
    public Text detDetails;
    public Button butEquip;
    public Button butDrop;
    public Button butSell;

    public Button butUse;
    public Button butDestroy;
    public Button butDestroyAll;

    /// <summary>
    /// The quick-use slot buttons. The code reads child 1 as the icon, child 2 as the count text
    /// and child 3 as the highlight for curUsableIndex.
    /// </summary>
    public Button[] usSlots;
    /// <summary>
    /// Set by DestroyWarningButton (false) and DestroyALL_WarningButton (true), then read by
    /// DestroyWarningConfirm to choose between destroying one item and every item with the same
    /// Name.
    /// </summary>
    public bool destroyAll = false;
    public Image DefaultHeadIcon;
    public Image DefaultBodyIcon;
    public Image DefaultLeftHandIcon;
    public Image DefaultRightHandIcon;

    /// <summary>
    /// A confirmation dialog whose first Text gets the destroy reward range. DisplayInventory and
    /// the slot handlers hide it again.
    /// </summary>
    public GameObject DestroyWarning;

    /// <summary>
    /// HP and stamina bars and counters, plus coin and gem counters, refreshed by UpdateStats.
    /// anim_Coins gets the "UP" trigger after a sale or a destroy.
    /// </summary>
    [Header("Advanced Stats")]
    public Image bar_HP;
    public Image bar_MP;
    public Text txt_HP;
    public Text txt_MP;
    public Text txt_Coins;
    public Text txt_Gems;
    public Animator anim_Coins;
    public Animator anim_Gems;

    /// <summary>
    /// Clips passed to SFXController.PlaySFX. Each one is played only when it and SFX are present.
    /// </summary>
    [Header("Audio")]
    public AudioClip InvOpenSound;
    public AudioClip InvCloseSound;
    public AudioClip EquipItemSound;
    public AudioClip UnequipItemSound;
    public AudioClip SelectItemSound;
    public AudioClip SellSound;
    SFXController SFX;
    GameManager GM;

    /// <summary>
    /// The grid's scrollbar, moved by OnSelectMoveVerticalBar when a gamepad selection changes row.
    /// </summary>
    [Header("Gamepad")]
    public Scrollbar VerticalBar;
    #endregion

    #region VARIABLES
    /// <summary>
    /// A zero or positive value is an index into character.inventory. The values -1 to -6 mean
    /// Ring, Head, Amulet, Shield, Body and Weapon. OnSlotDown, OnEquipDown, EquipItem and
    /// UnequipItem write it, and every action handler reads it.
    /// </summary>
    public int selectedIndex = -1;
    /// <summary>
    /// Indexed by the integer value of an equipment item's Quality to color its title.
    /// </summary>
    public Color[] QualitiesColors = new Color[5];
    /// <summary>
    /// The quick-use slot index whose child 3 highlight is drawn white in DisplayItemDetails. The
    /// others are drawn clear.
    /// </summary>
    public int curUsableIndex = 0;
    #endregion

    /// <summary>
    /// Finds the character, SFX controller and GameManager, sizes the grid to the character's
    /// capacity, and scrolls it to the top.
    /// </summary>
    void Init()
    {
        character = FindObjectOfType<Character>();

        // The height is the number of full rows times 140, using integer division. For example, a
        // capacity of 22 gives 22 / 4 = 5 rows and a height of 700, so the last two slots fall
        // below that height.
        invSizeRect.sizeDelta = new Vector2(0, ((int)character.invSize + character.inv_mod) / 4 * 140);

        // Walks down from the last slot image and hides each one at or beyond the capacity
        // (invSize plus inv_mod). With 24 images and a capacity of 20, images 20 to 23 are hidden.
        for (int i = inventoryMain.Length - 1; i >= (int)character.invSize + character.inv_mod; i--) inventoryMain[i].gameObject.SetActive(false);

        invSizeRect.position = Vector3.zero;

        SFX = FindObjectOfType<SFXController>();
        GM = FindObjectOfType<GameManager>();

        // A normalizedPosition of (1, 1) puts the scroll view at its top-left, so the first row is
        // visible.
        GetComponentInChildren<ScrollRect>().normalizedPosition = Vector3.one;
    }

    /// <summary>
    /// Keeps the gamepad-selected row v on screen by mapping it onto the scrollbar, where 1 is the
    /// top and 0 is the bottom.
    /// </summary>
    public void OnSelectMoveVerticalBar(int v)
    {
        if (!character) Init();

        // Number of full rows. This is also the denominator for the scrollbar position.
        int i = ((int)character.invSize + character.inv_mod) / 4;
        // With 5 rows, row 0 gives 1, row 2 gives 0.6 and row 4 gives 0.2. A capacity below 4
        // makes i zero, so the division is by zero.
        VerticalBar.value = 1 - (float)v / i;
        // The last full row snaps the bar to 0, so the bottom row is fully visible instead of
        // stopping at 1/rows.
        if (v + 1 == ((int)character.invSize + character.inv_mod) / 4) VerticalBar.value = 0;
    }

    /// <summary>
    /// Copies current and maximum HP and stamina into the bars and labels, and the money and gem
    /// totals into their counters.
    /// </summary>
    public void UpdateStats()
    {
        // fillAmount is the plain ratio, for example 45 of 60 HP gives 0.75. The labels round both
        // values up.
        bar_HP.fillAmount = character.HP_cur / character.HP_max;
        bar_MP.fillAmount = character.ST_cur / character.ST_max;
        txt_HP.text = Mathf.CeilToInt(character.HP_cur).ToString() + "/" + Mathf.CeilToInt(character.HP_max).ToString();
        txt_MP.text = Mathf.CeilToInt(character.ST_cur).ToString() + "/" + Mathf.CeilToInt(character.ST_max).ToString();
        // The displayed money is curMoney plus moneyMod. The "0,0" format adds group separators
        // (12345 becomes "12,345") but pads one digit to two ("05"), so values under 10 use plain
        // ToString.
        txt_Coins.text = (GM.curMoney + GM.moneyMod) < 10 ? (GM.curMoney + GM.moneyMod).ToString() : string.Format("{0:0,0}", (GM.curMoney + GM.moneyMod));
        // Gems come from the "gems" PlayerPrefs key and are formatted the same way as coins.
        txt_Gems.text = PlayerPrefs.GetInt("gems") < 10 ? PlayerPrefs.GetInt("gems").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("gems"));
    }
    #region INVENTORY

    /// <summary>
    /// Redraws the six equipment slots, their placeholder icons and every grid slot up to capacity,
    /// then shows curItem in the details panel. A null curItem hides the panel and its buttons.
    /// </summary>
    public void DisplayInventory(List<SO_Item> itemsList, SO_Item curItem = null)
    {
        // Lets the first call run before any other handler has found the character.
        if (character == null) Init();

        // Each equipment slot gets the equipped item's icon, or null to make it transparent. The
        // value true gives a newly created icon image the larger 25-pixel inset.
        CreateChildImage(equips[0].transform, character.Ring ? character.Ring.Icon : null, true);
        CreateChildImage(equips[1].transform, character.Head ? character.Head.Icon : null, true);
        CreateChildImage(equips[2].transform, character.Amulet ? character.Amulet.Icon : null, true);
        CreateChildImage(equips[3].transform, character.Shield ? character.Shield.Icon : null, true);
        CreateChildImage(equips[4].transform, character.Body ? character.Body.Icon : null, true);
        CreateChildImage(equips[5].transform, character.Weapon ? character.Weapon.Icon : null, true);

        // The silhouettes for head, body and both hands show only while that slot is empty. Ring
        // and amulet have none.
        DefaultHeadIcon.gameObject.SetActive(!character.Head);
        DefaultBodyIcon.gameObject.SetActive(!character.Body);
        DefaultLeftHandIcon.gameObject.SetActive(!character.Shield);
        DefaultRightHandIcon.gameObject.SetActive(!character.Weapon);

        // Any redraw closes the destroy confirmation, which is how DestroyWarningConfirm and
        // DestroyWarningCancel dismiss it.
        DestroyWarning.SetActive(false);

        // Runs to capacity rather than to itemsList.Count, so slots past the last item are cleared
        // instead of keeping old icons.
        for (int i = 0; i < (int)character.invSize + character.inv_mod; i++)
        {
            if (itemsList.Count > i && itemsList[i] != null)
            {
                // The item is passed as an SO_ItemUsable, which is null for other types, so only
                // usable stacks get a count badge.
                CreateChildImage(inventoryMain[i].transform, itemsList[i].Icon, false, itemsList[i] as SO_ItemUsable);
            }
            else
            {
                // A missing or null entry leaves the slot transparent and blanks any count badge.
                CreateChildImage(inventoryMain[i].transform, null);
            }
        }
        // Runs after the slots are drawn, so the panel reflects the state the caller has just
        // changed.
        DisplayItemDetails(curItem);
    }

    /// <summary>
    /// Handles a click on grid slot index. An occupied slot becomes the selection and is shown in
    /// the panel.
    /// </summary>
    public void OnSlotDown(int index)
    {
        // Resets the equip button's label, which OnEquipDown switches to the unequip text.
        butEquip.GetComponentInChildren<Text>(true).text = LanguageManager.Instance.GetTextValue("itemEquip");

        DestroyWarning.SetActive(false);

        // An empty slot (index at or past the item count) only clears the panel. selectedIndex
        // keeps its previous value in that case.
        if (character.inventory.Count > index)
        {
            if (SFX) SFX.PlaySFX(SelectItemSound, SFX.transform.position);
            // Set before DisplayItemDetails, which reads selectedIndex to decide whether the
            // destroy-all button may appear.
            selectedIndex = index;
            DisplayItemDetails(character.inventory[index]);
        }
        else if (character.inventory.Count <= index)
        {
            DisplayItemDetails(null);
        }
    }

    /// <summary>
    /// Handles a click on equipment slot index 0 to 5, stores the matching code -1 to -6, and shows
    /// the equipped item or an empty panel.
    /// </summary>
    public void OnEquipDown(int index)
    {
        // DisplayItemDetails runs before selectedIndex changes here, so it tests the destroy-all
        // rule against the old selection. Hiding the button below overrides that result.
        switch (index)
        {
            case 0: DisplayItemDetails(character.Ring); selectedIndex = -1; break;
            case 1: DisplayItemDetails(character.Head); selectedIndex = -2; break;
            case 2: DisplayItemDetails(character.Amulet); selectedIndex = -3; break;
            case 3: DisplayItemDetails(character.Shield); selectedIndex = -4; break;
            case 4: DisplayItemDetails(character.Body); selectedIndex = -5; break;
            case 5: DisplayItemDetails(character.Weapon); selectedIndex = -6; break;
            default: break;
        }

        // Hides the destroy confirmation and the destroy-all button. The destroy-all button only
        // applies to grid items.
        DestroyWarning.SetActive(false);
        butDestroyAll.gameObject.SetActive(false);
        // In the same handler, the equip button is relabelled to unequip. EquipThisItemButton
        // treats a negative selectedIndex as an unequip.
        butEquip.GetComponentInChildren<Text>(true).text = LanguageManager.Instance.GetTextValue("itemUnequip");
    }
    #endregion

    #region ITEM DETAILS
    /// <summary>
    /// Fills the details panel for item and chooses which action buttons appear. Every text is
    /// blanked first, and each item class then writes only the lines it uses.
    /// </summary>
    public void DisplayItemDetails(SO_Item item)
    {
        // Blanking first matters because the usable branch fills the first empty line of detClass
        // and detStats1 to detStats3 in turn, and other classes leave some lines unwritten.
        detTitle.text = string.Empty;
        detClass.text = string.Empty;
        detStats1.text = string.Empty;
        detStats2.text = string.Empty;
        detStats3.text = string.Empty;
        detDetails.text = string.Empty;
        // Quick-use slots are hidden here and shown again only for a usable that is not passive.
        foreach (Button us in usSlots) us.gameObject.SetActive(false);

        if (item != null)
        {
            detImage.gameObject.SetActive(true);
            CreateChildImage(detImage.transform, item.Icon);

            // The "lang" PlayerPrefs value 0 selects the English description, and any other value
            // selects the Russian one.
            if (!string.IsNullOrEmpty(item.DescriptionRU) || !string.IsNullOrEmpty(item.DescriptionEN))
                detDetails.text = PlayerPrefs.GetInt("lang") == 0 ? item.DescriptionEN : item.DescriptionRU;

            // Equipment without a TitleEN falls back to the localized key "item_" + Name. Its
            // title is colored by quality, and detClass gets the localized class name.
            if (item is SO_ItemEquip)
            {
                if (!string.IsNullOrEmpty(item.TitleEN))
                    detTitle.text = PlayerPrefs.GetInt("lang") == 0 ? item.TitleEN : item.TitleRU;
                else detTitle.text = LanguageManager.Instance.GetTextValue("item_" + item.Name);
                // Quality is cast to int and used as an index, so every quality value must be
                // below QualitiesColors.Length (5 by default).
                detTitle.color = QualitiesColors[(int)((SO_ItemEquip)item).Quality];
                // This class line is replaced below by the item's ItemPrice, so for equipment it
                // is only an intermediate value.
                detClass.text = LanguageManager.Instance.GetTextValue("itemClass") + ": " + LanguageManager.Instance.GetTextValue("itemClass_" + item.itemClass.ToString());
            }
            else
            {
                // Other items fall back to the key "trash_" + Name when there is no TitleEN.
                if (!string.IsNullOrEmpty(item.TitleEN))
                    detTitle.text = PlayerPrefs.GetInt("lang") == 0 ? item.TitleEN : item.TitleRU;
                else detTitle.text = LanguageManager.Instance.GetTextValue("trash_" + item.Name);

                // Stacks of more than one get a count suffix, for example a count of 3 gives
                // "Potion (x3)".
                if (item is SO_ItemUsable && ((SO_ItemUsable)item).count > 1) detTitle.text += " (x" + ((SO_ItemUsable)item).count + ")";
            }

            butEquip.gameObject.SetActive(true);
            butDrop.gameObject.SetActive(true);
            // Unique items can't be destroyed. Some item classes below hide the button again.
            butDestroy.gameObject.SetActive(!item.unique);
            butDestroyAll.gameObject.SetActive(false);
            // Counts inventory entries with the same Name. The selected entry is one of them, so
            // ql > 1 means a duplicate exists.
            var ql = 0;
            foreach (SO_Item itC in character.inventory) if (itC.Name == item.Name) ql++;
            // Destroy-all appears only for a grid selection that has at least one duplicate by
            // Name.
            butDestroyAll.gameObject.SetActive(selectedIndex >= 0 && ql > 1);
            butSell.gameObject.SetActive(false);
            butUse.gameObject.SetActive(false);
            butDestroy.GetComponentInChildren<Text>(true).text = LanguageManager.Instance.GetTextValue("ui_itemDestroy");
            butDestroyAll.GetComponentInChildren<Text>(true).text = LanguageManager.Instance.GetTextValue("ui_itemDestroyAll");

            // For equipment, the class line set above is replaced by the item's ItemPrice text.
            if (item is SO_ItemEquip) detClass.text = ((SO_ItemEquip)item).ItemPrice;

            // Each item class adds its own stat lines and button rules. The casts inside each case
            // assume the item's runtime type matches its itemClass.
            switch (item.itemClass)
            {
                // Usables can't be equipped or destroyed from this panel. Their info lines are
                // placed in whichever of detClass and detStats1 to detStats3 is still empty, in
                // that order.
                case ItemsClasses.Usable:
                    butEquip.gameObject.SetActive(false);
                    butDestroy.gameObject.SetActive(false);
                    butDestroyAll.gameObject.SetActive(false);
                    // Only usables that are not passive get a price line, and it takes detClass.
                    // This shifts the type, value and time lines down by one.
                    if (!((SO_ItemUsable)item).passive) detClass.text = LanguageManager.Instance.GetTextValue("ui_price") + ": " + item.Price + " " + LanguageManager.Instance.GetTextValue("ui_coins");

                    // The type line appears only when the buffType has a non-empty localized name.
                    // It goes into detClass if that is empty, otherwise into detStats1.
                    if (!string.IsNullOrEmpty(LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((SO_ItemUsable)item).effect.buffType.ToString())))
                    {
                        if (detClass.text == string.Empty)
                            detClass.text = LanguageManager.Instance.GetTextValue("itemUsable_type") + ": " + LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((SO_ItemUsable)item).effect.buffType.ToString());
                        else detStats1.text = LanguageManager.Instance.GetTextValue("itemUsable_type") + ": " + LanguageManager.Instance.GetTextValue("itemUsableTypes_" + ((SO_ItemUsable)item).effect.buffType.ToString());
                    }
                    else detStats1.text = string.Empty;

                    // The value line goes to the first empty of detClass, detStats1 and detStats2.
                    // For a passive item with a named type and value 5, the type takes detClass
                    // and the value takes detStats1.
                    if (((SO_ItemUsable)item).effect.value != 0)
                    {
                        if (detClass.text == string.Empty)
                            detClass.text = LanguageManager.Instance.GetTextValue("itemUsable_value") + ": +" + ((SO_ItemUsable)item).effect.value;
                        else if (detStats1.text == string.Empty)
                            detStats1.text = LanguageManager.Instance.GetTextValue("itemUsable_value") + ": +" + ((SO_ItemUsable)item).effect.value;
                        else
                            detStats2.text = LanguageManager.Instance.GetTextValue("itemUsable_value") + ": +" + ((SO_ItemUsable)item).effect.value;
                    }
                    else detStats2.text = string.Empty;

                    // A passive item always gets a time line showing the passive text. Other items
                    // get one only when time is positive. With a price, a type and a value
                    // present, the time line lands in detStats3.
                    if (((SO_ItemUsable)item).passive || ((SO_ItemUsable)item).effect.time > 0)
                    {
                        if (detClass.text == string.Empty)
                            detClass.text = LanguageManager.Instance.GetTextValue("itemUsable_time") + ": " + (((SO_ItemUsable)item).passive ? LanguageManager.Instance.GetTextValue("itemUsable_timePassive") : ((SO_ItemUsable)item).effect.time.ToString());
                        else if (detStats1.text == string.Empty)
                            detStats1.text = LanguageManager.Instance.GetTextValue("itemUsable_time") + ": " + (((SO_ItemUsable)item).passive ? LanguageManager.Instance.GetTextValue("itemUsable_timePassive") : ((SO_ItemUsable)item).effect.time.ToString());
                        else if (detStats2.text == string.Empty)
                            detStats2.text = LanguageManager.Instance.GetTextValue("itemUsable_time") + ": " + (((SO_ItemUsable)item).passive ? LanguageManager.Instance.GetTextValue("itemUsable_timePassive") : ((SO_ItemUsable)item).effect.time.ToString());
                        else
                            detStats3.text = LanguageManager.Instance.GetTextValue("itemUsable_time") + ": " + (((SO_ItemUsable)item).passive ? LanguageManager.Instance.GetTextValue("itemUsable_timePassive") : ((SO_ItemUsable)item).effect.time.ToString());
                    }
                    else detStats3.text = string.Empty;

                    // Shows the use button and the quick-use bar, so a non-passive usable can be
                    // assigned with SetUsableSlotButton.
                    if (!((SO_ItemUsable)item).passive)
                    {
                        butUse.gameObject.SetActive(true);
                        butUse.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemUsable_use");
                        for (int i = 0; i < usSlots.Length; i++)
                        {
                            // The first usablesSize slots are shown and the rest are hidden.
                            usSlots[i].gameObject.SetActive(i < character.usablesSize);

                            // activeInHierarchy is also false when a parent is inactive, so slots
                            // under a hidden parent are skipped.
                            if (usSlots[i].gameObject.activeInHierarchy)
                            {
                                if (character.usables[i] != null)
                                {
                                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.white;
                                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().sprite = character.usables[i].Icon;
                                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = character.usables[i].count.ToString();
                                }
                                else
                                {
                                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.clear;
                                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = string.Empty;
                                }
                                // The highlight marks curUsableIndex.
                                if (i == curUsableIndex) usSlots[i].transform.GetChild(3).GetComponentInChildren<Image>().color = Color.white;
                                else usSlots[i].transform.GetChild(3).GetComponentInChildren<Image>().color = Color.clear;
                            }
                        }

                    }
                    break;
                // Melee has no body of its own and runs the Distance code, so both weapon classes
                // are described the same way.
                case ItemsClasses.Melee:

                case ItemsClasses.Distance:
                    // Damage is shown as a range from _damageMin to _damageMax.
                    detStats1.text = LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + ((SO_ItemWeapon)item)._damageMin + "-" + ((SO_ItemWeapon)item)._damageMax;
                    // The critical line goes in detStats3 when a speed line exists and moves up to
                    // detStats2 when it does not.
                    if (((SO_ItemWeapon)item).SpeedAttack != 0)
                    {
                        // SpeedAttack is shown times 50 as a percentage, with a plus for positive
                        // values. For example, 0.4 shows "+20%" and -0.2 shows "-10%".
                        detStats2.text = LanguageManager.Instance.GetTextValue("itemStats_weaponSpeed") + ": " + (((SO_ItemWeapon)item).SpeedAttack > 0 ? "+" : string.Empty) + ((SO_ItemWeapon)item).SpeedAttack * 50f + "%";
                        if (((SO_ItemWeapon)item).CriticalChance != 0) detStats3.text = LanguageManager.Instance.GetTextValue("itemStats_critical") + ": " + ((SO_ItemWeapon)item).CriticalChance + "%";
                    }
                    else
                    {
                        if (((SO_ItemWeapon)item).CriticalChance != 0) detStats2.text = LanguageManager.Instance.GetTextValue("itemStats_critical") + ": " + ((SO_ItemWeapon)item).CriticalChance + "%";
                    }

                    // Weapons, shields, arrows, books, body armor and helmets can be sold only
                    // when sell is set and the trader value is at least 3. The price shown is one
                    // tenth of Price, the same amount SellThisButton pays for equipment.
                    if (sell && PlayerPrefs.GetInt("bld_trader") >= 3)
                    {
                        butSell.gameObject.SetActive(true);
                        butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                    }
                    break;
                // Armor is shown only when the item's slot is Shield. Damage blocking is shown as
                // a percentage, for example 0.35 gives "+35%".
                case ItemsClasses.Shield:
                    if (((SO_ItemEquip)item).EquipSlot == EquipmentSlots.Shield) detStats1.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + ((SO_ItemShield)item).Armor;
                    detStats2.text = LanguageManager.Instance.GetTextValue("itemStats_shieldDamageDefence") + ": +" + (((SO_ItemShield)item).DamageDefence * 100f).ToString() + "%";
                    if (sell && PlayerPrefs.GetInt("bld_trader") >= 3)
                    {
                        butSell.gameObject.SetActive(true);
                        butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                    }
                    break;
                // Arrow items are read as SO_ItemShield, and Armor is shown as their damage with
                // no decimals.
                case ItemsClasses.Arrow:
                    // For a berserker holding an off-hand weapon, detClass shows that weapon's
                    // ItemPrice instead of the arrow's.
                    if (character.charClass == CharacterClasses.BERSERKER)
                        if (character.ShieldWeapon) detClass.text = character.ShieldWeapon.ItemPrice;

                    detStats1.text = LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + ((SO_ItemShield)item).Armor.ToString("F0");
                    if (sell && PlayerPrefs.GetInt("bld_trader") >= 3)
                    {
                        butSell.gameObject.SetActive(true);
                        butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                    }
                    break;
                // Books are read as SO_ItemShield. Armor is shown as bonus maximum mana and
                // DamageDefence as a mana reduction percentage.
                case ItemsClasses.Book:
                    if (((SO_ItemShield)item).Armor != 0)
                        detStats1.text = ((SO_ItemShield)item).Armor == 0 ? string.Empty : LanguageManager.Instance.GetTextValue("itemStats_maxMana") + ": +" + ((SO_ItemShield)item).Armor;
                    // The mana-reduction line takes detStats1 when there is no mana bonus and
                    // detStats2 otherwise. A zero DamageDefence blanks it.
                    if (((SO_ItemShield)item).Armor == 0)
                        detStats1.text = ((SO_ItemShield)item).DamageDefence == 0 ? string.Empty : LanguageManager.Instance.GetTextValue("itemStats_manaMod") + ": -" + (((SO_ItemShield)item).DamageDefence * 100f).ToString() + "%";
                    else
                        detStats2.text = ((SO_ItemShield)item).DamageDefence == 0 ? string.Empty : LanguageManager.Instance.GetTextValue("itemStats_manaMod") + ": -" + (((SO_ItemShield)item).DamageDefence * 100f).ToString() + "%";

                    if (sell && PlayerPrefs.GetInt("bld_trader") >= 3)
                    {
                        butSell.gameObject.SetActive(true);
                        butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                    }
                    break;
                // Body armor shows Armor and its Speed, which is printed as a percentage.
                case ItemsClasses.Armor:
                    detStats1.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + ((SO_ItemBody)item).Armor;
                    detStats2.text = LanguageManager.Instance.GetTextValue("itemStats_weaponSpeed") + ": " + ((SO_ItemBody)item).Speed + "%";
                    if (sell && PlayerPrefs.GetInt("bld_trader") >= 3)
                    {
                        butSell.gameObject.SetActive(true);
                        butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                    }
                    break;
                // The helmet view line is FOW_main divided by 4 as a percentage, for example a
                // FOW_main of 3 shows "75%".
                case ItemsClasses.Helmet:
                    detStats1.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + ((SO_ItemHead)item).Armor;
                    detStats2.text = LanguageManager.Instance.GetTextValue("itemStats_helmetView") + ": " + (((SO_ItemHead)item).FOW_main / 4f * 100f) + "%";
                    if (sell && PlayerPrefs.GetInt("bld_trader") >= 3)
                    {
                        butSell.gameObject.SetActive(true);
                        butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + item.Price / 10 + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                    }
                    break;
                case ItemsClasses.Amulet:
                    break;
                case ItemsClasses.Ring:
                    break;
                // Trash shows its ItemPrice, can't be equipped, and can be sold at half Price
                // whenever sell is set, with no trader check.
                case ItemsClasses.Trash:
                    detClass.text = ((SO_ItemTrash)item).ItemPrice;
                    butEquip.gameObject.SetActive(false);
                    if (sell)
                    {
                        butSell.gameObject.SetActive(true);
                        butSell.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemStats_sell") + " (" + item.Price / 2 + " " + LanguageManager.Instance.GetTextValue("ui_coins") + ")";
                    }
                    break;
                default:
                    break;
            }

            // Sets the drop button's label for every item class.
            butDrop.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("itemDrop");
        }
        else
        {
            // With no item, the icon is cleared and the image and all action buttons are hidden.
            CreateChildImage(detImage.transform, null);
            butEquip.gameObject.SetActive(false);
            butDrop.gameObject.SetActive(false);
            butSell.gameObject.SetActive(false);
            butUse.gameObject.SetActive(false);
            butDestroy.gameObject.SetActive(false);
            butDestroyAll.gameObject.SetActive(false);
            detImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps a speed value to one of four localized labels, with breaks at -2.5, 0 and 2.5. For
    /// example, -1 gives the slow label.
    /// </summary>
    string StatsSpeed(float value)
    {
        if (value < -2.5f) return LanguageManager.Instance.GetTextValue("itemStats_speedVerySlow");
        else if (value < 0f) return LanguageManager.Instance.GetTextValue("itemStats_speedSlow");
        else if (value < 2.5f) return LanguageManager.Instance.GetTextValue("itemStats_speedNormal");
        return LanguageManager.Instance.GetTextValue("itemStats_speedFast");
    }

    /// <summary>
    /// Maps a view value to one of four localized labels, with breaks at 2.5, 5 and 7.5.
    /// </summary>
    string StatsView(float value)
    {
        if (value < 2.5f) return LanguageManager.Instance.GetTextValue("itemStats_viewLittle");
        else if (value < 5) return LanguageManager.Instance.GetTextValue("itemStats_viewNormal");
        else if (value < 7.5f) return LanguageManager.Instance.GetTextValue("itemStats_viewLarge");
        return LanguageManager.Instance.GetTextValue("itemStats_viewGiant");
    }

    /// <summary>
    /// Maps a blocking fraction to one of four localized labels, with breaks at 0.5, 0.7 and 0.85.
    /// </summary>
    string StatsBlock(float value)
    {
        if (value < 0.5f) return LanguageManager.Instance.GetTextValue("itemStats_blockLow");
        else if (value < 0.7f) return LanguageManager.Instance.GetTextValue("itemStats_blockMiddle");
        else if (value < 0.85f) return LanguageManager.Instance.GetTextValue("itemStats_blockHight");
        else return LanguageManager.Instance.GetTextValue("itemStats_blockVeryHight");
    }

    /// <summary>
    /// Maps a critical chance to one of five localized labels, with breaks at 2, 5, 8 and 12.
    /// </summary>
    string StatsCritical(float value)
    {
        if (value < 2) return LanguageManager.Instance.GetTextValue("itemStats_critVeryLow");
        else if (value < 5) return LanguageManager.Instance.GetTextValue("itemStats_critLow");
        else if (value < 8) return LanguageManager.Instance.GetTextValue("itemStats_critNormal");
        else if (value < 12) return LanguageManager.Instance.GetTextValue("itemStats_critHight");
        return LanguageManager.Instance.GetTextValue("itemStats_critVeryHight");
    }
    #endregion

    #region CHILD IMAGE

    /// <summary>
    /// Shows icon inside parent through one child image that is created on first use and reused
    /// afterwards. It also keeps the stack count badge of that image in sync with itU.
    /// </summary>
    private void CreateChildImage(Transform parent, Sprite icon, bool mainEquip = false, SO_ItemUsable itU = null)
    {
        GameObject slotImage;

        // The child's size is fixed when it is created, so mainEquip only matters on the first
        // call for a given parent.
        if (parent.childCount == 0)
        {
            slotImage = new GameObject();
            slotImage.transform.SetParent(parent);
            slotImage.AddComponent<RectTransform>();
            slotImage.GetComponent<RectTransform>().anchorMin = Vector2.zero;
            slotImage.GetComponent<RectTransform>().anchorMax = Vector2.one;

            // Anchors stretch the child over the whole parent. The offsets inset it by 25 pixels
            // on each side for equipment slots and by 12 for grid and detail slots.
            if (mainEquip)
            {
                slotImage.GetComponent<RectTransform>().offsetMin = new Vector2(25, 25);
                slotImage.GetComponent<RectTransform>().offsetMax = new Vector2(-25, -25);
            }
            else
            {
                slotImage.GetComponent<RectTransform>().offsetMin = new Vector2(12, 12);
                slotImage.GetComponent<RectTransform>().offsetMax = new Vector2(-12, -12);
            }

            // Each newly created child gets an Image and an Outline.
            slotImage.AddComponent<Image>();
            slotImage.AddComponent<Outline>();
        }
        else
        {
            // Reuses the first child, which is the image made by the creation branch above.
            slotImage = parent.GetChild(0).gameObject;
        }
        // An empty slot gets a fully transparent image, and any count badge is blanked rather than
        // destroyed.
        if (icon == null)
        {
            slotImage.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            if (slotImage.GetComponentInChildren<Text>()) slotImage.GetComponentInChildren<Text>().text = string.Empty;
        }
        else
        {
            // Icons are tinted grey instead of drawn with full color.
            slotImage.GetComponent<Image>().color = Color.grey;
            slotImage.GetComponent<Image>().sprite = icon;

            // A badge is instantiated only when none exists and the stack has more than one item.
            // Later calls reuse it.
            if (slotImage.GetComponentInChildren<Text>())
                slotImage.GetComponentInChildren<Text>().text = string.Empty;
            else if (itU && itU.count > 1) Instantiate(itemSlotCount, slotImage.transform);

            // Stacks of two or more show their count. Other cases blank an existing badge.
            if (itU && itU.count > 1) slotImage.GetComponentInChildren<Text>().text = itU.count.ToString();
            else if (slotImage.GetComponentInChildren<Text>())
                slotImage.GetComponentInChildren<Text>().text = string.Empty;
        }
    }
    #endregion


    /// <summary>
    /// Drops the selected grid item or equipped item. An empty grid index or an unknown code does
    /// nothing.
    /// </summary>
    public void DropItemButton()
    {
        // A grid index at or past the inventory count, for example one left over after removals,
        // is ignored.
        if (selectedIndex >= 0)
        {
            if (character.inventory.Count > selectedIndex)
            {
                Drop(character.inventory[selectedIndex]);
            }
        }
        else
        {
            // The negative codes follow OnEquipDown: -1 Ring, -2 Head, -3 Amulet, -4 Shield, -5
            // Body, -6 Weapon.
            switch (selectedIndex)
            {
                case -1: Drop(character.Ring); break;
                case -2: Drop(character.Head); break;
                case -3: Drop(character.Amulet); break;
                case -4: Drop(character.Shield); break;
                case -5: Drop(character.Body); break;
                case -6: Drop(character.Weapon); break;
                default: break;
            }
        }
    }

    /// <summary>
    /// Sells one unit of the selected grid item, then redraws the grid and refreshes the counters.
    /// </summary>
    public void SellThisButton()
    {
        if (selectedIndex >= 0)
        {
            if (character.inventory.Count > selectedIndex)
            {
                // Trash pays half its Price, and equipment pays a tenth, matching the prices shown
                // on the sell button. Other types add no money.
                if (character.inventory[selectedIndex] is SO_ItemTrash) GM.AddMoney(character.inventory[selectedIndex].Price / 2);
                else if (character.inventory[selectedIndex] is SO_ItemEquip) GM.AddMoney(character.inventory[selectedIndex].Price / 10);

                // A usable loses one unit of its stack and stays listed until the count reaches
                // zero. Every other type is removed at once.
                if (character.inventory[selectedIndex] is SO_ItemUsable) ((SO_ItemUsable)character.inventory[selectedIndex]).count--;
                if (!(character.inventory[selectedIndex] is SO_ItemUsable) || ((SO_ItemUsable)character.inventory[selectedIndex]).count == 0)
                    character.inventory.RemoveAt(selectedIndex);

                // The redraw passes no curItem, so the panel closes after a sale.
                DisplayInventory(character.inventory);

                if (SFX && SellSound) SFX.PlaySFX(SellSound, SFX.transform.position);
            }
        }

        // The counter refresh and the coin animation run even when nothing was sold.
        UpdateStats();
        anim_Coins.SetTrigger("UP");
    }

    /// <summary>
    /// Spawns a pickup for item at the character's position and takes one unit or the whole item
    /// out of the inventory or its equipment slot. It then redraws.
    /// </summary>
    private void Drop(SO_Item item)
    {
        // The pickup is made before any state changes, so it is created from the item as it was.
        var gObj = item.CreateDrop(character.transform.position);
        bool has = false;

        // A stack larger than one loses a unit and keeps its entry (has = true). A single usable
        // is removed from the list.
        if (item is SO_ItemUsable)
        {
            if (((SO_ItemUsable)item).count > 1)
            {
                ((SO_ItemUsable)item).count--;
                has = true;
            }
            else
            {
                character.inventory.Remove(item);
            }

            // Dropping a passive usable removes its effect from the character.
            if (((SO_ItemUsable)item).passive)
            {
                character.RemoveEffect(((SO_ItemUsable)item).effect);
            }
            else
            {
                // Quick-use slots pointing at this usable are cleared only when the whole stack
                // left the inventory.
                for (int i = 0; i < character.usables.Length; i++)
                {
                    if (character.usables[i] == item && !has) character.usables[i] = null;
                }
            }
        }

        // Other grid items are removed here. For an equipped selection, the matching slot is
        // cleared instead.
        if (selectedIndex >= 0)
        {
            if (!(item is SO_ItemUsable))
                character.inventory.Remove(item);
        }
        else
        {
            // Ring and amulet are matched by reference. Head, shield, body and weapon are matched
            // by runtime type, and only the first match is cleared.
            if (item == character.Ring) character.Ring = null;
            else if (item is SO_ItemHead) character.Head = null;
            else if (item == character.Amulet) character.Amulet = null;
            else if (item is SO_ItemShield)
            {
                character.Shield = null;
            }
            else if (item is SO_ItemBody) character.Body = null;
            else if (item is SO_ItemWeapon) character.Weapon = null;
        }

        // Marks the pickup as player-dropped, initialises it with 1, and starts its NotActive
        // coroutine on this component.
        gObj.GetComponent<ItemDrop>().isPlayerDrop = true;
        gObj.GetComponent<ItemDrop>().Init(1);

        StartCoroutine(gObj.GetComponent<ItemDrop>().NotActive());

        // Lets the character restore any default equipment before the slots are redrawn.
        character.EquipCheckDefaults();
        // The panel stays on the item only while part of its stack is left. Otherwise it closes.
        DisplayInventory(character.inventory, has ? item : null);
    }

    /// <summary>
    /// Uses one unit of the selected grid item. It assumes the item is an SO_ItemUsable, which
    /// holds when this is reached through the use button, shown only for non-passive usables.
    /// </summary>
    public void UseItem()
    {
        if (selectedIndex >= 0)
        {
            bool has = false;

            // Applies the item's effect to the character, passing true.
            character.AddEffect(((SO_ItemUsable)character.inventory[selectedIndex]).effect, true);

            if (SFX && ((SO_ItemUsable)character.inventory[selectedIndex]).useSound) SFX.PlaySFX(((SO_ItemUsable)character.inventory[selectedIndex]).useSound, SFX.transform.position);

            // The PlayerPrefs value stored under the item's Name goes down by one only while it is
            // above 1, so this path never takes it below 1.
            if (PlayerPrefs.GetInt(character.inventory[selectedIndex].Name) > 1) PlayerPrefs.SetInt(character.inventory[selectedIndex].Name, PlayerPrefs.GetInt(character.inventory[selectedIndex].Name) - 1);

            ((SO_ItemUsable)character.inventory[selectedIndex]).count--;
            // After the count drops, the first quick-use slot pointing at this now-empty stack is
            // cleared.
            if (character.usables.Length > 0)
                for (int i = 0; i < character.usables.Length; i++)
                {
                    if (character.usables[i] == character.inventory[selectedIndex] && character.usables[i].count == 0)
                    {
                        character.usables[i] = null;
                        break;
                    }
                }

            // An empty stack is removed from the list. selectedIndex is not changed, so it now
            // points at the next item, if any.
            if (((SO_ItemUsable)character.inventory[selectedIndex]).count == 0)
            {
                character.inventory.RemoveAt(selectedIndex);
            }
            else has = true;

            // The panel stays on the item while units remain and closes otherwise.
            DisplayInventory(character.inventory, has ? character.inventory[selectedIndex] : null);

            UpdateStats();
        }
    }

    /// <summary>
    /// Assigns the selected grid usable to quick-use slot index, or clears that slot if it already
    /// holds the item. It then redraws every quick-use slot.
    /// </summary>
    public void SetUsableSlotButton(int index)
    {
        // Clicking the slot that already holds the item takes it out again.
        if (character.usables[index] == character.inventory[selectedIndex])
        {
            character.usables[index] = null;
            usSlots[index].transform.GetChild(1).GetComponent<Image>().color = Color.clear;
            usSlots[index].transform.GetChild(2).GetComponentInChildren<Text>().text = string.Empty;
        }
        else
        {
            // Clears the item from any other slot first, so each usable sits in at most one
            // quick-use slot.
            for (int i = 0; i < usSlots.Length; i++)
            {
                if (i < character.usables.Length && character.usables[i] == character.inventory[selectedIndex])
                    character.usables[i] = null;
            }
            // The cast assumes the selection is an SO_ItemUsable, which holds when the quick-use
            // slots were shown by DisplayItemDetails.
            character.usables[index] = (SO_ItemUsable)character.inventory[selectedIndex];
            usSlots[index].transform.GetChild(1).GetComponent<Image>().sprite = character.inventory[selectedIndex].Icon;
            usSlots[index].transform.GetChild(2).GetComponentInChildren<Text>().text = character.usables[index].count.ToString();
        }

        // The same refresh as in DisplayItemDetails, without changing the highlight.
        for (int i = 0; i < usSlots.Length; i++)
        {
            usSlots[i].gameObject.SetActive(i < character.usablesSize);

            if (usSlots[i].gameObject.activeInHierarchy)
            {
                if (character.usables[i] != null)
                {
                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.white;
                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().sprite = character.usables[i].Icon;
                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = character.usables[i].count.ToString();
                }
                else
                {
                    usSlots[i].transform.GetChild(1).GetComponentInChildren<Image>().color = Color.clear;
                    usSlots[i].transform.GetChild(2).GetComponentInChildren<Text>().text = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Unequips slot through the same path as the unequip button, leaving the current selection as
    /// it was.
    /// </summary>
    public void UnequipItem(EquipmentSlots slot)
    {
        int sI = selectedIndex;

        // Off-hand slots (Shield, Arrows and Book) share code -4, and main-hand slots (Weapon, Bow
        // and Staff) share code -6.
        switch (slot)
        {
            case EquipmentSlots.Ring1: selectedIndex = -1; break;
            case EquipmentSlots.Head: selectedIndex = -2; break;
            case EquipmentSlots.Amulet: selectedIndex = -3; break;
            case EquipmentSlots.Shield:
            case EquipmentSlots.Arrows:
            case EquipmentSlots.Book: selectedIndex = -4; break;
            case EquipmentSlots.Body: selectedIndex = -5; break;
            case EquipmentSlots.Weapon:
            case EquipmentSlots.Bow:
            case EquipmentSlots.Staff: selectedIndex = -6; break;
            default: break;
        }
        // With a negative selectedIndex, EquipThisItemButton returns the item to the inventory
        // when there is room and drops it when the inventory is full.
        EquipThisItemButton();

        // Restores the selection that was saved before the call.
        selectedIndex = sI;
    }

    /// <summary>
    /// Adds a copy of item to the inventory, equips it through the button path, and restores the
    /// previous selection.
    /// </summary>
    public void EquipItem(SO_ItemEquip item)
    {
        int sI = selectedIndex;
        // Finds the character through the scene's PlayerController when it hasn't been set yet.
        if (character == null) character = FindObjectOfType<PlayerController>().GetComponent<Character>();
        // The copy made by ItemCopy is the one that gets equipped, and it is appended at the end
        // of the list.
        character.inventory.Add(character.ItemCopy(item));
        // Selects the new last entry, so EquipThisItemButton acts on it.
        selectedIndex = character.inventory.Count - 1;
        print(selectedIndex);
        EquipThisItemButton();
        // When Init never ran (GM is still null), the character is cleared again, so the next
        // DisplayInventory runs Init and finds everything.
        if (GM == null) character = null;

        selectedIndex = sI;
    }

    /// <summary>
    /// Equips the selected grid item, or unequips the equipped item when the selection is -1 to -6.
    /// It then checks defaults and redraws.
    /// </summary>
    public void EquipThisItemButton()
    {
        // Character.EquipItem receives the new item before any slot or list changes.
        if (selectedIndex >= 0)
        {
            character.EquipItem((SO_ItemEquip)character.inventory[selectedIndex]);

            // When a slot is occupied, the old item takes the new item's position in the
            // inventory, so the count stays the same. Otherwise the new item's entry is removed.
            // Each equipped item is added to equiped.
            switch (((SO_ItemEquip)character.inventory[selectedIndex]).EquipSlot)
            {
                case EquipmentSlots.Head:
                    if (character.Head)
                    {
                        // For example, with helmet A worn and helmet B at index 3, B becomes Head
                        // and A ends up at index 3.
                        var k = character.Head;
                        character.Head = (SO_ItemHead)character.inventory[selectedIndex];
                        character.equiped.Add((SO_ItemEquip)character.inventory[selectedIndex]);
                        character.inventory[selectedIndex] = k;
                    }
                    else
                    {
                        character.Head = (SO_ItemHead)character.inventory[selectedIndex];
                        character.equiped.Add((SO_ItemEquip)character.inventory[selectedIndex]);
                        character.inventory.RemoveAt(selectedIndex);
                    }
                    break;
                case EquipmentSlots.Weapon:
                    // With a weapon already in the main hand, a berserker puts the new weapon in
                    // the off hand. Other classes swap it with the held weapon.
                    if (character.Weapon)
                    {
                        if (character.charClass == CharacterClasses.BERSERKER)
                        {
                            print("Если Берсерк пытается взять оружие, когда в правой руке уже есть одно");
                            // ShieldTemp is an SO_ItemShield made at runtime, created once and
                            // marked with the Arrows slot. It stands in the off hand for a second
                            // weapon, while ShieldWeapon keeps the real weapon.
                            if (!character.ShieldTemp)
                            {
                                character.ShieldTemp = ScriptableObject.CreateInstance<SO_ItemShield>();
                                character.ShieldTemp.EquipSlot = EquipmentSlots.Arrows;
                            }
                            if (character.Shield)
                            {
                                var k = character.Shield == character.ShieldTemp ? character.ShieldWeapon : (SO_ItemEquip)character.Shield;
                                character.ShieldWeapon = (SO_ItemWeapon)character.inventory[selectedIndex];
                                character.ShieldTemp.Init((SO_ItemWeapon)character.inventory[selectedIndex]);
                                character.Shield = character.ShieldTemp;
                                character.equiped.Add((SO_ItemEquip)character.inventory[selectedIndex]);
                                character.inventory[selectedIndex] = k;
                                print("...и вторая рука занята, то оно заменяется");
                            }
                            else
                            {
                                character.ShieldTemp.Init((SO_ItemWeapon)character.inventory[selectedIndex]);
                                character.ShieldWeapon = (SO_ItemWeapon)character.inventory[selectedIndex];
                                character.Shield = character.ShieldTemp;
                                character.equiped.Add(character.ShieldTemp);
                                character.inventory.RemoveAt(selectedIndex);
                                print("...вторая рука свободна, и создается клон этого оружия с половиной урона");
                            }
                            // Both hands are passed to Character.EquipItem again after the change.
                            character.EquipItem(character.Weapon);
                            character.EquipItem(character.ShieldTemp);
                        }
                        else
                        {
                            print("...основная рука свободная и оружие берется как обычно");
                            // The old weapon takes the new weapon's position in the inventory.
                            var k = character.Weapon;
                            character.Weapon = (SO_ItemWeapon)character.inventory[selectedIndex];
                            character.equiped.Add((SO_ItemEquip)character.inventory[selectedIndex]);
                            character.inventory[selectedIndex] = k;
                        }
                    }
                    else
                    {
                        // With an empty main hand, any class simply equips the weapon.
                        character.Weapon = (SO_ItemWeapon)character.inventory[selectedIndex];
                        character.equiped.Add((SO_ItemEquip)character.inventory[selectedIndex]);
                        character.inventory.RemoveAt(selectedIndex);
                    }
                    break;
                case EquipmentSlots.Body:
                    if (character.Body)
                    {
                        var k = character.Body;
                        character.Body = (SO_ItemBody)character.inventory[selectedIndex];
                        character.equiped.Add((SO_ItemEquip)character.inventory[selectedIndex]);
                        character.inventory[selectedIndex] = k;
                    }
                    else
                    {
                        character.Body = (SO_ItemBody)character.inventory[selectedIndex];
                        character.equiped.Add((SO_ItemEquip)character.inventory[selectedIndex]);
                        character.inventory.RemoveAt(selectedIndex);
                    }
                    break;
                // Shields, arrows and books share the Shield slot and swap the same way as
                // helmets.
                case EquipmentSlots.Shield:
                case EquipmentSlots.Arrows:
                case EquipmentSlots.Book:
                    if (character.Shield)
                    {
                        var k = character.Shield;
                        character.Shield = (SO_ItemShield)character.inventory[selectedIndex];
                        character.equiped.Add((SO_ItemEquip)character.inventory[selectedIndex]);
                        character.inventory[selectedIndex] = k;
                    }
                    else
                    {
                        character.Shield = (SO_ItemShield)character.inventory[selectedIndex];
                        character.equiped.Add((SO_ItemEquip)character.inventory[selectedIndex]);
                        character.inventory.RemoveAt(selectedIndex);
                    }
                    break;
            }
        }
        else
        {
            // Unequipping needs a free inventory position (count below capacity). Without one,
            // Drop spawns the item on the ground and clears the slot.
            switch (selectedIndex)
            {
                case -1:
                    // The inventory gets an ItemCopy of the worn item, which is then removed from
                    // equiped and its slot is cleared.
                    if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                    {
                        character.inventory.Add(character.ItemCopy(character.Ring));
                        character.equiped.Remove(character.Ring);
                        character.Ring = null;
                    }
                    else Drop(character.Ring);
                    break;
                case -2:
                    if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                    {
                        character.inventory.Add(character.ItemCopy(character.Head));
                        character.equiped.Remove(character.Head);
                        character.Head = null;
                    }
                    else Drop(character.Head);
                    break;
                case -3:
                    if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                    {
                        character.inventory.Add(character.ItemCopy(character.Amulet));
                        character.equiped.Remove(character.Amulet);
                        character.Amulet = null;
                    }
                    else Drop(character.Amulet);
                    break;
                case -4:
                    if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                    {
                        if (character.charClass == CharacterClasses.BERSERKER)
                        {
                            character.inventory.Add(character.ItemCopy(character.Shield == character.ShieldTemp ? character.ShieldWeapon : (SO_ItemEquip)character.Shield));
                            character.equiped.Remove(character.Shield);
                            character.ShieldWeapon = null;
                            character.Shield = null;
                        }
                        else
                        {
                            character.inventory.Add(character.ItemCopy(character.Shield));
                            character.equiped.Remove(character.Shield);
                            character.Shield = null;
                        }
                    }
                    else Drop(character.Shield);
                    break;
                case -5:
                    if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                    {
                        character.inventory.Add(character.ItemCopy(character.Body));
                        character.equiped.Remove(character.Body);
                        character.Body = null;
                    }
                    else Drop(character.Body);
                    break;
                case -6:
                    if (character.inventory.Count < (int)character.invSize + character.inv_mod)
                    {
                        character.inventory.Add(character.ItemCopy(character.Weapon));
                        character.equiped.Remove(character.Weapon);
                        character.Weapon = null;
                    }
                    else Drop(character.Weapon);
                    break;
                default: break;
            }
            // Character.EquipItem is called with null after any unequip.
            character.EquipItem(null);
        }

        // Runs after both the equip and unequip paths, before the redraw.
        character.EquipCheckDefaults();

        // The panel closes after equipping or unequipping.
        DisplayInventory(character.inventory);
    }

    /// <summary>
    /// Returns every inventory entry whose Name matches the selected item, including the selection
    /// itself.
    /// </summary>
    List<SO_Item> GetItemsALL()
    {
        SO_Item curItem = null;
        if (selectedIndex >= 0)
        {
            if (character.inventory.Count > selectedIndex)
            {
                curItem = character.inventory[selectedIndex];
            }
        }
        else
        {
            // Uses the same selection decoding as GetItem.
            switch (selectedIndex)
            {
                case -1: curItem = character.Ring; break;
                case -2: curItem = character.Head; break;
                case -3: curItem = character.Amulet; break;
                case -4: curItem = character.Shield; break;
                case -5: curItem = character.Body; break;
                case -6: curItem = character.Weapon; break;
                default: break;
            }
        }

        // Matching is by Name, so separate copies of one item count as duplicates.
        var l = new List<SO_Item>();
        foreach (SO_Item itC in character.inventory)
            if (itC.Name == curItem.Name) l.Add(itC);

        return l;
    }

    /// <summary>
    /// Decodes selectedIndex into the selected inventory entry or equipped item. It returns null
    /// for an out-of-range index or an unknown code.
    /// </summary>
    SO_Item GetItem()
    {
        SO_Item curItem = null;
        if (selectedIndex >= 0)
        {
            if (character.inventory.Count > selectedIndex)
            {
                curItem = character.inventory[selectedIndex];
            }
        }
        else
        {
            switch (selectedIndex)
            {
                case -1: curItem = character.Ring; break;
                case -2: curItem = character.Head; break;
                case -3: curItem = character.Amulet; break;
                case -4: curItem = character.Shield; break;
                case -5: curItem = character.Body; break;
                case -6: curItem = character.Weapon; break;
                default: break;
            }
        }
        return curItem;
    }

    /// <summary>
    /// Opens the destroy confirmation for the selected item and shows the reward range that
    /// DestroyThis draws from.
    /// </summary>
    public void DestroyWarningButton()
    {
        DestroyWarning.SetActive(true);
        // Tells DestroyWarningConfirm to destroy only the selection.
        destroyAll = false;
        var gI = GetItem();
        // Equipment rewards use a fifth of Price, and other items use the full Price, each between
        // 5% and 30%. For example, equipment priced 1000 shows 10 to 60, and trash priced 100
        // shows 5 to 30.
        if (gI is SO_ItemEquip)
            DestroyWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy1") + " " + ((int)(gI.Price / 5 * 0.05f)).ToString() + " " + LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy2") + " " + ((int)(gI.Price / 5 * 0.3f)).ToString() + " " + LanguageManager.Instance.GetTextValue("ui_coins");
        else DestroyWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy1") + " " + ((int)(gI.Price * 0.05f)).ToString() + " " + LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy2") + " " + ((int)(gI.Price * 0.3f)).ToString() + " " + LanguageManager.Instance.GetTextValue("ui_coins");

    }

    /// <summary>
    /// Opens the confirmation for destroying every entry with the selected item's Name and shows
    /// the summed reward range.
    /// </summary>
    public void DestroyALL_WarningButton()
    {
        DestroyWarning.SetActive(true);
        // Tells DestroyWarningConfirm to destroy the whole group.
        destroyAll = true;
        var l = GetItemsALL();

        float t5 = 0;
        float t30 = 0;
        // The type of the first match picks the formula for the whole group, since all of them
        // share a Name. For example, three items priced 100 that are not equipment give 15 to 90.
        if (l[0] is SO_ItemEquip)
        {
            foreach (SO_Item i in l)
            {
                t5 += i.Price / 5 * 0.05f;
                t30 += i.Price / 5 * 0.3f;
            }
        }
        else
        {
            foreach (SO_Item i in l)
            {
                t5 += i.Price * 0.05f;
                t30 += i.Price * 0.3f;
            }
        }

        // The totals are truncated once after summing, so they can be higher than the sum of each
        // item's truncated single range.
        DestroyWarning.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy1ALL") + " " + ((int)t5).ToString() + " " + LanguageManager.Instance.GetTextValue("ui_doYouWantDestroy2ALL") + " " + ((int)t30).ToString() + " "
            + LanguageManager.Instance.GetTextValue("ui_coins");
    }

    /// <summary>
    /// Destroys the item or group named in the open confirmation, pays the rewards, then redraws.
    /// The redraw also closes the dialog.
    /// </summary>
    public void DestroyWarningConfirm()
    {
        // For a group, each item's index is looked up again just before removal, because each
        // RemoveAt shifts the entries after it.
        if (destroyAll)
        {
            var l = GetItemsALL();
            foreach (SO_Item i in l)
            {
                DestroyThis(i, character.inventory.IndexOf(i));
            }
        }
        else
        {
            var gI = GetItem();
            // A single destroy uses selectedIndex directly, so a negative code clears an equipment
            // slot.
            DestroyThis(gI, selectedIndex);
        }
        // Lets the character restore default equipment if a worn item was destroyed.
        character.EquipCheckDefaults();
        DisplayInventory(character.inventory);

        if (SFX && SellSound) SFX.PlaySFX(SellSound, SFX.transform.position);
    }

    /// <summary>
    /// Pays a random reward for item and removes it from inventory position index, or clears the
    /// equipment slot named by a negative code.
    /// </summary>
    void DestroyThis(SO_Item item, int index)
    {
        // Random.Range with floats can return either end of the range, and the int cast truncates
        // it. Equipment priced 1000 pays 10 to 60.
        if (item is SO_ItemEquip) GM.AddMoney((int)UnityEngine.Random.Range(item.Price / 5 * 0.05f, item.Price / 5 * 0.3f));
        else GM.AddMoney((int)UnityEngine.Random.Range(item.Price * 0.05f, item.Price * 0.3f));

        // An index at or past the inventory count removes nothing, though the reward has already
        // been paid.
        if (index >= 0)
        {
            if (character.inventory.Count > index)
            {
                character.inventory.RemoveAt(index);
            }
        }
        else
        {
            switch (index)
            {
                case -1: character.Ring = null; break;
                case -2: character.Head = null; break;
                case -3: character.Amulet = null; break;
                case -4:
                    // A berserker's off-hand weapon record is cleared along with the Shield slot.
                    if (character.charClass == CharacterClasses.BERSERKER)
                        if (character.Shield != null) character.ShieldWeapon = null;

                    character.Shield = null;
                    break;
                case -5: character.Body = null; break;
                case -6: character.Weapon = null; break;
                default: break;
            }
        }

        // Refreshes the counters and plays the coin animation once per destroyed item, so a group
        // destroy triggers them once per entry.
        UpdateStats();
        anim_Coins.SetTrigger("UP");
    }

    /// <summary>
    /// Cancelling only redraws, and the redraw hides the confirmation.
    /// </summary>
    public void DestroyWarningCancel()
    {
        DisplayInventory(character.inventory);
    }
}
