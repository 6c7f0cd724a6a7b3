/*
 * Starts a Wi-Fi Display connection to a sink given as a MAC address string. OnEnter first checks
 * that the context is scanning or ready to scan and that the sink is not already a connected
 * device. It then looks the sink up among the WFD display devices, moves the state machine to
 * P2PConnecting with a new connecting context and shows the connecting view. The ConnectDisplay
 * call itself runs on a new thread.
 */
using Pritebex.DCWlan;
using Pritebex.Toolkit;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace DirectConnect
{
    [DCStateRegistration(DCState.P2PHosted)]
    [DCStateRegistration(DCState.P2PScanning)]
    [DCStateRegistration(DCState.P2PConnected)]
    [DCStateRegistration(DCState.P2PConnectedScanning)]
    [DCStateRegistration(DCState.P2PEnabled)]
    [DCStateRegistration(DCState.P2PHostedScanning)]
    public sealed class DCP2PConnectingEvent : DCEventBase<string>
    {
        /// <summary>
        /// Timeout handed to NewDCP2PConnectingContext; that class decides its unit.
        /// </summary>
        private const uint MAX_CONNECT_TIME = 120;
        public override void OnEnter(string macAddress)
        {
            if (CanStartDisplay(macAddress))
            {
                StartDisplay(macAddress);
            }
        }

        /// <summary>
        /// Returns false outside the scanning and scan-ready states. When a connected context
        /// exists, the sink must not already be among its devices; without one the connection may
        /// go ahead.
        /// </summary>
        private bool CanStartDisplay(string macAddr)
        {
            IDCContext context = ServiceLocator.GetInstance<IDCContext>();          
            if (context.GetIsScanning() || context.GetCanStartScanning())
            {
                DCP2PConnectedContext connectedContext = context.GetP2PConnectedContext();
                if (null != connectedContext)
                {
                    // Colon-separated input such as "aa:bb:cc:dd:ee:ff" becomes
                    // "AA-BB-CC-DD-EE-FF", the form PhysicalAddress.Parse accepts.
                    PhysicalAddress mac = PhysicalAddress.Parse(macAddr.ToUpper().Replace(':', '-'));
                    DCDevice device = connectedContext.GetDevice(mac);
                    return device == null;
                }
                return true;
            }
            return false;
        }

        private void StartDisplay(string macAddress)
        {
            if (macAddress == string.Empty)
            {
                return;
            }
            var sinkMac = PhysicalAddress.Parse(macAddress.ToUpper().Replace(':', '-'));
            if (sinkMac == null)
            {
                return;
            }

            if (Context == null)
            {
                return;
            }
            Context.FireWizardEvent<DCWizardDisplayEnabledEvent>();
            var devices = Context.WFDInterface.GetDisplayDevices();
            // Matches on the byte value of the physical address; an unknown sink ends the method
            // before any state change.
            var devs = devices.Where(d => d.Address.Equals(sinkMac));
            var dev = devs.FirstOrDefault();
            if (dev == null)
                return;
            IWizardService wizardService = ServiceLocator.GetInstance<IWizardService>();
            var deviceInfo = new HistoryDevice
            {
                DeviceName = dev.Description,
                DeviceType = dev.Category,
                MacAddress = PhysicalAddressFormatter.ToFriendlyString(dev.Address),
                P2PMacAddress = PhysicalAddressFormatter.ToFriendlyString(dev.Address)
            };
           
            IDCContext context = ServiceLocator.GetInstance<IDCContext>();
            if (dev != null)
            {
                context.FireWizardEvent<DCWizardDisplayEnabledEvent>();
                var stateContext = new NewDCP2PConnectingContext(dev, context ,MAX_CONNECT_TIME);
                // The state is set before WizardConnect and the connect thread run, so
                // GetNewP2PConnectingContext already returns this context while they work.
                context.GoTo(DCState.P2PConnecting, stateContext);
                context.WizardConnect(dev, true);
                
                wizardService.GoTo("ConnectingView", deviceInfo);
            }

            // ConnectDisplay runs on its own thread, so OnEnter returns without waiting for the
            // display connection.
            ParameterizedThreadStart threadStart = new ParameterizedThreadStart(ConnectDisplay);
            Thread thread = new Thread(threadStart);
            thread.Start(dev);
        }

        void ConnectDisplay(object parameter)
        {
              var dev = parameter as DCRawDevice;
              if (dev != null)
              {
                  Context.WFDInterface.ConnectDisplay(dev);
              }
        }
    }
}
