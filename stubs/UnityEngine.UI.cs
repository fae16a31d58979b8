// Stand-in for Unity's UI package (UnityEngine.UI), its scene manager (UnityEngine.SceneManagement)
// and event system (UnityEngine.EventSystems): the state that the scripts set and read. Clicks reach
// handlers through the player, as a scene's OnClick would.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Dropdown : Selectable
    {
        public int value { get; set; }
    }

    public class Slider : Selectable
    {
        public float value { get; set; }
        public RectTransform fillRect { get; set; }
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>LoadScene takes effect at the end of the frame, building the scene registered under
    /// that name after every root not kept by DontDestroyOnLoad has gone.</summary>
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pending, active;

        public static void Register(string sceneName, Action build) => scenes[sceneName] = build;
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetActiveScene() => new Scene { name = active };
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; private set; }

        internal override void Added() => current = this;

        /// <summary>UI is clicked by name through the player, never under the pointer.</summary>
        public bool IsPointerOverGameObject() => false;
    }
}

namespace UnityEngine.Events
{
    /// <summary>Named only in using lines.</summary>
    internal static class Unused { }
}
