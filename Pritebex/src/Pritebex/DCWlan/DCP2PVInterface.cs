using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using DCWpaSupplicantLib;
using Pritebex.DCWiFiDisplay;

namespace Pritebex.DCWlan
{
    /// <summary>
    /// Wi-Fi Direct control of one interface through the supplicant: discovery, connection,
    /// invitations and persistent groups.
    /// </summary>
    public class DCP2PVInterface
    {
        public enum P2PConnectionResult
        {
            Success = 0,
            P2P_WPS_CONNECT_SUCCESS = Success,
            P2P_GO_NEGOTIATION_FAILED,
            P2P_GROUP_FORMATION_FAILED,
            P2P_WPS_CONNECT_FAILED,
            P2P_CONNECT_TIMEOUT
        }

        public enum P2PInvitationResult
        {
            P2P_INVITATION_LINK_ESTABLISHED = 0,
            P2P_INVITATION_LINK_FAILED,
            P2P_INVITATION_SENT,
            P2P_INVITATION_RESP_FAIL
        }

        /// <summary>
        /// Service protocol types; the values are the TLV protocol bytes.
        /// </summary>
        public enum P2PServiceType
        {
            Service_DnsSD = 1,
            Service_Upnp = 2
        }

        private DCWlanVInterface _owner;
        private IWpaAdapter _supplicant;
        private _IDCWpaCtlMsgEvents_Event _messages;
        // The settings last applied (P2PConfig, P2PConfigOperation).
        private DCP2PConfig _config;
        private Dictionary<PhysicalAddress, DCP2PDevice> _peers = new Dictionary<PhysicalAddress, DCP2PDevice>();
        // Persistent groups keyed by peer device address.
        private Dictionary<PhysicalAddress, P2PProfile> _persistentGroups = new Dictionary<PhysicalAddress, P2PProfile>();
        private bool _started;
        // The connect under way: its peer, whether ConnectDisplay started it (its outcome is then
        // reported as a reconnect), and the failure a WPS-FAIL before the group failure names.
        private object _connectLock = new object();
        private PhysicalAddress _connectPeer;
        private bool _displayConnect;
        private P2PConnectionResult _connectFailure;
        // A display connect to a peer the supplicant has not seen: it is searched for first.
        private bool _connectSearching;

        /// <summary>
        /// Seconds a display connect searches for a sink the supplicant has not seen.
        /// </summary>
        internal const uint DisplaySearchTime = 30;

        internal DCP2PVInterface(DCWlanVInterface owner, IWpaAdapter supplicant, _IDCWpaCtlMsgEvents_Event messages)
        {
            _owner = owner;
            _supplicant = supplicant;
            _messages = messages;
            _messages.WpaCtlEvent += OnWpaCtlEvent;
            _messages.WpaTraceEvent += OnWpaTraceEvent;
        }

        internal IWpaAdapter supplicant
        {
            get { return _supplicant; }
        }

        internal DCWlanVInterface owner
        {
            get { return _owner; }
        }

        internal DCP2PConfig config
        {
            get { return _config; }
        }

        internal void Start(DCP2PConfig cfg)
        {
            if (!_started)
            {
                _supplicant.Start(tag_wpa_trace_level.MSG_INFO);
                _started = true;
            }
            ApplyConfig(cfg);
        }

        internal void Stop()
        {
            _messages.WpaCtlEvent -= OnWpaCtlEvent;
            _messages.WpaTraceEvent -= OnWpaTraceEvent;
            if (_started)
            {
                _started = false;
                _supplicant.Stop();
            }
        }

        /// <summary>
        /// Control messages from the supplicant.
        /// </summary>
        private void OnWpaCtlEvent(uint level, string msg)
        {
            NativeWifi.traceSrcSupplicant.TraceWpaMessage(level, msg);
            // Handled on the thread of the interface's dispatcher, as COM events reach their STA.
            _owner.Post(() => OnControlMessage(msg));
        }

