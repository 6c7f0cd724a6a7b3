/*
 * Starts a connection to a device from the wizard, taking a different path depending on the
 * context's current state.
 */
using Pritebex.DCWlan;
using Pritebex.DCWiFiDisplay;
using Pritebex.Toolkit;
using DIoHelper;

namespace DirectConnect
{
    public static class WizardExtensions
    {
        private const string CONNECT_QUICK = "QuickConnect";
        private const string CONNECT_PIN = "Pin";
        private const string CONNECT_SETUP = "Setup";

        public static void WizardConnect(this IDCContext dc, DCRawDevice device, bool autoDisplay)
        {
            // With autoDisplay set, the device is queued for display first, whichever branch
            // follows.
            if (autoDisplay)
            {
                IDCDisplayWizardManager displayWizardManager = ServiceLocator.GetInstance<IDCDisplayWizardManager>();
                displayWizardManager.QueueDisplayDevice(device);
            }
            // Hosted scanning opens the invite page with the device. Connected scanning
            // disconnects and queues a new connection. In any other state, only the display queue
            // is changed.
            if (dc.State == DCState.P2PHostedScanning)
            {
                IWizardService wizardService = ServiceLocator.GetInstance<IWizardService>();
                wizardService.WizardTo("ConnectInviteView", device);
            }
            else if (dc.State == DCState.P2PConnectedScanning)
            {
                // Queued before the disconnect fires, so it is already waiting when a later GoTo
                // or GoBack runs the pending queue.
                dc.QueueEvent<DCP2PStartNewConnectionEvent>(device);
                dc.FireEvent<DCP2PDisconnectEvent>();
            }
        }
    }
}
