using UnityEngine;

/// <summary>
/// The main menu, where every launch lands. DLC is a purchase and stays false unless it is bought.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public static bool DLC;

    void Awake()
    {
        Constants.CurrentLevel = PlayerPrefs.GetInt("Level");
    }
}
