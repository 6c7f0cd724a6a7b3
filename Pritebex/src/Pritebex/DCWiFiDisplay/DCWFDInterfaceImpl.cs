using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using DCFDHelper;
using Pritebex.DCWlan;
using WLAN = Wlan.NativeMethods;

namespace Pritebex.DCWiFiDisplay
{
    internal class DCWFDInterfaceImpl : DCWFDInterface
    {
        private DCP2PVInterface _p2p;
        private DCWFDInfo _displayIEs = new DCWFDInfo();
        // The settings box's 5 GHz channel (SettingsBoxModel.Channel5G) and its global operating class.
        private const int Channel5G = 149;
        private const int OperClass5G = 124;

        internal DCWFDInterfaceImpl(DCP2PVInterface p2p)
        {
            _p2p = p2p;
        }

        public DCWFDInfo displayIEs
        {
            get { return _displayIEs; }
        }

        /// <summary>
        /// Pushes every local subelement to the supplicant, then has it rebuild the WFD IE.
        /// </summary>
        public bool UpdateDisplayIEs()
        {
            foreach (DCWFDInfoSubElement sub in _displayIEs.SubElements)
            {
                _p2p.supplicant.SetDisplayIEs(sub.SubElementId(), sub.ToByteArray());
            }
            return _p2p.supplicant.UpdateDisplayIEs() == 0;
        }

        /// <summary>
        /// The Wi-Fi Display sinks known to the system, as display devices by P2P device address:
        /// peers the supplicant has seen that advertise a sink role, and those Windows has paired.
        /// </summary>
        public List<DCRawDevice> GetDisplayDevices()
        {
            List<DCRawDevice> displays = new List<DCRawDevice>();
            foreach (DCP2PDevice peer in _p2p.GetPeers())
            {
                if (peer.DCWFDInfo != null && peer.DCWFDInfo.DCWFDDeviceInfoSub.type != DCDisplayType.Source)
                    displays.Add(DCDisplayDeviceImpl.CreateGroupMember(peer.Address, peer));
            }
            foreach (DCFDDevice paired in _p2p.owner.GetPnpDevices())
            {
                if (!displays.Any(d => d.Address.Equals(paired.mac)))
                    displays.Add(new DCDisplayDeviceImpl(paired.mac) { name = paired.name, friendlyName = paired.friendlyName });
            }
            return displays;
        }

        /// <summary>
        /// Connects a sink; one the supplicant has not seen is searched for first.
        /// </summary>
        public bool ConnectDisplay(DCRawDevice device)
        {
            DCP2PDevice peer = device as DCP2PDevice ?? _p2p.GetPeerInfo(device.Address);
            if (peer == null)
                _p2p.ConnectWhenFound(device.Address);
            else
                _p2p.Connect(new DCP2PConnectArgs(peer), true);
            return true;
        }

        public bool ConnectProximityDisplay(string name, PhysicalAddress mac)
        {
            // By MAC; by name when the MAC is unknown (the caller passes all zeros when it did not parse).
            DCP2PDevice peer = _p2p.GetPeerInfo(mac);
            if (peer == null && !string.IsNullOrEmpty(name))
                peer = _p2p.GetPeers().Find(p => p.Description == name);
            if (peer != null)
                return ConnectDisplay(peer);
            if (mac.GetAddressBytes().All(b => b == 0))
                return false;
            // A MAC the supplicant has not seen is searched for.
            _p2p.ConnectWhenFound(mac);
            return true;
        }

        public void CancelConnectDisplay()
        {
            _p2p.CancelConnect();
        }

        public void ResetWfdBand()
        {
            SetWFDGOBand(WFD_DISPLAY_OPERBAND.WFD_2G);
        }

        /// <summary>
        /// Whether the adapter has a 5 GHz PHY: 802.11a (OFDM) or 802.11ac (VHT).
        /// </summary>
        public unsafe bool IsSupport5GMode()
        {
            WLAN.WLAN_INTERFACE_CAPABILITY capability = WLAN.GetInterfaceCapability((IntPtr)NativeWifi.GetWlanHandle(), _p2p.owner.dcAdapterGuid);
            for (int i = 0; i < capability.dwNumberOfSupportedPhys; i++)
            {
                if (capability.dot11PhyTypes[i] == WLAN.dot11_phy_type_ofdm || capability.dot11PhyTypes[i] == WLAN.dot11_phy_type_vht)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the group owner's operating channel: 5 GHz on channel 149 with the supplicant's HT40
        /// mode, 2.4 GHz back on the configured channel. False when the adapter has no 5 GHz PHY
        /// (every Wi-Fi Direct adapter does 2.4 GHz, where discovery runs).
        /// </summary>
        public bool SetWFDGOBand(WFD_DISPLAY_OPERBAND band)
        {
            bool is5G = band == WFD_DISPLAY_OPERBAND.WFD_5G;
            if (is5G && !IsSupport5GMode())
                return false;
            DCP2PConfig cfg = _p2p.config;
            _p2p.supplicant.EnableHT40Mode(is5G);
            _p2p.supplicant.P2PConfigOperation(cfg.go_intent, cfg.listen_channel, is5G ? Channel5G : cfg.op_channel, cfg.listen_class, is5G ? OperClass5G : cfg.op_class);
            return true;
        }
    }
}
