/*
 * Stores handlers as a method plus a weakly held target. Add and Remove work per invocation-list
 * member under one lock. Enumerate prunes dead entries and rebuilds typed delegates under that
 * same lock. It returns a separate list, so callers invoke handlers outside the lock, and handlers
 * may subscribe or unsubscribe while being raised.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Pritebex.Toolkit
{
    /// <summary>
    /// Storage for event handlers that holds each handler's target weakly, so subscribing does not
    /// keep the subscriber alive. Handlers of collected targets are dropped.
    /// </summary>
    public class WeakDelegateManager
    {
        private readonly object _sync = new object();
        private readonly List<Entry> _entries = new List<Entry>();

        public void Add(Delegate handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (_sync)
            {
                // Each member becomes its own entry, so adding the same handler twice stores two
                // entries and one Remove drops only one.
                foreach (var single in handler.GetInvocationList())
                {
                    _entries.Add(new Entry(single));
                }
            }
        }

        public void Remove(Delegate handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (_sync)
            {
                foreach (var single in handler.GetInvocationList())
                {
                    // Takes the most recent match, as delegate removal does; a handler never added
                    // is ignored.
                    var index = _entries.FindLastIndex(e => e.Matches(single));
                    if (index >= 0)
                    {
                        _entries.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// The live handlers as delegates of type T, in subscription order.
        /// </summary>
        public IEnumerable<T> Enumerate<T>() where T : class
        {
            var handlers = new List<T>();
            lock (_sync)
            {
                // Dead entries are only pruned here, so they accumulate until the next Enumerate.
                _entries.RemoveAll(e => e.IsDead);
                foreach (var entry in _entries)
                {
                    // Delegate.CreateDelegate throws ArgumentException when T is not a delegate
                    // type whose signature fits the stored method.
                    var handler = entry.CreateDelegate(typeof(T));
                    if (handler != null)
                    {
                        handlers.Add((T)(object)handler);
                    }
                }
            }
            return handlers;
        }

        private class Entry
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly bool _isStatic;

            public Entry(Delegate handler)
            {
                _method = handler.Method;
                _isStatic = handler.Target == null;
                // A target reached only through the delegate, such as a lambda's closure object,
                // can be collected right after Add.
                _target = _isStatic ? null : new WeakReference(handler.Target);
            }

            public bool IsDead
            {
                get { return !_isStatic && !_target.IsAlive; }
            }

            public bool Matches(Delegate handler)
            {
                // Static entries match on method alone; instance entries need the same method and
                // the very same target object.
                return _method == handler.Method &&
                       (_isStatic ? handler.Target == null : ReferenceEquals(_target.Target, handler.Target));
            }

            /// <summary>
            /// Null when the target was collected meanwhile.
            /// </summary>
            public Delegate CreateDelegate(Type delegateType)
            {
                if (_isStatic)
                {
                    return Delegate.CreateDelegate(delegateType, _method);
                }

                var target = _target.Target;
                // The target is read once into a local, so it cannot be collected between the null
                // check and binding.
                return target == null ? null : Delegate.CreateDelegate(delegateType, target, _method);
            }
        }
    }
}
