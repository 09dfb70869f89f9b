/*
 * Tests of the world map scene. Each test starts World.Start("world", …) with progress prefs,
 * drives the UI by typed clicks and keys, and then checks on-screen texts and the PlayerPrefs that
 * the map writes before it loads a floor. Text and Location are read-only helpers over the live
 * scene objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The world map (scene `world`): locations opened by progress, the entry fee, starting a run, today's quests.
public class WorldTests
{
    /// <summary>
    /// Throws if no object of that name exists, since Find then returns null.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    /// <summary>
    /// First throws if the map's list has no entry for that location.
    /// </summary>
    static LocationsClass Location(Locations l) =>
        Object.FindObjectOfType<WorldManager>().locationsList.First(x => x.location == l);

    // J28
    [Fact]
    public void MapShowsOpenedLocationsAndTheChosenOnesDetails()
    {
        // Two locations are opened, so the counter reads 2 of 10. The first opened location,
        // catacombs, is the one selected at start.
        World.Start("world", "catacombs", 1, "prison", 1, "money", 10000);

        Assert.NotNull(GameObject.Find("Location_prison"));
        Assert.Null(GameObject.Find("Location_tomb"));
        Assert.Equal("Locations opened: 2 of 10", Text("LocationsCounter"));
        Assert.Equal("Catacombs", Text("Title"));

        World.Run("click Location_prison");
        Assert.Equal("Prison", Text("Title"));
        Assert.Equal("An old prison full of guards.", Text("Description"));
        Assert.Equal("-10% coins", Text("Price"));
        Assert.Equal("10,000", Text("Coins"));
    }

    // J29
    [Fact]
    public void StartingARunWarnsOfTheFeeThenPaysItAndOpensTheFloor()
    {
        World.Start("world", "catacombs", 1, "prison", 1, "money", 10000);
        World.Run("click Location_prison");

        World.Run("click ButtonNext");
        // The fee is 10% of the 10000 coins. No coins are taken until the player confirms.
        Assert.Equal("The entry fee is 1000 coins. Go on?", Text("WarningText"));
        Assert.Equal(10000, PlayerPrefs.GetInt("money"));

        World.Run("click ButtonContinue");
        World.Frames(120);
        Assert.Equal(9000, PlayerPrefs.GetInt("money"));
        // Prison is stored as location 3.
        Assert.Equal(3, PlayerPrefs.GetInt("CurLocation"));
        Assert.Equal("floor_prison", World.Scene);
    }

    // J30
    [Fact]
    public void MapListsTodaysUnfinishedQuests()
    {
        // Three quests are listed for today. The one whose _value is 10 is not shown. The one at 2
        // shows its progress as (2/5).
        World.Start("world", "catacombs", 1,
            "radiantToday", "1:undead:10:5:1*3:catacombs:2:5:2*0:rat:5:8:3", "1:undead:10:5:1_value", 10, "0:rat:5:8:3_value", 2);

        Transform list = Object.FindObjectOfType<WorldMap_QuestList>().QuestList_Parent;
        string[] titles = list.GetComponentsInChildren<WorldMap_QuestItem>().Select(q => q.title.text + " " + q.reward.text).ToArray();
        Assert.Equal(new[] { "Descent +5", "Hunt +8" }, titles);
        Assert.EndsWith("(2/5)", list.GetChild(1).GetComponent<WorldMap_QuestItem>().description.text);
    }

    [Fact]
    public void FeeUnder500IsTakenWithoutWarningAndACancelledWarningTakesNothing()
    {
        // With 4999 coins the fee is 499, which is under 500, so it is taken at once: 4999 - 499 =
        // 4500. With 5000 coins the fee is 500, and the map asks first.
        World.Start("world", "catacombs", 1, "money", 4999);
        World.Run("click ButtonNext");
        Assert.Equal(4500, PlayerPrefs.GetInt("money"));
        Assert.Equal("floor_catacombs", PlayerPrefs.GetString("sceneName"));

        World.Start("world", "catacombs", 1, "money", 5000);
        World.Run("click ButtonNext");
        Assert.True(GameObject.Find("Warning").activeSelf);
        // Escape closes the warning without paying.
        World.Run("key Escape");
        Assert.Null(GameObject.Find("Warning"));
        World.Run("click ButtonNext");
        World.Run("click ButtonCancel");
        Assert.Equal(5000, PlayerPrefs.GetInt("money"));
        Assert.Equal("world", World.Scene);
    }

    [Fact]
    public void EndlessLocationIsFreeAndStartsAtTheChosenFloor()
    {
        // Five floors cleared in the crypt makes it an endless location. Entering it costs nothing
        // and stores the chosen floor as curDeep.
        World.Start("world", "catacombs", 1, "cryptEndless", 5, "money", 100000);
        Assert.True(GameObject.Find("Tab_Location").activeSelf);

        World.Run("click Location_crypt");
        Assert.Null(GameObject.Find("Tab_Location"));
        Assert.Equal("Crypt\n(Floors cleared: 5)", Text("Title"));
        World.Run("click ButtonDeep5");

        Assert.Equal(100000, PlayerPrefs.GetInt("money"));
        Assert.Equal(1, PlayerPrefs.GetInt("Endless"));
        Assert.Equal(5, PlayerPrefs.GetInt("curDeep"));
        Assert.Equal(2, PlayerPrefs.GetInt("CurLocation"));
        Assert.Equal("floor_crypt", PlayerPrefs.GetString("sceneName"));

        // the paid edition opens the endless tab at once for the last location, and enters dungeons free
        World.Start("world", "catacombs", 1, "cryptEndless", 5, "CurLocation", 2, "Ultimate", 1, "money", 100000);
        Assert.True(GameObject.Find("Tab_Endless").activeSelf);
        World.Run("click Location_catacombs");
        World.Run("click ButtonNext");
        Assert.Equal(100000, PlayerPrefs.GetInt("money"));
    }

    [Fact]
    public void IconsFollowEachOpenedLocationWhateverIsSelected()
    {
        // the last run was in a location not opened now
        World.Start("world", "catacombs", 1, "prison", 1, "CurLocation", 5);

        // Each opened location shows its own icon, tinted the same 0.8 grey, even though the saved
        // location 5 is not opened.
        foreach (Locations l in new[] { Locations.catacombs, Locations.prison })
        {
            Assert.Same(Location(l).icon, Location(l).iconImage.sprite);
            Assert.Equal(new Color(0.8f, 0.8f, 0.8f, 0.8f), Location(l).iconImage.color);
        }
        // Tomb is not opened, so its icon stays hidden.
        Assert.False(Location(Locations.tomb).iconImage.gameObject.activeSelf);
    }

    [Fact]
    public void BackAndTutorialLeaveTheMap()
    {
        World.Start("world", "catacombs", 1, "prison", 1);
        World.Run("click Location_prison");
        // Escape stores the selected location and sends the player back to the characters scene.
        World.Run("key Escape");
        Assert.Equal(3, PlayerPrefs.GetInt("CurLocation"));
        Assert.Equal("characters", PlayerPrefs.GetString("sceneName"));

        World.Start("world", "catacombs", 1, "Endless", 1);
        // Starting the tutorial clears the Endless flag before it sets the next scene.
        Object.FindObjectOfType<WorldManager>().ButtonStartTutorial();
        Assert.Equal(0, PlayerPrefs.GetInt("Endless"));
        Assert.Equal("_tutorial_light", PlayerPrefs.GetString("sceneName"));
    }
}
