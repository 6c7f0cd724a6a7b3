/*
 * Page shown while a display connection is being set up. On entry it takes the connecting context
 * from IDCContext, follows status changes to keep RemoteDevice and Pin current, and starts a
 * one-shot 60-second timer. If the timer fires first, the context returns to P2PEnabled and the
 * wizard jumps to ConnectResultView with a Failed result. Leaving the page stops the timer and
 * unsubscribes, and closing or going back also cancels the connection.
 */
using System.Windows;
using System.Windows.Controls;

using Pritebex.DCWlan;
using Pritebex.Toolkit;
using System.Windows.Threading;
using System;

namespace DirectConnect.Wizard.Pages
{
    public partial class ConnectingView : Page
    {
        public ConnectingView()
        {
            InitializeComponent();
        }
    }

    [WizardRegistration("ConnectingView", typeof(ConnectingView))]
    public class ConnectingViewWizard : ObservableObject, IWizard
    {
        /// <summary>
        /// Timeout in seconds, passed to TimeSpan.FromSeconds.
        /// </summary>
        private const double TIMER_INTERVAL = 60;
        private DispatcherTimer _timeoutTimer;
        private IWizardService _service;
        private bool _isCancelEnabled;
        private NewDCP2PConnectingContext _connectingContext;
        private DelegateCommand<object> _cancelConnectDisplayCommand;
        public DCRawDevice RemoteDevice
        {
            get
            {
                if (_connectingContext != null) 
                {
                    return _connectingContext.RemoteDevice;
                }
                return null;
            }
        }
        public string Pin
        {
            get
            {
                if (_connectingContext != null)
                    return _connectingContext.Pin;
                return null;
            }
        }

        /// <summary>
        /// Both public properties are derived from this context, so a change announces RemoteDevice
        /// and Pin together.
        /// </summary>
        private NewDCP2PConnectingContext ConnectingContext
        {
            get { return _connectingContext; }
            set
            {
                if (_connectingContext != value)
                {
                    _connectingContext = value;
                    RaisePropertyChanged("RemoteDevice", "Pin");
                }
            }
        }

        /// <summary>
        /// Everything is set up here rather than in the constructor, so each entry gets a fresh
        /// cancel command with cancel enabled again and a new timer. The service is kept for the
        /// navigation done on timeout.
        /// </summary>
        public void OnWizardEnter(IWizardService service, WizardEnterMethod method, object args)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            ConnectingContext = ctx.GetNewP2PConnectingContext();

            ctx.StatusChanged += DCContext_StatusChanged;
            _isCancelEnabled = true;
            CancelConnectDisplayCommand = new DelegateCommand<object>(CancelConnectDisplay, CanCancelConnectDisplay);
            _service = service;
            TimeoutToCloseWizard();
           
        }

        private void TimeoutToCloseWizard()
        {
            _timeoutTimer = new DispatcherTimer();
            _timeoutTimer.Interval = TimeSpan.FromSeconds(TIMER_INTERVAL);
            _timeoutTimer.Tick += TimeoutTimer_Tick;
            _timeoutTimer.Start();
        }

        /// <summary>
        /// The status subscription and the timer are released for every exit method. The connection
        /// is cancelled and queued display devices are cleared only on Close or GoBack, and only
        /// while a connecting context exists.
        /// </summary>
        public bool OnWizardExiting(IWizardService service, WizardExitMethod method)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            ctx.StatusChanged -= DCContext_StatusChanged;
            ClearTimer();
            if (method == WizardExitMethod.Close || method == WizardExitMethod.GoBack)
            {
                if (ConnectingContext != null)
                {
                    ctx.FireEvent<DCP2PCancelConnectingEvent>();
                    IDCDisplayWizardManager displayWizardMgr = ServiceLocator.GetInstance<IDCDisplayWizardManager>();
                    displayWizardMgr.ClearQueuedDisplayDevices();
                }
            }
            return true;
        }

        /// <summary>
        /// Checks for null first, so it does nothing if the timer has already fired and cleared
        /// itself.
        /// </summary>
        private void ClearTimer()
        {
            if(_timeoutTimer != null)
            {
                _timeoutTimer.Tick -= TimeoutTimer_Tick;
                _timeoutTimer.Stop();
                _timeoutTimer = null;
            }
        }

        /// <summary>
        /// One-shot: the timer is detached and dropped before anything else happens. The failed
        /// result captures RemoteDevice before the state change, because any StatusChanged that
        /// follows reloads ConnectingContext. The stored wizard service then navigates to
        /// ConnectResultView.
        /// </summary>
        void TimeoutTimer_Tick(object sender, EventArgs e)
        {
            _timeoutTimer.Tick -= TimeoutTimer_Tick;
            _timeoutTimer.Stop();
            _timeoutTimer = null;
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();

            NewDCDisplayConnectResult result = new NewDCDisplayConnectResult(RemoteDevice, DCDisplayConnectResultState.Failed);
            ctx.GoTo(DCState.P2PEnabled);
            _service.GoTo(typeof(ConnectResultView).Name, result);
        }

        void DCContext_StatusChanged(object sender, DCStatusChangedEventArgs e)
        {
            IDCContext ctx = (IDCContext)sender;
            ConnectingContext = ctx.GetNewP2PConnectingContext();
        }

        public DelegateCommand<object> CancelConnectDisplayCommand
        {
            get { return _cancelConnectDisplayCommand; }
            private set { _cancelConnectDisplayCommand = value; }
        }

        /// <summary>
        /// Clears _isCancelEnabled so CanCancelConnectDisplay returns false from then on, until the
        /// page is entered again.
        /// </summary>
        private void CancelConnectDisplay(object parameter)
        {
            _isCancelEnabled = false;
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            if (ctx != null)
            {
                ctx.WFDInterface.CancelConnectDisplay();
            }
        }

        private bool CanCancelConnectDisplay(object obj)
        {
            return _isCancelEnabled;
        }
    }
}
