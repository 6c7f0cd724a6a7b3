using Pritebex.DCWlan;

namespace DirectConnect
{
    /// <summary>
    /// Outcome of a Wi-Fi Direct connect; payload of DCWizardConnectCompletedEvent.
    /// </summary>
    public class DCP2PConnectResult
    {
        public DCP2PConnectResult(DCP2PDevice remoteDevice, DCP2PConnectResultState resultState)
        {
            RemoteDevice = remoteDevice;
            ResultState = resultState;
        }

        public DCP2PDevice RemoteDevice { get; private set; }

        public DCP2PConnectResultState ResultState { get; private set; }
    }

    /// <summary>
    /// Outcome of a connect to a raw (Wi-Fi Display) device; payload of
    /// NewDCWizardConnectCompletedEvent.
    /// </summary>
    public class NewDCP2PConnectResult
    {
        public NewDCP2PConnectResult(DCRawDevice remoteDevice, DCP2PConnectResultState resultState)
        {
            RemoteDevice = remoteDevice;
            ResultState = resultState;
        }

        public NewDCP2PConnectResult(DCDevice remoteDevice, DCP2PConnectResultState resultState)
            : this((DCRawDevice)remoteDevice, resultState)
        {
        }

        public DCRawDevice RemoteDevice { get; private set; }

        public DCP2PConnectResultState ResultState { get; private set; }
    }

    /// <summary>
    /// Outcome of a display connect; argument of the "ConnectResultView" page.
    /// </summary>
    public class NewDCDisplayConnectResult
    {
        public NewDCDisplayConnectResult(DCRawDevice remoteDevice, DCDisplayConnectResultState resultState)
        {
            RemoteDevice = remoteDevice;
            ResultState = resultState;
        }

        public DCRawDevice RemoteDevice { get; private set; }

        public DCDisplayConnectResultState ResultState { get; private set; }
    }
}
