/*
 * At startup, checks the stored "Vergo" flag. If it is nonzero, the saved resolution and volumes
 * are applied and MainMenu loads at once. Otherwise defaults are set and the dropdown's choice is
 * saved when gotoGame runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Lean.Localization;
using Hellmade.Sound;
using TMPro;
using UnityEngine.UI;
using PaperRockScissors;

public class SelectManager : MonoBehaviour
{
    public Dropdown LangDropdown;

    void Awake()
    {
        Application.targetFrameRate = 60;

        // GetInt returns 0 for a key never saved, so the else branch runs until gotoGame has
        // stored 1.
        int ver = PlayerPrefs.GetInt("Vergo");
        if (ver != 0)
        {
            SettingsManager.curResolution = PlayerPrefs.GetInt("Resolution");
            SettingsManager.curMusic = PlayerPrefs.GetFloat("MusicVol");
            SettingsManager.curVoice = PlayerPrefs.GetFloat("SoundVol");
            EazySoundManager.GlobalMusicVolume = SettingsManager.curMusic;
            EazySoundManager.GlobalSoundsVolume = SettingsManager.curVoice;
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            Screen.fullScreen = true;
            LeanLocalization.CurrentLanguage = "English";
            LangDropdown.value = 0;
            // A new bool array is all false, so every achievement is saved as unearned.
            SaveSystem.SaveAchievements(new bool[Constants.AchievementNumber]);
        }
    }
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {

    }
    public void setLanguage(Dropdown dropdown)
    {
        // The dropdown index is cast to the Language enum and its name is used, so the option
        // order must match the enum.
        LeanLocalization.CurrentLanguage = ((Language)dropdown.value).ToString();
        SettingsManager.curlanguage = dropdown.value;
    }
    public void gotoGame()
    {
        Initiate.Fade("MainMenu", Color.black, Constants.FadeSpeed);
        PlayerPrefs.SetInt("Vergo", 1);
        PlayerPrefs.SetInt("Language", LangDropdown.value);
    }
}
