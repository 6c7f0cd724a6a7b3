/*
 * Runs the connection state machine. GoTo and GoBack replace the current DCState, push or pop a
 * state context, notify StatusChanged subscribers, and then retry queued events. An event is sent
 * through the presentation that the state aggregator returns for the current state. QueueEvent
 * defers an event and retries it after each later state change until a presentation handles it.
 * The manager also holds the adapter and interface objects that other code reads and writes, and
 * passes wizard events to a separate aggregator. DCEnviroment reads settings with a fallback
 * value.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Pritebex.DCWlan;
using Pritebex.DCWiFiDisplay;
using Pritebex.Toolkit;
using System.Collections.Generic;
using System.Windows;
using DIoHelper;

namespace DirectConnect
{
    /// <summary>
    /// Carries one transition to StatusChanged handlers. Only the internal constructor sets its
    /// properties, so handlers receive values they cannot change.
    /// </summary>
    public class DCStatusChangedEventArgs : EventArgs
    {
        internal DCStatusChangedEventArgs(DCState state, IDCStateContext context, DCState previousState)
        {
            State = state;
            Context = context;
            PreviousState = previousState;
        }

        public DCState State
        {
            get;
            private set;
        }

        public IDCStateContext Context
        {
            get;
            private set;
        }

        public DCState PreviousState
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Holds all state, context, queue and subscriber data in instance fields, and none of its
    /// members take a lock.
    /// </summary>
    class DCManager : IDCContext
    {
        DCAdapter _adapter;
        DCWlanVInterface _wlanVInterface;
        DCP2PVInterface _p2pVInterface;
        DCWFDInterface _wfdInterface;
        MetroAppHelper _fileIOHelper;
        DCState _state;
        IDCStateContext _stateContext;
        readonly DCAdaptersManager _adaptersManager = new DCAdaptersManager();
        readonly DCStateAggregator _stateAggregator = new DCStateAggregator();
        readonly DCWizardEventAggregator _wizardEventAggregator = new DCWizardEventAggregator();
        readonly WeakDelegateManager _delegateManager = new WeakDelegateManager();
        /// <summary>
        /// Holds deferred events as actions that return true once handled. TriggerPendingActions
        /// drops the handled ones and keeps the rest. The field is replaced while the queue drains,
        /// so code must read it again rather than hold on to an old list.
        /// </summary>
        List<Func<bool>> _pendingActions = new List<Func<bool>>();

        public DCManager()
        {
            // Builds the aggregator once, from this manager and the executing assembly, so
            // FireEvent can look up a presentation for any state.
            _stateAggregator.Build(this, Assembly.GetExecutingAssembly());
        }

        public DCAdaptersManager AdaptersManager
        {
            get { return _adaptersManager; }
        }

        public DCAdapter Adapter
        {
            get { return _adapter; }
            set { _adapter = value; }
        }

        public DCWlanVInterface WlanVInterface
        {
            get { return _wlanVInterface; }
            set { _wlanVInterface = value; }
        }

        public DCP2PVInterface P2PVInterface
        {
            get { return _p2pVInterface; }
            set { _p2pVInterface = value; }
        }

        public DCWFDInterface WFDInterface
        {
            get { return _wfdInterface; }
            set { _wfdInterface = value; }
        }

        public MetroAppHelper FileIOHelper
        {
            get { return _fileIOHelper; }
            set { _fileIOHelper = value; }
        }

        /// <summary>
        /// Resolved through the service locator on every read rather than stored here.
        /// </summary>
        public IDCEnviroment Enviroment
        {
            get { return ServiceLocator.GetInstance<IDCEnviroment>(); }
        }

        public DCState State
        {
            get { return _state; }
            private set { _state = value; }
        }

        public IDCStateContext StateContext
        {
            get { return _stateContext; }
        }

        /// <summary>
        /// Order matters. State is set before the context swap and the event, so handlers see the
        /// new state. Queued events run last, so they go to the new state's presentation.
        /// </summary>
        public void GoTo(DCState state, IDCStateContext context)
        {
            Logging.Info("DCManager: {0} -> {1}.", State, state);

            DCState previousState = State;
            State = state;
            PushStateContext(context);
            RaiseStatusChanged(state, context, previousState);

            TriggerPendingActions();
        }

        public void GoTo(DCState state)
        {
            GoTo(state, null);
        }

        /// <summary>
        /// Works like GoTo but pops the context stack. Handlers receive a null Context and must
        /// read StateContext to find the restored parent.
        /// </summary>
        public void GoBack(DCState state)
        {
            Logging.Info("DCManager: {0} -> {1}.", State, state);

            DCState previousState = State;
            State = state;
            PopStateContext();
            RaiseStatusChanged(state, null, previousState);

            TriggerPendingActions();
        }

        void PushStateContext(IDCStateContext stateContext)
        {
            // Passing the current context again does nothing: it is not pushed onto itself and its
            // OnExit is not called.
            if (_stateContext != stateContext)
            {
                IDCStackedStateContext stackedContext = stateContext as IDCStackedStateContext;
                // A stacked context keeps the old one as its parent, and the old one gets no
                // OnExit. Any other new context, including null, ends the old one through OnExit.
                if (stackedContext != null)
                {
                    stackedContext.Push(_stateContext);
                }
                else
                {
                    if (_stateContext != null)
                    {
                        _stateContext.OnExit();
                    }
                }
                _stateContext = stateContext;
            }
        }

        void PopStateContext()
        {
            // Example: GoTo(A, stacked S) over a plain P makes S hold P. GoBack then calls
            // S.OnExit, and P becomes current again without ever having exited. A plain context is
            // exited and cleared instead, and with no context nothing happens.
            IDCStackedStateContext stackedContext = _stateContext as IDCStackedStateContext;
            if (stackedContext != null)
            {
                IDCStateContext parentContext = stackedContext.Pop();
                _stateContext.OnExit();
                _stateContext = parentContext;
            }
            else
            {
                if (_stateContext != null)
                {
                    _stateContext.OnExit();
                    _stateContext = null;
                }
            }
        }

        void TriggerPendingActions()
        {
            if (_pendingActions.Count > 0)
            {
                // The queue is taken out and replaced by an empty list before any action runs, so
                // an event queued by a handler, or a nested GoTo, uses that new list: the list being
                // enumerated is never changed and no action runs twice. Events queued meanwhile are
                // kept after the ones still waiting.
                List<Func<bool>> keepingActions = new List<Func<bool>>();
                List<Func<bool>> queuedActions = _pendingActions;
                _pendingActions = new List<Func<bool>>();
                foreach (Func<bool> action in queuedActions)
                {
                    // False means no presentation handled the event, so the action stays queued
                    // for the next transition.
                    if (!action())
                    {
                        keepingActions.Add(action);
                    }
                }
                keepingActions.AddRange(_pendingActions);
                _pendingActions = keepingActions;
            }
        }

        #region Events

        /// <summary>
        /// Subscribers are kept by the delegate manager rather than in a field-backed event, and
        /// add and remove go straight to it.
        /// </summary>
        public event DCStatusChangedEventHandler StatusChanged
        {
            add { _delegateManager.Add(value); }
            remove { _delegateManager.Remove(value); }
        }

        private void RaiseStatusChanged(DCState state, IDCStateContext context, DCState previousState)
        {
            // Each handler gets its own args object, so handlers do not share one instance.
            foreach (DCStatusChangedEventHandler handler in _delegateManager.Enumerate<DCStatusChangedEventHandler>())
            {
                handler(this, new DCStatusChangedEventArgs(state, context, previousState));
            }
        }

        #endregion

        /// <summary>
        /// Dispatch goes only through the presentation for the current State. If there is none, or
        /// it declines the event, a warning is logged and false is returned. The queued actions use
        /// that result to decide whether to keep the event.
        /// </summary>
        public bool FireEvent<TEvent>(object args)
            where TEvent : IDCEvent
        {
            bool handled = false;
            IDCStatePresentaion presentation = _stateAggregator.GetStatePresentation(State);
            if (presentation != null)
            {
                handled = presentation.FireEvent<TEvent>(args);
            }
            if (!handled)
            {
                Logging.Warn("DCManager: The state is {0}, unable to handle the specified event {1}.", State, typeof(TEvent));
            }
            return handled;
        }

        public bool FireEvent<TEvent>()
            where TEvent : IDCEvent
        {
            return this.FireEvent<TEvent>(null);
        }

        public void QueueEvent<TEvent>(object args)
            where TEvent : IDCEvent
        {
            // The closure captures args and passes the same value on every retry.
            _pendingActions.Add(
                () =>
                {
                    return this.FireEvent<TEvent>(args);
                });
        }

        public void QueueEvent<TEvent>()
            where TEvent : IDCEvent
        {
            _pendingActions.Add(
                () =>
                {
                    return this.FireEvent<TEvent>(null);
                });
        }

        /// <summary>
        /// Clears only the list now held in the field. If TriggerPendingActions is running at that
        /// moment, the actions it took out still run, and unhandled ones are queued again.
        /// </summary>
        public void ClearEventQueue()
        {
            _pendingActions.Clear();
        }

        public void SubscribeWizardEvent<TWizardEvent>(DCWizardEventHandler action, int priority, uint repeat, bool keepAlive)
            where TWizardEvent : IDCWizardEvent
        {
            IDCWizardEvent eventToSubscribe = _wizardEventAggregator.GetEvent<TWizardEvent>();
            eventToSubscribe.Subscribe(action, priority, repeat, keepAlive);
        }

        public void SubscribeWizardEvent<TWizardEvent>(DCWizardEventHandler action)
            where TWizardEvent : IDCWizardEvent
        {
            this.SubscribeWizardEvent<TWizardEvent>(action, 0, uint.MaxValue, false);
        }

        public void FireWizardEvent<TWizardEvent>()
            where TWizardEvent : IDCWizardEvent
        {
            this.FireWizardEvent<TWizardEvent>(null);
        }

        public void FireWizardEvent<TWizardEvent>(object args)
            where TWizardEvent : IDCWizardEvent
        {
            IDCWizardEvent eventToFire = _wizardEventAggregator.GetEvent<TWizardEvent>();
            eventToFire.Fire(this, args);
        }
    }

    /// <summary>
    /// Lets settings be reached through the IDCEnviroment interface, with a fallback value for the
    /// caller to supply.
    /// </summary>
    public sealed class DCEnviroment : IDCEnviroment
    {
        public T Get<T>(string key, T fallback)
        {
            return Settings.Get<T>(key, fallback);
        }
    }
}
