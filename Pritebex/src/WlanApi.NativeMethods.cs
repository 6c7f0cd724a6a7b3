/*
 * Declares the wlanapi.dll client calls and wraps the enumeration and capability queries so
 * callers get managed copies. Each wrapper frees the buffer wlanapi allocated in a finally block
 * and turns a failing call into an empty result. The handle passed in comes from WlanOpenHandle
 * and is released with WlanCloseHandle.
 */
using System;
using System.Runtime.InteropServices;

namespace Wlan
{
    /// <summary>
    /// wlanapi.dll entry points.
    /// </summary>
    internal static partial class NativeMethods
    {
        /// <summary>
        /// Each call returns a Win32 error code, 0 meaning success; the wrappers below test only
        /// for nonzero.
        /// </summary>
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanOpenHandle(uint dwClientVersion, IntPtr pReserved, out uint pdwNegotiatedVersion, out IntPtr phClientHandle);

        [DllImport("wlanapi.dll")]
        internal static extern uint WlanCloseHandle(IntPtr hClientHandle, IntPtr pReserved);

        /// <summary>
        /// The marshalled callback is not kept alive by this call; the caller must hold a reference
        /// to the delegate for as long as the registration lasts.
        /// </summary>
        [DllImport("wlanapi.dll")]
        internal static extern uint WlanRegisterNotification(IntPtr hClientHandle, uint dwNotifSource, bool bIgnoreDuplicate, NativeWlanEventHandler funcCallback, IntPtr pCallbackContext, IntPtr pReserved, out uint pdwPrevNotifSource);

        [DllImport("wlanapi.dll")]
        internal static extern uint WlanEnumInterfaces(IntPtr hClientHandle, IntPtr pReserved, out IntPtr ppInterfaceList);

        [DllImport("wlanapi.dll")]
        internal static extern uint WlanGetInterfaceCapability(IntPtr hClientHandle, ref Guid pInterfaceGuid, IntPtr pReserved, out IntPtr ppCapability);

        [DllImport("wlanapi.dll")]
        internal static extern void WlanFreeMemory(IntPtr pMemory);

        /// <summary>
        /// GUID and description of every WLAN interface (WLAN_INTERFACE_INFO_LIST).
        /// </summary>
        internal static WLAN_INTERFACE_INFO[] EnumInterfaces(IntPtr handle)
        {
            IntPtr list;
            // Failure returns an empty array, so callers cannot tell an error from a machine with
            // no WLAN interfaces.
            if (WlanEnumInterfaces(handle, IntPtr.Zero, out list) != 0)
                return new WLAN_INTERFACE_INFO[0];
            try
            {
                // The list starts with two 4-byte counts, dwNumberOfItems then dwIndex, so entries
                // begin at offset 8. With the 532-byte entry, entry 1 starts at 540.
                int count = Marshal.ReadInt32(list);
                WLAN_INTERFACE_INFO[] result = new WLAN_INTERFACE_INFO[count];
                int size = Marshal.SizeOf(typeof(WLAN_INTERFACE_INFO));
                for (int i = 0; i < count; i++)
                {
                    result[i] = (WLAN_INTERFACE_INFO)Marshal.PtrToStructure(new IntPtr(list.ToInt64() + 8 + i * size), typeof(WLAN_INTERFACE_INFO));
                }
                return result;
            }
            finally
            {
                WlanFreeMemory(list);
            }
        }

        /// <summary>
        /// Capabilities of one WLAN interface, with its supported PHY types; none when wlanapi fails.
        /// </summary>
        internal static WLAN_INTERFACE_CAPABILITY GetInterfaceCapability(IntPtr handle, Guid interfaceGuid)
        {
            IntPtr capability;
            if (WlanGetInterfaceCapability(handle, ref interfaceGuid, IntPtr.Zero, out capability) != 0)
                return new WLAN_INTERFACE_CAPABILITY();
            try
            {
                return (WLAN_INTERFACE_CAPABILITY)Marshal.PtrToStructure(capability, typeof(WLAN_INTERFACE_CAPABILITY));
            }
            finally
            {
                WlanFreeMemory(capability);
            }
        }
    }
}
