using Steamworks;
using UnityEngine;

/// <summary>
/// Sets Steam achievements, named by their numbers. Kept across scenes; a later instance destroys
/// itself.
/// </summary>
public class SteamAchievements : MonoBehaviour
{
    public static SteamAchievements instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    public void UnlockSteamAchievement(int id)
    {
        SteamUserStats.SetAchievement(id.ToString());
        SteamUserStats.StoreStats();
    }
}
