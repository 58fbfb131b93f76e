using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game keeps singletons and static state, as Unity scripts do: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts every test from a clean engine, a clean save folder and the game's static state reset.
/// </summary>
public static class Fresh
{
    /// <summary>
    /// Empty world: no scene, fresh PlayerPrefs and save folder, time running, first boss cycle.
    /// </summary>
    public static void World()
    {
        Host.Reset();
        GameTimeController.ResetAll();
        BossRunProgress.ResetRun();
        var dir = Path.Combine(Path.GetTempPath(), "arena-tests", Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        // SaveManager builds its folder path once per process; a new folder needs it forgotten.
        typeof(SaveManager).GetField("savePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(SaveManager).GetField("currentData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(SaveManager).GetField("currentSlot", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
    }

    /// <summary>
    /// Empty world with the CMS content loaded, for tests of single classes.
    /// </summary>
    public static void Content()
    {
        World();
        CMS.CMS.Unload();
        CMS.CMS.Init();
    }

    /// <summary>
    /// The example started as a player starts it: the menu is open.
    /// </summary>
    public static void Game()
    {
        World();
        Program.Start();
    }

    /// <summary>
    /// Runs frames for the given game seconds.
    /// </summary>
    public static void Run(float seconds)
    {
        for (float t = 0f; t < seconds; t += Program.FrameTime)
            Host.Step(Program.FrameTime);
    }
}