        private static readonly Regex ValuePattern = new Regex(@"(\w+)=(""[^""]*""|'[^']*'|\S+)");

        /// <summary>
        /// Turns one wpa_supplicant control message into the peer table, the group and DCEventType
        /// events. Events without a payload carry the message text.
        /// </summary>
        internal void OnControlMessage(string msg)
        {
            if (!_started)
                return;
            string[] words = msg.Split(' ');
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match m in ValuePattern.Matches(msg))
                fields[m.Groups[1].Value] = m.Groups[2].Value.Trim('"', '\'');
            DCHostVInterfaceImpl host = _owner.hostInterfaceImpl;
            switch (words[0])
            {
                case "P2P-DEVICE-FOUND":
                    {
                        PhysicalAddress addr = ToAddress(words[1]);
                        GetPeers();
                        DCP2PDevice device = GetPeerInfo(addr);
                        if (device == null)
                        {
                            device = new DCP2PDevice(addr, fields["name"], DCP2PDevice.DecodeDeviceType(fields["pri_dev_type"]), Convert.ToUInt16(fields["config_methods"], 16));
                            lock (_peers) _peers[addr] = device;
                        }
                        _owner.RaiseDCEvent(DCEventType.DCE_P2P_DEVICE_DISCOVERED, device);
                        if (EndSearch(addr))
                        {
                            StopDiscovery();
                            Connect(new DCP2PConnectArgs(device), true);
                        }
                        break;
                    }
                case "P2P-FIND-STOPPED":
                    {
                        if (EndSearch(null))
                            ConnectFailed(P2PConnectionResult.P2P_CONNECT_TIMEOUT, msg);
                        break;
                    }
                case "P2P-DEVICE-LOST":
                    lock (_peers) _peers.Remove(ToAddress(fields["p2p_dev_addr"]));
                    break;
                case "P2P-GO-NEG-REQUEST":
                    _owner.RaiseDCEvent(DCEventType.DCE_P2P_CONNECTION_REQUEST,
                        new DCP2PConnectionRequest(ToAddress(words[1]), (DCP2PDevicePasswordType)int.Parse(fields["dev_passwd_id"])));
                    break;
                case "P2P-PROV-DISC-PBC-REQ":
                case "P2P-PROV-DISC-SHOW-PIN":
                case "P2P-PROV-DISC-ENTER-PIN":
                    {
                        // A peer asking to join the group we own, or to connect.
                        DCP2PDevicePasswordType type = words[0] == "P2P-PROV-DISC-PBC-REQ" ? DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_PBC
                            : words[0] == "P2P-PROV-DISC-SHOW-PIN" ? DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_DISPLAY
                            : DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_KEYPAD;
                        bool owner = host != null && host.p2pMode == DCMode.P2P_GO;
                        _owner.RaiseDCEvent(owner ? DCEventType.DCE_P2P_INVITATION_RECEIVED : DCEventType.DCE_P2P_CONNECTION_REQUEST,
                            new DCP2PConnectionRequest(ToAddress(words[1]), type));
                        break;
                    }
                case "P2P-INVITATION-RECEIVED":
                    {
                        PhysicalAddress sa = ToAddress(fields["sa"]);
                        GetPeers();
                        DCP2PDevice peer = GetPeerInfo(sa);
                        DCP2PConnectionRequest request = new DCP2PConnectionRequest(sa,
                            peer == null || peer.configMethodSupportPBC ? DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_PBC : DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_DEFAULT);
                        if (fields.ContainsKey("persistent"))
                        {
                            _owner.RaiseDCEvent(DCEventType.DCE_P2P_PERSISTED_GROUP_INVITATION_RESULT, request);
                        }
                        else
                        {
                            // A group owner invites us into its running group: a connect that joins it.
                            _owner.RaiseDCEvent(DCEventType.DCE_P2P_CONNECTION_REQUEST, request);
                        }
                        break;
                    }
                case "P2P-INVITATION-RESULT":
                    _owner.RaiseDCEvent(DCEventType.DCE_P2P_INVITATION_RESULT_NEW,
                        fields["status"] == "0" ? P2PInvitationResult.P2P_INVITATION_LINK_ESTABLISHED : P2PInvitationResult.P2P_INVITATION_LINK_FAILED);
                    break;
                case "P2P-GO-NEG-SUCCESS":
                    if (!IsDisplayConnect(null))
                        _owner.RaiseDCEvent(DCEventType.DCE_P2P_CONNECT_SUCCESS, msg);
                    break;
                case "WPS-FAIL":
                    lock (_connectLock) _connectFailure = P2PConnectionResult.P2P_WPS_CONNECT_FAILED;
                    break;
                case "P2P-GO-NEG-FAILURE":
                case "P2P-GROUP-FORMATION-FAILURE":
                    ConnectFailed(words[0] == "P2P-GO-NEG-FAILURE" ? P2PConnectionResult.P2P_GO_NEGOTIATION_FAILED : P2PConnectionResult.P2P_GROUP_FORMATION_FAILED, msg);
                    break;
                case "P2P-GROUP-STARTED":
                    GroupStarted(words, fields, msg);
                    break;
                case "P2P-GROUP-REMOVED":
                    _owner.hostInterfaceImpl = null;
                    if (host != null)
                        host.ClearNeighbors();
                    _owner.RaiseDCEvent(DCEventType.DCE_P2P_GROUP_REMOVED, msg);
                    break;
                case "AP-STA-CONNECTED":
                    if (host != null)
                        StationJoined(host, ToAddress(words[1]), ToAddress(fields["p2p_dev_addr"]), msg);
                    break;
                case "AP-STA-DISCONNECTED":
                    if (host != null)
                    {
                        host.RemoveNeighbor(ToAddress(fields["p2p_dev_addr"]));
                        // DirectConnect takes this event as the station having left.
                        _owner.RaiseDCEvent(DCEventType.DCE_HOST_STATION_MAC_JOINED, words[1]);
                    }
                    break;
            }
        }

