// The `base` scene as the Unity scene holds it: the camp's buildings (BaseManager, Building), the money header
// (ShopManager), idle gold, daily quests, the first-build tutorial, changelog, help, invites, save/load, exit and settings.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class BaseScene
{
    // The buildings in the panel's order (building 0 sets the idle gold rate, levels 1-10): nameID, kind, the building
    // that opens it (-1: none), bought first for gems, and the price of each level (the auto kind: 100 levels, priced
    // by Building.Awake; the gem price of level 0 when bought for gems).
    static readonly (string id, Building.UpdTypes kind, int parent, int gems, int[] prices)[] buildings =
    {
        ("base", Building.UpdTypes.manual, -1, 0, new[] { 0, 1000, 2000, 3500, 5000, 7000, 9000, 12000, 15000, 20000 }),
        ("war", Building.UpdTypes.auto, -1, 0, null),
        ("arch", Building.UpdTypes.auto, 1, 0, null),
        ("wzrd", Building.UpdTypes.auto, 2, 0, null),
        ("hunt", Building.UpdTypes.auto, 2, 0, null),
        ("bers", Building.UpdTypes.auto, 1, 100, null),
        ("necr", Building.UpdTypes.auto, 3, 150, null),
        ("boat", Building.UpdTypes.manual, 0, 0, new[] { 1500, 4000, 8000, 15000 }),
        ("pockets", Building.UpdTypes.manual, 0, 0, new[] { 800, 2000, 4000, 7000, 12000 }),
        ("crit", Building.UpdTypes.gain, 0, 0, new[] { 1000, 1500, 2000, 2500, 3000, 4000, 5000, 6000, 7000, 8000 }),
        ("fght", Building.UpdTypes.gain, 0, 0, new[] { 1000, 1500, 2000, 2500, 3000, 4000, 5000, 6000, 7000, 8000 }),
        ("hsptl", Building.UpdTypes.gain, 0, 0, new[] { 1000, 1500, 2000, 2500, 3000, 4000, 5000, 6000, 7000, 8000 }),
        ("map", Building.UpdTypes.manual, 0, 0, new[] { 1000, 3000, 6000 }),
        ("shop", Building.UpdTypes.manual, 0, 0, new[] { 2000, 4000, 6000, 9000, 12000 }),
        ("stacks", Building.UpdTypes.manual, 8, 0, new[] { 1500, 4000, 8000 }),
        ("trader", Building.UpdTypes.manual, 13, 0, new[] { 3000, 6000, 10000 }),
    };

    /// <summary>
    /// Builds the scene in a fixed order. Key binding, canvas, quests, popup text and the settings
    /// panel come first, then BaseManager is created switched off. Every reference and listener is
    /// assigned while it is off, and it is switched on at the very end. Moving SetActive(true)
    /// earlier would run its Awake with empty fields.
    /// </summary>
    public static void Build()
    {
        Shared.KeyBinding();
        Transform canvas = Kit.Canvas();
        Shared.Quests();
        Kit.UI<PopupTextManager>("PopupTextManager", canvas);
        SettingsManager settings = Shared.Settings(canvas);
        // BaseManager wakes last (its object is switched on at the end): its Awake uses the buildings and panels.
        BaseManager bm = Kit.Obj<BaseManager>("BaseManager");
        bm.gameObject.SetActive(false);
        // FindObjectOfType returns whichever EventSystem is already in the scene at this point, or
        // null when there is none, so one must exist before this line runs.
        bm.ES = Object.FindObjectOfType<EventSystem>();
        bm.canvasGO = canvas.gameObject;
        bm.SettingsGO = settings.gameObject;
        // These buttons are children of the settings panel, so they show and hide with it; the
        // button that opens the panel is placed on the canvas instead.
        Kit.Button("SettingsClose", settings.transform, () => bm.ShowSettings(false));
        Kit.Button("ButtonResetProgress", settings.transform, () => bm.ButResetWarning(true));
        Kit.Button("ButtonLocalSave", settings.transform, bm.LocalSave);
        Kit.Button("ButtonLocalLoad", settings.transform, bm.LocalLoad);
        Kit.Button("ButtonCloudSave", settings.transform, bm.CloudSave);
        Kit.Button("ButtonCloudLoad", settings.transform, bm.CloudLoad);
        Kit.Button("ButtonAchievements", settings.transform, bm.ShowAchievements);
        Kit.Button("ButtonLeaderboard", settings.transform, bm.ShowLeadership);
        Kit.Button("ButtonSettings", canvas, () => bm.ShowSettings(true));

        Help help = Kit.UI<Help>("Help", canvas);
        // Opening help passes the key "tuts_base" and sets the gamepad default to state 1; closing
        // it sets state 0 again, so the two calls must stay paired.
        Kit.Button("ButtonHelp", help.transform, () => { help.HelpShow("tuts_base"); bm._UpdDefGamepad(1); });
        help.TextBox = Kit.UI("HelpBox", help.transform);
        Kit.Text("HelpText", help.TextBox.transform);
        Kit.Button("ButtonHelpClose", help.TextBox.transform, () => { help.HelpClose(); bm._UpdDefGamepad(0); });
        // The box is switched off only after its text and close button are inside it, so it starts
        // hidden until HelpShow opens it.
        help.TextBox.SetActive(false);

        // These helpers only add children to the canvas and fill BaseManager's fields, so their
        // order matters only for sibling order. Buildings must run before anything that reads
        // buildingsDB.
        Header(canvas);
        Buildings(canvas, bm);
        Gold(canvas, bm);
        Quests(canvas, bm);
        Windows(canvas, bm);

        TutorialManager tutor = Kit.UI("Tutorial", canvas, typeof(Animator), typeof(TutorialManager)).GetComponent<TutorialManager>();
        // One tutorial with the id "FirstBuild" and two text pages; show is set so it can appear
        // once the manager wakes.
        tutor.show = true;
        tutor.tuts = new[] { new Tutorial { tutID = "FirstBuild", tutTexts = new[] {
            "Золото копится в лагере, пока вас нет. Заберите его кнопкой с монетами.",
            "Выберите постройку и улучшите её: новые постройки открывают героев, навыки и лавки." } } };
        // The tap is on the text, which takes it only while a tutorial shows.
        tutor.tutorialTextObj = Kit.Text("TutorialText", tutor.transform);
        // The text starts with raycasts off, so taps pass through it until the Show clip's
        // UpdateRaycast event turns them on with parameter 1; Hide turns them off with 0.
        tutor.tutorialTextObj.raycastTarget = false;
        // The Button is added to the text object itself, so tapping the shown text calls
        // TutorialTap.
        tutor.tutorialTextObj.gameObject.AddComponent<Button>().onClick.AddListener(tutor.TutorialTap);
        // The clips: a page turn changes the text; showing and hiding switch the tap on the text.
        tutor.GetComponent<Animator>().events = new List<AnimatorEvent> {
            new AnimatorEvent { name = "Update", function = "ChangeText", time = 0 },
            new AnimatorEvent { name = "Show", function = "UpdateRaycast", intParameter = 1, time = 0 },
            new AnimatorEvent { name = "Hide", function = "UpdateRaycast", intParameter = 0, time = 0 } };
        // Tutor is the last field assigned; the activation that follows triggers BaseManager's
        // Awake with everything in place.
        bm.Tutor = tutor;
        bm.gameObject.SetActive(true);
    }

    // The money header: coins and gems (tagged, their Animator pulses `Up` as a coin lands), the special offers.
    static void Header(Transform canvas)
    {
        // ShopManager lives on the Header object, and ShowAnim is that same object's Animator.
        ShopManager shop = Kit.UI("Header", canvas, typeof(Animator), typeof(ShopManager)).GetComponent<ShopManager>();
        shop.ShowAnim = shop.GetComponent<Animator>();
        GameObject coins = Kit.UI("Coins", shop.transform, typeof(Animator));
        coins.tag = "coins";
        shop.CoinsText1 = Kit.Text("CoinsText", coins.transform);
        GameObject gems = Kit.UI("Gems", shop.transform, typeof(Animator));
        gems.tag = "gems";
        shop.GemsText1 = Kit.Text("GemsText", gems.transform);
        // The Special panel holds a second pair of coin and gem texts (CoinsText2, GemsText2),
        // plus the gold-to-gems and watch-ads buttons.
        Transform special = Kit.UI("Special", shop.transform).transform;
        shop.CoinsText2 = Kit.Text("SpecialCoinsText", special);
        shop.GemsText2 = Kit.Text("SpecialGemsText", special);
        Kit.Button("ButtonGoldToGems", special, shop.GoldToGems);
        shop.WatchAdsButton = Kit.Button("ButtonWatchAds", special, shop.ShowAds);
        Button nav = Kit.Button("ButtonSpecial", shop.transform, shop.ShowSpecial);
        // The field gets the Text under the navigation button, created with the label "SPECIAL".
        shop.SpecialNavButton = Kit.Text("SpecialNavText", nav.transform, "SPECIAL");
        Kit.Button("ButtonHideHeader", shop.transform, shop.Hide);
    }

    // The building buttons with their level text and icon, and the panel of the chosen one.
    static void Buildings(Transform canvas, BaseManager bm)
    {
        Transform map = Kit.UI("Buildings", canvas).transform;
        Transform icons = Kit.UI("BuildingIcons", canvas).transform;
        // The list is rebuilt in table order, so a building's list index equals its row in the
        // table; the Parent lookup and ButtBuilding(index) both rely on this.
        bm.buildingsDB = new List<Building>();
        for (int i = 0; i < buildings.Length; i++)
        {
            var data = buildings[i];
            // Copying i gives each click handler its own value: the sixth button calls
            // ButtBuilding(5), not the loop's final count.
            int index = i;
            Button button = Kit.Button("Building_" + data.id, map, () => bm.ButtBuilding(index));
            Building b = button.gameObject.AddComponent<Building>();
            b.nameID = data.id;
            b.updType = data.kind;
            // Only rows with a positive gem price are bought first for gems: "bers" (100) and
            // "necr" (150).
            b.FirstByGems = data.gems > 0;
            // With no price list the building gets 100 levels priced 0, for Building.Awake to
            // price. Otherwise there is one level per listed price; "boat", for example, gets 4.
            b.levels = new Building.BuildingLvl[data.prices == null ? 100 : data.prices.Length];
            for (int l = 0; l < b.levels.Length; l++)
                b.levels[l] = new Building.BuildingLvl { price = data.prices == null ? 0 : data.prices[l], gems = l == 0 ? data.gems : 0 };
            // A parent must appear earlier in the table, because the list only holds buildings
            // already added. "trader" (row 15) points to "shop" at row 13. A parent index at or
            // past the current row would throw.
            b.Parent = data.parent < 0 ? null : bm.buildingsDB[data.parent];
            b.iconImage = Kit.UI<Image>("Icon", button.transform);
            Kit.Text("Level", button.transform);
            // All buildings share the one BuildingIcons container made above.
            b.iconsContainer = icons;
            bm.buildingsDB.Add(b);
        }
        // The button array parallels buildingsDB, so index n in one matches index n in the other.
        bm.buildButtonsDB = bm.buildingsDB.ConvertAll(b => b.GetComponent<Button>()).ToArray();

        Transform panel = Kit.UI("BuildingPanel", canvas).transform;
        bm.nameText = Kit.Text("BuildingName", panel);
        bm.descText = Kit.Text("BuildingDescription", panel);
        bm.updText = Kit.Text("BuildingUpgrade", panel);
        bm.iconImage = Kit.UI<Image>("BuildingIcon", panel);
        bm.BuildDescr = Kit.UI<Scrollbar>("BuildingScroll", panel);
        Button buy = Kit.Button("ButtonBuy", panel, bm.ButBuy);
        bm.butBuyText = Kit.Text("BuyText", buy.transform);
        bm.butPriceText = Kit.Text("PriceText", buy.transform);
        // The Buy button's object is kept as def_building, separately from the button listener.
        bm.def_building = buy.gameObject;
        // Next sits on the canvas, not inside the building panel.
        Button next = Kit.Button("ButtonNext", canvas, bm.ButNext);
        bm.nextButText = Kit.Text("ui_next", next.transform);
    }

    // The idle-gold button (Animator bool `Ready`) and the coin that flies to the header.
    static void Gold(Transform canvas, BaseManager bm)
    {
        // The gold button is built from raw components instead of Kit.Button, so the Animator for
        // the `Ready` bool sits on the same object.
        bm.btnGold = Kit.UI("ButtonGold", canvas, typeof(Image), typeof(Button), typeof(Animator)).GetComponent<Button>();
        bm.btnGold.onClick.AddListener(bm.GetCurGold);
        bm.imgGold = Kit.UI<Image>("GoldFill", bm.btnGold.transform);
        bm.txtGold = Kit.Text("GoldText", bm.btnGold.transform);
        // Resources.Load returns null when no asset is found at "Base/Gold", leaving goldGo empty.
        bm.goldGo = Resources.Load<GameObject>("Base/Gold");
        // The coin's main position is fixed at (0, -200).
        bm.coinsMainPosition = new Vector2(0, -200);
    }

    // The daily quests: the button with the new-quests counter, the list with its three cards.
    static void Quests(Transform canvas, BaseManager bm)
    {
        Button open = Kit.Button("ButtonQuests", canvas, () => bm.ShowDailyQuests(true));
        bm.NewQuestGo = Kit.UI("NewQuests", open.transform);
        Kit.Text("NewQuestsText", bm.NewQuestGo.transform);
        bm.QuestsListObject = Kit.UI("Quests", canvas).transform;
        bm.EverydayQuestsText = Kit.Text("EverydayQuestsText", bm.QuestsListObject);
        bm.QuestsContainer = Kit.UI("QuestsContainer", bm.QuestsListObject).transform;
        // The prefab reference is stored, and the three cards below are spawned from the same
        // resource path.
        bm.QuestGO_Prefab = Resources.Load<GameObject>("Base/QuestCard");
        // The number of cards is fixed at three.
        for (int i = 0; i < 3; i++)
        {
            QuestBaseMenuButton card = Kit.Spawn("Base/QuestCard", bm.QuestsContainer).GetComponent<QuestBaseMenuButton>();
            // Each card's reward button calls that card's own GetReward; this assumes the spawned
            // prefab has getRewardButton already set.
            card.getRewardButton.GetComponent<Button>().onClick.AddListener(card.GetReward);
            // Cards start hidden.
            card.gameObject.SetActive(false);
        }
        bm.CompleteGo = Kit.UI("QuestsComplete", bm.QuestsListObject);
        // The close button's object is stored as def_dailyQuestClose, in the same way as the other
        // def_ fields.
        bm.def_dailyQuestClose = Kit.Button("QuestButtonClose", bm.QuestsListObject, () => bm.ShowDailyQuests(false)).gameObject;
    }

    // The windows: reset and exit warnings, invites, the Ultimate offer, changelog, save/load messages, lock screen.
    static void Windows(Transform canvas, BaseManager bm)
    {
        // Each confirmation window is created with Window, and its buttons are placed inside it.
        bm.Warning = Window("ResetWarning", canvas, "Delete all progress?");
        Kit.Button("ButtonResetAll", bm.Warning.transform, bm.ButResetAll);
        Kit.Button("ButtonResetCancel", bm.Warning.transform, () => bm.ButResetWarning(false));

        bm.ExitWindow = Window("ExitWindow", canvas, "Quit the game?");
        Kit.Button("ButtonExitConfirm", bm.ExitWindow.transform, bm.ExitButton);
        Kit.Button("ButtonExitCancel", bm.ExitWindow.transform, bm.ExitCancel);
        // The exit button sits on the canvas and opens ExitWindow through ButtonShowExitWarning.
        Kit.Button("ButtonExit", canvas, bm.ButtonShowExitWarning);

        Button community = Kit.Button("ButtonComunity", canvas, bm.Comunity);
        bm.InviteInd = Kit.UI("InviteInd", community.transform);
        bm.InviteWindow = Window("InviteWindow", canvas, "Join our community: 25 gems for you!");
        Kit.Button("ButtonInviteContinue", bm.InviteWindow.transform, bm.InviteContinue);
        Kit.Button("ButtonInviteCancel", bm.InviteWindow.transform, bm.InviteCancel);
        bm.SetComunityScreen = Window("ComunityScreen", canvas, "Our community");
        for (int i = 0; i < 3; i++)
        {
            // The copy gives each of the three buttons its own value, 0 to 2, for ComunityConfirm.
            int site = i;
            Kit.Button("ButtonComunity" + i, bm.SetComunityScreen.transform, () => bm.ComunityConfirm(site));
        }
        bm.def_comunClose = Kit.Button("ButtonComunityClose", bm.SetComunityScreen.transform, bm.ComunityClose).gameObject;
        // The community screen is switched off after its buttons exist; the invite and rate
        // windows are left as created here.
        bm.SetComunityScreen.SetActive(false);

        Button rate = Kit.Button("ButtonRate", canvas, bm.SupportMessage);
        bm.InviteRateInd = Kit.UI("InviteRateInd", rate.transform);
        bm.InviteRateWindow = Window("InviteRateWindow", canvas, "Do you like the game? Rate it!");
        Kit.Button("ButtonRateContinue", bm.InviteRateWindow.transform, bm.InviteRateContinue);
        Kit.Button("ButtonRateCancel", bm.InviteRateWindow.transform, bm.InviteRateCancel);

        bm.UltimateButton = Kit.Button("ButtonUltimate", canvas, bm.ShowUltimateInvite).gameObject;
        bm.InviteUltimate = Window("InviteUltimate", canvas, "Get the Ultimate edition?");
        bm.scroll_ult = Kit.UI<Scrollbar>("UltimateScroll", bm.InviteUltimate.transform);
        Kit.Button("ButtonUltimateBuy", bm.InviteUltimate.transform, bm.GoToGooglePlayUltimate);
        // Closing the Ultimate offer also resets the gamepad default to state 0, as the help and
        // changelog close buttons do.
        Kit.Button("ButtonUltimateClose", bm.InviteUltimate.transform, () => { bm.CloseUltimateInvite(); bm._UpdDefGamepad(0); });

        BaseChangelog changelog = Kit.UI<BaseChangelog>("BaseChangelog", canvas);
        Kit.Button("ButtonChangelog", changelog.transform, changelog.ShowChangelog);
        changelog.ChangelogOBJ = Window("Changelog", changelog.transform, "What's new");
        bm.Changelog = Kit.UI<Scrollbar>("ChangelogScroll", changelog.ChangelogOBJ.transform);
        bm.def_changelogClose = Kit.Button("ButtonChangelogOkay", changelog.ChangelogOBJ.transform,
            () => { changelog.Okay(); bm._UpdDefGamepad(0); }).gameObject;
        // The changelog window starts hidden, and ShowChangelog on the BaseChangelog component
        // opens it.
        changelog.ChangelogOBJ.SetActive(false);

        // Created with an empty message, so its text child exists but holds no text.
        bm.LoadGameWarning = Window("LoadGameWarning", canvas);
        Kit.Button("ButtonLoadConfirm", bm.LoadGameWarning.transform, bm.LoadComplete);
        Kit.Button("ButtonLoadCancel", bm.LoadGameWarning.transform, bm.CloseLoadWarning);
        // The messages the code leaves as the scene set them: named by their language keys (translated in Awake).
        bm.LoadGameNotFoundWarning = Window("LoadGameNotFoundWarning", canvas);
        // The rename happens before the close button is added, so the window's own text is the
        // only Text under it when GetComponentInChildren runs.
        bm.LoadGameNotFoundWarning.GetComponentInChildren<Text>().name = "cloudSave_LoadNotFound";
        Kit.Button("ButtonNotFoundClose", bm.LoadGameNotFoundWarning.transform, bm.CloseLoadWarning);
        bm.SaveGameCompleteWarning = Window("SaveGameCompleteWarning", canvas);
        bm.SaveGameCompleteWarning.GetComponentInChildren<Text>().name = "cloudSave_SaveComplete";
        Kit.Button("ButtonSaveClose", bm.SaveGameCompleteWarning.transform, bm.CloseLoadWarning);
        // The lock screen is a bare Image on the canvas.
        bm.LockScreen = Kit.UI("LockScreen", canvas, typeof(Image));
    }

    // A window with its message text first (the code writes GetComponentInChildren<Text>()).
    static GameObject Window(string name, Transform parent, string message = "")
    {
        // The window gets an Image, and its text is named after it with "Text" appended. Because
        // the text is created first, GetComponentInChildren<Text>() finds it ahead of any button
        // labels added later.
        GameObject window = Kit.UI(name, parent, typeof(Image));
        Kit.Text(name + "Text", window.transform, message);
        return window;
    }
}
