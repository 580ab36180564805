// Stand-in for the Unity engine (UnityEngine), which cannot be had here: time, screen, input,
// application, PlayerPrefs, scenes and WWW, fed by the host through Host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public const float step = 1f / 60f;
        public static float deltaTime => step;
        public static float smoothDeltaTime => step;
        public static float time { get; internal set; }
        public static float fixedTime => time;
        /// <summary>
        /// realtimeSinceStartup follows the stepped game time in this stub; in Unity it is real
        /// elapsed time that ignores the time scale.
        /// </summary>
        public static float realtimeSinceStartup => time;
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        /// <summary>
        /// Only logs the URL in this stub; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Host.Log("open url " + url); }
    }

    public enum KeyCode { Escape }

    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        internal static Vector3 mouse, lastMouse;
        internal static bool mouseHeld, mouseDown, mouseUp;
        internal static List<Touch> touches = new List<Touch>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 can ever be reported pressed in this stub, while Unity also reports the
        /// right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static float GetAxis(string axis) => axis == "Mouse X" ? (mouse.x - lastMouse.x) * 0.1f : axis == "Mouse Y" ? (mouse.y - lastMouse.y) * 0.1f : 0f;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        internal static string file;

        internal static void Load(string path)
        {
            file = path;
            values.Clear();
            if (path != null && File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() { values.Clear(); }

        public static void Save()
        {
            if (file != null) File.WriteAllLines(file, values.Select(kv => kv.Key + "\t" + kv.Value));
        }
    }

    public sealed class WWWForm
    {
        internal Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
        public void AddField(string fieldName, int value) { fields[fieldName] = value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>A request goes to the handler the host registered for the URL's host name.</summary>
    public sealed class WWW : IDisposable
    {
        public string text = "";
        public string error;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            // The request is answered at once, inside the constructor, by the host's handler;
            // Unity's WWW sends a real network request and fills text later.
            Uri uri = new Uri(url);
            if (Host.servers.TryGetValue(uri.Host, out Func<string, Dictionary<string, string>, string> handler))
                text = handler(uri.AbsolutePath, form?.fields ?? new Dictionary<string, string>());
            else
                error = "Cannot resolve destination host";
        }

        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        internal static string active = "";
        internal static string pending;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>Loads at the end of the frame: the scene's objects go (not DontDestroyOnLoad ones) and the host's builder for that name runs.</summary>
        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }
    }
}
