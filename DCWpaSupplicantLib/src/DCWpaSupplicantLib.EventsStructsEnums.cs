/*
 * Declares the managed side of a COM type library: a dispatch-only event interface with two
 * callbacks, a delegate type matching each callback, three record structs and six enums. Data
 * comes in from the COM side. Events carry a numeric level plus a BSTR message. The structs are
 * marshaled field by field in declaration order, with strings as BSTRs and byte arrays as
 * SAFEARRAYs of unsigned bytes. Nothing here holds state or runs logic, so the field order,
 * packing, DISPIDs and enum values must match the type library exactly.
 */
namespace DCWpaSupplicantLib {

    /// <summary>
    /// Because the interface is IDispatch-only, calls are bound by DISPID rather than by vtable
    /// slot. The DispId values below, not the method order, pick which method receives each event,
    /// so changing them stops delivery.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("D239C895-2015-41B6-95C9-55D5BEF01071")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface _IDCWpaCtlMsgEvents {
        
        /// <summary>
        /// InternalCall marks the body as supplied by the runtime's COM interop layer, not by
        /// managed code. The level arrives as a plain uint, so nothing here checks it against
        /// tag_wpa_trace_level.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void WpaCtlEvent([global::System.Runtime.InteropServices.InAttribute()] uint level, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string msg);
        
        /// <summary>
        /// Same signature as WpaCtlEvent but bound to DISPID 2, so a sink tells the two message
        /// streams apart only by which method is invoked.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void WpaTraceEvent([global::System.Runtime.InteropServices.InAttribute()] uint level, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string msg);
    }

    /// <summary>
    /// Mirrors the WpaCtlEvent signature so a handler can be attached per event; ComVisible(false)
    /// keeps the delegate out of any exported type library.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler([global::System.Runtime.InteropServices.InAttribute()] uint level, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string msg);

    /// <summary>
    /// Counterpart for WpaTraceEvent with an identical shape, so a single handler method can serve
    /// either event.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IDCWpaCtlMsgEvents_WpaTraceEventEventHandler([global::System.Runtime.InteropServices.InAttribute()] uint level, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string msg);

    /// <summary>
    /// Pack=4 caps field alignment at four bytes. The native layout here is three pointer-sized
    /// fields in this order, so reordering or inserting a field shifts every offset after it.
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("BE95CA71-C90C-4186-86AB-4CE7C35EDD4A")]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
    public struct tag_sta_info {

        /// <summary>
        /// Marshaled as a SAFEARRAY of VT_UI1, so the array's length travels with the data instead
        /// of being fixed by the struct layout.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
        public byte[] mac;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string name;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string type;
    }

    /// <summary>
    /// Pack=8, unlike the other two structs, lets the leading 64-bit last_seen and other eight-byte
    /// fields sit on natural boundaries. With long, int, short, byte and pointer fields mixed
    /// together, the padding between them depends on both this value and the field order.
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("FB580C8B-F8F5-49DC-915C-DF1A1CCE3589")]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack=8)]
    public struct tag_p2p_device {

        public long last_seen;

        public int listen_freq;

        /// <summary>
        /// Enum fields marshal as their underlying int, so a value outside the declared members
        /// still arrives unchanged as a numeric enum value.
        /// </summary>
        public tag_p2p_wps_method wps_method;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
        public byte[] p2p_device_addr;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string pri_dev_type;

        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string device_name;

        /// <summary>
        /// This field and req_config_methods are signed 16-bit. A bit pattern with the top bit set,
        /// such as 0x8008, reads back as -32760, so inspect bits by masking rather than by sign or
        /// magnitude.
        /// </summary>
        public short config_methods;

        /// <summary>
        /// The two single-byte fields sit next to each other after the short, and any padding the
        /// following pointer-sized array field needs comes after them.
        /// </summary>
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
    /// After the two pointers and two ints, the five shorts take ten bytes. Two bytes of padding
    /// therefore come before the four-byte type enum under Pack=4.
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
    /// Explicit values pin each member to the integer the COM side uses. Renumbering or inserting a
    /// member changes the meaning of values already crossing the boundary.
    /// </summary>
    public enum tag_p2p_discovery_type {

        DC_P2P_FIND_START_WITH_FULL = 0,

        DC_P2P_FIND_ONLY_SOCIAL = 1,

        DC_P2P_FIND_PROGRESSIVE = 2,
    }

    public enum tag_p2p_go_state {

        DC_UNKNOWN_GO = 0,

        DC_LOCAL_GO = 1,

        DC_REMOTE_GO = 2,
    }

    public enum tag_p2p_wps_method {

        DC_WPS_NOT_READY = 0,

        DC_WPS_PIN_LABEL = 1,

        DC_WPS_PIN_DISPLAY = 2,

        DC_WPS_PIN_KEYPAD = 3,

        DC_WPS_PBC = 4,
    }

    /// <summary>
    /// Members run 0 to 8 in declaration order, so any ordering comparison between states relies on
    /// that sequence staying intact.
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
    /// Values 0 to 5 rise in declaration order and MSG_TRACE_NONE jumps to 10, leaving 6 to 9
    /// undefined. A uint level from an event must be cast and may not match any named member.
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
    /// Only two BSS types are named. The type field of tag_WPA_BSS can still carry other integers,
    /// and these map to neither member.
    /// </summary>
    public enum wpa_dot11_bsstype {

        dot11_BSS_type_independent = 0,

        dot11_BSS_type_infrastructure = 1,
    }
}
