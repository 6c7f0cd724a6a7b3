/*
 * Runs Windows Function Discovery queries over SSDP, WSD, NetBIOS, PnP and WCN, keeps a list of
 * network devices found by the first three, and reports changes to subscribers as DCFDEvent
 * notifications. It also drives a Wi-Fi Protected Setup session through the nested DCWPSDevice.
 * Each asynchronous query is created once with this object as its callback and is started by
 * DiscoverStart, RegisterPNPEvent or WCNStart. A per-provider counter guards each query, and
 * OnEvent lowers it when the provider ends the query. Results arrive on background threads through
 * OnUpdate, which routes them by instance ID to OnUpdateWCN, OnUpdatePnP or the generic add path
 * that feeds InsertDevice, where devicesLock guards the list and the local address filters. The
 * TRACE symbol defined first keeps the TraceSource calls, which are conditional on it, compiled
 * in.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Net;
using System.Threading;
using Interop.FctnDiscLib;
using DCWcnHelper;

namespace DCFDHelper
{
    /// <summary>
    /// Function Discovery calls OnUpdate, OnEvent and OnError on its own threads for every
    /// asynchronous query created with this object as the callback. WCNConnectNotify receives
    /// ConnectSucceeded or ConnectFailed after DCWPSDevice.WPSProvision passes this object to
    /// Connect.
    /// </summary>
    public class DCFunctionDiscovery : IFunctionDiscoveryNotification,WCNConnectNotify  //returned from bckg thread
    {

        /// <summary>
        /// Holds devices from the SSDP, WSD and NetBIOS queries. InsertDevice adds entries and
        /// RefreshAllDiscovery drops them all at once. Duplicates are judged by DCFDDevice equality
        /// through List.Contains.
        /// </summary>
        private List<DCFDDevice> deviceList = new List<DCFDDevice>(); //all access protected by devicesLock
        
        /// <summary>
        /// Backing delegate for fdEventHandler. Both the synchronous and asynchronous raise paths
        /// read it, and the share enumerator gets a copy of it when first created.
        /// </summary>
        private DCFDEventHandler DCFDEvent;
        /// <summary>
        /// Addresses passed to GetDeviceProperties accumulate here and in local_macs and are never
        /// removed. InsertDevice raises EVENT_DEVICE_ADDED only for new devices that match one of
        /// them, or for named "Computers" entries without an IP.
        /// </summary>
        private List<IPAddress> local_ips = new List<IPAddress>();
        private List<PhysicalAddress> local_macs = new List<PhysicalAddress>();
        /// <summary>
        /// The counters are read through the IsSearchRunning helpers and changed only with
        /// Interlocked. Any nonzero value blocks a restart of that query.
        /// </summary>
        private int searchRunningSSDP = 0;       //can get updates from ssdp query
        private int searchRunningWSD = 0;        //can get update from wsd query
        private int searchRunningNetbios = 0;    //n/a
        private int wcnRunning = 0;         //wcn running
        private int searchRunningPNP = 0;
        /// <summary>
        /// Being a failure HRESULT, it reaches managed code as an exception carrying this HResult.
        /// Each start method's catch compares against it to tell a started query from a failed one.
        /// </summary>
        private const int E_PENDING = unchecked((int)0x8000000A);  //Execute of a query with a callback: results follow through it
        private object devicesLock = new object(); //used for deviceList, local_ips and local_macs - do not use for protecting other vars
        /// <summary>
        /// Function Discovery root object. Every query is created from it, including the
        /// synchronous one in GetPNPDevices.
        /// </summary>
        private FunctionDiscoveryClass fd = null;
        /// <summary>
        /// Query objects are built on first start and reused, so later runs keep the constraints
        /// added at creation.
        /// </summary>
        private IFunctionInstanceCollectionQuery fdQuerySSDP = null;
        private IFunctionInstanceCollectionQuery fdQueryWSD = null;
        private IFunctionInstanceCollectionQuery fdQueryWCN = null;
        private IFunctionInstanceCollectionQuery fdQueryNetbios = null;
        private IFunctionInstanceCollectionQuery fdQueryPNP = null;
        private DCEnumNetShare fdEnumNetShare = null;
        private int bonjourRunning = 0;
        private bool bonjourInstalled = false;
        
        //we want unmanaged threads to be able to call back to managed code
        public TimerCallback sessionTimeoutDelegate = null;                     //once configured and session started its passed as a parameter to DCWPS device
        private Timer wpsTimer = null;                  //for timing out wps search and provisioning
        /// <summary>
        /// Holds the one WPS client and its session state. It is null unless the constructor ran
        /// with WCN use and a non-null id.
        /// </summary>
        private DCWPSDevice wpsDevice = null;


        // **** constructors and such ****
        public event DCFDEventHandler fdEventHandler
        {
            add { DCFDEvent += value; }
            remove { DCFDEvent -= value; }
        }

        /// <summary>
        /// Runs on a thread-pool thread when wpsTimer's due time passes, 120 or 150 seconds as set
        /// by OnUpdateWCN and StartWPSSession. It ends the session in DCWPSDevice and tells
        /// subscribers synchronously with an empty description.
        /// </summary>
        public void WPSTimerCallBack(object state)
        {
            wpsDevice.WPSSessionTimeout();
            traceSrc.TraceInformation("WPS session timeout");
            RaiseFDEvent(DCFDEventType.EVENT_WCN_TIMEOUT, "");

        }

        /// <summary>
        /// A null id turns WCN off whatever usingWCN says. Without WCN the WPS fields stay null, so
        /// StartWPSSession, CancelWPSSession and the WCN branch of OnEvent need an object built
        /// with it.
        /// </summary>
        public DCFunctionDiscovery(string id,bool usingWCN)
        {
            if (id == null) usingWCN = false; //lets make it like that for now until we test it out
     
            fd = new FunctionDiscoveryClass();
                        
            if(usingWCN)
            {
                wpsDevice = new DCWPSDevice();
                sessionTimeoutDelegate = new TimerCallback(WPSTimerCallBack);
                // The single-argument Timer constructor leaves the timer stopped with infinite due
                // time and period. It first fires only after Change sets a due time.
                wpsTimer = new System.Threading.Timer(sessionTimeoutDelegate);
            }
        }


        /// <summary>
        /// Registers mac and ip as local addresses, starts any discovery query not already running,
        /// and returns the devices already listed that match by MAC or, failing that, by IP string.
        /// The queries answer asynchronously, so a device not yet found is missing from the result;
        /// it appears later as EVENT_DEVICE_ADDED through InsertDevice.
        /// </summary>
        public List<DCFDDevice> GetDeviceProperties(PhysicalAddress mac, IPAddress ip)
        {
            List<DCFDDevice> l = new List<DCFDDevice>();
          
            // The filters are updated before DiscoverStart, so devices reported by the new queries
            // are already checked against them.
            lock (devicesLock)
            {
                if (local_macs.Contains(mac) == false) local_macs.Add(mac);
                if (local_ips.Contains(ip) == false) local_ips.Add(ip);
            }
            
            DiscoverStart();
            IsBonjourRunning();
        
            lock (devicesLock)
            {                
                    // A device matching by both MAC and IP is added only once, because the IP test
                    // runs only when the MAC test fails.
                    foreach (DCFDDevice d in deviceList)
                    {
                        if (d.mac != null && d.mac.Equals(mac))
                        {
                           l.Add(d);                     
                        }
                        else if (d.ipAddress != null && d.ipAddress == ip.ToString())
                        {
                            l.Add(d);
                        }
                    }
            }
            return l;                       
        }

        /// <summary>
        /// Empties the device list and restarts discovery. The list refills as OnUpdate reports
        /// devices. Queries whose counters are still nonzero are not started again.
        /// </summary>
        public void RefreshAllDiscovery()
        {
            lock (devicesLock)
            {
                deviceList.Clear();
            }
            DiscoverStart();            
            IsBonjourRunning();
        }




        // ************** private functions ********

        private void InsertDevice(DCFDDevice d)
        {
            // Adds d when no equal device is listed. EVENT_DEVICE_ADDED is raised only when d
            // matches a local MAC, is a named "Computers" entry without IP, or has an IP in
            // local_ips; other new devices are stored silently. IPAddress.Parse throws on a
            // malformed IP after the device has already been added, and OnUpdate's catch traces
            // it.
            bool IsNewDevice = false;
            lock (devicesLock)
            {
                if (deviceList.Contains(d) == false)
                {
                    deviceList.Add(d);                    
                    IsNewDevice = true;
                    if (local_macs.Contains(d.mac))
                    {
                        // Events are raised asynchronously, so handlers do not run inside
                        // devicesLock while this thread holds it.
                        AsyncRaiseFDEvent(DCFDEventType.EVENT_DEVICE_ADDED,d);
                    }
                    else if (String.IsNullOrEmpty(d.ipAddress) && d.name.Length > 0 && d.catergory == "Computers")
                    {
                        AsyncRaiseFDEvent(DCFDEventType.EVENT_DEVICE_ADDED, d);
                    }
                    else if (!String.IsNullOrEmpty(d.ipAddress) && local_ips.Contains(IPAddress.Parse(d.ipAddress)))
                    {
                        AsyncRaiseFDEvent(DCFDEventType.EVENT_DEVICE_ADDED,d);
                    }
                }
            }
            if (IsNewDevice == true)
                traceSrc.TraceInformation("New device Added to FD devicelist, {0}, {1}, {2}, {3}, total device is {4}",
                                          d.mac, d.ipAddress, d.name, d.catergory, deviceList.Count);
        }
        /// <summary>
        /// Raises EVENT_DEVICE_REMOVED only when an equal device is listed, and traces the list
        /// size either way.
        /// </summary>
        private void RemoveDevice(DCFDDevice d)
        {            
            lock (devicesLock)
            {
                if (deviceList.Contains(d) == false)
                {
                    traceSrc.TraceInformation("Removed device not found in FD devicelist, {0}, {1}, {2}, {3}, total device is {4}",
                                          d.mac, d.ipAddress, d.name, d.catergory, deviceList.Count);
                }
                else
                {
                    traceSrc.TraceInformation("device Removed from FD devicelist, {0}, {1}, {2}, {3}, total device is {4}",
                                          d.mac, d.ipAddress, d.name, d.catergory,deviceList.Count);
                    AsyncRaiseFDEvent(DCFDEventType.EVENT_DEVICE_REMOVED, d);
                }
            }
        }

        /// <summary>
        /// Starts the SSDP, WSD and NetBIOS queries that are not already running. Each runs in its
        /// own try, so a failure in one does not keep the others from starting.
        /// </summary>
        private void DiscoverStart()
        {
            try
            {
                // Each query runs at most once at a time: the counter is raised when the query
                // exists and lowered from OnEvent, or in the catch when Execute fails with anything
                // but E_PENDING; a query that never reports its end blocks restarts.
                if (!IsSearchRunningSSDP())
                {
                    unsafe
                    {
                        // The context value is handed to the callbacks with each result. OnUpdate
                        // and OnEvent do not read it; they route by instance ID or provider name
                        // instead.
                        ulong context = 0;                                                                         
                        if (fdQuerySSDP == null) fdQuerySSDP = fd.CreateInstanceCollectionQuery(
                                                            "Provider\\Microsoft.Networking.SSDP", null, 
                                                            1, this, ref context);
                        
                        if (fdQuerySSDP != null)
                        {
                            // Raised before Execute so that a callback reporting the end of the
                            // query always has a count to lower.
                            Interlocked.Increment(ref searchRunningSSDP);
                            traceSrc.TraceInformation("Start SSDP query");
                        }
                            
                    }
                    FunctionInstanceCollection deviceCollection = null;
                    // With a callback query, Execute normally ends in the E_PENDING exception,
                    // which is why starting and failing share the catch below.
                    fdQuerySSDP.Execute(out deviceCollection);
                }
            } 
            catch (Exception e)
            {
                if (e.HResult != E_PENDING && IsSearchRunningSSDP()) SSDPStopped();   //no search complete follows a failed Execute
                traceSrc.TraceInformation(e.ToString());
            }

            try
            {
                if (!IsSearchRunningWSD())
                {
                    unsafe
                    {
                        ulong context = 1;
                        if (fdQueryWSD == null) fdQueryWSD = fd.CreateInstanceCollectionQuery(
                                                    "Provider\\Microsoft.Networking.WSD", null,
                                                    1, this, ref context);
                        
                        if (fdQueryWSD != null)
                        {
                            Interlocked.Increment(ref searchRunningWSD);
                            traceSrc.TraceInformation("Start WSD query");
                        }
                            
                    }
                    FunctionInstanceCollection deviceCollection = null;
                    fdQueryWSD.Execute(out deviceCollection);
                }

            }
            catch (Exception e)
            {
                if (e.HResult != E_PENDING && IsSearchRunningWSD()) WSDStopped();   //no search complete follows a failed Execute
                traceSrc.TraceInformation(e.ToString());
            }

            try
            {
                if (!IsSearchRunningNetbios())
                {
                    unsafe
                    {
                        ulong context = 1;
                        if (fdQueryNetbios == null)
                        {
                            fdQueryNetbios = fd.CreateInstanceCollectionQuery(
                                                "Provider\\Microsoft.Networking.Netbios", null,
                                                1, this, ref context);
                            // Attached only when the query is first created; reused runs keep it.
                            fdQueryNetbios.AddQueryConstraint("Properties", "All");
                        }
        
                        if (fdQueryNetbios != null)
                        {
                            Interlocked.Increment(ref searchRunningNetbios);
                            traceSrc.TraceEvent(TraceEventType.Start, 0, "Start Netbios query");
                        }

                    }
                    FunctionInstanceCollection deviceCollection = null;
                    fdQueryNetbios.Execute(out deviceCollection);
                }

            }
            catch (Exception e)
            {
                if (e.HResult != E_PENDING && IsSearchRunningNetbios()) NetbiosStopped();   //no search complete follows a failed Execute
                traceSrc.TraceInformation(e.ToString());
            }


        }
        /// <summary>
        /// Starts the PnP query with the NotifyOnly constraint, using the same counter pattern as
        /// DiscoverStart. Its updates reach OnUpdatePnP, while GetPNPDevices reads the current set
        /// synchronously.
        /// </summary>
        public void RegisterPNPEvent()
        {
            try
            {
                if (!IsSearchRunningPNP())
                {
                    unsafe
                    {
                        ulong context = 1;
                        if (fdQueryPNP == null)
                        {
                            fdQueryPNP = fd.CreateInstanceCollectionQuery(
                                "Provider\\Microsoft.Base.PnP", null,
                                1, this, ref context);
                            fdQueryPNP.AddQueryConstraint("NotifyOnly", "TRUE"); 
                        }


                        if (fdQueryPNP != null)
                        {
                            Interlocked.Increment(ref searchRunningPNP);
                            traceSrc.TraceEvent(TraceEventType.Start, 0, "Start PNP query with notification only");
                        }

                    }
                    FunctionInstanceCollection deviceCollection = null;
                    fdQueryPNP.Execute(out deviceCollection);
                }

            }
            catch (Exception e)
            {
                if (e.HResult != E_PENDING && IsSearchRunningPNP()) PNPStopped();   //no search complete follows a failed Execute
                traceSrc.TraceInformation(e.ToString());
            }
        }
        public void UnRegisterPNPEvent()
        {            
            if (fdQueryPNP != null)
            {
                traceSrc.TraceInformation("Stop PNP query event notification by using existing query with no callback");
            }
        }

        /// <summary>
        /// Runs a one-off PnP query with no callback, so Execute fills the collection
        /// synchronously. It returns a device for each Wi-Fi Direct instance; other instances yield
        /// null from QueryPNPDeviceProperties and are left out. A failure before the loop returns
        /// the list built so far, which is empty at worst.
        /// </summary>
        public List<DCFDDevice> GetPNPDevices()
        {
            List<DCFDDevice> devices = new List<DCFDDevice>(0);
            
            try
            {
                unsafe
                {
                    ulong context = 0;
                    // The null callback keeps this query apart from fdQueryPNP and its counter. It
                    // is not stored and is created again on every call.
                    IFunctionInstanceCollectionQuery l_fdQueryPNP = fd.CreateInstanceCollectionQuery(
                        "Provider\\Microsoft.Base.PnP", null,
                        1, null, ref context);

                    if (l_fdQueryPNP != null)
                    {
                        traceSrc.TraceInformation("Local PNP synchronous query created ok.");
                        FunctionInstanceCollection collection = null;
                        l_fdQueryPNP.Execute(out collection);
                        if (collection != null)
                        {
                            uint count = collection.GetCount();
                            traceSrc.TraceInformation("PNP query returned {0} devices", count);
                            for (uint i = 0; i < count; i++)
                            {
                                IFunctionInstance inst = collection.Item(i);
                                DCFDDevice d = null;
                                // An instance whose ID or MAC cannot be read is skipped, not the rest.
                                try { d = QueryPNPDeviceProperties(inst); }
                                catch (Exception e) { traceSrc.TraceInformation(e.ToString()); }
                                if (d != null)
                                {
                                    devices.Add(d);                                   
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                traceSrc.TraceInformation(e.ToString());
            }
                                
            return devices;
        }

        /// <summary>
        /// Reads the provider instance ID and builds a DCFD_WFDDevice only when it contains
        /// "SWD\WIFIDIRECT"; otherwise it returns null. Every property but the MAC is optional: a
        /// null value leaves the field unset, except category, which falls back to "Unknown".
        /// </summary>
        private DCFDDevice QueryPNPDeviceProperties(IFunctionInstance instance)
        {
            DCFD_WFDDevice d = null;
            PropertyStore pStore = instance.OpenPropertyStore(0);
            _tagpropertykey pKey = new _tagpropertykey();
            tag_inner_PROPVARIANT v = new tag_inner_PROPVARIANT();
            
            pKey.fmtid = new Guid(0x78c34fc8, 0x104A, 0x4ACA, 0x9E, 0xA4, 0x52, 0x4D, 0x52, 0x99, 0x6E, 0x57);
            pKey.pid = 0x100;
            pStore.GetValue(ref pKey, out v);
            // A missing provider ID returns null here and Contains would throw; GetPNPDevices
            // catches it for that instance alone, OnUpdatePnP leaves it to the discovery callback.
            string providerid = (string)RetrieveVariantValue(ref v);
            
            if(providerid.Contains("SWD\\WIFIDIRECT"))
            {
                // Example: "SWD\WIFIDIRECT\aa:bb:cc:dd:ee:ff" splits into three parts, and the
                // third becomes "AA-BB-CC-DD-EE-FF", the hyphenated form PhysicalAddress.Parse
                // accepts. A third part in any other format makes Parse throw.
                string[] s_mac = providerid.Split('\\');
                if (s_mac.Length >= 3)
                {
                    PhysicalAddress wfd_mac = PhysicalAddress.Parse(s_mac[2].ToUpper().Replace(':','-'));
                    d = new DCFD_WFDDevice();
                    d.mac = wfd_mac;

                    // pStore and v are reused for each property; only the key changes between
                    // reads.
                    pKey.fmtid = new Guid(0xB725F130, 0x47EF, 0x101a, 0xA5, 0xF1, 0x2, 0x60, 0x8C, 0x9E, 0xEB, 0xAC);
                    pKey.pid = 10;
                    pStore.GetValue(ref pKey, out v);
                    string name = (string)RetrieveVariantValue(ref v);
                    if(name != null)
                    d.name = name;

                    pKey.fmtid = new Guid(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD);
                    pKey.pid = 12288;                    
                    pStore.GetValue(ref pKey, out v);
                    name = (string)RetrieveVariantValue(ref v);
                    if (name != null)
                        d.friendlyName = name;

                    pKey.fmtid = new Guid(0x78c34fc8, 0x104A, 0x4ACA, 0x9E, 0xA4, 0x52, 0x4D, 0x52, 0x99, 0x6E, 0x57);
                    pKey.pid = 0x5A;   //catergory                 
                    pStore.GetValue(ref pKey, out v);
                    string value = (string)RetrieveVariantValue(ref v);
                    if (value != null)
                    {
                        d.catergory = value;
                    }
                    else
                    {
                        d.catergory = "Unknown";
                    }

                    pKey.fmtid = new Guid(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD);
                    pKey.pid = 0x2000;                    
                    pStore.GetValue(ref pKey, out v);
                    value = (string)RetrieveVariantValue(ref v);
                    if (value != null)
                    {
                        d.manufacturer = value;
                    }
                    pKey.fmtid = new Guid(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD);
                    pKey.pid = 0x2002;                                           //model name
                    pStore.GetValue(ref pKey, out v);
                    value = (string)RetrieveVariantValue(ref v);
                    if (value != null)
                    {
                        d.deviceModel = value;
                    }
                    pKey.fmtid = new Guid(0x1506935D, 0xE3E7, 0x450F, 0x86, 0x37, 0x82, 0x23, 0x3E, 0xBE, 0x5F, 0x6E);
                    pKey.pid = 0x5;                    
                    pStore.GetValue(ref pKey, out v);
                    object isconnected = RetrieveVariantValue(ref v);
                    if (isconnected != null)
                    {
                        // RetrieveVariantValue returns a byte for VT_BOOL and VT_UI1, which this
                        // unbox expects; any other type makes the cast throw. Example: VT_BOOL
                        // true is stored as 0xFFFF, whose low byte 0xFF is nonzero, so isConnected
                        // becomes true.
                        d.isConnected = ((byte)isconnected == 0 ? false : true);
                    }
                }
            }
            
            return d;
        }
        /// <summary>
        /// Each IsSearchRunning helper boxes the counter and compares it with 0. Any nonzero count,
        /// including one a query left raised by never reporting its end, counts as running.
        /// </summary>
        private bool IsSearchRunningPNP()
        {
            if (Object.Equals(searchRunningPNP, 0))
            {
                return false;  //search have stopped
            }
	        else 
            {
                return true;  //still running, dont start another one ..
            }
        }
        private bool IsSearchRunningSSDP()
        {
            if (Object.Equals(searchRunningSSDP, 0))
            {
                return false;  //search have stopped
            }
	        else 
            {
                return true;  //still running, dont start another one ..
            }
        }
        private bool IsSearchRunningWSD()
        {
            if (Object.Equals(searchRunningWSD, 0))
            {
                return false;  //search have stopped
            }
	        else 
            {
                return true;  //still running, dont start another one ..
            }
        }
        private bool IsSearchRunningNetbios()
        {
            if (Object.Equals(searchRunningNetbios, 0))
            {
                return false;  //search have stopped
            }
	        else 
            {
                return true;  //still running, dont start another one ..
            }
        }
        /// <summary>
        /// Each Stopped helper lowers its counter by one with Interlocked, so a callback thread and
        /// a failing start can both lower it without losing an update.
        /// </summary>
        private void PNPStopped()
        {
            Interlocked.Decrement(ref searchRunningPNP);
        }
        private void SSDPStopped()
        {
            Interlocked.Decrement(ref searchRunningSSDP);
        }
        private void WSDStopped()
        {
            Interlocked.Decrement(ref searchRunningWSD);
        }
        private void NetbiosStopped()
        {
            Interlocked.Decrement(ref searchRunningNetbios);
        }
        private bool IsWCNRunning()
        {
            if (Object.Equals(wcnRunning, 0))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        private void WCNStopped()
        {            
            Interlocked.Decrement(ref wcnRunning);
        }

        /***************** call backs *************************/

        public void OnError(int err, ulong context, string provider)
        {

            // Formats the HRESULT in hexadecimal with at least four digits. Example: 5 gives
            // "0005", and a negative HRESULT gives its eight-digit two's-complement form. The
            // event is raised synchronously on the Function Discovery callback thread.
            string s = String.Format("FD error {0:X4} from {1}",err, provider);
            traceSrc.TraceInformation(s);
            RaiseFDEvent(DCFDEventType.EVENT_FD_ERROR, s);           
            
        }
        /// <summary>
        /// Handles only event 0x3E8, which it treats as the end of a query. It lowers the counter
        /// of the first provider whose name matches, checked in the order SSDP, WSD, NetBIOS, WCN,
        /// PnP, so the next start call can run that query again. Other event IDs are only traced.
        /// </summary>
        public void OnEvent(uint eventId, ulong context, string provider)
        {
            if(eventId == 0x3E8)
            {
                if (provider.Contains(".SSDP"))
                {
                    SSDPStopped();

                }
                else if (provider.Contains(".WSD"))
                {
                    WSDStopped();

                }
                else if (provider.Contains("Netbios"))
                {
                    NetbiosStopped();
                }
                else if (provider.Contains(".WCN"))
                {
                    WCNStopped();                    
                    //here we can end up double starting WCN, but we assume this wont happen
                    //since wcn is stated only in the WPS session  
                    if (wpsDevice.state == WPSSessionState.WPS_SEARCH_RUNNING)
                    {
                        // Restarting keeps the WCN search alive while the session is still
                        // searching. Once the state leaves WPS_SEARCH_RUNNING through
                        // provisioning, cancel or timeout, the query is left ended.
                        WCNStart();
                    } 
                }
                else if(provider.Contains(".PnP"))
                {
                    PNPStopped();
                }

                traceSrc.TraceInformation("Query stopped" + provider);
            }

            else
            traceSrc.TraceInformation("FD provider {0} event {1} not processed", provider, eventId);
        }   
    /// <summary>
    /// Every update is announced as EVENT_WCN_WPSDISCOVERY with the device name, which may be null.
    /// A removal of the current client's ID clears it in wpsDevice, and other changes to that ID
    /// are only traced. Any other action obtains IWCNDevice and reads its attributes; on success
    /// the device becomes the session's client and provisioning starts under a fresh two-minute
    /// timeout.
    /// </summary>
    private void OnUpdateWCN(tagQueryUpdateAction action, ulong context,IFunctionInstance instance)
        {
            unsafe
            {
                Guid sidWcnProvider = new Guid("C100BECA-D33A-4A4B-BF23-BBEF4663D017");
                Guid iidWcnDevice = new Guid("C100BE9C-D33A-4a4b-BF23-BBEF4663D017");

                object obj = null;

                try
                {

                    PropertyStore pStore = instance.OpenPropertyStore(0);

                    _tagpropertykey pKey = new _tagpropertykey();
                    tag_inner_PROPVARIANT v = new tag_inner_PROPVARIANT();

                // get device name first, for both add and remove for trace                    
                    pKey.fmtid = new Guid(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD);
                    pKey.pid = 0x3000;
                    pStore.GetValue(ref pKey, out v);
                    string deviceName = (string)RetrieveVariantValue(ref v);
                    if (deviceName != null)
                    {                        
                        traceSrc.TraceInformation("WCN device update " + action + " device " + deviceName);
                    }

                    AsyncRaiseFDEvent(DCFDEventType.EVENT_WCN_WPSDISCOVERY, deviceName);


                    string uuid = instance.GetID();
                    if (action == tagQueryUpdateAction.QUA_REMOVE ||
                        action == tagQueryUpdateAction.QUA_CHANGE)
                    {
                        if (uuid == wpsDevice.ID)
                        {
                            if (action == tagQueryUpdateAction.QUA_REMOVE)
                            {
                                wpsDevice.RemoveWPSClient(uuid);
                            }
                            else if (action == tagQueryUpdateAction.QUA_CHANGE)
                            {
                                traceSrc.TraceInformation("WPS device update state ... need to check state??");
                            }
                        }
                    }
                    else
                    {
                        IWCNDevice intf = null;
                        // RemoteQueryService asks the instance for the IWCNDevice interface. If it
                        // yields null, intf stays null, the first attribute call below throws, and
                        // the read ends with the 0xffff value.
                        instance.RemoteQueryService(ref sidWcnProvider, ref iidWcnDevice, out obj);
                        if (obj != null) intf = (IWCNDevice)obj;

                        uint assocState = 0;
                        uint configMethods = 0;
                        string name = "WPS Enrollee";
                        // The buffer is 2048 bytes and GetStringAttribute receives 1024, the same
                        // space counted in two-byte UTF-16 characters. The finally frees it on
                        // every path.
                        IntPtr p = Marshal.AllocCoTaskMem(2048);
                        try
                        {
                            intf.GetIntegerAttribute(tagWCN_ATTRIBUTE_TYPE.WCN_TYPE_ASSOCIATION_STATE, out assocState);
                            intf.GetIntegerAttribute(tagWCN_ATTRIBUTE_TYPE.WCN_TYPE_CONFIG_METHODS, out configMethods);                            
                            intf.GetStringAttribute(tagWCN_ATTRIBUTE_TYPE.WCN_TYPE_DEVICE_NAME, 1024, p);
                            name = Marshal.PtrToStringUni(p);                            
                        }
                        catch (Exception e)
                        {
                            traceSrc.TraceInformation(e.ToString());
                            // 0xffff is the same no-client value DCWPSDevice starts with. Here it
                            // marks attributes that could not be read, so the device is not added.
                            assocState = 0xffff;
                        }
                        finally
                        {
                            Marshal.FreeCoTaskMem(p);
                        }
                        if (assocState != 0xffff)
                        {
                            if (wpsDevice.AddWPSClient(intf, name, uuid, assocState))
                            {
                                AsyncRaiseFDEvent(DCFDEventType.EVENT_WCN_WPSPROVISION, name);
                                // Change with period 0 makes a one-shot timer: WPSTimerCallBack
                                // fires once after 120000 ms unless the session ends first and
                                // disables it.
                                wpsTimer.Change(120000, 0);
                                // WPSProvision connects only while the session is in
                                // WPS_SEARCH_RUNNING. In any other state it does nothing and still
                                // returns true, so no error event follows.
                                if (!wpsDevice.WPSProvision(this))
                                {
                                    AsyncRaiseFDEvent(DCFDEventType.EVENT_WCN_ERROR, "IWCNDevice internal Error");
                                }
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    traceSrc.TraceInformation(e.ToString());
                    // Errors outside the attribute reads are reported synchronously on the
                    // callback thread as EVENT_FD_ERROR, carrying the exception message.
                    RaiseFDEvent(DCFDEventType.EVENT_FD_ERROR, e.Message);
                }
            }
        }

        /// <summary>
        /// Handles updates of the PnP query for Wi-Fi Direct instances only; adds and changes
        /// re-read the properties, and removals are built from the instance ID alone. Each is
        /// passed to subscribers as a PnP-specific event, and none touches deviceList. Exceptions
        /// are not caught here and go back to OnUpdate's caller.
        /// </summary>
        private void OnUpdatePnP(tagQueryUpdateAction action, ulong context, IFunctionInstance instance)
        {
            string instanceId = instance.GetProviderInstanceID();
            if (!instanceId.Contains("SWD\\WIFIDIRECT")) return; 
            if (action == tagQueryUpdateAction.QUA_ADD)
            {
                DCFDDevice d = QueryPNPDeviceProperties(instance);
                if (d != null)
                {
                    AsyncRaiseFDEvent(DCFDEventType.EVENT_PNP_WFD_DEVICE_ADDED, d);
                }
            }
            else if (action == tagQueryUpdateAction.QUA_REMOVE)
            {
                //we can not query this instance any more, they already removed it, 
                //the machine will crash if we try to query its prop values.
                //so we have to get the mac address from the instance ID
                //there is no other way to find out which device just went away
                //also trust the instance ID is always 
                //SWD\WIFIDIRECT\mac and the mac format is AA:BB:CC:DD:EE:FF
                string[] s_mac = instanceId.Split('\\');
                if (s_mac.Length >= 3)
                {
                    PhysicalAddress wfd_mac = PhysicalAddress.Parse(s_mac[2].ToUpper().Replace(':', '-'));
                    // The removal event carries a plain DCFDDevice holding only the MAC, which is
                    // all subscribers get to match the device.
                    DCFDDevice d = new DCFDDevice();
                    d.mac = wfd_mac;
                    AsyncRaiseFDEvent(DCFDEventType.EVENT_PNP_WFD_DEVICE_REMOVED, d);
                }
            }
            else if (action == tagQueryUpdateAction.QUA_CHANGE)
            {
                DCFDDevice d = QueryPNPDeviceProperties(instance);
                if (d != null)
                {
                    AsyncRaiseFDEvent(DCFDEventType.EVENT_PNP_WFD_DEVICE_UPDATED, d);
                }
            }

        }
        /// <summary>
        /// Receives every query update. WCN and PnP instances are recognised by their instance IDs
        /// and passed on whatever the action. For SSDP, WSD and NetBIOS only additions are handled:
        /// a DCFDDevice is filled from the property store and handed to InsertDevice. Any exception
        /// while reading drops that device after tracing it.
        /// </summary>
        public void OnUpdate(tagQueryUpdateAction action, ulong context, IFunctionInstance instance)
        {
            if (instance.GetID().Contains(".WCN"))
            {
                OnUpdateWCN(action, context, instance);
            }
            else if (instance.GetID().Contains(".PnP"))
            {
                OnUpdatePnP(action, context, instance);
            }
            else if (action == tagQueryUpdateAction.QUA_ADD)
            {
                DCFDDevice d = new DCFDDevice();
                // get #s first to have good debugging trace 
                try
                {
                    unsafe
                    {
                        string desp = "FD Device Added ";

                        string id = instance.GetID();
                        desp += id + "\n";
                        PropertyStore pStore = instance.OpenPropertyStore(0);
                        _tagpropertykey pKey = new _tagpropertykey();
                        tag_inner_PROPVARIANT v = new tag_inner_PROPVARIANT();
                        pKey.fmtid = new Guid(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD);
                        // Category is read for every provider. A missing value becomes "Unknown",
                        // which later keeps the device out of the list.
                        pKey.pid = 0x3004;   //catergory                 
                        pStore.GetValue(ref pKey, out v);
                        string value = (string)RetrieveVariantValue(ref v);
                        if (value != null)
                        {
                            d.catergory = value;
                        }
                        else
                        {
                            d.catergory = "Unknown";
                        }
                        if(id.Contains(".WSD") || id.Contains(".SSDP"))
                        {
                            // For WSD and SSDP every later property shares the same fmtid, so only
                            // the pid changes between reads.
                            pKey.pid = 0x3000;                       // Friendly name
                            pStore.GetValue(ref pKey, out v);
                            value = (string)RetrieveVariantValue(ref v);
                            if (value != null)
                            {
                                d.friendlyName = value;
                                desp += d.friendlyName + " At: ";
                            }
                            pKey.pid = 0x3009;                    // device ip address
                            pStore.GetValue(ref pKey, out v);
                            string ip = (string)RetrieveVariantValue(ref v);
                            if (ip != null)
                            {
                                d.ipAddress = ip;                                
                                desp += d.ipAddress;
                            }
                            pKey.pid = 0x3006;                    // get device mac
                            pStore.GetValue(ref pKey, out v);
                            // The cast succeeds only when RetrieveVariantValue returned null or a
                            // PhysicalAddress, that is, a six-byte VT_UI1 vector. Any other type
                            // throws, and the catch drops the device.
                            PhysicalAddress m = (PhysicalAddress)RetrieveVariantValue(ref v);                    
                            if (m != null)
                            {
                                d.mac = m;                                
                                desp += " mac=" + d.mac.ToString();
                            }
                            pKey.pid = 0x2000;                    // manufacturer
                            pStore.GetValue(ref pKey, out v);
                            value = (string)RetrieveVariantValue(ref v);
                            if (value != null)
                            {
                                d.manufacturer = value;
                            }
                            pKey.pid = 0x2002;                      //model name
                            pStore.GetValue(ref pKey, out v);
                            value = (string)RetrieveVariantValue(ref v);
                            if (value != null)
                            {
                                d.deviceModel = value;
                            }
                            pKey.pid = 0x2006;
                            pStore.GetValue(ref pKey, out v);
                            value = (string)RetrieveVariantValue(ref v);
                            if (value != null)
                            {
                                d.deviceUri = value;
                            }
                            pKey.pid = 0x1000;                      //UDN
                            pStore.GetValue(ref pKey, out v);
                            value = (string)RetrieveVariantValue(ref v);
                            if (value != null)
                            {
                                // GetWNetResource uses the presence of this uuid to tell these
                                // devices apart from NetBIOS entries, which leave it empty.
                                d.uuid = value;
                            }                    
                        }
                        else if(id.Contains(".Netbios"))
                        {
                            // NetBIOS entries use two other property sets. The value read first
                            // decides whether the entry is a server.
                            pKey.fmtid = new Guid(0xDEBDA43A, 0x37B3, 0x4383, 0x91, 0xE7, 0x44, 0x98, 0xDA, 0x29, 0x95, 0xAB);
                            pKey.pid = 3;

                            pStore.GetValue(ref pKey, out v);
                            long pubType = 0;
                            object obj = RetrieveVariantValue(ref v);
                            // RetrieveVariantValue boxes 8-byte and 4-byte integers as long, so
                            // this unbox works for them; a byte or string result throws and drops
                            // the device. Example: a VT_UI4 of 2 gives 2L and takes the server
                            // branch.
                            if (obj != null)
                                pubType = (long)obj;
                            if (pubType == 2) //server
                            {
                                desp += " WNet Server ";
                                pKey.fmtid = new Guid(0x28636AA6, 0x953D, 0x11D2, 0xB5, 0xD6, 0x00, 0xC0, 0x4F, 0xD9, 0x18, 0xD0);
                                pKey.pid = 5;
                                pStore.GetValue(ref pKey, out v);
                                string name = (string)RetrieveVariantValue(ref v);
                                if (name != null)
                                {
                                    // TrimStart removes every leading backslash, so "\\SERVER" is
                                    // stored as "SERVER", the form GetWNetResource compares
                                    // against.
                                    d.name = name.TrimStart('\\');
                                    desp += name;
                                }
                                pKey.fmtid = new Guid(0xDEBDA43A, 0x37B3, 0x4383, 0x91, 0xE7, 0x44, 0x98, 0xDA, 0x29, 0x95, 0xAB);
                                pKey.pid = 6;
                                pStore.GetValue(ref pKey, out v);
                                string devUri = (string)RetrieveVariantValue(ref v);
                                if (devUri != null)
                                {
                                    d.deviceUri = devUri;
                                    desp += " " + devUri;
                                }
                            }
                            else
                            {
                                // A non-server entry gets an empty friendly name and no name from
                                // here. It is still inserted if its category is known.
                                d.friendlyName = "";
                            }
                        }
                            
                            desp += "\n";

                        traceSrc.TraceInformation(desp);

                        // Devices with category "Unknown", or with the friendly name tested here,
                        // are never stored or announced.
                        if (d.catergory != "Unknown" && d.friendlyName != ("Microsoft Publication Service Device Host"))
                            InsertDevice(d);


                    }//unsafe
                }
                catch (Exception e)
                {
                    traceSrc.TraceInformation(e.ToString());
                }
            }
            //we don;t care about remove or data change events wrt to other devices for now
        }
        /// <summary>
        /// Converts a PROPVARIANT from the property store into a managed value. It copies the
        /// interop struct to unmanaged memory and reads it back with the PropVariant layout.
        /// Strings come back as string, a string vector as its first entry, a six-byte byte vector
        /// as PhysicalAddress, 8- and 4-byte integers as long, and VT_BOOL and VT_UI1 as byte. Any
        /// other type gives null and a trace.
        /// </summary>
        private object RetrieveVariantValue(ref tag_inner_PROPVARIANT v)
        {
            object value=null;            
            
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(v));
            // fDeleteOld is false because p is freshly allocated and holds nothing to release.
            Marshal.StructureToPtr(v, p, false);
            PropVariant pv = (PropVariant)Marshal.PtrToStructure(p, typeof(PropVariant));
            if(pv.variantType == 31) //VT_LPWSTR
            {
                value = Marshal.PtrToStringUni(pv.pointerValue);
            }
            else if (pv.variantType == (0x1000|31))
            {                
                // pElems points at an array of string pointers. Reading one IntPtr there takes
                // only the first element, so later strings in the vector are ignored.
                IntPtr headPtr = (IntPtr)Marshal.PtrToStructure(pv.caValues.pElems, typeof(IntPtr));                
                value = Marshal.PtrToStringUni(headPtr);               
            }
            else if(pv.variantType == (0x1000|17) && pv.caValuesBytes.cElems == 6) //VT_UI1 -- only do 6 byte mac array do not do an array of bytes , only mac works now
            {
                // Example: a vector with cElems 6 holding 00 1A 2B 3C 4D 5E becomes the
                // PhysicalAddress 001A2B3C4D5E. A byte vector of any other length falls through to
                // the unknown-type trace.
                byte[] array = new byte[pv.caValuesBytes.cElems];
                for(int i = 0;i < pv.caValuesBytes.cElems;i++)
                {
                    array[i] = Marshal.ReadByte(pv.caValuesBytes.pElems, i);
                }
                value = new PhysicalAddress(array);
            }
            else if (pv.variantType == 20 || pv.variantType == 21) //VT_I8, VT_UI8
            {
                value = pv.longValue;
            }
            else if (pv.variantType == 3 || pv.variantType == 0x13 || pv.variantType == 0x16 || pv.variantType == 0x17) //VT_I4, VT_UI4, VT_INT, VT_UINT: 4 bytes
            {
                // The mask keeps the low 32 bits without sign extension and clears whatever lies
                // above them in the union. Example: a VT_I4 of -1 comes back as 4294967295, not
                // -1.
                value = pv.longValue & 0xFFFFFFFF;
            }
            else if (pv.variantType == 11 || pv.variantType == 0x11) //VT_BOOL, VT_UI1
            {
                value = pv.byteValue;
            }
            else
            {
                traceSrc.TraceInformation("FD property Unknown Variant type to convert {0}", pv.variantType);
            }
            // Only the struct copy in p is freed here; the returned values are managed objects and
            // do not depend on it.
            Marshal.FreeHGlobal(p);

            return value;

        }

        /**************** WCN calls ******************************/
        #region WCN
        public bool StartWPSSession(WPSPinType pinType, string pin, string hostXmlProfile)
        {
            // Starts a session only from WPS_NOTRUNNING: the PIN settings are stored, the state
            // moves to WPS_SEARCH_RUNNING, the WCN query starts, and a 150-second one-shot timeout
            // is armed. If a client from an earlier search is still held, WPSProvision connects to
            // it at once; otherwise provisioning waits for OnUpdateWCN to find an enrollee.
            // Returns true once started, even if that first attempt fails.
            bool retVal = false;                      // we didnt do anything, busy
            if (wpsDevice.state == WPSSessionState.WPS_NOTRUNNING)
            {
                wpsDevice.ConfigWPSProvision(pinType, pin, hostXmlProfile);
                this.AsyncRaiseFDEvent(DCFDEventType.EVENT_WCN_START, null);
                WCNStart();
                wpsTimer.Change(150000, 0);
                retVal = true;                      // started session
                if (!wpsDevice.WPSProvision(this))
                {
                    this.AsyncRaiseFDEvent(DCFDEventType.EVENT_WCN_ERROR, "IWCNDevice internal error");
                }
            }
            else
            {
                AsyncRaiseFDEvent(DCFDEventType.EVENT_WCN_BUSY, wpsDevice.deviceName);
            }

            return retVal;
        }

        /// <summary>
        /// Refuses while Connect is in progress and returns false. Otherwise WPSSessionAbort
        /// succeeds and the state becomes WPS_NOTRUNNING, so OnEvent does not restart the WCN query
        /// when it next ends.
        /// </summary>
        public bool CancelWPSSession()
        {
            bool retVal = false;
                if (wpsDevice.state == WPSSessionState.WPS_PROVISION_RUNNING)
                {
                    retVal = false;                         // during connect method cant  call or block 
                }
                else
                {
                    retVal = wpsDevice.WPSSessionAbort();
                    if (retVal) wpsTimer.Change(Timeout.Infinite, 0);     // a cancelled session does not also time out
                }            
            traceSrc.TraceInformation("WPS sesscion canceled = {0}",retVal);
            return retVal;
        }

        private void WCNStart()
        {
            // Uses the same start pattern as DiscoverStart for the WCN provider, with its own
            // counter. The SoftAP constraint is added only when the query is first created, and
            // its updates reach OnUpdateWCN through OnUpdate.
            if (IsWCNRunning())
            {
                return; //already running
            }
            try
            {
                unsafe
                {
                    ulong context = 0;
                    if (fdQueryWCN == null)
                    {
                        fdQueryWCN = fd.CreateInstanceCollectionQuery(
                                                  "Provider\\Microsoft.Networking.WCN", null,
                                                   1, this, ref context);
                        fdQueryWCN.AddQueryConstraint("WCN.Discovery.SoftAP", "TRUE");
                    }
                    if (fdQueryWCN != null)
                    {
                        Interlocked.Increment(ref wcnRunning);
                    }


                }
                FunctionInstanceCollection deviceCollection = null;
                fdQueryWCN.Execute(out deviceCollection);

            }
            catch (Exception e)
            {
                if (e.HResult != E_PENDING && IsWCNRunning()) WCNStopped();   //no search complete follows a failed Execute
                traceSrc.TraceInformation(e.ToString());
            }
        }
        #endregion

        #region WCNConnectCallBacks

        /// <summary>
        /// Called through WCNConnectNotify when Connect fails. The name is read before
        /// WPSProvisionStop returns the session to WPS_NOTRUNNING, so a new session can start, and
        /// the error is formatted as lowercase hex of at least four digits.
        /// </summary>
        public void ConnectFailed(int error)  //timer callback to elseone can be calling CancelWPSSession =>unadvise at the same time...
        {
            string wpsDvName = wpsDevice.deviceName;
            wpsDevice.WPSProvisionStop();
            // Changing the due time to Timeout.Infinite disables the pending timeout so a finished session does
            // not also report a timeout.
            wpsTimer.Change(Timeout.Infinite,0);
            string s = string.Format("wcn connect failed {0} error = {1:x4}", wpsDvName, error);
            traceSrc.TraceInformation(s);
            RaiseFDEvent(DCFDEventType.EVENT_WCN_WPSFAILED, s);
           
        }
        /// <summary>
        /// Ends the session the same way as ConnectFailed, but for a successful Connect: state back
        /// to WPS_NOTRUNNING, timeout disabled, EVENT_WCN_WPSSUCCEED raised synchronously.
        /// </summary>
        public void ConnectSucceeded() //timer callback to elseone can be calling CancelWPSSession => unadvise at the same time...
        {
            string wpsDvName = wpsDevice.deviceName;
            string s = "wcn connect succeed " + wpsDvName;
            wpsDevice.WPSProvisionStop();
            wpsTimer.Change(Timeout.Infinite, 0);
            traceSrc.TraceInformation(s);           
            RaiseFDEvent(DCFDEventType.EVENT_WCN_WPSSUCCEED, s);
        }
        #endregion

        private bool IsBonjourRunning()
        {
            if (Object.Equals(bonjourRunning, 0))
            {
                return false;  //not running
            }
            else
            {
                return true;  //still running, dont start another one ..
            }
        }
        // can publish only one time every instance!!!  they must be different    
        public void RegisterBonjourHttpService(string name, short port) //this should go, make it in the mptray
        {
        }
        public void DeRegisterBonjourHttpService()
        {         
        }

        /// <summary>
        /// Starts any idle discovery query and returns the first listed device whose name matches
        /// ignoring case and whose uuid is empty, which here means a NetBIOS entry. With no match
        /// yet it returns a new device with category "Unknown" rather than null, so callers check
        /// the category.
        /// </summary>
        public DCFDDevice GetWNetResource(string name)
        {
            DCFDDevice d = new DCFDDevice();
            d.catergory = "Unknown";

            DiscoverStart();

            lock (devicesLock)
            {
                foreach (DCFDDevice device in deviceList)
                {
                    if (device.name != null && String.Compare(device.name, name, true) == 0 && String.IsNullOrEmpty(device.uuid))
                    {
                        d = device;
                        break;
                    }
                }
            }
            return d;
        }
        /// <summary>
        /// Creates the share enumerator on first use and forwards to it. Because delegates are
        /// immutable, += DCFDEvent copies only the handlers subscribed at that moment; handlers
        /// added to this object later do not reach the enumerator.
        /// </summary>
        public List<string> GetSMBSharedFolders(string serverName)
        {
            if (fdEnumNetShare == null)
            {
                fdEnumNetShare = new DCEnumNetShare();
                fdEnumNetShare.fdEventHandler += DCFDEvent;
            }
            return fdEnumNetShare.GetSharedFolders(serverName);        
        }

        /// <summary>
        /// Clears the enumerator's known shares and starts a new enumeration. Results reach
        /// subscribers through the handlers copied when the enumerator was created.
        /// </summary>
        public void RefreshSMBSharedFolders()
        {
            if (fdEnumNetShare == null)
            {
                fdEnumNetShare = new DCEnumNetShare();
                fdEnumNetShare.fdEventHandler += DCFDEvent;
            }
            if (fdEnumNetShare != null)
            {
                fdEnumNetShare.ClearAllShares();
                fdEnumNetShare.StartEnumeratingSharedFolders();
            }
        }

        /// <summary>
        /// Invokes all handlers synchronously on the calling thread, which for callbacks is a
        /// Function Discovery or timer thread. A handler that throws stops the remaining ones and
        /// passes the exception to the caller.
        /// </summary>
        protected void RaiseFDEvent(DCFDEventType t, string desc)
        {

            if (DCFDEvent != null)
            {
                DCFDEvent(this, new DCFDEventArgs(t, desc));
            }
        }

        /// <summary>
        /// Used where the caller should not wait on handlers, as inside devicesLock in
        /// InsertDevice. desc may be a string, a DCFDDevice or null, depending on the event.
        /// </summary>
        protected void AsyncRaiseFDEvent(DCFDEventType t, object desc)
        {

            if (DCFDEvent != null)
            {
              // BeginInvoke takes a single target, so each handler is started on its own and
              // ended, with what it threw traced, when it returns.
              foreach (DCFDEventHandler h in DCFDEvent.GetInvocationList())
                h.BeginInvoke(this, new DCFDEventArgs(t, desc), ar => { try { h.EndInvoke(ar); } catch (Exception e) { traceSrc.TraceInformation(e.ToString()); } }, null);
            }
        }

        /// <summary>
        /// Shared by every instance and by DCWPSDevice; the source name selects its trace
        /// configuration.
        /// </summary>
        public static TraceSource traceSrc = new TraceSource("DCFunctionDiscoveryTrace");

        /// <summary>
        /// Holds the one WPS client found by the WCN query together with the session settings and
        /// state, all guarded by lock(this). ConfigWPSProvision moves the state to
        /// WPS_SEARCH_RUNNING, and a successful Connect in WPSProvision moves it to
        /// WPS_PROVISION_RUNNING. WPSProvisionStop, WPSSessionTimeout, RemoveWPSClient and an abort
        /// outside provisioning return it to WPS_NOTRUNNING.
        /// </summary>
        internal class DCWPSDevice
         {
             public DCWPSDevice()
             {
                 uuid = "";
                 name = "";
                 // 0xffff marks that no association state has been read, the same value
                 // OnUpdateWCN uses for a failed read.
                 assocState = 0xffff;
                 intf = null;
                 wpsState = WPSSessionState.WPS_NOTRUNNING;
             }

             /// <summary>
             /// Replaces any previous client without checking the state and always returns true, so
             /// the caller's provisioning step runs for every enrollee that was read successfully.
             /// </summary>
             public bool AddWPSClient(DCWcnHelper.IWCNDevice device, string clientName, string clientUuid, uint clientAssocState)
             {
                 bool retVal = false;

                 lock (this)
                 {
                     uuid = clientUuid;
                     name = clientName;
                     assocState = clientAssocState;
                     intf = device;
                     DCFunctionDiscovery.traceSrc.TraceInformation("New WPS client device found " + name);
                     retVal = true;
                 }

                 return retVal;
             }

             /// <summary>
             /// Drops the client interface and resets the session to WPS_NOTRUNNING whatever its
             /// state, and always returns true. The argument is not compared here; OnUpdateWCN
             /// matches it against ID before calling.
             /// </summary>
             public bool RemoveWPSClient(string uuid)
             {
                 bool retVal = false;
                 lock (this)
                 {

                     retVal = true;
                     intf = null;
                     wpsState = WPSSessionState.WPS_NOTRUNNING;
                     DCFunctionDiscovery.traceSrc.TraceInformation("WPS client device removed " + name);
                 }

                 return retVal;

             }
             /// <summary>
             /// The getters copy a field under the lock so that callers on other threads see a
             /// consistent value. ID is "" until a client is added.
             /// </summary>
             public WPSSessionState state
             {
                 get
                 {
                     WPSSessionState retVal = WPSSessionState.WPS_NOTRUNNING;
                     lock (this)
                     {
                         retVal = wpsState;
                     }

                     return retVal;
                 }
             }
             public string deviceName
             {
                 get
                 {
                     string retVal = "";
                     lock (this)
                     {
                         retVal = name;
                     }
                     return retVal;
                 }
             }

             public string ID
             {
                 get
                 {
                     string retVal = "";
                     lock (this)
                     {
                         retVal = uuid;
                     }
                     return retVal;
                 }
             }
             /// <summary>
             /// Connects only when a client is held and the session is searching. On success the
             /// state becomes WPS_PROVISION_RUNNING and the outcome arrives later through
             /// notification. Returns false only when a password, profile or Connect call throws;
             /// it returns true when nothing is attempted.
             /// </summary>
             public bool WPSProvision(DCWcnHelper.WCNConnectNotify notification)
             {
                 bool retVal = true;
                 lock (this)
                 {
                     if (intf != null && this.wpsState == WPSSessionState.WPS_SEARCH_RUNNING)
                     {
                         unsafe
                         {
                             // Nine bytes cover the longest PIN of eight characters. For push
                             // button the buffer is passed with length 0.
                             IntPtr p = Marshal.AllocCoTaskMem(9);
                             try
                             {
                                 DCFunctionDiscovery.traceSrc.TraceInformation("Start WCN Connect method........");
                                 if (this.pinType == WPSPinType.WPS_PBT)
                                 {
                                     intf.SetPassword(tagWCN_PASSWORD_TYPE.WCN_PASSWORD_TYPE_PUSH_BUTTON, 0, p);
                                 }
                                 else
                                 {
                                     // A PIN of 4 to 8 characters is sent at its own length, one
                                     // byte per character. Example: "12345670" is sent as the
                                     // ASCII codes of its eight digits with length 8, and "1234"
                                     // as four bytes with length 4.
                                     int len = 8;
                                     if (this.pin.Length >= 4 && this.pin.Length <= 8)
                                         len = this.pin.Length;
                                     for (int i = 0; i < len; i++)
                                     {
                                         Marshal.WriteByte(p, i, (byte)this.pin[i]);
                                     }
                                     intf.SetPassword(tagWCN_PASSWORD_TYPE.WCN_PASSWORD_TYPE_PIN, (uint)len, p);
                                 }

                                 intf.SetNetworkProfile(this.xmlProfile);
                                 // Connect reports its result through notification, the
                                 // DCFunctionDiscovery object, by calling ConnectSucceeded or
                                 // ConnectFailed. Both reset the state through WPSProvisionStop.
                                 intf.Connect(notification);
                                 retVal = true;
                             }
                             catch (Exception e)
                             {
                                 DCFunctionDiscovery.traceSrc.TraceInformation(e.ToString());
                                 retVal = false;                                 
                             }
                             finally
                             {
                                 Marshal.FreeCoTaskMem(p);
                             }
                             if (retVal)
                             {
                                 DCFunctionDiscovery.traceSrc.TraceInformation("Wait for WCN connect to notify status...");
                                 wpsState = WPSSessionState.WPS_PROVISION_RUNNING;
                                 
                             }
                         }
                     }
                 }
                 return retVal;
             }
             //session successfully stoppped, wps succeed;
             public void WPSProvisionStop()
             {
                 lock (this)
                 {

                     this.wpsState = WPSSessionState.WPS_NOTRUNNING;
                 }
             }
             // session timeout, 
             public void WPSSessionTimeout()
             {
                 // Only an in-progress Connect is unadvised, and any state ends as WPS_NOTRUNNING.
                 // An Unadvise failure is traced and does not stop the reset.
                 lock (this)
                 {
                     if (wpsState == WPSSessionState.WPS_PROVISION_RUNNING)
                     {
                     
                         try
                         {
                         
                             intf.Unadvise(); 
                         }
                         catch (Exception e)
                         {
                             DCFunctionDiscovery.traceSrc.TraceInformation(e.ToString());
                         }
                     }
  
                     wpsState = WPSSessionState.WPS_NOTRUNNING;
                 }
             }
             // session abort from wizard
             public bool WPSSessionAbort()   //if returns true -- session succesfully stopped, wizard may restart one if wants to.
             {
                 // While provisioning, it returns false and leaves the state alone, since the
                 // Connect outcome is still due. Otherwise it ends the session and returns true.
                 bool retVal = true;
                 lock (this)
                 {
                     if (wpsState == WPSSessionState.WPS_PROVISION_RUNNING) //wps session busy, wait until its done;
                     {
                         retVal = false;
                     }
                     else
                     {
                         wpsState = WPSSessionState.WPS_NOTRUNNING;
                         retVal = true;
                     }
                 }

                 return retVal;
             }
             public void ConfigWPSProvision(WPSPinType pinType,string pin, string hostXmlProfile)
             {
                 // Stores the password settings used by the next WPSProvision and moves to
                 // WPS_SEARCH_RUNNING. StartWPSSession calls it only from WPS_NOTRUNNING.
                 lock (this)
                 {
                     this.pin = pin;
                     this.pinType = pinType;
                     this.xmlProfile = hostXmlProfile;
                     wpsState = WPSSessionState.WPS_SEARCH_RUNNING;
                 }
             }
             private string uuid;
             private string name;
             private uint assocState;
             private DCWcnHelper.IWCNDevice intf;
             private WPSSessionState wpsState;
             private string pin;
             private WPSPinType pinType;
             private string xmlProfile;

      
         }

        /// <summary>
        /// WPS_PBT selects push-button setup in WPSProvision; every other value is treated as a
        /// PIN.
        /// </summary>
        public enum WPSPinType
        {
            WPS_PBT,
            WPS_Enrollee,
            WPS_Registra,
        }
        /// <summary>
        /// Session states kept by DCWPSDevice. StartWPSSession accepts only WPS_NOTRUNNING, and
        /// CancelWPSSession refuses WPS_PROVISION_RUNNING.
        /// </summary>
        public enum WPSSessionState
        {
            WPS_NOTRUNNING,
            WPS_SEARCH_RUNNING,
            WPS_PROVISION_RUNNING,
        }
        /// <summary>
        /// Overlay of the PROPVARIANT layout: a 2-byte type tag at offset 0 and three reserved
        /// 2-byte words, so the value union starts at offset 8 and every value field shares that
        /// offset. Which field holds the value depends on variantType.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 16)]
        public struct PropVariant
        {
            [FieldOffset(0)]
            public short variantType;
            [FieldOffset(8)]
            public IntPtr pointerValue;
            [FieldOffset(8)]
            public byte byteValue;
            [FieldOffset(8)]
            public long longValue;
            [FieldOffset(8)]
            public tagCALPWSTR caValues;
            [FieldOffset(8)]
            public tagCAUB caValuesBytes;
        }
    }

    
}
