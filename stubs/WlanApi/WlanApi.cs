// Stand-in for wlanapi.dll (off Windows): the WLAN client handle, its notification registration, the interface list and interface capabilities; one simulated dual-band Wi-Fi adapter.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Wlan
{
    /// <summary>
    /// The wlanapi calls of NativeWifi, DCAdaptersManager and DCWFDInterfaceImpl, answered from the interfaces below.
    /// </summary>
    internal static partial class NativeMethods
    {
        private static readonly object sync = new object();
        private static readonly List<WLAN_INTERFACE_INFO> interfaces = new List<WLAN_INTERFACE_INFO>
        {
            new WLAN_INTERFACE_INFO { InterfaceGuid = new Guid("6f1c5a3e-2b7d-4c1e-9a0f-5d3b8e7c2a10"), strInterfaceDescription = "Simulated Wi-Fi adapter", isState = 1 }
        };
        // The simulated adapter's PHY types: 802.11a and ac (5 GHz), g (2.4 GHz) and n (both).
        private static readonly uint[] phyTypes = { dot11_phy_type_ofdm, dot11_phy_type_erp, dot11_phy_type_ht, dot11_phy_type_vht };
        private static readonly Dictionary<IntPtr, NativeWlanEventHandler> clients = new Dictionary<IntPtr, NativeWlanEventHandler>();
        private static int nextHandle;

        internal static uint WlanOpenHandle(uint dwClientVersion, IntPtr pReserved, out uint pdwNegotiatedVersion, out IntPtr phClientHandle)
        {
            lock (sync)
            {
                pdwNegotiatedVersion = WLAN_CLIENT_VERSION_VISTA;
                phClientHandle = new IntPtr(++nextHandle);
                clients[phClientHandle] = null;
                return 0;
            }
        }

        internal static uint WlanCloseHandle(IntPtr hClientHandle, IntPtr pReserved)
        {
            lock (sync)
            {
                return clients.Remove(hClientHandle) ? 0u : 6u; // ERROR_INVALID_HANDLE
            }
        }

        internal static uint WlanRegisterNotification(IntPtr hClientHandle, uint dwNotifSource, bool bIgnoreDuplicate, NativeWlanEventHandler funcCallback, IntPtr pCallbackContext, IntPtr pReserved, out uint pdwPrevNotifSource)
        {
            lock (sync)
            {
                NativeWlanEventHandler previous;
                if (!clients.TryGetValue(hClientHandle, out previous))
                {
                    pdwPrevNotifSource = WLAN_NOTIFICATION_SOURCE_NONE;
                    return 6;
                }
                pdwPrevNotifSource = previous == null ? WLAN_NOTIFICATION_SOURCE_NONE : WLAN_NOTIFICATION_SOURCE_ALL;
                clients[hClientHandle] = dwNotifSource == WLAN_NOTIFICATION_SOURCE_NONE ? null : funcCallback;
                return 0;
            }
        }

        /// <summary>
        /// GUID and description of every WLAN interface.
        /// </summary>
        internal static WLAN_INTERFACE_INFO[] EnumInterfaces(IntPtr handle)
        {
            lock (sync)
            {
                return clients.ContainsKey(handle) ? interfaces.ToArray() : new WLAN_INTERFACE_INFO[0];
            }
        }

        /// <summary>
        /// The PHY types of a listed interface; none for another one.
        /// </summary>
        internal static WLAN_INTERFACE_CAPABILITY GetInterfaceCapability(IntPtr handle, Guid interfaceGuid)
        {
            lock (sync)
            {
                WLAN_INTERFACE_CAPABILITY capability = new WLAN_INTERFACE_CAPABILITY();
                if (clients.ContainsKey(handle) && interfaces.Exists(i => i.InterfaceGuid == interfaceGuid))
                {
                    capability.dwNumberOfSupportedPhys = (uint)phyTypes.Length;
                    capability.dot11PhyTypes = (uint[])phyTypes.Clone();
                }
                return capability;
            }
        }
    }
}
