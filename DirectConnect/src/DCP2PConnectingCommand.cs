/*
 * Command that fires DCP2PConnectingEvent with the stored MAC address on the context taken from
 * the service locator; a null or empty address makes Execute do nothing.
 */
using Pritebex.Toolkit;

namespace DirectConnect
{
    internal sealed class DCP2PConnectingCommand : IAppCommand
    {
        private string _macAddress = string.Empty;

        public DCP2PConnectingCommand(string macAddress)
        {
            _macAddress = macAddress;
        }

        public void Execute()
        {
            if (_macAddress != string.Empty && _macAddress != null)
            {
                IDCContext context = ServiceLocator.GetInstance<IDCContext>();

                context.FireEvent<DCP2PConnectingEvent>(_macAddress);
            }
        }
    }
}
