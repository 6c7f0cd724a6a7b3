using System.Diagnostics;
using Pritebex.DCWlan;
using System.Threading;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.Principal;
using System.Ext;
using System.Runtime.ExceptionServices;

/// <summary>
/// DC Wlan API - Native WiFi API
/// </summary>
partial class NativeWifi : IDisposable
{
    /// <summary>
    /// Trace Source Variables
    /// </summary>
    public static TraceSource traceSrc = new TraceSource("DCWlanTrace");
    public static MyTraceSource traceSrcSupplicant = new MyTraceSource("DCWpaSupplicantTrace");
    public static TraceSource traceSrcDhcpServer = new TraceSource("DCDhcpServerTrace");

    /// <summary>
    /// Globals
    /// </summary>
    private static NativeWifi _instance = null;
    private static object _syncObject = new object();
    private unsafe void *m_hWlanClient = null;
    private NativeWlanEventHandler wlanEventHandler;
    private static Mutex m_mut = new Mutex();
    private static List<DCWlanVInterface> m_interfaces = new List<DCWlanVInterface>();
    private static DCAdaptersManager m_manager = null;
    private static Nullable<Guid> m_hostedNetworkPhyId = null ;    

    /// <summary>
    /// Accessors
    /// </summary>
    /// <returns></returns>
    public static unsafe void *GetWlanHandle()
    {
        // Creates the shared instance on the first call; later calls reuse it until
        // ReleaseWlanHandle clears it.
        if (_instance == null)
        {
            lock (_syncObject)
            {
                // Checked again under the lock, so two first callers build one instance.
                if (_instance == null)
                    _instance = new NativeWifi();
            }
        }

        // A handle left null means the wireless service was not opened, so callers get a
        // DCException instead of a null pointer.
        if (_instance.m_hWlanClient == null)
        {
            throw new DCException("Cannot init wlanapi handle.");
        }

        return _instance.m_hWlanClient;
    }

    /// <summary>
    /// Accessors
    /// </summary>
    /// <returns></returns>
    public static void ReleaseWlanHandle()
    {
        if (_instance != null)
        {
            lock (_syncObject)
            {
                // Clearing the field after Dispose makes the next GetWlanHandle build a new
                // instance with a new handle. Checked again under the lock for a concurrent release.
                if (_instance != null)
                    _instance.Dispose();
                _instance = null;
            }
        }
    }

    /// <summary>
    /// Event handler interface for DCEventArgs.
    /// </summary>
    /// <param name="manager"></param>
    /// <returns></returns>
    public static bool RegisterWlanEvents(DCAdaptersManager manager)
    {
        // Only the first manager is kept; later calls return false and leave the registered one in
        // place.
        bool registered = false;

        m_mut.WaitOne();
        if (m_manager == null)
        {
            m_manager = manager;
            registered = true;
        }
        m_mut.ReleaseMutex();

        return registered;
    }

    /// <summary>
    /// Event handler interface for WLAN device specific events.
    /// </summary>
    /// <param name="adapter"></param>
    public static void RegisterAdapterEvents(DCWlanVInterface adapter)
    {
        m_mut.WaitOne();
        // Duplicates are not checked, so an adapter added twice receives each event twice.
        m_interfaces.Add(adapter);
        m_mut.ReleaseMutex();

        traceSrc.TraceInformation("Adapter Interface registered for events - " + adapter.dcAdapterGuid.ToString("B"));
    }    

    /// <summary>
    /// Event handler interface removal for WLAN device specific events.
    /// </summary>
    /// <param name="adapter"></param>
    public static void UnRegisterAdapterEvents(DCWlanVInterface adapter)
    {
        traceSrc.TraceInformation("Adapter Interface Unregistered for events - " + adapter.dcAdapterGuid.ToString("B"));

        m_mut.WaitOne();
        // Remove drops only the first occurrence; an adapter that is not registered is ignored.
        if (m_interfaces.Contains(adapter))
        {
            m_interfaces.Remove(adapter);
        }
        m_mut.ReleaseMutex();
    }    

    /// <summary>
    /// Registers the adapter whose interface receives the hosted network events.
    /// </summary>
    /// <param name="adapter"></param>
    /// <returns></returns>
    public static bool RegisterAdapterHostedNetworkEvents(DCWlanVInterface adapter)
    {
        traceSrc.TraceInformation("NativeWifi::RegisterAdapterHostedNetworkEvents:  {0} ", adapter);

        m_mut.WaitOne();
        // Only one adapter holds this slot; a later call replaces the earlier one.
        m_hostedNetworkPhyId = adapter.dcAdapterGuid;
        m_mut.ReleaseMutex();

        traceSrc.TraceInformation("Adapter Interface registered for Hosted Network events - " + adapter.dcAdapterGuid.ToString("B"));

        return true;
    }

    /// <summary>
    /// Generate DC events on WLAN events.
    /// </summary>
    /// <param name="intf"></param>
    /// <param name="e"></param>
    /// <param name="desc"></param>
    public static void RaiseDCEvent(Guid intf, DCEventType e, Object desc)
    {
        // The mutex stays held while adapter and manager handlers run, so registration calls from
        // other threads wait until dispatch ends. It is released even when a handler throws.
        m_mut.WaitOne();
        try
        {

        Nullable<Guid> intfFilter;
        // An empty interface GUID routes the event to the hosted network adapter; if none is
        // registered the filter is null and no adapter matches.
        if (intf.Equals(Guid.Empty))
        {
            intfFilter = m_hostedNetworkPhyId;
        }
        else
        {
            intfFilter = intf;
        }

        foreach (DCWlanVInterface dcDevIntf in m_interfaces)
        {
            if (dcDevIntf.dcAdapterGuid == intfFilter)
            {
                // Auto scan failures never reach adapters.
                if (e != DCEventType.DC_Event_Auto_Scan_Fail)
                {
                    dcDevIntf.RaiseDCEvent(e, desc);
                }
            }
        }

        // The manager gets only the Interface_Added through Interface_Changed range, which relies
        // on the order of DCEventType, and it receives the original GUID even when that GUID is
        // empty.
        if (m_manager != null && e >= DCEventType.DC_Event_Interface_Added && e <= DCEventType.DC_Event_Interface_Changed)
        {
            m_manager.RaiseDCEvent(intf, e, desc);
        }
        }
        finally
        {
            m_mut.ReleaseMutex();
        }
    }

    /// <summary>
    /// IDisposable Interface
    /// </summary>
    [HandleProcessCorruptedStateExceptions()]
    protected virtual void Dispose(bool disposing)
    {
        // Both branches close the handle, so a call with false releases it as well.
        if (disposing)
        {
            CloseWlanHandle();
        }
        else
        {
            CloseWlanHandle();
        }
    }

    /// <summary>
    /// IDisposable Interface
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
