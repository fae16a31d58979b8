using System;
using System.IO;
using System.Linq;
using PaperRockScissors;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh launch of the player for each test, on its own data folder, with the engine's random
/// numbers seeded. A test fails if a script threw.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable(Application.DataPathSetting, DataPath);
        Console.SetOut(log);
        Constants.CurrentLevel = 0;
        Constants.isReal = false;
        MenuManager.DLC = false;
        Screen.fullScreen = false;
        Lean.Localization.LeanLocalization.CurrentLanguage = null;
        GameManager.LevelName = "level-13";
        GameManager.GameMode = Mode.Normal;
        Launch();
    }

    /// <summary>Starts the game again, as a new process would, on the same data folder.</summary>
    protected void Launch()
    {
        audioManager.instance = null;
        patch.instance = null;
        SteamAchievements.instance = null;
        PetControl.isEnter = false;
        UnityEngine.Random.InitState(7);
        Player.Launch();
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    protected string Run(params string[] commands) => string.Concat(commands.Select(Player.Command));

    /// <summary>What the scripts and stand-ins logged so far.</summary>
    protected string Log => log.ToString();

    /// <summary>The line that show prints for an active object, or null.</summary>
    protected static string Shown(string path) =>
        Player.Show().Split('\n').FirstOrDefault(l => l.StartsWith(path + " "));

    /// <summary>The achievements line of show, with a space at each end of every number.</summary>
    protected static string Achievements => Player.Show().Split('\n').First(l => l.StartsWith("achievements:")) + " ";

    /// <summary>The numbers of the achievements that SaveSystem's file holds as reached.</summary>
    protected int[] SavedAchievements()
    {
        string[] saved = File.ReadAllLines(Path.Combine(DataPath, "achievements.txt"));
        return Enumerable.Range(0, saved.Length).Where(i => saved[i] == "True").ToArray();
    }

    protected static int PiecesShown => Player.Show().Split('\n').Count(l => l.StartsWith("Puzzle/piece-"));

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(DataPath, true);
        Assert.False(Log.Contains("Exception"), Log);
    }
}
