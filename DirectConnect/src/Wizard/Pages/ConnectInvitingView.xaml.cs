/*
 * Page shown while an invitation to a peer is pending. It reads the inviting context from the
 * shared IDCContext, exposes the invited device, and cancels the invitation when the user closes
 * the page or goes back.
 */
using System.Windows;
using System.Windows.Controls;

using Pritebex.DCWlan;
using Pritebex.Toolkit;

namespace DirectConnect.Wizard.Pages
{
    public partial class ConnectInvitingView : Page
    {
        public ConnectInvitingView()
        {
            InitializeComponent();
        }
    }

    [WizardRegistration("ConnectInvitingView", typeof(ConnectInvitingView))]
    public class ConnectInvitingViewWizard : ObservableObject, IWizard
    {
        public ConnectInvitingViewWizard()
        {
            IDCContext dc = ServiceLocator.GetInstance<IDCContext>();
            ResetInvitingContext(dc);
        }

        /// <summary>
        /// The inviting context is captured only if the state is P2PInviting when the page object
        /// is built; in any other state RemoteDevice stays null. OnWizardEnter does not refresh it.
        /// </summary>
        private void ResetInvitingContext(IDCContext dc)
        {
            if (dc.State == DCState.P2PInviting)
            {
                InvitingContext = dc.GetStateContext<DCP2PInvitingContext>();
            }
            else
            {
                InvitingContext = null;
            }
        }
        
        public DCP2PDevice RemoteDevice
        {
            get
            {
                if (_invitingContext != null)
                {
                    return _invitingContext.RemoteDevice;
                }
                return null;
            }
        }
        /// <summary>
        /// Setting it raises RemoteDevice, which is derived from it.
        /// </summary>
        private DCP2PInvitingContext InvitingContext
        {
            get { return _invitingContext; }
            set
            {
                if (_invitingContext != value)
                {
                    _invitingContext = value;
                    RaisePropertyChanged("RemoteDevice");
                }
            }
        }

        public void OnWizardEnter(IWizardService service, WizardEnterMethod method, object args)
        {
        }

        /// <summary>
        /// Close and GoBack fire DCP2PCancelInvitingEvent, while other exit methods leave the
        /// invitation running. Exiting is never blocked.
        /// </summary>
        public bool OnWizardExiting(IWizardService service, WizardExitMethod method)
        {
            if (method == WizardExitMethod.Close || method == WizardExitMethod.GoBack)
            {
                IDCContext dc = ServiceLocator.GetInstance<IDCContext>();
                dc.FireEvent<DCP2PCancelInvitingEvent>();
            }
            return true;
        }

        private DCP2PInvitingContext _invitingContext;
    }
}