        private void GroupStarted(string[] words, Dictionary<string, string> fields, string msg)
        {
            P2PProfile profile = new P2PProfile(fields["ssid"], words[2] == "GO");
            profile.interfaceName = words[1];
            profile.freq = int.Parse(fields["freq"]);
            if (fields.ContainsKey("passphrase"))
                profile.passphrase = fields["passphrase"];
            if (fields.ContainsKey("psk"))
                profile.psk = fields["psk"];
            profile.goDeviceAddress = ToAddress(fields["go_dev_addr"]);
            profile.persistent = msg.EndsWith("[PERSISTENT]");
            DCHostVInterfaceImpl host = new DCHostVInterfaceImpl(this, profile, profile.interfaceName);
            _owner.hostInterfaceImpl = host;
            if (!profile.goMode)
            {
                // As a client our one neighbour is the group owner.
                DCP2PDevice go = GetPeerInfo(profile.goDeviceAddress);
                host.AddNeighbor(DCDisplayDeviceImpl.CreateGroupMember(profile.goDeviceAddress, go));
                if (profile.persistent)
                    SavePersistentGroup(profile.goDeviceAddress, profile);
            }
            if (IsDisplayConnect(null))
            {
                // A display connect succeeds once the sink is in the group.
                if (!profile.goMode)
                    ConnectDone(DCEventType.DCE_P2P_RECONNNECT_SUCCESS, msg);
                return;
            }
            ClearConnect();
            _owner.RaiseDCEvent(DCEventType.DCE_P2P_GROUP_STARTED, profile);
        }

