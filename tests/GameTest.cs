using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine world, the game state of a fresh start, the start's
/// prefabs and scenes, in its own temporary working folder (saves are written there).
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string previousFolder = Environment.CurrentDirectory;
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(folder);
        Environment.CurrentDirectory = folder;
        Restart();
    }

    /// <summary>A new process: empty world, Menu state, the start's prefabs and scenes.</summary>
    protected static void Restart()
    {
        Engine.Reset();
        typeof(GameManager).GetField("gameState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, GameManager.GameState.Menu);
        Program.Setup();
    }

    /// <summary>Loads the master scene, whose MasterManager starts the game on the first frame.</summary>
    protected static void StartGame() => SceneManager.LoadScene("master");

    protected static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / 0.02f); i++)
            Engine.Frame(0.02f);
    }

    protected static void WaitForSave()
    {
        while (SaveLoadManager.Get().isSaving)
            System.Threading.Thread.Sleep(5);
        System.Threading.Thread.Sleep(50);
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = previousFolder;
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}
