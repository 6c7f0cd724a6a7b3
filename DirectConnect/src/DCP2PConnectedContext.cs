/*
 * Serves as the state context for a live P2P connection. It wraps a host virtual interface and
 * exposes that interface's network name and neighbor collection. It raises DevicesChanged when a
 * device leaves or authenticates. After OnExit drops the interface, NetworkName returns an empty
 * string, and Devices and GetDevice return null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Pritebex.DCWlan;

namespace DirectConnect
{
    public class DCP2PConnectedContext : IDCStateContext
    {
        private DCHostVInterface _hostVInterface;

        public event EventHandler DevicesChanged;
        public DCP2PConnectedContext(DCHostVInterface hostVInterface)
        {
            if (hostVInterface == null)
            {
                throw new ArgumentNullException("hostVInterface");
            }
            _hostVInterface = hostVInterface;
        }

        public string NetworkName
        {
            get
            {
                string name = string.Empty;
                // The SSID is reported only while the interface is group owner or group client;
                // otherwise the name stays empty.
                if (_hostVInterface != null && _hostVInterface.p2pProfile != null)
                {
                    if (_hostVInterface.p2pMode == DCMode.P2PGroupOwner ||
                        _hostVInterface.p2pMode == DCMode.P2PGroupClient)
                    {
                        name = _hostVInterface.p2pProfile.ssid;
                    }
                }

                return name;
            }
        }

        public ReadOnlyObservableCollection<DCDevice> Devices
        {
            get { return _hostVInterface != null ? _hostVInterface.neighbors : null; }
        }

        public DCDevice GetDevice(System.Net.NetworkInformation.PhysicalAddress address)
        {
            var devices = Devices;
            if (devices == null)
            {
                return null;
            }

            // Returns the first neighbor whose physical address equals the argument, or null when
            // none matches.
            var list = devices.Where(d => d.Address.Equals(address));
            return list.FirstOrDefault();
        }

        /// <summary>
        /// Both notifications raise the same event, and subscribers are not told which device
        /// changed.
        /// </summary>
        internal void OnDeviceLeft(string deviceAddress)
        {
            RaiseDevicesChanged();
        }

        internal void OnDeviceAuthenticated(string deviceAddress)
        {
            RaiseDevicesChanged();
        }

        internal void RaiseDevicesChanged()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // instance, even if a handler unsubscribes in between.
            var handler = DevicesChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        public void OnExit()
        {
            _hostVInterface = null;
        }

    }
}
