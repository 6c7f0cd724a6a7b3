using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using DCWpaSupplicantLib;
using Pritebex.DCWiFiDisplay;

namespace Pritebex.DCWlan
{
    /// <summary>
    /// The running P2P group (as owner or client) and its members.
    /// </summary>
    public interface DCHostVInterface
    {
        DCMode p2pMode { get; }
        P2PProfile p2pProfile { get; }
        ReadOnlyObservableCollection<DCDevice> neighbors { get; }
        void DisconnectNetwork();
        void StartWPSPushButtonMode();
        void StartWPSPinMode(string pin);
        string GetVirtualMacAddress();
        bool SaveDeviceNetworkInfo(DCDevice device);
    }

    internal class DCHostVInterfaceImpl : DCHostVInterface
    {
        private DCP2PVInterface _p2p;
        private P2PProfile _profile;
        // One collection instance for the life of the group; bound by the UI.
        private ObservableCollection<DCDevice> _neighbors = new ObservableCollection<DCDevice>();
        private ReadOnlyObservableCollection<DCDevice> _readOnlyNeighbors;
        internal string interfaceName;

        internal DCHostVInterfaceImpl(DCP2PVInterface p2p, P2PProfile profile, string groupInterface)
        {
            _p2p = p2p;
            _profile = profile;
            interfaceName = groupInterface;
            _readOnlyNeighbors = new ReadOnlyObservableCollection<DCDevice>(_neighbors);
            // The display server is created on the UI thread by EnableDisplay; the group only gives it its host.
            DDSourceVInterface.SetHost(this);
        }

        public DCMode p2pMode
        {
            get { return _profile == null ? DCMode.None : (_profile.goMode ? DCMode.P2P_GO : DCMode.P2P_CLIENT); }
        }

        public P2PProfile p2pProfile
        {
            get { return _profile; }
        }

        public ReadOnlyObservableCollection<DCDevice> neighbors
        {
            get { return _readOnlyNeighbors; }
        }

        internal void AddNeighbor(DCDevice device)
        {
            _neighbors.Add(device);
        }

        internal void RemoveNeighbor(PhysicalAddress mac)
        {
            DCDevice device = _neighbors.FirstOrDefault(d => mac.Equals(d.macAddress));
            if (device != null)
                _neighbors.Remove(device);
        }

        /// <summary>
        /// Empties the collection when the group ends; the instance stays the same.
        /// </summary>
        internal void ClearNeighbors()
        {
            _neighbors.Clear();
        }

        /// <summary>
        /// Gives the member with this MAC address its IP address.
        /// </summary>
        internal void UpdateNeighborAddress(ConnectedIpAddress found)
        {
            if (found == null || found._mac == null)
                return;
            foreach (DCDevice device in _neighbors)
            {
                DCDeviceImpl impl = device as DCDeviceImpl;
                if (impl != null && found._mac.Equals(impl.macAddress))
                    impl.ipAddress = found._ip;
            }
        }

        public void DisconnectNetwork()
        {
            _p2p.supplicant.Disconnect();
        }

        public void StartWPSPushButtonMode()
        {
            _p2p.supplicant.StartWPSPushButtonControl(null);
        }

        /// <summary>
        /// An empty PIN lets the supplicant generate one.
        /// </summary>
        public void StartWPSPinMode(string pin)
        {
            _p2p.supplicant.StartWPSPinMethod(null, pin);
        }

        /// <summary>
        /// MAC of the group interface as hex digits without separators, upper case.
        /// </summary>
        public string GetVirtualMacAddress()
        {
            NetworkInterface nic = GetNicInfo();
            return nic != null ? nic.GetPhysicalAddress().ToString() : "";
        }

        public bool SaveDeviceNetworkInfo(DCDevice device)
        {
            if (device == null || _profile == null)
                return false;
            PhysicalAddress peer = device.Address;
            _p2p.SavePersistentGroup(peer, _profile);
            _p2p.supplicant.P2PConfigPersistedGroup(_profile.ssid, _profile.psk ?? _profile.passphrase, _profile.goMode, peer.GetAddressBytes());
            return true;
        }

        /// <summary>
        /// The OS network interface of the group: by group interface name, else the adapter's.
        /// </summary>
        internal NetworkInterface GetNicInfo()
        {
            string adapterId = _p2p.owner.dcAdapterGuid.ToString("B");
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            return nics.FirstOrDefault(n => interfaceName != null && (n.Name == interfaceName || n.Id == interfaceName))
                ?? nics.FirstOrDefault(n => string.Equals(n.Id, adapterId, StringComparison.OrdinalIgnoreCase));
        }
    }
}
