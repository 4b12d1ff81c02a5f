// Stand-in for Unity's player loop: EngineLoop (stand-in only), Time, messages, lifecycle, MonoBehaviour, coroutines, Invoke,
// and the main thread's SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        internal static double unscaledNow;
        internal static bool inFixed;
        private static float scale = 1f;

        /// <summary>
        /// Every frame lasts this long, 1/40 s: deltaTime is FrameLength times timeScale and
        /// realtimeSinceStartup grows by FrameLength per frame, so time follows frames rather than
        /// the wall clock as it does in Unity.
        /// </summary>
        public const float FrameLength = 1f / 40f;

        public static float time => (float)now;
        public static float realtimeSinceStartup => (float)unscaledNow;
        public static float deltaTime => inFixed ? fixedDeltaTime : FrameLength * scale;
        public static float unscaledDeltaTime => FrameLength;
        public static float fixedDeltaTime { get; set; } = FrameLength;
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0f, value);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    internal static class Msg
    {
        private static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo[] found))
            {
                return found;
            }
            found = null;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo[] ms = t.GetMethods(Flags).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
                if (ms.Length > 0)
                {
                    found = ms;
                    break;
                }
            }
            cache[(type, name)] = found;
            return found;
        }

        internal static bool Has(Component c, string name) => Find(c.GetType(), name) != null;

        internal static bool Call(Object target, string name, object arg = null)
        {
            MethodInfo[] ms = Find(target.GetType(), name);
            if (ms == null)
            {
                return false;
            }
            MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1)) ?? ms[0];
            object result = Invoke(target, m, arg);
            if (result is IEnumerator e && target is MonoBehaviour mb)
            {
                mb.StartCoroutine(e);
            }
            return true;
        }

        internal static object Invoke(Object target, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            try
            {
                return m.Invoke(target, ps.Length == 0 ? null : new[] { Arg(arg, ps[0].ParameterType) });
            }
            catch (Exception e)
            {
                EngineLoop.Report(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
            return null;
        }

        internal static object Arg(object arg, Type t)
        {
            if (arg == null || t.IsInstanceOfType(arg))
            {
                return arg ?? (t.IsValueType ? Activator.CreateInstance(t) : null);
            }
            if (arg is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
            {
                return t.IsEnum ? Enum.ToObject(t, arg) : Convert.ChangeType(arg, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            return arg;
        }
    }

    internal static class Life
    {
        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.go == null || c.go.isAsset || c.go.destroyed)
            {
                return;
            }
            bool active = c.go.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Msg.Call(c, "Awake");
                if (c.destroyed)
                {
                    return;
                }
                active = c.go.activeInHierarchy;
            }
            bool should = active && (!(c is Behaviour b) || b.m_Enabled);
            if (should && !c.live)
            {
                c.live = true;
                Msg.Call(c, "OnEnable");
            }
            else if (!should && c.live)
            {
                c.live = false;
                Msg.Call(c, "OnDisable");
            }
            if (!c.go.activeInHierarchy && c is MonoBehaviour mb)
            {
                EngineLoop.StopRoutines(mb, null);
            }
        }

        internal static void RefreshTree(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
            {
                Refresh(c);
            }
            foreach (Transform t in g.transform.children.ToArray())
            {
                RefreshTree(t.go);
            }
        }

        private static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform t in g.transform.children)
            {
                Collect(t.go, into);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Collect(g, all);
                if (!g.isAsset)
                {
                    foreach (Component c in all.SelectMany(x => x.comps).ToArray())
                    {
                        if (c.live)
                        {
                            c.live = false;
                            Msg.Call(c, "OnDisable");
                        }
                    }
                    foreach (Component c in all.SelectMany(x => x.comps).ToArray())
                    {
                        if (c.awoken)
                        {
                            Msg.Call(c, "OnDestroy");
                        }
                    }
                }
                g.transform.m_Parent?.children.Remove(g.transform);
                g.transform.m_Parent = null;
                foreach (GameObject x in all)
                {
                    x.destroyed = true;
                    foreach (Component c in x.comps)
                    {
                        c.destroyed = true;
                    }
                }
            }
            else if (o is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the Transform of " + c.name + " is not permitted.");
                    return;
                }
                if (c.live)
                {
                    c.live = false;
                    Msg.Call(c, "OnDisable");
                }
                if (c.awoken)
                {
                    Msg.Call(c, "OnDestroy");
                }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else
            {
                o.destroyed = true;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            Frame,
            Seconds,
            Fixed,
            EndOfFrame,
            Routine,
            Poll
        }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal Wait wait;
        internal int frame;
        internal double until;
        internal object waitOn;
        internal List<Coroutine> waiters;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo[] ms = Msg.Find(GetType(), methodName);
            MethodInfo m = ms?.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? ms?[0];
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Msg.Invoke(this, m, value) is IEnumerator e ? StartCoroutine(e, methodName) : null;
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine, methodName = methodName };
            EngineLoop.routines.Add(c);
            EngineLoop.Advance(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopRoutines(this, c => c.routine == routine);
        public void StopCoroutine(string methodName) => EngineLoop.StopRoutines(this, c => c.methodName == methodName);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                EngineLoop.StopRoutines(this, c => c == routine);
            }
        }

        public void StopAllCoroutines() => EngineLoop.StopRoutines(this, null);

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, due = Time.now + time, rate = repeatRate });

        public void CancelInvoke() => EngineLoop.invokes.RemoveAll(i => i.owner == (object)this);
        public void CancelInvoke(string methodName) => EngineLoop.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
        public bool IsInvoking() => EngineLoop.invokes.Any(i => i.owner == (object)this);
        public bool IsInvoking(string methodName) => EngineLoop.invokes.Any(i => i.owner == (object)this && i.method == methodName);
    }

    public static class EngineLoop
    {
        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
            internal float rate;
        }

        private sealed class PendingDestroy
        {
            internal Object target;
            internal double due;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Behaviour> startQueue = new List<Behaviour>();
        private static readonly List<PendingDestroy> destroyQueue = new List<PendingDestroy>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        private static double fixedAccumulator;
        private const double Eps = 1e-6;

        // As Unity's UnitySynchronizationContext: work posted to the main thread (task continuations) runs in its next frame.
        private sealed class MainThreadContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback work, object state)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

            /// <summary>
            /// Send is not overridden, so the base class runs it at once on the calling thread,
            /// even off the main thread; Unity's context queues a Send from another thread and
            /// waits for the main thread to run it.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));
        }

        private static readonly MainThreadContext mainThread = new MainThreadContext();

        public static event Action PreUpdate;
        public static event Action PostUpdate;
        public static event Action OnReset;

        /// <summary>
        /// Exceptions passed to Report, from messages, coroutines, hooks, physics and posted work,
        /// are kept here as well as logged, where Unity only logs them; Reset clears the list.
        /// </summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested { get; internal set; }

        internal static IEnumerable<GameObject> SceneObjects => objects.Where(g => !g.destroyed).ToArray();
        public static GameObject[] Roots => objects.Where(g => !g.destroyed && g.transform.m_Parent == null).ToArray();

        internal static void Register(GameObject g) => objects.Add(g);

        internal static void Register(Component c)
        {
            components.Add(c);
            if (c is Behaviour b)
            {
                startQueue.Add(b);
            }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        internal static void QueueDestroy(Object o, float delay) =>
            destroyQueue.Add(new PendingDestroy { target = o, due = Time.now + Math.Max(0f, delay) });

        /// <summary>
        /// Unity's loop runs by itself; here a host drives it, one Step per frame. Run(1) gives
        /// ceil(40 - 0.0001) = 40 frames, and Run(0.03) gives 2, since a part frame counts whole;
        /// the 1e-4 keeps float error in seconds / FrameLength from adding a frame.
        /// </summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.FrameLength - 1e-4);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(mainThread);
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            Time.frameCount++;
            Time.unscaledNow += Time.FrameLength;
            Time.now += Time.deltaTime;

            Input.BeginFrame();
            Raise(PreUpdate);
            // Only OnMouseDown is sent, only for the left button on the frame it goes down, and
            // only to the one 2D collider that OverlapPoint returns under the pointer; Unity also
            // sends OnMouseUp, OnMouseDrag and the enter and exit messages, and hits 3D colliders
            // too.
            if (Input.GetMouseButtonDown(0) && Camera.main != null)
            {
                Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                hit?.gameObject.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            }
            RunStarts();

            fixedAccumulator += Time.deltaTime;
            // There is no cap on fixed steps per frame: at timeScale 20 a frame adds 0.5 s and all
            // 20 fixed steps of 0.025 s run, where Unity would cap the frame's time at
            // Time.maximumDeltaTime.
            while (fixedAccumulator + Eps >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                CallAll("FixedUpdate");
                try
                {
                    Physics2D.Simulate(Time.fixedDeltaTime);
                }
                catch (Exception e)
                {
                    Report(e);
                }
                Time.inFixed = false;
                ResumeWhere(c => c.wait == Coroutine.Wait.Fixed);
            }

            CallAll("Update");
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.owner.destroyed)
                {
                    invokes.Remove(inv);
                }
                else if (inv.due <= Time.now + Eps && invokes.Contains(inv))
                {
                    if (inv.rate > 0f)
                    {
                        inv.due += inv.rate;
                    }
                    else
                    {
                        invokes.Remove(inv);
                    }
                    if (!Msg.Call(inv.owner, inv.method))
                    {
                        Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                    }
                }
            }
            ResumeWhere(Ready);
            while (mainThread.posted.TryDequeue(out var post))
            {
                Raise(() => post.work(post.state));
            }
            Raise(PostUpdate);
            CallAll("LateUpdate");
            Renderer.UpdateVisibility();
            CallAll("OnGUI");
            ResumeWhere(c => c.wait == Coroutine.Wait.EndOfFrame);

            foreach (PendingDestroy d in destroyQueue.ToArray())
            {
                if (d.due <= Time.now + Eps)
                {
                    destroyQueue.Remove(d);
                    Life.DestroyNow(d.target);
                }
            }
        }

        private static void Raise(Action hooks)
        {
            foreach (Action a in hooks?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in startQueue.ToArray())
                {
                    if (b.destroyed)
                    {
                        startQueue.Remove(b);
                    }
                    else if (b.live)
                    {
                        startQueue.Remove(b);
                        any = true;
                        b.started = true;
                        Msg.Call(b, "Start");
                    }
                }
            }
        }

        private static void CallAll(string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.started && c.live && !c.destroyed && Msg.Has(c, message))
                {
                    Msg.Call(c, message);
                }
            }
        }

        public static void SendToAll(string message, object arg = null)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.live && !c.destroyed && c is MonoBehaviour)
                {
                    Msg.Call(c, message, arg);
                }
            }
        }

        private static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case Coroutine.Wait.Frame:
                    return Time.frameCount > c.frame;
                case Coroutine.Wait.Seconds:
                    return Time.frameCount > c.frame && Time.now + Eps >= c.until;
                case Coroutine.Wait.Poll:
                    return Time.frameCount > c.frame && (c.waitOn is CustomYieldInstruction cy ? !cy.keepWaiting : ((AsyncOperation)c.waitOn).isDone);
                default:
                    return false;
            }
        }

        private static void ResumeWhere(Func<Coroutine, bool> pick)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (!c.done && pick(c))
                {
                    Advance(c);
                }
            }
        }

        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed)
                {
                    Finish(c);
                    return;
                }
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    more = false;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }
                c.frame = Time.frameCount;
                c.waitOn = null;
                object y = c.routine.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    var child = new Coroutine { owner = c.owner, routine = nested };
                    routines.Add(child);
                    Advance(child);
                    y = child;
                }
                switch (y)
                {
                    case Coroutine child when child.done:
                        c.wait = Coroutine.Wait.Frame;
                        if (c.routine.Current is IEnumerator)
                        {
                            continue;
                        }
                        return;
                    case Coroutine child:
                        c.wait = Coroutine.Wait.Routine;
                        (child.waiters ??= new List<Coroutine>()).Add(c);
                        return;
                    case WaitForSeconds w:
                        c.wait = Coroutine.Wait.Seconds;
                        c.until = Time.now + w.seconds;
                        return;
                    case WaitForFixedUpdate _:
                        c.wait = Coroutine.Wait.Fixed;
                        return;
                    case WaitForEndOfFrame _:
                        c.wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case CustomYieldInstruction _:
                    case AsyncOperation _:
                        c.wait = Coroutine.Wait.Poll;
                        c.waitOn = y;
                        return;
                    default:
                        c.wait = Coroutine.Wait.Frame;
                        return;
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
            if (c.waiters != null)
            {
                foreach (Coroutine w in c.waiters)
                {
                    if (!w.done && w.wait == Coroutine.Wait.Routine)
                    {
                        Advance(w);
                    }
                }
            }
        }

        internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> pick)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.owner == (object)owner && (pick == null || pick(c)))
                {
                    c.done = true;
                    routines.Remove(c);
                }
            }
        }

        public static void Reset()
        {
            foreach (GameObject g in Roots)
            {
                Life.DestroyNow(g);
            }
            objects.Clear();
            components.Clear();
            startQueue.Clear();
            destroyQueue.Clear();
            routines.Clear();
            invokes.Clear();
            mainThread.posted.Clear();
            Errors.Clear();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            Input.Clear();
            Time.now = 0;
            Time.unscaledNow = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = Time.FrameLength;
            fixedAccumulator = 0;
            QuitRequested = false;
            OnReset?.Invoke();
        }
    }
}
