/*
 * Shows a popup for an incoming P2P connection request. The view model receives the request
 * arguments on entry. It looks up the requesting peer through the context's P2P interface for
 * display. On Accept it passes the request back to the context to process.
 */
using Pritebex.DCWlan;
using Pritebex.Toolkit.Controls;
using System.Windows;
using System.Windows.Controls;
using Pritebex.Toolkit;

namespace DirectConnect.Wizard.Popups
{
    /// <summary>
    /// Interaction logic for ConnectionRequestView.xaml
    /// </summary>
    public partial class ConnectionRequestView : TaskbarNotifyWindow
    {
        public ConnectionRequestView()
        {
            InitializeComponent();
        }
    }

    [PopupRegistration("ConnectionRequestView", typeof(ConnectionRequestView))]
    public class ConnectionRequestViewModel : ObservableObject, IPopup
    {
        private DCP2PConnectionRequestArgs _requestArgs;
        private DelegateCommand<object> _acceptCommand;
        private DelegateCommand<object> _denyCommand;

        public ConnectionRequestViewModel()
            : base()
        {
            this.AcceptCommand = new DelegateCommand<object>(Accept);
            this.DenyCommand = new DelegateCommand<object>(Deny);
        }

        /// <summary>
        /// Computed on every read, not stored. It asks the P2P interface for the peer at the
        /// request's device address, and returns null if there is no request or no interface.
        /// </summary>
        public DCP2PDevice RemoteDevice
        {
            get
            {
                if (_requestArgs != null)
                {
                    IDCContext context = ServiceLocator.GetInstance<IDCContext>();
                    DCP2PVInterface p2pVInterface = context.P2PVInterface;

                    if (p2pVInterface != null)
                    {
                        DCP2PConnectionRequest request = _requestArgs.Request;
                        return p2pVInterface.GetPeerInfo(request.deviceAddr);
                    }
                }
                return null;
            }
        }

        DCP2PConnectionRequestArgs RequestArgs
        {
            get
            {
                return _requestArgs;
            }
            set
            {
                // Setting the same request again raises nothing. A different one, including null,
                // refreshes RemoteDevice and the CanExecute state of both commands.
                if (_requestArgs != value)
                {
                    _requestArgs = value;
                    RaisePropertyChanged("RemoteDevice");
                    AcceptCommand.RaiseCanExecuteChanged();
                    DenyCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public void OnPopupEnter(object args)
        {
            // The cast throws for any other argument type, and a null argument clears the request.
            RequestArgs = (DCP2PConnectionRequestArgs)args;
        }

        public bool OnPopupExiting()
        {
            // Closing is never vetoed.
            return true;
        }

        public DelegateCommand<object> AcceptCommand
        {
            get { return _acceptCommand; }
            private set { if (_acceptCommand != value) { _acceptCommand = value; RaisePropertyChanged("AcceptCommand"); } }
        }

        void Accept(object parameter)
        {
            IDCContext context = ServiceLocator.GetInstance<IDCContext>();
            // The context is looked up when the button is pressed, and the stored request is
            // passed as it is.
            context.ProcessConnectionRequest(_requestArgs);
        }

        public DelegateCommand<object> DenyCommand
        {
            get { return _denyCommand; }
            private set { if (_denyCommand != value) { _denyCommand = value; RaisePropertyChanged("DenyCommand"); } }
        }

        void Deny(object parameter)
        {
        }
    }
}
