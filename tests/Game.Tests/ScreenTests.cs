/*
 * The screens around the puzzle are tested here. They include the first and later launches from
 * Select, the main menu's reading of saved progress, and the bonus select. They also include the
 * album and the picture viewer, with its zoom, pan, pinch, HUD toggle, voices and DLC pages. Scene
 * reads the first line of show, which names the current scene. Calling Launch in the middle of a
 * test restarts on the same data folder, so PlayerPrefs set before it act as saved settings.
 */
using System.IO;
using System.Linq;
using Hellmade.Sound;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
    static string Scene => Player.Show().Split('\n')[0];

    [Fact]
    public void TheFirstLaunchSetsUpAndStartBtnGoesToTheMainMenu()
    {
        Assert.Equal("scene Select", Scene);
        Assert.Equal(0, Find<Dropdown>("LangDropdown").value);
        Assert.Equal("English", LeanLocalization.CurrentLanguage);
        Assert.True(Screen.fullScreen);
        string[] saved = File.ReadAllLines(Path.Combine(DataPath, "achievements.txt"));
        // The first launch writes the achievements file with one False line for each achievement.
        Assert.Equal(Enumerable.Repeat("False", Constants.AchievementNumber), saved);

        // Dropdown entry 2 switches the language to Japanese at once and stores it as the current
        // language index.
        Run("click LangDropdown 2");
        Assert.Equal("Japanese", LeanLocalization.CurrentLanguage);
        Assert.Equal(2, SettingsManager.curlanguage);
        Run("click StartBtn");
        Assert.Equal("scene MainMenu", Scene);
        // StartBtn saves Vergo and the chosen language, and the later-launch test makes this click
        // before relaunching.
        Assert.Equal(1, PlayerPrefs.GetInt("Vergo"));
        Assert.Equal(2, PlayerPrefs.GetInt("Language"));
    }

    [Fact]
    public void ALaterLaunchReadsTheSettingsAndGoesStraightToTheMainMenu()
    {
        Run("click StartBtn");
        // These are set after StartBtn and before Launch, so the relaunch reads them as saved.
        PlayerPrefs.SetInt("Resolution", 2);
        PlayerPrefs.SetFloat("MusicVol", 0.5f);
        PlayerPrefs.SetFloat("SoundVol", 0.25f);
        Launch();
        Assert.Equal("scene MainMenu", Scene);
        Assert.Equal(2, SettingsManager.curResolution);
        Assert.Equal(0.5f, SettingsManager.curMusic);
        // A music volume of 0.5 reaches both SettingsManager and the music volume of the sound
        // manager. The sound volume of 0.25 goes to the sound manager's sounds.
        Assert.Equal(0.25f, EazySoundManager.GlobalSoundsVolume);
        Assert.Equal(0.5f, EazySoundManager.GlobalMusicVolume);
    }

    [Fact]
    public void TheMainMenuReadsTheSavedProgress()
    {
        Run("click StartBtn");
        PlayerPrefs.SetInt("Level", 3);
        // Resetting to 0 means the 3 checked below can only come from the saved Level.
        Constants.CurrentLevel = 0;
        Launch();
        Assert.Equal(3, Constants.CurrentLevel);
    }

    [Fact]
    public void BonusSelectShowsRecordsAndStartsTheChosenMode()
    {
        Run("load Bonus");
        // With no record saved, both times show ---:--, and the image is not interactable.
        Assert.Equal("---:--", Find<TextMeshProUGUI>("NormalTime").text);
        Assert.Equal("---:--", Find<TextMeshProUGUI>("HardTime").text);
        Assert.Contains("interactable=false", Shown("gilrImg"));

        // Once a Hard record exists, the image turns interactable. 125 seconds shows as 2:05.
        PlayerPrefs.SetFloat("HardTime", 125);
        Run("load Bonus");
        Assert.Equal("2:05", Find<TextMeshProUGUI>("HardTime").text);
        Assert.DoesNotContain("interactable", Shown("gilrImg"));
        Run("click HardBtn");
        Assert.Equal(("level-13", Mode.Hard), (GameManager.LevelName, GameManager.GameMode));
        // Hard mode on level-13 gives the 8x10 grid of 80 pieces.
        Assert.Equal(80, PiecesShown);

        PlayerPrefs.SetFloat("NewYearNormal", 61);
        // The argument 14 selects the New Year bonus, which reads NewYearNormal. 61 seconds shows
        // as 1:01, and its Normal mode has 20 pieces.
        Run("load Bonus 14");
        Assert.Equal("1:01", Find<TextMeshProUGUI>("NormalTime").text);
        Run("click NormalBtn");
        Assert.Equal(("level-14", Mode.Normal), (GameManager.LevelName, GameManager.GameMode));
        Assert.Equal(20, PiecesShown);
    }

    [Fact]
    public void TheAlbumOpensTheReachedPicturesAndGrantsItsAchievements()
    {
        Constants.CurrentLevel = 3;
        Run("load Album");
        // CurrentLevel 3 unlocks pictures up to Pic-3. Pic-4 shows the lock sprite, and Pic-13
        // shows its own sprite but cannot be clicked.
        Assert.DoesNotContain("interactable", Shown("AlbumManager/Pictures/Pic-3"));
        Assert.Contains("sprite=LockPic interactable=false", Shown("AlbumManager/Pictures/Pic-4"));
        Assert.Contains("sprite=level-13-0 interactable=false", Shown("AlbumManager/Pictures/Pic-13"));
        Assert.Equal("Pic-4 is not interactable\n", Run("click Pic-4"));
        // Opening the album at level 3 grants 77 to 80, and they are saved locally.
        Assert.EndsWith(" 77 78 79 80 ", Achievements);
        Assert.Equal(new[] { 77, 78, 79, 80 }, SavedAchievements());

        // The mask covers the change at 0.3 seconds and is gone by 1 second, when the viewer shows
        // Pic-2's sprites.
        Run("click Pic-2", "wait 0.3");
        Assert.NotNull(Shown("AlbumManager/ScreenMask/Mask"));
        Run("wait 0.7");
        Assert.Null(Shown("AlbumManager/Pictures"));
        Assert.Null(Shown("AlbumManager/ScreenMask"));
        Assert.Contains("sprite=level-2-0", Shown("CGManager/cg"));
        Assert.Contains("sprite=level-2-1", Shown("CGManager/cg/page1"));
        // Viewing a picture clears its new mark.
        Assert.False(GameObject.Find("CGManager").GetComponent<CGManager>().L2DAttributes[1].IsNew);
        Run("click CloseBtn", "wait 1");
        Assert.NotNull(Shown("AlbumManager/Pictures"));
        Assert.Null(Shown("CGManager"));
        // The first CloseBtn leaves the viewer for the album, and the second leaves the album for
        // the main menu.
        Run("click CloseBtn");
        Assert.Equal("scene MainMenu", Scene);

        Constants.CurrentLevel = 12;
        Run("load Album");
        // At level 12, opening the album also grants 89 and 90.
        Assert.Contains(" 89 90 ", Achievements);
    }

    void OpenViewer()
    {
        // Level 13 unlocks every picture, and the 1 second wait lets the opening transition
        // finish.
        Constants.CurrentLevel = 13;
        Run("load Album", "click Pic-1", "wait 1");
    }

    [Fact]
    public void TheViewerZoomsPansHidesItsHudAndPlaysVoices()
    {
        OpenViewer();
        Camera camera = Camera.main;
        Assert.Equal(1080, camera.orthographicSize);
        // Zooming halves the camera size from 1080 to 540 over 0.6 seconds and grants 91.
        Run("click zoomButton", "wait 0.6");
        Assert.Contains("sprite=zoomOut", Shown("CGManager/ArtUI/zoomButton"));
        Assert.Equal(540, camera.orthographicSize);
        Assert.Contains(" 91 ", Achievements);

        // The camera moves opposite to the finger: a drag of -500, -200 puts it at 500, 200.
        Run("drag 0 0 -500 -200");
        Assert.Equal((500f, 200f), (camera.transform.position.x, camera.transform.position.y));
        // A pinch changes the size by a hundredth of its amount: -20000 takes 540 to 740. -100000
        // would give 1740 but stops at the unzoomed 1080.
        Run("pinch -20000");
        Assert.Equal(740, camera.orthographicSize);
        Run("pinch -100000");
        Assert.Equal(1080, camera.orthographicSize);

        // V hides the viewer's HUD, and a second V shows it again.
        Run("key V");
        Assert.Null(Shown("CGManager/ArtUI"));
        Run("key V");
        Assert.NotNull(Shown("CGManager/ArtUI"));

        int voices = Log.Split('\n').Count(l => l.StartsWith("Playing sound"));
        // A tap plays exactly one sound and starts the hearts animation.
        Run("tap 100 100");
        Assert.Equal(voices + 1, Log.Split('\n').Count(l => l.StartsWith("Playing sound")));
        Assert.Contains("state=HeartsAni", Shown("CGManager/Hearts"));

        Run("click zoomButton", "wait 0.6");
        Assert.Contains("sprite=zoomIn", Shown("CGManager/ArtUI/zoomButton"));
        Assert.Equal(1080, camera.orthographicSize);
        Assert.Contains(" 92 ", Achievements);

        Assert.Null(Shown("CGManager/ArtUI/Pages"));
        // Without the DLC the page toggles are hidden, so the click reports that none is active.
        Assert.Equal("no active p2Toggle\n", Run("click p2Toggle"));
    }

    [Fact]
    public void APanNeverPassesThePicturesBounds()
    {
        OpenViewer();
        // At 540 zoom, a large drag stops at x up to 960 and y up to 540.
        Run("click zoomButton", "wait 0.6", "drag 0 0 -3000 -3000");
        Vector3 at = Camera.main.transform.position;
        Assert.InRange(at.x, 0, 960);
        Assert.InRange(at.y, 0, 540);
    }

    [Fact]
    public void WithTheDlcThePageTogglesFadeToTheirPage()
    {
        MenuManager.DLC = true;
        OpenViewer();
        // At 0.1 seconds both pages are shown, with the old one fading through alpha. By 0.4
        // seconds only the new page is left.
        Run("click p2Toggle", "wait 0.1");
        Assert.NotNull(Shown("CGManager/cg/page2"));
        Assert.Contains("alpha=", Shown("CGManager/cg/page1"));
        Run("wait 0.3");
        Assert.Null(Shown("CGManager/cg/page1"));
        Run("click p3Toggle", "wait 0.4");
        Assert.Contains("sprite=level-1-3", Shown("CGManager/cg/page3"));
        Assert.Null(Shown("CGManager/cg/page2"));
        Run("click p1Toggle", "wait 0.4");
        Assert.NotNull(Shown("CGManager/cg/page1"));
        Assert.Null(Shown("CGManager/cg/page3"));
    }
}
