/*
 * Forwards each peer found in any of the three scanning states to the current scanning context.
 * When the state context is of another type or the device is null, the event does nothing.
 */
using Pritebex.DCWlan;

namespace DirectConnect
{
    /// <summary>
    /// Hands a peer found while scanning to the scanning context.
    /// </summary>
    [DCStateRegistration(DCState.P2PScanning)]
    [DCStateRegistration(DCState.P2PConnectedScanning)]
    [DCStateRegistration(DCState.P2PHostedScanning)]
    public sealed class DCP2PDeviceDiscoveredEvent : DCEventBase<DCP2PDevice>
    {
        public override void OnEnter(DCP2PDevice device)
        {
            DCP2PScanningContext scanningContext = this.Context.StateContext as DCP2PScanningContext;
            if (scanningContext != null && device != null)
            {
                scanningContext.OnDeviceDiscovered(device);
            }
        }
    }
}
