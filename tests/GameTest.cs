using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine and data folder, the game's statics at their start
/// values and the player's levels and prefabs registered, as `dotnet run --project player` does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    static GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
    }

    protected GameTest()
    {
        Host.Reset();
        if (Directory.Exists(DataPath))
            Directory.Delete(DataPath, true);
        Directory.CreateDirectory(DataPath);
        GameSceneInputController.Enabled = true;
        GameSceneInputController.NextBodyIsFixed = false;
        GameSceneInputController.NextBodyIsRepulsive = false;
        GravityHandler.G = GravityHandler.OriginalG;
        GravityHandler.Paused = false;
        GravityHandler.BruteForce = false;
        SimpleSpin.TimeStep = 1;
        CollisionHandler.AllowCollisions = true;
        GameSceneController.True3D = false;
        SaveLoadController.FileToLoad = null;
        Player.Setup();
    }

    /// <summary>
    /// One command, as typed into the player; returns what it printed.
    /// </summary>
    protected static string Run(string command)
    {
        return Player.Run(command);
    }

    /// <summary>
    /// Runs the commands in turn and returns everything printed, the engine's own lines (sounds,
    /// logs, exceptions) included.
    /// </summary>
    protected static string Play(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string command in commands)
                output.WriteLine(Player.Run(command));
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public void Dispose()
    {
        Host.Reset();
    }
}
