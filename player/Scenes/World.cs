// The `world` scene as the Unity scene holds it: the map (a button with LocationsClass per location), the details tabs,
// the fee and tutorial warnings, today's quests, help, the settings panel and the key binding.
using UnityEngine;
using UnityEngine.UI;

public static class WorldScene
{
    // The map's locations in the scene's order: fee (percent of the money), endless, boss arena with its boss's level
    // pref. Each opens by its pref (`<location>`, or `<location>Endless` for an endless one). The last one, the camp,
    // is not counted among the locations.
    static readonly (Locations location, int fee, bool endless, string boss)[] locations =
    {
        (Locations.catacombs, 10, false, null),
        (Locations.catacombsBoss, 0, false, "GhostBoss"),
        (Locations.crypt, 0, true, null),
        (Locations.prison, 10, false, null),
        (Locations.prisonBoss, 0, false, "PaladinBoss"),
        (Locations.tomb, 10, false, null),
        (Locations.waterDung, 10, false, null),
        (Locations.waterDungBoss, 0, false, "GhostBoss"),
        (Locations.ruins, 10, false, null),
        (Locations.altarBoss, 0, false, "PaladinBoss"),
        (Locations.town, 0, false, null),
    };

    public static void Build()
    {
        Transform canvas = Kit.Canvas();
        var wm = Kit.Obj<WorldManager>("WorldManager");

        // templates the code copies (an inactive root keeps them out of sight)
        Transform templates = Kit.Obj("Templates").transform;
        templates.gameObject.SetActive(false);
        Text floorsText = Kit.Text("FloorsText", templates);
        var questItem = Kit.UI<WorldMap_QuestItem>("WorldMap_QuestItem", templates);
        questItem.icon = Kit.UI<Image>("Icon", questItem.transform);
        questItem.title = Kit.Text("QuestTitle", questItem.transform);
        questItem.description = Kit.Text("QuestDescription", questItem.transform);
        questItem.reward = Kit.Text("QuestReward", questItem.transform);

        // the map
        Transform map = Kit.UI("Map", canvas).transform;
        Transform mapTexts = Kit.UI("MapTexts", map).transform;
        wm.VerticalMap = Kit.UI<Scrollbar>("VerticalMap", canvas);
        wm.locationsList = new LocationsClass[locations.Length];
        wm.worldButtons = new Image[locations.Length];
        for (int i = 0; i < locations.Length; i++)
        {
            int index = i;
            Button button = Kit.Button("Location_" + locations[i].location, map, () => wm.ButtonLocation(index));
            var loc = button.gameObject.AddComponent<LocationsClass>();
            loc.location = locations[i].location;
            loc.icon = new Sprite { name = "world_" + locations[i].location };
            loc.pricePercents = locations[i].fee;
            loc.Endless = locations[i].endless;
            loc.BossArena = locations[i].boss != null;
            loc.bossCustomString = locations[i].boss;
            loc.iconImage = Kit.UI<Image>("Icon", button.transform);
            Kit.Text("locations_" + locations[i].location, button.transform);
            loc.textRoot = mapTexts;
            loc.textObj = floorsText.gameObject;
            wm.locationsList[i] = loc;
            wm.worldButtons[i] = button.image;
        }

        // details: tab 0 a dungeon, tab 2 an endless location with the floor choice (tab 1 is never selected)
        var tabs = Kit.UI<WorldMap_Tabs>("WorldMap_Tabs", canvas);
        Transform normal = Kit.UI("Tab_Location", tabs.transform).transform;
        wm.Icon = Kit.UI<Image>("Icon", normal);
        wm.locationTitle = Kit.Text("Title", normal);
        wm.locationDesc = Kit.Text("Description", normal);
        wm.locationPrice = Kit.Text("Price", normal);
        Transform endless = Kit.UI("Tab_Endless", tabs.transform).transform;
        wm.Icon2 = Kit.UI<Image>("Icon", endless);
        wm.locationTitle2 = Kit.Text("Title", endless);
        Kit.Button("ButtonDeep1", endless, () => wm.ButtonStartDeep(1));
        Kit.Button("ButtonDeep5", endless, () => wm.ButtonStartDeep(5));
        tabs.tabs = new[] { normal.gameObject, Kit.UI("Tab_1", tabs.transform), endless.gameObject };

        wm.maxCoins = Kit.Text("Coins", canvas);
        wm.maxGems = Kit.Text("Gems", canvas);
        wm.locationsCounter = Kit.Text("LocationsCounter", canvas);
        Kit.Button("ButtonBack", canvas, wm.ButBack);
        Kit.Button("ButtonNext", canvas, wm.ButStartGame);
        wm.TutButton = Kit.Button("TutButton", canvas, wm.ButtonShowTutWarning).gameObject;

        // the fee warning: its first Text is the message
        wm.WarningGo = Kit.UI("Warning", canvas);
        Kit.Text("WarningText", wm.WarningGo.transform);
        Kit.Button("ButtonCancel", wm.WarningGo.transform, wm.ButBackWarning);
        Kit.Button("ButtonContinue", wm.WarningGo.transform, wm.ButContinue);

        wm.TutorialWarning = Kit.UI("TutorialWarning", canvas);
        Kit.Button("ButtonStartTutorial", wm.TutorialWarning.transform, wm.ButtonStartTutorial);
        Kit.Button("ButtonSkipTutorial", wm.TutorialWarning.transform, wm.ButtonSkipTutorial);

        // today's quests
        Shared.Quests();
        var quests = Kit.UI<WorldMap_QuestList>("WorldMap_QuestList", canvas);
        quests.QuestList_Parent = Kit.UI("List", quests.transform).transform;
        quests.QuestItem_Prefab = questItem.gameObject;

        var help = Kit.Obj<Help>("Help", canvas);
        help.TextBox = Kit.UI("TextBox", help.transform);
        Kit.Text("HelpText", help.TextBox.transform);
        help.TextBox.SetActive(false);

        SettingsManager settings = Shared.Settings(canvas);
        Kit.Button("ButtonSettings", canvas, () => settings.ShowSettings(true));
        Kit.Button("ButtonSettingsClose", settings.transform, () => settings.ShowSettings(false));
        Shared.KeyBinding();
    }
}
