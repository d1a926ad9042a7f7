/*
 * Checks the camera's rules through the CameraController held by Game.InputController. Each test
 * starts a game, drives pointer, scroll, key and click commands through Play or Run, then compares
 * focus and camera positions with Near or exact asserts. The rules covered are panning, rotating,
 * following, zoom bounds, the 2D view and cycling through bodies. Bodies are launched with G set
 * to zero, so they stay where they are put unless given a velocity.
 */
using UnityEngine;
using Xunit;

public class CameraRuleTests : RuleTest
{
    CameraController Controller()
    {
        return Game.InputController.cameraController;
    }

    [Fact]
    public void PanKeepsThePlanePointUnderThePointer()
    {
        StartGame();
        // Before any input, the focus must be the plane point under pixel (400, 300), the same
        // screen-to-plane mapping the pan check relies on.
        Near(Controller().Focus, Controller().GetWorldCoordinates(new Vector2(400, 300)));
        Vector3 grabbed = Controller().GetWorldCoordinates(new Vector2(300, 250));
        // Button 1 drags from (300, 250) to (500, 350), one frame per step. The point grabbed at
        // the start must end up under the end pixel, and the focus must have moved more than 10
        // units.
        Play("mouse 300 250", "down 1", "frames 1", "mouse 500 350", "frames 1", "up 1", "frames 1");
        Near(grabbed, Controller().GetWorldCoordinates(new Vector2(500, 350)));
        Assert.True(Controller().Focus.magnitude > 10);
    }

    [Fact]
    public void RotateModeTurnsWithRightAndMiddleButtons()
    {
        StartGame();
        Vector3 start = Game.MainCamera.transform.position;
        // With Movement off, a button 1 drag of 100 pixels right turns the camera. Button 2 then
        // drags the same 100 pixels back, which must return the camera to its start while the
        // focus stays at the origin.
        Play("set Movement off", "mouse 400 300", "down 1", "frames 1", "mouse 500 300", "frames 1", "up 1", "frames 1");
        Vector3 right = Game.MainCamera.transform.position;
        Play("down 2", "frames 1", "mouse 400 300", "frames 1", "up 2", "frames 1");
        Assert.Equal(Vector3.zero, Controller().Focus);
        Assert.True((right - start).magnitude > 1);
        Near(start, Game.MainCamera.transform.position);
    }

    [Fact]
    public void FollowTakesTheBodyNearestThePointer()
    {
        StartGame();
        // Zero G keeps the launched bodies still between launch and the click.
        GravityHandler.G = 0;
        Launch("Star - Orange", 1000000, Vector3.zero, Vector3.zero);
        GravityHandler moon = Launch("Moon", 100, new Vector3(40, 0, 0), Vector3.zero);
        // The pointer is put 3 units beside the moon rather than on it, so Follow has to choose by
        // nearness, and the star 40 units away loses.
        Vector3 beside = Game.MainCamera.WorldToScreenPoint(moon.transform.position + new Vector3(3, 0, 0));
        Play("mouse " + (int)beside.x + " " + (int)beside.y, "frames 1", "click Follow");
        Assert.Equal(moon.gameObject, Controller().FollowedGameObject);
    }

    [Fact]
    public void ZoomStopsAtItsBounds()
    {
        StartGame();
        // Scrolling 30 in one frame overshoots, so the camera must rest at the near bound, 2 units
        // from the focus, checked to 3 decimals. Scrolling back by 3000 must stop at 500.
        Play("scroll 30", "frames 1");
        Assert.Equal(2, (Game.MainCamera.transform.position - Controller().Focus).magnitude, 3);
        Play("scroll -3000", "frames 1");
        Assert.Equal(500, (Game.MainCamera.transform.position - Controller().Focus).magnitude, 2);
    }

    [Fact]
    public void TwoDAndBackReturnsToTheSameElevation()
    {
        StartGame();
        Vector3 start = Game.MainCamera.transform.position;
        // In 2D the camera is orthographic and straight above the origin, at the distance it had
        // from it. Switching back must restore the exact start position.
        Play("set \"3D View\" off", "frames 1");
        Assert.True(Game.MainCamera.orthographic);
        Near(new Vector3(0, start.magnitude, 0), Game.MainCamera.transform.position);
        Play("set \"3D View\" on", "frames 1");
        Assert.False(Game.MainCamera.orthographic);
        Near(start, Game.MainCamera.transform.position);
    }

    [Fact]
    public void CycleSkipsNonGravityBodiesAndWraps()
    {
        StartGame();
        GravityHandler.G = 0;
        // The asteroid is launched first, yet the first Cycle lands on the first moon, and the
        // third Cycle wraps back to it.
        Launch("Asteroid 1", 10, new Vector3(0, 0, 20), Vector3.zero);
        GravityHandler first = Launch("Moon", 100, new Vector3(20, 0, 0), new Vector3(0, 0, 10));
        GravityHandler second = Launch("Moon", 100, new Vector3(-20, 0, 0), Vector3.zero);
        Run("click Cycle");
        Assert.Equal(first.gameObject, Controller().FollowedGameObject);
        Run("click Cycle");
        Assert.Equal(second.gameObject, Controller().FollowedGameObject);
        Run("click Cycle");
        Assert.Equal(first.gameObject, Controller().FollowedGameObject);
        // The first moon was launched with a z velocity, so after 10 frames the focus must have
        // moved along with it.
        Run("frames 10");
        Near(first.transform.position, Controller().Focus);
    }
}
