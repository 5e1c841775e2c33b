// Stand-in for Unity's UnityEngine (not Unity's code): Time, Input, Screen, PlayerPrefs (in memory), Application
// (level loads and URLs recorded), Resources (a host-filled registry) and Debug (logs kept in a list).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, realtime, levelLoad;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad { get { return (float)(now - levelLoad); } }
        public static float realtimeSinceStartup { get { return (float)realtime; } }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            now = realtime = levelLoad = 0;
            deltaTime = unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static bool held, frameHeld, previousHeld, down, up;
        static Vector3 position;
        static readonly HashSet<string> pendingKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> keys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static Vector3 mousePosition { get { return position; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && frameHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool GetKeyDown(string name) { return keys.Contains(name); }

        // host-side: button 0 held or not, and the pointer's screen position; down/up are derived at the next frame start
        public static void SetMouse(bool held, Vector3 position)
        {
            Input.held = held;
            Input.position = position;
        }

        // host-side: GetKeyDown(key) is true during the next frame only
        public static void PressKey(string key) { pendingKeys.Add(key); }

        internal static void BeginFrame()
        {
            down = held && !previousHeld;
            up = !held && previousHeld;
            previousHeld = frameHeld = held;
            keys.UnionWith(pendingKeys);
            pendingKeys.Clear();
        }

        internal static void EndFrame()
        {
            down = up = false;
            keys.Clear();
        }

        internal static void Reset()
        {
            held = frameHeld = previousHeld = down = up = false;
            position = Vector3.zero;
            pendingKeys.Clear();
            keys.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720; // host-side setter
        public static int height { get; set; } = 1280; // host-side setter
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value ?? ""; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        public static void Save() { }
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        // The game is built for Android and runs outside the editor
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static readonly List<string> levelRequests = new List<string>(); // host-side: every LoadLevel, name or index
        public static readonly List<string> openedURLs = new List<string>(); // host-side: every OpenURL
        internal static bool pendingLoad;
        static string pendingName;
        static int pendingIndex = -1;

        public static int loadedLevel { get; private set; }
        public static string loadedLevelName { get; private set; } = "Game";

        // The scene is unloaded at the end of the frame; nothing is loaded (the host builds what it wants)
        public static void LoadLevel(string name)
        {
            levelRequests.Add(name);
            pendingLoad = true; pendingName = name; pendingIndex = -1;
        }
        public static void LoadLevel(int index)
        {
            levelRequests.Add(index.ToString());
            pendingLoad = true; pendingName = null; pendingIndex = index;
        }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        internal static void FinishLoad()
        {
            if (pendingName != null) loadedLevelName = pendingName;
            else loadedLevel = pendingIndex;
            pendingLoad = false; pendingName = null; pendingIndex = -1;
        }

        internal static void Reset()
        {
            levelRequests.Clear();
            openedURLs.Clear();
            pendingLoad = false; pendingName = null; pendingIndex = -1;
            loadedLevel = 0;
            loadedLevelName = "Game";
        }
    }

    public static class Resources
    {
        internal static readonly List<KeyValuePair<string, Object>> registry = new List<KeyValuePair<string, Object>>();

        // host-side: makes asset loadable at path (e.g. "BigFaces/001Magenta")
        public static void Register(string path, Object asset) { registry.Add(new KeyValuePair<string, Object>(path, asset)); }

        public static T Load<T>(string path) where T : Object
        {
            foreach (var e in registry) if (e.Key == path && e.Value is T t && t) return t;
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = path.TrimEnd('/');
            var found = new List<T>();
            foreach (var e in registry)
            {
                int slash = e.Key.LastIndexOf('/');
                string assetFolder = slash < 0 ? "" : e.Key.Substring(0, slash);
                if (assetFolder == folder && e.Value is T t && t) found.Add(t);
            }
            return found.ToArray();
        }
    }

    public static class Debug
    {
        public static readonly List<string> logs = new List<string>(); // host-side: every message logged
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { logs.Add(message == null ? "Null" : message.ToString()); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
