// A plain stand-in for the Unity engine, written for this project: the player loop that the host steps,
// time, input, scenes, the application, player prefs and the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        const float FrameTime = 1f / 60;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> doomed = new List<GameObject>();
        static int frameCount;
        static readonly RenderTexture view = new RenderTexture(16, 9, 24) { pixels = Enumerable.Repeat(Color.white, 16 * 9).ToArray() };
        public static readonly RenderTexture screen = new RenderTexture(16, 9, 24);

        // A prefab is an asset: in no scene, it never starts or updates and outlives scene loads.
        public static void MakePrefab(GameObject prefab)
        {
            objects.Remove(prefab);
            foreach (var child in prefab.transform.children) MakePrefab(child.gameObject);
        }

        // A fresh start, as a new process: no objects, no scenes, normal speed.
        public static void Reset()
        {
            foreach (var go in objects.ToList()) Kill(go);
            PlayerPrefs.Reset();
            Application.quitting = false;
            Time.timeScale = 1;
            Input.EndFrame();
            Input.EndFrame();
            SceneManager.Reset();
        }

        // Runs one frame; false once the application has quit.
        public static bool Frame()
        {
            frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.unscaledTime += FrameTime;
            Time.time += Time.deltaTime;
            SceneManager.LoadPending();
            for (int i = 0; i < objects.Count; i++)
                foreach (var b in objects[i].components.OfType<MonoBehaviour>().ToList())
                    if (!b.started && b.enabled && b.gameObject.activeInHierarchy)
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
            if (Time.deltaTime > 0)
            {
                foreach (var b in Live(true)) Send(b, "FixedUpdate");
                Physics.Step();
            }
            foreach (var b in Live(true)) Send(b, "Update");
            foreach (var b in Live(false))
                foreach (var r in b.routines.ToList())
                    if (b.routines.Contains(r) && r.ready()) Step(b, r);
            foreach (var b in Live(true)) Send(b, "OnRenderImage", view, screen);
            foreach (var go in doomed.ToList()) Kill(go);
            doomed.Clear();
            Input.EndFrame();
            if (!Application.quitting) return true;
            PlayerPrefs.Save();
            foreach (var go in objects.ToList()) Kill(go);
            return false;
        }

        static IEnumerable<MonoBehaviour> Live(bool enabledOnly) => objects.ToList()
            .SelectMany(o => o.components.OfType<MonoBehaviour>())
            .Where(b => b.started && !b.destroyed && b.gameObject.activeInHierarchy && (b.enabled || !enabledOnly));

        internal static void Step(MonoBehaviour b, Routine r)
        {
            if (!r.body.MoveNext())
            {
                b.routines.Remove(r);
                return;
            }
            int frame = frameCount;
            float time = Time.time, realTime = Time.unscaledTime;
            r.ready = r.body.Current switch
            {
                WaitForSeconds w => () => Time.time >= time + w.seconds,
                WaitForSecondsRealtime w => () => Time.unscaledTime >= realTime + w.seconds,
                _ => () => frameCount > frame
            };
        }

        // Messages reach private methods by name.
        internal static void Send(MonoBehaviour b, string message, params object[] args) =>
            b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);

        internal static void SendAll(GameObject go, string message, object arg)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) Send(b, message, arg);
        }

        // Destroys an object and its children; OnDestroy is sent.
        internal static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var child in go.transform.children.ToList()) Kill(child.gameObject);
            foreach (var b in go.components.OfType<MonoBehaviour>())
            {
                Send(b, "OnDestroy");
                b.routines.Clear();
            }
            go.transform.parent?.children.Remove(go.transform);
            objects.Remove(go);
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
    }

    public enum KeyCode { Escape = 27, R = 114 }

    // Fed by the host: a press holds for one frame and is released on the next.
    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), released = new HashSet<string>();

        // A key (by KeyCode name), a button (by name) or a mouse button ("mouse0").
        public static void Press(string key) => held.Add(key);
        public static bool GetButtonUp(string buttonName) => released.Contains(buttonName);
        public static bool GetMouseButtonUp(int button) => released.Contains("mouse" + button);
        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyUp(KeyCode key) => released.Contains(key.ToString());

        internal static void EndFrame()
        {
            released = held;
            held = new HashSet<string>();
        }
    }

    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        internal static bool quitting;
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "DefaultCompany", "AsteroidProbe");

        // Ends the player loop after this frame; the prefs are saved, then every object is destroyed.
        public static void Quit() => quitting = true;

        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataPath).FullName;
            set => dataPath = value;
        }
    }

    // Held in memory and written to the file "prefs" in the persistent data folder by Save, which also runs
    // when the application quits, before its objects are destroyed.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs");

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key) => Prefs.TryGetValue(key, out var value) ? int.Parse(value) : 0;

        public static void SetInt(string key, int value) => Prefs[key] = value.ToString();

        public static void Save() => File.WriteAllLines(FilePath, Prefs.Select(p => p.Key + "=" + p.Value));

        // A new process reads the file again; what was not saved is lost.
        internal static void Reset() => prefs = null;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        // The build list, filled by the host: each scene's name and what builds it.
        public static readonly List<(string name, Action build)> buildSettings = new List<(string, Action)>();
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        static Scene active;
        static int pending = -1;

        public static void LoadScene(string sceneName) => pending = buildSettings.FindIndex(s => s.name == sceneName);
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
        public static Scene GetActiveScene() => active;

        // At the next frame: what DontDestroyOnLoad keeps stays, the rest is destroyed, the scene is built.
        internal static void LoadPending()
        {
            if (pending < 0) return;
            foreach (var go in PlayerLoop.objects.Where(o => o.transform.parent == null && !o.kept).ToList()) PlayerLoop.Kill(go);
            active = new Scene { name = buildSettings[pending].name, buildIndex = pending };
            pending = -1;
            buildSettings[active.buildIndex].build();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            buildSettings.Clear();
            sceneLoaded = null;
            pending = -1;
        }
    }
}
