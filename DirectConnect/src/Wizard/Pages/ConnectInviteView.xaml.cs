/*
 * Page with two actions for a peer device that the wizard passes in on entry. The user can invite
 * the device while P2P is enabled, or, when already connected, drop the current connection and
 * start a new one with it. Both commands' enabled state depends on RemoteDevice, so its setter
 * raises CanExecuteChanged on each.
 */
using System.Windows;
using System.Windows.Controls;

using Pritebex.DCWlan;
using Pritebex.Toolkit;

namespace DirectConnect.Wizard.Pages
{
    public partial class ConnectInviteView : Page
    {
        public ConnectInviteView()
        {
            InitializeComponent();
        }
    }

    [WizardRegistration("ConnectInviteView", typeof(ConnectInviteView))]
    public class ConnectInviteViewWizard : ObservableObject, IWizard
    {
        public DCP2PDevice RemoteDevice
        {
            get { return _device; }
            // Both commands are refreshed here, so they must exist before the first set. The
            // constructor creates them before OnWizardEnter can run.
            private set
            {
                if (_device != value)
                {
                    _device = value;
                    RaisePropertyChanged("RemoteDevice");
                    InviteCommand.RaiseCanExecuteChanged();
                    StartNewConnectionCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public DelegateCommand<object> InviteCommand
        {
            get { return _inviteCommand; }
            private set { _inviteCommand = value; }
        }
        private void Invite(object parameter)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            ctx.FireEvent<DCP2PInvitePeerEvent>(RemoteDevice);
        }
        private bool CanInvite(object parameter)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            return RemoteDevice != null && ctx.GetIsP2PEnabled();
        }

        public DelegateCommand<object> StartNewConnectionCommand
        {
            get { return _startNewConnectionCommand; }
            private set { _startNewConnectionCommand = value; }
        }
        /// <summary>
        /// The start-new-connection event is queued before the disconnect is fired, so it is
        /// already pending, carrying the target device, when the current connection is torn down.
        /// </summary>
        private void StartNewConnection(object parameter)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            ctx.QueueEvent<DCP2PStartNewConnectionEvent>(RemoteDevice);
            ctx.FireEvent<DCP2PDisconnectEvent>();
        }
        /// <summary>
        /// Requires both a device and an existing connection.
        /// </summary>
        private bool CanStartNewConnection(object parameter)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            return RemoteDevice != null && ctx.GetIsConnected();
        }

        public void OnWizardEnter(IWizardService service, WizardEnterMethod method, object args)
        {
            // A direct cast: null is accepted and disables both commands, but an argument of any
            // other type throws InvalidCastException.
            RemoteDevice = (DCP2PDevice)args;
        }

        public bool OnWizardExiting(IWizardService service, WizardExitMethod method)
        {
            return true;
        }

        public ConnectInviteViewWizard()
        {
            InviteCommand = new DelegateCommand<object>(Invite, CanInvite);
            StartNewConnectionCommand = new DelegateCommand<object>(StartNewConnection, CanStartNewConnection);
        }
        DCP2PDevice _device;
        DelegateCommand<object> _inviteCommand;
        DelegateCommand<object> _startNewConnectionCommand;
    }
}
