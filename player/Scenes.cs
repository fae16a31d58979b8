// The game's scenes, built in code with the objects, names, tags, components and inspector values that
// their scripts look up, in the state the scripts expect at start. Engine scenes are not written.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Each scene method creates its objects and wires their fields and click handlers. Engine calls it
/// inside Build, so no Awake runs until the whole scene exists, and fields set right after
/// AddComponent are ready when the scripts wake.
/// </summary>
public static class Scenes
{
    /// <summary>What a UI element calls when it is clicked, as its OnClick would.</summary>
    public class OnClick : MonoBehaviour
    {
        /// <summary>
        /// Player.Click calls this. It is null when Control was given no handler.
        /// </summary>
        public Action handler;
    }

    /// <summary>
    /// Player.Load refuses any name not listed here, so each entry must also be registered below.
    /// </summary>
    public static readonly string[] Names = { "Select", "MainMenu", "Album", "Bonus", "Game" };

    /// <summary>The Game scene plays the slide mode instead of the exchange mode.</summary>
    public static bool Slide;

    /// <summary>The bonus level that the Bonus scene offers, 13 or 14.</summary>
    public static int BonusLevel = 13;

    public static void Register()
    {
        SceneManager.Register("Select", Select);
        SceneManager.Register("MainMenu", MainMenu);
        SceneManager.Register("Album", Album);
        SceneManager.Register("Bonus", Bonus);
        SceneManager.Register("Game", Game);
    }

    /// <summary>
    /// The sound name also names a one-second clip, and pitch and volume are set to 1.
    /// </summary>
    public static Sound Sound(string name) => new Sound { name = name, clip = new AudioClip(name, 1), pitch = 1, volume = 1 };

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // With no parent, the object stays a root of the scene.
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    static GameObject Inactive(string name, Transform parent, params Type[] components)
    {
        GameObject go = Make(name, parent, components);
        // The object is deactivated during Build, before any Awake, so its behaviours first wake
        // when something activates it.
        go.SetActive(false);
        return go;
    }

    static T Control<T>(string name, Transform parent, Action handler) where T : Selectable
    {
        GameObject go = Make(name, parent, typeof(Image), typeof(T));
        // A control without a handler can still be clicked, but that only checks interactable and
        // flips a toggle.
        if (handler != null) go.AddComponent<OnClick>().handler = handler;
        return go.GetComponent<T>();
    }

    static GameObject Drawn(string name, Transform parent, Sprite sprite = null)
    {
        GameObject go = Make(name, parent, typeof(SpriteRenderer));
        go.GetComponent<SpriteRenderer>().sprite = sprite;
        return go;
    }

    static Camera MainCamera()
    {
        GameObject go = Make("Main Camera", null, typeof(Camera));
        // Camera.main finds the camera by this tag. Player.Point and Engine's mouse raycast both
        // depend on it.
        go.tag = "MainCamera";
        // A z of -10 puts the camera in front of objects at z = 0.
        go.transform.position = new Vector3(0, 0, -10);
        // Each scene built through MainCamera gets its own EventSystem.
        Make("EventSystem", null, typeof(EventSystem));
        return go.GetComponent<Camera>();
    }

    static void Select()
    {
        MainCamera();
        SelectManager manager = Make("SelectManager", null).AddComponent<SelectManager>();
        Dropdown languages = null;
        // The variable is declared first so that the lambda can name it. The lambda runs only on a
        // click, after the Dropdown has been assigned.
        languages = Control<Dropdown>("LangDropdown", null, () => manager.setLanguage(languages));
        manager.LangDropdown = languages;
        // The method group is bound to this manager instance now.
        Control<Button>("StartBtn", null, manager.gotoGame);
    }

    static void MainMenu()
    {
        MainCamera();
        Make("MenuManager", null, typeof(MenuManager));
    }

