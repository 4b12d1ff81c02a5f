/*
 * Three signal classes for zero, one and two arguments. Each keeps a list of listeners that
 * Dispatch calls in the order they were added.
 */
using System;
using System.Collections.Generic;

namespace DalneLio
{
    // A listener is added once however often AddListener is called with it, and Dispatch calls the
    // listeners present when it starts, so a listener may remove itself (or others) while it runs.

    public class Signal
    {
        private readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action listener)
        {
            // Contains uses delegate equality, so the same method on the same target counts as
            // already added.
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void RemoveListener(Action listener)
        {
            // Removing a listener that is not present does nothing.
            listeners.Remove(listener);
        }

        public void Dispatch()
        {
            // ToArray snapshots the listeners, so one added during Dispatch first runs on the next
            // call. A listener that throws stops the rest from running.
            foreach (Action listener in listeners.ToArray())
            {
                listener();
            }
        }
    }

    public class Signal<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void RemoveListener(Action<T> listener)
        {
            listeners.Remove(listener);
        }

        public void Dispatch(T arg)
        {
            // The same snapshot rule as the parameterless Dispatch applies here.
            foreach (Action<T> listener in listeners.ToArray())
            {
                listener(arg);
            }
        }
    }

    public class Signal<T, U>
    {
        private readonly List<Action<T, U>> listeners = new List<Action<T, U>>();

        public void AddListener(Action<T, U> listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void RemoveListener(Action<T, U> listener)
        {
            listeners.Remove(listener);
        }

        public void Dispatch(T arg1, U arg2)
        {
            // Listeners removed mid-dispatch still run this time if they were in the snapshot.
            foreach (Action<T, U> listener in listeners.ToArray())
            {
                listener(arg1, arg2);
            }
        }
    }
}
