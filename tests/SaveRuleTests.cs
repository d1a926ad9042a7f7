/*
 * Round-trips a save. The test builds a fixed star and a moving moon, changes gravity and zoom,
 * and saves through the Save panel. It then restarts the level and restores the file by hand with
 * Deserialize and Populate. Bodies puts each body's prefab, mass, position, velocity and fixed
 * flag into one string, in child order, so the before and after scenes can be compared directly.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveRuleTests : RuleTest
{
    string Bodies()
    {
        return string.Join("; ", Game.PhysicsController.Universe.GetComponentsInChildren<GravityHandler>()
            .Select(b => b.PrefabName + " " + b.Mass + " " + b.transform.position + " " + b.Velocity + " " + b.FixedPosition));
    }

    [Fact]
    public void SaveReadBackRestoresBodiesGAndCamera()
    {
        Directory.CreateDirectory(SaveFile.SavedGamesPath);
        StartGame();
        Launch("Star - Orange", 1000000, Vector3.zero, Vector3.zero, true);
        Launch("Moon", 300, new Vector3(40, 0, 0), new Vector3(0, 0, 30));
        Play("click Settings", "set Gravity 0.1", "click Close Settings", "scroll 3", "frames 20");
        string bodies = Bodies();
        Vector3 camera = Game.MainCamera.transform.position;
        Play("click Save", "set \"Save Name\" Trip", "click Save Now");
        // G is reset before the restart, so reading OriginalG + 0.1 afterwards shows the value
        // came from the file.
        GravityHandler.G = GravityHandler.OriginalG;
        StartGame();
        CameraController controller = Game.InputController.cameraController;
        SaveFile.Deserialize(File.ReadAllBytes(SaveFile.SavedGamesPath + "Trip.gs3d")).Populate(Game, Game.PhysicsController.Universe, controller);
        Assert.Equal(bodies, Bodies());
        Assert.Equal(GravityHandler.OriginalG + 0.1f, GravityHandler.G, 5);
        Near(camera, Game.MainCamera.transform.position);
        Near(Vector3.zero, controller.Focus);
        // After one more frame the camera must still be at the restored position.
        Run("frames 1");
        Near(camera, Game.MainCamera.transform.position);
    }
}
