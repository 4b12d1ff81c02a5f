// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle): nothing is drawn; labels are recorded and clicks come from the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public class GUI
    {
        private static readonly List<string> drawn = new List<string>();
        private static string pendingClick;
        private static int pendingFrames;
        private static bool hooked;

        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;

        // Host hook: the label of the IMGUI button to click in the next OnGUI pass (dropped if no such button is drawn within a frame).
        public static string PendingClick
        {
            get { return pendingClick; }
            set
            {
                Hook();
                pendingClick = value;
                pendingFrames = 0;
            }
        }

        // Host hook: the texts OnGUI drew in the last frame run, button labels in brackets.
        public static IList<string> DrawnLabels
        {
            get { Hook(); return drawn.AsReadOnly(); }
        }

        public static void Label(Rect position, string text)
        {
            Record(text);
        }

        public static bool Button(Rect position, string text)
        {
            return ButtonPressed(text);
        }

        internal static void Record(string text)
        {
            Hook();
            drawn.Add(text);
        }

        internal static bool ButtonPressed(string text)
        {
            Record("[" + text + "]");
            if (pendingClick != null && pendingClick == text)
            {
                pendingClick = null;
                return true;
            }
            return false;
        }

        private static void Hook()
        {
            if (!hooked)
            {
                hooked = true;
                EngineLoop.PreUpdate += OnFrameStart;
                EngineLoop.OnReset += () =>
                {
                    drawn.Clear();
                    pendingClick = null;
                };
            }
        }

        private static void OnFrameStart()
        {
            drawn.Clear();
            if (pendingClick != null && ++pendingFrames > 1)
            {
                pendingClick = null;
            }
        }
    }

    public class GUILayout
    {
        public static void Label(string text)
        {
            GUI.Record(text);
        }

        public static bool Button(string text)
        {
            return GUI.ButtonPressed(text);
        }
    }
}
