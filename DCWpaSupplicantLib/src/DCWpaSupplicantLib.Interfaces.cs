/*
 * Declares the COM interop surface for a native WPA supplicant component. It has a sink class that
 * receives event callbacks and forwards each one to a delegate, an interface that enables tracing
 * to a file, and an adapter interface covering Wi-Fi station, WPS, peer-to-peer group, service
 * discovery and display element commands. Calls on the imported interfaces cross into native code
 * through the COM runtime. Each parameter is marshalled as its attribute states: strings as BSTR,
 * byte arrays as SAFEARRAY of VT_UI1, and device lists as SAFEARRAY of VT_RECORD.
 */
namespace DCWpaSupplicantLib
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterfaceType.None stops the runtime from generating a class interface, so COM sees
    /// only _IDCWpaCtlMsgEvents on this object. FHidden keeps the type out of type-library
    /// browsers.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IDCWpaCtlMsgEvents_SinkHelper : _IDCWpaCtlMsgEvents
    {
        /// <summary>
        /// WpaCtlEvent invokes this delegate; while it stays null, control events are dropped
        /// without error.
        /// </summary>
        public _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler m_WpaCtlEventDelegate;
        /// <summary>
        /// Holds the trace handler separately from the control handler, so a caller can subscribe
        /// to either stream alone.
        /// </summary>
        public _IDCWpaCtlMsgEvents_WpaTraceEventEventHandler m_WpaTraceEventDelegate;
        /// <summary>
        /// Starts at zero from the constructor; the event provider sets it to the cookie Advise returns.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Passes level and msg through unchanged to the control delegate, so the handler sees
        /// exactly what the native side sent.
        /// </summary>
        public void WpaCtlEvent(uint level, string msg)
        {
            // When no handler is assigned, the callback returns normally instead of throwing a
            // NullReferenceException back across the COM boundary.
            if (this.m_WpaCtlEventDelegate != null)
            {
                this.m_WpaCtlEventDelegate(level, msg);
            }
        }

        /// <summary>
        /// Mirrors WpaCtlEvent but routes to the trace delegate, so trace output and control events
        /// reach different handlers.
        /// </summary>
        public void WpaTraceEvent(uint level, string msg)
        {
            if (this.m_WpaTraceEventDelegate != null)
            {
                this.m_WpaTraceEventDelegate(level, msg);
            }
        }

        /// <summary>
        /// The constructor is internal, so only code in this assembly creates sinks; each one
        /// starts with no handlers and no cookie.
        /// </summary>
        internal _IDCWpaCtlMsgEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_WpaCtlEventDelegate = null;
            this.m_WpaTraceEventDelegate = null;
        }

    }

    /// <summary>
    /// ComImport binds this interface to the native object by the Guid shown. FDual means calls can
    /// go through the vtable or through IDispatch by DispId.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("CFDE104A-36AC-4ACE-93BD-6DF65B925118")]
    public interface IDCWpaCtlMsg
    {
        /// <summary>
        /// Sends the path as a BSTR and returns the native uint status unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        uint EnableTrace([In, MarshalAs(UnmanagedType.BStr)] string traceFilepath);
    }


    /// <summary>
    /// For a ComImport interface, vtable slots follow the order of declaration. Reordering,
    /// inserting or removing members shifts every later slot, so vtable calls would reach the wrong
    /// native method even though the DispIds stay the same.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("DFE0D9C6-4CE2-4580-8337-61A2D5A53760")]
    public interface IWpaAdapter
    {
        /// <summary>
        /// Takes the trace level as an enum value and returns a uint status from the native side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        uint Start([In] tag_wpa_trace_level trace_level);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Stop();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void ConfigFile([In, MarshalAs(UnmanagedType.BStr)] string filePath);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        void Scan();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        void ConnectNetwork([In] uint id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        void ConfigNetwork0_PSK([In, MarshalAs(UnmanagedType.BStr)] string ssid, [MarshalAs(UnmanagedType.BStr)] string psk);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        void StartWPSPushButtonControl([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] bssid);
        /// <summary>
        /// pNewPin is an out BSTR filled in by the native side; the marshaller turns it into a
        /// managed string. The int return value is passed back as is.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
        int P2PConnectPeer([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] peerAddr, [In, MarshalAs(UnmanagedType.BStr)] string pin, [In] tag_p2p_wps_method pinMethod, [In] bool skipNegotiation, [In] bool persistent, [MarshalAs(UnmanagedType.BStr)] out string pNewPin);
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        void P2PDiscover([In] uint timeout, tag_p2p_discovery_type type);
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall)]
        void P2PStopDiscover();
        /// <summary>
        /// The get_ prefix together with SpecialName gives the property-getter shape for DispId
        /// 0x12. The discovered flag is passed in, and the result comes back as a SAFEARRAY of
        /// records converted into a tag_p2p_device array.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12), SpecialName]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_RECORD)]
        tag_p2p_device[] get_p2pPeerList([In] bool discovered);
        /// <summary>
        /// Returns a bool and fills two out values: the SSID as a BSTR and the device address as a
        /// byte SAFEARRAY.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)]
        bool P2PGetGOState([MarshalAs(UnmanagedType.BStr)] out string ssid, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] out byte[] devAddr);
        /// <summary>
        /// All eight configuration values are sent as BSTRs, in the positional order declared here.
        /// </summary>
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        void P2PConfig([In, MarshalAs(UnmanagedType.BStr)] string devName, [In, MarshalAs(UnmanagedType.BStr)] string devType, [In, MarshalAs(UnmanagedType.BStr)] string manufacturer, [In, MarshalAs(UnmanagedType.BStr)] string model, [In, MarshalAs(UnmanagedType.BStr)] string modelNum, [In, MarshalAs(UnmanagedType.BStr)] string serialNum, [In, MarshalAs(UnmanagedType.BStr)] string ssidPosix, [In, MarshalAs(UnmanagedType.BStr)] string wps_method);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        void P2PAddGroup([In] bool persistent, [In] int freq);
        [DispId(0x17), MethodImpl(MethodImplOptions.InternalCall)]
        void P2PInvite([In, MarshalAs(UnmanagedType.BStr)] string groupIntf, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] peerAddr, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] goDevAddr);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        void P2PSendProvReq([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] peer, [In] tag_p2p_wps_method provMethod);
        /// <summary>
        /// Sends the BSSID and PIN and returns a BSTR, which is marshalled back as a managed
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string StartWPSPinMethod([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] bssid, [In, MarshalAs(UnmanagedType.BStr)] string pin);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1a)]
        void P2PListen([In] uint timeout);
        [DispId(0x1c), MethodImpl(MethodImplOptions.InternalCall)]
        void P2PCancelConnecting();
        [DispId(0x1d), MethodImpl(MethodImplOptions.InternalCall)]
        bool P2PStartPersitedGroup([In, MarshalAs(UnmanagedType.BStr)] string groupName, [In] int freq);
        [DispId(30), MethodImpl(MethodImplOptions.InternalCall)]
        void P2PConfigPersistedGroup([In, MarshalAs(UnmanagedType.BStr)] string ssid, [In, MarshalAs(UnmanagedType.BStr)] string psk, [In] bool go, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] bssid);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1f)]
        bool P2PInivtePersistedGroup([In, MarshalAs(UnmanagedType.BStr)] string groupName, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] peerAddr);
        /// <summary>
        /// Returns a SAFEARRAY of BSTRs, which is converted into a managed string array.
        /// </summary>
        [DispId(0x20), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)]
        string[] P2PServiceListUpnp();
        [DispId(0x21), MethodImpl(MethodImplOptions.InternalCall)]
        void P2PServiceFlush();
        [DispId(0x22), MethodImpl(MethodImplOptions.InternalCall)]
        int P2PServiceAddUpnp([In] byte version, [In, MarshalAs(UnmanagedType.BStr)] string service);
        [DispId(0x23), MethodImpl(MethodImplOptions.InternalCall)]
        int P2PServiceDelUpnp([In] byte version, [In, MarshalAs(UnmanagedType.BStr)] string service);
        /// <summary>
        /// Takes a peer address, a version byte and a service string, and returns an int from the
        /// native side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x24)]
        int P2PServiceDiscoveryUpnp([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] peerAddr, [In] byte version, [In, MarshalAs(UnmanagedType.BStr)] string service);
        [DispId(0x25), MethodImpl(MethodImplOptions.InternalCall)]
        int P2PServiceDiscoveryCancel([In] int reqId);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x26)]
        void P2PConfigOperation([In] int goIntent, [In] int listenChannel, [In] int opChannel, [In] int listenClass, [In] int opClass);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x27)]
        void EnableHT40Mode([In] bool enable);
        [DispId(40), MethodImpl(MethodImplOptions.InternalCall)]
        int SetDisplayIEsCmd([In, MarshalAs(UnmanagedType.BStr)] string iesCmd);
        /// <summary>
        /// The query and response are each sent as a separate byte SAFEARRAY.
        /// </summary>
        [DispId(0x29), MethodImpl(MethodImplOptions.InternalCall)]
        int P2PServiceAddDnsSD([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] query, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] response);
        [DispId(0x2a), MethodImpl(MethodImplOptions.InternalCall)]
        int P2PServiceDelDnsSD([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] query);
        /// <summary>
        /// Both the peer address and the raw TLV bytes are passed as byte SAFEARRAYs, with no
        /// managed-side parsing.
        /// </summary>
        [DispId(0x2c), MethodImpl(MethodImplOptions.InternalCall)]
        int P2PServiceDiscoveryRaw([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] peerAddr, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] tlvs);
        /// <summary>
        /// subId is a single byte sent alongside the element bytes.
        /// </summary>
        [DispId(0x2d), MethodImpl(MethodImplOptions.InternalCall)]
        int SetDisplayIEs([In] byte subId, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] ie);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2e)]
        int UpdateDisplayIEs();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2f)]
        void EnableDisplay([In] bool enable);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x30)]
        void P2PFlushDeviceList();
    }
}
