/*
 * Tests that take a new user through the game's scenes by typed commands, much as a player would.
 * Each test builds a fresh world through World.Start, collects every log line, runs frames, and
 * fails on any line containing "Exception" or beginning with "Error".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The start: the player's scene table and typed commands carry a new user through every kind of scene.
public class StartTests
{
    /// <summary>
    /// Reroutes the log sink into a new list, so only lines logged after this call are kept.
    /// </summary>
    static List<string> Log()
    {
        var log = new List<string>();
        Debug.Sink = log.Add;
        return log;
    }

    static void Until(string scene)
    {
        // Advances at most 600 frames, one at a time, and stops as soon as the named scene is
        // active.
        for (int i = 0; i < 600 && World.Scene != scene; i++) World.Frames(1);
        Assert.Equal(scene, World.Scene);
    }

    [Fact]
    public void NewUserWalksFromTheMenuThroughTheTutorialBaseShopAndMapIntoTheCatacombs()
    {
        World.Start("mainMenu");
        List<string> log = Log();
        World.Frames(60);
        World.Run("click LangButton_en");
        World.Run("click ButtonNewGame");
        Until("_tutorial_light");
        World.Frames(120);
        World.Run("key Escape");
        World.Run("click LeaveButton");
        World.Run("click LeaveWarningConfirm");
        // Leaving the tutorial is expected to pass through mainMenu before the game reaches base.
        Until("mainMenu");
        Until("base");
        World.Run("click ButtonNext");
        Until("characters");
        World.Run("click ButtonNext");
        Until("world");
        World.Run("click ButtonNext");
        // The world map shows ButtonContinue only when it asks about the entry fee, so the test
        // clicks it only if it is present.
        if (GameObject.Find("ButtonContinue")) World.Run("click ButtonContinue");
        Until("floor_catacombs");
        World.Frames(120);

        Assert.NotNull(GameObject.FindGameObjectWithTag("Player"));
        Assert.DoesNotContain(log, l => l.Contains("Exception") || l.StartsWith("Error"));
    }

    [Fact]
    public void EverySceneOfTheTableLoadsAndRuns()
    {
        foreach (string scene in Scenes.Table.Keys.ToList())
        {
            // A fresh world with the warrior building, base and catacombs opened, and the tutorial
            // marked as done, so every scene starts from a typical save.
            World.Start(scene, "lang", 0, "bld_war", 1, "bld_base", 1, "catacombs", 1, "curChar", 0, "tutorialCheck", 1, "sceneName", "base");
            List<string> log = Log();
            World.Frames(60);
            // On failure, the message names the scene and dumps its whole log.
            Assert.True(log.All(l => !l.Contains("Exception") && !l.StartsWith("Error")), scene + ": " + string.Join("\n", log));
        }

        // A reference to a UI object's RectTransform that a scene leaves empty gets a blank UI object too.
        World.Start("characters", "lang", 0, "bld_war", 1);
        ItemsShopManager shop = UnityEngine.Object.FindObjectOfType<ItemsShopManager>();
        shop.ScrollContentTransform = null;
        Kit.Fill();
        Assert.NotNull(shop.ScrollContentTransform);
    }
}
