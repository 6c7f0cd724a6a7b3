using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Threading;
using DCFDHelper;
using DCWpaSupplicantLib;
using Pritebex.DCWiFiDisplay;

namespace Pritebex.DCWlan
{
    /// <summary>
    /// The virtual WLAN interface of one adapter: its events, host profiles, P2P mode and display.
    /// </summary>
    public class DCWlanVInterface : IDisposable
    {
        private Guid _adapterGuid;
        // Dispatcher of the creating thread; null means events are raised on the calling thread.
        private Dispatcher _dispatcher;
        private Dictionary<string, DCHostProfile> _profiles;
        private string _profileStorePath;
        private DCP2PVInterface _p2p;
        private DCHostVInterfaceImpl _host;
        private DCWFDInterfaceImpl _wfd;
        private bool _disposed;
        // Plug-and-play arrivals of Wi-Fi Direct displays, while display mode is on.
        private DCFunctionDiscovery _fd;

        public event EventHandler<DCEventArgs> ProcessEvent;

        internal DCWlanVInterface(Guid adapterGuid)
        {
            _adapterGuid = adapterGuid;
            _dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            _profileStorePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Pritebex", "DCWlan", adapterGuid.ToString("N") + ".profiles");
            _profiles = LoadProfiles(_profileStorePath);
            NativeWifi.RegisterAdapterEvents(this);
        }

        public Guid dcAdapterGuid
        {
            get { return _adapterGuid; }
        }

        /// <summary>
        /// The current P2P group, or null when there is none.
        /// </summary>
        public DCHostVInterface hostInterface
        {
            get { return _host; }
        }

        internal DCHostVInterfaceImpl hostInterfaceImpl
        {
            get { return _host; }
            set { _host = value; }
        }

        internal DCP2PVInterface p2pInterface
        {
            get { return _p2p; }
        }

        /// <summary>
        /// Raises ProcessEvent with this interface as sender, on the creating thread's dispatcher
        /// when there is one.
        /// </summary>
        internal void RaiseDCEvent(DCEventType e, object desc)
        {
            if (e == DCEventType.DC_Event_Device_IP_Found && _host != null)
            {
                _host.UpdateNeighborAddress(desc as ConnectedIpAddress);
            }

            DCEventArgs args = new DCEventArgs(e, desc);
            Post(() => OnProcessEvent(args));
        }

        /// <summary>
        /// Runs the action on the creating thread's dispatcher (queued in order), or at once.
        /// </summary>
        internal void Post(Action action)
        {
            if (_dispatcher != null && !_dispatcher.CheckAccess())
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            else
                action();
        }

        /// <summary>
        /// Listens for Wi-Fi Direct devices arriving through plug and play. The group's WPS is the
        /// supplicant's, so Function Discovery runs without WCN.
        /// </summary>
        private void StartPnpDiscovery()
        {
            if (_fd != null)
                return;
            _fd = new DCFunctionDiscovery(_adapterGuid.ToString(), false);
            _fd.fdEventHandler += OnFunctionDiscoveryEvent;
            _fd.RegisterPNPEvent();
        }

        private void StopPnpDiscovery()
        {
            if (_fd == null)
                return;
            _fd.UnRegisterPNPEvent();
            _fd.fdEventHandler -= OnFunctionDiscoveryEvent;
            _fd = null;
        }

        /// <summary>
        /// The Wi-Fi Direct devices Windows has paired, while display mode is on.
        /// </summary>
        internal List<DCFDDevice> GetPnpDevices()
        {
            DCFunctionDiscovery fd = _fd;
            return fd != null ? fd.GetPNPDevices() : new List<DCFDDevice>();
        }

        private void OnFunctionDiscoveryEvent(object sender, DCFDEventArgs e)
        {
            if (e.type != DCFDEventType.EVENT_PNP_WFD_DEVICE_ADDED)
                return;
            DCFD_WFDDevice found = (DCFD_WFDDevice)e.event_obj;
            DCDeviceImpl device = new DCDeviceImpl(found.mac);
            device.name = found.name;
            device.friendlyName = found.friendlyName;
            RaiseDCEvent(DCEventType.DCE_PNP_DEVICE_ADDED, device);
        }

        private void OnProcessEvent(DCEventArgs args)
        {
            EventHandler<DCEventArgs> handler = ProcessEvent;
            if (handler != null)
                handler(this, args);
        }

        #region Host profiles
        public DCHostProfile GetFirstHostProfile()
        {
            lock (_profiles)
            {
                foreach (DCHostProfile p in _profiles.Values)
                    return p;
            }
            return null;
        }

        /// <summary>
        /// Stores a host profile under its profile name, replacing one of the same name.
        /// </summary>
        public void CreateProfile(DCProfile profile)
        {
            DCHostProfile host = profile as DCHostProfile;
            if (host == null)
                throw new DCException("Only host profiles can be stored.");
            lock (_profiles)
            {
                _profiles[host.profileName] = host;
                SaveProfiles();
            }
        }

        public void DeleteProfile(string profileName)
        {
            lock (_profiles)
            {
                if (!_profiles.Remove(profileName))
                    throw new DCException("Profile not found: " + profileName);
                SaveProfiles();
            }
        }

        private static Dictionary<string, DCHostProfile> LoadProfiles(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (FileStream fs = File.OpenRead(path))
                    {
                        return (Dictionary<string, DCHostProfile>)new BinaryFormatter().Deserialize(fs);
                    }
                }
            }
            catch (Exception e)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Warning, 0, "Host profiles not loaded: " + e.Message);
            }
            return new Dictionary<string, DCHostProfile>();
        }

        private void SaveProfiles()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_profileStorePath));
            using (FileStream fs = File.Create(_profileStorePath))
            {
                new BinaryFormatter().Serialize(fs, _profiles);
            }
        }
        #endregion

        /// <summary>
        /// Starts the supplicant's P2P mode with the given settings, or stops it.
        /// </summary>
        public DCP2PVInterface EnableP2PMode(bool enable, DCP2PConfig cfg)
        {
            if (!enable)
            {
                if (_p2p != null)
                {
                    _p2p.Stop();
                    _p2p = null;
                }
                return null;
            }
            if (_p2p == null)
            {
                _p2p = new DCP2PVInterface(this, new WpaAdapterClass(), new DCWpaCtlMsgClass());
            }
            _p2p.Start(cfg);
            return _p2p;
        }

        /// <summary>
        /// Turns Wi-Fi Display on the P2P interface on or off; null if P2P mode is not enabled.
        /// </summary>
        public DCWFDInterface EnableDisplay(bool enable)
        {
            if (_p2p == null)
                return null;
            _p2p.supplicant.EnableDisplay(enable);
            if (!enable)
            {
                _wfd = null;
                StopPnpDiscovery();
                DDSourceVInterface.ReleaseDisplayServer();
                return null;
            }
            if (_wfd == null)
                _wfd = new DCWFDInterfaceImpl(_p2p);
            DDSourceVInterface.CreateDisplayServer(_host);
            // The display server reports a sink's address with an empty interface GUID.
            NativeWifi.RegisterAdapterHostedNetworkEvents(this);
            StartPnpDiscovery();
            return _wfd;
        }

        internal bool IsDisposed
        {
            get { return _disposed; }
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            NativeWifi.UnRegisterAdapterEvents(this);
            StopPnpDiscovery();
            // The display server belongs to this interface's dispatcher and group.
            if (_wfd != null)
                EnableDisplay(false);
            if (_p2p != null)
            {
                _p2p.Stop();
                _p2p = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
