// Stand-in for Unity's player loop (UnityEngine): the part of the engine that calls the scripts'
// messages. A scene is built with Build; each Frame runs the mouse messages, Start and Update,
// OnGUI for each key event, tweens and invokes, Destroy, then a pending LoadScene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>About 60 frames a second; a power of two keeps sums of frame times exact.</summary>
        public const float FrameTime = 1f / 64;

        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float next, rate;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Event> events = new List<Event>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static GameObject hovered, pressed;

        /// <summary>Every object, depth first from the roots, active or not.</summary>
        public static List<GameObject> All()
        {
            var all = new List<GameObject>();
            foreach (GameObject root in roots.ToList()) Collect(root.transform, all);
            return all;
        }

        static void Collect(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (Transform child in t.children.ToList()) Collect(child, all);
        }

        /// <summary>Builds objects with no message sent, then wakes them as a loaded scene wakes.</summary>
        public static void Build(Action build)
        {
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (GameObject root in roots.ToList()) Refresh(root);
        }

        public static bool LoadPending => SceneManager.pending != null;

        public static void SetMouse(Vector3 screenPosition, bool held)
        {
            Input.mousePosition = screenPosition;
            Input.held = held;
        }

        /// <summary>A key pressed in the next frame (OnGUI gets it) and released in the one after.</summary>
        public static void KeyDown(KeyCode key, EventModifiers modifiers) =>
            events.Add(new Event { rawType = EventType.KeyDown, type = EventType.KeyDown, keyCode = key, modifiers = modifiers });

        public static void KeyUp(KeyCode key)
        {
            events.Add(new Event { rawType = EventType.KeyUp, type = EventType.KeyUp, keyCode = key });
            Input.keysUp.Add(key);
        }

        public static void SetTouches(params Touch[] touches) => Input.touches = touches;

        /// <summary>Wakes, enables or disables the behaviours below an object to match its state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (building || go.destroyed) return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (go.activeInHierarchy && !b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                bool on = go.activeInHierarchy && b.enabled && !b.destroyed;
                if (on && !b.onEnabled)
                {
                    b.onEnabled = true;
                    Send(b, "OnEnable");
                }
                else if (!on) TurnOff(b);
            }
            foreach (Transform child in go.transform.children.ToList()) Refresh(child.gameObject);
        }

        internal static void Send(MonoBehaviour target, string message)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = method;
            }
            try { method?.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static void SendToObject(GameObject go, string message)
        {
            if (go == null || go.destroyed) return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                if (b.onEnabled) Send(b, message);
        }

        public static void Frame()
        {
            // Every frame lasts exactly FrameTime here. In Unity, deltaTime is the measured length
            // of the last frame.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            SendMouseEvents();

            List<MonoBehaviour> behaviours = All().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours)
                if (b.onEnabled && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            // Only Start, Update and OnGUI are sent in a frame. Unlike Unity, FixedUpdate and
            // LateUpdate are never called.
            foreach (MonoBehaviour b in behaviours)
                if (b.onEnabled) Send(b, "Update");
            // OnGUI runs once per queued key event, and not at all in a frame without one. Unity
            // calls it every frame for layout and repaint events as well.
            foreach (Event e in events.ToList())
            {
                Event.current = e;
                foreach (MonoBehaviour b in behaviours)
                    if (b.onEnabled) Send(b, "OnGUI");
            }
            Event.current = null;
            events.Clear();

            LeanTween.Tick(FrameTime);
            RunInvokes();
            DestroyQueued();
            LoadPendingScene();

            Input.wasHeld = Input.held;
            Input.keysUp.Clear();
            Input.touches = new Touch[0];
        }

        /// <summary>
        /// Only OnMouseEnter, OnMouseExit and OnMouseDrag are sent, from a 2D raycast alone. Unlike
        /// Unity, OnMouseDown, OnMouseOver, OnMouseUp and OnMouseUpAsButton are never sent.
        /// </summary>
        static void SendMouseEvents()
        {
            Camera camera = Camera.main;
            if (camera == null) return;
            GameObject under = Physics2D.Raycast(camera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero).collider?.gameObject;
            if (under != hovered)
            {
                SendToObject(hovered, "OnMouseExit");
                SendToObject(under, "OnMouseEnter");
                hovered = under;
            }
            if (Input.GetMouseButtonDown(0)) pressed = under;
            else if (Input.GetMouseButton(0)) SendToObject(pressed, "OnMouseDrag");
            else pressed = null;
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToList())
                while (invokes.Contains(i) && !i.target.destroyed && Time.time >= i.next)
                {
                    i.next += i.rate;
                    Send(i.target, i.method);
                }
        }

        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                List<Object> batch = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (Object o in batch) Kill(o);
            }
        }

        /// <summary>
        /// Destroying an object or behaviour sends OnDisable but no OnDestroy, unlike Unity.
        /// </summary>
        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                Disable(go);
                if (go.transform.parent == null) roots.Remove(go); else go.transform.parent.children.Remove(go.transform);
                var subtree = new List<GameObject>();
                Collect(go.transform, subtree);
                foreach (GameObject g in subtree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b) TurnOff(b);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        /// <summary>OnDisable for every enabled behaviour below an object that is about to go.</summary>
        static void Disable(GameObject go)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) TurnOff(b);
            foreach (Transform child in go.transform.children.ToList()) Disable(child.gameObject);
        }

        static void TurnOff(MonoBehaviour b)
        {
            if (!b.onEnabled) return;
            b.onEnabled = false;
            Send(b, "OnDisable");
        }

        static void LoadPendingScene()
        {
            string scene = SceneManager.pending;
            if (scene == null) return;
            SceneManager.pending = null;
            Unload(roots.Where(r => !r.kept).ToList());
            SceneManager.active = scene;
            Build(SceneManager.scenes[scene]);
        }

        /// <summary>Every leaving object is disabled while the others still stand, then all go.</summary>
        static void Unload(List<GameObject> leaving)
        {
            foreach (GameObject root in leaving) Disable(root);
            foreach (GameObject root in leaving) Kill(root);
        }

        /// <summary>Ends everything, kept objects too, as a quit before a new launch would.</summary>
        public static void Reset()
        {
            Unload(roots.ToList());
            destroyQueue.Clear();
            invokes.Clear();
            events.Clear();
            LeanTween.Clear();
            Hellmade.Sound.EazySoundManager.Clear();
            Steamworks.SteamUserStats.Clear();
            SceneManager.pending = null;
            hovered = pressed = null;
            Input.held = Input.wasHeld = false;
            Input.keysUp.Clear();
            Input.touches = new Touch[0];
        }
    }
}
