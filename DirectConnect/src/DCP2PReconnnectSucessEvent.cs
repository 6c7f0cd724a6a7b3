/*
 * Handles a successful reconnect: builds a connected context over the WLAN host interface, enters
 * P2PConnected, raises the devices-changed notification once the state is set, and reports a
 * Success result for the payload device to the wizard.
 */
using Pritebex.DCWlan;
namespace DirectConnect
{
    [DCStateRegistration(DCState.P2PEnabled)]
    [DCStateRegistration(DCState.P2PConnecting)]
    public sealed class DCP2PReconnnectSucessEvent : DCEventBase<DCDevice>
    {
        public override void OnEnter(DCDevice payload)
        {
            IDCContext context = this.Context;
            DCHostVInterface hostInterface = context.WlanVInterface.hostInterface;

            DCP2PConnectedContext connectedContext = new DCP2PConnectedContext(hostInterface);

            context.GoTo(DCState.P2PConnected, connectedContext);
            connectedContext.RaiseDevicesChanged();

            NewDCP2PConnectResult connectResult = new NewDCP2PConnectResult (payload, DCP2PConnectResultState.Success);
            context.FireWizardEvent<NewDCWizardConnectCompletedEvent>(connectResult);
        }
    }
}
