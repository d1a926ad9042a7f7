/*
 * Tests of the body selection panel: the default mass for each body type, locked masses for black
 * holes and wormholes, how typed mass and RPM text is parsed, and stepping while a plus or minus
 * button is held. Next reads the mass the input controller will give the next body.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SelectionRuleTests : RuleTest
{
    float Next()
    {
        return Game.InputController.NextBodyMass;
    }

    [Fact]
    public void MassRangePerSizeClass()
    {
        StartGame();
        Run("click Bodies");
        Run("click Rocky Planet");
        Assert.Equal(1000, Next());
        Run("set \"Mass Input\" 5000");
        // A typed 5000 survives reselecting Rocky Planet, but switching to Moon resets the mass to
        // 100.
        Run("click Rocky Planet");
        Assert.Equal(5000, Next());
        Run("click Moon");
        Assert.Equal(100, Next());
        Run("click Black Hole");
        // Black Hole locks the mass at int.MaxValue, shown as Ridiculous. Both a click on the
        // button and a direct OnPlusPress are reported as behind Mass Lock.
        Assert.Contains("Mass + is behind Mass Lock", Run("click Mass +"));
        Assert.Contains("is behind Mass Lock", Run("send Mass OnPlusPress"));
        Assert.Equal(int.MaxValue, Next());
        Assert.Contains("input \"Ridiculous\" locked", Run("show Mass"));
        Assert.Contains("Mass Lock", Run("show Mass"));
        Run("click Wormhole");
        Assert.Equal(0, Next());
        Assert.Contains("input \"?\" locked", Run("show Mass"));
        Run("click Satellite");
        Assert.Equal(1, Next());
        // The newline right after "1" shows that no locked tag follows for Satellite.
        Assert.Contains("input \"1\"\n", Run("show Mass"));
        Assert.DoesNotContain("Mass Lock", Run("show Mass"));
    }

    [Fact]
    public void TypedMassAndRpmText()
    {
        StartGame();
        IntSelector mass = Game.UserInterfaceController.BodySelectionUIController.MassSelector;
        Run("click Bodies");
        // Typing Ridiculous gives int.MaxValue. Text that does not parse keeps the last value (700
        // for mass, 7 for RPM), and ? gives an RPM of 0.
        Run("set \"Mass Input\" Ridiculous");
        Assert.Equal(int.MaxValue, mass.GetValue());
        Assert.Equal(int.MaxValue, Next());
        Run("set \"Mass Input\" 700");
        Run("set \"Mass Input\" lots");
        Assert.Equal(700, Next());
        Run("set \"RPM Input\" ?");
        Assert.Equal(0, Game.InputController.NextBodyRPM);
        Run("set \"RPM Input\" 7");
        Run("set \"RPM Input\" abc");
        Assert.Equal(7, Game.InputController.NextBodyRPM);
    }

    [Fact]
    public void HoldingStepsByOneThenTen()
    {
        StartGame();
        IntSelector mass = Game.UserInterfaceController.BodySelectionUIController.MassSelector;
        List<int> up = new List<int>(), down = new List<int>();
        mass.onValueIncreased.AddListener(up.Add);
        mass.onValueDecreased.AddListener(down.Add);
        Run("click Bodies");
        Run("send Mass OnPlusPress");
        Run("frames 25");
        // Holding plus for 25 frames gives exactly one step, to 1000001.
        Assert.Equal(new[] { 1000001 }, up);
        Run("frames 100");
        Run("send Mass OnPlusRelease");
        Run("frames 20");
        // These are the differences between raised values in order: the first nine must be 1 and
        // every later one 10.
        int[] steps = up.Zip(up.Skip(1), (a, b) => b - a).ToArray();
        Assert.True(steps.Length > 10 && steps.Take(9).All(s => s == 1) && steps.Skip(9).All(s => s == 10), string.Join(",", steps));
        Assert.Equal(up.Last(), Next());
        Assert.Empty(down);
        mass.AllowQuickUpdates = false;
        Run("send Mass OnMinusPress");
        Run("frames 125");
        Run("send Mass OnMinusRelease");
        // With AllowQuickUpdates off, each decrease is 1, so the last value equals the last raised
        // value minus the number of steps.
        Assert.True(down.Count > 11 && down.Last() == up.Last() - down.Count, string.Join(",", down));
    }
}