    static void Album()
    {
        MainCamera();
        AlbumManager album = Make("AlbumManager", null).AddComponent<AlbumManager>();
        Transform mask = Inactive("ScreenMask", album.transform).transform;
        // The mask image starts fully transparent (alpha 0).
        Make("Mask", mask, typeof(RectTransform), typeof(Image)).GetComponent<Image>().color = new Color(0, 0, 0, 0);
        Transform pictures = Make("Pictures", album.transform).transform;
        var pics = new List<Button>();
        // Builds Pic-1 to Pic-13. Each shows the sprite "PuzzleImage/level-n-0" and has an
        // inactive "newTXT" child.
        for (int n = 1; n <= 13; n++)
        {
            Button pic = null;
            // pic is declared inside the loop, so each lambda captures its own button and not the
            // last one.
            pic = Control<Button>("Pic-" + n, pictures, () => album.OpenCg(pic));
            pic.image.sprite = Resources.Load<Sprite>("PuzzleImage/level-" + n + "-0");
            Inactive("newTXT", pic.transform);
            pics.Add(pic);
        }
        Control<Button>("CloseBtn", album.transform, album.Close);
        // Index 0 holds Pic-1, so Pics[n - 1] is picture n.
        album.Pics = pics.ToArray();
        album.LockPic = new Sprite("LockPic", 100, 100);
        album.particles = Make("particles", null);
        album.bgm = new AudioClip("albumBgm", 60);
        // The viewer is built inactive, so its CGManager does not wake until the album activates
        // it.
        album.CGM = Viewer();
    }

