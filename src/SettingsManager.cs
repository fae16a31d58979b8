using UnityEngine;

/// <summary>
/// The settings chosen by the player: resolution, music and voice volumes, and language.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    public static int curResolution;
    public static float curMusic;
    public static float curVoice;
    public static int curlanguage;
}
