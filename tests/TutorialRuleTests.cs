/*
 * Rule tests for the level 2 tutorial. They cover wrapping of out-of-range steps, the blocker
 * letting only the tutorial's own clicks through, the camera mode after the lesson menu, the
 * asteroid brush and a timed step. Steps are jumped to by sending SetStep, and Speech reads the
 * alien's current text straight from the Speech object.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialRuleTests : RuleTest
{
    static string Speech()
    {
        return GameObject.Find("Speech").GetComponent<Text>().text;
    }

    [Fact]
    public void StepsOutOfRangeWrapToTheStart()
    {
        StartGame(2);
        TutorialController tutorial = GameObject.Find("Tutorial").GetComponent<TutorialController>();
        tutorial.Back();
        tutorial.Forward();
        Run("frames 20");
        Assert.StartsWith("I am", Speech());
        Run("send Tutorial SetStep 57");
        Run("frames 20");
        Assert.StartsWith("Hello", Speech());
    }

    [Fact]
    public void BlockerLetsOnlyTheTutorialsOwnClicksThrough()
    {
        StartGame(2);
        Assert.Contains("Settings is behind Tutorial Blocker", Run("click Settings"));
        // At step 2 the Camera Lesson button gets through, and by step 31 Settings is clickable
        // again.
        Run("send Tutorial SetStep 2");
        Assert.Contains("clicked Camera Lesson", Run("click Camera Lesson"));
        Run("send Tutorial SetStep 31");
        Assert.Contains("clicked Settings", Run("click Settings"));
    }

    [Fact]
    public void LessonMenuPutsTheCameraBackInPanMode()
    {
        StartGame(2);
        CameraController camera = Game.InputController.cameraController;
        // Tutorial Movement at step 18 changes the camera mode. Going back to the menu at step 2
        // and then to step 11 must restore panning, so the 200-pixel drag with button 1 moves the
        // focus more than 10 away.
        Play("send Tutorial SetStep 18", "click Tutorial Movement", "send Tutorial SetStep 2", "send Tutorial SetStep 11", "frames 1");
        Play("mouse 300 300", "down 1", "frames 1", "mouse 500 300", "frames 1", "up 1", "frames 1");
        Assert.True(camera.Focus.magnitude > 10);
    }

    [Fact]
    public void AsteroidBrushDoesNotEndTheLaunchStep()
    {
        StartGame(2);
        Game.InputController.SetNextBodyTemplate("Asteroid 1");
        Play("send Tutorial SetStep 40", "frames 1", "mouse 300 300", "down", "frames 1");
        for (int x = 320; x <= 500; x += 20)
            Play("mouse " + x + " 300", "frames 3");
        Assert.Contains("HUD  canvas off", Run("show HUD"));
        // After the brush drag at step 40 there are more than five bodies and the HUD canvas is
        // still off, so the launch step has not ended.
        Assert.True(Game.PhysicsController.Universe.transform.childCount > 5);
    }

    [Fact]
    public void TimedStepAdvancesOnlyOnItsOwnStep()
    {
        StartGame(2);
        Run("send Tutorial SetStep 9");
        Run("frames 240");
        Assert.StartsWith("Now you", Speech());
        Run("send Tutorial SetStep 9");
        Run("frames 100");
        // Step 9 moves on by itself after 240 frames. Restarting it and jumping to step 3 after
        // 100 frames still leaves step 3's speech 200 frames later.
        Run("send Tutorial SetStep 3");
        Run("frames 200");
        Assert.Contains("is an awesome sandbox", Speech());
    }
}
