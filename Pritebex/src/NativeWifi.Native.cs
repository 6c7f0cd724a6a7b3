/*
 * Opens a wlanapi client handle, registers a callback for every notification source, and turns
 * selected ACM interface notifications into DC events. The constructor leaves m_hWlanClient unset
 * when wlanapi cannot be loaded or the open call fails. CloseWlanHandle undoes both steps in
 * reverse order and drops the callback delegate. The handle and the delegate field are the shared
 * state between these methods.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using WLAN = Wlan.NativeMethods;

/// <summary>
/// Native half of NativeWifi: the wlanapi client handle and its notification callback.
/// </summary>
partial class NativeWifi
{
    private unsafe NativeWifi()
    {
        // Without wlanapi (not Windows, or the WLAN service stopped) the handle stays null, and
        // GetWlanHandle reports that as a DCException.
        try
        {
            uint negotiatedVersion;
            IntPtr handle;
            // A nonzero result is a Win32 error code; the method then returns before m_hWlanClient
            // is assigned and before any callback is registered.
            if (WLAN.WlanOpenHandle(WLAN.WLAN_CLIENT_VERSION_VISTA, IntPtr.Zero, out negotiatedVersion, out handle) != 0)
            {
                traceSrc.TraceEvent(TraceEventType.Error, 0, "WlanOpenHandle failed");
                return;
            }
            m_hWlanClient = (void*)handle;

            // The delegate is kept in a field so the collector does not free the callback.
            wlanEventHandler = new NativeWlanEventHandler(OnWlanNotification);
            uint prevSource;
            WLAN.WlanRegisterNotification(handle, WLAN.WLAN_NOTIFICATION_SOURCE_ALL, false, wlanEventHandler, IntPtr.Zero, IntPtr.Zero, out prevSource);
        }
        catch (Exception e)
        {
            // DllNotFoundException / EntryPointNotFoundException off Windows.
            traceSrc.TraceEvent(TraceEventType.Warning, 0, "wlanapi not available: " + e.Message);
            m_hWlanClient = null;
        }
    }

    private unsafe void CloseWlanHandle()
    {
        if (m_hWlanClient != null)
        {
            IntPtr handle = (IntPtr)m_hWlanClient;
            // Clearing the field first makes a repeated call a no-op, even if the native calls
            // below throw.
            m_hWlanClient = null;
            try
            {
                uint prevSource;
                // Notifications are unregistered with source NONE before the handle is closed, so
                // no callback arrives on a closed handle.
                WLAN.WlanRegisterNotification(handle, WLAN.WLAN_NOTIFICATION_SOURCE_NONE, false, null, IntPtr.Zero, IntPtr.Zero, out prevSource);
                WLAN.WlanCloseHandle(handle, IntPtr.Zero);
            }
            catch (Exception e)
            {
                traceSrc.TraceEvent(TraceEventType.Error, 0, e.Message);
            }
        }
        // This runs on every path, including when no handle was ever opened.
        wlanEventHandler = null;
    }

    /// <summary>
    /// Translates ACM interface arrival/removal notifications into DC interface events.
    /// </summary>
    private void OnWlanNotification(IntPtr pNotificationData, IntPtr context)
    {
        if (pNotificationData == IntPtr.Zero)
            return;
        WLAN.WLAN_NOTIFICATION_DATA data = (WLAN.WLAN_NOTIFICATION_DATA)Marshal.PtrToStructure(pNotificationData, typeof(WLAN.WLAN_NOTIFICATION_DATA));
        // Notifications from sources other than ACM are ignored, even though registration asked
        // for all sources.
        if (data.NotificationSource != WLAN.WLAN_NOTIFICATION_SOURCE_ACM)
            return;
        switch (data.NotificationCode)
        {
            case WLAN.wlan_notification_acm_interface_arrival:
                RaiseDCEvent(data.InterfaceGuid, Pritebex.DCWlan.DCEventType.DC_Event_Interface_Added, data.InterfaceGuid);
                break;
            case WLAN.wlan_notification_acm_interface_removal:
                RaiseDCEvent(data.InterfaceGuid, Pritebex.DCWlan.DCEventType.DC_Event_Interface_Removed, data.InterfaceGuid);
                break;
            case WLAN.wlan_notification_acm_autoconf_enabled:
            // Both autoconf codes fall through to one Interface_Changed event.
            case WLAN.wlan_notification_acm_autoconf_disabled:
                RaiseDCEvent(data.InterfaceGuid, Pritebex.DCWlan.DCEventType.DC_Event_Interface_Changed, data.InterfaceGuid);
                break;
            // ACM codes not listed here raise no event.
            case WLAN.wlan_notification_acm_scan_fail:
                RaiseDCEvent(data.InterfaceGuid, Pritebex.DCWlan.DCEventType.DC_Event_Auto_Scan_Fail, data.InterfaceGuid);
                break;
        }
    }
}
