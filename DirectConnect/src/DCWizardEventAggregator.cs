using System;
using System.Collections.Generic;

namespace DirectConnect
{
    /// <summary>
    /// Holds one instance per wizard event type, created on its first request.
    /// </summary>
    public class DCWizardEventAggregator
    {
        private readonly Dictionary<Type, IDCWizardEvent> _events = new Dictionary<Type, IDCWizardEvent>();

        public T GetEvent<T>() where T : IDCWizardEvent
        {
            lock (_events)
            {
                IDCWizardEvent ev;
                if (!_events.TryGetValue(typeof(T), out ev))
                {
                    ev = (IDCWizardEvent)Activator.CreateInstance(typeof(T));
                    _events.Add(typeof(T), ev);
                }
                return (T)ev;
            }
        }
    }
}
