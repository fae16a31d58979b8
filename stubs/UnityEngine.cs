// Stand-in for the Unity engine (UnityEngine): the objects, components, maths, input, resources and
// preferences that the game's scripts call, and the frame loop that drives them (Engine). Nothing is
// rendered and no sound is heard: it keeps the state that the scripts and the player read.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Object does not overload == here, so a destroyed object still compares unequal to null,
    /// unlike Unity, whose Object compares equal to null once destroyed; the destroyed flag carries
    /// that state instead.
    /// </summary>
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>Destroys the object at the end of the frame; a second call does nothing more.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Engine.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = target is GameObject go ? go.transform : ((Component)target).transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.roots.Add(this);
            foreach (Type type in components)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Engine.Refresh(this);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            c.Added();
            Engine.Refresh(this);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        /// <summary>
        /// The whole name is compared, so a name containing '/' is not walked as a hierarchy path,
        /// unlike Unity's GameObject.Find, which treats it as one.
        /// </summary>
        public static GameObject Find(string name) => Engine.All().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.All().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual void Added() { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, onEnabled, started;

        public bool enabled
        {
            get => isEnabled;
            set { if (isEnabled != value) { isEnabled = value; Engine.Refresh(gameObject); } }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, next = Time.time + time, rate = repeatRate });
        }

        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.target == this);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        /// <summary>Kept in world space; a parent's move or scale does not carry its children.</summary>
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Transform parent => parentTransform;

        public void SetParent(Transform newParent)
        {
            if (parentTransform == null) Engine.roots.Remove(gameObject); else parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent == null) Engine.roots.Add(gameObject); else newParent.children.Add(this);
            Engine.Refresh(gameObject);
        }

        /// <summary>Finds a child by name or by a "a/b" path, inactive children too.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMax => x + width;
        public float yMax => y + height;
        public bool Contains(Vector2 point) => point.x >= x && point.x < xMax && point.y >= y && point.y < yMax;
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0, 0, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color operator +(Color p, Color q) => new Color(p.r + q.r, p.g + q.g, p.b + q.b, p.a + q.a);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        public static float value => (float)rng.NextDouble();
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Slash, T, V }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        internal static bool held, wasHeld;
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        internal static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 is ever reported: queries for any other button give false, while Unity
        /// reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public enum EventType { MouseDown, KeyDown, KeyUp, Used }

    [Flags]
    public enum EventModifiers { None = 0, Control = 2 }

    public class Event
    {
        public static Event current { get; internal set; }
        public EventType rawType { get; internal set; }
        public EventType type { get; internal set; }
        public EventModifiers modifiers { get; internal set; }
        public KeyCode keyCode { get; internal set; }
        public void Use() => type = EventType.Used;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Defaults to 540, unlike Unity's 5, so on the fixed 1080-pixel-high screen one world unit
        /// is one pixel: 540 * 2 / 1080 = 1.
        /// </summary>
        public float orthographicSize = 540;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main => Engine.All().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        float UnitsPerPixel => orthographicSize * 2 / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(p), new Vector3(0, 0, 1));
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, unlike Unity, which reports the size of the actual window or
        /// display.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static bool fullScreen { get; set; }
    }

    public static class Application
    {
        /// <summary>The setting that chooses the folder of saved data; unset, a folder in the home.</summary>
        public const string DataPathSetting = "PUZZLE_DATA_PATH";
        public static int targetFrameRate { get; set; }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DataPathSetting);
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".puzzle-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public class Sprite : Object
    {
        /// <summary>One unit a pixel, the pivot at the top-left corner.</summary>
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            bounds = new Bounds(new Vector3(width / 2, -height / 2, 0), new Vector3(width, height, 0));
        }

        public Bounds bounds { get; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public int sortingOrder { get; set; }
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public Vector2 size { get; set; } = new Vector2(1, 1);

        /// <summary>Takes its box from the sprite on the same object, when there is one.</summary>
        internal override void Added()
        {
            Sprite sprite = GetComponent<SpriteRenderer>()?.sprite;
            if (sprite == null) return;
            offset = sprite.bounds.center;
            size = sprite.bounds.size;
        }

        /// <summary>
        /// The box ignores the object's scale and rotation, both of which Unity applies to a
        /// BoxCollider2D.
        /// </summary>
        internal bool Contains(Vector2 point)
        {
            Vector2 c = (Vector2)transform.position + offset;
            // Half-open, so a point on a shared edge or corner belongs to one box: the one whose
            // top-left corner it is.
            return point.x >= c.x - size.x / 2 && point.x < c.x + size.x / 2 && point.y > c.y - size.y / 2 && point.y <= c.y + size.y / 2;
        }
    }

    public struct RaycastHit2D
    {
        public BoxCollider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>The last enabled collider, on an active object, whose box holds the origin's x,y.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D
        {
            collider = Engine.All().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider2D>())
                .LastOrDefault(c => c.enabled && c.Contains(origin))
        };
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => name == state || name == "Base Layer." + state;
        /// <summary>
        /// Always 1, as if the state had finished playing, unlike Unity, which reports the progress
        /// through it.
        /// </summary>
        public float normalizedTime => 1f;
    }

    /// <summary>Keeps no animation data: the state is "Idle" until Play names another.</summary>
    public class Animator : Behaviour
    {
        internal readonly SortedDictionary<string, bool> parameters = new SortedDictionary<string, bool>();
        internal string state = "Idle";
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
        /// <summary>
        /// A trigger stays set until ResetTrigger, whereas Unity clears it once a transition
        /// consumes it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };

        /// <summary>The state and the triggers and bools that are set.</summary>
        public override string ToString() =>
            "state=" + state + string.Concat(parameters.Where(p => p.Value).Select(p => " " + p.Key));
    }

    public class AudioClip : Object
    {
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1;
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, even for a clip that is not looped, while Unity sets it
        /// false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Reads the Resources folder beside the program: .png files as sprites, .wav as clips.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        static string Extension<T>() => typeof(T) == typeof(Sprite) ? ".png" : ".wav";

        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Root, path + Extension<T>());
            return File.Exists(file) ? (T)LoadFile(file) : null;
        }

        /// <summary>Everything of that kind in the folder and its subfolders, by name order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*" + Extension<T>(), SearchOption.AllDirectories)
                .OrderBy(Path.GetFileName, StringComparer.Ordinal).Select(f => (T)LoadFile(f)).ToArray();
        }

        static Object LoadFile(string file)
        {
            if (loaded.TryGetValue(file, out Object asset)) return asset;
            byte[] data = File.ReadAllBytes(file);
            string name = Path.GetFileNameWithoutExtension(file);
            // Only header fields are read, unlike Unity, which decodes the whole asset. A PNG
            // gives its width and height at offsets 16 and 20. A WAV's length is its data size
            // over its bytes per second, taken from a canonical 44-byte header: for example, 88200
            // bytes at 44100 a second gives 2 seconds.
            if (file.EndsWith(".png"))
                asset = new Sprite(name, BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20)));
            else
                asset = new AudioClip(name, (float)BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(40)) / BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(28)));
            return loaded[file] = asset;
        }
    }

    /// <summary>Kept in a file in Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, string> prefs;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Prefs
        {
            get
            {
                string file = FilePath;
                // The cache is reread whenever persistentDataPath names another file, as when the
                // data-path setting changes, while Unity keeps a single store for the application.
                if (loadedFrom != file)
                {
                    loadedFrom = file;
                    prefs = File.Exists(file)
                        ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        public static int GetInt(string key) => Prefs.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : 0;

        public static float GetFloat(string key, float defaultValue = 0) =>
            Prefs.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class Mesh : Object
    {
        readonly List<int[]> subMeshes = new List<int[]>();
        Vector3[] meshNormals = new Vector3[0];

        public Vector3[] normals { get => (Vector3[])meshNormals.Clone(); set => meshNormals = (Vector3[])value.Clone(); }
        public int subMeshCount => subMeshes.Count;
        public int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();

        public void SetTriangles(int[] triangles, int submesh)
        {
            // Only the next index can grow the list, whereas Unity needs subMeshCount raised
            // before SetTriangles names a new submesh.
            if (submesh == subMeshes.Count) subMeshes.Add(null);
            subMeshes[submesh] = (int[])triangles.Clone();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class HideInInspector : Attribute { }

    public class ExecuteInEditMode : Attribute { }
}
