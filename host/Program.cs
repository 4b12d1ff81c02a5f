// The start: plays Unity's part. Builds the boot scene, runs frames and reads commands from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DalneLio.Magnetism;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Runs the game headless from a command line. Main builds the scene chosen by the first
    /// argument. If standard input is empty, it boots to the menu and prints one snapshot;
    /// otherwise it executes one text command per input line. Each command drives input or messages
    /// and then advances the game through EngineLoop.Step, so its effects show in the next
    /// "screen". A command's exception is printed with a "! " prefix and the loop goes on; "quit",
    /// end of input or EngineLoop.QuitRequested ends it. PrintScreen renders active objects as an
    /// indented tree, followed by the GUI labels.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Upper bound on the frame time, summed from Time.FrameLength, that RunUntilMenu steps
        /// before it gives up without error.
        /// </summary>
        private const float MaxBootSeconds = 60f;

        public static int Main(string[] args)
        {
            // Only the first argument is read. "editor" builds the editor scene, "debug" adds the
            // status overlay and the debug panels, and anything else or nothing gives the plain
            // boot scene.
            if (args.Length > 0 && args[0] == "editor")
            {
                BootScene.CreateEditorScene();
            }
            else
            {
                bool debug = args.Length > 0 && args[0] == "debug";
                if (debug)
                {
                    // Before the boot scene, so that the status overlay, not the game, takes the shortcut.
                    new GameObject("QAStatusUI").AddComponent<QAStatusUI>();
                }
                BootScene.Create();
                if (debug)
                {
                    BootScene.CreateDebugPanels();
                }
            }
            // Input that ends before any line selects snapshot mode. Otherwise this first line is
            // also run as a command by the loop below.
            string line = Console.ReadLine();
            if (line == null)
            {
                RunUntilMenu();
                Console.Write(PrintScreen());
                return 0;
            }
            // The quit flag is checked before each line, so a command that requests quit stops the
            // loop before the next line is read.
            for (; line != null && !EngineLoop.QuitRequested; line = Console.ReadLine())
            {
                try
                {
                    if (!Run(line, Console.Out))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    // Catches errors from missing arguments, such as an IndexOutOfRangeException
                    // from "drag 1 2", and from parsing. A command that throws before its
                    // EngineLoop.Step advances no frame.
                    Console.WriteLine("! " + e.Message);
                }
            }
            return 0;
        }

        public static void RunUntilMenu()
        {
            // The time counted is simulated frame time, not wall clock: with 0.02-second frames,
            // for example, this is at most 3000 steps. It returns silently when the limit is hit,
            // and the caller prints the screen either way.
            for (float t = 0f; t < MaxBootSeconds && !MenuIsUp(); t += Time.FrameLength)
            {
                EngineLoop.Step();
            }
        }

        /// <summary>
        /// All four must hold: the Menu scene is current, its load has finished, and the black mask
        /// exists and rests in Normal.
        /// </summary>
        public static bool MenuIsUp() =>
            GameSceneManager.Instance.CurrentScene == GameScene.Menu && GameSceneManager.Instance.IsLoadSceneFinish
            && BlackMaskView.Instance != null && BlackMaskView.Instance.State == BlackMaskView.FadeState.Normal;

        public static bool Run(string line, TextWriter output)
        {
            // Empty or whitespace-only lines do nothing and keep the loop going.
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            // Parsed with the invariant culture, so "0.5" means one half under any system locale.
            // A bad or missing number throws up to Main.
            float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "wait":
                    EngineLoop.Run(F(1));
                    break;
                case "screen":
                    output.Write(PrintScreen());
                    break;
                case "click":
                    // Takes the rest of the raw line, so a path may contain spaces. IndexOf finds
                    // the command word itself, because it is the first word.
                    Click(line.Substring(line.IndexOf("click") + 5).Trim());
                    break;
                case "touch":
                    // Start and end are the same point, so the finger holds still for the given
                    // seconds and then lifts.
                    Drag(new Vector2(F(1), F(2)), new Vector2(F(1), F(2)), F(3));
                    break;
                case "drag":
                    Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4)), F(5));
                    break;
                case "key":
                    // Names match case-insensitively, so "key escape" gives KeyCode.Escape. One
                    // frame is stepped so that the key press is seen.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    EngineLoop.Step();
                    break;
                case "press":
                    Press(line.Substring(line.IndexOf("press") + 5).Trim());
                    break;
                case "release":
                    Release(words.Length > 1 ? line.Substring(line.IndexOf("release") + 7).Trim() : null);
                    break;
                case "resume":
                    Resume(words.Length > 1 ? words[1] : null);
                    break;
                case "set":
                    // The path is every word between the command and the last word, joined by
                    // single spaces, and the value is the last word. For "set Panel/Name Field
                    // Bob", the path is "Panel/Name Field" and the value is "Bob"; a value cannot
                    // contain spaces.
                    Set(string.Join(" ", words, 1, words.Length - 2), words[words.Length - 1]);
                    break;
                case "send":
                    // The argument joins the words from the fourth onward, and is empty when only
                    // three words are given.
                    Send(words[1], words[2], string.Join(" ", words, 3, words.Length - 3));
                    break;
                case "quit":
                    // Returning false makes Main stop reading input.
                    return false;
                default:
                    // Written to the given writer, whereas Main writes exceptions to the console.
                    output.WriteLine("! unknown command: " + words[0]);
                    break;
            }
            return true;
        }

        public static void Click(string path)
        {
            GameObject go = GameObject.Find(path);
            // The Button can be on the found object or on any parent. GameObject.Find sees only
            // active objects.
            if (go != null && go.GetComponentInParent<Button>() != null)
            {
                if (!EventSystem.Tap(go))
                {
                    throw new InvalidOperationException("the tap did not reach " + path);
                }
            }
            else if (GUI.DrawnLabels.Contains("[" + path + "]"))
            {
                // An IMGUI label drawn in brackets counts as a button. The click is left pending
                // for the GUI code to pick up during the step below.
                GUI.PendingClick = path;
            }
            else
            {
                throw new ArgumentException("no active button at " + path);
            }
            // Reached only when the click went through; a failure throws before any frame
            // advances.
            EngineLoop.Step();
        }

        // Types VALUE into the InputField at PATH, or moves the Slider there to VALUE.
        private static void Set(string path, string value)
        {
            GameObject go = GameObject.Find(path);
            // An InputField wins when the object has both components.
            if (go != null && go.GetComponent<InputField>() != null)
            {
                go.GetComponent<InputField>().text = value;
            }
            else if (go != null && go.GetComponent<Slider>() != null)
            {
                go.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
            }
            else
            {
                throw new ArgumentException("no active input field or slider at " + path);
            }
            EngineLoop.Step();
        }

        // A message from native code (UnitySendMessage). Native code sends the diamond hook only for a paid purchase,
        // so AddDiamond goes through the billing stand-in first, which answers unpaid.
        private static void Send(string name, string method, string arg)
        {
            GameObject go = GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);
            if (method == "AddDiamond")
            {
                bool paid = false;
                // paid is read right after Pay returns, so only a result given during the call
                // counts. A result delivered later leaves paid false, and the message is refused.
                CarrierBilling.Pay(arg, (product, result) => paid = result);
                if (!paid)
                {
                    throw new InvalidOperationException("purchase " + arg + " is not paid");
                }
            }
            // SendMessage calls the named method on each MonoBehaviour of the object, passing arg
            // as its single argument.
            go.SendMessage(method, arg);
            EngineLoop.Step();
        }

        // A finger presses the Button at PATH and stays down (as hard as the device's force-touch stand-in says).
        private static void Press(string path)
        {
            // A missing object reaches Press as null, and any false result is reported as no
            // active button.
            if (!EventSystem.Press(GameObject.Find(path)))
            {
                throw new ArgumentException("no active button at " + path);
            }
            // Finger 0 goes down at the screen centre, not over the button, and stays there until
            // Release.
            Input.SetFinger(0, new Vector2(Screen.width / 2f, Screen.height / 2f));
            EngineLoop.Step();
        }

        // The pressed finger lifts, after sliding onto the object at PATH when one is named.
        private static void Release(string path)
        {
            // A named path that finds nothing throws here, before EventSystem.Release and before
            // the finger lifts, so the press stays down.
            EventSystem.Release(path == null ? null : GameObject.Find(path) ?? throw new ArgumentException("no active object at " + path));
            Input.ReleaseFinger(0);
            EngineLoop.Step();
        }

        // The app goes to the background and comes back, from a home-screen shortcut when one is named.
        private static void Resume(string shortcut)
        {
            // All four messages go out within one frame, with no step between leaving and
            // returning. The shortcut is set while the app counts as backgrounded, so the
            // pause-false handlers can read it.
            EngineLoop.SendToAll("OnApplicationPause", true);
            EngineLoop.SendToAll("OnApplicationFocus", false);
            if (shortcut != null)
            {
                QuickActionsPlugin.SetShortcut(new QuickAction { type = shortcut, isAwakeFromBackground = true });
            }
            EngineLoop.SendToAll("OnApplicationPause", false);
            EngineLoop.SendToAll("OnApplicationFocus", true);
            EngineLoop.Step();
        }

        private static void Drag(Vector2 from, Vector2 to, float seconds)
        {
            // The 1e-4 keeps a quotient just over a whole number, such as 20.0000003, from adding
            // a frame. For example, 0.5 s at 0.025 s per frame gives 20 frames, and zero seconds
            // still gives one.
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / Time.FrameLength - 1e-4));
            for (int i = 0; i < frames; i++)
            {
                // The fraction runs from 0 on the first frame to 1 on the last, so both ends are
                // hit exactly: with 3 frames it is 0, 0.5 and 1. A single frame goes straight to
                // the end point.
                Vector2 world = from + (to - from) * (frames == 1 ? 1f : (float)i / (frames - 1));
                // Points are world coordinates, turned into screen pixels through Camera.main.
                Input.SetFinger(0, Camera.main.WorldToScreenPoint(world));
                EngineLoop.Step();
            }
            // The lift takes one more frame, so a drag steps frames + 1 times in all.
            Input.ReleaseFinger(0);
            EngineLoop.Step();
        }

        public static string PrintScreen()
        {
            var text = new StringBuilder();
            text.AppendLine("scene " + GameSceneManager.Instance.CurrentScene);
            // Only roots that are themselves active are printed, each with its active children.
            foreach (GameObject root in EngineLoop.Roots.Where(r => r.activeSelf))
            {
                Print(root.transform, 0, text);
            }
            foreach (string label in GUI.DrawnLabels)
            {
                text.AppendLine("[gui] " + label);
            }
            return text.ToString();
        }

        /// <summary>
        /// Builds one line per object: its name, then any non-empty Text (newlines escaped as \n)
        /// and InputField text in quotes, sprite names from Image and SpriteRenderer, the button
        /// state, the Spine animation on track 0 and any playing clips. At depth 1, for example,
        /// this gives a line like  OK "Start" [button].
        /// </summary>
        private static void Print(Transform t, int depth, StringBuilder text)
        {
            var parts = new System.Collections.Generic.List<string> { t.name };
            Text label = t.GetComponent<Text>();
            if (label != null && !string.IsNullOrEmpty(label.text))
            {
                parts.Add("\"" + label.text.Replace("\n", "\\n") + "\"");
            }
            InputField field = t.GetComponent<InputField>();
            if (field != null && !string.IsNullOrEmpty(field.text))
            {
                // InputField text is quoted without escaping newlines, so a multi-line value spans
                // several output lines.
                parts.Add("\"" + field.text + "\"");
            }
            Image image = t.GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                parts.Add("sprite:" + image.sprite.name);
            }
            SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.sprite != null)
            {
                parts.Add("sprite:" + sprite.sprite.name);
            }
            if (t.GetComponent<Button>() != null)
            {
                parts.Add(t.GetComponent<Button>().interactable ? "[button]" : "[button, off]");
            }
            SkeletonAnimation spine = t.GetComponent<SkeletonAnimation>();
            if (spine != null && spine.state != null && spine.state.GetCurrent(0) != null)
            {
                parts.Add("spine:" + spine.state.GetCurrent(0).Animation.Name);
            }
            foreach (AudioSource source in t.GetComponents<AudioSource>().Where(s => s.isPlaying && s.clip != null))
            {
                parts.Add("playing:" + source.clip.name);
            }
            // Two spaces of indent per depth level.
            text.Append(' ', depth * 2).AppendLine(string.Join(" ", parts));
            for (int i = 0; i < t.childCount; i++)
            {
                // An inactive child is skipped together with its whole subtree.
                if (t.GetChild(i).gameObject.activeSelf)
                {
                    Print(t.GetChild(i), depth + 1, text);
                }
            }
        }
    }
}
