using System.Net.NetworkInformation;
using Pritebex.DCWlan;

namespace DirectConnect
{
    [DCStateRegistration(DCState.P2PConnectedScanning)]
    [DCStateRegistration(DCState.P2PScanning)]
    [DCStateRegistration(DCState.P2PHostedScanning)]
    public class DCP2PStopScanEvent : DCEventBase<Nil>
    {
        /// <summary>
        /// The scan is stopped, then the state returns to the one it was started from: connected,
        /// hosted, or otherwise enabled.
        /// </summary>
        public override void OnEnter(Nil payload)
        {
            var context = Context;
            var state = context.State;
            var scanningContext = context.GetStateContext<DCP2PScanningContext>();
            context.P2PVInterface.StopDiscovery();

            if (state == DCState.P2PConnectedScanning)
            {
                context.GoBack(DCState.P2PConnected);
            }
            else if (state == DCState.P2PHostedScanning)
            {
                context.GoBack(DCState.P2PHosted);
            }
            else
            {
                context.GoBack(DCState.P2PEnabled);
            }
        }

    }
}
