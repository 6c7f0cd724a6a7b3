using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using DCFDHelper;
using Pritebex.DCWlan;

namespace Pritebex.DCWiFiDisplay
{
    internal class DCWFDInterfaceImpl : DCWFDInterface
    {
        private DCP2PVInterface _p2p;
        private DCWFDInfo _displayIEs = new DCWFDInfo();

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
            if (peer == null && mac.GetAddressBytes().Any(b => b != 0))
                return ConnectDisplay(new DCDisplayDeviceImpl(mac));
            return peer != null && ConnectDisplay(peer);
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
        /// The supplicant offers no band-capability query, so 5 GHz is not reported.
        /// </summary>
        public bool IsSupport5GMode()
        {
            return false;
        }

        /// <summary>
        /// 5 GHz operation uses the supplicant's HT40 mode.
        /// </summary>
        public bool SetWFDGOBand(WFD_DISPLAY_OPERBAND band)
        {
            _p2p.supplicant.EnableHT40Mode(band == WFD_DISPLAY_OPERBAND.WFD_5G);
            return true;
        }
    }
}
