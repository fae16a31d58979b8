// The start: does Unity's part for the game's scripts. It creates the objects kept across scenes,
// loads "Select", and reads one command a line (see the README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Hellmade.Sound;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the game from text: Main passes each line to Command, which either changes scene or feeds
/// mouse, touch or key input to the engine, and then Settle runs frames until any scene load that
/// the input asked for has finished.
/// </summary>
public static class Player
{
    /// <summary>The highest achievement number that the scripts set.</summary>
    const int LastAchievement = 104;

    /// <summary>
    /// Reading stops at end of input or at a line that is "quit" once trimmed. Output is written
    /// without a newline of its own because every message Command returns already ends in one, and
    /// an empty result writes nothing.
    /// </summary>
    public static void Main()
    {
        Launch();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(Command(line));
    }

    public static void Launch()
    {
        // Reset unloads every object, kept ones too, and clears queued input, tweens and invokes,
        // so calling Launch again in the same process starts from nothing.
        Engine.Reset();
        Scenes.Register();
        // Build holds back Awake and OnEnable until the lambda returns, so the fields set here are
        // in place before these objects wake. They exist before Select is built.
        Engine.Build(() =>
        {
            new GameObject("SteamAchievements", typeof(SteamAchievements));
            audioManager audio = new GameObject("audioManager").AddComponent<audioManager>();
            audio.Sounds = new[] { Scenes.Sound("click"), Scenes.Sound("page") };
            new GameObject("patch").AddComponent<patch>().hint = new AudioClip("hint", 1);
        });
        // LoadScene only leaves the scene pending, and Engine builds it at the end of a frame, so
        // Settle must run frames before Select's objects exist.
        SceneManager.LoadScene("Select");
        Settle();
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Command(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless and a line of spaces gives no
        // words and no output.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        // Missing arguments raise IndexOutOfRangeException, bad numbers raise FormatException, and
        // unknown key names (or a dropdown click with no value, through int.Parse(null)) raise
        // ArgumentException or a subclass of it; each becomes "cannot read".
        try
        {
            switch (words[0])
            {
                case "load": return Load(words[1], words.Skip(2).ToArray());
                case "click": return Click(words[1], words.Length > 2 ? words[2] : null);
                case "tap":
                    // A tap presses and releases at the same point with no moves between, so "tap
                    // 1 2" takes two frames at world point (1, 2).
                    Press(Point(words, 1), Point(words, 1), false);
                    break;
                case "drag":
                    // Words 1 and 2 are the start and words 3 and 4 are the end, so "drag 0 0 3 0"
                    // needs five words.
                    Press(Point(words, 1), Point(words, 3), true);
                    break;
                case "pinch":
                    Pinch(Number(words[1]));
                    break;
                case "key":
                    KeyCode key = Enum.Parse<KeyCode>(words[1], true);
                    // Only the exact word "ctrl" in third place adds the Control modifier; any
                    // other third word is ignored.
                    Engine.KeyDown(key, words.Length > 2 && words[2] == "ctrl" ? EventModifiers.Control : EventModifiers.None);
                    // The key-down event reaches OnGUI in this frame and the key-up in the next,
                    // where it is also in Input.keysUp until that frame ends.
                    Engine.Frame();
                    Engine.KeyUp(key);
                    Engine.Frame();
                    break;
                case "wait":
                    // Seconds become whole frames at 64 a second: "wait 1" runs 64 frames, "wait
                    // 0.01" gives 0.64 and runs 1, and "wait 0.005" gives 0.32 and runs none. A
                    // negative time also runs none.
                    for (int i = (int)Math.Round(Number(words[1]) / Engine.FrameTime); i > 0; i--) Engine.Frame();
                    break;
                // show changes nothing, so it returns without Settle.
                case "show": return Show();
                default: return "unknown command: " + words[0] + "\n";
            }
            // A tap, key or pinch may have asked for a new scene, so pending loads finish before
            // the next command.
            Settle();
            return "";
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            return "cannot read: " + line + "\n";
        }
    }

    /// <summary>Runs frames until a pending scene is loaded, then one more so that it starts.</summary>
    static void Settle()
    {
        // Returning early keeps a command that loads nothing at exactly its own frames, with no
        // extra frame added.
        if (!Engine.LoadPending) return;
        while (Engine.LoadPending) Engine.Frame();
        // A scene is built and woken at the end of a frame, but Start only runs at the start of a
        // Frame, so one more frame is needed before its scripts have started.
        Engine.Frame();
    }

    static string Load(string scene, string[] args)
    {
        // Names are matched with case, so "game" is refused.
        if (!Scenes.Names.Contains(scene)) return "unknown scene: " + scene + "\n";
        // Slide is set on every load, so it returns to false unless "slide" is given again. It can
        // stand anywhere among the arguments.
        Scenes.Slide = args.Contains("slide");
        string level = args.FirstOrDefault(a => a != "slide");
        // Without a level word, GameManager.LevelName keeps whatever value it had before.
        if (scene == "Game" && level != null) GameManager.LevelName = level;
        // Only "14" picks 14; any other word, or none, gives 13. Scenes.Bonus reads this when the
        // scene is built, so it must be set before LoadScene.
        if (scene == "Bonus") Scenes.BonusLevel = level == "14" ? 14 : 13;
        SceneManager.LoadScene(scene);
        Settle();
        return "";
    }

    static string Click(string name, string value)
    {
        GameObject go = GameObject.Find(name);
        if (go == null) return "no active " + name + "\n";
        Selectable selectable = go.GetComponent<Selectable>();
        // A disabled control returns before anything changes, so a toggle is not flipped and no
        // handler runs.
        if (selectable != null && !selectable.interactable) return name + " is not interactable\n";
        // The toggle is flipped before the handler runs, so handlers such as Pause or ChangePage
        // read the new isOn.
        if (selectable is Toggle toggle) toggle.isOn = !toggle.isOn;
        if (selectable is Dropdown dropdown) dropdown.value = int.Parse(value);
        // An object without OnClick is still clicked: a toggle or dropdown changes, but nothing is
        // called.
        go.GetComponent<Scenes.OnClick>()?.handler();
        Settle();
        return "";
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same under any machine locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>A point given as show prints positions, on the screen.</summary>
    static Vector3 Point(string[] words, int at)
    {
        var world = new Vector3(Number(words[at]), Number(words[at + 1]), 0);
        // Positions are typed in world units, as show prints them. Without a main camera they are
        // used as screen pixels unchanged.
        return Camera.main != null ? Camera.main.WorldToScreenPoint(world) : world;
    }

    /// <summary>Presses the mouse at one point, moves it in ten frames to the other if it drags, and
    /// lets go.</summary>
    static void Press(Vector3 from, Vector3 to, bool drags)
    {
        Engine.SetMouse(from, true);
        Engine.Frame();
        // A tap runs 2 frames. A drag runs 12: the press, ten moves ending exactly at the end
        // point (step 10 gives Lerp t = 1), and the release.
        for (int step = 1; drags && step <= 10; step++)
        {
            Engine.SetMouse(Vector3.Lerp(from, to, step / 10f), true);
            Engine.Frame();
        }
        Engine.SetMouse(to, false);
        Engine.Frame();
    }

    /// <summary>Two touches about the screen's centre that move apart (or together) by the given
    /// pixels, ending at least 200 pixels apart.</summary>
    static void Pinch(float pixels)
    {
        // For 100 pixels, half is 150 and the touches end 300 apart; for -100, half is 100 and
        // they end 200 apart. Each deltaPosition is a half-move, so the touches were 100 pixels
        // closer, or farther apart, before this frame.
        float x = Screen.width / 2f, y = Screen.height / 2f, half = Math.Max(200, 200 + pixels) / 2;
        Engine.SetTouches(
            new Touch { position = new Vector2(x - half, y), deltaPosition = new Vector2(-pixels / 2, 0) },
            new Touch { position = new Vector2(x + half, y), deltaPosition = new Vector2(pixels / 2, 0) });
        // Touches are cleared at the end of every frame, so a pinch lasts this one frame.
        Engine.Frame();
    }

    /// <summary>
    /// Trailing zeros are dropped, so 2.50 prints "2.5" and 3 prints "3".
    /// </summary>
    static string Format(float f) => Math.Round(f, 2).ToString(CultureInfo.InvariantCulture);

    /// <summary>The active objects with their state, the music playing and the achievements set.</summary>
    public static string Show()
    {
        var text = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        // Depth-first order lists each parent before its children. Objects that are inactive
        // themselves, or sit under an inactive parent, are left out.
        foreach (GameObject go in Engine.All().Where(g => g.activeInHierarchy))
        {
            string path = go.name;
            // The path is built upward from the object, giving for example
            // "Progress/TimeResult/New".
            for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            Vector3 p = go.transform.position;
            var line = new List<string> { path, "(" + Format(p.x) + ", " + Format(p.y) + ")" };
            Vector3 s = go.transform.localScale;
            // Scale is listed only when x or y differs from 1; z is never printed.
            if (s.x != 1 || s.y != 1) line.Add("scale=" + Format(s.x) + "x" + Format(s.y));
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr?.sprite != null) line.Add("sprite=" + sr.sprite.name);
            // Alpha is printed only below 1, so a fully opaque sprite shows no alpha.
            if (sr != null && sr.color.a < 1) line.Add("alpha=" + Format(sr.color.a));
            Image image = go.GetComponent<Image>();
            if (image?.sprite != null) line.Add("sprite=" + image.sprite.name);
            if (image != null && image.fillAmount < 1) line.Add("fill=" + Format(image.fillAmount));
            if (image != null && image.color.a < 1) line.Add("alpha=" + Format(image.color.a));
            TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
            if (tmp != null) line.Add("text=\"" + tmp.text + "\"");
            Selectable selectable = go.GetComponent<Selectable>();
            if (selectable != null && !selectable.interactable) line.Add("interactable=false");
            if (selectable is Toggle toggle) line.Add("isOn=" + toggle.isOn);
            if (selectable is Dropdown dropdown) line.Add("value=" + dropdown.value);
            Camera camera = go.GetComponent<Camera>();
            if (camera != null) line.Add("size=" + Format(camera.orthographicSize));
            Animator animator = go.GetComponent<Animator>();
            if (animator != null) line.Add(animator.ToString());
            text.AppendLine(string.Join(" ", line));
        }
        // Prints "none" when no music has started or its clip is null.
        text.AppendLine("music: " + (EazySoundManager.Music?.clip?.name ?? "none"));
        // Ids are checked as the strings "0" to "104", and an id is listed only when the call
        // succeeds and reports it set.
        var achieved = Enumerable.Range(0, LastAchievement + 1).Where(i => SteamUserStats.GetAchievement(i.ToString(), out bool got) && got);
        text.AppendLine("achievements: " + string.Join(" ", achieved));
        return text.ToString();
    }
}
