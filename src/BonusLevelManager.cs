/*
 * Shows a bonus level's stored best normal and hard times and starts the game in the chosen mode.
 * The PlayerPrefs keys come from normalTime and hardTime. LoadGame sets GameManager's static level
 * name and mode, then fades to the "Game" scene.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BonusLevelManager : MonoBehaviour {
    public AudioClip bgm;
    public TextMeshProUGUI NormalTime;
    public TextMeshProUGUI HardTime;
    public Button gilrImg;
    public string normalTime;
    public string hardTime;
    public string levelName;
    public Color fadeSceneColor = Color.white;

    void Start() {
        Hellmade.Sound.EazySoundManager.PlayMusic(bgm, 1, true, false, Constants.BgmFadeTime, Constants.BgmFadeTime);

        float NormalT = PlayerPrefs.GetFloat(normalTime);
        float HardT = PlayerPrefs.GetFloat(hardTime);

        // A stored 0, which is also what a missing key returns, shows as dashes. Any other value
        // is truncated to int for NumberToTime.
        NormalTime.text = (NormalT == 0) ? "---:--" : GameManager.NumberToTime((int)NormalT);
        HardTime.text = (HardT == 0) ? "---:--" : GameManager.NumberToTime((int)HardT);

        if (HardT == 0 && NormalT == 0) {
            // The picture button stays usable only if at least one mode has a recorded time.
            gilrImg.interactable = false;
        }
    }

    void Update() { }

    public void LoadGame(GameObject go)
    {
        GameManager.LevelName = levelName;
        // Only an object named exactly "NormalBtn" picks normal; any other object picks hard.
        if (go.name == "NormalBtn")
        {
            GameManager.GameMode = Mode.Normal;
        }
        else
        {
            GameManager.GameMode = Mode.Hard;
        }

        Initiate.Fade("Game", fadeSceneColor, Constants.FadeSpeed);
    }
}
