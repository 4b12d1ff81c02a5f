// Stand-in for Unity's Debug, Input, Screen, Application, PlayerPrefs, Camera and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The context argument is ignored, and every message goes to standard error as a plain line
    /// instead of Unity's console with its stack trace and object link.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public static class Input
    {
        private sealed class Finger
        {
            internal Vector2 pos;
            internal Vector2 reported;
            internal bool seen;
            internal bool released;
            internal bool ended;
        }

        private static readonly SortedDictionary<int, Finger> fingers = new SortedDictionary<int, Finger>();
        private static readonly bool[] mouseHeldByHost = new bool[3];
        private static readonly bool[] held = new bool[3];
        private static readonly bool[] down = new bool[3];
        private static readonly bool[] up = new bool[3];
        private static Vector3 hostMouse;
        private static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static Touch[] current = new Touch[0];

        /// <summary>
        /// Unity has no SetFinger, ReleaseFinger, SetMousePosition, SetMouseButton or PressKey; the
        /// host feeds input through them, and nothing it sets is visible until BeginFrame builds
        /// the next frame's snapshot. A released finger is reported as Ended in one frame and
        /// removed at the start of the following one.
        /// </summary>
        public static void SetFinger(int fingerId, Vector2 screenPosition)
        {
            if (!fingers.TryGetValue(fingerId, out Finger f) || f.released)
            {
                fingers[fingerId] = f = new Finger();
            }
            f.pos = screenPosition;
        }

        public static void ReleaseFinger(int fingerId)
        {
            if (fingers.TryGetValue(fingerId, out Finger f))
            {
                f.released = true;
            }
        }

        public static void SetMousePosition(Vector3 screenPosition) => hostMouse = screenPosition;
        public static void SetMouseButton(int button, bool isDown) => mouseHeldByHost[button] = isDown;
        public static void PressKey(KeyCode key) => pendingKeys.Add(key);

        internal static void Clear()
        {
            fingers.Clear();
            Array.Clear(mouseHeldByHost);
            Array.Clear(held);
            Array.Clear(down);
            Array.Clear(up);
            hostMouse = Vector3.zero;
            pendingKeys.Clear();
            keysDown.Clear();
            current = new Touch[0];
        }

        internal static void BeginFrame()
        {
            foreach (int id in fingers.Where(p => p.Value.ended).Select(p => p.Key).ToArray())
            {
                fingers.Remove(id);
            }
            var list = new List<Touch>();
            foreach (KeyValuePair<int, Finger> p in fingers)
            {
                Finger f = p.Value;
                TouchPhase phase = !f.seen ? TouchPhase.Began : f.released ? TouchPhase.Ended
                    : f.pos != f.reported ? TouchPhase.Moved : TouchPhase.Stationary;
                list.Add(new Touch
                {
                    fingerId = p.Key,
                    position = f.pos,
                    deltaPosition = f.seen ? f.pos - f.reported : Vector2.zero,
                    deltaTime = Time.FrameLength,
                    tapCount = 1,
                    phase = phase
                });
                f.ended = phase == TouchPhase.Ended;
                f.seen = true;
                f.reported = f.pos;
            }
            current = list.ToArray();
            for (int b = 0; b < 3; b++)
            {
                bool now = mouseHeldByHost[b] || (b == 0 && current.Any(t => t.phase != TouchPhase.Ended));
                down[b] = now && !held[b];
                up[b] = !now && held[b];
                held[b] = now;
            }
            // A key counts as down only if PressKey was called before this BeginFrame, and only
            // for that one frame.
            keysDown = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
        }

        public static Vector3 mousePosition => current.Length > 0 ? (Vector3)current[0].position : hostMouse;
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class SleepTimeout
    {
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The size and dpi are fixed here, unlike Unity, which reports the real display.
        /// </summary>
        public static int width => 1136;
        public static int height => 640;
        public static float dpi => 326f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        public static string dataPath => Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);

        /// <summary>
        /// The path comes from the PERSISTENT_DATA_PATH environment variable, or a save folder
        /// relative to the working directory, and the folder is created on every read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                p = Path.GetFullPath(string.IsNullOrEmpty(p) ? "save" : p);
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// The platform and version are fixed values.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static string version => "1.0";
        public static string bundleIdentifier => "com.zenvovex.mrq";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// No exit happens here: Quit only logs and sets a flag for the host loop to check.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.QuitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        internal static void Reload() => values = null;

        private static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values != null && loadedFrom == path)
                {
                    return values;
                }
                values = new Dictionary<string, object>();
                loadedFrom = path;
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] p = line.Split('\t', 3);
                        if (p.Length == 3)
                        {
                            string v = Unescape(p[2]);
                            values[Unescape(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                        }
                    }
                }
                return values;
            }
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each Set writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save or quit. Only int and string values exist.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void Save()
        {
            var lines = Values.Select(p => (p.Value is int ? "i" : "s") + "\t" + Escape(p.Key) + "\t"
                + Escape(Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            File.WriteAllLines(FilePath, lines);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// When no enabled camera is tagged MainCamera, this falls back to any enabled camera
        /// instead of returning null as Unity does.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera[] all = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                return all.FirstOrDefault(c => c.go.tag == "MainCamera") ?? all.FirstOrDefault();
            }
        }

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// The orthographic projection is always used, regardless of camera settings, and z is
        /// added as a plain offset from the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent)
        {
            m_Type1 = requiredComponent2;
        }
    }
}
