/*
 * Drives level 1 through the player's text commands (mouse, down, up, frames, click, set, send,
 * show) the way a user would. Each test then asserts on the printed text or on the GravityHandler
 * bodies under Universe. Open, Tap, Drag and Choose compose those command sequences. Play also
 * captures engine lines such as sounds, which Run does not, so any check for a sound line goes
 * through Play. GameTest resets the engine, the data folder and the game's statics before each
 * test, so every test starts from a freshly loaded level.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's jobs, driven through level 1 as a user drives it.
/// </summary>
public class GameJobTests : GameTest
{
    /// <summary>
    /// Loads the level and lets its first frame pass, as a user sees it before touching it.
    /// </summary>
    internal static void Open(int level = 1)
    {
        Host.LoadLevel(level);
        Run("frames 1");
    }

    internal static string Tap(int x, int y)
    {
        // Press and release one frame apart at the same pixel, which in these tests places a body
        // at rest. Returning Play's text lets callers look for sound lines.
        return Play("mouse " + x + " " + y, "down", "frames 1", "up", "frames 1");
    }

    static string Drag(int x, int y, int toX, int toY)
    {
        // The press is held for 10 frames before the pointer moves, and released one frame after
        // the move. The launch test shows that a body placed this way gets a velocity against the
        // drag.
        return Play("mouse " + x + " " + y, "down", "frames 10", "mouse " + toX + " " + toY, "frames 1", "up", "frames 1");
    }

    /// <summary>
    /// Picks the next body on the body-selection screen, with the extra settings, and accepts.
    /// </summary>
    static string Choose(string body, params string[] settings)
    {
        // With no settings, Play(settings) runs nothing and adds an empty string, so only the
        // clicks' output is returned.
        return Play("click Bodies", "click " + body) + Play(settings) + Play("click Accept");
    }

    static GravityHandler[] Bodies()
    {
        // Looked up again on every call, so the array reflects merges and removals. The tests
        // index it in the order the bodies were placed.
        return GameObject.Find("Universe").GetComponentsInChildren<GravityHandler>();
    }

    [Fact]
    public void ChooseTheNextBody()
    {
        Open();
        // Black Hole's Ridiculous mass option must be printed as locked.
        string locked = Play("click Bodies", "click Black Hole", "show Mass Input");
        Play("click Gas Giant", "click Mass +");
        // One click of Mass + on the Gas Giant must show 10001 in the input.
        string clicked = Run("show Mass Input");
        // Holding the plus button for 60 frames must go past 10002, more than two single clicks
        // would give.
        Play("send Mass OnPlusPress", "frames 60", "send Mass OnPlusRelease");
        int held = GameObject.Find("Mass").GetComponent<IntSelector>().GetValue();
        // A mass input of ? is not a number, so the next body shows m=0 alongside the chosen RPM,
        // Fixed and Repulsive.
        string next = Play("set RPM Input 12", "set Fixed on", "set Repulsive on", "set Mass Input ?", "show Input");
        string hud = Play("click Accept", "show HUD");
        // Reloading level 1 within the same test must drop the Repulsive choice made above.
        Open();
        string fresh = Run("show Input");

        Assert.Contains("\"Ridiculous\" locked", locked);
        Assert.Contains("input \"10001\"", clicked);
        Assert.True(held > 10002);
        Assert.Contains("next Gas Giant m=0 rpm=12 fixed repulsive", next);
        Assert.Contains("HUD  canvas on", hud);
        Assert.Contains("Gas Giant(Clone)", hud);
        Assert.DoesNotContain("repulsive", fresh);
    }

    [Fact]
    public void TapPlacesAndDragLaunches()
    {
        Open();
        // The first tap places the level's default body, the star named in the aiming output
        // below, with zero velocity.
        Tap(400, 300);
        Vector3 rest = Bodies()[0].Velocity;
        Choose("Moon");
        // Dragging from (600, 300) to (650, 250) launches a moon and must play the Pop sound
        // exactly once.
        string dragged = Drag(600, 300, 650, 250);
        Tap(400, 100);
        Vector3 tapped = Bodies()[2].Velocity;
        // Pressing at (600, 450) and moving onto the star at (400, 300) shows an orbit aim around
        // it. The release that follows places the fourth body in that orbit.
        string aiming = Play("mouse 600 450", "down", "frames 10", "mouse 400 300", "frames 1", "show Input");
        Play("up", "frames 1");
        // With ui on at the release, the pointer counts as over the interface, so this press must
        // place nothing and four bodies remain.
        Play("mouse 200 300", "down", "frames 10", "ui on", "up", "frames 1", "ui off");

        GravityHandler[] bodies = Bodies();
        Vector3 offset = bodies[3].transform.position - bodies[0].transform.position;
        Assert.Equal(4, bodies.Length);
        Assert.Equal(Vector3.zero, rest);
        Assert.Single(dragged.Split('\n'), line => line == "sound: Pop");
        Assert.Equal(Vector3.zero, tapped);
        // The dragged moon's x velocity must be negative after a rightward drag, and its z
        // velocity positive.
        Assert.True(bodies[1].Velocity.x < 0 && bodies[1].Velocity.z > 0);
        Assert.Contains("orbit around Star - Orange(Clone)", aiming);
        // The orbiting moon must move at right angles to its offset from the star, with a dot
        // product within 0.05. Its speed must equal the circular speed sqrt(G × 1000100 / r),
        // where 1000100 is the star's 1000000 plus the moon's 100, compared to zero decimals.
        Assert.InRange(Vector3.Dot(offset.normalized, bodies[3].Velocity.normalized), -0.05f, 0.05f);
        Assert.Equal(Mathf.Sqrt(GravityHandler.G * 1000100 / offset.magnitude), bodies[3].Velocity.magnitude, 0);
    }

    [Fact]
    public void AsteroidBrushSprays()
    {
        Open();
        Choose("Asteroids");
        // The stroke runs from x 300 to 500 in 20-pixel steps with 3 frames at each, about 30
        // frames in all. It must leave 4 to 12 asteroids, all moving toward +x, the stroke's
        // direction, and spread over more than 10 units.
        Play("mouse 300 300", "down", "frames 1");
        for (int x = 320; x <= 500; x += 20)
            Play("mouse " + x + " 300", "frames 3");
        Play("up", "frames 1");

        GravityHandler[] rocks = Bodies();
        Assert.InRange(rocks.Length, 4, 12);
        Assert.All(rocks, rock => Assert.StartsWith("Asteroid", rock.PrefabName));
        Assert.All(rocks, rock => Assert.True(rock.Velocity.x > 0));
        Assert.True(rocks.Max(r => r.transform.position.x) - rocks.Min(r => r.transform.position.x) > 10);
    }

    [Fact]
    public void GravityAttractsAndRepels()
    {
        Open();
        // The star is fixed, so only the moon may move, and the star's position is checked
        // unchanged below.
        Choose("Star", "set Fixed on");
        Tap(400, 300);
        Vector3 star = Bodies()[0].transform.position;
        Choose("Moon", "set Fixed off");
        Tap(600, 300);
        GravityHandler moon = Bodies()[1];
        float start = moon.transform.position.magnitude;
        // Off the plane, as a body saved in 3D would come back: 2D puts it on y = 0 again.
        moon.transform.position += Vector3.up * 5;
        // After 25 frames the moon must be more than 1 unit closer and back on y = 0. Setting Time
        // to 0 then stops it, so 25 more frames must leave its distance equal to 3 decimals.
        Play("frames 25", "set Time 0", "frames 1");
        float fallen = moon.transform.position.magnitude;
        float height = moon.transform.position.y;
        Run("frames 25");
        float paused = moon.transform.position.magnitude;
        Assert.Equal(star, Bodies()[0].transform.position);
        Open();
        // In the second run a fixed, repulsive star must push the moon more than 1 unit farther
        // out in 25 frames. The moon's flags are switched off so that only the star repels.
        Choose("Star", "set Fixed on", "set Repulsive on");
        Tap(400, 300);
        Choose("Moon", "set Fixed off", "set Repulsive off");
        Tap(600, 300);
        Run("frames 25");

        Assert.True(fallen < start - 1);
        Assert.Equal(fallen, paused, 3);
        Assert.Equal(0, height);
        Assert.True(Bodies()[1].transform.position.magnitude > start + 1);
    }

    [Fact]
    public void CollidingBodiesMerge()
    {
        Open();
        Choose("Moon");
        // A moon rests at (300, 300), and a second one is dragged rightward from (500, 300), which
        // launches it toward the first.
        Tap(300, 300);
        Drag(500, 300, 600, 300);
        // Play keeps the Explosion sound from the collision, and the bodies are counted after 260
        // more frames.
        string merged = Play("frames 150", "show Universe");
        Run("frames 260");
        GravityHandler[] after = Bodies();
        // With Collisions off, the same setup must leave three bodies: the merged one and two
        // moons, the launched one keeping its own mass of 100.
        Play("click Settings", "set Collisions off", "click Close Settings");
        Tap(300, 300);
        Drag(500, 300, 600, 300);
        Run("frames 150");

        Assert.Contains("sound: Explosion", merged);
        Assert.Single(after);
        Assert.Equal(200.1f, after[0].Mass, 2);
        Assert.Equal(3, Bodies().Length);
        Assert.Equal(100, Bodies()[2].Mass);
    }

    [Fact]
    public void DestroyToolBlastsBodies()
    {
        Open();
        // Time at 0 keeps the tapped bodies where they are until the tool is used.
        Run("set Time 0");
        Tap(400, 300);
        Choose("Moon");
        Tap(520, 300);
        Tap(700, 300);
        // The Tool press is held on the star, and Destroy Area's scale is sampled after 10 frames
        // and again after 100 more; it must have grown.
        Play("click Tool", "mouse 400 300", "down", "frames 10");
        float small = GameObject.Find("Destroy Area").transform.localScale.x;
        Run("frames 90");
        float grown = GameObject.Find("Destroy Area").transform.localScale.x;
        // The release plays Explosion, and after 260 frames only the moon placed at 700 pixels may
        // be left, beyond x = 40.
        string blast = Play("up", "frames 1", "frames 260");

        Assert.True(grown > small);
        Assert.Contains("sound: Explosion", blast);
        Assert.Single(Bodies());
        Assert.True(Bodies()[0].transform.position.x > 40);
    }

    [Fact]
    public void CameraPansRotatesZoomsAndFollows()
    {
        Open();
        Tap(400, 300);
        CameraController camera = GameObject.Find("Main Camera").GetComponent<CameraController>();
        // Follow must name the tapped star, and after Unfollow no following may show in the
        // camera's output.
        string followed = Play("click Follow", "show Main Camera");
        string unfollowed = Play("click Unfollow", "show Main Camera");
        float radius = camera.GetRadius();
        // scroll 2 zooms in, then button 1 drags 50 pixels right from the tap pixel, which must
        // move the focus more than 1 unit toward -x.
        Play("scroll 2", "frames 1", "down 1", "frames 1", "mouse 450 300", "frames 1", "up 1", "frames 1");
        Vector3 panned = camera.Focus;
        // Holding the right arrow for 5 frames must move the focus more than 1 unit toward +x.
        Play("key RightArrow", "frames 5", "keyup RightArrow", "frames 1");
        Vector3 keyed = camera.Focus;
        Vector3 seen = camera.transform.position - keyed;
        // After Movement, a drag turns the camera: the focus must stay put while the camera's
        // offset from it changes by more than 1.
        Play("click Movement", "down 1", "frames 1", "mouse 500 300", "frames 1", "up 1", "frames 1");
        Vector3 turned = camera.transform.position - camera.Focus;
        Vector3 kept = camera.Focus;
        float zoomed = camera.GetRadius();
        // Two touches 200 pixels apart spread to 300 apart, then an empty touch ends them. This
        // pinch must shrink the radius again.
        Play("touch 300 300 500 300", "frames 1", "touch 250 300 550 300", "frames 1", "touch", "frames 1");
        // Cycle must follow the star again, and the 2D view with the grid must show as ortho.
        string views = Play("click Cycle", "set 3D View off", "set Grid on", "frames 1", "show Main Camera");

        Assert.Contains("following Star - Orange(Clone)", followed);
        Assert.DoesNotContain("following", unfollowed);
        Assert.True(zoomed < radius);
        Assert.True(panned.x < -1);
        Assert.True(keyed.x > panned.x + 1);
        Assert.Equal(keyed, kept);
        Assert.True((turned - seen).magnitude > 1);
        Assert.True(camera.GetRadius() < zoomed);
        Assert.Contains("ortho", views);
        Assert.Contains("following Star - Orange(Clone) grid", views);
    }

    [Fact]
    public void SpecialBodies()
    {
        Open();
        // Wormholes sit at 200 and 600 pixels, and a moon dragged right from the centre is
        // launched toward the left one.
        Choose("Wormhole");
        Tap(200, 300);
        Tap(600, 300);
        Choose("Moon");
        Drag(400, 300, 440, 300);
        GravityHandler moon = Bodies()[2];
        Vector3 facing = moon.transform.forward;
        // After 100 frames the moon must be at x > 0 although it was launched toward -x, and its
        // forward must have changed.
        Run("frames 100");
        Vector3 warped = moon.transform.position;
        Choose("Missile");
        // A missile must show its Exhaust particles on and spin=0rpm, while the input still reads
        // rpm=5.
        string missile = Tap(400, 450) + Run("show Universe") + Run("show Input");
        Open();
        Choose("Black Hole");
        Tap(400, 300);
        Choose("Moon");
        // A moon tapped at 700 pixels beside a central black hole must be swallowed: the Suck
        // sound plays, one lens shows on the camera and one body is left.
        string swallowed = Tap(700, 300) + Play("frames 5", "show Main Camera");

        Assert.True(warped.x > 0);
        Assert.NotEqual(facing, moon.transform.forward);
        Assert.Contains("Exhaust  particles on", missile);
        Assert.Matches("body Missile .* spin=0rpm", missile);
        Assert.Contains("rpm=5", missile);
        Assert.Contains("sound: Suck", swallowed);
        Assert.Contains("lenses=1", swallowed);
        Assert.Single(Bodies());
    }

    [Fact]
    public void GameSettingsAndStatistics()
    {
        Open();
        Tap(400, 300);
        // Every setting is changed in one pass, and two frames pass before Statistics and Universe
        // are shown.
        Play("click Settings", "set Music Volume 0.2", "set Effects Volume 0.3", "set Ambient Light 4", "set Draw Paths on", "set Show Statistics on", "set Gravity 0.1", "set Collisions off", "click Close Settings", "frames 2");
        string shown = Run("show Statistics") + Run("show Universe");
        // Reopening the level must restore G and collisions, which is checked at once. The volume
        // sliders read after it must keep their values.
        Open();
        string again = Play("click Settings", "show Settings Screen");
        Assert.Equal(GravityHandler.OriginalG, GravityHandler.G);
        Assert.True(CollisionHandler.AllowCollisions);

        Assert.Contains("\"FPS: 50\"", shown);
        Assert.Contains("\"Objects: 1\"", shown);
        Assert.Contains("\"Time: x1\"", shown);
        Assert.Contains("\"Ambient: 4\"", shown);
        Assert.Contains("\"Gravity: Brute Force\"", shown);
        Assert.Contains(" path", shown);
        Assert.Contains("Music Volume  slider=0.2", again);
        Assert.Contains("Effects Volume  slider=0.3", again);
    }

    [Fact]
    public void SaveUnderAName()
    {
        Open(0); // the menu makes the saves folder
        Open();
        Tap(400, 300);
        string file = Path.Combine(DataPath, "saves", "Mine.gs3d");
        // After saving as Mine, the confirmation must show at full alpha with Game saved, and a
        // screenshot file must sit beside the save.
        string saved = Play("click Save", "set Save Name Mine", "click Save Now", "show Saved Confirmation");
        Tap(600, 300);
        // The second save sets no name, yet still gets the overwrite popup for Mine.gs3d.
        // Cancelling must leave the file with its one object.
        string asked = Play("click Save", "click Save Now", "show Overwrite Popup", "click Cancel Overwrite");
        int kept = SaveFile.Deserialize(File.ReadAllBytes(file)).Objects.Count;
        // Confirming rewrites the file with both bodies, and after 110 frames the confirmation
        // object must no longer be active.
        Play("click Save Now", "click Confirm Overwrite", "frames 110");

        Assert.Contains("Saved Confirmation  alpha=1", saved);
        Assert.Contains("\"Game saved\"", saved);
        Assert.True(File.Exists(file + " - screenshot.png"));
        Assert.Contains("Overwrite the saved game?", asked);
        Assert.Equal(1, kept);
        Assert.Equal(2, SaveFile.Deserialize(File.ReadAllBytes(file)).Objects.Count);
        Assert.Equal("no active object Saved Confirmation", Run("show Saved Confirmation"));
    }

    [Fact]
    public void QuicksaveAndQuickload()
    {
        Open();
        Tap(400, 300);
        Choose("Missile");
        Tap(600, 300);
        // The quicksave holds the star and a missile, and the missile's position at that moment is
        // the reference.
        Run("click Quicksave");
        Vector3 saved = Bodies()[1].transform.position;
        Run("frames 20");
        // 20 frames and one more tap change the scene: the missile moves more than 1 unit and a
        // third body appears.
        Tap(400, 500);
        Vector3 moved = Bodies()[1].transform.position;
        // Quickload runs twice and the first must play Rewind. Afterwards two bodies remain, with
        // the missile within 0.1 of its saved place and its exhaust on.
        string loaded = Play("click Quickload", "frames 1");
        Play("click Quickload", "frames 1");

        Assert.Contains("sound: Rewind", loaded);
        Assert.Contains("Exhaust  particles on", Run("show Universe"));
        Assert.Equal(2, Bodies().Length);
        Assert.True((moved - saved).magnitude > 1);
        Assert.InRange((Bodies()[1].transform.position - saved).magnitude, 0, 0.1f);
    }

    [Fact]
    public void ClearTheUniverseAfterConfirming()
    {
        Open();
        Tap(400, 300);
        string asked = Play("click Bodies", "click Clear Universe", "show Popup Container");
        // Cancelling keeps the star after Accept, and confirming afterwards must empty Universe.
        Play("click Cancel Clear", "click Accept", "frames 1");
        int kept = Bodies().Length;
        Play("click Bodies", "click Clear Universe", "click Confirm Clear", "click Accept", "frames 1");

        Assert.Contains("Clear the universe?", asked);
        Assert.Equal(1, kept);
        Assert.Empty(Bodies());
    }

    [Fact]
    public void MenuAndWebsiteAfterConfirming()
    {
        Open();
        // Website is cancelled once and then confirmed, so exactly one open url line may appear.
        string web = Play("click Website", "click Cancel Website", "click Website", "frames 1", "show Popup Container", "click Confirm Website");
        // Cancelling Menu must keep level 1, and confirming must load level 0.
        Play("click Menu", "click Cancel Menu", "frames 1");
        int stayed = Host.LoadedLevel;
        string menu = Play("click Menu", "show Popup Container", "click Confirm Menu", "frames 1");

        Assert.Contains("Visit the website?", web);
        Assert.Single(web.Split('\n'), line => line == "open url: http://www.studio.example");
        Assert.Equal(1, stayed);
        Assert.Contains("Back to the main menu?", menu);
        Assert.Equal(0, Host.LoadedLevel);
    }
}
