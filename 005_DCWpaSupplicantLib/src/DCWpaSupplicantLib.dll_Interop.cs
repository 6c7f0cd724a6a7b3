namespace DCWpaSupplicantLib {


    /// <summary>
    /// This is a dispatch-only event source interface. The native side raises the events by DISPID,
    /// so the DispId values, not the method names or their order, bind each call to its handler.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("D239C895-2015-41B6-95C9-55D5BEF01071")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface _IDCWpaCtlMsgEvents {
        
        /// <summary>
        /// DISPID 1 carries status messages. level is passed as a raw uint, not as
        /// tag_wpa_trace_level, so a handler may receive values outside that enum.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void WpaCtlEvent([global::System.Runtime.InteropServices.InAttribute()] uint level, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string msg);
        
        /// <summary>
        /// DISPID 2 carries trace messages and has the same signature as WpaCtlEvent. The two are
        /// told apart only by DISPID.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void WpaTraceEvent([global::System.Runtime.InteropServices.InAttribute()] uint level, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string msg);
    }

    /// <summary>
    /// Handler delegate for WpaCtlEvent. Its parameter types and BSTR marshalling must stay
    /// identical to the interface method, or the event sink cannot bind it.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler([global::System.Runtime.InteropServices.InAttribute()] uint level, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string msg);

    /// <summary>
    /// Handler delegate for WpaTraceEvent, with the same signature constraints as the WpaCtlEvent
    /// handler.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IDCWpaCtlMsgEvents_WpaTraceEventEventHandler([global::System.Runtime.InteropServices.InAttribute()] uint level, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string msg);

    /// <summary>
    /// This is a COM-imported coclass. Creating it activates the component registered under this
    /// CLSID. Each extern member is dispatched by its DispId, so the numbers must stay as the type
    /// library defines them. The gaps in the sequence are simply not bound here.
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("6737D319-D20F-4DAF-B321-ECC5E52F692A")]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    public class WpaAdapterClass : IWpaAdapter, WpaAdapter {
        
        /// <summary>
        /// The trace level sent here is tag_wpa_trace_level, whose values run from 0 to 5, plus 10
        /// to turn tracing off. The returned uint is passed back unchanged.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern uint Start([global::System.Runtime.InteropServices.InAttribute()] tag_wpa_trace_level trace_level);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Stop();
        
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ConfigFile([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string filePath);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Scan();
        
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ConnectNetwork([global::System.Runtime.InteropServices.InAttribute()] uint id);
        
        /// <summary>
        /// Both strings are marshalled as BSTR. The ssid is marked In, while psk has no direction
        /// attribute, so it takes the default in-only behaviour for a by-value string.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(8)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ConfigNetwork0_PSK([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ssid, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string psk);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Disconnect();
        
        /// <summary>
        /// The bssid is sent as a SAFEARRAY of bytes (VT_UI1). A null array is marshalled as a null
        /// SAFEARRAY, and any length check belongs to the native side.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(13)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void StartWPSPushButtonControl([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] bssid);
        
        /// <summary>
        /// pNewPin is an out BSTR and is always assigned on return, possibly to null. pinMethod
        /// uses the tag_p2p_wps_method values, where 0 means not ready and 4 means push-button.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(14)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PConnectPeer([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peerAddr, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pin, [global::System.Runtime.InteropServices.InAttribute()] tag_p2p_wps_method pinMethod, [global::System.Runtime.InteropServices.InAttribute()] bool skipNegotiation, [global::System.Runtime.InteropServices.InAttribute()] bool persistent, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pNewPin);
        
        /// <summary>
        /// The timeout is unsigned. type selects full, social-only or progressive search, with
        /// values 0 to 2.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(15)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PDiscover([global::System.Runtime.InteropServices.InAttribute()] uint timeout, tag_p2p_discovery_type type);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(16)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PStopDiscover();
        
        /// <summary>
        /// The return is a SAFEARRAY of VT_RECORD, so each element is converted through the
        /// tag_p2p_device layout declared below. That struct and the record in the type library
        /// must change together.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(18)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_RECORD)]
        public virtual extern tag_p2p_device[] get_p2pPeerList([global::System.Runtime.InteropServices.InAttribute()] bool discovered);
        
        /// <summary>
        /// Both outputs are out parameters, so callers must not rely on them keeping any earlier
        /// contents. The bool return is surfaced as the method result.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(19)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool P2PGetGOState([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string ssid, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] out byte[] devAddr);
        
        /// <summary>
        /// Every device attribute is a separate BSTR in fixed positional order. Swapping two string
        /// arguments still compiles but sends the wrong field.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(21)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PConfig([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string devName, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string devType, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string manufacturer, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string model, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string modelNum, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string serialNum, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ssidPosix, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string wps_method);
        
        /// <summary>
        /// freq is a signed int that is passed through unchanged. Its meaning, including what 0
        /// does, is defined by the native side.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(22)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PAddGroup([global::System.Runtime.InteropServices.InAttribute()] bool persistent, [global::System.Runtime.InteropServices.InAttribute()] int freq);
        
        /// <summary>
        /// peerAddr and goDevAddr have the same type, so swapping them still compiles. Keep the
        /// order peer first, then group owner.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(23)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PInvite([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string groupIntf, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peerAddr, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] goDevAddr);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(24)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PSendProvReq([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peer, [global::System.Runtime.InteropServices.InAttribute()] tag_p2p_wps_method provMethod);
        
        /// <summary>
        /// The PIN result is returned as a BSTR.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(25)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string StartWPSPinMethod([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] bssid, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pin);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(26)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PListen([global::System.Runtime.InteropServices.InAttribute()] uint timeout);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(28)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PCancelConnecting();
        
        /// <summary>
        /// The member name is spelled as in the type library. Renaming it on the managed side does
        /// not matter for binding, which goes by DispId 29.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(29)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool P2PStartPersitedGroup([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string groupName, [global::System.Runtime.InteropServices.InAttribute()] int freq);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(30)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PConfigPersistedGroup([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ssid, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string psk, [global::System.Runtime.InteropServices.InAttribute()] bool go, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] bssid);
        
        /// <summary>
        /// The misspelled name is kept as declared. Binding goes by DispId 31.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(31)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool P2PInivtePersistedGroup([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string groupName, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peerAddr);
        
        /// <summary>
        /// Returns a SAFEARRAY of BSTR. It can be empty or null, so callers should check both.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(32)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_BSTR)]
        public virtual extern string[] P2PServiceListUpnp();
        
        [global::System.Runtime.InteropServices.DispIdAttribute(33)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PServiceFlush();
        
        /// <summary>
        /// version is a single byte. The int result is returned unchanged for the caller to
        /// interpret.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(34)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceAddUpnp([global::System.Runtime.InteropServices.InAttribute()] byte version, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string service);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(35)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceDelUpnp([global::System.Runtime.InteropServices.InAttribute()] byte version, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string service);
        
        /// <summary>
        /// The int result is a request identifier to pass to P2PServiceDiscoveryCancel.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(36)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceDiscoveryUpnp([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peerAddr, [global::System.Runtime.InteropServices.InAttribute()] byte version, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string service);
        
        /// <summary>
        /// reqId should be a value returned by one of the service discovery calls.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(37)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceDiscoveryCancel([global::System.Runtime.InteropServices.InAttribute()] int reqId);
        
        /// <summary>
        /// All five values are signed ints passed positionally. The listen and operating channel
        /// arguments sit next to their class arguments in a different order, so check the argument
        /// order carefully.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(38)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PConfigOperation([global::System.Runtime.InteropServices.InAttribute()] int goIntent, [global::System.Runtime.InteropServices.InAttribute()] int listenChannel, [global::System.Runtime.InteropServices.InAttribute()] int opChannel, [global::System.Runtime.InteropServices.InAttribute()] int listenClass, [global::System.Runtime.InteropServices.InAttribute()] int opClass);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(39)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void EnableHT40Mode([global::System.Runtime.InteropServices.InAttribute()] bool enable);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(40)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetDisplayIEsCmd([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string iesCmd);
        
        /// <summary>
        /// query and response are raw byte arrays marshalled as VT_UI1 SAFEARRAYs, so no encoding
        /// is applied on the managed side.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(41)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceAddDnsSD([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] query, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] response);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(42)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceDelDnsSD([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] query);
        
        /// <summary>
        /// tlvs is sent as raw bytes with no managed validation.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(44)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceDiscoveryRaw([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peerAddr, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] tlvs);
        
        /// <summary>
        /// subId chooses which display element the bytes are stored under. UpdateDisplayIEs is a
        /// separate call.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(45)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetDisplayIEs([global::System.Runtime.InteropServices.InAttribute()] byte subId, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] ie);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(46)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int UpdateDisplayIEs();
        
        [global::System.Runtime.InteropServices.DispIdAttribute(47)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void EnableDisplay([global::System.Runtime.InteropServices.InAttribute()] bool enable);

        [global::System.Runtime.InteropServices.DispIdAttribute(48)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PFlushDeviceList();
    }

    /// <summary>
    /// This record is packed to 4 while tag_p2p_device is packed to 8. Each Pack value has to match
    /// its own native record, so do not unify them.
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("BE95CA71-C90C-4186-86AB-4CE7C35EDD4A")]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
    public struct tag_sta_info {

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
        public byte[] mac;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string name;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string type;
    }

    /// <summary>
    /// The field order, the types and Pack=8 must match the record with this GUID in the type
    /// library, because the peer list comes back as a SAFEARRAY of VT_RECORD and the marshaller
    /// copies each element by this layout. Reordering, adding or resizing a field shifts every
    /// later field, so the BSTR and SAFEARRAY fields would be read from the wrong offsets.
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("FB580C8B-F8F5-49DC-915C-DF1A1CCE3589")]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack=8)]
    public struct tag_p2p_device {

        /// <summary>
        /// The field is 64-bit, and together with Pack=8 this fixes the alignment of everything
        /// after it.
        /// </summary>
        public long last_seen;

        public int listen_freq;

        public tag_p2p_wps_method wps_method;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
        public byte[] p2p_device_addr;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string pri_dev_type;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string device_name;

        /// <summary>
        /// config_methods is a 16-bit value. Widening it would move dev_capab and group_capab.
        /// </summary>
        public short config_methods;

        public byte dev_capab;

        public byte group_capab;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
        public byte[] interface_addr;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
        public byte[] member_in_go_dev;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
        public byte[] member_in_go_iface;

        public int go_neg_req_sent;

        public tag_p2p_go_state go_state;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
        public byte[] intended_addr;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string country;

        public int oper_freq;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string oper_ssid;

        /// <summary>
        /// req_config_methods is a 16-bit value, like config_methods.
        /// </summary>
        public short req_config_methods;

        public int flags;

        public int status;

        public int wait_count;

        public int invitation_reqs;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string manufacturer;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string model_name;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string model_number;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string serial_number;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
        public byte[] displayIEs;
    }

    /// <summary>
    /// The layout is sequential with Pack=4, so the field order and widths have to match the native
    /// record. The flag fields (p2p, secured, wpa, wpa2, wps) are 16-bit shorts, not bools, and
    /// widening them would shift the type field.
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("A4BE8777-295B-496A-87A8-69A65E2EC176")]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
    public struct tag_WPA_BSS {

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
        public byte[] bssid;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string ssid;

        public int freq;

        public int qual;

        public short p2p;

        public short secured;

        public short wpa;

        public short wpa2;

        public short wps;

        public wpa_dot11_bsstype type;
    }

    /// <summary>
    /// These values are sent to P2PDiscover and must match the native enumeration.
    /// </summary>
    public enum tag_p2p_discovery_type {

        DC_P2P_FIND_START_WITH_FULL = 0,

        DC_P2P_FIND_ONLY_SOCIAL = 1,

        DC_P2P_FIND_PROGRESSIVE = 2,
    }

    /// <summary>
    /// These values come back in tag_p2p_device.go_state. 0 means the owner role is unknown.
    /// </summary>
    public enum tag_p2p_go_state {

        DC_UNKNOWN_GO = 0,

        DC_LOCAL_GO = 1,

        DC_REMOTE_GO = 2,
    }

    /// <summary>
    /// These values are used both as an input to the connect and provisioning calls and as a field
    /// of tag_p2p_device. Renumbering them breaks both directions.
    /// </summary>
    public enum tag_p2p_wps_method {

        DC_WPS_NOT_READY = 0,

        DC_WPS_PIN_LABEL = 1,

        DC_WPS_PIN_DISPLAY = 2,

        DC_WPS_PIN_KEYPAD = 3,

        DC_WPS_PBC = 4,
    }

    /// <summary>
    /// These connection states are ordered from disconnected (0) to completed (8). Comparisons such
    /// as "at least associated" depend on that order.
    /// </summary>
    public enum tag_wpa_states {

        WPA_DISCONNECTED = 0,

        WPA_INACTIVE = 1,

        WPA_SCANNING = 2,

        WPA_AUTHENTICATING = 3,

        WPA_ASSOCIATING = 4,

        WPA_ASSOCIATED = 5,

        WPA_4WAY_HANDSHAKE = 6,

        WPA_GROUP_HANDSHAKE = 7,

        WPA_COMPLETED = 8,
    }

    /// <summary>
    /// Values 0 to 5 rise with severity. MSG_TRACE_NONE is 10, not 6, so code that counts levels
    /// contiguously will skip it.
    /// </summary>
    public enum tag_wpa_trace_level {

        MSG_EXCESSIVE = 0,

        MSG_MSGDUMP = 1,

        MSG_DEBUG = 2,

        MSG_INFO = 3,

        MSG_WARNING = 4,

        MSG_ERROR = 5,

        MSG_TRACE_NONE = 10,
    }

    /// <summary>
    /// Only two BSS types are declared, independent (0) and infrastructure (1). Any other native
    /// value arrives as an undeclared enum number.
    /// </summary>
    public enum wpa_dot11_bsstype {

        dot11_BSS_type_independent = 0,

        dot11_BSS_type_infrastructure = 1,
    }
}
