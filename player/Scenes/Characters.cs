// The `characters` scene as the Unity scene holds it: hero and skill selection (ChoseCharsManager), the items and
// pets shop (ItemsShopManager, PetUI_controller), the help box, the settings panel and the key binding.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class CharactersScene
{
    static readonly string[] classes = { "WARRIOR", "ARCHER", "WIZARD", "HUNTER", "BERSERKER", "NECROMANCER" };

    // Skill tiles per class: speed, strength, special branch (3 each, in the order of the branch enums); the nameIDs
    // are the `skill_<id>` keys Controller and Creature read.
    static readonly string[][] skills =
    {
        new[] { "spdAtck", "spdAtckStun", "spdAtckDmg", "strAtck", "strAtckRange", "strAtck360", "block", "blockIron", "hollowBlock" },
        new[] { "spdArch", "spdArchSpeed", "spdArchMulti", "strArch", "strAtckSniper", "strArchThrough", "spcArchHide", "spcArchRoll", "spcArchExpl" },
        new[] { "wizFireball", "wizLightball", "wizLightblade", "wizControl", "wizPoison", "wizShield", "wizHeal", "wizInferno", "wizBlackFire" },
        new[] { "huntAtckSpd", "huntAtckBlood", "huntAtckRange", "huntArchMain", "huntArchMulti", "huntArchStun", "huntSpecStep", "huntSpecThrow", "huntSpecSign" },
        new[] { "bersAtckStun", "bersAtckDefence", "bersAtckBloodMP", "bersStrRotate", "bersStrRandom", "bersStrRangeOnce", "bersSpecAngry", "bersSpecMad", "bersSpecBloodHP" },
        new[] { "necrSpd_DarkSphere", "necrSpd_Flame", "necrSpd_Soul", "necrStr_Spawner", "necrStr_Blood", "necrStr_Ress", "necrSpec_Skeletons", "necrSpec_Archers", "necrSpec_Zombies" },
    };

    static readonly string[] gemPacks = { "gems_pack_small", "gems_pack_middle", "gems_pack_large", "gems_pack_giant", "gems_pack_giant_max" };

    public static void Build()
    {
        Transform canvas = Kit.Canvas();
        Kit.Spawn("ItemsDB");
        HelpBox(canvas);
        Shared.KeyBinding();
        SettingsManager settings = Shared.Settings(canvas);
        Kit.Button("ButtonSettingsClose", settings.transform, () => settings.ShowSettings(false));
        // The shop wakes before the hero selection, which calls into it from its Awake.
        Shop(canvas, Kit.Obj<PurchaseManager>("PurchaseManager"));
        Chars(canvas);
    }

    static void Chars(Transform canvas)
    {
        Transform root = Kit.UI("Characters", canvas).transform;
        ChoseCharsManager chars = root.gameObject.AddComponent<ChoseCharsManager>();
        chars.buildingNames = new[] { "bld_war", "bld_arch", "bld_wzrd", "bld_hunt", "bld_bers", "bld_necr" };

        // Class buttons; each holds its skill points, whose parent image is coloured for the selected class.
        var buttons = new Button[6];
        var points = new Text[6];
        chars.SkillsGoDb = new GameObject[6];
        var tiles = new Skill[6][];
        for (int c = 0; c < 6; c++)
        {
            int index = c;
            buttons[c] = Kit.Button(classes[c] + "Button", root, () => chars.SelectClass(index));
            Kit.Text(classes[c], buttons[c].transform, classes[c]);
            points[c] = Kit.Text("Points", buttons[c].transform);

            chars.SkillsGoDb[c] = Kit.UI("Skills" + classes[c], root);
            tiles[c] = new Skill[9];
            for (int i = 0; i < 9; i++)
            {
                int skill = i;
                Button tile = Kit.Button(skills[c][i], chars.SkillsGoDb[c].transform, () => chars.ChoseSkillButton(skill));
                Kit.UI<Image>("Icon", tile.transform);
                Kit.Text("Lvl", tile.transform);
                tiles[c][i] = tile.gameObject.AddComponent<Skill>();
                tiles[c][i].nameID = skills[c][i];
                tiles[c][i]._default = i % 3 == 0;
            }
        }
        chars.WarriorButton = buttons[0]; chars.ArcherButton = buttons[1]; chars.WizardButton = buttons[2];
        chars.HunterButton = buttons[3]; chars.BerserkerButton = buttons[4]; chars.NecromButton = buttons[5];
        chars.warPoints = points[0]; chars.archPoints = points[1]; chars.wizPoints = points[2];
        chars.huntPoints = points[3]; chars.bersPoints = points[4]; chars.necrPoints = points[5];
        chars.skillsWarrior = tiles[0]; chars.skillsArcher = tiles[1]; chars.skillsWizard = tiles[2];
        chars.skillsHunter = tiles[3]; chars.skillsBerserker = tiles[4]; chars.skillsNecromancer = tiles[5];

        // Details of the chosen skill.
        chars.icon = Kit.UI<Image>("SkillIcon", root);
        chars.title = Kit.Text("SkillTitle", root);
        chars.description = Kit.Text("SkillDescription", root);
        chars.upgrade = Kit.Text("SkillUpgrade", root);
        chars.BuyButton = TextButton("ButtonBuySkill", root, chars.BuySkillButton);
        chars.SelectButton = TextButton("ButtonSelectSkill", root, chars.SelectSkill);

        // Header and navigation.
        chars.CoinsText = Kit.Text("CoinsText", root);
        chars.GemsText = Kit.Text("GemsText", root);
        Kit.Button("ButtonBack", root, chars.ButBack);
        chars.NextButton = Kit.Button("ButtonNext", root, chars.ButNext);
        Kit.Text("Text", chars.NextButton.transform);

        chars.WarningWindow = Kit.UI("WarningWindow", root, typeof(Image));
        Kit.Button("ButtonWarningCancel", chars.WarningWindow.transform, chars.WarningCancel);
        chars.HelloWorldWarrior120 = Kit.UI("HelloWorldWarrior120", root, typeof(Image));
        Kit.Button("ButtonHelloWarriorOkay", chars.HelloWorldWarrior120.transform, chars.HelloWarriorOkay);

        Object.FindObjectOfType<EventSystem>().firstSelectedGameObject = buttons[0].gameObject;
    }

    static void Shop(Transform canvas, PurchaseManager purchase)
    {
        Transform root = Kit.UI("ItemsShop", canvas).transform;
        ItemsShopManager shop = root.gameObject.AddComponent<ItemsShopManager>();
        shop.Title = Kit.Text("ShopTitle", root);

        string[] tabs = { "TabEquipment", "TabUsables", "TabPassives", "TabPets", "TabCrystals" };
        shop.tabs = new Image[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            int index = i;
            shop.tabs[i] = Kit.Button(tabs[i], root, () => shop.TabButton(index)).GetComponent<Image>();
        }
        shop.NewUsables = Kit.Text("NewUsables", shop.tabs[1].transform, "!");

        // Equipment slots, labelled with the durability (the code writes it while the slots may be hidden): child 0 the
        // item icon, child 1 the frame, child 2 the "new" badge, then the empty-slot icon.
        shop.EquipmentShopScreen = Kit.UI("EquipmentShopScreen", root);
        string[] slots = { "Head", "Body", "Weapon", "SecondWeapon" };
        var slotButtons = new GameObject[4];
        var defaults = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            slotButtons[i] = TextButton(slots[i] + "Button", shop.EquipmentShopScreen.transform, () => shop.ShowEquipmentShop(index)).gameObject;
            Kit.UI<Image>("Icon", slotButtons[i].transform);
            Kit.UI<Image>("Frame", slotButtons[i].transform);
            Kit.UI<Image>("New", slotButtons[i].transform);
            defaults[i] = Kit.UI("DefaultIcon", slotButtons[i].transform, typeof(Image));
        }
        shop.HeadButton = slotButtons[0]; shop.BodyButton = slotButtons[1]; shop.WeaponButton = slotButtons[2]; shop.SecondWeaponButton = slotButtons[3];
        shop.HeadDefaultIcon = defaults[0]; shop.BodyDefaultIcon = defaults[1]; shop.WeaponDefaultIcon = defaults[2]; shop.SecondDefaultIcon = defaults[3];

        // The kit: 8 slots, child 0 the item icon.
        shop.InventorySlotsScreen = Kit.UI("InventorySlotsScreen", root);
        shop.slots = new Button[8];
        for (int i = 0; i < 8; i++)
        {
            int index = i;
            shop.slots[i] = Kit.Button("Slot" + i, shop.InventorySlotsScreen.transform, () => shop.SlotBut(index));
            Kit.UI<Image>("Icon", shop.slots[i].transform);
        }

        shop.PetStatsScreen = PetScreen(root, shop);

        // The list of rows (BuyButton copies made by the code) and the hint line under it.
        shop.Shop = Kit.UI("Shop", root, typeof(Image));
        shop.ScrollContentTransform = (RectTransform)Kit.UI("ShopContent", shop.Shop.transform).transform;
        shop.ScrollShop = Kit.UI<Scrollbar>("ScrollShop", shop.Shop.transform);
        Kit.Button("ButtonShopClose", shop.Shop.transform, () => shop.ShowShop(false));
        shop.BuyGemsAdsWarn = Kit.Text("BuyGemsAdsWarn", Kit.UI("AdsWarn", root, typeof(Image)).transform);

        // Gems and gold: exchange buttons, the rewarded video and the gem packs of the store.
        shop.CrystalShop = Kit.UI("CrystalShop", root, typeof(Image));
        Transform gems = shop.CrystalsContentTransform = (RectTransform)Kit.UI("CrystalsContent", shop.CrystalShop.transform).transform;
        shop.ScrollGems = Kit.UI<Scrollbar>("ScrollGems", shop.CrystalShop.transform);
        shop.goldButton = Kit.Button("ButtonBuyGold", gems, shop.BuyGoldButton);
        shop.DiscountText = Kit.UI("DiscountText", shop.goldButton.transform, typeof(Text));
        shop.goldToGemsButton = Kit.Button("ButtonBuyGemsByGold", gems, shop.BuyGemsByGoldButton);
        shop.rewardedCompleted = Kit.Button("ButtonRewardedVideo", gems, shop.ShowRewardedVideo);
        shop.FreeText = Kit.UI("FreeText", shop.rewardedCompleted.transform, typeof(Text));
        shop.DisabledText = Kit.UI("DisabledText", shop.rewardedCompleted.transform, typeof(Text));
        shop.FreeGemsText = Kit.UI("FreeGemsText", shop.rewardedCompleted.transform, typeof(Text));
        shop.DisabledGemsText = Kit.UI("DisabledGemsText", shop.rewardedCompleted.transform, typeof(Text));
        foreach (string id in gemPacks)
        {
            string product = id;
            Kit.Button(id, gems, () => purchase.BuyConsumable(product)).gameObject.AddComponent<PlatformTool>();
        }

        shop.BuyWarning = Kit.Warning("BuyWarning", root, shop.WarningComplete, shop.CloseWarning);
        shop.BuyGoldWarning = Kit.Warning("BuyGoldWarning", root, shop.BuyGold, shop.CloseWarning);
        shop.BuyGoldByGemsWarning = Kit.Warning("BuyGoldByGemsWarning", root, shop.BuyGemsByGold, shop.CloseWarning);
        shop.Shop.SetActive(false);
        shop.CrystalShop.SetActive(false);

        // The row prefab, kept out of the scene's life under an inactive root.
        GameObject prefabs = Kit.Obj("(prefabs)");
        prefabs.SetActive(false);
        BuyButton row = Kit.Button("BuyButton", prefabs.transform).gameObject.AddComponent<BuyButton>();
        row.Title = Kit.Text("Title", row.transform);
        row.Description = Kit.Text("Description", row.transform);
        row.Price = Kit.Text("Price", row.transform);
        row.EquipState = Kit.Text("EquipState", row.transform);
        row.Icon = Kit.UI<Image>("Icon", row.transform);
        row.GemsIcon = Kit.UI<Image>("GemsIcon", row.transform);
        shop.BuyButtonGO = row.gameObject;
    }

    // The pet panel: PetUI_controller stays on an always active object (the hero selection finds it); its widgets
    // are on the shop's pet screen, the stat rows under one "Stats" panel that it hides when no pet is chosen.
    static GameObject PetScreen(Transform parent, ItemsShopManager shop)
    {
        PetUI_controller pets = Kit.UI<PetUI_controller>("PetUI", parent);
        GameObject screen = Kit.UI("PetStatsScreen", parent, typeof(Image));
        PetUI_stats card = screen.AddComponent<PetUI_stats>();
        Kit.None(card, "creature");
        card.icon = pets.icon = Kit.UI<Image>("PetIcon", screen.transform);
        card.lvl = pets.lvl = Kit.Text("PetLvl", screen.transform);
        pets.Title = Kit.Text("PetTitle", screen.transform);
        Kit.Button("ButtonPetsList", screen.transform, shop.ShowPetsList);

        Transform stats = Kit.UI("Stats", screen.transform).transform;
        string[] names = { "Hp", "Dmg", "Spd" };
        pets.stats_value = new Text[3]; pets.stats_percent = new Text[3]; pets.stats_price = new Text[3];
        pets.stats_plus = new Text[3]; pets.stats_slider = new Slider[3]; pets.upd_buttons = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            Transform row = Kit.UI(names[i], stats).transform;
            pets.stats_value[i] = Kit.Text("Value", row);
            pets.stats_percent[i] = Kit.Text("Percent", row);
            pets.stats_price[i] = Kit.Text("Price", row);
            pets.stats_slider[i] = Kit.UI<Slider>("Slider", row);
            pets.stats_slider[i].maxValue = 50;
            pets.upd_buttons[i] = Kit.Button("ButtonUpd" + names[i], row, () => pets.Upd(index));
            pets.stats_plus[i] = Kit.Text("Plus", pets.upd_buttons[i].transform);
        }
        return screen;
    }

    // The menu help: its "?" button first (BaseManager disables the first Button under Help), then the text box.
    static void HelpBox(Transform canvas)
    {
        Help help = Kit.UI<Help>("Help", canvas);
        Kit.Button("ButtonHelp", help.transform, () => help.HelpShow("tuts_shopMain"));
        help.TextBox = Kit.UI("TextBox", help.transform, typeof(Image));
        Kit.Text("Text", help.TextBox.transform);
        Kit.Button("ButtonHelpClose", help.TextBox.transform, help.HelpClose);
        help.TextBox.SetActive(false);
    }

    // A button drawn by its own label (the code writes the label while the button may be hidden).
    static Button TextButton(string name, Transform parent, UnityAction onClick)
    {
        Button button = Kit.UI(name, parent, typeof(Text), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }
}
