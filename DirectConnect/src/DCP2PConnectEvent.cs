using Pritebex.DCWlan;

namespace DirectConnect
{
    /// <summary>
    /// Connects to a peer as a new group (the hosted path is DCP2PAddDeviceEvent). A null PIN
    /// means push button, an empty one a random PIN.
    /// </summary>
    [DCStateRegistration(DCState.P2PEnabled)]
    [DCStateRegistration(DCState.P2PScanning)]
    public sealed class DCP2PConnectEvent : DCEventBase<DCP2PConnectArgs>
    {
        private const uint MAX_CONNECT_TIME = 120;

        public override void OnEnter(DCP2PConnectArgs args)
        {
            IDCContext context = this.Context;
            context.StopScanning();

            string pin = context.P2PVInterface.Connect(args);

            DCP2PConnectingContext connectingContext = new DCP2PConnectingContext(args.Device, pin, context, MAX_CONNECT_TIME);
            context.GoTo(DCState.P2PConnecting, connectingContext);
            context.FireWizardEvent<DCWizardConnectStartedEvent>();
        }
    }
}
