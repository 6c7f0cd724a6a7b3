/*
 * Base for DC events. Initialize stores the owning context through a weak reference; Enter casts
 * the untyped argument to TPayload and passes it to OnEnter. Initialize must run first, or the
 * Context getter throws.
 */
namespace DirectConnect
{
    using System;

    /// <summary>
    /// Display the generic DCEvent with input payload. Every event in this assembly will implement this type.
    /// </summary>
    /// <typeparam name="TPayload"></typeparam>
    public abstract class DCEventBase<TPayload> : IDCEvent
    {
        /// <summary>
        /// Held weakly, so an event does not keep its context alive; once the context is collected,
        /// Context throws.
        /// </summary>
        private WeakReference _context;

        #region Overridable Methods

        public abstract void OnEnter(TPayload payload);

        #endregion

        #region Helper Methods

        public void Initialize(IDCContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.Context = context;
        }

        /// <summary>
        /// A payload of another type throws InvalidCastException.
        /// </summary>
        public void Enter(object eventArgs)
        {
            TPayload payload = (TPayload)eventArgs;

            OnEnter(payload);
        }

        #endregion

        protected IDCContext Context
        {
            get
            {
                if (_context != null && _context.IsAlive)
                {
                    return (IDCContext)_context.Target;
                }

                throw new Exception("The DCContext has been collected by GC unexpected.");
            }
            private set
            {
                _context = new WeakReference(value);
            }
        }
    }
}
