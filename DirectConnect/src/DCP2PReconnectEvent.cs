/*
 * Reconnects to a previously known P2P device from the enabled or scanning state. Scanning is
 * stopped first, then the P2P interface returns a profile. An empty SSID counts as failure: the
 * stored reconnect entry is removed and a Failed result is reported. Otherwise the state moves to
 * P2PReinvoking with a connecting context holding that profile.
 */
using Pritebex.DCWlan;
namespace DirectConnect
{
    [DCStateRegistration(DCState.P2PEnabled)]
    [DCStateRegistration(DCState.P2PScanning)]
    public sealed class DCP2PReconnectEvent : DCEventBase<DCP2PDevice>
    {
        private const uint MAX_RECONNECT_TIME = 120;
        public override void OnEnter(DCP2PDevice device)
        {
            IDCContext context = this.Context;

            context.StopScanning();

            DCP2PVInterface p2pVInterface = context.P2PVInterface;

            P2PProfile  p2pProfile = p2pVInterface.Reconnect(device);
            if (string.IsNullOrEmpty(p2pProfile.ssid))
            {
                context.RemoveReconnectable(device);
                DCP2PConnectResult result = new DCP2PConnectResult(device, DCP2PConnectResultState.Failed);
                context.FireWizardEvent<DCWizardConnectCompletedEvent>(result);
                return;
            }

            DCP2PConnectingContext connectingContext = new DCP2PConnectingContext(device, null, context, MAX_RECONNECT_TIME, p2pProfile);
            context.GoTo(DCState.P2PReinvoking, connectingContext);
            context.FireWizardEvent<DCWizardConnectStartedEvent>();
        }
    }
}
