using System.Windows.Controls;
using Pritebex.DCWlan;
using Pritebex.Toolkit;

namespace DirectConnect.Wizard.Pages
{
    public partial class ConnectResultView : Page
    {
        public ConnectResultView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Wizard page that shows how a connect or start-display attempt ended; args is the
    /// NewDCDisplayConnectResult of that attempt.
    /// </summary>
    [WizardRegistration("ConnectResultView", typeof(ConnectResultView))]
    public class ConnectResultWizard : ObservableObject, IWizard
    {
        NewDCDisplayConnectResult _result;

        public DCRawDevice RemoteDevice
        {
            get { return _result != null ? _result.RemoteDevice : null; }
        }

        public DCDisplayConnectResultState ResultState
        {
            get { return _result != null ? _result.ResultState : DCDisplayConnectResultState.Unknown; }
        }

        /// <summary>
        /// Entering again with a new result (the page is already shown) refreshes both values.
        /// </summary>
        public void OnWizardEnter(IWizardService service, WizardEnterMethod method, object args)
        {
            _result = args as NewDCDisplayConnectResult;
            RaisePropertyChanged("RemoteDevice", "ResultState");
        }

        public bool OnWizardExiting(IWizardService service, WizardExitMethod method)
        {
            return true;
        }
    }
}
