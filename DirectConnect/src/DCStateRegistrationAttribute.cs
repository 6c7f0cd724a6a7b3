/*
 * Attribute that can be repeated on a class; each instance names one DCState in which that event
 * class is registered.
 */
using System;

namespace DirectConnect
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DCStateRegistrationAttribute : RegistrationAttribute, IDCStateRegistration
    {
        public DCStateRegistrationAttribute(DCState state)
        {
            this.State = state;
        }

        public DCState State { get; private set; }
    }
}
