/*
 * Character is a Creature subclass that adds equipment-based stats, an inventory with stackable
 * usables, experience and levelling, and sprite swaps for worn gear. Awake reads PlayerPrefs for
 * inventory size, pocket count, level and building bonuses. Start then runs Init, restores stored
 * items through LoadItems when FullHP is set, and fills empty slots with default sprites.
 * PlayerPrefs keyed by item Name hold counts for consumables, and values above 100 mark worn
 * equipment. AddXP queues experience in xp_mod, which XPCoroutine drains into xp_cur over about 30
 * frames, levelling up each time xp_cur passes xp_max.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class Character : Creature
{
	[Header ("Body")]
	public SpriteRenderer HeadSprite;
	public SpriteRenderer BodySprite;
	public SpriteRenderer HandsSprite;
	public SpriteRenderer RightHandSprite;
	public SpriteRenderer LeftHandSprite;
	public Sprite HeadDefault;
	public Sprite BodyDefault;
	public Sprite HandsDefault;
	public Sprite RightHandDefault;
	public Sprite LeftHandDefault;

	[Header ("Inventory")]
	public List<SO_Item> inventory = new List<SO_Item>();
	public List<SO_ItemEquip> equiped = new List<SO_ItemEquip>();
	public SO_ItemHead Head;
	public SO_ItemBody Body;
	public SO_ItemShield Shield;
	public SO_ItemShield ShieldTemp;
	public SO_ItemWeapon Weapon,
	ShieldWeapon;
	public SO_ItemRing Ring;
	public SO_ItemAmulet Amulet;
	public SO_ItemUsable[] usables;
	/// <summary>
	/// Cast to int in AddItem and AddRecipe, this enum value is the base number of inventory
	/// entries; Awake sets it from bld_boat.
	/// </summary>
	public InventorySize invSize;
	/// <summary>
	/// Length of the usables quick-slot array, taken from bld_pockets; with zero, AddItem never
	/// places an item in a slot.
	/// </summary>
	public int usablesSize;
	/// <summary>
	/// Added to (int)invSize to give the full inventory capacity.
	/// </summary>
	public int inv_mod;
	public ItemsDataBase ItemsDB;

	[Header ("Character")]
	public CharacterClasses charClass;
	public WeaponTypes weaponType;
	bool PC;//player character bool
	/// <summary>
	/// Progress toward the next level; UpdateXPmax carries any overflow into the new level.
	/// </summary>
	public float xp_cur;
	const float xp_max_normal = 150f;
	/// <summary>
	/// Recomputed by UpdateXPmax as 150 + 50 * lvl, so level 4 needs 350.
	/// </summary>
	public float xp_max = xp_max_normal;
	/// <summary>
	/// Experience granted but not yet moved into xp_cur by XPCoroutine.
	/// </summary>
	float xp_mod = 0f;
	int xp_dailyBonus;
	public float defaultMP;
	public string helpID;
	private float criticalChance = 1f;

	CameraController CC;

	/// <summary>
	/// Kept so AddXP can stop a running drain before starting a new one.
	/// </summary>
	Coroutine xpRoutine;

	public bool ImEffects = true;

	public float CriticalChance
	{
		get
		{
			return criticalChance + (Weapon ? Weapon.CriticalChance : 0);
		}
	}

	public float AttackSpeed
	{
		get
		{
			// A weapon with SpeedAttack 3 gives 1 + 3/3 = 2; with no weapon the speed is 1.
			return 1f + (Weapon ? Weapon.SpeedAttack / 3f : 0);
		}
	}

	public override float Damage
	{
		get
		{
			// damageMod is a fraction, so attackDamage 50 with damageMod 0.2 gives 60.
			return attackDamage * (1 + damageMod);
		}
	}

	public float WeaponDamage
	{
		get
		{
			// Only archers and berserkers add the shield's Armor to weapon damage: weapon 10 and
			// shield armor 4 give 14 for an archer and 10 for a warrior.
			return (Weapon ? Weapon.Damage : 0) + (charClass == CharacterClasses.ARCHER || charClass == CharacterClasses.BERSERKER ? Shield ? Shield.Armor : 0 : 0);
		}
	}

	public float BlockDefence
	{
		get
		{
			// With no shield equipped, blocking uses a fixed 0.7.
			return Shield ? Shield.DamageDefence : 0.7f;
		}
	}

	public float ArmorDefence
	{
		get
		{
			// Level, armorMod and the Armor of head, body and shield are summed, so lvl 5 with
			// body armor 3 and nothing else gives 8 plus armorMod.
			return lvl + armorMod + (Body ? Body.Armor : 0) + (Shield ? Shield.Armor : 0) + (Head ? Head.Armor : 0);
		}
	}

	public float FOV_normal
	{
		get
		{
			// With no camera controller, no helmet and no torch, this gives 4; a torch adds 0.5.
			return (CC ? CC.zoomMod : 0) + (Head ? Head.FOW_main : 4) + (PC ? 1 : 0) + (torch ? 0.5f : 0); ///total FOV for a character based on equipped items and PC variable (which is always false)
		}
	}

	public float FOV_mod
	{
		get
		{
			return (CC ? CC.zoomMod : 0) + (Head ? Head.FOW_mod : 5) + (PC ? 1 : 0) + (torch ? 0.5f : 0); ///total FOV_mod value (for scrolls) for a character based on equipped items and PC variable (which is always false)
		}
	}

	void Awake()
	{
		///invSize is based on the bld_boat level
		PC = false;
		// A missing bld_boat key reads as 0 and falls to the default small size.
		switch (PlayerPrefs.GetInt("bld_boat"))
		{
			case 1:
				invSize = InventorySize.middle;
				break;
			case 2:
				invSize = InventorySize.large;
				break;
			case 3:
				invSize = InventorySize.veryLarge;
				break;
			case 4:
				invSize = InventorySize.giant;
				break;
			default:
				invSize = InventorySize.small;
				break;
		}
		xp_dailyBonus = PlayerPrefs.GetInt("dailyXP");
		usablesSize = PlayerPrefs.GetInt("bld_pockets");
		usables = new SO_ItemUsable[usablesSize];
		// The level is stored per class under "curPoints" plus the class's integer value, and is 0
		// if never saved.
		lvl = PlayerPrefs.GetInt("curPoints" + (int)charClass, 0);
		// Runs after lvl is loaded so xp_max matches it; an xp_cur not above xp_max is reset to 0
		// here.
		UpdateXPmax();
		// Each building level adds 3 percent: bld_hsptl 5 turns 100 HP into 115.
		HP_max = HP_max * (1 + 0.03f * PlayerPrefs.GetInt("bld_hsptl"));
		ST_max = ST_max * (1 + 0.03f * PlayerPrefs.GetInt("bld_crit"));
		attackDamage = attackDamage * (1 + 0.03f * PlayerPrefs.GetInt("bld_fght"));
		// Each PlayerPrefs flag is written only in a successful callback, so a failed report is
		// tried again on the next Awake.
		if (Social.localUser.authenticated)
		{
			if (HP_max >= 200 && !PlayerPrefs.HasKey("iron1"))
			{
				Social.ReportProgress("ACHIEVEMENT_ID_IRON1", 100.0, delegate(bool success) {
					if (success)
					{
						PlayerPrefs.SetInt("iron1", 1);
					}
				});
			}
			if (ST_max >= 200 && !PlayerPrefs.HasKey("iron2"))
			{
				Social.ReportProgress("ACHIEVEMENT_ID_IRON2", 100.0, delegate(bool success) {
					if (success)
					{
						PlayerPrefs.SetInt("iron2", 1);
					}
				});
			}
			if (attackDamage >= 200 && !PlayerPrefs.HasKey("iron3"))
			{
				Social.ReportProgress("ACHIEVEMENT_ID_IRON3", 100.0, delegate(bool success) {
					if (success)
					{
						PlayerPrefs.SetInt("iron3", 1);
					}
				});
			}
		}
	}

	void Start()
	{
		Init();
		// Captured after Awake has scaled ST_max, so it includes the bld_crit bonus.
		defaultMP = ST_max;
		if (FullHP)
		{
			LoadItems();
		}
		// Runs after LoadItems so only slots left without an equipped sprite fall back to
		// defaults.
		EquipCheckDefaults();
		// The interstitial is cached only when the Ultimate key is 0 and an AdManager exists.
		if (PlayerPrefs.GetInt("Ultimate") == 0 && FindObjectOfType<AdManager>())
		{
			FindObjectOfType<AdManager>().CacheInterstitial();
		}
		// Until this runs, CC is unset and the FOV properties add no zoomMod.
		CC = FindObjectOfType<CameraController>();
	}

	void LoadItems()
	{
		int count = 0;
		// The item database is a component on the ItemsDB prefab under Resources.
		ItemsDB = (Resources.Load("ItemsDB") as GameObject).GetComponent<ItemsDataBase>();
		foreach (SO_Item item in ItemsDB.usableItems) ///load items from PlayerPrefs according to the stored count
		{
			count = PlayerPrefs.GetInt(item.Name);
			// A stored count n adds n - 1 copies without popups: 3 gives two AddItem calls, and 0
			// or 1 gives none.
			for (; count > 1; count--)
			{
				AddItem(item, null, false);
			}
		}
		foreach (SO_Item item in ItemsDB.passiveItems) ///same for passive items
		{
			count = PlayerPrefs.GetInt(item.Name);
			// A passive item with a stored value above 1 is added or applied once, and its stored
			// value is then reset to 1.
			if (count > 1)
			{
				if (!((SO_ItemUsable)item).destroyOnUsePassive)
				{
					AddItem(item, null, false);
				}
				else
				{
					AddEffect(((SO_ItemUsable)item).effect, false);
				}
				count--;
				PlayerPrefs.SetInt(item.Name, 1);
			}
		}
		foreach (SO_ItemHead item in ItemsDB.equipmentHead) ///equipment with a stored value above 100 is equipped
		{
			// The stored value is lowered by one, so 101 becomes 100 and no longer counts as
			// equipped. If several items exceed 100, each is drawn in turn and the last one keeps
			// the slot field.
			if (PlayerPrefs.GetInt(item.Name) > 100)
			{
				Head = item;
				PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
				EquipItem(item);
			}
		}
		foreach (SO_ItemBody item in ItemsDB.equipmentBody)
		{
			if (PlayerPrefs.GetInt(item.Name) > 100)
			{
				Body = item;
				PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
				EquipItem(item);
			}
		}
		// Weapon and second-slot lists are chosen per class; berserkers load a weapon only.
		if (charClass == CharacterClasses.WARRIOR)
		{
			foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_WARRIOR)
			{
				if (PlayerPrefs.GetInt(item.Name) > 100)
				{
					Weapon = item;
					PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
					EquipItem(item);
				}
			}
			foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_WARRIOR)
			{
				if (PlayerPrefs.GetInt(item.Name) > 100)
				{
					Shield = item;
					PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
					EquipItem(item);
				}
			}
		}
		else if (charClass == CharacterClasses.ARCHER)
		{
			foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_ARCHER)
			{
				if (PlayerPrefs.GetInt(item.Name) > 100)
				{
					Weapon = item;
					PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
					EquipItem(item);
				}
			}
			foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_ARCHER)
			{
				if (PlayerPrefs.GetInt(item.Name) > 100)
				{
					Shield = item;
					PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
					EquipItem(item);
				}
			}
		}
		else if (charClass == CharacterClasses.WIZARD)
		{
			foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_WIZARD)
			{
				if (PlayerPrefs.GetInt(item.Name) > 100)
				{
					Weapon = item;
					PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
					EquipItem(item);
				}
			}
			foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_WIZARD)
			{
				if (PlayerPrefs.GetInt(item.Name) > 100)
				{
					Shield = item;
					PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
					EquipItem(item);
				}
			}
		}
		else if (charClass == CharacterClasses.HUNTER)
		{
			foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_HUNTER)
			{
				if (PlayerPrefs.GetInt(item.Name) > 100)
				{
					Weapon = item;
					PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
					EquipItem(item);
				}
			}
			foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_HUNTER)
			{
				if (PlayerPrefs.GetInt(item.Name) > 100)
				{
					Shield = item;
					PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
					EquipItem(item);
				}
			}
		}
		else if (charClass == CharacterClasses.BERSERKER)
		{
			foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_BERSERKER)
			{
				if (PlayerPrefs.GetInt(item.Name) > 100)
				{
					Weapon = item;
					PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
					EquipItem(item);
				}
			}
		}
		else if (charClass == CharacterClasses.NECROM)
		{
			foreach (SO_ItemWeapon item in ItemsDB.equipmentWeapon_NECROMANCER)
			{
				if (PlayerPrefs.GetInt(item.Name) > 100)
				{
					Weapon = item;
					PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
					EquipItem(item);
				}
			}
			foreach (SO_ItemShield item in ItemsDB.equipmentSecondWeapon_NECROMANCER)
			{
				if (PlayerPrefs.GetInt(item.Name) > 100)
				{
					Shield = item;
					PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
					EquipItem(item);
				}
			}
		}
	}

	public bool InventoryContainsItem(SO_Item item)
	{
		if (inventory != null && inventory.Count > 0 && item != null)
		{
			foreach (SO_Item i in inventory)
			{
				// Matching is by Name rather than reference, because AddItem stores copies.
				if (item.Name == i.Name)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void UseItemCharacter(SO_ItemUsable item)
	{
		// Only acts on items still in ItemsDB.items; the stored count is lowered but never below
		// 1.
		if (ItemsDB.items.Contains(item)) ///lower the stored count of the item and remove it from the database list
		{
			if (PlayerPrefs.GetInt(item.Name) > 1)
			{
				PlayerPrefs.SetInt(item.Name, PlayerPrefs.GetInt(item.Name) - 1);
			}
			ItemsDB.items.Remove(item);
		}
	}

	void UpdateXPmax()
	{
		// The old xp_max is subtracted before it is recomputed: xp_cur 370 against 350 leaves 20
		// toward the next level.
		xp_cur = xp_cur > xp_max ? xp_cur - xp_max : 0f;
		xp_max = xp_max_normal + 50 * lvl;
	}

	public void AddHP(float value)
	{
		// Heal particles appear just behind the character and are destroyed after one second; a
		// PlayerController component is required.
		Destroy(Instantiate(GetComponent<PlayerController>().healParticles,
				transform.position - transform.forward, Quaternion.identity), 1f);
		base.AddHP(value);
		if (SFX && WizHealSound)
		{
			SFX.PlaySFX(WizHealSound, SFX.transform.position);
		}
	}

	public void AddXP(int value)
	{
		// Zero or negative amounts are ignored, with no popup or coroutine.
		if (value <= 0)
		{
			return;
		}
		// xpMod is a percentage: 50 XP with xpMod 20 becomes 60, and the cast truncates fractions.
		value = (int)(value * (1 + xpMod / 100f));
		Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + value + "XP", Color.yellow, 2);
		xp_mod += value;
		// Restarting the drain recomputes its step from the whole pending total.
		if (xpRoutine != null)
		{
			StopCoroutine(xpRoutine);
		}
		xpRoutine = StartCoroutine(XPCoroutine());
	}

	int XP_Bonus(int i)
	{
		switch (i)
		{
			case 2:
				return 120;
			case 3:
				return 150;
			case 4:
				return 170;
			case 5:
				return 200;
		}
		return 100;
	}

	IEnumerator XPCoroutine()
	{
		// The step is one thirtieth of the pending total, so 90 XP drains at 3 per frame.
		float step = xp_mod / 30;
		while (xp_mod > 0)
		{
			xp_cur += step;
			xp_mod -= step;
			if (xp_mod < 0)
			{
				xp_mod = 0;
			}
			// At most one level is gained per frame, so a large gain crosses several levels over
			// successive frames.
			if (xp_cur > xp_max)
			{
				if (LevelUpSFX)
				{
					SFX.PlaySFX(LevelUpSFX, SFX.transform.position);
				}
				lvl++;
				if (Social.localUser.authenticated)
				{
					if (lvl >= 50 && !PlayerPrefs.HasKey("achievement_devourer_of_hearts"))
					{
						Social.ReportProgress("ACHIEVEMENT_ID_LEVEL50", 100.0, delegate(bool success) {
							if (success)
								PlayerPrefs.SetInt("achievement_devourer_of_hearts", 1);
						});
					}
					if (lvl >= 100 && !PlayerPrefs.HasKey("achievement_devourer_of_souls"))
					{
						Social.ReportProgress("ACHIEVEMENT_ID_LEVEL100", 100.0, delegate(bool success) {
							if (success)
								PlayerPrefs.SetInt("achievement_devourer_of_souls", 1);
						});
					}
					if (lvl >= 200 && !PlayerPrefs.HasKey("achievement_devourer_of_worlds"))
					{
						Social.ReportProgress("ACHIEVEMENT_ID_LEVEL200", 100.0, delegate(bool success) {
							if (success)
								PlayerPrefs.SetInt("achievement_devourer_of_worlds", 1);
						});
					}
				}
				Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("LEVEL_UP"), Color.yellow, UnityEngine.Random.Range(2.0f, 3.0f));
				UpdateXPmax();
				// Counts level-ups in PlayerPrefs across sessions.
				PlayerPrefs.SetInt("LvlUp", PlayerPrefs.GetInt("LvlUp") + 1);
			}
			yield return null;
		}
	}

	public void AddItem(SO_Item item, AudioClip SFX_OnGet = null, bool showPoput = true) ///adds items to Inventory List
	{
		bool canAdd = false;
		// An item can stack onto a non-passive usable of the same name whose count is below 3 +
		// bld_stacks, so bld_stacks 2 allows stacks of 5. Stacking is allowed even when the
		// inventory is full.
		if (item is SO_ItemUsable && inventory.Count > 0)
		{
			foreach (SO_Item i in inventory)
			{
				if (i is SO_ItemUsable && i.Name == item.Name && !((SO_ItemUsable)item).passive && ((SO_ItemUsable)i).count < 3 + PlayerPrefs.GetInt("bld_stacks"))
				{
					canAdd = true;
					break;
				}
			}
		}
		// A null item does nothing, because the stack check above only reads Name for usable
		// items.
		if (item != null)
		{
			if (inventory.Count < (int)invSize + inv_mod || canAdd)
			{
				///for simple things like potions, we increase their count value
				if (!GM)
				{
					GM = FindObjectOfType<GameManager>();
				}
				if (!PIM)
				{
					PIM = GM.GetComponent<PlayerInputManager>();
				}
				// The copy means stack counts change on a per-character instance, not on the
				// database asset.
				item = ItemCopy(item);
				if (SFX && SFX_OnGet)
				{
					SFX.PlaySFX(SFX_OnGet, transform.position);
				}
				if (item is SO_ItemEquip)
				{
					if (showPoput)
					{
						Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("item_" + item.Name), Color.white, 2.0f);
					}
					// Flags that a new piece of equipment was received.
					PlayerPrefs.SetInt("NewItem", 1);
				}
				else //SO_Item is not equipable...
				{
					if (showPoput)
					{
						if (!string.IsNullOrEmpty(item.TitleEN))
						{
							// A lang value of 0 selects TitleEN; any other value selects TitleRU.
							Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), PlayerPrefs.GetInt("lang") == 0 ? item.TitleEN : item.TitleRU, Color.white, 2.0f);
						}
						else
						{
							Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("trash_" + item.Name), Color.white, 2.0f);
						}
					}
					if (item is SO_ItemUsable && ((SO_ItemUsable)item).passive)
					{
						AddEffect(((SO_ItemUsable)item).effect, showPoput);
						// A passive item that is destroyed on use only applies its effect and is
						// never stored.
						if (((SO_ItemUsable)item).destroyOnUsePassive)
						{
							return;
						}
					}
				}
				if (item is SO_ItemUsable && inventory.Count > 0)
				{
					foreach (SO_Item i in inventory)
					{
						// The first matching stack has its count raised and the method returns
						// without adding a new entry.
						if (i is SO_ItemUsable && i.Name == item.Name && !((SO_ItemUsable)item).passive && ((SO_ItemUsable)i).count < 3 + PlayerPrefs.GetInt("bld_stacks"))
						{
							((SO_ItemUsable)i).count++;
							PIM.UpdateSlots();
							return;
						}
					}
				}
				if (item)
				{
					inventory.Add(item);
				}
				// A non-passive usable also goes into the first empty quick slot; if none is free
				// it stays only in the inventory.
				for (int i = 0; i < usables.Length; i++)
				{
					if (usables[i] == null && item is SO_ItemUsable && !((SO_ItemUsable)item).passive)
					{
						usables[i] = (SO_ItemUsable)item;
						PIM.UpdateSlots();
						return;
					}
				}
			}
		}
	}

	public SO_Item ItemCopy(SO_Item item)
	{
		if (item is SO_ItemUsable)
		{
			// The usable check comes first, and types not listed are returned unchanged.
			item = SO_ItemUsable.Copy((SO_ItemUsable)item, null);
		}
		else if (item is SO_ItemBody)
		{
			item = SO_ItemBody.Copy((SO_ItemBody)item, null);
		}
		else if (item is SO_ItemHead)
		{
			item = SO_ItemHead.Copy((SO_ItemHead)item, null);
		}
		else if (item is SO_ItemWeapon)
		{
			item = SO_ItemWeapon.Copy((SO_ItemWeapon)item, null);
		}
		else if (item is SO_ItemShield)
		{
			item = SO_ItemShield.Copy((SO_ItemShield)item, null);
		}
		else if (item is SO_ItemTrash)
		{
			item = SO_ItemTrash.Copy((SO_ItemTrash)item, null);
		}
		return item;
	}

	public void AddRecipe(SO_Item item, AudioClip SFX_OnGet = null)
	{
		// Recipes are never added to the inventory; free capacity only decides whether the sound,
		// popup and passive effect happen.
		if (inventory.Count < (int)invSize + inv_mod)
		{
			if (SFX && SFX_OnGet)
			{
				SFX.PlaySFX(SFX_OnGet, transform.position);
			}
			if (!(item is SO_ItemEquip))
			{
				if (!string.IsNullOrEmpty(item.TitleEN))
				{
					Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("itemGetRecipe") + ": " + (PlayerPrefs.GetInt("lang") == 0 ? item.TitleEN : item.TitleRU), new Color(0.6f, 0.1f, 0.8f), 2.0f);
				}
				else
				{
					Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("itemGetRecipe") + ": " + LanguageManager.Instance.GetTextValue("trash_" + item.Name), new Color(0.6f, 0.1f, 0.8f), 2.0f);
				}
				if (item is SO_ItemUsable && ((SO_ItemUsable)item).passive)
				{
					AddEffect(((SO_ItemUsable)item).effect, true);
				}
			}
		}
	}

	public void EquipItem(SO_ItemEquip item)  ///sets sprites for equip items
	{
		if (item != null && item.EquipSprite != null)
		{
			// Shield, arrows and book are drawn on the right-hand sprite, and weapon, bow and
			// staff on the left-hand sprite. Ring and amulet change nothing. An item without an
			// EquipSprite leaves the current sprite as it is.
			switch (item.EquipSlot)
			{
				case EquipmentSlots.Head:
					HeadSprite.sprite = item.EquipSprite;
					break;
				case EquipmentSlots.Shield:
				case EquipmentSlots.Arrows:
				case EquipmentSlots.Book:
					RightHandSprite.sprite = item.EquipSprite;
					break;
				case EquipmentSlots.Body:
					BodySprite.sprite = item.EquipSprite;
					break;
				case EquipmentSlots.Weapon:
				case EquipmentSlots.Bow:
				case EquipmentSlots.Staff:
					LeftHandSprite.sprite = item.EquipSprite;
					break;
				case EquipmentSlots.Ring1:
					break;
				case EquipmentSlots.Amulet:
					break;
			}
		}
	}

	public void EquipCheckDefaults()
	{
		if (Head == null || Head.EquipSprite == null)
		{
			HeadSprite.sprite = HeadDefault;
		}
		if (Body == null || Body.EquipSprite == null)
		{
			BodySprite.sprite = BodyDefault;
		}
		// Hands have no equipment slot here, so they are always reset.
		HandsSprite.sprite = HandsDefault;
		if (Weapon == null || Weapon.EquipSprite == null)
		{
			LeftHandSprite.sprite = LeftHandDefault;
		}
		if (Shield == null || Shield.EquipSprite == null)
		{
			RightHandSprite.sprite = RightHandDefault;
		}
	}

	public void RemoveItem(SO_Item item)
	{
		if (inventory != null && inventory.Count > 0 && item != null)
		{
			for (int i = 0; i < inventory.Count; i++)
			{
				// Only the first entry with a matching Name is removed.
				if (item.Name == inventory[i].Name)
				{
					inventory.RemoveAt(i);
					return;
				}
			}
		}
	}

	ContrastStretch contrStretch;

	void FixedUpdate()
	{
		// The ContrastStretch effect is found once and switched off on first use.
		if (contrStretch == null)
		{
			contrStretch = FindObjectOfType<ContrastStretch>();
			contrStretch.enabled = false;
		}
		// With the poison effect setting on, the effect is toggled only when debuff damage starts
		// or ends.
		if (SettingsManager.Instance.vid_efPoisn.isOn)
		{
			///poison screen effect is on while there is debuff damage
			if (debuffDamage <= 0 && contrStretch.enabled)
			{
				contrStretch.enabled = false;
			}
			else if (debuffDamage > 0 && !contrStretch.enabled)
			{
				contrStretch.enabled = true;
			}
		}
		else
		{
			contrStretch.enabled = false;
		}
	}

	public void CheckControlled(AIController c)
	{
		// Releases the controlled mob and its Control effect only when that mob is the AI passed
		// in.
		if (ctrl.controlledMob != null && ctrl.controlledMob == c)
		{
			ctrl.controlledMob = null;
			RemoveEffect(BuffTypes.Control);
		}
	}

	public override void Death()
	{
		// Immortality is cleared, archer and wizard specials are switched off, and all coroutines,
		// including the XP drain, are stopped before the dungeon reloads.
		Immortal = false;
		ctrl.ArchSpecial(false);
		ctrl.WizSpecial(false);
		StopAllCoroutines();
		FindObjectOfType<GameManager>().ReloadDungeon(); ///restart the dungeon
	}
}
