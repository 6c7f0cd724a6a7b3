using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using DCWpaSupplicantLib;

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
        private Dictionary<PhysicalAddress, DCP2PDevice> _peers = new Dictionary<PhysicalAddress, DCP2PDevice>();
        // Persistent groups keyed by peer device address.
        private Dictionary<PhysicalAddress, P2PProfile> _persistentGroups = new Dictionary<PhysicalAddress, P2PProfile>();
        private bool _started;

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
        }

        private void OnWpaTraceEvent(uint level, string msg)
        {
            NativeWifi.traceSrcSupplicant.TraceWpaMessage(level, msg);
        }

        #region Configuration
        internal void ApplyConfig(DCP2PConfig cfg)
        {
            string[] a = ToP2PConfigArguments(cfg);
            _supplicant.P2PConfig(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7]);
            _supplicant.P2PConfigOperation(cfg.go_intent, cfg.listen_channel, cfg.op_channel, cfg.listen_class, cfg.op_class);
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
            DCP2PDevice device = args.Device;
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

        public void CancelConnect()
        {
            _supplicant.P2PCancelConnecting();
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
