/*
 * Handles a request to add a device while hosting. It stops any scan and puts the host interface
 * into WPS push-button or PIN mode. It then moves to the hosted-connecting state with a connecting
 * context that carries the device, the pin and a time limit, and tells the wizard the connect has
 * started.
 */
using Pritebex.DCWlan;

namespace DirectConnect
{
    [DCStateRegistration(DCState.P2PHostedScanning)]
    [DCStateRegistration(DCState.P2PHosted)]
    public sealed class DCP2PAddDeviceEvent : DCEventBase<DCP2PConnectArgs>
    {
        /// <summary>
        /// Passed to the connecting context as its time limit.
        /// </summary>
        private const uint MAX_CONNECT_TIME = 120;
        public override void OnEnter(DCP2PConnectArgs args)
        {
            var context = Context;
            context.StopScanning();
            DCP2PDevice device = args.Device;
            var pin = args.Pin;
            DCHostVInterface hostVInterface = context.WlanVInterface.hostInterface;
            // A null pin selects push-button mode; any non-null pin is handed to PIN mode as
            // given.
            if (pin == null)
            {
                hostVInterface.StartWPSPushButtonMode();
            }
            else
            {
                hostVInterface.StartWPSPinMode(pin);
            }
            var innerContext = new DCP2PConnectingContext(device, pin, context, MAX_CONNECT_TIME);
            context.GoTo(DCState.P2PHostedConnecting, innerContext);
            context.FireWizardEvent<DCWizardConnectStartedEvent>();
        }
    }
}
