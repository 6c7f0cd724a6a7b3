using System;
using System.Windows.Threading;
using Pritebex.DCWlan;

namespace DirectConnect
{
    /// <summary>
    /// Context of a connecting state, keyed on the raw (Wi-Fi Display) device. The timeout ends
    /// the attempt: the state returns to P2PEnabled and the wizard hears Timeout. Leaving the
    /// context raises DCAppExitEvent, so an exit asked for while connecting can go on.
    /// </summary>
    public class NewDCP2PConnectingContext : DCStackedStateContext
    {
        private IDCContext _context;
        private DispatcherTimer _timeoutTimer;

        public NewDCP2PConnectingContext(DCRawDevice device, IDCContext context, uint timeout)
        {
            _context = context;
            _remoteDevice = device;

            if (timeout > 0)
            {
                // The timer ticks on the UI dispatcher even when the context is made on an event
                // thread.
                Dispatcher dispatcher = DCWizardEventBase.UIDispatcher ?? Dispatcher.CurrentDispatcher;
                _timeoutTimer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher);
                _timeoutTimer.Interval = TimeSpan.FromSeconds(timeout);
                _timeoutTimer.Tick += TimeoutTimer_Tick;
                _timeoutTimer.Start();
            }
        }

        private readonly DCRawDevice _remoteDevice;

        public DCRawDevice RemoteDevice
        {
            get { return _remoteDevice; }
        }

        public string Pin { get; protected set; }

        protected IDCContext Context
        {
            get { return _context; }
        }

        private void TimeoutTimer_Tick(object sender, EventArgs e)
        {
            IDCContext context = _context;
            StopTimer();
            OnTimeout(context);
        }

        protected virtual void OnTimeout(IDCContext context)
        {
            context.GoTo(DCState.P2PEnabled);
            context.FireWizardEvent<NewDCWizardConnectCompletedEvent>(
                new NewDCP2PConnectResult(_remoteDevice, DCP2PConnectResultState.Timeout));
        }

        private void StopTimer()
        {
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Stop();
                _timeoutTimer.Tick -= TimeoutTimer_Tick;
                _timeoutTimer = null;
            }
        }

        public override void OnExit()
        {
            StopTimer();

            IDCContext context = _context;
            _context = null;
            if (context != null)
            {
                // Posted, so the handlers run after the state change that ended this context.
                Dispatcher dispatcher = DCWizardEventBase.UIDispatcher;
                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(new Action(() => context.FireWizardEvent<DCAppExitEvent>()));
                }
                else
                {
                    context.FireWizardEvent<DCAppExitEvent>();
                }
            }

            base.OnExit();
        }
    }

    /// <summary>
    /// Context of a Wi-Fi Direct connect to a peer. It is a NewDCP2PConnectingContext too, so
    /// views that read the connecting context of any connecting state find it.
    /// </summary>
    public class DCP2PConnectingContext : NewDCP2PConnectingContext
    {
        private readonly P2PProfile _profile;

        public DCP2PConnectingContext(DCP2PDevice device, string pin, IDCContext context, uint timeout)
            : base(device, context, timeout)
        {
            Pin = pin;
        }

        /// <summary>
        /// Reconnect: the profile is the persisted group started once the invitation link is up.
        /// </summary>
        public DCP2PConnectingContext(DCP2PDevice device, string pin, IDCContext context, uint timeout, P2PProfile profile)
            : this(device, pin, context, timeout)
        {
            _profile = profile;
        }

        public new DCP2PDevice RemoteDevice
        {
            get { return (DCP2PDevice)base.RemoteDevice; }
        }

        public void StartPendingPersistGroup()
        {
            Context.P2PVInterface.StartPersistedGroup(_profile);
        }

        /// <summary>
        /// A hosted connect returns to the group it was adding to.
        /// </summary>
        protected override void OnTimeout(IDCContext context)
        {
            if (context.State == DCState.P2PHostedConnecting)
            {
                context.GoBack(DCState.P2PHosted);
            }
            else
            {
                context.GoTo(DCState.P2PEnabled);
            }
            context.FireWizardEvent<DCWizardConnectCompletedEvent>(
                new DCP2PConnectResult(RemoteDevice, DCP2PConnectResultState.Timeout));
        }
    }

    /// <summary>
    /// Context of a scanning state; stacked, so leaving the scan restores the connected context.
    /// </summary>
    public class DCP2PScanningContext : DCStackedStateContext
    {
        public event DCP2PDeviceDiscoveredHandler DeviceDiscovered;

        internal void OnDeviceDiscovered(DCP2PDevice device)
        {
            var handler = DeviceDiscovered;
            if (handler != null)
            {
                handler(this, device);
            }
        }
    }
}
