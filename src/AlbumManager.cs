/*
 * Runs the album screen. On wake it locks or unlocks the picture buttons by the current level,
 * starts the music and grants achievements. Choosing a picture switches to single-view mode and
 * shows it through the CG manager. Close goes back to the grid from single view, or fades to the
 * main menu from the grid. Each switch goes through fadeMode, and Update keeps the particles and
 * cursor in step with the mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public enum AlbumMode
{
    ShowAll = 0,
    OneView = 1
}

public class AlbumManager : MonoBehaviour
{
    public Button[] Pics;
    public Sprite LockPic;
    public GameObject CGM;
    public GameObject particles;
    public AudioClip bgm;
    public Color fadeSceneColor = Color.white;

    public AlbumMode mode { get; set; }
    
    void Awake()
    {
        // Starts in the grid view, so Update turns the particles on from the first frame.
        mode = AlbumMode.ShowAll;
        SetPics();
        Hellmade.Sound.EazySoundManager.PlayMusic(bgm, 1, true, false, Constants.BgmFadeTime, Constants.BgmFadeTime);
        SteamAchievements.instance.UnlockSteamAchievement(77);
        SaveSystem.SaveLocalAchievement(77);

        setLevelAchievement();
    }

    void Start() { }

    void Update()
    {
        switch (mode)
        {
            case AlbumMode.ShowAll:
                particles.SetActive(true);
                Cursor.visible = true;
                break;
            case AlbumMode.OneView:
                particles.SetActive(false);
                break;
            default:
                break;
        }
    }

    void SetPics()
    {
        for (int i = 0; i < Pics.Length; i++)
        {
            // A button is usable when its index is below CurrentLevel, so CurrentLevel 3 unlocks
            // indices 0 to 2.
            if (i < Constants.CurrentLevel)
            {
                Pics[i].interactable = true;
            }
            else
            {
                Pics[i].interactable = false;
                // Locked buttons get the lock sprite only if their index is below LevelNumber;
                // later ones keep their own image.
                if (i < Constants.LevelNumber)
                    Pics[i].image.sprite = LockPic;
            }

            // The "newTXT" marker is shown when the CGManager entry at the same index is both
            // isL2D and IsNew, whether or not the button is locked.
            if (CGM.GetComponent<CGManager>().L2DAttributes[i].isL2D && CGM.GetComponent<CGManager>().L2DAttributes[i].IsNew)
                Pics[i].transform.Find("newTXT").gameObject.SetActive(true);
        }
    }

    public void OpenCg(Button pic)
    {
        mode = AlbumMode.OneView;
        // The button name is read as "prefix-number", and the part after the first hyphen is the
        // one-based picture number, so "Pic-3" gives 3. int.Parse throws if that part is not
        // numeric.
        string[] num = pic.name.Split(new char[] { '-' });
        int num_int = int.Parse(num[1]);
        
        // show normal cg 
        CGM.GetComponent<CGManager>().SetCg(num_int);
        // close picture new text GameObject
        if (num_int <= Constants.LevelNumber)
        {
            // Turns the one-based number into the array index to hide that button's marker.
            Pics[num_int - 1].transform.Find("newTXT").gameObject.SetActive(false);
        }

        fadeMode();
    }

    public void Close()
    {
        // 從CG close 回albumScene
        if(mode == AlbumMode.OneView) {
            mode = AlbumMode.ShowAll;
            fadeMode();
        }
        // 退album
        else {
            Initiate.Fade("MainMenu", fadeSceneColor, Constants.FadeSpeed);
        }
    }

    void fadeMode()
    {
        // Captured before the delayed callbacks, so they act on the mode at the moment the fade
        // started.
        bool isViewMode = mode == AlbumMode.OneView;

        GameObject maskFather = transform.Find("ScreenMask").gameObject;
        maskFather.SetActive(true);

        RectTransform mask = transform.Find("ScreenMask/Mask").gameObject.GetComponent<RectTransform>();
        // The mask fades in over 0.5s. At 0.5s the CG viewer and grid swap and the mask fades out
        // over 0.5s. At 1s the mask parent is disabled.
        LeanTween.alpha(mask, 1, 0.5f).setEase(LeanTweenType.linear);
        LeanTween.delayedCall(mask.gameObject, 0.5f, () =>
        {
            CGM.gameObject.SetActive(isViewMode);
            transform.Find("Pictures").gameObject.SetActive(!isViewMode);
            LeanTween.alpha(mask, 0, 0.5f).setEase(LeanTweenType.linear);
        });
        LeanTween.delayedCall(mask.gameObject, 1f, () =>
        {
            maskFather.SetActive(false);
        });
    }

    void setLevelAchievement()
    {
        // For each level index below both CurrentLevel and LevelNumber, achievement 78 plus the
        // index is unlocked on Steam and locally, so CurrentLevel 2 gives 78 and 79.
        for (int i = 0; i < Constants.CurrentLevel; i++)
        {
            if (i < Constants.LevelNumber)
            {
                SteamAchievements.instance.UnlockSteamAchievement(78 + i);
                SaveSystem.SaveLocalAchievement(78 + i);
            }
            else
            {
                // locked event
            }
        }

        // special level 1 is unlocked
        if (Constants.CurrentLevel >= Constants.LevelNumber) {
            // Granted only once CurrentLevel has reached LevelNumber.
            SteamAchievements.instance.UnlockSteamAchievement(90);
            SaveSystem.SaveLocalAchievement(90);
        }
    }
}
