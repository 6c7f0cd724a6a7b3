/*
 * Extension methods on IDCContext that read the current DCState and the WLAN, P2P and WFD virtual
 * interfaces to answer state questions and fetch the typed state context. They also turn user or
 * peer connection actions into events fired on the context. The connect helpers fire an add-device
 * event when this side already hosts the P2P group and a connect event otherwise.
 * GetSourceIPAddress scans the machine's network interfaces and uses ResolveIPAddress to pick the
 * local IPv4 address to use toward a device.
 */
using Pritebex.DCWlan;
using Pritebex.DCWiFiDisplay;
using Pritebex.Toolkit;
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace DirectConnect
{
    public static class DCContextExtensions
    {

        /// <summary>
        /// P2P counts as enabled in every state except P2PDisabled, including the connecting,
        /// scanning and inviting states.
        /// </summary>
        public static bool GetIsP2PEnabled(this IDCContext context)
        {
            return context.State != DCState.P2PDisabled;
        }

        /// <summary>
        /// True only when a host interface exists and it runs as group owner; a missing host
        /// interface gives false rather than an exception.
        /// </summary>
        public static bool GetIsP2PHosted(this IDCContext context)
        {
            return context.WlanVInterface.hostInterface != null && context.WlanVInterface.hostInterface.p2pMode == DCMode.P2P_GO;
        }

        /// <summary>
        /// Reads the host interface's mode with no null checks, so the WLAN virtual interface and
        /// its host interface must be present when this is called.
        /// </summary>
        public static bool GetIsP2PClient(this IDCContext context)
        {
            return context.WlanVInterface.hostInterface.p2pMode == DCMode.P2P_CLIENT;
        }

        /// <summary>
        /// Casts the single state context object held by the context to T, so an
        /// InvalidCastException follows when the current state stored a different type; callers
        /// pair T with the state, as GetP2PConnectedContext does.
        /// </summary>
        public static T GetStateContext<T>(this IDCContext context)
        {
            return (T)context.StateContext;
        }

        /// <summary>
        /// Returns an empty string when either the WLAN virtual interface or its host interface is
        /// absent; GetSourceIPAddress treats that empty value as "no P2P interface to match".
        /// </summary>
        public static string GetP2PMacAddress(this IDCContext context)
        {
            if (context.WlanVInterface == null)
                return string.Empty;
            var hostInterface = context.WlanVInterface.hostInterface;
            if (hostInterface != null)
            {
                return hostInterface.GetVirtualMacAddress();
            }
            return string.Empty;
        }

        /// <summary>
        /// Missing push-button support only logs a warning; the connect event is still fired, with
        /// device-only arguments that carry no PIN.
        /// </summary>
        public static void QuickConnect(this IDCContext dc, DCP2PDevice device)
        {
            if (!device.configMethodSupportPBC)
            {
                Logging.Warn("DCManager.QuickConnect: Quick connect method is not supported.");
            }

            DCP2PConnectArgs args = new DCP2PConnectArgs(device);

            dc.FireEvent<DCP2PConnectEvent>(args);
        }

        public static void ConnectUsingRandomPin(this IDCContext dc, DCP2PDevice device)
        {
            if (!device.configMethodSupportEnterPin)
            {
                Logging.Warn("DCManager.ConnectUsingRandomPin: Connect enter pin method is not supported.");
            }

            // An empty PIN marks the random PIN case, unlike ConnectUsingPin, which passes the
            // caller's PIN.
            DCP2PConnectArgs args = new DCP2PConnectArgs(device, string.Empty);
            // When this side already owns a group, the peer is added to it through the add-device
            // event; otherwise a new connection is started with the connect event.
            if (dc.GetIsP2PHosted())
            {
                dc.FireEvent<DCP2PAddDeviceEvent>(args);
            }
            else
            {
                dc.FireEvent<DCP2PConnectEvent>(args);
            }
        }

        /// <summary>
        /// Same dispatch as ConnectUsingRandomPin but with a PIN from the caller; a null or empty
        /// PIN throws ArgumentException before any warning or event.
        /// </summary>
        public static void ConnectUsingPin(this IDCContext dc, DCP2PDevice device, string pin)
        {
            if (string.IsNullOrEmpty(pin))
            {
                throw new ArgumentException("The PIN is invalid.");
            }

            if (!device.configMethodSupportDisplayPin)
            {
                Logging.Warn("DCManager.ConnectUsingPin: Connect diplay pin method is not supported.");
            }

            DCP2PConnectArgs args = new DCP2PConnectArgs(device, pin);
            if (dc.GetIsP2PHosted())
            {
                dc.FireEvent<DCP2PAddDeviceEvent>(args);
            }
            else
            {
                dc.FireEvent<DCP2PConnectEvent>(args);
            }
        }

        /// <summary>
        /// Delegates to the host interface and reports false without saving when the WLAN virtual
        /// interface or its host interface is absent.
        /// </summary>
        public static bool SaveDeviceNetworkInfo(this IDCContext context, DCDevice device)
        {
            if (context.WlanVInterface == null)
                return false;
            var hostInterface = context.WlanVInterface.hostInterface;
            if (hostInterface == null)
                return false;
            return hostInterface.SaveDeviceNetworkInfo(device);
        }

        /// <summary>
        /// The P2P interface answers with a stored connection key for the device; any non-empty key
        /// means a reconnect can be attempted, and a missing P2P interface means false.
        /// </summary>
        public static bool IsReconnectable(this IDCContext context, DCP2PDevice device)
        {
            if (context.P2PVInterface == null)
                return false;
            var connectionKey = context.P2PVInterface.IsReconnectable(device);
            return !string.IsNullOrEmpty(connectionKey);
        }

        /// <summary>
        /// Returns false without any change when there is no P2P virtual interface; otherwise
        /// returns the interface's own result.
        /// </summary>
        public static bool RemoveReconnectable(this IDCContext context, DCRawDevice device)
        {
            if (context.P2PVInterface == null)
                return false;
            return context.P2PVInterface.RemoveReconnectable(device);
        }

        /// <summary>
        /// Picks the local IPv4 address to use for reaching deviceIp, in this order of preference:
        /// the interface whose physical address string equals the P2P MAC, then the first interface
        /// with an IPv4 address in the device's subnet, then the last Ethernet or gigabit Ethernet
        /// interface seen, then the loopback interface. A loopback device address is answered with
        /// loopback directly.
        /// </summary>
        public static IPAddress GetSourceIPAddress(this IDCContext context, IPAddress deviceIp)
        {
            if (deviceIp.Equals(IPAddress.Parse("127.0.0.1")))
            {
                return IPAddress.Parse("127.0.0.1");
            }

            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            NetworkInterface p2pInterface = null;
            NetworkInterface loopbackInterface = null;
            NetworkInterface ethernetInterface = null;
            IPAddress subnetAddress = IPAddress.None;
            var p2pMacAddr = context.GetP2PMacAddress();
            Dns.GetHostAddresses(Dns.GetHostName());
            // The else-if chain puts each interface into at most one of the three slots, and a
            // later Ethernet or loopback interface replaces an earlier one.
            foreach (var n in interfaces)
            {
                // This is an exact string match against PhysicalAddress.ToString(), which has no
                // separators; an empty P2P MAC never matches.
                if (n.GetPhysicalAddress().ToString() == p2pMacAddr && !string.IsNullOrEmpty(p2pMacAddr))
                {
                    p2pInterface = n;
                }
                else if (n.NetworkInterfaceType == NetworkInterfaceType.Ethernet || n.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet)
                {
                    ethernetInterface = n;
                }
                else if (n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    loopbackInterface = n;
                }

                // Every interface takes part in the subnet search, the P2P one included, but once
                // subnetAddress holds an address, later interfaces are no longer checked.
                if (subnetAddress.Equals(IPAddress.None))
                {
                    subnetAddress = ResolveIPAddress(n, deviceIp);
                }
            }

            if (p2pInterface != null)
            {
                // Passing IPAddress.None makes ResolveIPAddress return the interface's first IPv4
                // address without any subnet check; an interface with no IPv4 address yields
                // IPAddress.None.
                return ResolveIPAddress(p2pInterface, IPAddress.None);
            }

            // ResolveIPAddress hands back the IPAddress.None instance itself when nothing matches,
            // so this reference comparison tells a match from no match.
            if (subnetAddress != IPAddress.None)
            {
                return subnetAddress;
            }

            if (ethernetInterface != null)
            {
                return ResolveIPAddress(ethernetInterface, IPAddress.None);
            }

            // If no loopback interface exists, loopbackInterface is null when it reaches
            // ResolveIPAddress.
            return ResolveIPAddress(loopbackInterface, IPAddress.None);
        }

        /// <summary>
        /// Get a proper IP address if the interface is not only associated with the device.
        /// Assume that all the ip addresses are 24 bits mask.
        /// </summary>
        /// <param name="n">Network interface.</param>
        /// <param name="refIpAddress">Reference IP address.</param>
        /// <returns>The matching IPv4 address, or IPAddress.None.</returns>
        private static IPAddress ResolveIPAddress(NetworkInterface n, IPAddress refIpAddress)
        {
            Logging.Info(n.Description);
            var unicastIpAddrs = n.GetIPProperties().UnicastAddresses;

            // Only the first IPv4 unicast address of the interface is examined, because every path
            // after the address family check returns.
            foreach (var ipAddr in unicastIpAddrs)
            {
                if (ipAddr.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    continue;
                }

                if (ipAddr.IPv4Mask != null)
                {
                    Logging.Info(ipAddr.IPv4Mask.ToString());
                }
                if (ipAddr.Address != null)
                {
                    Logging.Info(ipAddr.Address.ToString());
                }
                // Reference equality with the IPAddress.None instance selects the no-check mode
                // that GetSourceIPAddress uses for its fallbacks.
                if (refIpAddress == IPAddress.None)
                {
                    return ipAddr.Address;

                }

                // A missing mask makes the whole interface count as not matching.
                if (ipAddr.Address == null
                    || ipAddr.IPv4Mask == null
                    || refIpAddress == null)
                {
                    return IPAddress.None;
                }
                //network address compare
                     
                var ipAddrBytes = ipAddr.Address.GetAddressBytes();
                var maskBytes = ipAddr.IPv4Mask.GetAddressBytes();
                var refIpBytes = refIpAddress.GetAddressBytes();
                if (ipAddrBytes.Length < 4 || maskBytes.Length < 4 || refIpBytes.Length < 4)
                {
                    return IPAddress.None;
                }

                //make sure that all bytes are same
                for (int i = 0; i < 4; i++)
                {
                    ipAddrBytes[i] = (byte)(ipAddrBytes[i] & maskBytes[i]);
                    refIpBytes[i] = (byte)(refIpBytes[i] & maskBytes[i]);
                    if (ipAddrBytes[i] != refIpBytes[i])
                    {
                        return IPAddress.None;
                    }
                }
                return ipAddr.Address;
            }
            return IPAddress.None;
        }

        /// <summary>
        /// Returns false when the context has no WFD interface; otherwise applies info through
        /// DCWFDInterfaceExtensions.Configure and reports true.
        /// </summary>
        public static bool ConfigureDisplayWFDInfo(this IDCContext dc, DCDisplayWFDDeviceInfo info)
        {
            var wfdInf = dc.WFDInterface;
            if (wfdInf != null)
            {
                wfdInf.Configure(info);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Disconnect is allowed only in the settled connected or hosted states and their scanning
        /// variants, not while hosted-connecting or inviting, which GetIsConnected does count.
        /// </summary>
        public static bool GetCanDisconnect(this IDCContext context)
        {
            return context.State == DCState.P2PConnected || context.State == DCState.P2PConnectedScanning ||
                context.State == DCState.P2PHosted || context.State == DCState.P2PHostedScanning;
        }

        /// <summary>
        /// Turns an incoming peer request into an event. Returns false when there is no P2P
        /// interface or the requesting address is not a known peer; otherwise it dispatches and
        /// returns true.
        /// </summary>
        public static bool ProcessConnectionRequest(this IDCContext dc, DCP2PConnectionRequestArgs arg)
        {
            var p2pVInf = dc.P2PVInterface;
            if (p2pVInf != null)
            {
                DCP2PConnectionRequest req = arg.Request;
                DCP2PConnectionRequestType reqType = arg.RequestType;
                DCP2PDevice device = p2pVInf.GetPeerInfo(req.deviceAddr);
                if (device == null)
                    return false;

                switch (reqType)
                {
                    // An invitation to a persisted group is accepted as a reconnect whatever its
                    // password type.
                    case DCP2PConnectionRequestType.P2PInvitePersistedGroup:
                        {
                            dc.FireEvent<DCP2PAcceptReconnectEvent>(device);
                        }
                        break;
                    default:
                        {
                            // Push-button requests need no PIN, so they go straight to the connect
                            // event for a P2PConnect request and to the add-device event for any
                            // other request type.
                            if (req.connMethod == DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_PBC)
                            {
                                DCP2PConnectArgs connectArgs = new DCP2PConnectArgs(device);
                                if (reqType == DCP2PConnectionRequestType.P2PConnect)
                                {
                                    dc.FireEvent<DCP2PConnectEvent>(connectArgs);
                                }
                                else
                                {
                                    dc.FireEvent<DCP2PAddDeviceEvent>(connectArgs);
                                }
                            }
                            else if (req.connMethod == DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_DISPLAY
                                || req.connMethod == DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_KEYPAD
                                || req.connMethod == DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_USER
                                || req.connMethod == DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_REGISTRAR)
                            {
                                // Display, keypad, user and registrar password types all need a
                                // PIN, so the wizard asks for one; any other type opens the
                                // connect setup wizard.
                                dc.FireWizardEvent<DCWizardConnectEnterPinEvent>(device);
                            }
                            else
                            {
                                dc.FireWizardEvent<DCWizardConnectSetupEvent>(device);
                            }
                        }
                        break;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// In P2PConnected and P2PHosted the state context is the connected context itself. In the
        /// nested states (scanning while connected or hosted, hosted connecting, inviting) it is a
        /// stack whose top entry must be the connected context. Any other state yields null.
        /// </summary>
        public static DCP2PConnectedContext GetP2PConnectedContext(this IDCContext context)
        {
            DCP2PConnectedContext connectedContext = null;
            switch (context.State)
            {
                case DCState.P2PConnected:
                case DCState.P2PHosted:
                    connectedContext = context.GetStateContext<DCP2PConnectedContext>();
                    break;

                case DCState.P2PConnectedScanning:
                case DCState.P2PHostedConnecting:
                case DCState.P2PHostedScanning:
                case DCState.P2PInviting:
                    IDCStackedStateContext stackedContext = context.GetStateContext<IDCStackedStateContext>();
                    connectedContext = (DCP2PConnectedContext)stackedContext.Peek();
                    break;
            }

            return connectedContext;
        }

        public static bool GetIsConnected(this IDCContext context)
        {
            return context.State == DCState.P2PConnected || context.State == DCState.P2PConnectedScanning ||
                context.State == DCState.P2PHosted || context.State == DCState.P2PHostedConnecting ||
                context.State == DCState.P2PHostedScanning || context.State == DCState.P2PInviting; 
        }

        /// <summary>
        /// Returns true only when the context was in one of the three scanning states and the
        /// stop-scan event was fired; in any other state nothing happens.
        /// </summary>
        public static bool StopScanning(this IDCContext context)
        {
            if (context.State == DCState.P2PScanning ||
                context.State == DCState.P2PConnectedScanning ||
                context.State == DCState.P2PHostedScanning)
            {
                context.FireEvent<DCP2PStopScanEvent>();
                return true;
            }
            return false;
        }

        public static bool GetIsConnecting(this IDCContext context)
        {
            return context.State == DCState.P2PConnecting
                || context.State == DCState.P2PJoining 
                || context.State == DCState.P2PHostedConnecting
                || context.State == DCState.P2PReinvoking;
        }

        /// <summary>
        /// This and GetNewP2PConnectingContext accept the same four states but cast to different
        /// types. DCP2PConnectingEvent stores a NewDCP2PConnectingContext for P2PConnecting, while
        /// DCP2PReconnectEvent stores a DCP2PConnectingContext for P2PReinvoking, so the getter
        /// must match the type stored.
        /// </summary>
        public static DCP2PConnectingContext GetP2PConnectingContext(this IDCContext context)
        {
            if (context.GetIsConnecting())
            {
                return context.GetStateContext<DCP2PConnectingContext>();
            }
            return null;
        }

        public static NewDCP2PConnectingContext GetNewP2PConnectingContext(this IDCContext context)
        {
            if (context.GetIsConnecting())
            {
                return context.GetStateContext<NewDCP2PConnectingContext>();
            }
            return null;
        }
        /// <summary>
        /// Scanning can begin only from the idle enabled state or a settled connected or hosted
        /// state.
        /// </summary>
        public static bool GetCanStartScanning(this IDCContext context)
        {
            return context.State == DCState.P2PEnabled || context.State == DCState.P2PConnected || context.State == DCState.P2PHosted;
        }

        public static bool GetIsScanning(this IDCContext context)
        {
            return context.State == DCState.P2PScanning || context.State == DCState.P2PConnectedScanning || context.State == DCState.P2PHostedScanning;
        }
    }
}
