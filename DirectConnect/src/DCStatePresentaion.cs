/*
 * Maps event types to the event instances that one state accepts. FireEvent looks up the requested
 * type, calls Enter with the arguments and returns false when the type is not registered here, so
 * such events are ignored. Adding the same type twice throws.
 */
using System;
using System.Collections.Generic;
namespace DirectConnect
{
    public sealed class DCStatePresentaion : IDCStatePresentaion
    {
        private readonly Dictionary<Type, IDCEvent> _events = new Dictionary<Type, IDCEvent>();

        public void AddEvent<TEvent>(TEvent ev)
            where TEvent : IDCEvent
        {
            _events.Add(typeof(TEvent), ev);
        }

        public void AddEvent(Type eventType, IDCEvent ev)
        {
            _events.Add(eventType, ev);
        }
        public bool FireEvent<TEvent>(object args)
            where TEvent : IDCEvent
        {
            IDCEvent ev = null;
            if (_events.TryGetValue(typeof(TEvent), out ev))
            {
                Logging.Info("FireEvent: {0} Enter", typeof(TEvent));
                ev.Enter(args);
                return true;
            }
            return false;
        }
    }
}
