// Stand-in for the Unity engine: the frame loop and life cycle, scene loading, and Time, Input, Screen,
// Camera, Debug, PlayerPrefs, SystemInfo and Application. The host drives it: Engine.Prefab makes a
// prefab, Engine.Scene registers a scene's builder, Input.SetKey and Input.SetMouse set the input for
// a frame, Engine.Frame runs one frame of 0.02 s game time, Engine.Reset clears it all.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each frame advances game time by a fixed 0.02 s, while Unity measures the real time
        /// between frames, so unscaledDeltaTime here is always this constant.
        /// </summary>
        public const float FrameTime = 0.02f;
        internal static List<GameObject> all = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static List<(Object target, double due)> destroys = new List<(Object, double)>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building, makingPrefab;
        internal static string pendingScene;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object waitFor;
            public bool stopped;
        }

        /// <summary>Builds an object outside every scene: it is never found nor updated, only copied.</summary>
        public static GameObject Prefab(Func<GameObject> make)
        {
            makingPrefab = true;
            try { return make(); }
            finally { makingPrefab = false; }
        }

        public static void Scene(string name, Action builder) => builders[name] = builder;

        internal static void Register(GameObject g)
        {
            if (makingPrefab) g.prefab = true;
            else all.Add(g);
        }

        // Awake for every behaviour under g that is now active and has not woken yet.
        internal static void Wake(GameObject g)
        {
            if (building || g.prefab || !g.activeInHierarchy) return;
            WakeTree(g);
        }

        static void WakeTree(GameObject g)
        {
            if (!g.activeSelf || g.destroyed) return;
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            foreach (var child in g.transform.children.ToList()) WakeTree(child.gameObject);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message on a behaviour if it has it; an exception is logged, as Unity does.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = Method(b.GetType(), message);
            if (m == null) return;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        static List<MonoBehaviour> Running() =>
            all.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(b => b.awoken && b.enabled).ToList();

        static void SendAll(string message)
        {
            foreach (var b in Running())
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Send(b, message);
        }

        public static void Frame()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.now += Time.deltaTime;
            foreach (var b in Running())
                if (!b.started) { b.started = true; Send(b, "Start"); }
            if (Time.timeScale > 0)
            {
                // FixedUpdate and the physics step run exactly once per frame here; Unity runs
                // them zero or more times per frame on their own fixed timestep.
                SendAll("FixedUpdate");
                Physics2D.Step(FrameTime);
            }
            SendAll("Update");
            foreach (var r in routines.ToList())
            {
                if (r.stopped) continue;
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) r.stopped = true;
                else if (r.waitFor is double due) { if (Time.now >= due - 1e-6) Step(r); }
                else
                {
                    (r.waitFor as WWW)?.Wait();
                    Step(r);
                }
            }
            routines.RemoveAll(r => r.stopped);
            foreach (var call in invokes.Where(c => Time.now >= c.due - 1e-6).ToList())
            {
                invokes.Remove(call);
                if (call.owner) Send(call.owner, call.method);
            }
            SendAll("LateUpdate");
            foreach (var d in destroys.Where(d => Time.now >= d.due - 1e-6).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            Input.EndFrame();
            if (pendingScene != null) LoadNow();
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        static void Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) { r.stopped = true; return; }
                object current = r.body.Current;
                r.waitFor = current is WaitForSeconds w ? Time.now + w.seconds : current;
            }
            catch (Exception e) { r.stopped = true; Debug.LogError(e); }
        }

        internal static void DestroyNow(Object target)
        {
            if (!target) return;
            if (target is GameObject g)
            {
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
                DestroyTree(g);
            }
            else
            {
                var c = (Component)target;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
                c.destroyed = true;
            }
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var child in g.transform.children.ToList()) DestroyTree(child.gameObject);
            foreach (var c in g.components)
            {
                if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
                c.destroyed = true;
            }
            g.destroyed = true;
            all.Remove(g);
        }

        static void LoadNow()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded: it has no builder.");
                return;
            }
            foreach (var g in all.ToList())
                if (g.transform.parentT is null && !g.kept) DestroyNow(g);
            SceneManagement.SceneManager.active = name;
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (var g in all.ToList())
                if (g.transform.parentT is null) Wake(g);
        }

        /// <summary>Destroys every object, kept ones too, and clears time, input, physics and scenes.</summary>
        public static void Reset()
        {
            foreach (var g in all.ToList()) if (g.transform.parentT is null) DestroyNow(g);
            all.Clear();
            routines.Clear();
            invokes.Clear();
            destroys.Clear();
            pendingScene = null;
            SceneManagement.SceneManager.active = "";
            Time.now = 0;
            Time.timeScale = 1;
            Input.SetMouse(false, Vector3.zero);
            Input.EndFrame();
            Physics2D.contacts.Clear();
        }
    }

    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float timeScale = 1;
    }

    public enum KeyCode { LeftArrow, RightArrow }

    public static class Input
    {
        static KeyCode? key;
        static bool held, down;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetKeyDown(KeyCode k) => key == k;
        /// <summary>
        /// Only button 0 can ever report as held or down here; Unity also reports the other mouse
        /// buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        /// <summary>The key goes down for the next frame.</summary>
        public static void SetKey(KeyCode k) => key = k;

        /// <summary>Button 0 held or not from the next frame on; pressing it counts as down for one frame.</summary>
        public static void SetMouse(bool pressed, Vector3 position)
        {
            down = pressed && !held;
            held = pressed;
            mousePosition = position;
        }

        internal static void EndFrame()
        {
            key = null;
            down = false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 720 by 1280 here, where Unity reports the real display size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
            return new Vector3((d.x / halfWidth + 1) * Screen.width / 2, (d.y / halfHeight + 1) * Screen.height / 2, d.z);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        /// <summary>
        /// Draws nothing here; in Unity the line appears in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; } =
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    public enum RuntimePlatform { OSXEditor, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// Always Android here; Unity returns the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Always "1.0" here, where Unity returns the version set for the built application.
        /// </summary>
        public static string version => "1.0";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string active = "";

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

        public static Scene GetActiveScene() => new Scene { name = active };
    }
}
