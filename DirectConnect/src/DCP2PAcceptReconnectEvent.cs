/*
 * Accepts a P2P device's reconnect while scanning or enabled. The P2P interface accepts it first;
 * then the context moves to P2PConnecting with a connecting context holding the device and the
 * connect-time limit. Last, the wizard is told that connecting started.
 */
namespace DirectConnect
{
    using Pritebex.DCWlan;

    /// <summary>
    /// DCP2PAcceptReconnectEvent
    /// </summary>
    [DCStateRegistration(DCState.P2PScanning)]
    [DCStateRegistration(DCState.P2PEnabled)]
    public sealed class DCP2PAcceptReconnectEvent : DCEventBase<DCP2PDevice>
    {
        private const uint MAX_CONNECT_TIME = 120;

        public override void OnEnter(DCP2PDevice device)
        {
            IDCContext context = this.Context;

            DCP2PVInterface iface = context.P2PVInterface;

            iface.AcceptReconnect(device);

            DCP2PConnectingContext acceptedContext = new DCP2PConnectingContext(device, null, context, MAX_CONNECT_TIME);

            context.GoTo(DCState.P2PConnecting, acceptedContext);

            context.FireWizardEvent<DCWizardConnectStartedEvent>();
        }
    }
}
