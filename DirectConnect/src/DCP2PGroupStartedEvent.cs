/*
 * Reacts to a started P2P group by building a connected context over the host interface. As group
 * owner, it pushes that context onto the existing connecting context and stays in
 * hosted-connecting. As a client, it moves straight to connected and reports success to the wizard
 * for the remote device recorded in the connecting context.
 */
using Pritebex.DCWlan;
using Pritebex.Toolkit;

namespace DirectConnect
{
    [DCStateRegistration(DCState.P2PJoining)]
    [DCStateRegistration(DCState.P2PConnecting)]
    [DCStateRegistration(DCState.P2PReinvoking)]
    public sealed class DCP2PGroupStartedEvent : DCEventBase<P2PProfile>
    {
        public override void OnEnter(P2PProfile profile)
        {
            Logging.Info("DCP2PGroupStartedEvent.OnEnter");
            var context = Context;
            // The connecting context set up by the earlier state is required on both paths.
            var innerContext = context.GetStateContext<DCP2PConnectingContext>();

            var hostVInterface = context.WlanVInterface.hostInterface;
            var connectedContext = new DCP2PConnectedContext(hostVInterface);

            if (profile.goMode)
            {
                innerContext.Push(connectedContext);
                context.GoTo(DCState.P2PHostedConnecting, innerContext);
            }
            else
            {
                var device = innerContext.RemoteDevice;
                context.GoTo(DCState.P2PConnected, connectedContext);
                var result = new DCP2PConnectResult(device, DCP2PConnectResultState.Success);
                context.FireWizardEvent<DCWizardConnectCompletedEvent>(result);
            }
        }
    }
}
