/*
 * Keeps a list of display device proxies in step with the devices of the current P2P connected
 * context. It also drives those proxies when Windows session or display settings change. Each
 * DCContext status change fetches the connected context; a new context takes over the
 * DevicesChanged subscription and the list is compared again by MAC address. A proxy is created
 * for each new display device and dropped when its device is gone, and each add, remove or ignore
 * is reported through DevicesChanged. Every proxy gets the single shared _displayConfiguration;
 * its source part is set at construction and its WFD part is rebuilt on the wizard's
 * display-enabled and discovery-starting events.
 */
namespace DirectConnect
{
    using Pritebex.DCWiFiDisplay;
    using Pritebex.DCWlan;
    using Pritebex.Toolkit;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Runtime.Remoting.Contexts;
    using System.Windows.Threading;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Display manager, it accept the commands from UI and interact with display device.
    /// </summary>
    public class DCDisplayManager : IDCDisplayContext
    {
        #region Fields
        /// <summary>
        /// Read-only view over _devices, created once in the constructor, so callers see every add
        /// and remove made to _devices.
        /// </summary>
        private readonly ReadOnlyObservableCollection<IDCDisplayDeviceProxy> _readonlyDevices;

        /// <summary>
        /// Connected context being watched; change it only through the ConnectedContext property so
        /// the DevicesChanged subscription moves with it.
        /// </summary>
        private DCP2PConnectedContext _connectedContext;
        /// <summary>
        /// Holds the DevicesChanged handlers; RaiseDevicesChanged enumerates them from here instead
        /// of from an ordinary event delegate.
        /// </summary>
        private WeakDelegateManager _delegateManager = new WeakDelegateManager();

        private DCDisplayDeviceProxyCollection _devices = new DCDisplayDeviceProxyCollection();

        /// <summary>
        /// One configuration object, handed to every proxy that AddDevice creates.
        /// </summary>
        private DCDisplayConfiguration _displayConfiguration = new DCDisplayConfiguration();

        /// <summary>
        /// Set on session lock: true only if every proxy was streaming at that moment, and also
        /// true when there are no proxies. Read on unlock to decide whether streams restart.
        /// </summary>
        private bool _isNeedPlay = true;

        /// <summary>
        /// Debounce timer for display-setting changes; SystemEvents_DisplaySettingsChanged restarts
        /// it and its Tick stops it.
        /// </summary>
        private DispatcherTimer _displaySettingTimer = new DispatcherTimer();
        #endregion


        #region Constructor
        public DCDisplayManager()
        {
            IDCContext context = ServiceLocator.GetInstance<IDCContext>();
            context.StatusChanged += DCContext_StatusChanged;

            // Both wizard events rebuild the WFD device info and push it to the context, so it is
            // fresh for display enabling and for discovery.
            context.SubscribeWizardEvent<DCWizardDisplayEnabledEvent>(OnWizardConfigureWFDInfo);
            context.SubscribeWizardEvent<DCWizardDiscoveryStartingEvent>(OnWizardConfigureWFDInfo);
            context.SubscribeWizardEvent<DCWizardDisconnectingEvent>(OnWizardDisconnecting);

            _readonlyDevices = new ReadOnlyObservableCollection<IDCDisplayDeviceProxy>(_devices);

            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            _displaySettingTimer.Tick += DisplaySettingTimer_Tick;

            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;

            IDisplayCapabilitiesAssessor assessor = ServiceLocator.GetInstance<IDisplayCapabilitiesAssessor>();
            // The source configuration is assessed only here, at construction, unlike the WFD
            // info, which is rebuilt on wizard events.
            _displayConfiguration.SourceConfiguration = assessor.BuildSourceConfiguration();
        }

