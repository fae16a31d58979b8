using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Local save in Application.persistentDataPath: the achievements, one line an entry, and the level
/// reached.
/// </summary>
public static class SaveSystem
{
    static string AchievementsPath => Path.Combine(Application.persistentDataPath, "achievements.txt");
    static string LevelPath => Path.Combine(Application.persistentDataPath, "level.txt");

    public static void SaveAchievements(bool[] achievements)
    {
        File.WriteAllLines(AchievementsPath, achievements.Select(a => a.ToString()));
    }

    /// <summary>A missing file starts every achievement as not reached. The scripts call this on
    /// every frame of some states, so an achievement already saved is not written again.</summary>
    public static void SaveLocalAchievement(int id)
    {
        bool[] achievements = File.Exists(AchievementsPath)
            ? File.ReadAllLines(AchievementsPath).Select(bool.Parse).ToArray()
            : new bool[Constants.AchievementNumber];
        if (achievements[id]) return;
        achievements[id] = true;
        SaveAchievements(achievements);
    }

    public static void SaveLevel(int level)
    {
        File.WriteAllText(LevelPath, level.ToString());
    }
}