    /// <summary>The picture viewer: a 3840x2160 picture, its pages, HUD and zoom button.</summary>
    static GameObject Viewer()
    {
        GameObject viewer = Inactive("CGManager", null);
        CGManager cgm = viewer.AddComponent<CGManager>();
        Transform t = viewer.transform;
        Transform cg = Drawn("cg", t).transform;
        // page1 (with its "idle" child) is the only page left active, to match p1Toggle starting
        // on.
        Drawn("idle", Drawn("page1", cg).transform);
        GameObject page2 = Drawn("page2", cg);
        Drawn("lose", page2.transform);
        page2.SetActive(false);
        Drawn("page3", cg).SetActive(false);
        // Gives one inactive "level-n" object for each of the 13 pictures.
        for (int n = 1; n <= 13; n++) Inactive("level-" + n, t);
        GameObject hud = Make("ArtUI", t);
        hud.tag = "HUD";
        Transform pages = Make("Pages", hud.transform).transform;
        for (int p = 1; p <= 3; p++)
        {
            Toggle toggle = null;
            toggle = Control<Toggle>("p" + p + "Toggle", pages, () => cgm.ChangePage(toggle));
            // Only p1Toggle starts on. Setting isOn here does not run ChangePage, because these
            // handlers are called from Player.Click.
            toggle.isOn = p == 1;
        }
        // One Sprite object serves both the button and the zoomIn child, so a check by reference
        // finds them the same.
        var zoomIn = new Sprite("zoomIn", 100, 100);
        Button zoom = Control<Button>("zoomButton", hud.transform, cgm.ButtomZoom);
        zoom.image.sprite = zoomIn;
        Inactive("zoomIn", zoom.transform, typeof(Image)).GetComponent<Image>().sprite = zoomIn;
        Inactive("zoomOut", zoom.transform, typeof(Image)).GetComponent<Image>().sprite = new Sprite("zoomOut", 100, 100);
        Inactive("Hearts", t, typeof(Animator));
        // The collider and cgm.cg share this size. The bounds are centred on the origin, so the
        // picture spans -1920 to 1920 by -1080 to 1080.
        var size = new Vector3(3840, 2160, 0);
        Make("picture", t, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = size;
        cgm.zoomButton = zoom.gameObject;
        cgm.mask = Drawn("mask", t);
        cgm.cg = new Bounds(Vector3.zero, size);
        // An orthographic size is half the visible height, so 1080 shows the full 2160-pixel
        // height and 540 shows half of it.
        cgm.zoomOutMin = 540;
        cgm.zoomOutMax = 1080;
        // Gives one default attribute for each of the 13 levels.
        cgm.L2DAttributes = Enumerable.Range(0, 13).Select(_ => new L2DAttribute()).ToList();
        return viewer;
    }

    static void Bonus()
    {
        MainCamera();
        BonusLevelManager manager = Make("BonusLevelManager", null).AddComponent<BonusLevelManager>();
        manager.bgm = new AudioClip("bonusBgm", 60);
        manager.NormalTime = Make("NormalTime", null, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        manager.HardTime = Make("HardTime", null, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        // gilrImg has no handler, so a click on it only checks interactable.
        manager.gilrImg = Control<Button>("gilrImg", null, null);
        // For 13 the names are "level-13", "NormalTime" and "HardTime"; for 14 they are
        // "level-14", "NewYearNormal" and "NewYearHard".
        manager.levelName = "level-" + BonusLevel;
        manager.normalTime = BonusLevel == 13 ? "NormalTime" : "NewYearNormal";
        manager.hardTime = BonusLevel == 13 ? "HardTime" : "NewYearHard";
        Button normal = null, hard = null;
        // Each handler passes its own button's object, which tells LoadGame which difficulty was
        // pressed.
        normal = Control<Button>("NormalBtn", null, () => manager.LoadGame(normal.gameObject));
        hard = Control<Button>("HardBtn", null, () => manager.LoadGame(hard.gameObject));
    }

    static void Game()
    {
        Camera camera = MainCamera();
        var shake = new AnimationClip { name = "cameraShake", length = 0.5f };
        // The camera's Animator offers one half-second "cameraShake" clip.
        camera.gameObject.AddComponent<Animator>().runtimeAnimatorController.animationClips = new[] { shake };
        GameManager manager = Make("GameManager", null).AddComponent<GameManager>();
        // isMethodA is true unless "slide" was given to load, because Slide is read when the scene
        // is built.
        manager.isMethodA = !Slide;

        manager.GuessPanel = Inactive("GuessPanel", null, typeof(Animator));
        foreach (string hand in new[] { "btn_scissors", "btn_rock", "btn_paper" })
        {
            Button button = null;
            // The three hand buttons sit under the inactive GuessPanel, so they stay hidden until
            // the panel is shown. Each passes its own object to StartRound.
            button = Control<Button>(hand, manager.GuessPanel.transform, () => manager.StartRound(button.gameObject));
        }
        manager.GuessImg = Inactive("GuessImg", null, typeof(SpriteRenderer), typeof(Animator));
        // GuessImg starts at zero scale, as well as inactive.
        manager.GuessImg.transform.localScale = Vector3.zero;
        Transform figure = Drawn("figure", manager.GuessImg.transform).transform;
        foreach (string pose in new[] { "idle", "win", "lose" }) Drawn(pose, figure);
        manager.ClearSign = Inactive("ClearSign", null, typeof(Animator));
        manager.GuessResult = Inactive("GuessResult", null);
        foreach (string outcome in new[] { "WIN", "DRAW", "LOSE" }) Inactive(outcome, manager.GuessResult.transform);
        manager.Myhand = Inactive("Myhand", null);
        manager.Herhand = Inactive("Herhand", null);
        foreach (GameObject hands in new[] { manager.Myhand, manager.Herhand })
            foreach (string hand in new[] { "scissors", "rock", "paper" }) Inactive(hand, hands.transform, typeof(Animator));
        manager.PuzzleFrame = Drawn("PuzzleFrame", null);
        manager.PuzzleFrame.transform.localScale = new Vector3(10, 10, 1);

        manager.Progress = Inactive("Progress", null);
        Transform progress = manager.Progress.transform;
        Make("Timer", progress, typeof(TextMeshProUGUI));
        Transform result = Inactive("TimeResult", progress, typeof(TextMeshProUGUI)).transform;
        Inactive("New", result);
        // The bar starts empty, so show prints fill=0.
        Make("bar", progress, typeof(Image)).GetComponent<Image>().fillAmount = 0;
        Make("Hearts", progress, typeof(Animator));
        Make("main_girl", progress);
        Inactive("L2Dkanban", progress, typeof(Animator));
        manager.lantern = Inactive("lantern", null);

        manager.NextButton = Control<Button>("NextButton", null, manager.NextStage);
        // Control always makes an active object, so the button is hidden once built, still during
        // Build, before anything wakes.
        manager.NextButton.gameObject.SetActive(false);
        manager.ReguessBtn = Control<Button>("ReguessBtn", null, manager.ResetGuess);
        manager.ReguessBtn.gameObject.SetActive(false);
        Toggle pause = null;
        // Click flips the toggle before this runs, so Pause receives the new state.
        pause = Control<Toggle>("Pause", null, () => manager.Pause(pause.isOn));
        Make("Puzzle", null);
        // Both backgrounds share the "Background" tag.
        Drawn("bg1", null).tag = "Background";
        Drawn("bg2", null).tag = "Background";

        // Each name must be a public field of GameManager. GetField with no flags finds only
        // public members, and a null result makes SetValue throw.
        foreach (string clip in new[] { "bgmA", "bgmB", "bgmBonus", "bgmNewYear", "bgmNewYearDLC", "puzzleMove",
                     "puzzleClear", "guessVoice", "roundWin", "roundLose", "roundDraw", "pieceRightAC" })
            typeof(GameManager).GetField(clip).SetValue(manager, new AudioClip(clip, 1));
    }
}
