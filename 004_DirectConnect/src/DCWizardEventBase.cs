using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace DirectConnect
{
    /// <summary>
    /// Base of the wizard events. Handlers run on the UI dispatcher in priority order (highest
    /// first, then in subscription order) until one returns true. A handler is dropped after it
    /// has received repeat firings; without keepAlive it is held weakly and also dropped once its
    /// target has been collected.
    /// </summary>
    public abstract class DCWizardEventBase : IDCWizardEvent
    {
        private sealed class Subscription
        {
            public int Priority;
            public uint Remaining;
            public DCWizardEventHandler Handler;
            public WeakReference Target;
            public MethodInfo Method;

            public DCWizardEventHandler GetHandler()
            {
                if (Handler != null)
                {
                    return Handler;
                }
                object target = Target.Target;
                if (target == null)
                {
                    return null;
                }
                return (DCWizardEventHandler)Delegate.CreateDelegate(typeof(DCWizardEventHandler), target, Method);
            }

            public bool Matches(DCWizardEventHandler action)
            {
                if (Handler != null)
                {
                    return Handler == action;
                }
                return Method == action.Method && ReferenceEquals(Target.Target, action.Target);
            }
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Subscribe(DCWizardEventHandler action, int priority, uint repeat, bool keepAlive)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            Subscription subscription = new Subscription { Priority = priority, Remaining = repeat };
            if (keepAlive || action.Target == null)
            {
                subscription.Handler = action;
            }
            else
            {
                subscription.Target = new WeakReference(action.Target);
                subscription.Method = action.Method;
            }

            lock (_subscriptions)
            {
                int index = _subscriptions.FindIndex(s => s.Priority < priority);
                if (index < 0)
                {
                    _subscriptions.Add(subscription);
                }
                else
                {
                    _subscriptions.Insert(index, subscription);
                }
            }
        }

        public void Unsubscribe(DCWizardEventHandler action)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Matches(action));
            }
        }

        /// <summary>
        /// May be called from any thread; a caller off the UI thread waits until the handlers have
        /// run.
        /// </summary>
        public void Fire(object sender, object args)
        {
            Dispatcher dispatcher = UIDispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(new Action(() => Raise(sender, args)));
                return;
            }
            Raise(sender, args);
        }

        internal static Dispatcher UIDispatcher
        {
            get
            {
                Application app = Application.Current;
                return app != null ? app.Dispatcher : null;
            }
        }

        private void Raise(object sender, object args)
        {
            Subscription[] subscriptions;
            lock (_subscriptions)
            {
                subscriptions = _subscriptions.ToArray();
            }

            foreach (Subscription subscription in subscriptions)
            {
                DCWizardEventHandler handler;
                lock (_subscriptions)
                {
                    handler = subscription.GetHandler();
                    if (handler == null || subscription.Remaining == 0 || !_subscriptions.Contains(subscription))
                    {
                        _subscriptions.Remove(subscription);
                        continue;
                    }
                    if (--subscription.Remaining == 0)
                    {
                        _subscriptions.Remove(subscription);
                    }
                }

                if (handler(sender, args))
                {
                    break;
                }
            }
        }
    }

    /// <summary>Payload: DCP2PConnectResult.</summary>
    public sealed class DCWizardConnectCompletedEvent : DCWizardEventBase { }

    /// <summary>Payload: NewDCP2PConnectResult.</summary>
    public sealed class NewDCWizardConnectCompletedEvent : DCWizardEventBase { }

    public sealed class DCWizardConnectStartedEvent : DCWizardEventBase { }

    /// <summary>Payload: the invited DCP2PDevice.</summary>
    public sealed class DCWizardConnectInvitedEvent : DCWizardEventBase { }

    /// <summary>Payload: the DCP2PDevice to set up a connection with.</summary>
    public sealed class DCWizardConnectSetupEvent : DCWizardEventBase { }

    /// <summary>Payload: the DCP2PDevice asking for a PIN.</summary>
    public sealed class DCWizardConnectEnterPinEvent : DCWizardEventBase { }

    /// <summary>Payload: DCP2PConnectionRequestArgs.</summary>
    public sealed class DCWizardConnectRequestEvent : DCWizardEventBase { }

    public sealed class DCWizardDisplayEnabledEvent : DCWizardEventBase { }

    public sealed class DCWizardDiscoveryStartingEvent : DCWizardEventBase { }

    public sealed class DCWizardDisconnectingEvent : DCWizardEventBase { }

    public sealed class DCRegisterDisplayEventHandlerEvent : DCWizardEventBase { }

    public sealed class DCUnRegisterDisplayEventHandlerEvent : DCWizardEventBase { }

    /// <summary>
    /// Fired when a connect attempt ends, so an exit asked for while connecting can go on.
    /// </summary>
    public sealed class DCAppExitEvent : DCWizardEventBase { }
}