        /// <summary>
        /// On lock, stops every stream and remembers whether all were playing; on unlock, restarts
        /// all only in that case. On console disconnect, stops every device; on console connect,
        /// fires DCP2PGroupRemovedEvent. Any other reason is ignored. Example: one proxy at
        /// StreamStared and one at SessionStarted; lock stops both and leaves _isNeedPlay false, so
        /// unlock starts neither.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock)
            {
                Logging.Info("SessionSwitchReason.SessionLock ");
                // Reset on each lock so that a false left by an earlier lock does not carry over.
                _isNeedPlay = true;
                foreach(IDCDisplayDeviceProxy device in _devices)
                {
                    if(device.State != DCDisplayDeviceState.StreamStared)
                    {
                        _isNeedPlay = false;
                    }
                    // Each proxy is stopped whether or not it was streaming.
                    device.StopStream();
                }
            }
             else if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                Logging.Info("SessionSwitchReason.SessionUnlock ");
                foreach(IDCDisplayDeviceProxy device in _devices)
                {
                    // All or nothing: a single proxy that was not streaming at lock time keeps
                    // every proxy stopped on unlock.
                    if(_isNeedPlay)
                    {
                        device.StartStream();
                    }
                }
            }
            else if (e.Reason == SessionSwitchReason.ConsoleDisconnect)
            {
                Logging.Info("SessionSwitchReason.ConsoleDisconnect ");
                foreach(IDCDisplayDeviceProxy device in _devices)
                {
                    // Uses StopAsync with 3000 as its argument, not the StopAndWait that StopAll
                    // uses.
                    device.StopAsync(3000);
                }
            }
            else if (e.Reason == SessionSwitchReason.ConsoleConnect)
            {
                Logging.Info("SessionSwitchReason.ConsoleConnect ");
                IDCContext context = ServiceLocator.GetInstance<IDCContext>();

                context.FireEvent<DCP2PGroupRemovedEvent>();
            }
        }

        /// <summary>
        /// Builds the WFD device info and stores it in the shared configuration, so proxies built
        /// with it see the same object. It then pushes the info to the sending IDCContext; the
        /// sender must be that context or the cast throws. Returns true.
        /// </summary>
        private bool OnWizardConfigureWFDInfo(object sender, object args)
        {
            IDCContext context = (IDCContext)sender;

            IDisplayCapabilitiesAssessor assessor = ServiceLocator.GetInstance<IDisplayCapabilitiesAssessor>();
            DCDisplayWFDDeviceInfo wfdDeviceInfo = assessor.BuildWFDDeviceInfo();

            _displayConfiguration.DisplayWFDDeviceInfo = wfdDeviceInfo;

            context.ConfigureDisplayWFDInfo(wfdDeviceInfo);

            return true;
        }

        private bool OnWizardDisconnecting(object sender, object args)
        {
            // When wizard is disconnecting, we must tell manager stop all device. But there is no inverted operation.
            StopAll();
                        // StopAll has returned here, so every proxy has been through StopAndWait.
                        Logging.Info("StopAll ended");
            return true;
        }

        #endregion


        #region IDCDisplayContext Implementation

        public ReadOnlyObservableCollection<IDCDisplayDeviceProxy> Devices
        {
            get { return _readonlyDevices; }
        }

        /// <summary>
        /// Finds the proxy whose MAC equals the device's macAddress; the first match wins, and null
        /// means none matched.
        /// </summary>
        public IDCDisplayDeviceProxy GetDisplayProxy(DCDevice device)
        {            
            var query = from d in _devices
                        where d.MacAddress.Equals(device.macAddress)
                        select d;

            return query.FirstOrDefault();
        }

        public IDCDisplayDeviceProxy GetDisplayProxy(PhysicalAddress address)
        {
            var query = from d in _devices
                        where d.MacAddress.Equals(address)
                        select d;

            return query.FirstOrDefault();
        }

        /// <summary>
        /// Matches on P2PMacAddress instead of MacAddress, for callers that know a device only by
        /// its P2P address.
        /// </summary>
        public IDCDisplayDeviceProxy GetDisplayProxy(DCP2PDevice device)
        {
            var query = from d in _devices
                        where d.P2PMacAddress.Equals(device.p2pDeviceAddress)
                        select d;

            return query.FirstOrDefault();
        }

        /// <summary>
        /// Stops proxies one after another, each through StopAndWait with 3000 as its limit, so the
        /// total time grows with the number of devices. It loops over a ToArray snapshot, so
        /// changes to _devices during the stops cannot break the loop.
        /// </summary>
        public void StopAll()
        {
                        Logging.Info("_devices StopAll() start");
            foreach (IDCDisplayDeviceProxy device in _devices.ToArray())
            {
                device.StopAndWait(3000);
                                Logging.Info("_devices StopAndWait end");
            }
                        Logging.Info("_devices _isStopped = false");
        }

        public event DCDisplayContextDeviceChangedEventHandler DevicesChanged
        {
            add { _delegateManager.Add(value); }
            remove { _delegateManager.Remove(value); }
        }

        /// <summary>
        /// Builds new event args for each handler and calls the handlers on the current thread, in
        /// the order _delegateManager yields them.
        /// </summary>
        private void RaiseDevicesChanged(PhysicalAddress deviceMacAddress, DCDisplayContextDeviceChangedAction action)
        {
            foreach (DCDisplayContextDeviceChangedEventHandler handler in _delegateManager.Enumerate<DCDisplayContextDeviceChangedEventHandler>())
            {
                handler(this, new DCDisplayContextDeviceChangedEventArgs(deviceMacAddress, action));
            }
        }

        #endregion

        #region System.Windows.SystemEvents.Display Event Handlers

        /// <summary>
        /// Runs once per burst of display changes: it resets every proxy's capture rectangle, then
        /// stops itself so it does not repeat.
        /// </summary>
        private void DisplaySettingTimer_Tick(object sender, EventArgs e)
        {
            Logging.Info("[extend]timer happened");
            foreach(IDCDisplayDeviceProxy device in _devices)
            {
                device.ResetCaptureRect();
            }
            _displaySettingTimer.Stop();
        }

        /// <summary>
        /// Restarting the timer on each change debounces the changes. Changes at 0 s, 1 s and 2 s
        /// give one reset at about 5 s, three seconds after the last.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            Logging.Info("[extend]SystemEvents_DisplaySettingsChanged");
            _displaySettingTimer.Stop();
            _displaySettingTimer.Interval = new TimeSpan(0, 0, 3);
            _displaySettingTimer.Start();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Every status change reads the connected context again; the setter ignores the same
        /// instance, so only a real swap compares the list again.
        /// </summary>
        private void DCContext_StatusChanged(object sender, DCStatusChangedEventArgs e)
        {
            IDCContext context = (IDCContext)sender;

            ConnectedContext = context.GetP2PConnectedContext();
        }

        /// <summary>
        /// The setter unhooks DevicesChanged from the old context before hooking the new one, so
        /// only the current context triggers UpdateDevices. Setting null removes every proxy.
        /// </summary>
        private DCP2PConnectedContext ConnectedContext
        {
            get { return _connectedContext; }
            set
            {
                if (this._connectedContext != value)
                {
                    if (_connectedContext != null)
                    {
                        _connectedContext.DevicesChanged -= ConnectedContext_DevicesChanged;
                    }

                    _connectedContext = value;

                    if (_connectedContext != null)
                    {
                        _connectedContext.DevicesChanged += ConnectedContext_DevicesChanged;
                    }

                    UpdateDevices();
                }
            }
        }

        private void ConnectedContext_DevicesChanged(object sender, EventArgs e)
        {
            UpdateDevices();
        }

        /// <summary>
        /// Brings _devices in line with the connected context by MAC address. With no context,
        /// every proxy is removed. Otherwise, proxies with no matching device are removed and
        /// devices with no proxy are added. Example: proxies A and B with context devices B and C
        /// remove A and add C.
        /// </summary>
        private void UpdateDevices()
        {
            ReadOnlyObservableCollection<DCDevice> devices = ConnectedContext != null ? ConnectedContext.Devices : null;

            if (devices == null)
            {
                // ClearAll it.
                while (_devices.Count > 0)
                {
                    // RemoveDevice takes out _devices[0] each time, so the loop ends when the list
                    // is empty.
                    RemoveDevice(_devices[0]);
                }
            }
            else
            {
                // Copy of the context's devices; each device matched by a proxy is struck off,
                // leaving only the devices to add.
                List<DCDevice> addDevices = new List<DCDevice>(devices);
                List<IDCDisplayDeviceProxy> removeDevices = new List<IDCDisplayDeviceProxy>();

                foreach (var d in _devices)
                {
                    var device = addDevices.FirstOrDefault(ad => d.MacAddress.Equals(ad.macAddress));

                    if (device == null)
                    {
                        removeDevices.Add(d);
                    }
                    else
                    {
                        addDevices.Remove(device);
                    }
                }

                // Removal waits until here because changing _devices while enumerating it throws
                // InvalidOperationException.
                foreach (var device in removeDevices)
                {
                    RemoveDevice(device);
                }

                foreach (var device in addDevices)
                {
                    AddDevice(device);
                }
            }
        }

        /// <summary>
        /// Wraps a display device in a proxy, links a coupled sink and reports Add. Any other
        /// device gets no proxy and is reported as Ignore, so it stays unmatched and is reported
        /// again on every UpdateDevices.
        /// </summary>
        private void AddDevice(DCDevice device)
        {
            DCDisplayDevice displayDevice = device as DCDisplayDevice;

            if (displayDevice != null)
            {
                DCDisplayDeviceProxy proxy = new DCDisplayDeviceProxy(displayDevice, _displayConfiguration);
                _devices.Add(proxy);

                bool prim = false;
                // Pairing works in either arrival order. With the map A,B, adding A after B sets
                // A's SecondaryDevice to B, and adding B after A also sets A's SecondaryDevice to
                // B. If the partner has no proxy yet, nothing is linked now.
                PhysicalAddress coupledAddress = GetCoupledSinkMacAddress(device.Address, out prim);
                if (!coupledAddress.Equals(PhysicalAddress.None))
                {
                    IDCDisplayDeviceProxy secDevice = GetDisplayProxy(coupledAddress);
                    if (secDevice != null)
                    {
                        if (prim /* current device is primary */)
                        {
                            proxy.SecondaryDevice = secDevice;
                        }
                        else /* current device is secondary sink. */
                        {
                            secDevice.SecondaryDevice = proxy;
                        }
                    }
                }

                RaiseDevicesChanged(proxy.MacAddress, DCDisplayContextDeviceChangedAction.Add);

                Logging.Info("DCDisplayManager: The display device {0} added", proxy.DeviceName);
            }
            else
            {
                RaiseDevicesChanged(device.Address, DCDisplayContextDeviceChangedAction.Ignore);
                Logging.Info("DCDisplayManager: The device {0} is not a display device " +
                    "and ignored it.", device.name);
            }
        }

        /// <summary>
        /// Takes the proxy out of _devices, clears it, and reports Remove with its MAC.
        /// </summary>
        private void RemoveDevice(IDCDisplayDeviceProxy device)
        {
            _devices.Remove(device);

            device.Clear();

            RaiseDevicesChanged(device.MacAddress, DCDisplayContextDeviceChangedAction.Remove);

            Logging.Info("DCDisplayManager: The display device {0} removed.", device.DeviceName);
        }

        /// <summary>
        /// Reads the DirectDisplayCoupledSinkMap setting as two comma-separated MACs. If mac is the
        /// first, prim is true and the second is returned; if mac is the second, prim is false and
        /// the first is returned. A missing setting, a count other than two, an unmatched mac or a
        /// parse failure (logged as a warning) yields PhysicalAddress.None with prim false.
        /// </summary>
        private PhysicalAddress GetCoupledSinkMacAddress(PhysicalAddress mac, out bool prim)
        {
            string pairMap = Settings.Get<string>("DirectDisplayCoupledSinkMap", null);

            if (string.IsNullOrEmpty(pairMap))
            {
                prim = false;
                return PhysicalAddress.None;
            }

            try
            {
                string[] pairs = pairMap.Split(',');

                if (pairs.Length == 2)
                {
                    pairs[0] = pairs[0].Trim();
                    pairs[1] = pairs[1].Trim();

                    PhysicalAddress pairA = PhysicalAddress.Parse(pairs[0]);
                    PhysicalAddress pairB = PhysicalAddress.Parse(pairs[1]);

                    if (mac.Equals(pairA))
                    {
                        prim = true;
                        return pairB;
                    }
                    else if (mac.Equals(pairB))
                    {
                        prim = false;
                        return pairA;
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Warn("GetCoupledSinkMacAddress: {0}", e);
            }

            prim = false;
            return PhysicalAddress.None;
        }
        #endregion

        #region Inner Types
        /// <summary>
        /// Configuration shared by all proxies; its setters are internal, so only this assembly
        /// fills it.
        /// </summary>
        public class DCDisplayConfiguration : IDCDisplayConfiguration
        {
            #region IDCDisplayConfiguration Implementation

            public DisplaySourceConfiguration SourceConfiguration { get; internal set; }

            public DCDisplayWFDDeviceInfo DisplayWFDDeviceInfo { get; internal set; }
            #endregion
        }


        #endregion

    }
}
