/*
 * Defines the search result page and its view model. The wizard service passes a
 * SearchingHistoryDeviceResult on entry, and Device and State expose its two values to bindings.
 */
using System.Windows.Controls;
using Pritebex.Toolkit;
using System.Diagnostics.CodeAnalysis;

namespace DirectConnect.Wizard.Pages
{
    public partial class SearchingResultView : Page
    {
        public SearchingResultView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Registers the name under which the wizard service can open this page with this view model.
    /// </summary>
    [WizardRegistration("SearchingResultView", typeof(SearchingResultView))]
    public class SearchingResultWizard : ObservableObject, IWizard
    {
        private SearchingHistoryDeviceResult _result;

        public SearchingResultWizard()
            :base()
        {
        }

        public HistoryDevice Device
        {
            get
            {
                // Both getters return null until OnWizardEnter has supplied a result.
                if (_result == null)
                {
                    return null;
                }
                return _result.Device;
            }
        }

        public string State
        {
            get
            {
                if (_result == null)
                {
                    return null;
                }
                return _result.State;
            }
        }

        public void OnWizardEnter(IWizardService service, WizardEnterMethod method, object args)
        {
            // The cast throws if args has any other type. A null args leaves both properties null.
            _result = (SearchingHistoryDeviceResult)args;
            // One notification names both properties, because both come from the same result
            // object.
            RaisePropertyChanged("Device", "State");
        }

        public bool OnWizardExiting(IWizardService service, WizardExitMethod method)
        {
            // Never blocks leaving this page.
            return true;
        }
    }

    public class SearchingHistoryDeviceResult
    {
        public SearchingHistoryDeviceResult(HistoryDevice device, string state)
        {
            Device = device;
            State = state;
        }

        public HistoryDevice Device
        {
            get;
            private set;
        }

        public string State
        {
            get;
            private set;
        }
    }
}
