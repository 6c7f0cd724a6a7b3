/*
 * Page for connecting to a peer device with a PIN. The wizard passes in the target device on
 * entry, the user types the PIN, and the Okay command hands both to the context's ConnectUsingPin.
 */
using System.Windows;
using System.Windows.Controls;
using Pritebex.DCWlan;
using Pritebex.Toolkit;

namespace DirectConnect.Wizard.Pages
{
    public partial class ConnectEnterPinView : Page
    {
        public ConnectEnterPinView()
        {
            InitializeComponent();
        }
    }

    [WizardRegistration("ConnectEnterPinView", typeof(ConnectEnterPinView))]
    public class ConnectEnterPinViewWizard : ObservableObject, IWizard
    {
        public string Pin
        {
            get { return _pin; }
            set { if (_pin != value) { _pin = value; RaisePropertyChanged("Pin"); } }
        }

        public DCP2PDevice RemoteDevice
        {
            get { return _device; }
            private set { if (_device != value) { _device = value; RaisePropertyChanged("RemoteDevice"); } }
        }

        public void OnWizardEnter(IWizardService service, WizardEnterMethod method, object args)
        {
            // The as cast turns any argument that is not a DCP2PDevice into null, which keeps Okay
            // disabled.
            RemoteDevice = args as DCP2PDevice;
        }

        public bool OnWizardExiting(IWizardService service, WizardExitMethod method)
        {
            return true;
        }

        public DelegateCommand<object> OkayCommand
        {
            get { return _okayCommand; }
            private set { _okayCommand = value; }
        }
        private void Okay(object parameter)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            ctx.ConnectUsingPin(_device, _pin);
        }
        /// <summary>
        /// Okay needs a device and a PIN of exactly eight characters; for example, "1234567" (seven
        /// characters) or a null PIN gives false. The characters themselves are not checked.
        /// </summary>
        private bool CanOkay(object parameter)
        {
            return _device != null &&
                _pin != null && _pin.Length == 8;
        }

        public ConnectEnterPinViewWizard()
        {
            OkayCommand = new DelegateCommand<object>(Okay, CanOkay);
        }


        DCP2PDevice _device;
        string _pin;
        DelegateCommand<object> _okayCommand;
    }
}
