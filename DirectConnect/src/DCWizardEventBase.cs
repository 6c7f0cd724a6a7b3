using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace DirectConnect
{
    /// <summary>
    /// Base of the wizard events. Handlers run on the UI dispatcher in priority order (highest
    /// first, then in subscription order) until one returns true. A handler is dropped after it
    /// has received repeat firings, unless it was subscribed with keepAlive.
    /// </summary>
    public abstract class DCWizardEventBase : IDCWizardEvent
    {
        private sealed class Subscription
        {
            public int Priority;
            public uint Remaining;
            public bool KeepAlive;
            public DCWizardEventHandler Handler;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Subscribe(DCWizardEventHandler action, int priority, uint repeat, bool keepAlive)
        {
            Subscription subscription = new Subscription { Priority = priority, Remaining = repeat, KeepAlive = keepAlive, Handler = action };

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
                _subscriptions.RemoveAll(s => s.Handler == action);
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
                lock (_subscriptions)
                {
                    if (!_subscriptions.Contains(subscription))
                    {
                        continue;
                    }
                    if (subscription.Remaining == 0 && !subscription.KeepAlive)
                    {
                        _subscriptions.Remove(subscription);
                        continue;
                    }
                    if (subscription.Remaining > 0 && --subscription.Remaining == 0 && !subscription.KeepAlive)
                    {
                        _subscriptions.Remove(subscription);
                    }
                }

                if (subscription.Handler(sender, args))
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
