/*
 * Adds the wlanapi.dll constants and sequential record layouts to the partial NativeMethods class,
 * where the P/Invoke wrappers marshal native buffers into them.
 */
using System;
using System.Runtime.InteropServices;

namespace Wlan
{
    /// <summary>
    /// wlanapi.dll constants and records, shared by the P/Invoke declarations and their stand-in.
    /// </summary>
    internal static partial class NativeMethods
    {
        internal const uint WLAN_CLIENT_VERSION_VISTA = 2;
        internal const uint WLAN_NOTIFICATION_SOURCE_NONE = 0;
        internal const uint WLAN_NOTIFICATION_SOURCE_ACM = 0x08;
        internal const uint WLAN_NOTIFICATION_SOURCE_ALL = 0xFFFF;
        /// <summary>
        /// Notification codes are numbered per source, so compare NotificationCode with these only
        /// when NotificationSource is the ACM source.
        /// </summary>
        internal const uint wlan_notification_acm_autoconf_enabled = 1;
        internal const uint wlan_notification_acm_autoconf_disabled = 2;
        internal const uint wlan_notification_acm_scan_fail = 8;
        internal const uint wlan_notification_acm_interface_arrival = 13;
        internal const uint wlan_notification_acm_interface_removal = 14;
        // DOT11_PHY_TYPE: 802.11a, g, n and ac.
        internal const uint dot11_phy_type_ofdm = 4;
        internal const uint dot11_phy_type_erp = 6;
        internal const uint dot11_phy_type_ht = 7;
        internal const uint dot11_phy_type_vht = 8;

        /// <summary>
        /// pData points to dwDataSize bytes that wlanapi owns, valid only during the callback that
        /// receives this record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WLAN_NOTIFICATION_DATA
        {
            public uint NotificationSource;
            public uint NotificationCode;
            public Guid InterfaceGuid;
            public uint dwDataSize;
            public IntPtr pData;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WLAN_INTERFACE_INFO
        {
            public Guid InterfaceGuid;
            /// <summary>
            /// With CharSet.Unicode this is an inline 256-character buffer of 512 bytes, making the
            /// record 532 bytes, the stride EnumInterfaces steps by.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string strInterfaceDescription;
            public int isState;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct WLAN_INTERFACE_CAPABILITY
        {
            public int interfaceType;
            public int bDot11DSupported;
            public uint dwMaxDesiredSsidListSize;
            public uint dwMaxDesiredBssidListSize;
            /// <summary>
            /// Only the first dwNumberOfSupportedPhys entries of dot11PhyTypes hold PHY types to
            /// compare with the dot11_phy_type constants. A default record from a failed query has
            /// a null array.
            /// </summary>
            public uint dwNumberOfSupportedPhys;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] // WLAN_MAX_PHY_INDEX
            public uint[] dot11PhyTypes;
        }
    }
}
