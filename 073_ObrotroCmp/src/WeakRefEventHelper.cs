/*
 * Keeps event subscribers as weak references in a List owned by the caller, and raises them.
 * Callers keep the list in a field and pass it by ref to the add methods, which create it on first
 * use. They pass it to the raise and remove methods, each of which locks on the list and drops
 * entries whose delegate has been collected. Only the delegate object is held weakly, so a handler
 * stays registered only while something else still references that same delegate instance.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.Cmp
{
    public sealed class WeakRefEventHelper
    {
        /// <summary>
        /// Under the lock, copies live handlers into an array and removes dead ones. The handlers
        /// are called after the lock is released, so they do not block other threads that add or
        /// remove. A null list does nothing.
        /// </summary>
        public static void CallWeakReferenceHandlers(List<WeakReference> handlers, Object sender, EventArgs args)
        {
            if (handlers != null)
            {
                EventHandler[] targets;
                int i, count;
                lock (handlers)
                {
                    targets = new EventHandler[handlers.Count];
                    count = 0;
                    // Walking backwards keeps RemoveAt from shifting entries not yet visited, and
                    // it fills the snapshot in reverse: handlers added as A, B, C are called C, B,
                    // A.
                    for (i = handlers.Count - 1; i >= 0; i--)
                    {
                        WeakReference weakRef = handlers[i];
                        EventHandler handler = weakRef.Target as EventHandler;
                        if (handler == null)
                        {
                            handlers.RemoveAt(i);
                        }
                        else
                        {
                            targets[count] = handler;
                            count++;
                        }
                    }
                }
                for (i = 0; i < count; i++)
                {
                    EventHandler handler = targets[i];
                    handler(sender, args);
                }
            }
        }

        /// <summary>
        /// Works like the non-generic version. A live entry that is not an EventHandler&lt;T&gt;
        /// fails the cast and is removed like a dead one, so a list should hold only one delegate
        /// type.
        /// </summary>
        public static void CallWeakReferenceHandlers<T>(List<WeakReference> handlers, Object sender, T args)
            where T : EventArgs
        {
            if (handlers != null)
            {
                EventHandler<T>[] targets;
                int i, count;
                lock (handlers)
                {
                    targets = new EventHandler<T>[handlers.Count];
                    count = 0;
                    for (i = handlers.Count - 1; i >= 0; i--)
                    {
                        WeakReference weakRef = handlers[i];
                        EventHandler<T> handler = weakRef.Target as EventHandler<T>;
                        if (handler == null)
                        {
                            handlers.RemoveAt(i);
                        }
                        else
                        {
                            targets[count] = handler;
                            count++;
                        }
                    }
                }
                for (i = 0; i < count; i++)
                {
                    EventHandler<T> handler = targets[i];
                    handler(sender, args);
                }
            }
        }

        /// <summary>
        /// Passes -1, so a newly created list gets the default capacity.
        /// </summary>
        public static void AddWeakReferenceHandler(ref List<WeakReference> handlers, EventHandler handler)
        {
            AddWeakReferenceHandler(ref handlers, handler, -1);
        }

        public static void AddWeakReferenceHandler<T>(ref List<WeakReference> handlers, EventHandler<T> handler)
            where T : EventArgs
        {
            AddWeakReferenceHandler(ref handlers, handler, -1);
        }

        /// <summary>
        /// The list is passed by ref so that a null field is replaced with a new list the caller
        /// keeps. A positive defaultListSize sets its starting capacity. The same delegate can be
        /// added more than once and is then called once per entry.
        /// </summary>
        public static void AddWeakReferenceHandler(ref List<WeakReference> handlers, EventHandler handler, int defaultListSize)
        {
            if (handlers == null)
            {
                if (defaultListSize > 0)
                    handlers = new List<WeakReference>(defaultListSize);
                else
                    handlers = new List<WeakReference>();
            }
            lock (handlers)
            {
                handlers.Add(new WeakReference(handler));
            }
        }

        public static void AddWeakReferenceHandler<T>(ref List<WeakReference> handlers, EventHandler<T> handler, int defaultListSize)
            where T : EventArgs
        {
            if (handlers == null)
            {
                if (defaultListSize > 0)
                    handlers = new List<WeakReference>(defaultListSize);
                else
                    handlers = new List<WeakReference>();
            }
            lock (handlers)
            {
                handlers.Add(new WeakReference(handler));
            }
        }

        /// <summary>
        /// Removes every entry equal to handler, plus any dead ones. Delegate equality compares
        /// target and method, so removing A from [A, dead, A, B] leaves [B].
        /// </summary>
        public static void RemoveWeakReferenceHandler(List<WeakReference> handlers, EventHandler handler)
        {
            if (handlers != null)
            {
                lock (handlers)
                {
                    for (int i = handlers.Count - 1; i >= 0; i--)
                    {
                        WeakReference weakRef = handlers[i];
                        EventHandler eventHandler = weakRef.Target as EventHandler;
                        if (eventHandler == null || eventHandler == handler)
                        {
                            handlers.RemoveAt(i);
                        }
                    }
                }
            }
        }

        public static void RemoveWeakReferenceHandler<T>(List<WeakReference> handlers, EventHandler<T> handler)
            where T : EventArgs
        {
            if (handlers != null)
            {
                lock (handlers)
                {
                    for (int i = handlers.Count - 1; i >= 0; i--)
                    {
                        WeakReference weakRef = handlers[i];
                        // Entries of another delegate type also fail this cast and are removed.
                        EventHandler<T> eventHandler = weakRef.Target as EventHandler<T>;
                        if (eventHandler == null || eventHandler == handler)
                        {
                            handlers.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }
}
