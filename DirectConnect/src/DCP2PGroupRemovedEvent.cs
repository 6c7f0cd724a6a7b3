/*
 * Reacts to removal of a P2P group. It moves to the joining state; unless the state is then
 * enabled, it stops scanning and moves to enabled. Finally it disconnects the host interface's
 * network, when there is a host interface.
 */
using Pritebex.DCWlan;

namespace DirectConnect
{
    [DCStateRegistration(DCState.P2PHosted)]
    [DCStateRegistration(DCState.P2PHostedConnecting)]
    [DCStateRegistration(DCState.P2PConnectedScanning)]
    [DCStateRegistration(DCState.P2PHostedScanning)]
    [DCStateRegistration(DCState.P2PConnected)]
    [DCStateRegistration(DCState.P2PJoining)]
    public sealed class DCP2PGroupRemovedEvent : DCEventBase<Nil>
    {
        public override void OnEnter(Nil payload)
        {
            var context = Context;
            var state = context.State;

            switch (state)
            {
                case DCState.P2PConnecting:
                case DCState.P2PJoining:
                    break;
            }

            context.GoTo(DCState.P2PJoining);

            // The state is read again after GoTo, so the result of the move to joining decides
            // whether the scan stop and the move to enabled happen.
            if (context.State != DCState.P2PEnabled)
            {
                context.StopScanning();
                context.GoTo(DCState.P2PEnabled);
            }

            DCHostVInterface inf = context.WlanVInterface.hostInterface;
            // The host interface can be absent, in which case there is nothing to disconnect.
            if (inf != null)
            {
                inf.DisconnectNetwork();
            }
        }
    }
}