        private void StationJoined(DCHostVInterfaceImpl host, PhysicalAddress iface, PhysicalAddress device, string msg)
        {
            host.AddNeighbor(DCDisplayDeviceImpl.CreateGroupMember(device, GetPeerInfo(device)));
            if (host.p2pProfile.persistent)
                SavePersistentGroup(device, host.p2pProfile);
            if (IsDisplayConnect(device))
                ConnectDone(DCEventType.DCE_P2P_RECONNNECT_SUCCESS, msg);
            _owner.RaiseDCEvent(DCEventType.DCE_HOST_STATION_MAC_AUTHORIZED, iface.ToString());
        }

        private void ConnectFailed(P2PConnectionResult result, string msg)
        {
            lock (_connectLock)
            {
                // Only a connect under way is reported, once: a cancelled one already was.
                if (_connectPeer == null)
                    return;
                if (_connectFailure != P2PConnectionResult.Success)
                    result = _connectFailure;
            }
            if (IsDisplayConnect(null))
                ConnectDone(DCEventType.DCE_P2P_RECONNNECT_FAILED, msg);
            else
                ConnectDone(DCEventType.DCE_P2P_CONNECT_FAILED, result);
        }

        private void ConnectDone(DCEventType e, object desc)
        {
            ClearConnect();
            _owner.RaiseDCEvent(e, desc);
        }

        private void ClearConnect()
        {
            lock (_connectLock)
            {
                _connectPeer = null;
                _displayConnect = false;
                _connectFailure = P2PConnectionResult.Success;
                _connectSearching = false;
            }
        }

        /// <summary>
        /// Ends the search of a display connect, if one runs (for this peer, unless null).
        /// </summary>
        private bool EndSearch(PhysicalAddress found)
        {
            lock (_connectLock)
            {
                if (!_connectSearching || (found != null && !found.Equals(_connectPeer)))
                    return false;
                _connectSearching = false;
                return true;
            }
        }

        /// <summary>
        /// Whether a display connect is under way (to this peer, unless null).
        /// </summary>
        private bool IsDisplayConnect(PhysicalAddress peer)
        {
            lock (_connectLock)
            {
                return _displayConnect && (peer == null || peer.Equals(_connectPeer));
            }
        }

        /// <summary>
        /// A control message's "aa:bb:cc:dd:ee:ff" address.
        /// </summary>
        internal static PhysicalAddress ToAddress(string text)
        {
            return PhysicalAddress.Parse(text.ToUpperInvariant().Replace(':', '-'));
        }

        private void OnWpaTraceEvent(uint level, string msg)
        {
            NativeWifi.traceSrcSupplicant.TraceWpaMessage(level, msg);
        }

