/*
 * Tracks the machine's WLAN adapters by interface GUID. The constructor registers for NativeWifi
 * notifications before reading the current interfaces, so an adapter arriving in between is not
 * missed. AddAdapter ignores duplicates, so an adapter seen both ways is listed once.
 * Notifications arrive in RaiseDCEvent, which adds or drops the adapter and then forwards every
 * event to AdapterEvent. Each DCAdapter creates its virtual interface on demand and replaces it
 * once disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using WLAN = Wlan.NativeMethods;

namespace Pritebex.DCWlan
{
    /// <summary>
    /// The WLAN adapters of the machine. Adapter arrival and removal come from NativeWifi.
    /// </summary>
    public class DCAdaptersManager
    {
        /// <summary>
        /// Also the lock object for every read and change of the list.
        /// </summary>
        private List<DCAdapter> _adapters = new List<DCAdapter>();

        /// <summary>
        /// Raised for each interface event (added, removed, changed) after the adapter list has
        /// been updated.
        /// </summary>
        public event EventHandler<DCAdapterEventArgs> AdapterEvent;

        public DCAdaptersManager()
        {
            NativeWifi.RegisterWlanEvents(this);
            RefreshAdapters();
        }

        public ReadOnlyCollection<DCAdapter> adapters
        {
            get
            {
                lock (_adapters)
                {
                    // A snapshot copy, so callers can enumerate while notifications change the
                    // list.
                    return new ReadOnlyCollection<DCAdapter>(_adapters.ToArray());
                }
            }
        }

        /// <summary>
        /// Reads the WLAN interfaces from wlanapi; leaves the list empty where wlanapi is missing.
        /// </summary>
        private unsafe void RefreshAdapters()
        {
            try
            {
                // Any exception, such as wlanapi being absent, is logged as a warning and leaves
                // the list as it was.
                IntPtr handle = (IntPtr)NativeWifi.GetWlanHandle();
                foreach (WLAN.WLAN_INTERFACE_INFO info in WLAN.EnumInterfaces(handle))
                {
                    AddAdapter(info.InterfaceGuid, info.strInterfaceDescription);
                }
            }
            catch (Exception e)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Warning, 0, "DCAdaptersManager: no WLAN adapters: " + e.Message);
            }
        }

        /// <summary>
        /// Linear search; callers hold the _adapters lock around it.
        /// </summary>
        private DCAdapter FindAdapter(Guid id)
        {
            foreach (DCAdapter adapter in _adapters)
            {
                if (adapter.adapterGuid == id)
                    return adapter;
            }
            return null;
        }

        private void AddAdapter(Guid id, string description)
        {
            lock (_adapters)
            {
                // Repeats by GUID are ignored, so the first description stays.
                if (FindAdapter(id) == null)
                    _adapters.Add(new DCAdapter(id, description));
            }
        }

        internal void RaiseDCEvent(Guid intf, DCEventType e, object desc)
        {
            if (e == DCEventType.DC_Event_Interface_Added)
            {
                // An adapter added from a notification gets its braced GUID string as description.
                AddAdapter(intf, intf.ToString("B"));
            }
            else if (e == DCEventType.DC_Event_Interface_Removed)
            {
                lock (_adapters)
                {
                    DCAdapter adapter = FindAdapter(intf);
                    // Removing an unknown adapter changes nothing, but the event is still raised
                    // below.
                    if (adapter != null)
                        _adapters.Remove(adapter);
                }
            }

            EventHandler<DCAdapterEventArgs> handler = AdapterEvent;
            if (handler != null)
                handler(this, new DCAdapterEventArgs(intf, new DCEventArgs(e, desc ?? intf)));
        }
    }

    /// <summary>
    /// One WLAN NIC; its P2P-capable virtual interface is created on first use.
    /// </summary>
    public class DCAdapter
    {
        private Guid _guid;
        private string _description;
        /// <summary>
        /// Created on first access and rebuilt after it is disposed.
        /// </summary>
        private DCWlanVInterface _wlanInterface;

        internal DCAdapter(Guid id, string description)
        {
            _guid = id;
            _description = description;
        }

        public Guid adapterGuid
        {
            get { return _guid; }
        }

        public DCWlanVInterface wlanInterface
        {
            get
            {
                // Once the held interface is disposed, the next access returns a new instance for
                // the same GUID.
                if (_wlanInterface == null || _wlanInterface.IsDisposed)
                    _wlanInterface = new DCWlanVInterface(_guid);
                return _wlanInterface;
            }
        }

        public override string ToString()
        {
            // Description, a space, then the braced GUID.
            return _description + " " + _guid.ToString("B");
        }
    }
}
