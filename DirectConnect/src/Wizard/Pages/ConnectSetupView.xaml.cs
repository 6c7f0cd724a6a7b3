using System.Windows.Controls;
using Pritebex.DCWlan;
using Pritebex.Toolkit;

namespace DirectConnect.Wizard.Pages
{
    public partial class ConnectSetupView : Page
    {
        public ConnectSetupView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Wizard page where the user picks how to connect to the peer passed in as args: push
    /// button, a PIN this side makes up, or a PIN typed on the next page.
    /// </summary>
    [WizardRegistration("ConnectSetupView", typeof(ConnectSetupView))]
    public class ConnectSetupWizard : ObservableObject, IWizard
    {
        IWizardService _service;
        DCP2PDevice _device;

        public ConnectSetupWizard()
        {
            QuickConnectCommand = new DelegateCommand<object>(QuickConnect, HasDevice);
            ConnectUsingRandomPinCommand = new DelegateCommand<object>(ConnectUsingRandomPin, HasDevice);
            EnterPinCommand = new DelegateCommand<object>(EnterPin, HasDevice);
        }

        public DCP2PDevice RemoteDevice
        {
            get { return _device; }
            private set
            {
                if (_device != value)
                {
                    _device = value;
                    RaisePropertyChanged("RemoteDevice");
                    QuickConnectCommand.RaiseCanExecuteChanged();
                    ConnectUsingRandomPinCommand.RaiseCanExecuteChanged();
                    EnterPinCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public DelegateCommand<object> QuickConnectCommand { get; private set; }

        public DelegateCommand<object> ConnectUsingRandomPinCommand { get; private set; }

        public DelegateCommand<object> EnterPinCommand { get; private set; }

        private bool HasDevice(object parameter)
        {
            return _device != null;
        }

        private void QuickConnect(object parameter)
        {
            ServiceLocator.GetInstance<IDCContext>().QuickConnect(_device);
        }

        private void ConnectUsingRandomPin(object parameter)
        {
            ServiceLocator.GetInstance<IDCContext>().ConnectUsingRandomPin(_device);
        }

        /// <summary>
        /// The PIN page is entered on top of this one, so going back returns here.
        /// </summary>
        private void EnterPin(object parameter)
        {
            _service.WizardTo("ConnectEnterPinView", _device);
        }

        public void OnWizardEnter(IWizardService service, WizardEnterMethod method, object args)
        {
            _service = service;
            RemoteDevice = args as DCP2PDevice;
        }

        public bool OnWizardExiting(IWizardService service, WizardExitMethod method)
        {
            return true;
        }
    }
}