        #region Configuration
        internal void ApplyConfig(DCP2PConfig cfg)
        {
            string[] args = ToP2PConfigArguments(cfg);
            _supplicant.P2PConfig(args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7]);
            _supplicant.P2PConfigOperation(cfg.go_intent, cfg.listen_channel, cfg.op_channel, cfg.listen_class, cfg.op_class);
            _config = cfg;
        }

        /// <summary>
        /// The arguments of IWpaAdapter.P2PConfig: device name, device type, manufacturer, model,
        /// model number, serial number, SSID postfix and config methods.
        /// </summary>
        internal static string[] ToP2PConfigArguments(DCP2PConfig cfg)
        {
            string devType = cfg.type is DCDeviceType
                ? DCP2PDevice.EncodeDeviceType((DCDeviceType)cfg.type)
                : (cfg.type != null ? cfg.type.ToString() : DCP2PDevice.EncodeDeviceType(DCDeviceType.DC_Notebook));
            return new string[] {
                cfg.devName ?? "",
                devType,
                cfg.manufacturer ?? "",
                cfg.model ?? "",
                cfg.modelNum ?? "",
                cfg.SerialNum ?? "",
                cfg.ssidPostfix ?? "",
                ToConfigMethods(cfg.wps_method)
            };
        }

        /// <summary>
        /// The supplicant's config_methods value for a WPS method.
        /// </summary>
        internal static string ToConfigMethods(WPSMethod method)
        {
            switch (method)
            {
                case WPSMethod.PushButton: return "virtual_push_button";
                case WPSMethod.DisplayPin: return "display";
                case WPSMethod.KeypadPin: return "keypad";
                default: return "virtual_push_button display keypad";
            }
        }

        public bool P2PConfigUpdate(DCP2PConfig cfg)
        {
            try
            {
                ApplyConfig(cfg);
                return true;
            }
            catch (Exception e)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, "P2PConfigUpdate: " + e.Message);
                return false;
            }
        }
        #endregion

        #region Discovery and peers
        public void StartDiscovery(uint timeout)
        {
            _supplicant.P2PDiscover(timeout, tag_p2p_discovery_type.DC_P2P_FIND_START_WITH_FULL);
        }

        public void StopDiscovery()
        {
            _supplicant.P2PStopDiscover();
        }

        /// <summary>
        /// Reloads the peer table from the supplicant and returns it.
        /// </summary>
        public List<DCP2PDevice> GetPeers()
        {
            tag_p2p_device[] list = _supplicant.get_p2pPeerList(true);
            lock (_peers)
            {
                _peers.Clear();
                if (list != null)
                {
                    foreach (tag_p2p_device record in list)
                    {
                        DCP2PDevice device = new DCP2PDevice(record);
                        _peers[device.Address] = device;
                    }
                }
                return new List<DCP2PDevice>(_peers.Values);
            }
        }

        public DCP2PDevice GetPeerInfo(PhysicalAddress address)
        {
            if (address == null)
                return null;
            DCP2PDevice device;
            lock (_peers)
            {
                if (_peers.TryGetValue(address, out device))
                    return device;
            }
            foreach (DCP2PDevice peer in GetPeers())
            {
                if (peer.Address.Equals(address))
                    return peer;
            }
            return null;
        }
        #endregion

        #region Connection
        /// <summary>
        /// Connects to a peer: a null PIN uses push button, an empty PIN lets the supplicant
        /// generate one that we display, any other PIN is the one the peer displays. Returns the
        /// PIN in use (null for push button).
        /// </summary>
        public string Connect(DCP2PConnectArgs args)
        {
            return Connect(args, false);
        }

        /// <summary>
        /// A display connect (DCWFDInterface.ConnectDisplay) reports DCE_P2P_RECONNNECT_SUCCESS or
        /// _FAILED; any other reports DCE_P2P_GROUP_STARTED or DCE_P2P_CONNECT_FAILED.
        /// </summary>
        internal string Connect(DCP2PConnectArgs args, bool display)
        {
            DCP2PDevice device = args.Device;
            lock (_connectLock)
            {
                _connectPeer = device.Address;
                _displayConnect = display;
                _connectFailure = P2PConnectionResult.Success;
                _connectSearching = false;
            }
            tag_p2p_wps_method method;
            if (args.Pin == null)
                method = tag_p2p_wps_method.DC_WPS_PBC;
            else if (args.Pin.Length == 0)
                method = tag_p2p_wps_method.DC_WPS_PIN_DISPLAY;
            else
                method = tag_p2p_wps_method.DC_WPS_PIN_KEYPAD;
            bool join = device.goState == tag_p2p_go_state.DC_REMOTE_GO;
            string newPin;
            _supplicant.P2PConnectPeer(device.Address.GetAddressBytes(), args.Pin, method, join, false, out newPin);
            return method == tag_p2p_wps_method.DC_WPS_PBC ? null : (string.IsNullOrEmpty(args.Pin) ? newPin : args.Pin);
        }

        /// <summary>
        /// A display connect to a peer the supplicant has not seen: the supplicant searches for it
        /// for DisplaySearchTime seconds, and the connect starts once it is found.
        /// </summary>
        internal void ConnectWhenFound(PhysicalAddress address)
        {
            lock (_connectLock)
            {
                _connectPeer = address;
                _displayConnect = true;
                _connectFailure = P2PConnectionResult.Success;
                _connectSearching = true;
            }
            StartDiscovery(DisplaySearchTime);
        }

        /// <summary>
        /// Cancels the connect under way and reports its end as its failure.
        /// </summary>
        public void CancelConnect()
        {
            if (EndSearch(null))
                StopDiscovery();
            _supplicant.P2PCancelConnecting();
            ConnectFailed(P2PConnectionResult.P2P_GROUP_FORMATION_FAILED, "cancelled");
        }

        /// <summary>
        /// Invites a peer into the group we run.
        /// </summary>
        public void InvitePeer(DCP2PDevice device)
        {
            DCHostVInterfaceImpl host = _owner.hostInterfaceImpl;
            string groupInterface = host != null ? host.interfaceName : null;
            _supplicant.P2PInvite(groupInterface, device.Address.GetAddressBytes(), null);
        }
        #endregion

        #region Persistent groups
        internal void SavePersistentGroup(PhysicalAddress peer, P2PProfile profile)
        {
            lock (_persistentGroups)
            {
                _persistentGroups[peer] = profile;
            }
        }

        private P2PProfile FindPersistentGroup(PhysicalAddress peer)
        {
            P2PProfile profile;
            lock (_persistentGroups)
            {
                _persistentGroups.TryGetValue(peer, out profile);
            }
            return profile;
        }

        /// <summary>
        /// The saved group name for this peer, or an empty string.
        /// </summary>
        public string IsReconnectable(DCP2PDevice device)
        {
            P2PProfile profile = device != null ? FindPersistentGroup(device.Address) : null;
            return profile != null ? profile.ssid : "";
        }

        public bool RemoveReconnectable(DCRawDevice device)
        {
            if (device == null)
                return false;
            P2PProfile profile = FindPersistentGroup(device.Address);
            if (profile == null)
                return false;
            // Without credentials the supplicant forgets the group.
            _supplicant.P2PConfigPersistedGroup(profile.ssid, "", profile.goMode, device.Address.GetAddressBytes());
            lock (_persistentGroups)
            {
                return _persistentGroups.Remove(device.Address);
            }
        }

        /// <summary>
        /// Restarts the persistent group saved for this peer. The profile has an empty SSID when
        /// nothing is saved.
        /// </summary>
        public P2PProfile Reconnect(DCP2PDevice device)
        {
            P2PProfile profile = FindPersistentGroup(device.Address);
            if (profile == null)
                return new P2PProfile("", false);
            if (profile.goMode)
                _supplicant.P2PStartPersitedGroup(profile.ssid, profile.freq);
            else
                _supplicant.P2PInivtePersistedGroup(profile.ssid, device.Address.GetAddressBytes());
            return profile;
        }

        /// <summary>
        /// Starts a saved persistent group, once the peer has taken the invitation to it.
        /// </summary>
        public void StartPersistedGroup(P2PProfile profile)
        {
            // The supplicant may have started it already when the invitation went through.
            string ssid;
            byte[] goDevAddr;
            _supplicant.P2PGetGOState(out ssid, out goDevAddr);
            if (ssid == profile.ssid)
                return;
            _supplicant.P2PStartPersitedGroup(profile.ssid, profile.freq);
        }

        /// <summary>
        /// Accepts a peer's invitation to the persistent group saved for it.
        /// </summary>
        public void AcceptReconnect(DCP2PDevice device)
        {
            P2PProfile profile = FindPersistentGroup(device.Address);
            if (profile == null)
                return;
            _supplicant.P2PConfigPersistedGroup(profile.ssid, profile.psk ?? profile.passphrase, profile.goMode, device.Address.GetAddressBytes());
            _supplicant.P2PStartPersitedGroup(profile.ssid, profile.freq);
        }
        #endregion
    }
}
