/*
 * Tests of the level 0 menu: New Game stays blocked until the progress bar is full, and saved-game
 * cards show their creation time as day/month/year with a zero-padded hour and minute. Both tests
 * drive the menu through Run commands and check the text that comes back.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuRuleTests : RuleTest
{
    [Fact]
    public void LoadingWaitsForTheFullProgressBar()
    {
        Host.LoadLevel(0);
        // Right after loading, the click lands on the Raycast Blocker rather than the button, and
        // the answer names what covered it.
        Assert.Contains("New Game is behind Raycast Blocker", Run("click New Game"));
        Run("frames 30");
        Run("click New Game");
        Run("frames 235");
        // After 30 + 235 frames the bar already reads 1 but the level is still 0, so the switch
        // comes some frames after the bar fills; ten more frames bring level 1.
        Assert.Equal(0, Host.LoadedLevel);
        Assert.Equal(1, GameObject.Find("Progress").GetComponent<ProgressBar>().GetProgress());
        Run("frames 10");
        Assert.Equal(1, Host.LoadedLevel);
    }

    [Fact]
    public void CardShowsDayMonthYearAndPaddedTime()
    {
        Directory.CreateDirectory(SaveFile.SavedGamesPath);
        StartGame();
        SaveFile save = new SaveFile("Early", Game.PhysicsController.Universe, Game.MainCamera);
        // The two times check different cases: 7/3 at 09:05 shows an unpadded day and month with a
        // padded hour, and 12:30 must show as PM.
        save.TimeCreated = new DateTime(2021, 3, 7, 9, 5, 0);
        File.WriteAllBytes(SaveFile.SavedGamesPath + "Early.gs3d", save.Serialize());
        save.TimeCreated = new DateTime(2021, 11, 28, 12, 30, 0);
        File.WriteAllBytes(SaveFile.SavedGamesPath + "Late.gs3d", save.Serialize());
        Host.LoadLevel(0);
        // One frame lets the newly loaded menu run before the Saved Games panel is read.
        string cards = Run("frames 1") + Run("show Saved Games");
        Assert.Contains("\"7/3/2021 09:05 AM\"", cards);
        Assert.Contains("\"28/11/2021 12:30 PM\"", cards);
    }
}
