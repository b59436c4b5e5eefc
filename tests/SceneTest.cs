using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as play/ does, on fresh saved data of its own.</summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        // A fresh folder per test keeps saved data apart; the variable is process-wide, so tests
        // must not run in parallel.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        Frames.Reset();
        PlayerPrefs.Reload();
        MainScene.Load();
    }

    /// <summary>Quits and starts the game again on the same saved data.</summary>
    protected void Restart()
    {
        MainScene.Run("quit");
        Frames.Reset();
        PlayerPrefs.Reload();
        MainScene.Load();
    }

    protected static string Run(params string[] commands)
    {
        string said = "";
        foreach (string command in commands)
            said += MainScene.Run(command);
        return said;
    }

    // Waits, as a player watching the level, until it is seen (at most that long).
    protected static bool Until(Func<bool> seen, float seconds)
    {
        // Waits in half-second steps, so 1.2 seconds allows up to three waits.
        for (float waited = 0; waited < seconds && !seen(); waited += 0.5f)
            Run("wait 0.5");
        // Checked again so the last wait still counts.
        return seen();
    }

    protected static string Screen => MainScene.Show();

    public void Dispose() => Frames.Reset();
}
