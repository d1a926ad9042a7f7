/*
 * Rule tests for gravity and for how bodies behave in play: the mass-to-scale bands, the
 * inverse-square pull, octree totals, the switch between brute force and Barnes-Hut, merging,
 * black holes, wormholes and the destroy tool. RuleTest gives every rule test class a common
 * start. StartGame loads a level and finds its GameSceneController, and Launch creates bodies
 * through that controller's input path, so Launch needs StartGame first. The pure physics tests
 * skip the scene and build a bare Universe object with Add.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rule tests' start: level 1 after its first frame, and bodies made and launched by the
/// game's own input controller, as a tap or a drag makes them.
/// </summary>
public abstract class RuleTest : GameTest
{
    /// <summary>
    /// Set by StartGame and null until then, so anything that uses Game must start the game first.
    /// </summary>
    protected GameSceneController Game;

    protected void StartGame(int level = 1)
    {
        Host.LoadLevel(level);
        Host.RunFrames(1);
        Game = GameObject.Find("Game").GetComponent<GameSceneController>();
    }

    protected GravityHandler Launch(string prefab, float mass, Vector3 position, Vector3 velocity, bool isFixed = false)
    {
        GameSceneInputController input = Game.InputController;
        // The template, mass and fixed flag must be set before PrepareNextBody makes the body.
        // NextBodyIsFixed is static, and each call here sets it from isFixed, which defaults to
        // false. The handler is read before LaunchNextBody.
        input.SetNextBodyTemplate(prefab);
        input.NextBodyMass = mass;
        GameSceneInputController.NextBodyIsFixed = isFixed;
        input.PrepareNextBody(position);
        GravityHandler body = input.NextBody.GetComponent<GravityHandler>();
        input.LaunchNextBody(velocity);
        return body;
    }

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        // The tolerance bounds the length of the difference vector, not each axis on its own.
        Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + ", got " + actual);
    }
}

public class PhysicsRuleTests : RuleTest
{
    /// <summary>
    /// Makes a body directly under the given universe with no scene or input controller, for tests
    /// of GravityHandler on its own.
    /// </summary>
    static GravityHandler Add(GameObject universe, float mass, Vector3 position)
    {
        GameObject body = new GameObject("Body");
        body.transform.SetParent(universe.transform);
        body.transform.position = position;
        GravityHandler gravity = body.AddComponent<GravityHandler>();
        gravity.Mass = mass;
        return gravity;
    }

    [Fact]
    public void MassToScaleBands()
    {
        // Each mass is checked against the scale at the same index, to 3 decimals. For example, 99
        // gives 1, 100 gives 1.2 and 20000000 gives 120. Both 0 and int.MaxValue give 50, and -500
        // gives 2.
        float[] masses = { 0, int.MaxValue, 99, 100, 1000, 10000, 100000, 1000000, 10000000, 20000000, 1e9f, -500 };
        float[] scales = { 50, 50, 1, 1.2f, 3.3f, 11, 21, 35, 80, 120, 200, 2 };
        for (int i = 0; i < masses.Length; i++)
            Assert.Equal(scales[i], GameSceneInputController.MassToScale(masses[i]), 3);
    }

    [Fact]
    public void PullIsGMOverRSquaredFromProducersFartherThanOne()
    {
        GameObject universe = new GameObject("Universe");
        GravityHandler body = Add(universe, 100, Vector3.zero);
        Add(universe, 300, new Vector3(2, 0, 0));
        Add(universe, 50, new Vector3(0, 0, 0.5f));
        Add(universe, 1000, new Vector3(-2, 0, 0)).ProducesGravity = false;
        GravityHandler.Update(1, universe);
        // Only the 300 mass at distance 2 counts: G·300/2² = 75G along +x. The 50 mass is only 0.5
        // away, and the 1000 mass has ProducesGravity off.
        Near(new Vector3(75 * GravityHandler.G, 0, 0), GravityHandler.ResolveForces(body), 1e-5f);
    }

    [Fact]
    public void OctreeRootHoldsTotalMassAndCentreOfMass()
    {
        GameObject universe = new GameObject("Universe");
        Add(universe, 3, new Vector3(2, 0, 0));
        Add(universe, 1, new Vector3(-2, 0, 0));
        Add(universe, 4, new Vector3(0, 6, 8));
        GravityOctreeNode root = new GravityOctree(universe, 20).Root;
        // Total mass is 3+1+4 = 8. The centre of mass is (3·(2,0,0) + 1·(-2,0,0) + 4·(0,6,8)) / 8
        // = (4,24,32) / 8 = (0.5,3,4).
        Assert.Equal(8, root.TotalMass);
        Near(new Vector3(0.5f, 3, 4), root.CentreOfMass, 1e-4f);
    }

    [Fact]
    public void BruteForceForFewBodiesOrASmallRegion()
    {
        GameObject universe = new GameObject("Universe");
        // Nine bodies spaced 100 apart give brute force. Adding a tenth off the line switches to
        // Barnes-Hut. Shrinking every position to 5% switches back, so both the body count and the
        // spread decide.
        for (int i = 0; i < 9; i++)
            Add(universe, 100, new Vector3(i * 100, 0, 0));
        GravityHandler.Update(1, universe);
        Assert.True(GravityHandler.BruteForce);
        Add(universe, 100, new Vector3(0, 0, 500));
        GravityHandler.Update(1, universe);
        Assert.False(GravityHandler.BruteForce);
        foreach (Transform child in universe.transform)
            child.position *= 0.05f;
        GravityHandler.Update(1, universe);
        Assert.True(GravityHandler.BruteForce);
    }

    [Fact]
    public void BarnesHutIsCloseToBruteForce()
    {
        GameObject universe = new GameObject("Universe");
        // The fixed seed gives the same sixty bodies on every run.
        System.Random random = new System.Random(1);
        for (int i = 0; i < 60; i++)
            Add(universe, random.Next(1000, 1000000), new Vector3(random.Next(-1000, 1000), random.Next(-1000, 1000), random.Next(-1000, 1000)));
        GravityHandler.Update(1, universe);
        Assert.False(GravityHandler.BruteForce);
        GravityHandler[] bodies = universe.GetComponentsInChildren<GravityHandler>();
        Vector3[] approximated = bodies.Select(GravityHandler.ResolveForces).ToArray();
        // The flag is set directly, without another Update, so the next ResolveForces calls are
        // compared against the approximations taken from the same positions.
        GravityHandler.BruteForce = true;
        float error = 0, total = 0;
        for (int i = 0; i < bodies.Length; i++)
        {
            Vector3 exact = GravityHandler.ResolveForces(bodies[i]);
            error += (exact - approximated[i]).magnitude;
            total += exact.magnitude;
        }
        // The check is on the summed error against the summed force, not on each body: the total
        // error must stay under 2% of the total force.
        Assert.True(error < 0.02f * total, "relative error " + error / total);
    }

    [Fact]
    public void MergeKeepsMomentumAndTheSmallerExplodes()
    {
        StartGame();
        // With G at zero there are no pulls, so only the launch velocities bring the two moons
        // together.
        GravityHandler.G = 0;
        GravityHandler big = Launch("Moon", 300, Vector3.zero, new Vector3(2, 0, 0));
        GravityHandler small = Launch("Moon", 100, new Vector3(1, 0, 0), new Vector3(-2, 0, 0));
        string output = Play("frames 1");
        Assert.Equal(400, big.Mass);
        // Momentum is kept: 300·2 + 100·(-2) = 400, and 400 / 400 mass gives a velocity of
        // (1,0,0).
        Near(new Vector3(1, 0, 0), big.Velocity, 1e-4f);
        Assert.True(small.FixedPosition && !small.ProducesGravity);
        // The smaller body stays in the scene, fixed and without gravity, and exactly one
        // explosion sound is played.
        Assert.Single(output.Split("sound: Explosion").Skip(1));
        Host.RunFrames(245);
        Assert.True(small != null);
        Host.RunFrames(10);
        // Unity's == null is true once an object is destroyed. The small body is still there 245
        // frames after the merge and gone by 255, while the big one remains.
        Assert.True(small == null && big != null);
    }

    [Fact]
    public void BlackHoleSwallowsNothingWithCollisionsOff()
    {
        StartGame();
        GravityHandler.G = 0;
        // Collisions are turned off through the settings panel before anything is launched.
        Play("click Settings", "set Collisions off", "click Close Settings");
        Launch("Black Hole", int.MaxValue, Vector3.zero, Vector3.zero);
        Launch("Moon", 100, new Vector3(10, 0, 0), Vector3.zero);
        Assert.DoesNotContain("sound: Suck", Play("frames 2"));
        // The moon 10 units from the black hole makes no suck sound, and both bodies are still in
        // the universe.
        Assert.Equal(2, Game.PhysicsController.Universe.transform.childCount);
    }

    [Fact]
    public void WormholeWarpsOnceAndNotWithoutAnExit()
    {
        StartGame();
        GravityHandler.G = 0;
        GravityHandler hole = Launch("Wormhole", 0, new Vector3(-200, 0, 0), Vector3.zero);
        GravityHandler moon = Launch("Moon", 100, new Vector3(-200, 0, -60), Vector3.zero);
        GravityHandler planet = Launch("Rocky Planet", 1000, new Vector3(-200, 0, 60), Vector3.zero);
        Host.RunFrames(60);
        // Only one wormhole exists here, so moving the moon 10 units from it must throw nothing
        // and leave the moon where it was.
        moon.transform.position = new Vector3(-190, 0, 0);
        Assert.DoesNotContain("exception", Play("frames 2"));
        Near(new Vector3(-190, 0, 0), moon.transform.position);
        Assert.False(hole.FixedPosition || moon.FixedPosition);
        Launch("Wormhole", 0, new Vector3(200, 0, 0), Vector3.zero);
        // Once a second wormhole exists at +200, the planet placed 15 units from the first one is
        // moved to the second after one frame. It is still there a frame later, so it is not sent
        // back.
        planet.transform.position = new Vector3(-200, 0, 15);
        Host.RunFrames(1);
        Near(new Vector3(200, 0, 0), planet.transform.position);
        Host.RunFrames(1);
        Near(new Vector3(200, 0, 0), planet.transform.position);
    }

    [Fact]
    public void DestroyToolExplodesABodyOnce()
    {
        StartGame();
        Launch("Moon", 100, Vector3.zero, Vector3.zero);
        Run("click Tool");
        // The press and the release fall on separate frames, yet only one explosion sound is
        // played.
        string output = Play("mouse 400 300", "down", "frames 1", "up", "frames 1");
        Assert.Single(output.Split("sound: Explosion").Skip(1));
    }
}
