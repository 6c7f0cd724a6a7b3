/*
 * Binds a creatable COM class to managed code: constructing WpaAdapterClass creates the COM object
 * by the CLSID below, and every extern method is routed by the runtime to that object, with no
 * managed body of its own. The methods group by name into plain adapter calls, P2P calls,
 * P2PService calls and display IE calls. Strings cross as BSTRs and byte arrays as SAFEARRAYs of
 * VT_UI1. Results come back as return values or out parameters. The class has no fields, so any
 * state the calls share lives inside the COM object, not on the managed side.
 */
namespace DCWpaSupplicantLib {

    /// <summary>
    /// CLSID used to create the COM object when a WpaAdapterClass is constructed; if no server is
    /// registered under it, construction throws a COMException. ClassInterfaceType.None means no
    /// automatic class interface is exposed, so COM clients reach the object only through
    /// IWpaAdapter and WpaAdapter.
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("6737D319-D20F-4DAF-B321-ECC5E52F692A")]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    public class WpaAdapterClass : IWpaAdapter, WpaAdapter {
        
        /// <summary>
        /// Passes the trace level enum as its underlying integer and returns the uint the COM
        /// method yields; nothing managed checks or interprets that value.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern uint Start([global::System.Runtime.InteropServices.InAttribute()] tag_wpa_trace_level trace_level);
        
        /// <summary>
        /// DispId values are the dispatch ids used for late-bound IDispatch calls, so they have to
        /// match the COM server and must not be renumbered. Stop has no return value, so nothing
        /// managed reports whether the adapter stopped.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Stop();
        
        /// <summary>
        /// The path is copied into a BSTR for the call; a null string is sent as a null BSTR.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ConfigFile([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string filePath);
        
        /// <summary>
        /// Returns nothing, so any scan results have to reach the caller by some path other than
        /// this call.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Scan();
        
        /// <summary>
        /// The id crosses as an unsigned 32-bit value, so any uint, including values above
        /// int.MaxValue, reaches COM unchanged.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ConnectNetwork([global::System.Runtime.InteropServices.InAttribute()] uint id);
        
        /// <summary>
        /// Both strings go out as BSTRs; psk lacks the In attribute that ssid has, but a by-value
        /// string is marshalled in only either way, so the two behave the same.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(8)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ConfigNetwork0_PSK([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ssid, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string psk);
        
        /// <summary>
        /// No arguments and no result; callers get no confirmation from this call that the link
        /// went down.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Disconnect();
        
        /// <summary>
        /// The bssid bytes are copied into a SAFEARRAY of VT_UI1; a null array is sent as a null
        /// SAFEARRAY rather than an empty one, and the length is not checked here.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(13)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void StartWPSPushButtonControl([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] bssid);
        
        /// <summary>
        /// Returns an int from COM and hands back pNewPin as a new managed string copied from the
        /// returned BSTR; skipNegotiation and persistent cross as VARIANT_BOOL values, true as -1
        /// and false as 0.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(14)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PConnectPeer([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peerAddr, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pin, [global::System.Runtime.InteropServices.InAttribute()] tag_p2p_wps_method pinMethod, [global::System.Runtime.InteropServices.InAttribute()] bool skipNegotiation, [global::System.Runtime.InteropServices.InAttribute()] bool persistent, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pNewPin);
        
        /// <summary>
        /// timeout is an unsigned 32-bit value and type an enum passed as its integer; no range
        /// check happens before the values reach COM.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(15)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PDiscover([global::System.Runtime.InteropServices.InAttribute()] uint timeout, tag_p2p_discovery_type type);
        
        /// <summary>
        /// Takes no arguments; the managed side keeps no discovery flag, so a call without a prior
        /// P2PDiscover is not guarded here.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(16)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PStopDiscover();
        
        /// <summary>
        /// The COM method returns a SAFEARRAY of VT_RECORD, which the marshaller unpacks into a new
        /// tag_p2p_device[] with one element per record, or null for a null SAFEARRAY. SpecialName
        /// marks the method as a property getter, and discovered is passed as a VARIANT_BOOL.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(18)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_RECORD)]
        public virtual extern tag_p2p_device[] get_p2pPeerList([global::System.Runtime.InteropServices.InAttribute()] bool discovered);
        
        /// <summary>
        /// Returns a bool and fills two out parameters: ssid as a managed string copied from a BSTR
        /// and devAddr as a new byte[] built from a VT_UI1 SAFEARRAY; either may come back null.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(19)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool P2PGetGOState([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string ssid, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] out byte[] devAddr);
        
        /// <summary>
        /// All eight strings travel as separate BSTRs in the declared order, so swapping two
        /// arguments compiles fine but sends the wrong field to COM.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(21)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PConfig([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string devName, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string devType, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string manufacturer, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string model, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string modelNum, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string serialNum, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ssidPosix, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string wps_method);
        
        /// <summary>
        /// freq is a signed int passed as is and persistent a VARIANT_BOOL; nothing here validates
        /// the frequency.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(22)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PAddGroup([global::System.Runtime.InteropServices.InAttribute()] bool persistent, [global::System.Runtime.InteropServices.InAttribute()] int freq);
        
        /// <summary>
        /// groupIntf is a BSTR and both addresses are VT_UI1 SAFEARRAYs; peerAddr and goDevAddr
        /// share a type, so only the declared order keeps them apart.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(23)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PInvite([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string groupIntf, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peerAddr, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] goDevAddr);
        
        /// <summary>
        /// peer is marshalled as a byte SAFEARRAY and provMethod as the integer of
        /// tag_p2p_wps_method, the same enum P2PConnectPeer takes for pinMethod.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(24)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PSendProvReq([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peer, [global::System.Runtime.InteropServices.InAttribute()] tag_p2p_wps_method provMethod);
        
        /// <summary>
        /// The COM method returns a BSTR, which the marshaller copies into a managed string and
        /// then frees; a null BSTR comes back as null.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(25)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string StartWPSPinMethod([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] bssid, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pin);
        
        /// <summary>
        /// timeout is unsigned 32-bit, like the one P2PDiscover takes, and is passed without
        /// conversion.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(26)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PListen([global::System.Runtime.InteropServices.InAttribute()] uint timeout);
        
        /// <summary>
        /// No arguments or result, so nothing managed confirms that a pending connect was
        /// cancelled.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(28)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PCancelConnecting();
        
        /// <summary>
        /// Keep the name exactly as written: the class implements IWpaAdapter and WpaAdapter by
        /// these method names, so changing one breaks that match. Returns the bool reported by COM;
        /// groupName is a BSTR and freq a signed int.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(29)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool P2PStartPersitedGroup([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string groupName, [global::System.Runtime.InteropServices.InAttribute()] int freq);
        
        /// <summary>
        /// ssid and psk go as BSTRs, go as a VARIANT_BOOL and bssid as a VT_UI1 SAFEARRAY; the two
        /// strings share a type, so their order must follow the declaration.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(30)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PConfigPersistedGroup([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ssid, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string psk, [global::System.Runtime.InteropServices.InAttribute()] bool go, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] bssid);
        
        /// <summary>
        /// As with P2PStartPersitedGroup, the exact name is what ties this method to the interfaces
        /// it implements; returns the bool reported by COM.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(31)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool P2PInivtePersistedGroup([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string groupName, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peerAddr);
        
        /// <summary>
        /// The COM method returns a SAFEARRAY of BSTRs; each element becomes a managed string in a
        /// new string[], and the marshaller releases the SAFEARRAY.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(32)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_BSTR)]
        public virtual extern string[] P2PServiceListUpnp();
        
        /// <summary>
        /// No arguments or result; there is no managed service list to clear alongside it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(33)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PServiceFlush();
        
        /// <summary>
        /// version is an unsigned byte, so only 0 to 255 can be passed, and service a BSTR; the int
        /// result is returned unchanged from COM.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(34)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceAddUpnp([global::System.Runtime.InteropServices.InAttribute()] byte version, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string service);
        
        /// <summary>
        /// Takes the same version and service pair as P2PServiceAddUpnp, so callers can pass back
        /// exactly the values they added.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(35)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceDelUpnp([global::System.Runtime.InteropServices.InAttribute()] byte version, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string service);
        
        /// <summary>
        /// peerAddr crosses as a VT_UI1 SAFEARRAY, version as a byte and service as a BSTR; the int
        /// result is returned unchanged.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(36)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceDiscoveryUpnp([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peerAddr, [global::System.Runtime.InteropServices.InAttribute()] byte version, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string service);
        
        /// <summary>
        /// reqId is a signed int passed straight through; nothing here checks it against any
        /// earlier result.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(37)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceDiscoveryCancel([global::System.Runtime.InteropServices.InAttribute()] int reqId);
        
        /// <summary>
        /// All five arguments are ints, so the compiler cannot catch a swap; callers must keep the
        /// declared order of goIntent, listenChannel, opChannel, listenClass and opClass.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(38)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PConfigOperation([global::System.Runtime.InteropServices.InAttribute()] int goIntent, [global::System.Runtime.InteropServices.InAttribute()] int listenChannel, [global::System.Runtime.InteropServices.InAttribute()] int opChannel, [global::System.Runtime.InteropServices.InAttribute()] int listenClass, [global::System.Runtime.InteropServices.InAttribute()] int opClass);
        
        /// <summary>
        /// enable is marshalled as VARIANT_BOOL, so true reaches COM as -1 and false as 0.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(39)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void EnableHT40Mode([global::System.Runtime.InteropServices.InAttribute()] bool enable);
        
        /// <summary>
        /// iesCmd is sent as a BSTR; the int result comes straight from COM.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(40)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetDisplayIEsCmd([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string iesCmd);
        
        /// <summary>
        /// query and response become two separate VT_UI1 SAFEARRAYs, each copied from its managed
        /// array before the call.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(41)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceAddDnsSD([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] query, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] response);
        
        /// <summary>
        /// Takes only the query bytes, not the response that P2PServiceAddDnsSD also received.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(42)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceDelDnsSD([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] query);
        
        /// <summary>
        /// Both byte arrays become VT_UI1 SAFEARRAYs; unlike P2PServiceDiscoveryUpnp, the request
        /// is given as raw bytes rather than a version and a string.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(44)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int P2PServiceDiscoveryRaw([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] peerAddr, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] tlvs);
        
        /// <summary>
        /// subId is an unsigned byte and ie a VT_UI1 SAFEARRAY; the int result is returned
        /// unchanged.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(45)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int SetDisplayIEs([global::System.Runtime.InteropServices.InAttribute()] byte subId, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] ie);
        
        /// <summary>
        /// Has no parameters, so whatever it updates must come from state already held inside the
        /// COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(46)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int UpdateDisplayIEs();
        
        /// <summary>
        /// enable crosses as a VARIANT_BOOL, like the flag EnableHT40Mode takes.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(47)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void EnableDisplay([global::System.Runtime.InteropServices.InAttribute()] bool enable);

        /// <summary>
        /// No arguments or result; arrays returned earlier by get_p2pPeerList are managed copies,
        /// so they stay in the caller's hands whatever this call does.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(48)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void P2PFlushDeviceList();
    }
}
