using System.Net.NetworkInformation;
namespace DirectConnect
{
    /// <summary>
    /// Represent basic state context
    /// </summary>
    public interface IDCStateContext
    {
        /// <summary>
        /// Called when state to exit
        /// </summary>
        void OnExit();
    }

    /// <summary>
    /// Represent stack-based linked states
    /// </summary>
    public interface IDCStackedStateContext : IDCStateContext
    {
        /// <summary>
        /// Push specified context onto context stack.
        /// </summary>
        /// <seealso cref="IDCContext.GoTo(DCState, IDCStateContext)"/>
        /// <param name="context"></param>
        void Push(IDCStateContext context);
        /// <summary>
        /// Pop specified context off context stack.
        /// </summary>
        IDCStateContext Pop();

        /// <summary>
        /// Returns the top context without removing it, so it is not exited.
        /// </summary>
        IDCStateContext Peek();
    }


    /// <summary>
    /// Represent basic app state
    /// </summary>
    public enum DCState
    {
        /// <summary>
        /// Order of members sets their numeric values; adding one in the middle shifts later
        /// values.
        /// </summary>
        NotInitialized,
        Initializing,

        /// <summary>
        /// States from here on describe the peer-to-peer link lifecycle.
        /// </summary>
        P2PDisabled,
        P2PEnabled,
        P2PScanning,
        P2PConnecting,
        P2PConnected,
        P2PConnectedScanning,

        /// <summary>
        /// Hosted states apply when this machine owns the group rather than joining one.
        /// </summary>
        P2PHosted,
        P2PHostedConnecting,
        P2PHostedScanning,                          

        P2PJoining,
        P2PInviting,
        P2PReinvoking,
    }

    /// <summary>
    /// How a wizard page was reached; passed to IWizard.OnWizardEnter.
    /// </summary>
    public enum WizardEnterMethod
    {
        Wizard,
        Go,
        GoBack,
    }

    /// <summary>
    /// How a wizard page is being left; passed to IWizard.OnWizardExiting.
    /// </summary>
    public enum WizardExitMethod
    {
        Wizard,
        Go,
        Close,
        GoBack,
    }

    /// <summary>
    /// Represent state changed notification
    /// </summary>
    public delegate void DCStatusChangedEventHandler(object sender, DCStatusChangedEventArgs e);

    /// <summary>
    /// Represent wizard event handler
    /// </summary>
    public delegate bool DCWizardEventHandler(object sender, object args);

    /// <summary>
    /// Represent wizard event
    /// </summary>
    public interface IDCWizardEvent
    {
        /// <summary>
        /// Priority orders handlers, repeat limits how many firings a handler receives, and
        /// keepAlive keeps it subscribed past that.
        /// </summary>
        void Subscribe(DCWizardEventHandler action, int priority, uint repeat, bool keepAlive);
        void Unsubscribe(DCWizardEventHandler action);
        void Fire(object sender, object args);
    }

    /// <summary>
    /// Represent DCWlan Context
    /// </summary>
    public interface IDCContext
    {
        #region Adapters Manager

        /// <summary>
        /// Adapters Manager
        /// <remarks>Owner is DCTracker</remarks>
        /// </summary>
        Pritebex.DCWlan.DCAdaptersManager AdaptersManager { get; }
        /// <summary>
        /// These interfaces are settable so a context can swap them when an adapter changes.
        /// </summary>
        Pritebex.DCWlan.DCAdapter Adapter { get; set; }
        Pritebex.DCWlan.DCWlanVInterface WlanVInterface { get; set; }
        Pritebex.DCWlan.DCP2PVInterface P2PVInterface { get; set; }
        Pritebex.DCWiFiDisplay.DCWFDInterface WFDInterface { get; set; }
        #endregion

        #region File IO Helper

        DIoHelper.MetroAppHelper FileIOHelper { get; set; }

        #endregion

        #region Configuration

        /// <summary>
        /// Configuration file 
        /// </summary>
        IDCEnviroment Enviroment { get; }

        #endregion

        #region context state management

        DCState State { get; }

        /// <summary>
        /// Context attached by the last GoTo(state, context); null-free use needs a context to have
        /// been supplied.
        /// </summary>
        IDCStateContext StateContext { get; }

        void GoTo(DCState state);
        void GoTo(DCState state, IDCStateContext context);
        /// <summary>
        /// Returns to an earlier state, as opposed to GoTo which enters a new one.
        /// </summary>
        void GoBack(DCState state);

        event DCStatusChangedEventHandler StatusChanged;
        #endregion

        #region Event Manager

        /// <summary>
        /// Fires at once and reports whether the event ran; QueueEvent defers it instead.
        /// </summary>
        bool FireEvent<TEvent>(object args) where TEvent : IDCEvent;
        bool FireEvent<TEvent>() where TEvent : IDCEvent;

        void QueueEvent<TEvent>(object args) where TEvent : IDCEvent;
        void QueueEvent<TEvent>() where TEvent : IDCEvent;

        /// <summary>
        /// Drops queued events that have not run yet.
        /// </summary>
        void ClearEventQueue();

        #endregion

        #region Wizard Manager

        void SubscribeWizardEvent<TWizardEvent>(DCWizardEventHandler action)
            where TWizardEvent : IDCWizardEvent;
        void SubscribeWizardEvent<TWizardEvent>(DCWizardEventHandler action, int priority, uint repeat,
                                                bool keepAlive)
            where TWizardEvent : IDCWizardEvent;

        void FireWizardEvent<TWizardEvent>()
            where TWizardEvent : IDCWizardEvent;
        void FireWizardEvent<TWizardEvent>(object args)
            where TWizardEvent : IDCWizardEvent;
        #endregion

    }
}
