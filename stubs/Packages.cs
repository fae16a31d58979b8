// Stand-ins for outside packages: TextMeshPro (TMPro), Lean Localization, the Initiate scene fade,
// Steamworks.NET's SteamUserStats, and DG.Tweening, Papae and SimpleJSON, which the scripts name only
// in using lines.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text { get; set; } = "";
    }
}

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        public static string CurrentLanguage { get; set; }
    }
}

/// <summary>The scene fade: loads the scene through SceneManager.</summary>
public static class Initiate
{
    public static void Fade(string scene, Color col, float multiplier) => SceneManager.LoadScene(scene);
}

namespace Steamworks
{
    /// <summary>Kept in memory, as the Steam client keeps them; logs an achievement when first set.</summary>
    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();

        public static bool SetAchievement(string name)
        {
            if (achieved.Add(name)) Debug.Log("Steam achievement " + name);
            return true;
        }

        public static bool GetAchievement(string name, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(name);
            return true;
        }

        public static bool StoreStats() => true;

        internal static void Clear() => achieved.Clear();
    }
}

namespace DG.Tweening
{
    internal static class Unused { }
}

namespace Papae
{
    internal static class Unused { }
}

namespace SimpleJSON
{
    internal static class Unused { }
}
