/*
 * Drives the main menu, level 0, through the player's commands and checks the saved-game list, new
 * game, tutorial, loading from a card, deleting, kept settings and navigation. SaveUniverse builds
 * a save by playing level 1 with GameJobTests' helpers. Tests then load level 0 again so the menu
 * reads the saves folder afresh. One test edits a save file directly through SaveFile before
 * loading it.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu's jobs, driven through level 0 as a user drives it.
/// </summary>
public class MenuJobTests : GameTest
{
    /// <summary>
    /// It sits under the data folder that GameTest recreates empty for each test, so every test
    /// starts without saves.
    /// </summary>
    static readonly string Saves = Path.Combine(DataPath, "saves");

    /// <summary>
    /// Opens the menu (it makes the saves folder), then plays level 1 with a star placed right of
    /// the centre and saves it under the name on the save screen, after the extra commands.
    /// </summary>
    static void SaveUniverse(string name, params string[] before)
    {
        GameJobTests.Open(0);
        GameJobTests.Open();
        GameJobTests.Tap(600, 300);
        Play(before);
        Play("click Save", "set Save Name " + name, "click Save Now");
    }

    [Fact]
    public void MenuListsSavedGamesAsCards()
    {
        Host.LoadLevel(0);
        // Each time the menu is loaded, 30 frames pass before the first click. With no saves, the
        // list must read No saved games.
        string empty = Play("frames 30", "click Load Game", "show Load Game Screen");
        SaveUniverse("First");
        Host.LoadLevel(0);
        // After the save, the menu must list a card for First with the current year, its object
        // count and a visible screenshot.
        string cards = Play("frames 30", "click Load Game", "show Load Game Screen");

        Assert.True(Directory.Exists(Saves));
        Assert.Contains("\"No saved games\"", empty);
        Assert.DoesNotContain("No saved games", cards);
        Assert.Contains("Name  \"First\"", cards);
        Assert.Contains(DateTime.Now.Year + " ", cards);
        Assert.Contains("\"Objects: 1\"", cards);
        Assert.Contains("Screenshot  image a=1", cards);
    }

    [Fact]
    public void NewGameLoadsBehindTheProgressBar()
    {
        Host.LoadLevel(0);
        // New Game animates to Loading. After 200 frames the progress must read from 0.1 up to
        // below 1: 0.35 matches the pattern, 0.05 does not. 50 more frames finish loading level 1.
        string loading = Play("frames 30", "click New Game", "frames 200", "show Menu Canvas");
        Run("frames 50");

        Assert.Contains("anim=Main Menu -> Loading", loading);
        Assert.Matches(@"Progress  progress=0\.[1-9]", loading);
        Assert.Equal(1, Host.LoadedLevel);
        Assert.NotNull(GameObject.Find("Universe"));
    }

    [Fact]
    public void TutorialOpensLevel2()
    {
        Host.LoadLevel(0);
        // The tutorial is level 2, and 20 frames later its speech must contain Hello.
        Play("frames 30", "click Tutorial", "frames 250");

        Assert.Equal(2, Host.LoadedLevel);
        Assert.Contains("Hello", Run("frames 20") + Run("show Speech"));
    }

    [Fact]
    public void SavedGameLoadsFromItsCard()
    {
        // The save is made with Gravity at 0.1 and the camera zoomed by scroll 3, and the camera
        // position at that moment is kept for comparison.
        SaveUniverse("Far", "click Settings", "set Gravity 0.1", "click Close Settings", "scroll 3", "frames 1");
        Vector3 camera = GameObject.Find("Main Camera").transform.position;
        // Gravity is set to 0 after saving, so the G found after loading, OriginalG + 0.1 to 4
        // decimals, can only come from the file.
        Play("click Settings", "set Gravity 0", "click Close Settings");
        string file = Path.Combine(Saves, "Far.gs3d");
        SaveFile save = SaveFile.Deserialize(File.ReadAllBytes(file));
        // The chained assignment clears all three flags on the file's first object before it is
        // written back, so loading must take them from the file.
        save.Objects[0].AffectedByGravity = save.Objects[0].ProducesGravity = save.Objects[0].AllowCollisionsObject = false;
        File.WriteAllBytes(file, save.Serialize());
        Host.LoadLevel(0);
        Play("frames 30", "click Load Game", "click Far", "frames 300");

        GravityHandler body = GameObject.Find("Universe").GetComponentInChildren<GravityHandler>();
        Assert.Equal(1, Host.LoadedLevel);
        Assert.Equal(1, GameObject.Find("Universe").transform.childCount);
        Assert.Equal(1000000, body.Mass);
        Assert.False(body.AffectedByGravity || body.ProducesGravity || body.GetComponent<CollisionHandler>().AllowCollisionsObject);
        // The star tapped at 600 pixels must come back between x 30 and 40, and the camera within
        // 0.01 of its saved position.
        Assert.InRange(body.transform.position.x, 30, 40);
        Assert.InRange((camera - GameObject.Find("Main Camera").transform.position).magnitude, 0, 0.01f);
        Assert.Equal(GravityHandler.OriginalG + 0.1f, GravityHandler.G, 4);
    }

    [Fact]
    public void DeleteAfterConfirmingOnly()
    {
        SaveUniverse("Old");
        string file = Path.Combine(Saves, "Old.gs3d");
        Host.LoadLevel(0);
        // Old/Delete is the Delete button on the Old card, and it must ask before deleting.
        string asked = Play("frames 30", "click Load Game", "click Old/Delete", "show Delete Popup");
        // Cancelling must keep both the card and the file.
        string kept = Play("click Cancel Delete", "frames 50", "show Load Game Screen");
        Assert.True(File.Exists(file));
        // Confirming must remove the save and its screenshot, so the list falls back to No saved
        // games.
        string gone = Play("click Old/Delete", "click Confirm Delete", "frames 1", "show Load Game Screen");

        Assert.Contains("Delete this saved game?", asked);
        Assert.Contains("\"Old\"", kept);
        Assert.False(File.Exists(file));
        Assert.False(File.Exists(file + " - screenshot.png"));
        Assert.DoesNotContain("\"Old\"", gone);
        Assert.Contains("\"No saved games\"", gone);
    }

    [Fact]
    public void MenuSettingsAreKept()
    {
        Host.LoadLevel(0);
        Play("frames 30", "click Settings", "frames 1", "set Music Volume 0.3", "set Effects Volume 0.2", "set Expert Mode on", "click Quality", "click High", "click Close Settings");
        Host.LoadLevel(0);
        string again = Play("frames 30", "click Settings", "frames 1", "show Settings Popup");
        // Host.Reset and Player.Setup repeat the per-test start-up without emptying the data
        // folder, so the later check shows the settings outlive a restart of the player.
        Host.Reset();
        Player.Setup();
        Host.LoadLevel(0);
        string later = Play("frames 30", "click Settings", "frames 1", "show Settings Popup");

        foreach (string shown in new[] { again, later })
        {
            Assert.Contains("Music Volume  slider=0.3", shown);
            Assert.Contains("Effects Volume  slider=0.2", shown);
            Assert.Contains("Expert Mode  switch on", shown);
            Assert.Contains("Quality Text  \"High\"", shown);
        }
        Assert.Equal(2, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void MenuNavigation()
    {
        Host.LoadLevel(0);
        string load = Play("frames 30", "click Load Game", "show Menu Canvas");
        string back = Play("click Back", "show Menu Canvas");
        // Play writes engine lines as they occur and each command's reply after it, so quit comes
        // just before clicked Exit.
        string links = Play("click Facebook", "click Exit");

        Assert.Contains("anim=Main Menu -> Load Game", load);
        Assert.Contains("anim=Load Game -> Main Menu", back);
        Assert.Contains("open url: https://www.facebook.com/", links);
        Assert.Contains("quit\nclicked Exit", links);
    }
}
