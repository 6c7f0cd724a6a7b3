/*
 * Builds, for each DCState, the table of events that state accepts. Build scans an assembly for
 * types carrying DCStateRegistration attributes and creates one instance of each type through its
 * parameterless constructor. It initializes that instance with the context and adds the same
 * instance to the presentation of every state the type names.
 */
using Pritebex.Toolkit;
using System;
using System.Collections.Generic;
using System.Reflection;
namespace DirectConnect
{
    public class DCStateAggregator
    {
        private readonly Dictionary<DCState, IDCStatePresentaion> _presentations = new Dictionary<DCState, IDCStatePresentaion>();

        public void Build(IDCContext context, Assembly assembly)
        {
            var registrations = Registration.Scan<DCStateRegistrationAttribute>(assembly);
            foreach (Registration reg in registrations)
            {
                IDCEvent ev = CreateEvent(context, reg.Type);

                foreach (IDCStateRegistration s in reg.Attributes)
                {
                    DCState state = s.State;

                    IDCStatePresentaion presentation = GetStatePresentation(state);
                    if (presentation == null)
                    {
                        presentation = new DCStatePresentaion();
                        // A presentation is created on the first registration for a state, so each
                        // state key is added only once.
                        _presentations.Add(state, presentation);
                    }
                    presentation.AddEvent(reg.Type, ev);
                }
            }
        }

        private static IDCEvent CreateEvent(IDCContext context, Type eventType)
        {
            IDCEvent ev = (IDCEvent)Activator.CreateInstance(eventType);
            ev.Initialize(context);
            return ev;
        }

        /// <summary>
        /// Returns null for a state that no event type registered for.
        /// </summary>
        public IDCStatePresentaion GetStatePresentation(DCState state)
        {
            IDCStatePresentaion presentation = null;
            if (_presentations.TryGetValue(state, out presentation))
            {
                return presentation;
            }
            return null;
        }
    }
}
