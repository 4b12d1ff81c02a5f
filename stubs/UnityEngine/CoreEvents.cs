// Stand-in for Unity's UnityEngine.Events (UnityEvent with persistent and runtime listeners, UnityAction).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    internal sealed class PersistentCall
    {
        internal Object target;
        internal string methodName;
        internal object argument;
        internal bool hasArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        internal List<PersistentCall> persistent = new List<PersistentCall>();

        internal void AddPersistentListener(Object target, string methodName, object argument, bool hasArgument) =>
            persistent.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = hasArgument });

        internal UnityEventBase CloneFor(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.persistent = persistent.Select(p => new PersistentCall
            {
                target = remap(p.target),
                methodName = p.methodName,
                argument = p.argument,
                hasArgument = p.hasArgument
            }).ToList();
            return copy;
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        protected void InvokePersistent(object[] dynamicArgs)
        {
            foreach (PersistentCall p in persistent.ToArray())
            {
                if (p.target == null)
                {
                    continue;
                }
                int count = p.hasArgument ? 1 : dynamicArgs.Length;
                // Methods are matched by name and parameter count only, searched from the target's
                // type up through its base types, and a parameterless method of that name is taken
                // when none has the needed count; Unity binds a serialized call to a method with
                // the argument types it recorded.
                MethodInfo m = FindMethod(p.target.GetType(), p.methodName, count) ?? FindMethod(p.target.GetType(), p.methodName, 0);
                if (m == null)
                {
                    Debug.LogError("UnityEvent: no method " + p.methodName + " on " + p.target);
                    continue;
                }
                object[] args = m.GetParameters().Length == 0 ? null : p.hasArgument ? new[] { p.argument } : dynamicArgs;
                try
                {
                    m.Invoke(p.target, args);
                }
                catch (TargetInvocationException e)
                {
                    EngineLoop.Report(e.InnerException ?? e);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized]
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction a in calls.ToArray())
            {
                a();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized]
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> a in calls.ToArray())
            {
                a(arg0);
            }
        }
    }
}
