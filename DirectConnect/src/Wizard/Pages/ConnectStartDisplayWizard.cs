/*
 * Runs the wizard step that takes a remote device to a playing display, then moves the wizard to
 * the result page. On entry, the page builds a StartingDisplayContext with a 60-second timeout and
 * calls StartDisplay. The context starts a session or a stream depending on the proxy state, and
 * it raises StartDisplayCompleted on success, on failure, when the proxy goes missing or on
 * timeout. The page maps that status to a result state and calls GoTo. Leaving the page calls
 * Clear, which stops the timer and unhooks the context's events.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Pritebex.Toolkit;
using Pritebex.DCWlan;

namespace DirectConnect.Wizard.Pages
{
    [WizardRegistration("ConnectStartDisplayView", typeof(ConnectStartDisplayView))]
    public class ConnectStartDisplayWizard : ObservableObject, IWizard
    {
        /// <summary>
        /// Seconds; StartingDisplayContext uses this as the DispatcherTimer interval.
        /// </summary>
        const double START_DISPLAY_TIMEOUT = 60;

        StartingDisplayContext _displayContext;

        public ConnectStartDisplayWizard()
        {
        }

        /// <summary>
        /// Null while no start attempt is running, such as before entry or after exit.
        /// </summary>
        public DCRawDevice RemoteDevice
        {
            get
            {
                return _displayContext == null ? null : _displayContext.RemoteDevice;
            }
        }

        StartingDisplayContext DisplayContext
        {
            get { return _displayContext; }
            // Moves the StartDisplayCompleted subscription when the context changes, so a
            // discarded context no longer reaches this page.
            set
            {
                if (_displayContext != value)
                {
                    if (_displayContext != null)
                        _displayContext.StartDisplayCompleted -= DisplayContext_StartDisplayCompleted;

                    _displayContext = value;

                    if (_displayContext != null)
                        _displayContext.StartDisplayCompleted += DisplayContext_StartDisplayCompleted;
                }
            }
        }

        public void OnWizardEnter(IWizardService service, WizardEnterMethod method, object args)
        {
            // The cast throws for any other argument type. A null argument passes the cast, and
            // the context constructor then throws ArgumentNullException.
            DCRawDevice remoteDevice = (DCRawDevice)args;

            // The context is built and subscribed to before StartDisplay runs. When a
            // SynchronizationContext is current, the completion is posted, so the handler runs
            // after this method returns.
            DisplayContext = new StartingDisplayContext(remoteDevice, START_DISPLAY_TIMEOUT);
            DisplayContext.StartDisplay();
        }

        public bool OnWizardExiting(IWizardService service, WizardExitMethod method)
        {
            // Clear stops the timer and releases the proxy, then the setter unhooks the completion
            // handler. Returning true means this page never blocks the exit.
            DisplayContext.Clear();
            DisplayContext = null;

            return true;
        }

        void DisplayContext_StartDisplayCompleted(object sender, StartDisplayCompletedEventArgs e)
        {

            NewDCDisplayConnectResult newStatus = null;
            DCRawDevice remoteDevice = this.DisplayContext.RemoteDevice;

            // Only Playing maps to DisplayStreaming. SessionStarted and PlayFailed both map to
            // DisplaySessionReady, and SessionFailed, Failed, Timeout and any other value map to
            // DisplaySessionFailed.
            switch (e.Status)
            {
                case StartDisplayStatus.Playing:
                    newStatus = new NewDCDisplayConnectResult(remoteDevice, DCDisplayConnectResultState.DisplayStreaming);
                    break;
                case StartDisplayStatus.SessionFailed:
                    newStatus = new NewDCDisplayConnectResult(remoteDevice, DCDisplayConnectResultState.DisplaySessionFailed);
                    break;
                case StartDisplayStatus.SessionStarted:
                case StartDisplayStatus.PlayFailed:
                    newStatus = new NewDCDisplayConnectResult(remoteDevice, DCDisplayConnectResultState.DisplaySessionReady);
                    break;
                case StartDisplayStatus.Failed:
                case StartDisplayStatus.Timeout:
                default:
                    newStatus = new NewDCDisplayConnectResult(remoteDevice, DCDisplayConnectResultState.DisplaySessionFailed);
                    break;
            }

            // Every outcome goes to the same ConnectResultView page; only the result state
            // differs.
            IWizardService wizard = ServiceLocator.GetInstance<IWizardService>();
            wizard.GoTo("ConnectResultView", newStatus);
        }
    }


    /// <summary>
    /// Drives one display proxy toward a running display for a device and reports each outcome
    /// through StartDisplayCompleted. Raising the event neither stops the timer nor unhooks
    /// anything; only Clear or the timer's own tick does that.
    /// </summary>
    public sealed class StartingDisplayContext
    {
        DispatcherTimer _timeoutTimer;
        IDCDisplayDeviceProxy _displayDevice;

        public StartingDisplayContext(DCRawDevice device, double timeout)
        {
            if (device == null)
                throw new ArgumentNullException("device");

            this.RemoteDevice = device;

            // Subscript display event.
            IDCDisplayContext context = ServiceLocator.GetInstance<IDCDisplayContext>();
            // Looks up the proxy by the device's address. If this returns null, a later
            // StartDisplay reports Failed at once unless DevicesChanged has supplied a proxy
            // first.
            this.DisplayDevice = context.GetDisplayProxy(this.RemoteDevice.Address);
            context.DevicesChanged += new DCDisplayContextDeviceChangedEventHandler(DCDisplayContext_DevicesChanged);

            // A timeout of zero or less creates no timer, and the attempt then waits for a state
            // or device change with no deadline.
            if (timeout > 0)
            {
                // Setup timeout timer.
                _timeoutTimer = new DispatcherTimer();
                // With the page's value of 60, this ticks once after 60 seconds. The
                // DispatcherTimer runs on the dispatcher of the constructing thread.
                _timeoutTimer.Interval = TimeSpan.FromSeconds(timeout);
                _timeoutTimer.Tick += new EventHandler(TimeoutTimer_Tick);
                _timeoutTimer.Start();
            }
        }

        public DCRawDevice RemoteDevice
        {
            get;
            private set;
        }

        /// <summary>
        /// Acts on the state the proxy has now. Ready starts a session, SessionStarted starts the
        /// stream, and StreamStared completes at once as Playing. Any other state does nothing and
        /// leaves the result to later StateChanged or DevicesChanged events or to the timer.
        /// </summary>
        public void StartDisplay()
        {
            IDCDisplayDeviceProxy displayDevice = this.DisplayDevice;
            if (displayDevice == null)
            {
                this.RaiseStartDisplayCompleted(StartDisplayStatus.Failed);
                return;
            }

            DCDisplayDeviceState state = displayDevice.State;
            switch (state)
            {
                case DCDisplayDeviceState.Ready:
                    // A successful StartSession raises nothing here; this context then waits for
                    // the proxy's StateChanged.
                    if (!displayDevice.StartSession())
                    {
                        this.RaiseStartDisplayCompleted(StartDisplayStatus.SessionFailed);
                    }
                    break;
                case DCDisplayDeviceState.SessionStarted:
                    if (!displayDevice.StartStream())
                    {
                        this.RaiseStartDisplayCompleted(StartDisplayStatus.PlayFailed);
                    }
                    break;
                case DCDisplayDeviceState.StreamStared:
                    this.RaiseStartDisplayCompleted(StartDisplayStatus.Playing);
                    break;
            }
        }


        /// <summary>
        /// Ends the attempt. It stops and drops the timer if it has not fired yet, unhooks
        /// DevicesChanged and releases the proxy, whose setter unhooks StateChanged.
        /// StartDisplayCompleted subscribers are not removed here.
        /// </summary>
        public void Clear()
        {
            if (_timeoutTimer != null)
            {
                // Unsubscript timeout timer.
                _timeoutTimer.Tick -= TimeoutTimer_Tick;
                _timeoutTimer.Stop();
                _timeoutTimer = null;
            }

            // Unsubscript display event.
            IDCDisplayContext context = ServiceLocator.GetInstance<IDCDisplayContext>();
            context.DevicesChanged -= DCDisplayContext_DevicesChanged;

            this.DisplayDevice = null;
        }

        public event StartDisplayCompletedEventHandler StartDisplayCompleted;

        void RaiseStartDisplayCompleted(StartDisplayStatus status)
        {
            // When a SynchronizationContext is current, such as a UI thread's, the event is posted
            // and runs later, outside the current call. Otherwise it is raised synchronously on
            // the calling thread.
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
                context.Post((object s) => OnRaiseStartDisplayCompleted((StartDisplayStatus)s), status);
            else
                OnRaiseStartDisplayCompleted(status);
        }

        void OnRaiseStartDisplayCompleted(StartDisplayStatus status)
        {
            // The handler list is read when the posted callback runs, so a subscriber that
            // unhooked in the meantime is not called.
            StartDisplayCompletedEventHandler handler = this.StartDisplayCompleted;
            if (handler != null)
                handler(this, new StartDisplayCompletedEventArgs(status));
        }

        IDCDisplayDeviceProxy DisplayDevice
        {
            get { return _displayDevice; }
            set
            {
                // Assigning the same reference is ignored, so re-querying an unchanged proxy keeps
                // exactly one StateChanged subscription.
                if (_displayDevice != value)
                {
                    if (_displayDevice != null)
                        _displayDevice.StateChanged -= DisplayDevice_StateChanged;

                    _displayDevice = value;

                    if (_displayDevice != null)
                        _displayDevice.StateChanged += DisplayDevice_StateChanged;
                }
            }
        }

        /// <summary>
        /// The timer fires only once: it is unhooked and stopped on its first tick. The proxy is
        /// released before Timeout is raised, so later state changes of that proxy no longer reach
        /// this context.
        /// </summary>
        void TimeoutTimer_Tick(object sender, EventArgs e)
        {
            // Unsubscript timeout timer.
            _timeoutTimer.Tick -= TimeoutTimer_Tick;
            _timeoutTimer.Stop();
            _timeoutTimer = null;

            this.DisplayDevice = null;
            this.RaiseStartDisplayCompleted(StartDisplayStatus.Timeout);
        }

        void DCDisplayContext_DevicesChanged(object sender, DCDisplayContextDeviceChangedEventArgs e)
        {
            IDCDisplayContext displayContext = (IDCDisplayContext)sender;
            // Re-queries by address on any display-device change. A proxy that is still present
            // keeps its subscription, and a missing one causes a Failed report.
            this.DisplayDevice = displayContext.GetDisplayProxy(this.RemoteDevice.Address);

            if (this.DisplayDevice == null)
            {
                this.RaiseStartDisplayCompleted(StartDisplayStatus.Failed);
            }
        }

        /// <summary>
        /// Handles state changes after StartDisplay. Ready, including a drop back to Ready, starts
        /// a session again. SessionStarted completes without starting a stream, unlike
        /// StartDisplay, and StreamStared completes as Playing. Any other state is only logged.
        /// </summary>
        void DisplayDevice_StateChanged(object sender, DCDisplayDeviceStateChangedEventArgs e)
        {
            IDCDisplayDeviceProxy displayDevice = (IDCDisplayDeviceProxy)sender;

            Logging.Info("StartingDisplayContext: Display device state {0}.", e.State);
            switch (e.State)
            {
                case DCDisplayDeviceState.Ready:
                    if (!displayDevice.StartSession())
                    {
                        this.RaiseStartDisplayCompleted(StartDisplayStatus.SessionFailed);
                    }
                    break;
                case DCDisplayDeviceState.SessionStarted:
                    this.RaiseStartDisplayCompleted(StartDisplayStatus.SessionStarted);
                    break;
                case DCDisplayDeviceState.StreamStared:
                    this.RaiseStartDisplayCompleted(StartDisplayStatus.Playing);
                    break;
                default:
                    Logging.Info("StartingDisplayContext: Display device state {0} not processed.", e.State);
                    break;
            }
        }
    }
}
