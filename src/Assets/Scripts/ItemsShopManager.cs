/*
 * Runs a gem-priced shop and inventory screen whose state lives in PlayerPrefs integers keyed by
 * item or pet name, plus the 'gems' and 'money' balances. Awake rebuilds the in-memory inventory
 * and equipped items from those integers. Tab and slot buttons then rebuild the list rows, and
 * each row is named with a '~' followed by its array position. A row click parses that suffix into
 * the shared index field. It then either equips, unequips or selects a pet at once, or opens a
 * confirm that WarningComplete later settles using index, tab and equipmentTab. In-app gem packs
 * arrive through a static PurchaseManager event that Awake subscribes and OnDestroy removes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine.EventSystems;

/// <summary>
/// Stored equipment codes under the item's Name: 0 is not found, 1 to 100 is found but not bought,
/// negative is bought and stored with durability as its absolute value, and above 100 is equipped
/// with durability equal to the value minus 100, so 135 means equipped with 35 left. For usables
/// and passives the value is 1 plus the copies held, so 3 means two copies. Pets use the key
/// creatureID followed by 'curChar': 0 is unbought, negative is bought and positive is selected.
/// </summary>
public class ItemsShopManager : MonoBehaviour
{
	/// <summary>
	/// Values 0 to 4 follow the tab order: they index the tabs image array and are the ints that
	/// TabButton receives.
	/// </summary>
	public enum shopTabs
	{
		Equipment,
		Usables,
		Passives,
		Pets,
		Crystals
	}

	/// <summary>
	/// Current tab. TabButton, UpdateShopDisplay, BuyItemButton and WarningComplete all branch on
	/// it, and ShowShop(false) uses it to pick which tab button gets focus back.
	/// </summary>
	public ItemsShopManager.shopTabs tab = ItemsShopManager.shopTabs.Equipment;

	/// <summary>
	/// Records which equipment list ShowEquipmentShop last built; its index 0 to 3 maps onto these
	/// values in order, and BuyEquipmentButton and WarningComplete use it to pick the array that
	/// index refers to.
	/// </summary>
	enum equipmentTypes
	{
		Head,
		Body,
		Weapon,
		SecondWeapon
	}
	
	/// <summary>
	/// new equipmentTypes() is the zero value, Head, so until a list is opened the equipment
	/// handlers read the head array.
	/// </summary>
	private ItemsShopManager.equipmentTypes equipmentTab = new ItemsShopManager.equipmentTypes();

	/// <summary>
	/// Event ids handed to AdManager.PlayGamesSendEvent together with the gem or gold amount of
	/// each purchase or exchange.
	/// </summary>
	const string achievementGemsSpent = "ACHIEVEMENT_ID_GEMS_SPENT";
	const string achievementGoldBought = "ACHIEVEMENT_ID_GOLD_BOUGHT";
	const string achievementGemsBought = "ACHIEVEMENT_ID_GEMS_BOUGHT";
	const string achievementGoldSpent = "ACHIEVEMENT_ID_GOLD_SPENT";
	const string achievementGemsPurchased = "ACHIEVEMENT_ID_GEMS_PURCHASED";

	[Header("UIs")]
	public Text Title;
	public Text BuyGemsAdsWarn;
	public Text NewUsables;

	[Header("Equipment")]
	public GameObject EquipmentShopScreen;

	/// <summary>
	/// Slot buttons are read by child position: child 0 is the item icon image, child 2 is the
	/// marker shown while the matching 'New...' PlayerPrefs flag is 1, and the first Text in their
	/// children shows durability.
	/// </summary>
	public GameObject HeadButton;
	public GameObject BodyButton;
	public GameObject WeaponButton;
	public GameObject SecondWeaponButton;

	/// <summary>
	/// Placeholder icons shown while a slot holds nothing; HeadDefaultIcon's image colour also
	/// tints every locked row in all four equipment lists.
	/// </summary>
	public GameObject HeadDefaultIcon;
	public GameObject BodyDefaultIcon;
	public GameObject WeaponDefaultIcon;
	public GameObject SecondDefaultIcon;

	/// <summary>
	/// Currently equipped item per slot, kept separately for each class where the slot depends on
	/// class; null means the slot is empty. LoadBuyed fills these from values above 100, and
	/// BuyEquipmentButton and WarningComplete swap them. There is no berserker second-weapon field.
	/// </summary>
	SO_ItemHead Head; 
	SO_ItemBody Body;
	SO_ItemWeapon Weapon_WARRIOR;
	SO_ItemShield SecondWeapon_WARRIOR;
	SO_ItemWeapon Weapon_ARCHER;
	SO_ItemShield SecondWeapon_ARCHER;
	SO_ItemWeapon Weapon_WIZARD;
	SO_ItemShield SecondWeapon_WIZARD;
	SO_ItemWeapon Weapon_HUNTER;
	SO_ItemShield SecondWeapon_HUNTER;
	SO_ItemWeapon Weapon_BERSERKER;
	SO_ItemWeapon Weapon_NECROMANCER;
	SO_ItemShield SecondWeapon_NECROMANCER;

	[Header("Objects")]
	public GameObject InventorySlotsScreen;
	public GameObject PetStatsScreen;
	public GameObject Shop;
	public GameObject BuyWarning;
	public GameObject BuyGoldWarning;
	public GameObject BuyGoldByGemsWarning;
	public GameObject CrystalShop;
	public RectTransform ScrollContentTransform;
	public RectTransform CrystalsContentTransform;
	/// <summary>
	/// DrawSlots reads indices 0 to 7, so at least eight inventory slot buttons must be assigned
	/// here.
	/// </summary>
	public Button[] slots;
	/// <summary>
	/// Indexed by (int)tab in UpdateTabsImages and ShowShop, so the array order has to follow
	/// shopTabs.
	/// </summary>
	public Image[] tabs;
	/// <summary>
	/// Reward-video button; its interactable state is recomputed every physics step and whenever
	/// the Crystals tab is drawn.
	/// </summary>
	public Button rewardedCompleted;
	public Button goldButton;
	public Button goldToGemsButton;
	public GameObject DiscountText;
	public GameObject FreeText;
	public GameObject DisabledText;
	public GameObject FreeGemsText;
	public GameObject DisabledGemsText;

	[Header("Audio")]
	public AudioClip SfxOpenShop;
	public AudioClip SfxCloseShop;
	public AudioClip SfxGoldShop;
	public AudioClip SfxBuyItem;
	/// <summary>
	/// Found in Awake; every sound call is guarded by if(SFX), so a scene without an SFXController
	/// simply stays silent.
	/// </summary>
	SFXController SFX;
	
	[Header("Prefabs")]
	public GameObject BuyButtonGO;

	/// <summary>
	/// Scene item database. Its items list is the player's inventory shown in the eight slots, and
	/// its found-lists (itemsHead, itemsBody and the per-class weapon lists) mark which equipment
	/// has been discovered.
	/// </summary>
	ItemsDataBase SO_ItemsDB;
	private List<SO_Item> usablesItemsList = new List<SO_Item>();
	private List<SO_Item> passivesItemsList = new List<SO_Item>();
	PetUI_controller PetsCtrl;
	/// <summary>
	/// Array position of the entry last clicked, parsed from a row name or passed to SlotBut.
	/// WarningComplete reads it when the confirm is accepted, so it must still refer to the same
	/// list at that moment.
	/// </summary>
	int index;
	/// <summary>
	/// Reward-video gate: free gems are offered only while this is 4 or less and AdManager reports
	/// a rewarded ad ready.
	/// </summary>
	int rewardViewedCounter;

	/// <summary>
	/// Set in Awake, so it points to whichever instance woke last.
	/// </summary>
	public static ItemsShopManager Instance;

	/// <summary>
	/// Scrolled by the gamepad stick in Update while their list is visible.
	/// </summary>
	public Scrollbar ScrollShop, ScrollGems, ScrollDescr;
	/// <summary>
	/// Vertical offset that UpdateShopDisplay puts the list at. ShowShop resets it to 0 and
	/// WarningComplete saves the current offset, so a rebuild after a purchase keeps the player's
	/// place.
	/// </summary>
	float containerY;

	

	/// <summary>
	/// Builds state in a fixed order. The inventory list is emptied before DefaultItems and
	/// LoadBuyed append to it, and the drawing calls come after LoadBuyed because they read that
	/// list. SFX is looked up only after ShowShop(false), so the close sound guarded by if(SFX)
	/// does not play at start-up.
	/// </summary>
	void Awake()
	{
		tab = ItemsShopManager.shopTabs.Equipment;
		Instance = this;
		
		// Static event subscription; OnDestroy removes it again so a destroyed shop is not invoked
		// by later purchases.
		PurchaseManager.OnPurchaseConsumable += IAP_BuyGems;

		SO_ItemsDB = FindObjectOfType<ItemsDataBase>();
		// A fresh list on every load, so the copies LoadBuyed adds are not stacked on top of
		// earlier ones.
		SO_ItemsDB.items = new List<SO_Item>();
		DefaultItems();

		PetsCtrl = FindObjectOfType<PetUI_controller>();
		// PetsDB prefab instance loaded from Resources; the pet list and pet purchase code later
		// read PetsDB.Instance.
		Object.Instantiate(Resources.Load("PetsDB"));
		
		LoadBuyed();
		BuyWarning.SetActive(false);
		BuyGoldWarning.SetActive(false);
		DiscountText.SetActive(false);
		// DrawSlots, ShowShop and UpdateShopDisplay all read SO_ItemsDB.items and the equipped
		// fields, so they have to run after LoadBuyed.
		DrawSlots();
		ShowShop(false);
		UpdateTabsImages();
		UpdateShopDisplay();
		SFX = FindObjectOfType<SFXController>();

		DiscountText.SetActive(false);

		// Ad texts are touched only when an AdManager exists. 'loadAds' defaults to 1, so ads
		// count as on until that key holds another value.
		if(AdManager.Instance != null)
		{
			if(PlayerPrefs.GetInt("loadAds", 1) == 1)
			{
				// The free offer shows only while the reward counter is 4 or less and a rewarded
				// video is ready.
				FreeText.gameObject.SetActive(rewardViewedCounter <= 4 && AdManager.Instance.RewardedReady);
				FreeGemsText.SetActive(true);
				DisabledGemsText.SetActive(false);
				DisabledText.SetActive(false);
			} else
			{
				FreeText.gameObject.SetActive(false);
				FreeGemsText.SetActive(false);
				DisabledGemsText.SetActive(true);
				DisabledText.SetActive(true);
			}
		}

		// The gold-to-gems exchange button is shown only when the 'Ultimate' key is 1.
		goldToGemsButton.gameObject.SetActive(PlayerPrefs.GetInt("Ultimate") == 1);

		BuyGemsAdsWarn.transform.parent.gameObject.SetActive(false);

		// Badge for new usables shows while 'NewUsable' is 1; opening the Usables tab resets the
		// key and hides the badge.
		NewUsables.gameObject.SetActive(PlayerPrefs.GetInt("NewUsable") == 1);
	}

	/// <summary>
	/// Gamepad help and scrolling for whichever list is visible. The PrevSlot binding opens the
	/// help topic matching the current screen unless a help box is already up. The vertical stick
	/// moves that list's scrollbar by axis value times frame time, so a full tilt held for 0.25 s
	/// moves it by 0.25. Scrollbar keeps the value within 0 to 1.
	/// </summary>
	private void Update()
	{
		if(ScrollContentTransform.gameObject.activeInHierarchy)
		{
			if(KeyBinding.GetButtonDown((int)AllButtons.PrevSlot) && !Help.Instance.TextBox.activeInHierarchy){Help.Instance.HelpShow(CrystalShop.activeInHierarchy ? "tuts_shopGems" : "tuts_shopMain");}
			ScrollShop.value += Input.GetAxis("StickVertical") * Time.deltaTime;
		}
		else if(CrystalShop.activeInHierarchy)
		{
			if(KeyBinding.GetButtonDown((int)AllButtons.PrevSlot) && !Help.Instance.TextBox.activeInHierarchy){Help.Instance.HelpShow(CrystalShop.activeInHierarchy ? "tuts_shopGems" : "tuts_shopMain");}
			ScrollGems.value += Input.GetAxis("StickVertical") * Time.deltaTime;
		}
	}

	/// <summary>
	/// Re-reads AdManager.Instance.RewardedReady on every physics step so the free-gems texts and
	/// reward button follow its current value while any screen is open.
	/// </summary>
	private void FixedUpdate()
	{
		if(AdManager.Instance != null)
		{
			if(PlayerPrefs.GetInt("loadAds", 1) == 1)
			{
				FreeText.gameObject.SetActive(rewardViewedCounter <= 4 && AdManager.Instance.RewardedReady);
				FreeGemsText.SetActive(true);
				DisabledGemsText.SetActive(false);
				DisabledText.SetActive(false);
				DiscountText.SetActive(false);

				// The button and the 'free' label use the same two conditions, so they switch on
				// and off together.
				rewardedCompleted.interactable = rewardViewedCounter <= 4 && AdManager.Instance.RewardedReady;
			} else
			{
				FreeText.gameObject.SetActive(false);
				FreeGemsText.SetActive(false);
				DisabledGemsText.SetActive(true);
				DisabledText.SetActive(true);
				rewardedCompleted.interactable = false;
			}
		}
	}

	/// <summary>
	/// Marks each default item as found by turning a stored 0 into 1. Values that are already
	/// non-zero, such as bought or equipped items, are left unchanged.
	/// </summary>
	void DefaultItems()
	{
		foreach (var i in SO_ItemsDB.defaultItems)
		{
			if (PlayerPrefs.GetInt(i.Name) == 0)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}
	}

	/// <summary>
	/// Closes the list panel, and ShowShop(false) already redraws the slots; on the Equipment tab
	/// the equipment slots are redrawn once more.
	/// </summary>
	public void UpdateSlotsScreen()
	{
		ShowShop(false);

		if (tab == shopTabs.Equipment)
		{
			UpdateEquipmentSlots();
		}
	}

	/// <summary>
	/// Rebuilds in-memory state from PlayerPrefs. Usable and passive copies go into the inventory
	/// list, each non-zero equipment value marks the item as found, and a value above 100 makes it
	/// the equipped item for that slot and class. Each block keeps the last match, so if two items
	/// of one array were stored above 100 the later one in the array wins.
	/// </summary>
	void LoadBuyed()
	{
		foreach (var i in SO_ItemsDB.usableItems)
		{
			// Adds the value minus one as copies: a stored 1 means found with none held, so 3 adds
			// two copies, while 0 or 1 add none.
			for (int j = PlayerPrefs.GetInt(i.Name); j > 1; j--)
			{
				SO_ItemsDB.items.Add(i);
			}
		}

		foreach (var i in SO_ItemsDB.passiveItems)
		{
			for (int j = PlayerPrefs.GetInt(i.Name); j > 1; j--)
			{
				SO_ItemsDB.items.Add(i);
			}
		}

		foreach (var i in SO_ItemsDB.equipmentHead)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
						
			// Any non-zero value, whether negative, found-only or equipped, counts the item as
			// discovered for the equipment lists.
			if(durability != 0)
			{
				SO_ItemsDB.itemsHead.Add(i);
			} 

			// Above 100 is equipped, so 145 equips the item with 45 durability left. Exactly 100
			// means equipped with nothing left. That value is turned back into 1, which is found
			// but not owned, so the item shows a price again.
			if(durability > 100)
			{
				Head = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		foreach (var i in SO_ItemsDB.equipmentBody)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsBody.Add(i);
			} 
			
			if(durability > 100)
			{
				Body = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		// From here each class has its own weapon and second-weapon arrays and equipped field, all
		// decoded by the same rules whichever class is chosen, so switching class needs no reload.
		foreach (var i in SO_ItemsDB.equipmentWeapon_WARRIOR)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsWeapon_WARRIOR.Add(i);
			} 
			
			if(durability > 100)
			{
				Weapon_WARRIOR = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		foreach (var i in SO_ItemsDB.equipmentWeapon_ARCHER)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsWeapon_ARCHER.Add(i);
			} 
			
			if(durability > 100)
			{
				Weapon_ARCHER = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		foreach (var i in SO_ItemsDB.equipmentWeapon_WIZARD)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsWeapon_WIZARD.Add(i);
			} 
			
			if(durability > 100)
			{
				Weapon_WIZARD = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		foreach (var i in SO_ItemsDB.equipmentWeapon_HUNTER)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsWeapon_HUNTER.Add(i);
			} 
			
			if(durability > 100)
			{
				Weapon_HUNTER = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		foreach (var i in SO_ItemsDB.equipmentWeapon_BERSERKER)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsWeapon_BERSERKER.Add(i);
			} 
			
			if(durability > 100)
			{
				Weapon_BERSERKER = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		foreach (var i in SO_ItemsDB.equipmentWeapon_NECROMANCER)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsWeapon_NECROMANCER.Add(i);
			} 
			
			if(durability > 100)
			{
				Weapon_NECROMANCER = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		// Second weapons use the same codes; there is no berserker array or field among them.
		foreach (var i in SO_ItemsDB.equipmentSecondWeapon_WARRIOR)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsSecondWeapon_WARRIOR.Add(i);
			} 
			
			if(durability > 100)
			{
				SecondWeapon_WARRIOR = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		foreach (var i in SO_ItemsDB.equipmentSecondWeapon_ARCHER)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsSecondWeapon_ARCHER.Add(i);
			} 
			
			if(durability > 100)
			{
				SecondWeapon_ARCHER = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		foreach (var i in SO_ItemsDB.equipmentSecondWeapon_WIZARD)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsSecondWeapon_WIZARD.Add(i);
			} 
			
			if(durability > 100)
			{
				SecondWeapon_WIZARD = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		foreach (var i in SO_ItemsDB.equipmentSecondWeapon_HUNTER)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsSecondWeapon_HUNTER.Add(i);
			} 
			
			if(durability > 100)
			{
				SecondWeapon_HUNTER = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}

		foreach (var i in SO_ItemsDB.equipmentSecondWeapon_NECROMANCER)
		{
			int durability = PlayerPrefs.GetInt(i.Name);
			
			if(durability != 0)
			{
				SO_ItemsDB.itemsSecondWeapon_NECROMANCER.Add(i);
			} 
			
			if(durability > 100)
			{
				SecondWeapon_NECROMANCER = i;
			} else if(durability == 100)
			{
				PlayerPrefs.SetInt(i.Name, 1);
			}
		}
	}

	/// <summary>
	/// Inventory slot click. An empty slot, meaning index at or past the item count, opens the shop
	/// list. An occupied slot stores its index and asks to sell the item back. WarningComplete
	/// treats the confirm as a sale only when the Shop panel is inactive at that point.
	/// </summary>
	public void SlotBut(int index)
	{
		if (index >= SO_ItemsDB.items.Count)
		{
			ShowShop(true);
		}
		else
		{
			this.index = index;
			// The refund shown matches what WarningComplete pays: full PriceNormal for unique
			// items and a tenth otherwise, using integer division, so 255 gives 25.
			if (SO_ItemsDB.items[index].unique)
				ShowWarning(SmartLocalization.LanguageManager.Instance.GetTextValue("ui_buyBack") + " " + SO_ItemsDB.items[index].PriceNormal + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_gems") + "?");
			else
				ShowWarning(SmartLocalization.LanguageManager.Instance.GetTextValue("ui_buyBack") + " " + SO_ItemsDB.items[index].PriceNormal / 10 + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("ui_gems") + "?");
		}
	}

	/// <summary>
	/// Opens or closes the list panel. Opening plays a sound, rebuilds the current tab and wires
	/// gamepad navigation after a short delay. Closing also hides the crystal shop, resets the ad
	/// hint and hands focus back to the current tab button. In both cases the inventory and
	/// equipment slots are redrawn.
	/// </summary>
	public void ShowShop(bool show)
	{
		Shop.SetActive(show);
		// Reset so the next UpdateShopDisplay places the list at the top; WarningComplete
		// overwrites it afterwards when it wants to keep the scroll position.
		containerY = 0;

		if (show)
		{
			if(SFX)SFX.PlaySFX(SfxOpenShop, new Vector2(SFX.transform.position.x, SFX.transform.position.y));
			
			UpdateShopDisplay();
			BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);

			// Object.Destroy removes the old rows only at the end of the frame, so wiring
			// navigation 0.1 s later lets GamepadShopSelection see just the new rows.
			Invoke("GamepadShopSelection", 0.1f);
		}
		else if (CrystalShop)
		{
			if(SFX)SFX.PlaySFX(SfxCloseShop, new Vector2(SFX.transform.position.x, SFX.transform.position.y));
			
			CrystalShop.SetActive(show);
			BuyGemsAdsWarn.transform.parent.gameObject.SetActive(show);

			// The hint is empty once ads are switched off ('ads' is -1) or 'Ultimate' is 1;
			// otherwise it shows the localized ad hint.
			BuyGemsAdsWarn.text = PlayerPrefs.GetInt("ads") == -1 || PlayerPrefs.GetInt("Ultimate") == 1 ? string.Empty: SmartLocalization.LanguageManager.Instance.GetTextValue("ui_adsWand");
		}

		if(!show)
		{
			// Needs an EventSystem in the scene; focusing the tab button for the current tab lets
			// a gamepad continue from the tab row.
			FindObjectOfType<EventSystem>().SetSelectedGameObject(tabs[(int)FindObjectOfType<ItemsShopManager>().tab].gameObject);
		}

		DrawSlots();
		UpdateEquipmentSlots();
	}

	/// <summary>
	/// Ignored while a buy or gold confirm is open, so the tab cannot change under a pending
	/// WarningComplete. Clicking the current tab, or moving among Usables, Passives and Crystals
	/// (1, 2 and 4), opens the list through ShowShop(true). Other changes only redraw the new tab.
	/// From Usables, pressing Passives opens the passives list; from Equipment, pressing Usables
	/// shows the inventory screen with the list still closed.
	/// </summary>
	public void TabButton(int index)
	{
		if(BuyWarning.activeInHierarchy || BuyGoldWarning.activeInHierarchy)return;

		bool reload = false;

		if ((int)tab == index || (tab == shopTabs.Usables || tab == shopTabs.Passives || tab == shopTabs.Crystals) && (index == 1 || index == 2 || index == 4))
		{
			reload = true;
		}

		// Leaving the Pets tab never reopens the list, even when the first test matched, for
		// example on a second press of Pets.
		if(tab == shopTabs.Pets)
		{
			reload = false;
		}

		tab = (shopTabs)index;
		UpdateTabsImages();

		if (reload)
		{
			ShowShop(true);
		}
		else
		{
			UpdateShopDisplay();
		}
	}

	/// <summary>
	/// Current tab turns grey and every other tab goes dark grey (0.15); images beyond the shopTabs
	/// range are always dimmed.
	/// </summary>
	void UpdateTabsImages()
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			if (i == (int)tab)
			{
				tabs[i].color = Color.grey;
			}
			else
			{
				tabs[i].color = new Color(0.15f, 0.15f, 0.15f, 1f);
			}
		}
	}

	/// <summary>
	/// Fills the list panel with one row per pet for the current character. An unbought pet shows
	/// its price, a bought one shows a bought label, and the selected one shows a selected label.
	/// Each row gets the same '~' suffix scheme that BuyPetButton reads back, and gamepad
	/// navigation is wired after 0.1 s.
	/// </summary>
	public void ShowPetsList()
	{
		if(SFX)SFX.PlaySFX(SfxOpenShop);
		Shop.SetActive(true);
		
		// Old rows are cleared only while the list is active in the hierarchy.
		if (ScrollContentTransform.gameObject.activeInHierarchy && ScrollContentTransform.childCount > 0)
		{
			for (int i = ScrollContentTransform.childCount - 1; i >= 0; i--)
			{
				Object.Destroy(ScrollContentTransform.GetChild(i).gameObject);
			}
		}

		int objectIndex = 0;
		bool canBuy;
		int gems = PlayerPrefs.GetInt("gems");
		int classIndex = FindObjectOfType<ChoseCharsManager>().classIndex;

		Title.text = LanguageManager.Instance.GetTextValue("ui_shopPets");
		BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("tutorial_pets");
		BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);

		foreach(var i in PetsDB.Instance.AllPets)
		{
			// The loop counter, cast to PetsDB.Pets, picks the pet whose stats and icon fill this
			// row, so AllPets must be in the same order as that enum.
			Mob petMob = PetsDB.Instance.LoadPet((PetsDB.Pets)objectIndex, false).GetComponent<Mob>();
			BuyButton buttonItem = Object.Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();

			// Any non-zero value means owned, and owned pets get an orange title with their level.
			if(PlayerPrefs.GetInt(petMob.creatureID + PlayerPrefs.GetInt("curChar")) == 0)
			{
				buttonItem.Title.text = LanguageManager.Instance.GetTextValue("mobName_" + petMob.creatureID);
			} else
			{
				buttonItem.Title.text = "<color=ORANGE>" + LanguageManager.Instance.GetTextValue("mobName_" + petMob.creatureID) + " (" + petMob.lvl + " " + LanguageManager.Instance.GetTextValue("main_lvl_short") + ")</color>";
			}

			// animSpeed is shown as a percentage with one decimal, so 1.25 becomes 125.0%.
			buttonItem.Description.text = LanguageManager.Instance.GetTextValue("skillUI_hp0") + ": " + petMob.HP_max.ToString("F1");
			buttonItem.Description.text += "\n";
			buttonItem.Description.text += LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + petMob.attackDamage.ToString("F2");
			buttonItem.Description.text += ", ";
			buttonItem.Description.text += LanguageManager.Instance.GetTextValue("skillUI_AtckSpd") + ": " + (petMob.GetComponent<AIController>().animSpeed * 100).ToString("F1") + "%";
						
			// Owned pets stay clickable whatever the gem balance so they can be selected or
			// deselected; only unbought pets need gems at least equal to mobPrice.
			canBuy = gems >= petMob.mobPrice;

			if(PlayerPrefs.GetInt(petMob.creatureID + PlayerPrefs.GetInt("curChar")) > 0)
			{
				buttonItem.GemsIcon.color = Color.clear;
				buttonItem.Price.text = string.Empty;
				buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("ui_shopPetSelected");
				canBuy = true;
			} 
			else if(PlayerPrefs.GetInt(petMob.creatureID + PlayerPrefs.GetInt("curChar")) < 0)
			{
				buttonItem.GemsIcon.color = Color.clear;
				buttonItem.Price.text = string.Empty;
				buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("ui_shopPetBuyed");
				canBuy = true;
			} 
			else
			{
				buttonItem.Price.text = petMob.mobPrice.ToString();
			}

			buttonItem.GetComponent<Button>().interactable = canBuy;
			buttonItem.Icon.sprite = petMob.icon;

			// No argument is passed; BuyPetButton works out the row from the selected object's
			// name suffix.
			buttonItem.GetComponent<Button>().onClick.AddListener(() => { BuyPetButton(); });

			buttonItem.gameObject.name += "~" + objectIndex;
			objectIndex++;
		}

		ScrollContentTransform.localPosition = Vector2.zero;
		// 130 units per row, so six pets give a content height of 780 for the scroll view.
		ScrollContentTransform.sizeDelta = new Vector2(ScrollContentTransform.sizeDelta.x, 130 * objectIndex);

		Invoke("GamepadShopSelection", 0.1f);
	}

	/// <summary>
	/// Builds the list for one equipment slot: 0 head, 1 body, 2 weapon and 3 second weapon, the
	/// last two using the chosen class's arrays. Every array entry gets a row, so the '~' suffix
	/// equals its array position, and undiscovered items become locked placeholders. It clears that
	/// slot's 'New...' flag and sets the hint to the count found out of the array length.
	/// </summary>
	public void ShowEquipmentShop(int index)
	{
		if(SFX)SFX.PlaySFX(SfxOpenShop, new Vector2(SFX.transform.position.x, SFX.transform.position.y));
		Shop.SetActive(true);

		if (ScrollContentTransform.gameObject.activeInHierarchy && ScrollContentTransform.childCount > 0)
		{
			for (int i = ScrollContentTransform.childCount - 1; i >= 0; i--)
			{
				Object.Destroy(ScrollContentTransform.GetChild(i).gameObject);
			}
		}

		int objectIndex = 0;
		bool canBuy;
		int gems = PlayerPrefs.GetInt("gems");
		int classIndex = FindObjectOfType<ChoseCharsManager>().classIndex;

		Title.text = LanguageManager.Instance.GetTextValue("ui_shopEquipment");
		BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);
		
		if(index == 0)
		{
			equipmentTab = equipmentTypes.Head;
			// Clears the new-item marker for this slot; UpdateEquipmentSlots reads the same key
			// for the badge on the slot button.
			PlayerPrefs.SetInt("NewHead", 0);
			
			foreach(var i in SO_ItemsDB.equipmentHead)
			{
				BuyButton buttonItem = Object.Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();

				if(SO_ItemsDB.itemsHead.Contains(i))
				{
					buttonItem.Title.text = LanguageManager.Instance.GetTextValue("item_" + i.Name);
					buttonItem.Description.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + i.Armor;
					buttonItem.Description.text += "\n";
					// FOW_main is shown as a share of 4, so 3 becomes 75%.
					buttonItem.Description.text += LanguageManager.Instance.GetTextValue("itemStats_helmetView") + ": " + i.FOW_main / 4f * 100 + "%";
					
					// The price is a tenth of PriceNormal by integer division, so 125 gives 12;
					// the branches below override this for owned items.
					canBuy = gems >= i.PriceNormal / 10;
					
					// The stored value decides the row. 0 is not buyable. Above 100 is equipped
					// and shows the value minus 100 as durability, so 130 with a maximum of 60
					// shows 30/60. A negative value is owned and shows its absolute value. 1 to
					// 100 is found but unbought, and shows full durability and a price.
					if(PlayerPrefs.GetInt(i.Name) == 0)
					{
						canBuy = false;
					} else if(PlayerPrefs.GetInt(i.Name) > 100)
					{
						buttonItem.Title.text += "<color=GREY> (" + (PlayerPrefs.GetInt(i.Name) - 100) + "/" + i.maxDurability + ")</color>";
						buttonItem.GemsIcon.color = Color.clear;
						buttonItem.Price.text = string.Empty;
						buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
						// Owned rows stay clickable regardless of gems so BuyEquipmentButton can
						// equip or unequip them.
						canBuy = true;
					} else if(PlayerPrefs.GetInt(i.Name) < 0)
					{
						buttonItem.Title.text += "<color=GREY> (" + Mathf.Abs(PlayerPrefs.GetInt(i.Name)) + "/" + i.maxDurability + ")</color>";
						buttonItem.GemsIcon.color = Color.clear;
						buttonItem.Price.text = string.Empty;
						buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
						canBuy = true;
					} else
					{
						buttonItem.Title.text += "<color=GREY> (" + i.maxDurability + "/" + i.maxDurability + ")</color>";
						buttonItem.Price.text = (i.PriceNormal / 10).ToString();
					}

					buttonItem.GetComponent<Button>().interactable = canBuy;
					buttonItem.Icon.sprite = i.Icon;
					
					buttonItem.GetComponent<Button>().onClick.AddListener(() => { BuyEquipmentButton(); });
				}
				else
				{
					// Undiscovered item: its icon is tinted like the default head icon, with no
					// price or description, and the row cannot be clicked.
					buttonItem.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
					buttonItem.Description.text = "???";
					buttonItem.GemsIcon.color = Color.clear;
					buttonItem.Icon.sprite = i.Icon;
					buttonItem.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
					buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
					buttonItem.EquipState.color = Color.grey;
					buttonItem.Price.text = string.Empty;
					
					buttonItem.GetComponent<Button>().interactable = false;
				}
				
				buttonItem.gameObject.name += "~" + objectIndex;
				objectIndex++;
			}

			BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " +  SO_ItemsDB.itemsHead.Count + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " +  SO_ItemsDB.equipmentHead.Length;
		}

		if(index == 1)
		{
			equipmentTab = equipmentTypes.Body;
			PlayerPrefs.SetInt("NewBody", 0);
			
			foreach(var i in SO_ItemsDB.equipmentBody)
			{
				BuyButton buttonItem = Object.Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();

				if(SO_ItemsDB.itemsBody.Contains(i))
				{
					buttonItem.Title.text = LanguageManager.Instance.GetTextValue("item_" + i.Name);
					buttonItem.Description.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + i.Armor;
					buttonItem.Description.text += "\n";
					buttonItem.Description.text += LanguageManager.Instance.GetTextValue("itemStats_weaponSpeed") + ": " + i.Speed + "%";
					
					canBuy = gems >= i.PriceNormal / 10;
					
					if(PlayerPrefs.GetInt(i.Name) == 0)
					{
						canBuy = false;
					} else if(PlayerPrefs.GetInt(i.Name) > 100)
					{
						buttonItem.Title.text += "<color=GREY> (" + (PlayerPrefs.GetInt(i.Name) - 100) + "/" + i.maxDurability + ")</color>";
						buttonItem.GemsIcon.color = Color.clear;
						buttonItem.Price.text = string.Empty;
						buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
						canBuy = true;
					} else if(PlayerPrefs.GetInt(i.Name) < 0)
					{
						buttonItem.Title.text += "<color=GREY> (" + Mathf.Abs(PlayerPrefs.GetInt(i.Name)) + "/" + i.maxDurability + ")</color>";
						buttonItem.GemsIcon.color = Color.clear;
						buttonItem.Price.text = string.Empty;
						buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
						canBuy = true;
					} else
					{
						buttonItem.Title.text += "<color=GREY> (" + i.maxDurability + "/" + i.maxDurability + ")</color>";
						buttonItem.Price.text = (i.PriceNormal / 10).ToString();
					}
					
					buttonItem.GetComponent<Button>().interactable = canBuy;
					buttonItem.Icon.sprite = i.Icon;
					
					buttonItem.GetComponent<Button>().onClick.AddListener(() => { BuyEquipmentButton(); });
				}
				else
				{
					buttonItem.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
					buttonItem.Description.text = "???";
					buttonItem.GemsIcon.color = Color.clear;
					buttonItem.Icon.sprite = i.Icon;
					buttonItem.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
					buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
					buttonItem.EquipState.color = Color.grey;
					buttonItem.Price.text = string.Empty;
					
					buttonItem.GetComponent<Button>().interactable = false;
				}
				
				buttonItem.gameObject.name += "~" + objectIndex;
				objectIndex++;
			}
			
			BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " +  SO_ItemsDB.itemsBody.Count + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " +  SO_ItemsDB.equipmentBody.Length;
		}

		if(index == 2)
		{
			equipmentTab = equipmentTypes.Weapon;
			// Weapon flags and lists are per class, keyed as 'NewWeapon' plus the class index.
			PlayerPrefs.SetInt("NewWeapon" + classIndex, 0);
			
			// Classes 0 to 4 each pick their own array; any other index falls through to the
			// necromancer array.
			foreach(var i in classIndex == 0 ? SO_ItemsDB.equipmentWeapon_WARRIOR : 
			                (classIndex == 1 ? SO_ItemsDB.equipmentWeapon_ARCHER :
			                 (classIndex == 2 ? SO_ItemsDB.equipmentWeapon_WIZARD :
			                  (classIndex == 3 ? SO_ItemsDB.equipmentWeapon_HUNTER:
			                   (classIndex == 4 ? SO_ItemsDB.equipmentWeapon_BERSERKER :
			                    SO_ItemsDB.equipmentWeapon_NECROMANCER)))))
			{
				BuyButton buttonItem = Object.Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();
				// Found only when the item is in the current class's discovered list; this chain
				// must follow the same class order as the array choice above.
				bool found =  classIndex == 0 && SO_ItemsDB.itemsWeapon_WARRIOR.Contains(i) ||
					             classIndex == 1 && SO_ItemsDB.itemsWeapon_ARCHER.Contains(i) ||
					             classIndex == 2 && SO_ItemsDB.itemsWeapon_WIZARD.Contains(i) ||
					             classIndex == 3 && SO_ItemsDB.itemsWeapon_HUNTER.Contains(i) ||
					             classIndex == 4 && SO_ItemsDB.itemsWeapon_BERSERKER.Contains(i) ||
					             classIndex == 5 && SO_ItemsDB.itemsWeapon_NECROMANCER.Contains(i);

				if(found)
				{
					buttonItem.Title.text = LanguageManager.Instance.GetTextValue("item_" + i.Name);
					buttonItem.Description.text = LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + i._damageMin + "-" + i._damageMax;
					buttonItem.Description.text += ",  ";
					// SpeedAttack is shown times 50 with a plus sign when positive, so 0.4 shows
					// +20% and -0.2 shows -10%.
					buttonItem.Description.text += LanguageManager.Instance.GetTextValue("itemStats_weaponSpeed") + ": " + (i.SpeedAttack > 0 ? "+" : string.Empty) + (i.SpeedAttack * 50) + "%";
					buttonItem.Description.text += "\n";
					buttonItem.Description.text += LanguageManager.Instance.GetTextValue("itemStats_critical") + ": " + i.CriticalChance + "%";
					
					canBuy = gems >= i.PriceNormal / 10;

					if(PlayerPrefs.GetInt(i.Name) == 0)
					{
						canBuy = false;
					} else if(PlayerPrefs.GetInt(i.Name) > 100)
					{
						buttonItem.Title.text += "<color=GREY> (" + (PlayerPrefs.GetInt(i.Name) - 100) + "/" + i.maxDurability + ")</color>";
						buttonItem.GemsIcon.color = Color.clear;
						buttonItem.Price.text = string.Empty;
						buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
						canBuy = true;
					} else if(PlayerPrefs.GetInt(i.Name) < 0)
					{
						buttonItem.Title.text += "<color=GREY> (" + Mathf.Abs(PlayerPrefs.GetInt(i.Name)) + "/" + i.maxDurability + ")</color>";
						buttonItem.GemsIcon.color = Color.clear;
						buttonItem.Price.text = string.Empty;
						buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
						canBuy = true;
					} else
					{
						buttonItem.Title.text += "<color=GREY> (" + i.maxDurability + "/" + i.maxDurability + ")</color>";
						buttonItem.Price.text = (i.PriceNormal / 10).ToString();
					}
					
					buttonItem.GetComponent<Button>().interactable = canBuy;
					buttonItem.Icon.sprite = i.Icon;
					
					buttonItem.GetComponent<Button>().onClick.AddListener(() => { BuyEquipmentButton(); });
				}
				else
				{
					buttonItem.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
					buttonItem.Description.text = "???";
					buttonItem.GemsIcon.color = Color.clear;
					buttonItem.Icon.sprite = i.Icon;
					buttonItem.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
					buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
					buttonItem.EquipState.color = Color.grey;
					buttonItem.Price.text = string.Empty;

					buttonItem.GetComponent<Button>().interactable = false;
				}
				
				buttonItem.gameObject.name += "~" + objectIndex;
				objectIndex++;
			}

			BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " + (classIndex == 0 ? SO_ItemsDB.itemsWeapon_WARRIOR.Count :
				(classIndex == 1 ? SO_ItemsDB.itemsWeapon_ARCHER.Count :
					(classIndex == 2 ? SO_ItemsDB.itemsWeapon_WIZARD.Count:
						(classIndex == 3 ? SO_ItemsDB.itemsWeapon_HUNTER.Count :
							(classIndex == 4 ? SO_ItemsDB.itemsWeapon_BERSERKER.Count : SO_ItemsDB.itemsWeapon_NECROMANCER.Count))))) + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " + (classIndex == 0 ? SO_ItemsDB.equipmentWeapon_WARRIOR.Length :
				(classIndex == 1 ? SO_ItemsDB.equipmentWeapon_ARCHER.Length :
					(classIndex == 2 ? SO_ItemsDB.equipmentWeapon_WIZARD.Length:
						(classIndex == 3 ? SO_ItemsDB.equipmentWeapon_HUNTER.Length :
							(classIndex == 4 ? SO_ItemsDB.equipmentWeapon_BERSERKER.Length : SO_ItemsDB.equipmentWeapon_NECROMANCER.Length)))));
		}

		if(index == 3)
		{
			equipmentTab = equipmentTypes.SecondWeapon;
			PlayerPrefs.SetInt("NewShield" + classIndex, 0);

			// Class 4 has no second-weapon array and falls through to the necromancer one, but its
			// found test never matches, so every row would be locked; UpdateEquipmentSlots makes
			// this slot unclickable for class 4.
			foreach(var i in classIndex == 0 ? SO_ItemsDB.equipmentSecondWeapon_WARRIOR : 
			                (classIndex == 1 ? SO_ItemsDB.equipmentSecondWeapon_ARCHER :
			                 (classIndex == 2 ? SO_ItemsDB.equipmentSecondWeapon_WIZARD :
			                  (classIndex == 3 ? SO_ItemsDB.equipmentSecondWeapon_HUNTER :
			                   SO_ItemsDB.equipmentSecondWeapon_NECROMANCER))))
			{
				BuyButton buttonItem = Object.Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();
				bool found =  classIndex == 0 && SO_ItemsDB.itemsSecondWeapon_WARRIOR.Contains(i) ||
					             classIndex == 1 && SO_ItemsDB.itemsSecondWeapon_ARCHER.Contains(i) ||
					             classIndex == 2 && SO_ItemsDB.itemsSecondWeapon_WIZARD.Contains(i) ||
					             classIndex == 3 && SO_ItemsDB.itemsSecondWeapon_HUNTER.Contains(i) ||
					             classIndex == 5 && SO_ItemsDB.itemsSecondWeapon_NECROMANCER.Contains(i);

				if(found)
				{
					buttonItem.Title.text = LanguageManager.Instance.GetTextValue("item_" + i.Name);

					// The same item fields are labelled per class. Armor is defence for class 0,
					// damage for classes 1 and 3, and max mana for class 2. DamageDefence is a
					// fraction shown as a percent, so 0.15 gives 15%. Class 5 uses the item's own
					// description text, in English when 'lang' is 0. Any other class keeps the
					// prefab's description.
					switch (FindObjectOfType<ChoseCharsManager>().classIndex)
					{
						case 0:
						{
							buttonItem.Description.text = LanguageManager.Instance.GetTextValue("itemStats_armorDefence") + ": +" + i.Armor;
							buttonItem.Description.text += "\n";
							buttonItem.Description.text += LanguageManager.Instance.GetTextValue("itemStats_shieldDamageDefence") + ": +" + (i.DamageDefence * 100).ToString() + "%";
						} break;
						case 1:
						case 3:
						{
							buttonItem.Description.text = LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": +" + i.Armor;
						} break;
						case 2:
						{
							buttonItem.Description.text = LanguageManager.Instance.GetTextValue("itemStats_maxMana") + ": +" + i.Armor;
							buttonItem.Description.text += "\n";
							buttonItem.Description.text += LanguageManager.Instance.GetTextValue("itemStats_manaMod") + ": -" + (i.DamageDefence * 100).ToString() + "%";
						} break;
						case 5:
						{
							buttonItem.Description.text = PlayerPrefs.GetInt("lang") == 0 ? i.DescriptionEN : i.DescriptionRU;
						} break;
					}

					canBuy = gems >= i.PriceNormal / 10;
					
					if(PlayerPrefs.GetInt(i.Name) == 0)
					{
						canBuy = false;
					} else if(PlayerPrefs.GetInt(i.Name) > 100)
					{
						buttonItem.Title.text += "<color=GREY> (" + (PlayerPrefs.GetInt(i.Name) - 100) + "/" + i.maxDurability + ")</color>";
						buttonItem.GemsIcon.color = Color.clear;
						buttonItem.Price.text = string.Empty;
						buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemEquiped");
						canBuy = true;
					} else if(PlayerPrefs.GetInt(i.Name) < 0)
					{
						buttonItem.Title.text += "<color=GREY> (" + Mathf.Abs(PlayerPrefs.GetInt(i.Name)) + "/" + i.maxDurability + ")</color>";
						buttonItem.GemsIcon.color = Color.clear;
						buttonItem.Price.text = string.Empty;
						buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemBuyed");
						canBuy = true;
					} else
					{
						buttonItem.Title.text += "<color=GREY> (" + i.maxDurability + "/" + i.maxDurability + ")</color>";
						buttonItem.Price.text = (i.PriceNormal / 10).ToString();
					}
					
					buttonItem.GetComponent<Button>().interactable = canBuy;
					buttonItem.Icon.sprite = i.Icon;
					
					buttonItem.GetComponent<Button>().onClick.AddListener(() => { BuyEquipmentButton(); });
				}
				else
				{
					buttonItem.Title.text = LanguageManager.Instance.GetTextValue("shop_itemClosed");
					buttonItem.Description.text = "???";
					buttonItem.GemsIcon.color = Color.clear;
					buttonItem.Icon.sprite = i.Icon;
					buttonItem.Icon.color = HeadDefaultIcon.GetComponent<Image>().color;
					buttonItem.EquipState.text = LanguageManager.Instance.GetTextValue("shop_itemNotFounded");
					buttonItem.EquipState.color = Color.grey;
					buttonItem.Price.text = string.Empty;

					buttonItem.GetComponent<Button>().interactable = false;
				}
				
				buttonItem.gameObject.name += "~" + objectIndex;
				objectIndex++;
			}

			BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + ": " + (classIndex == 0 ? SO_ItemsDB.itemsSecondWeapon_WARRIOR.Count :
				(classIndex == 1 ? SO_ItemsDB.itemsSecondWeapon_ARCHER.Count :
					(classIndex == 2 ? SO_ItemsDB.itemsSecondWeapon_WIZARD.Count:
						(classIndex == 3 ? SO_ItemsDB.itemsSecondWeapon_HUNTER.Count :
							SO_ItemsDB.itemsSecondWeapon_NECROMANCER.Count)))) + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " + (classIndex == 0 ? SO_ItemsDB.equipmentSecondWeapon_WARRIOR.Length :
				(classIndex == 1 ? SO_ItemsDB.equipmentSecondWeapon_ARCHER.Length :
					(classIndex == 2 ? SO_ItemsDB.equipmentSecondWeapon_WIZARD.Length:
						(classIndex == 3 ? SO_ItemsDB.equipmentSecondWeapon_HUNTER.Length :
							SO_ItemsDB.equipmentSecondWeapon_NECROMANCER.Length))));
		}

		// Scrolls to the top and sizes the content for every row, found or not.
		ScrollContentTransform.localPosition = Vector2.zero;
		ScrollContentTransform.sizeDelta = new Vector2(ScrollContentTransform.sizeDelta.x, 130 * objectIndex);

		Invoke("GamepadShopSelection", 0.1f);
	}

	/// <summary>
	/// Redraws the four slot buttons from the equipped fields. Each durability is shown as the
	/// stored value minus 100 over the maximum, so 142 with a maximum of 50 shows 42/50. Empty
	/// slots show the default icon and no text. Weapon and second weapon use the fields of the
	/// class chosen right now.
	/// </summary>
	void UpdateEquipmentSlots()
	{
		//Head
		HeadButton.transform.GetChild(2).gameObject.SetActive(PlayerPrefs.GetInt("NewHead") == 1);
		if(Head == null)
		{
			HeadButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
			HeadDefaultIcon.SetActive(true);
			HeadButton.GetComponentInChildren<Text>().text = string.Empty;
		} else
		{
			HeadButton.transform.GetChild(0).GetComponent<Image>().sprite = Head.Icon;
			HeadButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
			HeadDefaultIcon.SetActive(false);
			HeadButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(Head.Name) - 100).ToString() + "/" + Head.maxDurability;
		}

		//Body
		BodyButton.transform.GetChild(2).gameObject.SetActive(PlayerPrefs.GetInt("NewBody") == 1);
		if(Body == null)
		{
			BodyButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
			BodyDefaultIcon.SetActive(true);
			BodyButton.GetComponentInChildren<Text>().text = string.Empty;
		} else
		{
			BodyButton.transform.GetChild(0).GetComponent<Image>().sprite = Body.Icon;
			BodyButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
			BodyDefaultIcon.SetActive(false);
			BodyButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(Body.Name) - 100).ToString() + "/" + Body.maxDurability;
		}

		// Read once here, so the weapon and second-weapon slots follow the class chosen at the
		// moment of the redraw.
		int classIndex = FindObjectOfType<ChoseCharsManager>().classIndex;

		//Weapon
		WeaponButton.transform.GetChild(2).gameObject.SetActive(PlayerPrefs.GetInt("NewWeapon" + classIndex) == 1);
		// Picks the equipped-weapon field of the chosen class to decide whether the slot is empty.
		if((classIndex == 0 && Weapon_WARRIOR == null) ||
		   (classIndex == 1 && Weapon_ARCHER == null) ||
		   (classIndex == 2 && Weapon_WIZARD == null) ||
		   (classIndex == 3 && Weapon_HUNTER == null) ||
		   (classIndex == 4 && Weapon_BERSERKER == null)||
		   (classIndex == 5 && Weapon_NECROMANCER == null))
		{
			WeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
			WeaponDefaultIcon.SetActive(true);
			WeaponButton.GetComponentInChildren<Text>().text = string.Empty;
		} else 
		{
			if(classIndex == 0)
			{
				WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_WARRIOR.Icon;
				WeaponButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(Weapon_WARRIOR.Name) - 100).ToString() + "/" + Weapon_WARRIOR.maxDurability;
			}
			if(classIndex == 1)
			{
				WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_ARCHER.Icon;
				WeaponButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(Weapon_ARCHER.Name) - 100).ToString() + "/" + Weapon_ARCHER.maxDurability;
			}
			if(classIndex == 2)
			{
				WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_WIZARD.Icon;
				WeaponButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(Weapon_WIZARD.Name) - 100).ToString() + "/" + Weapon_WIZARD.maxDurability;
			}
			if(classIndex == 3)
			{
				WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_HUNTER.Icon;
				WeaponButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(Weapon_HUNTER.Name) - 100).ToString() + "/" + Weapon_HUNTER.maxDurability;
			}
			if(classIndex == 4)
			{
				WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_BERSERKER.Icon;
				WeaponButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(Weapon_BERSERKER.Name) - 100).ToString() + "/" + Weapon_BERSERKER.maxDurability;
			}
			if(classIndex == 5)
			{
				WeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = Weapon_NECROMANCER.Icon;
				WeaponButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(Weapon_NECROMANCER.Name) - 100).ToString() + "/" + Weapon_NECROMANCER.maxDurability;
			}

			// The icon is made opaque only after the class branch above has set its sprite.
			WeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
			WeaponDefaultIcon.SetActive(false);
		}

		//Second Weapon
		if(classIndex == 4)
		{
			// Class 4 has no second weapon, so the slot is made unclickable with no icon, marker
			// or text; its default icon is left as it was.
			SecondWeaponButton.GetComponent<Button>().interactable = false;
			SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
			SecondWeaponButton.transform.GetChild(2).gameObject.SetActive(false);
			SecondWeaponButton.GetComponentInChildren<Text>().text = string.Empty;
		} else
		{
			// Re-enabled for every other class, because a switch away from class 4 would otherwise
			// leave it disabled.
			SecondWeaponButton.GetComponent<Button>().interactable = true;
			SecondWeaponButton.transform.GetChild(2).gameObject.SetActive(PlayerPrefs.GetInt("NewShield" + classIndex) == 1);
			// Empty when the chosen class's second-weapon field is null.
			if((classIndex == 0 && SecondWeapon_WARRIOR == null) ||
			   (classIndex == 1 && SecondWeapon_ARCHER == null) ||
			   (classIndex == 2 && SecondWeapon_WIZARD == null) ||
			   (classIndex == 3 && SecondWeapon_HUNTER == null) ||
			   (classIndex == 5 && SecondWeapon_NECROMANCER == null))
			{
				SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
				SecondWeaponButton.GetComponentInChildren<Text>().text = string.Empty;
				SecondDefaultIcon.SetActive(true);
			} else 
			{
				
				if(classIndex == 0)
				{
					SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_WARRIOR.Icon;
					SecondWeaponButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(SecondWeapon_WARRIOR.Name) - 100).ToString() + "/" + SecondWeapon_WARRIOR.maxDurability;
				}
				if(classIndex == 1)
				{
					SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_ARCHER.Icon;
					SecondWeaponButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(SecondWeapon_ARCHER.Name) - 100).ToString() + "/" + SecondWeapon_ARCHER.maxDurability;
				}
				if(classIndex == 2)
				{
					SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_WIZARD.Icon;
					SecondWeaponButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(SecondWeapon_WIZARD.Name) - 100).ToString() + "/" + SecondWeapon_WIZARD.maxDurability;
				}
				if(classIndex == 3)
				{
					SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_HUNTER.Icon;
					SecondWeaponButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(SecondWeapon_HUNTER.Name) - 100).ToString() + "/" + SecondWeapon_HUNTER.maxDurability;
				}
				if(classIndex == 5)
				{
					SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().sprite = SecondWeapon_NECROMANCER.Icon;
					SecondWeaponButton.GetComponentInChildren<Text>().text = (PlayerPrefs.GetInt(SecondWeapon_NECROMANCER.Name) - 100).ToString() + "/" + SecondWeapon_NECROMANCER.maxDurability;
				}
				SecondWeaponButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
				SecondDefaultIcon.SetActive(false);
			}
		}
	}

	
	/// <summary>
	/// Rebuilds the screen for the current tab. Usables and Passives get one row per found item;
	/// Equipment and Pets hide the list panel and show their own screens; Crystals shows the
	/// crystal shop and gates its buttons. It then restores the scroll offset from containerY,
	/// sizes the list from the rows built here and redraws the slots.
	/// </summary>
	public void UpdateShopDisplay()
	{		
		if (ScrollContentTransform.childCount > 0)
		{
			for (int i = ScrollContentTransform.childCount - 1; i >= 0; i--)
			{
				Object.Destroy(ScrollContentTransform.GetChild(i).gameObject);
			}
		}

		// counter counts the rows actually built, for the list height and the found total.
		// objectIndex counts every array entry, so a row's '~' suffix is its position in
		// usableItems or passiveItems even when earlier items are hidden. If only items 0 and 3
		// are found, counter ends at 2 and the rows are named ~0 and ~3.
		int counter = 0, objectIndex = 0;
		bool canBuy;
		int gems = PlayerPrefs.GetInt("gems");

		Debug.Log("updateShopDisplay");
		// Hidden here and shown again only by the Pets case.
		PetStatsScreen.SetActive(false);

		switch (tab)
		{
			//Equipment
			case shopTabs.Equipment:
			{
				Title.text = LanguageManager.Instance.GetTextValue("ui_shopEquipment");
				CrystalShop.SetActive(false);
				InventorySlotsScreen.SetActive(false);
				EquipmentShopScreen.SetActive(true);
				// The Equipment tab closes the list; equipment rows are built by ShowEquipmentShop
				// when a slot is opened.
				Shop.SetActive(false);
				UpdateEquipmentSlots();
				BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);
			}break;

			//Inverntory USABLES
			case shopTabs.Usables:
			case shopTabs.Passives:
			{
				// Only the Usables tab clears its new-item flag and badge.
				if(tab == shopTabs.Usables)
				{
					PlayerPrefs.SetInt("NewUsable", 0);
					NewUsables.gameObject.SetActive(false);
				}
				Title.text = LanguageManager.Instance.GetTextValue(tab == shopTabs.Usables ? "ui_shopUsables" : "ui_shopPassives");

				EquipmentShopScreen.SetActive(false);
				InventorySlotsScreen.SetActive(true);

				// The foreach casts every entry to SO_ItemUsable, so passive items must be usables
				// too.
				foreach (SO_ItemUsable i in tab == shopTabs.Usables ? SO_ItemsDB.usableItems : SO_ItemsDB.passiveItems)
				{
					// A value above 0 means found; items still at 0 are not listed at all.
					if (PlayerPrefs.GetInt(i.Name) > 0)
					{
						BuyButton buttonItem = Object.Instantiate(BuyButtonGO, ScrollContentTransform).GetComponent<BuyButton>();

						// An item with its own English title uses its own titles, chosen by 'lang'
						// (0 for English, otherwise Russian). Otherwise the title comes from the
						// localization key.
						if(!string.IsNullOrEmpty(i.TitleEN))
						{
							buttonItem.Title.text = PlayerPrefs.GetInt("lang") == 0 ? i.TitleEN : i.TitleRU;
						} else
						{
							buttonItem.Title.text = LanguageManager.Instance.GetTextValue("trash_" + i.Name);
						}

						// Unique usables cost the full PriceNormal; the others cost a tenth.
						if(i.unique)
						{
							buttonItem.Description.text = string.IsNullOrEmpty(i.DescriptionEN) ? LanguageManager.Instance.GetTextValue("itemUsableTypes_" + i.Name) : PlayerPrefs.GetInt("lang") == 0 ? i.DescriptionEN_short : i.DescriptionRU_short;

							buttonItem.Price.text = i.PriceNormal.ToString();

							canBuy = gems >= i.PriceNormal;

							//restrict buying, if no pet is active
							if(i.itemClass == ItemsClasses._OBLIVION &&
							   string.IsNullOrEmpty(PlayerPrefs.GetString("pet" + PlayerPrefs.GetInt("curChar"))))
							{
								// An empty string under 'pet' plus 'curChar', which BuyPetButton
								// writes when deselecting, counts as having no active pet.
								canBuy = false;
							}

							//restict active one type buff
							if(i.effect)
							{
								// Any usable already in the inventory whose effect has the same
								// buffType blocks this one, so each buff type can sit in the
								// inventory only once through this row.
								foreach(var j in SO_ItemsDB.items)
								{
									if(j is SO_ItemUsable && ((SO_ItemUsable)j).effect && ((SO_ItemUsable)j).effect.buffType == i.effect.buffType)
									{
										canBuy = false;
									}
								}
							}

							buttonItem.GetComponent<Button>().interactable = canBuy;
						}
						else
						{
							// Without its own description, a non-unique item is described by its
							// effect's buffType key, so such items need an effect assigned.
							buttonItem.Description.text = string.IsNullOrEmpty(i.DescriptionEN) ? LanguageManager.Instance.GetTextValue("itemUsableTypes_" + i.effect.buffType.ToString()) : PlayerPrefs.GetInt("lang") == 0 ? i.DescriptionEN_short : i.DescriptionRU_short;

							buttonItem.Price.text = (i.PriceNormal / 10).ToString();

							canBuy = gems >= i.PriceNormal / 10;

							//restict getting more than 1
							if(i.passive && PlayerPrefs.GetInt(i.Name) > 1)
							{
								// A passive stored at 2 or more is already held once (1 means
								// found only), so a second copy is blocked.
								canBuy = false;
							}
								
							// Also greyed out once the inventory holds eight items, the number of
							// slots DrawSlots draws.
							buttonItem.GetComponent<Button>().interactable = canBuy && SO_ItemsDB.items.Count < 8;
						}

						buttonItem.Icon.sprite = i.Icon;

						buttonItem.GetComponent<Button>().onClick.AddListener(() => { BuyItemButton(); });

						buttonItem.gameObject.name += "~" + objectIndex;
						counter++;
					}

					// Incremented for hidden items too, which keeps row suffixes aligned with
					// array positions.
					objectIndex++;
				}
				
				//Update found items number
				BuyGemsAdsWarn.text = LanguageManager.Instance.GetTextValue("ui_itemFoundedAll") + " " +  counter + " " + LanguageManager.Instance.GetTextValue("_outOf_CAPS") + " " + (tab == shopTabs.Usables ? SO_ItemsDB.usableItems.Length : SO_ItemsDB.passiveItems.Length);
				BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);

				CrystalShop.SetActive(false);
			}break;

			//PETS
			case shopTabs.Pets:
			{
				// The Pets tab shows the pet stats screen instead of the list, refreshed by
				// PetsCtrl.CheckMyPet; ShowPetsList builds the pet rows separately.
				Title.text = LanguageManager.Instance.GetTextValue("ui_shopPets");
				PetStatsScreen.SetActive(true);
				CrystalShop.SetActive(false);
				InventorySlotsScreen.SetActive(false);
				EquipmentShopScreen.SetActive(false);
				Shop.SetActive(false);

				BuyGemsAdsWarn.transform.parent.gameObject.SetActive(Shop.activeInHierarchy);

				PetsCtrl.CheckMyPet();
				Invoke("GamepadShopSelection", 0.1f);
			}break;

			//Crystals & Gold
			case shopTabs.Crystals:
			{
				DiscountText.SetActive(false);
				CrystalShop.SetActive(true);
				Shop.SetActive(false);
				EquipmentShopScreen.SetActive(false);
				InventorySlotsScreen.SetActive(true);
				// Crystal rows are fixed children of their own content, sized at 130 units each
				// like the list rows.
				CrystalsContentTransform.sizeDelta = new Vector2(CrystalsContentTransform.sizeDelta.x, 130 * CrystalsContentTransform.childCount);
				CrystalsContentTransform.localPosition = Vector2.zero;

				BuyGemsAdsWarn.transform.parent.gameObject.SetActive(true);
				BuyGemsAdsWarn.text = PlayerPrefs.GetInt("ads") == -1 || PlayerPrefs.GetInt("Ultimate") == 1 ? string.Empty: SmartLocalization.LanguageManager.Instance.GetTextValue("ui_adsWand");

				if(AdManager.Instance)
				{
					if(PlayerPrefs.GetInt("loadAds", 1) == 1)
					{
						rewardedCompleted.interactable = rewardViewedCounter <= 4 && AdManager.Instance.RewardedReady;
						// The 'free' label shows only when the reward button has just been made
						// clickable.
						FreeText.gameObject.SetActive(rewardViewedCounter <= 4 && rewardedCompleted.interactable);
						FreeGemsText.SetActive(true);
						DisabledGemsText.SetActive(false);
						DisabledText.SetActive(false);
					} else
					{
						FreeText.gameObject.SetActive(false);
						FreeGemsText.SetActive(false);
						DisabledGemsText.SetActive(true);
						DisabledText.SetActive(true);
						rewardedCompleted.interactable = false;
					}
				}

				if(goldToGemsButton.gameObject.activeInHierarchy)
				{
					// The exchange needs at least the 15000 gold that BuyGemsByGold takes.
					goldToGemsButton.interactable = PlayerPrefs.GetInt("money") >= 15000;
				}

				// Buying gold needs at least the 100 gems that BuyGold takes.
				if(gems >= 100)
				{
					goldButton.interactable = true;
				} else
				{
					goldButton.interactable = false;
				}

				// The crystal rows get their navigation after 0.1 s, the same delay used for the
				// list.
				Invoke("GamepadGemsSelection", 0.1f);
			}break;
		}

		// For tabs that build no rows counter stays 0, so the list content collapses to zero
		// height.
		ScrollContentTransform.localPosition = new Vector2(0, containerY);
		ScrollContentTransform.sizeDelta = new Vector2(ScrollContentTransform.sizeDelta.x, 130 * counter);

		DrawSlots();
	}

	/// <summary>
	/// Chains the interactable rows into an up/down sequence that skips disabled ones, then selects
	/// the first, or clears the selection when none is clickable. With rows 0 and 2 clickable and
	/// row 1 disabled, 0 moves down to 2 and 2 moves up to 0. Only selectOnUp and selectOnDown are
	/// changed; other directions keep the prefab settings.
	/// </summary>
	void GamepadShopSelection()
	{
		if(ScrollContentTransform.gameObject.activeInHierarchy && ScrollContentTransform.childCount > 0)
		{
			Navigation pNav;
			bool ready = false;
			int firstSelectable = -1, lastInteract = -1;

			for(int i = 0; i < ScrollContentTransform.childCount; i++)
			{
				if(ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>()
				   && ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>().interactable)
				{
					if(!ready)
					{
						firstSelectable = i;
						ready = true;
					}

					// Navigation is a struct, so each change is made on a copy and assigned back
					// to the button; editing the property in place would not stick.
					pNav = ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation;

					if(lastInteract != -1)
					{
						pNav.selectOnUp = ScrollContentTransform.GetChild(lastInteract).gameObject.GetComponent<Button>();
						ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation = pNav;

						pNav = ScrollContentTransform.GetChild(lastInteract).gameObject.GetComponent<Button>().navigation;
						pNav.selectOnDown = ScrollContentTransform.GetChild(i).gameObject.GetComponent<Button>();
						ScrollContentTransform.GetChild(lastInteract).gameObject.GetComponent<Button>().navigation = pNav;
					}

					lastInteract = i;
				}
			}

			if(firstSelectable != -1)
			{
				FindObjectOfType<EventSystem>().SetSelectedGameObject(ScrollContentTransform.GetChild(firstSelectable).gameObject);
			} else
			{
				FindObjectOfType<EventSystem>().SetSelectedGameObject(null);
			}
		}
	}

	/// <summary>
	/// Same chaining for the crystal shop rows. Any row whose PlatformTool has Android unset is
	/// made unclickable first, so the chain skips it.
	/// </summary>
	void GamepadGemsSelection()
	{
		if(CrystalsContentTransform.gameObject.activeInHierarchy && CrystalsContentTransform.childCount > 0)
		{
			Navigation pNav;
			bool ready = false;
			int firstSelectable = -1, lastInteract = -1;
			
			for(int i = 0; i < CrystalsContentTransform.childCount; i++)
			{
				if(CrystalsContentTransform.GetChild(i).gameObject.GetComponent<PlatformTool>() && !CrystalsContentTransform.GetChild(i).gameObject.GetComponent<PlatformTool>().Android)
				{
					CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().interactable = false;
				}

				if(CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>()
				   && CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().interactable)
				{
					if(!ready)
					{
						firstSelectable = i;
						ready = true;
					}
					
					pNav = CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation;
					
					if(lastInteract != -1)
					{
						pNav.selectOnUp = CrystalsContentTransform.GetChild(lastInteract).gameObject.GetComponent<Button>();
						CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>().navigation = pNav;
						
						pNav = CrystalsContentTransform.GetChild(lastInteract).gameObject.GetComponent<Button>().navigation;
						pNav.selectOnDown = CrystalsContentTransform.GetChild(i).gameObject.GetComponent<Button>();
						CrystalsContentTransform.GetChild(lastInteract).gameObject.GetComponent<Button>().navigation = pNav;
					}
					
					lastInteract = i;
				}
			}
			
			if(firstSelectable != -1)
			{
				FindObjectOfType<EventSystem>().SetSelectedGameObject(CrystalsContentTransform.GetChild(firstSelectable).gameObject);
			} else
			{
				FindObjectOfType<EventSystem>().SetSelectedGameObject(null);
			}
		}
	}

	/// <summary>
	/// Shows the first eight inventory items as grey-tinted icons and clears the remaining slots;
	/// items past the eighth stay in the list but are not drawn.
	/// </summary>
	public void DrawSlots()
	{
		for (int i = 0; i < 8; i++)
		{
			if (i < SO_ItemsDB.items.Count)
			{
				slots[i].transform.GetChild(0).GetComponent<Image>().color = Color.grey;
				slots[i].transform.GetChild(0).GetComponent<Image>().sprite = SO_ItemsDB.items[i].Icon;
			}
			else
			{
				slots[i].transform.GetChild(0).GetComponent<Image>().color = Color.clear;
			}
		}
	}

	/// <summary>
	/// Recovers the array position from the '~' suffix of the EventSystem's selected object,
	/// relying on the clicked row being selected. It then opens the confirm with the price
	/// WarningComplete will charge. Reset and level items show their full PriceNormal with the
	/// class name from charClass, and so do unique items; the others show a tenth.
	/// </summary>
	public void BuyItemButton()
	{
		// The last '~' part is taken, so a prefab name that itself contains '~' does not shift the
		// parsed number.
		string[] nameParts = EventSystem.current.currentSelectedGameObject.name.Split('~');
		
		index = int.Parse(nameParts[nameParts.Length - 1]);

		if (tab == ItemsShopManager.shopTabs.Usables)
		{
			if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVION)
				ShowWarning(LanguageManager.Instance.GetTextValue("ui_resSkills") + " " + charClass() + " " + LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
			
			else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVIONGREAT)
				ShowWarning(LanguageManager.Instance.GetTextValue("ui_resSkillsBack") + " " + charClass() + " " + LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
			
			else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP)
				ShowWarning(LanguageManager.Instance.GetTextValue("ui_buySkill") + " " + charClass() + " " + LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
			else if (SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP_GREAT)
				ShowWarning(LanguageManager.Instance.GetTextValue("ui_buySkillGreat") + " " + charClass() + " " + LanguageManager.Instance.GetTextValue("ui_buyBy") + " " + SO_ItemsDB.usableItems[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
			else if (SO_ItemsDB.usableItems[index].unique)
				ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.usableItems[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
			else
				ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.usableItems[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
		}
		else if (tab == ItemsShopManager.shopTabs.Passives)
		{
			if (SO_ItemsDB.passiveItems[index].unique)
				ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.passiveItems[index].PriceNormal + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
			else
				ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.passiveItems[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
		}
	}

	/// <summary>
	/// Handles a pet row. A bought pet (negative) becomes the selected one, and the previously
	/// selected pet goes back to -1 so only one is active per character. The selected pet
	/// (positive) is deselected and the active-pet key emptied. An unbought pet (0) opens the
	/// purchase confirm for mobPrice.
	/// </summary>
	public void BuyPetButton()
	{
		string[] nameParts = EventSystem.current.currentSelectedGameObject.name.Split('~');
		
		index = int.Parse(nameParts[nameParts.Length - 1]);

		Mob petMob = PetsDB.Instance.GetPet((PetsDB.Pets)index).GetComponent<Mob>();

		if(PlayerPrefs.GetInt(petMob.creatureID + PlayerPrefs.GetInt("curChar")) < 0)
		{
			//unselect the previously selected pet, only one pet can be active
			if(PlayerPrefs.GetString("pet" + PlayerPrefs.GetInt("curChar")) != string.Empty)
			{
				// The 'pet' key holds the full prefs key of the active pet, so that key can be set
				// back to bought (-1) directly.
				PlayerPrefs.SetInt(PlayerPrefs.GetString("pet" + PlayerPrefs.GetInt("curChar")), -1);
			}
			// Stores this pet's full key, creatureID followed by 'curChar', as the active pet for
			// the current character.
			PlayerPrefs.SetString("pet" + PlayerPrefs.GetInt("curChar"), petMob.creatureID + PlayerPrefs.GetInt("curChar"));

			PlayerPrefs.SetInt(petMob.creatureID + PlayerPrefs.GetInt("curChar"), 1);
			UpdateShopDisplay();
		} else if(PlayerPrefs.GetInt(petMob.creatureID + PlayerPrefs.GetInt("curChar")) > 0)
		{
			// Deselecting leaves the pet bought (-1) and clears the active-pet key.
			PlayerPrefs.SetInt(petMob.creatureID + PlayerPrefs.GetInt("curChar"), -1);
			PlayerPrefs.SetString("pet" + PlayerPrefs.GetInt("curChar"), string.Empty);
			UpdateShopDisplay();
		} else
		{
			ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + petMob.mobPrice + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");		
		}
	}

	/// <summary>
	/// Acts on the open equipment list. An owned item (negative) is equipped, and the previous item
	/// turns back into an owned negative value. Clicking the equipped item unequips it. Any other
	/// item opens the purchase confirm at a tenth of its price. Durability carries across: an
	/// equipped 140 becomes -40, and an owned -25 becomes 125.
	/// </summary>
	public void BuyEquipmentButton()
	{
		string[] nameParts = EventSystem.current.currentSelectedGameObject.name.Split('~');

		index = int.Parse(nameParts[nameParts.Length - 1]);
		
		//equipment		
		switch(equipmentTab)
		{	
		case equipmentTypes.Head:
		// default shares the head branch, although each enum value has its own case.
		default:
		{
			if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentHead[index].Name) < 0)
			{
				if(Head != null)
				{
					print("Old head: " + -(PlayerPrefs.GetInt(Head.Name) - 100));
					// Stores -(value - 100), so an equipped 140 becomes -40, owned with 40
					// durability left.
					PlayerPrefs.SetInt(Head.Name, -(PlayerPrefs.GetInt(Head.Name) - 100));
				}
				
				Head = SO_ItemsDB.equipmentHead[index];
				
				print("New head: " + (Mathf.Abs(PlayerPrefs.GetInt(Head.Name)) + 100));
				// Stores Abs(value) + 100, so an owned -25 becomes 125, equipped with 25 left.
				PlayerPrefs.SetInt(Head.Name, Mathf.Abs(PlayerPrefs.GetInt(Head.Name)) + 100);
				UpdateShopDisplay();
			} else if(SO_ItemsDB.equipmentHead[index] == Head)
			{
				PlayerPrefs.SetInt(Head.Name, -(PlayerPrefs.GetInt(Head.Name) - 100));
				Head = null;
				UpdateShopDisplay();
			} else
			{
				ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentHead[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
			}
		}break;
		case equipmentTypes.Body:
		{
			if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentBody[index].Name) < 0)
			{
				if(Body != null)
				{
					print("Old body: " + -(PlayerPrefs.GetInt(Body.Name) - 100));
					PlayerPrefs.SetInt(Body.Name, -(PlayerPrefs.GetInt(Body.Name) - 100));
				}
				
				Body = SO_ItemsDB.equipmentBody[index];
				
				print("New body: " + (Mathf.Abs(PlayerPrefs.GetInt(Body.Name)) + 100));
				PlayerPrefs.SetInt(Body.Name, Mathf.Abs(PlayerPrefs.GetInt(Body.Name)) + 100);
				UpdateShopDisplay();
			} else if(SO_ItemsDB.equipmentBody[index] == Body)
			{
				PlayerPrefs.SetInt(Body.Name, -(PlayerPrefs.GetInt(Body.Name) - 100));
				Body = null;
				UpdateShopDisplay();
			} else
			{
				ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentBody[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
			}
		}break;
		case equipmentTypes.Weapon:
		{
			// Uses the class chosen now, which must be the class the list was built for, since
			// index refers to that class's array.
			switch(FindObjectOfType<ChoseCharsManager>().classIndex)
			{
			case 0:
			{
				if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentWeapon_WARRIOR[index].Name) < 0)
				{
					if(Weapon_WARRIOR != null)
					{
						print("Old Weapon: " + -(PlayerPrefs.GetInt(Weapon_WARRIOR.Name) - 100));
						PlayerPrefs.SetInt(Weapon_WARRIOR.Name, -(PlayerPrefs.GetInt(Weapon_WARRIOR.Name) - 100));
					}
					
					Weapon_WARRIOR = SO_ItemsDB.equipmentWeapon_WARRIOR[index];
					
					print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(Weapon_WARRIOR.Name)) + 100));
					PlayerPrefs.SetInt(Weapon_WARRIOR.Name, Mathf.Abs(PlayerPrefs.GetInt(Weapon_WARRIOR.Name)) + 100);
					UpdateShopDisplay();
				} else if(SO_ItemsDB.equipmentWeapon_WARRIOR[index] == Weapon_WARRIOR)
				{
					PlayerPrefs.SetInt(Weapon_WARRIOR.Name, -(PlayerPrefs.GetInt(Weapon_WARRIOR.Name) - 100));
					Weapon_WARRIOR = null;
					UpdateShopDisplay();
				} else
				{
					ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_WARRIOR[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
				}
			}break;
			case 1:
			{
				if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentWeapon_ARCHER[index].Name) < 0)
				{
					if(Weapon_ARCHER != null)
					{
						print("Old Weapon: " + -(PlayerPrefs.GetInt(Weapon_ARCHER.Name) - 100));
						PlayerPrefs.SetInt(Weapon_ARCHER.Name, -(PlayerPrefs.GetInt(Weapon_ARCHER.Name) - 100));
					}
					
					Weapon_ARCHER = SO_ItemsDB.equipmentWeapon_ARCHER[index];
					
					print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(Weapon_ARCHER.Name)) + 100));
					PlayerPrefs.SetInt(Weapon_ARCHER.Name, Mathf.Abs(PlayerPrefs.GetInt(Weapon_ARCHER.Name)) + 100);
					UpdateShopDisplay();
				} else if(SO_ItemsDB.equipmentWeapon_ARCHER[index] == Weapon_ARCHER)
				{
					PlayerPrefs.SetInt(Weapon_ARCHER.Name, -(PlayerPrefs.GetInt(Weapon_ARCHER.Name) - 100));
					Weapon_ARCHER = null;
					UpdateShopDisplay();
				} else
				{
					ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_ARCHER[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
				}
			}break;
			case 2:
			{
				if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentWeapon_WIZARD[index].Name) < 0)
				{
					if(Weapon_WIZARD != null)
					{
						print("Old Weapon: " + -(PlayerPrefs.GetInt(Weapon_WIZARD.Name) - 100));
						PlayerPrefs.SetInt(Weapon_WIZARD.Name, -(PlayerPrefs.GetInt(Weapon_WIZARD.Name) - 100));
					}
					
					Weapon_WIZARD = SO_ItemsDB.equipmentWeapon_WIZARD[index];
					
					print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(Weapon_WIZARD.Name)) + 100));
					PlayerPrefs.SetInt(Weapon_WIZARD.Name, Mathf.Abs(PlayerPrefs.GetInt(Weapon_WIZARD.Name)) + 100);
					UpdateShopDisplay();
				} else if(SO_ItemsDB.equipmentWeapon_WIZARD[index] == Weapon_WIZARD)
				{
					PlayerPrefs.SetInt(Weapon_WIZARD.Name, -(PlayerPrefs.GetInt(Weapon_WIZARD.Name) - 100));
					Weapon_WIZARD = null;
					UpdateShopDisplay();
				} else
				{
					ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_WIZARD[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
				}
			}break;
			case 3:
			{
				if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentWeapon_HUNTER[index].Name) < 0)
				{
					if(Weapon_HUNTER != null)
					{
						print("Old Weapon: " + -(PlayerPrefs.GetInt(Weapon_HUNTER.Name) - 100));
						PlayerPrefs.SetInt(Weapon_HUNTER.Name, -(PlayerPrefs.GetInt(Weapon_HUNTER.Name) - 100));
					}
					
					Weapon_HUNTER = SO_ItemsDB.equipmentWeapon_HUNTER[index];
					
					print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(Weapon_HUNTER.Name)) + 100));
					PlayerPrefs.SetInt(Weapon_HUNTER.Name, Mathf.Abs(PlayerPrefs.GetInt(Weapon_HUNTER.Name)) + 100);
					UpdateShopDisplay();
				} else if(SO_ItemsDB.equipmentWeapon_HUNTER[index] == Weapon_HUNTER)
				{
					PlayerPrefs.SetInt(Weapon_HUNTER.Name, -(PlayerPrefs.GetInt(Weapon_HUNTER.Name) - 100));
					Weapon_HUNTER = null;
					UpdateShopDisplay();
				} else
				{
					ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_HUNTER[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
				}
			}break;
			case 4:
			{
				if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentWeapon_BERSERKER[index].Name) < 0)
				{
					if(Weapon_BERSERKER != null)
					{
						print("Old Weapon: " + -(PlayerPrefs.GetInt(Weapon_BERSERKER.Name) - 100));
						PlayerPrefs.SetInt(Weapon_BERSERKER.Name, -(PlayerPrefs.GetInt(Weapon_BERSERKER.Name) - 100));
					}
					
					Weapon_BERSERKER = SO_ItemsDB.equipmentWeapon_BERSERKER[index];
					
					print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(Weapon_BERSERKER.Name)) + 100));
					PlayerPrefs.SetInt(Weapon_BERSERKER.Name, Mathf.Abs(PlayerPrefs.GetInt(Weapon_BERSERKER.Name)) + 100);
					UpdateShopDisplay();
				} else if(SO_ItemsDB.equipmentWeapon_BERSERKER[index] == Weapon_BERSERKER)
				{
					PlayerPrefs.SetInt(Weapon_BERSERKER.Name, -(PlayerPrefs.GetInt(Weapon_BERSERKER.Name) - 100));
					Weapon_BERSERKER = null;
					UpdateShopDisplay();
				} else
				{
					ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_BERSERKER[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
				}
			}break;
			case 5:
			{
				if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentWeapon_NECROMANCER[index].Name) < 0)
				{
					if(Weapon_NECROMANCER != null)
					{
						print("Old Weapon: " + -(PlayerPrefs.GetInt(Weapon_NECROMANCER.Name) - 100));
						PlayerPrefs.SetInt(Weapon_NECROMANCER.Name, -(PlayerPrefs.GetInt(Weapon_NECROMANCER.Name) - 100));
					}
					
					Weapon_NECROMANCER = SO_ItemsDB.equipmentWeapon_NECROMANCER[index];
					
					print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(Weapon_NECROMANCER.Name)) + 100));
					PlayerPrefs.SetInt(Weapon_NECROMANCER.Name, Mathf.Abs(PlayerPrefs.GetInt(Weapon_NECROMANCER.Name)) + 100);
					UpdateShopDisplay();
				} else if(SO_ItemsDB.equipmentWeapon_NECROMANCER[index] == Weapon_NECROMANCER)
				{
					PlayerPrefs.SetInt(Weapon_NECROMANCER.Name, -(PlayerPrefs.GetInt(Weapon_NECROMANCER.Name) - 100));
					Weapon_NECROMANCER = null;
					UpdateShopDisplay();
				} else
				{
					ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentWeapon_NECROMANCER[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
				}
			}break;
			}
		}break;
		case equipmentTypes.SecondWeapon:
		{
			// There is no case for class 4, which has no second weapon, so a click does nothing
			// for it.
			switch(FindObjectOfType<ChoseCharsManager>().classIndex)
			{
			case 0:
			{
				if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_WARRIOR[index].Name) < 0)
				{
					if(SecondWeapon_WARRIOR != null)
					{
						print("Old body: " + -(PlayerPrefs.GetInt(SecondWeapon_WARRIOR.Name) - 100));
						PlayerPrefs.SetInt(SecondWeapon_WARRIOR.Name, -(PlayerPrefs.GetInt(SecondWeapon_WARRIOR.Name) - 100));
					}
					
					SecondWeapon_WARRIOR = SO_ItemsDB.equipmentSecondWeapon_WARRIOR[index];
					
					print("New body: " + (Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_WARRIOR.Name)) + 100));
					PlayerPrefs.SetInt(SecondWeapon_WARRIOR.Name, Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_WARRIOR.Name)) + 100);
					UpdateShopDisplay();
				} else if(SO_ItemsDB.equipmentSecondWeapon_WARRIOR[index] == SecondWeapon_WARRIOR)
				{
					PlayerPrefs.SetInt(SecondWeapon_WARRIOR.Name, -(PlayerPrefs.GetInt(SecondWeapon_WARRIOR.Name) - 100));
					SecondWeapon_WARRIOR = null;
					UpdateShopDisplay();
				} else
				{
					ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentSecondWeapon_WARRIOR[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
				}
			}break;
			case 1:
			{
				if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_ARCHER[index].Name) < 0)
				{
					if(SecondWeapon_ARCHER != null)
					{
						print("Old body: " + -(PlayerPrefs.GetInt(SecondWeapon_ARCHER.Name) - 100));
						PlayerPrefs.SetInt(SecondWeapon_ARCHER.Name, -(PlayerPrefs.GetInt(SecondWeapon_ARCHER.Name) - 100));
					}
					
					SecondWeapon_ARCHER = SO_ItemsDB.equipmentSecondWeapon_ARCHER[index];
					
					print("New body: " + (Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_ARCHER.Name)) + 100));
					PlayerPrefs.SetInt(SecondWeapon_ARCHER.Name, Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_ARCHER.Name)) + 100);
					UpdateShopDisplay();
				} else if(SO_ItemsDB.equipmentSecondWeapon_ARCHER[index] == SecondWeapon_ARCHER)
				{
					PlayerPrefs.SetInt(SecondWeapon_ARCHER.Name, -(PlayerPrefs.GetInt(SecondWeapon_ARCHER.Name) - 100));
					SecondWeapon_ARCHER = null;
					UpdateShopDisplay();
				} else
				{
					ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentSecondWeapon_ARCHER[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
				}
			}break;
			case 2:
			{
				if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_WIZARD[index].Name) < 0)
				{
					if(SecondWeapon_WIZARD != null)
					{
						print("Old body: " + -(PlayerPrefs.GetInt(SecondWeapon_WIZARD.Name) - 100));
						PlayerPrefs.SetInt(SecondWeapon_WIZARD.Name, -(PlayerPrefs.GetInt(SecondWeapon_WIZARD.Name) - 100));
					}
					
					SecondWeapon_WIZARD = SO_ItemsDB.equipmentSecondWeapon_WIZARD[index];
					
					print("New body: " + (Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_WIZARD.Name)) + 100));
					PlayerPrefs.SetInt(SecondWeapon_WIZARD.Name, Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_WIZARD.Name)) + 100);
					UpdateShopDisplay();
				} else if(SO_ItemsDB.equipmentSecondWeapon_WIZARD[index] == SecondWeapon_WIZARD)
				{
					PlayerPrefs.SetInt(SecondWeapon_WIZARD.Name, -(PlayerPrefs.GetInt(SecondWeapon_WIZARD.Name) - 100));
					SecondWeapon_WIZARD = null;
					UpdateShopDisplay();
				} else
				{
					ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentSecondWeapon_WIZARD[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
				}
			}break;
			case 3:
			{
				if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_HUNTER[index].Name) < 0)
				{
					if(SecondWeapon_HUNTER != null)
					{
						print("Old body: " + -(PlayerPrefs.GetInt(SecondWeapon_HUNTER.Name) - 100));
						PlayerPrefs.SetInt(SecondWeapon_HUNTER.Name, -(PlayerPrefs.GetInt(SecondWeapon_HUNTER.Name) - 100));
					}
					
					SecondWeapon_HUNTER = SO_ItemsDB.equipmentSecondWeapon_HUNTER[index];
					
					print("New body: " + (Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_HUNTER.Name)) + 100));
					PlayerPrefs.SetInt(SecondWeapon_HUNTER.Name, Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_HUNTER.Name)) + 100);
					UpdateShopDisplay();
				} else if(SO_ItemsDB.equipmentSecondWeapon_HUNTER[index] == SecondWeapon_HUNTER)
				{
					PlayerPrefs.SetInt(SecondWeapon_HUNTER.Name, -(PlayerPrefs.GetInt(SecondWeapon_HUNTER.Name) - 100));
					SecondWeapon_HUNTER = null;
					UpdateShopDisplay();
				} else
				{
					ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentSecondWeapon_HUNTER[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
				}
			}break;
			case 5:
			{
				if(PlayerPrefs.GetInt(SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[index].Name) < 0)
				{
					if(SecondWeapon_NECROMANCER != null)
					{
						print("Old body: " + -(PlayerPrefs.GetInt(SecondWeapon_NECROMANCER.Name) - 100));
						PlayerPrefs.SetInt(SecondWeapon_NECROMANCER.Name, -(PlayerPrefs.GetInt(SecondWeapon_NECROMANCER.Name) - 100));
					}
					
					SecondWeapon_NECROMANCER = SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[index];
					
					print("New body: " + (Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_NECROMANCER.Name)) + 100));
					PlayerPrefs.SetInt(SecondWeapon_NECROMANCER.Name, Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_NECROMANCER.Name)) + 100);
					UpdateShopDisplay();
				} else if(SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[index] == SecondWeapon_NECROMANCER)
				{
					PlayerPrefs.SetInt(SecondWeapon_NECROMANCER.Name, -(PlayerPrefs.GetInt(SecondWeapon_NECROMANCER.Name) - 100));
					SecondWeapon_NECROMANCER = null;
					UpdateShopDisplay();
				} else
				{
					ShowWarning(LanguageManager.Instance.GetTextValue("ui_buy") + " " + SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[index].PriceNormal / 10 + " " + LanguageManager.Instance.GetTextValue("ui_gems") + "?");
				}
			}break;
			}
		}break;
	}
	}

	/// <summary>
	/// Returns the localized name of the chosen class for indices 0 to 5 and '???' for any other
	/// index.
	/// </summary>
	string charClass()
	{
		int classIndex = FindObjectOfType<ChoseCharsManager>().classIndex;
		
		if (classIndex == 0)
			return LanguageManager.Instance.GetTextValue("WARRIOR");
		else if (classIndex == 1)
			return LanguageManager.Instance.GetTextValue("ARCHER");
		else if (classIndex == 2)
			return LanguageManager.Instance.GetTextValue("WIZARD");
		else if (classIndex == 3)
			return LanguageManager.Instance.GetTextValue("HUNTER");
		else if (classIndex == 4)
			return LanguageManager.Instance.GetTextValue("BERSERKER");
		else if (classIndex == 5)
			return LanguageManager.Instance.GetTextValue("NECROMANCER");
		else 
			return "???";
	}

	/// <summary>
	/// Removes the static event handler so later purchases do not reach a destroyed shop.
	/// </summary>
	void OnDestroy()
	{
		PurchaseManager.OnPurchaseConsumable -= IAP_BuyGems;
	}

	/// <summary>
	/// Only fills and shows the confirm text; the purchase or sale itself happens in
	/// WarningComplete with index, tab and equipmentTab as they stand when it runs.
	/// </summary>
	public void ShowWarning(string text)
	{
		BuyWarning.SetActive(true);
		BuyWarning.GetComponentInChildren<Text>().text = text;
	}

	/// <summary>
	/// Settles the pending confirm. With the list panel open it buys the item at index for the
	/// current tab; with the panel closed it sells back inventory item index. Afterwards it plays
	/// the buy sound, hides the confirm, refreshes the gem text, closes the list unless a level-up
	/// usable was bought, redraws the slots and, if the list is still open, rebuilds it at the
	/// saved scroll offset.
	/// </summary>
	public void WarningComplete()
	{
		if (Shop.activeInHierarchy)
		{
			// Equipment purchase: the old equipped item becomes an owned negative value, the new
			// item is stored as maxDurability + 100 (full and equipped, so a maximum of 60 gives
			// 160), and a tenth of PriceNormal comes off the gems.
			if (tab == shopTabs.Equipment)
			{
				switch(equipmentTab)
				{	
				case equipmentTypes.Head:
				default:
				{
					if(Head != null)
					{
						print("Old head: " + -(PlayerPrefs.GetInt(Head.Name) - 100));
						PlayerPrefs.SetInt(Head.Name, -(PlayerPrefs.GetInt(Head.Name) - 100));
					}

					Head = SO_ItemsDB.equipmentHead[index];

					print("New head: " + (Mathf.Abs(PlayerPrefs.GetInt(Head.Name)) + 100));
					PlayerPrefs.SetInt(Head.Name, Head.maxDurability + 100);

					// Relies on the row having been clickable only when the gems covered this
					// tenth; the balance is not checked again here.
					PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - Head.PriceNormal / 10);

					// The event receives the same tenth that was deducted, cast to uint.
					AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(Head.PriceNormal / 10));

					UpdateShopDisplay();
				}break;
				case equipmentTypes.Body:
				{
					if(Body != null)
					{
						print("Old head: " + -(PlayerPrefs.GetInt(Body.Name) - 100));
						PlayerPrefs.SetInt(Body.Name, -(PlayerPrefs.GetInt(Body.Name) - 100));
					}

					Body = SO_ItemsDB.equipmentBody[index];

					print("New head: " + (Mathf.Abs(PlayerPrefs.GetInt(Body.Name)) + 100));
					PlayerPrefs.SetInt(Body.Name, Body.maxDurability + 100);

					PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - Body.PriceNormal / 10);

					AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(Body.PriceNormal / 10));

					UpdateShopDisplay();
				}break;
				case equipmentTypes.Weapon:
				{
					// Weapon and second weapon use the chosen class's array, which must match the
					// list that index was parsed from.
					switch(FindObjectOfType<ChoseCharsManager>().classIndex)
					{
					case 0:
					{
						if(Weapon_WARRIOR != null)
						{
							print("Old head: " + -(PlayerPrefs.GetInt(Weapon_WARRIOR.Name) - 100));
							PlayerPrefs.SetInt(Weapon_WARRIOR.Name, -(PlayerPrefs.GetInt(Weapon_WARRIOR.Name) - 100));
						}
						
						Weapon_WARRIOR = SO_ItemsDB.equipmentWeapon_WARRIOR[index];
						
						print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(Weapon_WARRIOR.Name)) + 100));
						PlayerPrefs.SetInt(Weapon_WARRIOR.Name, Weapon_WARRIOR.maxDurability + 100);
						
						PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - Weapon_WARRIOR.PriceNormal / 10);
						
						AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(Weapon_WARRIOR.PriceNormal / 10));
						
						UpdateShopDisplay();
					}break;
					case 1:
					{
						if(Weapon_ARCHER != null)
						{
							print("Old head: " + -(PlayerPrefs.GetInt(Weapon_ARCHER.Name) - 100));
							PlayerPrefs.SetInt(Weapon_ARCHER.Name, -(PlayerPrefs.GetInt(Weapon_ARCHER.Name) - 100));
						}
						
						Weapon_ARCHER = SO_ItemsDB.equipmentWeapon_ARCHER[index];
						
						print("New Weapon: " + Weapon_ARCHER.maxDurability + 100);
						PlayerPrefs.SetInt(Weapon_ARCHER.Name, Weapon_ARCHER.maxDurability + 100);
						
						PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - Weapon_ARCHER.PriceNormal / 10);
						
						AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(Weapon_ARCHER.PriceNormal / 10));
						
						UpdateShopDisplay();
					}break;
					case 2:
					{
						if(Weapon_WIZARD != null)
						{
							print("Old head: " + -(PlayerPrefs.GetInt(Weapon_WIZARD.Name) - 100));
							PlayerPrefs.SetInt(Weapon_WIZARD.Name, -(PlayerPrefs.GetInt(Weapon_WIZARD.Name) - 100));
						}
						
						Weapon_WIZARD = SO_ItemsDB.equipmentWeapon_WIZARD[index];
						
						print("New Weapon: " + Weapon_WIZARD.maxDurability + 100);
						PlayerPrefs.SetInt(Weapon_WIZARD.Name, Weapon_WIZARD.maxDurability + 100);
						
						PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - Weapon_WIZARD.PriceNormal / 10);
						
						AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(Weapon_WIZARD.PriceNormal / 10));
						
						UpdateShopDisplay();
					}break;
					case 3:
					{
						if(Weapon_HUNTER != null)
						{
							print("Old head: " + -(PlayerPrefs.GetInt(Weapon_HUNTER.Name) - 100));
							PlayerPrefs.SetInt(Weapon_HUNTER.Name, -(PlayerPrefs.GetInt(Weapon_HUNTER.Name) - 100));
						}
						
						Weapon_HUNTER = SO_ItemsDB.equipmentWeapon_HUNTER[index];
						
						print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(Weapon_HUNTER.Name)) + 100));
						PlayerPrefs.SetInt(Weapon_HUNTER.Name, Weapon_HUNTER.maxDurability + 100);
						
						PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - Weapon_HUNTER.PriceNormal / 10);
						
						AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(Weapon_HUNTER.PriceNormal / 10));
						
						UpdateShopDisplay();
					}break;
					case 4:
					{
						if(Weapon_BERSERKER != null)
						{
							print("Old head: " + -(PlayerPrefs.GetInt(Weapon_BERSERKER.Name) - 100));
							PlayerPrefs.SetInt(Weapon_BERSERKER.Name, -(PlayerPrefs.GetInt(Weapon_BERSERKER.Name) - 100));
						}
						
						Weapon_BERSERKER = SO_ItemsDB.equipmentWeapon_BERSERKER[index];
						
						print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(Weapon_BERSERKER.Name)) + 100));
						PlayerPrefs.SetInt(Weapon_BERSERKER.Name, Weapon_BERSERKER.maxDurability + 100);
						
						PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - Weapon_BERSERKER.PriceNormal / 10);
						
						AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(Weapon_BERSERKER.PriceNormal / 10));
						
						UpdateShopDisplay();
					}break;
					case 5:
					{
						if(Weapon_NECROMANCER != null)
						{
							print("Old head: " + -(PlayerPrefs.GetInt(Weapon_NECROMANCER.Name) - 100));
							PlayerPrefs.SetInt(Weapon_NECROMANCER.Name, -(PlayerPrefs.GetInt(Weapon_NECROMANCER.Name) - 100));
						}
						
						Weapon_NECROMANCER = SO_ItemsDB.equipmentWeapon_NECROMANCER[index];
						
						print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(Weapon_NECROMANCER.Name)) + 100));
						PlayerPrefs.SetInt(Weapon_NECROMANCER.Name, Weapon_NECROMANCER.maxDurability + 100);
						
						PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - Weapon_NECROMANCER.PriceNormal / 10);
						
						AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(Weapon_NECROMANCER.PriceNormal / 10));
						
						UpdateShopDisplay();
					}break;
					}
				}break;
				case equipmentTypes.SecondWeapon:
				{
					// There is no class 4 case, so nothing is bought or charged for it.
					switch(FindObjectOfType<ChoseCharsManager>().classIndex)
					{
					case 0:
					{
						if(SecondWeapon_WARRIOR != null)
						{
							print("Old head: " + -(PlayerPrefs.GetInt(SecondWeapon_WARRIOR.Name) - 100));
							PlayerPrefs.SetInt(SecondWeapon_WARRIOR.Name, -(PlayerPrefs.GetInt(SecondWeapon_WARRIOR.Name) - 100));
						}
						
						SecondWeapon_WARRIOR = SO_ItemsDB.equipmentSecondWeapon_WARRIOR[index];
						
						print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_WARRIOR.Name)) + 100));
						PlayerPrefs.SetInt(SecondWeapon_WARRIOR.Name, SecondWeapon_WARRIOR.maxDurability + 100);

						PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SecondWeapon_WARRIOR.PriceNormal / 10);

						AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(SecondWeapon_WARRIOR.PriceNormal / 10));

						UpdateShopDisplay();
					}break;
					case 1:
					{
						if(SecondWeapon_ARCHER != null)
						{
							print("Old head: " + -(PlayerPrefs.GetInt(SecondWeapon_ARCHER.Name) - 100));
							PlayerPrefs.SetInt(SecondWeapon_ARCHER.Name, -(PlayerPrefs.GetInt(SecondWeapon_ARCHER.Name) - 100));
						}
						
						SecondWeapon_ARCHER = SO_ItemsDB.equipmentSecondWeapon_ARCHER[index];
						
						print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_ARCHER.Name)) + 100));
						PlayerPrefs.SetInt(SecondWeapon_ARCHER.Name, SecondWeapon_ARCHER.maxDurability + 100);
						
						PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SecondWeapon_ARCHER.PriceNormal / 10);
						
						AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(SecondWeapon_ARCHER.PriceNormal / 10));
						
						UpdateShopDisplay();
					}break;
					case 2:
					{
						if(SecondWeapon_WIZARD != null)
						{
							print("Old head: " + -(PlayerPrefs.GetInt(SecondWeapon_WIZARD.Name) - 100));
							PlayerPrefs.SetInt(SecondWeapon_WIZARD.Name, -(PlayerPrefs.GetInt(SecondWeapon_WIZARD.Name) - 100));
						}
						
						SecondWeapon_WIZARD = SO_ItemsDB.equipmentSecondWeapon_WIZARD[index];
						
						print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_WIZARD.Name)) + 100));
						PlayerPrefs.SetInt(SecondWeapon_WIZARD.Name, SecondWeapon_WIZARD.maxDurability + 100);
						
						PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SecondWeapon_WIZARD.PriceNormal / 10);
						
						AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(SecondWeapon_WIZARD.PriceNormal / 10));
						
						UpdateShopDisplay();
					}break;
					case 3:
					{
						if(SecondWeapon_HUNTER != null)
						{
							print("Old head: " + -(PlayerPrefs.GetInt(SecondWeapon_HUNTER.Name) - 100));
							PlayerPrefs.SetInt(SecondWeapon_HUNTER.Name, -(PlayerPrefs.GetInt(SecondWeapon_HUNTER.Name) - 100));
						}
						
						SecondWeapon_HUNTER = SO_ItemsDB.equipmentSecondWeapon_HUNTER[index];
						
						print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_HUNTER.Name)) + 100));
						PlayerPrefs.SetInt(SecondWeapon_HUNTER.Name, SecondWeapon_HUNTER.maxDurability + 100);
						
						PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SecondWeapon_HUNTER.PriceNormal / 10);
						
						AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(SecondWeapon_HUNTER.PriceNormal / 10));
						
						UpdateShopDisplay();
					}break;
					case 5:
					{
						if(SecondWeapon_NECROMANCER != null)
						{
							print("Old head: " + -(PlayerPrefs.GetInt(SecondWeapon_NECROMANCER.Name) - 100));
							PlayerPrefs.SetInt(SecondWeapon_NECROMANCER.Name, -(PlayerPrefs.GetInt(SecondWeapon_NECROMANCER.Name) - 100));
						}
						
						SecondWeapon_NECROMANCER = SO_ItemsDB.equipmentSecondWeapon_NECROMANCER[index];
						
						print("New Weapon: " + (Mathf.Abs(PlayerPrefs.GetInt(SecondWeapon_NECROMANCER.Name)) + 100));
						PlayerPrefs.SetInt(SecondWeapon_NECROMANCER.Name, SecondWeapon_NECROMANCER.maxDurability + 100);
						
						PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SecondWeapon_NECROMANCER.PriceNormal / 10);
						
						AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(SecondWeapon_NECROMANCER.PriceNormal / 10));
						
						UpdateShopDisplay();
					}break;
					}
				}break;
				}
			}
			else if (tab == ItemsShopManager.shopTabs.Usables)
			{
				// Reset and level items act at once through other managers and are neither added
				// to the inventory nor counted in PlayerPrefs.
				if(SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVION)
				{
					// _OBLIVION resets the current pet through PetUI_controller before the full
					// price is deducted.
					FindObjectOfType<PetUI_controller>().ResetCurrentPet();
					PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SO_ItemsDB.usableItems[index].PriceNormal);

					AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)SO_ItemsDB.usableItems[index].PriceNormal);

				} else if(SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._OBLIVIONGREAT)
				{
					// _OBLIVIONGREAT calls ChoseCharsManager.ResetSkills with the item's use
					// sound.
					FindObjectOfType<ChoseCharsManager>().ResetSkills(SO_ItemsDB.usableItems[index].useSound, true);

					PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SO_ItemsDB.usableItems[index].PriceNormal);

					AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)SO_ItemsDB.usableItems[index].PriceNormal);
				} else if(SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP)
				{
					// _ADD_XP and _ADD_XP_GREAT call AddLvl and AddLvlGreat; these are the only
					// purchases after which the list stays open.
					FindObjectOfType<ChoseCharsManager>().AddLvl(SO_ItemsDB.usableItems[index].useSound);
					PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SO_ItemsDB.usableItems[index].PriceNormal);

					AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)SO_ItemsDB.usableItems[index].PriceNormal);
				} else if(SO_ItemsDB.usableItems[index].itemClass == ItemsClasses._ADD_XP_GREAT)
				{
					FindObjectOfType<ChoseCharsManager>().AddLvlGreat(SO_ItemsDB.usableItems[index].useSound);
					PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SO_ItemsDB.usableItems[index].PriceNormal);

					AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)SO_ItemsDB.usableItems[index].PriceNormal);
				} else if (SO_ItemsDB.usableItems[index].unique)
				{
					// Other usables join the inventory and raise their stored count, so 1 (found,
					// none held) becomes 2.
					SO_ItemsDB.items.Add(SO_ItemsDB.usableItems[index]);
					PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SO_ItemsDB.usableItems[index].PriceNormal);
					PlayerPrefs.SetInt(SO_ItemsDB.usableItems[index].Name, PlayerPrefs.GetInt(SO_ItemsDB.usableItems[index].Name) + 1);

					AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)SO_ItemsDB.usableItems[index].PriceNormal);
				}
				else
				{
					SO_ItemsDB.items.Add(SO_ItemsDB.usableItems[index]);
					PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SO_ItemsDB.usableItems[index].PriceNormal / 10);
					PlayerPrefs.SetInt(SO_ItemsDB.usableItems[index].Name, PlayerPrefs.GetInt(SO_ItemsDB.usableItems[index].Name) + 1);

					AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(SO_ItemsDB.usableItems[index].PriceNormal / 10));
				}
			}
			else if (tab == ItemsShopManager.shopTabs.Passives)
			{
				if (SO_ItemsDB.passiveItems[index].unique)
				{
					SO_ItemsDB.items.Add(SO_ItemsDB.passiveItems[index]);
					PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SO_ItemsDB.passiveItems[index].PriceNormal);
					PlayerPrefs.SetInt(SO_ItemsDB.passiveItems[index].Name, PlayerPrefs.GetInt(SO_ItemsDB.passiveItems[index].Name) + 1);

					AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)SO_ItemsDB.passiveItems[index].PriceNormal);
				}
				else
				{
					SO_ItemsDB.items.Add(SO_ItemsDB.passiveItems[index]);
					PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - SO_ItemsDB.passiveItems[index].PriceNormal / 10);
					PlayerPrefs.SetInt(SO_ItemsDB.passiveItems[index].Name, PlayerPrefs.GetInt(SO_ItemsDB.passiveItems[index].Name) + 1);

					AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(SO_ItemsDB.passiveItems[index].PriceNormal / 10));
				}
			}
			else if (tab == ItemsShopManager.shopTabs.Pets)
			{
				// Pet purchase: the pet becomes the selected one at once (value 1), any previously
				// active pet goes back to -1, and mobPrice is deducted.
				Mob petMob = PetsDB.Instance.GetPet((PetsDB.Pets)index).GetComponent<Mob>();
				
				//unselect the previously selected pet, only one pet can be active
				if(PlayerPrefs.GetString("pet" + PlayerPrefs.GetInt("curChar")) != string.Empty)
				{
						PlayerPrefs.SetInt(PlayerPrefs.GetString("pet" + PlayerPrefs.GetInt("curChar")), -1);
				}
				PlayerPrefs.SetString("pet" + PlayerPrefs.GetInt("curChar"), petMob.creatureID + PlayerPrefs.GetInt("curChar"));
				
				PlayerPrefs.SetInt(petMob.creatureID + PlayerPrefs.GetInt("curChar"), 1);
				PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - petMob.mobPrice);
				
				AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)petMob.mobPrice);

				UpdateShopDisplay();
				
				Invoke("GamepadShopSelection", 0.1f);
			}
		}
		else
		{
			//back items
			if (SO_ItemsDB.items[index].unique)
			{
				// The refund mirrors the purchase price: full PriceNormal for unique items and a
				// tenth otherwise.
				PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + SO_ItemsDB.items[index].PriceNormal);
				// The count never drops below 1, so a sold item stays found.
				if (PlayerPrefs.GetInt(SO_ItemsDB.items[index].Name) > 1)
				{
					PlayerPrefs.SetInt(SO_ItemsDB.items[index].Name, PlayerPrefs.GetInt(SO_ItemsDB.items[index].Name) - 1);
				}

				AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)SO_ItemsDB.items[index].PriceNormal);
			}
			else
			{
				PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + SO_ItemsDB.items[index].PriceNormal / 10);
				if (PlayerPrefs.GetInt(SO_ItemsDB.items[index].Name) > 1)
				{
					PlayerPrefs.SetInt(SO_ItemsDB.items[index].Name, PlayerPrefs.GetInt(SO_ItemsDB.items[index].Name) - 1);
				}

				AdManager.PlayGamesSendEvent(achievementGemsSpent, (uint)(SO_ItemsDB.items[index].PriceNormal / 10));
			}
			// Removing shifts later items down one slot, and the DrawSlots call below redraws them
			// in their new positions.
			SO_ItemsDB.items.RemoveAt(index);
		}

		if(SFX)SFX.PlaySFX(SfxBuyItem);

		BuyWarning.SetActive(false);
		// Below 10 the plain number is used, because the '0,0' pattern pads to two digits and 5
		// would print as 05. From 10 upwards it adds group separators, so 12345 prints as 12,345
		// in an English culture.
		FindObjectOfType<ChoseCharsManager>().GemsText.text = PlayerPrefs.GetInt("gems") < 10 ? PlayerPrefs.GetInt("gems").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("gems"));

		// && binds tighter than ||, so this closes the list unless the purchase was a Usables
		// _ADD_XP or _ADD_XP_GREAT item. Short-circuiting means usableItems[index] is read only on
		// the Usables tab with the list open.
		if(!Shop.activeInHierarchy || tab != ItemsShopManager.shopTabs.Usables || SO_ItemsDB.usableItems[index].itemClass != ItemsClasses._ADD_XP &&
		   SO_ItemsDB.usableItems[index].itemClass != ItemsClasses._ADD_XP_GREAT)
			ShowShop(false);

		DrawSlots();

		// Saved after the possible close, so the rebuild below keeps the player's scroll position.
		containerY = ScrollContentTransform.localPosition.y;

		// Only the level-up case reaches this with the list still open, so it rebuilds the list to
		// show updated prices and availability.
		if (Shop.gameObject.activeInHierarchy)
		{
			UpdateShopDisplay();
		}
	}

	/// <summary>
	/// Cancels any open confirm, whether purchase, gold or exchange, without touching index or any
	/// stored value.
	/// </summary>
	public void CloseWarning()
	{
		BuyWarning.SetActive(false);
		BuyGoldWarning.SetActive(false);
		BuyGoldByGemsWarning.SetActive(false);
		DrawSlots();
	}

	#region Crystal Buy

	/*** GOLD ***/

	public void BuyGoldButton()
	{
		// Opens the gold confirm; BuyGold performs the exchange once it is accepted.
		BuyGoldWarning.SetActive(true);
		UpdateShopDisplay();
	}

	/// <summary>
	/// Trades 100 gems for 15000 gold, refreshes both counters with the same formatting rule as the
	/// gem text, and reports both amounts. It does not check the balance itself; the gold button is
	/// interactable only with at least 100 gems.
	/// </summary>
	public void BuyGold()
	{
		PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") - 100);
		PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") + 15000);
		FindObjectOfType<ChoseCharsManager>().GemsText.text = PlayerPrefs.GetInt("gems") < 10 ? PlayerPrefs.GetInt("gems").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("gems"));
		FindObjectOfType<ChoseCharsManager>().CoinsText.text = PlayerPrefs.GetInt("money") < 10 ? PlayerPrefs.GetInt("money").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("money"));
		
		BuyGoldWarning.SetActive(false);

		UpdateShopDisplay();

		if(SFX)SFX.PlaySFX(SfxGoldShop);

		AdManager.PlayGamesSendEvent(achievementGemsSpent, 100);
		AdManager.PlayGamesSendEvent(achievementGoldBought, 15000);
	}

	/*** GOLD TO GEMS ***/
	public void BuyGemsByGoldButton()
	{
		BuyGoldByGemsWarning.SetActive(true);
		UpdateShopDisplay();
	}
	
	/// <summary>
	/// Reverse exchange at a different rate, 15000 gold for 80 gems. Its button is interactable
	/// only with at least 15000 gold and is shown only when 'Ultimate' is 1.
	/// </summary>
	public void BuyGemsByGold()
	{
		PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 80);
		PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - 15000);
		FindObjectOfType<ChoseCharsManager>().GemsText.text = PlayerPrefs.GetInt("gems") < 10 ? PlayerPrefs.GetInt("gems").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("gems"));
		FindObjectOfType<ChoseCharsManager>().CoinsText.text = PlayerPrefs.GetInt("money") < 10 ? PlayerPrefs.GetInt("money").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("money"));
		
		BuyGoldByGemsWarning.SetActive(false);
		
		UpdateShopDisplay();
		
		if(SFX)SFX.PlaySFX(SfxGoldShop);

		AdManager.PlayGamesSendEvent(achievementGemsBought, 80);
		AdManager.PlayGamesSendEvent(achievementGoldSpent, 15000);
	}



	/*** IAP (in-app purchase) ***/

	void IAP_BuyGems(PurchaseEventArgs args)
	{
		// Maps the purchased product id to a gem amount. Each '_prfree' id grants the same as its
		// plain pack: 300, 1000, 3500, 15000 or 50000. Ids not listed add no gems.
		switch(args.purchasedProduct.definition.id)
		{
		case "gems_pack_small":
		case "gems_pack_small_prfree":
		{
			PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 300);
			AdManager.PlayGamesSendEvent(achievementGemsPurchased, 300);
		} break;
		case "gems_pack_middle":
		case "gems_pack_middle_prfree":
		{
			PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 1000);
			AdManager.PlayGamesSendEvent(achievementGemsPurchased, 1000);
		} break;
		case "gems_pack_large":
		case "gems_pack_large_prfree":
		{
			PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 3500);
			AdManager.PlayGamesSendEvent(achievementGemsPurchased, 3500);
		} break;
		case "gems_pack_giant":
		case "gems_pack_giant_prfree":
		{
			PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 15000);
			AdManager.PlayGamesSendEvent(achievementGemsPurchased, 15000);
		} break;
		case "gems_pack_giant_max":
		case "gems_pack_giant_max_prfree":
		{
			PlayerPrefs.SetInt("gems", PlayerPrefs.GetInt("gems") + 50000);
			AdManager.PlayGamesSendEvent(achievementGemsPurchased, 50000);
		} break;
		}

		//off ads
		PlayerPrefs.SetInt("ads", -1);
		
		// By this point the 'ads' key has been set to -1 whatever the product was, so the gem text
		// is refreshed and the ad hint text becomes empty.
		FindObjectOfType<ChoseCharsManager>().GemsText.text = PlayerPrefs.GetInt("gems") < 10 ? PlayerPrefs.GetInt("gems").ToString() : string.Format("{0:0,0}", PlayerPrefs.GetInt("gems"));

		BuyGemsAdsWarn.text = PlayerPrefs.GetInt("ads") == -1 || PlayerPrefs.GetInt("Ultimate") == 1 ? string.Empty: SmartLocalization.LanguageManager.Instance.GetTextValue("ui_adsWand");
		BuyGemsAdsWarn.transform.parent.gameObject.SetActive(PlayerPrefs.GetInt("ads") != -1 || PlayerPrefs.GetInt("Ultimate") == 1);

		UpdateShopDisplay();
	}
	
	
	
	
	/*** GEMS FOR ADS ***/

	public void ShowRewardedVideo()
	{
		// Shows the rewarded video only when AdManager reports one ready; AdManager.Instance must
		// exist, and no gems are added in this method.
		if(AdManager.Instance.RewardedReady)
			AdManager.Instance.ShowRewardBasedVideo();
	}
	#endregion Crystal Buy
}
