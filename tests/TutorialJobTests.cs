using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial's job, its three lessons driven through level 2 as a user drives them.
/// </summary>
public class TutorialJobTests : GameTest
{
    /// <summary>
    /// Taps the alien's speech the given times to go on, lets the frames pass, and returns what
    /// the alien says then.
    /// </summary>
    static string Taps(int count, int frames = 40)
    {
        for (int i = 0; i < count; i++)
            Play("down", "frames 1", "up", "frames 1");
        return Play("frames " + frames, "show Speech");
    }

    [Fact]
    public void AlienTeachesTheLessons()
    {
        GameJobTests.Open(2);
        CameraController camera = GameObject.Find("Main Camera").GetComponent<CameraController>();
        // The greeting, the lesson menu and the intro lesson, tapped through back to the menu.
        string hello = Taps(0, 80);
        string menu = Taps(2) + Run("show Lessons");
        string intro = Play("click Intro Lesson", "frames 70", "show Speech");
        string introDone = Taps(4) + Run("show Lessons");

        // The camera lesson: after each demo the player pans, zooms and rotates.
        Run("click Camera Lesson");
        Taps(1, 370);
        string panned = Play("down 1", "frames 10", "mouse 500 300", "frames 50", "up 1", "frames 30", "show Speech");
        Vector3 focus = camera.Focus;
        Taps(2, 480);
        string zoomed = Play("scroll 60", "frames 30", "show Speech");
        string rotateMode = Taps(1) + Play("click Tutorial Movement", "frames 30", "show Speech");
        Taps(2, 370);
        string rotated = Play("down 2", "frames 10", "mouse 400 400", "frames 50", "up 2", "frames 30", "show Speech");
        string cameraDone = Taps(2) + Run("show Lessons");

        // The creation lesson: select and accept a body, the finger's launch and orbit demos each
        // followed by the player's own, destroying the Sun and clearing the universe.
        Run("click Creation Lesson");
        Play("down", "frames 1", "up", "frames 1", "click Tutorial Bodies");
        string chosen = Taps(3, 0) + Play("click Moon", "frames 40", "show Speech");
        string accepted = Play("down", "frames 1", "up", "frames 1", "down", "frames 1", "click Tutorial Accept", "up", "frames 40", "show Speech");
        Taps(3, 0);
        Play("send Finger Press", "frames 10", "send Finger Release", "frames 1");
        int demo = GameObject.Find("Universe").transform.childCount;
        Run("frames 530");
        string launched = GameJobTests.Tap(600, 300) + Play("frames 60", "show Speech");
        Taps(2, 0);
        Play("send Finger Press", "frames 10", "send Finger Release", "frames 530");
        GameJobTests.Tap(600, 300);
        string destroyMode = Play("frames 80", "show Speech") + Play("click Tutorial Tool", "frames 30", "show Speech");
        Taps(2, 0);
        string destroyed = GameJobTests.Tap(400, 300) + Play("frames 280", "show Speech");
        string cleared = Taps(1, 0) + Play("click Tutorial Bodies", "click Tutorial Clear", "frames 40", "show Speech");
        int left = GameObject.Find("Universe").transform.childCount;
        string creationDone = Taps(2) + Run("show Lessons");

        Assert.Contains("\"Hello. My name is Nacho", hello);
        Assert.Contains("\"What would", menu);
        Assert.Contains("Camera Lesson  [click]", menu);
        Assert.Contains("awesome", intro);
        Assert.Contains("\"Nice one!", panned);
        Assert.True(focus.x < -5);
        Assert.Contains("\"Super! You", zoomed);
        Assert.Contains("\"As you can", rotateMode);
        Assert.Contains("\"Brilliant!", rotated);
        Assert.Contains("\"Not what I", chosen);
        Assert.Contains("\"Great!", accepted);
        Assert.Equal(5, demo);
        Assert.Contains("\"Super! As", launched);
        Assert.Contains("\"Awesome!", destroyMode);
        Assert.Contains("\"Notice how", destroyMode);
        Assert.Contains("sound: Explosion", destroyed);
        Assert.Contains("\"That was", destroyed);
        Assert.Contains("\"Voil", cleared);
        Assert.Equal(0, left);
        foreach (string done in new[] { introDone, cameraDone, creationDone })
        {
            Assert.Contains("\"What would", done);
            Assert.Contains("Creation Lesson  [click]", done);
        }
    }
}
