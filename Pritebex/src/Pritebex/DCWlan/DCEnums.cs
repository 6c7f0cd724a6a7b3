using System;

namespace Pritebex.DCWlan
{
    /// <summary>
    /// Events raised to adapters and the manager. NativeWifi.RaiseDCEvent passes only the
    /// DC_Event_Interface_Added..DC_Event_Interface_Changed range to the manager, so that range
    /// stays contiguous and holds nothing else.
    /// </summary>
    public enum DCEventType
    {
        DC_Event_Unknown = 0,
        DC_Event_Auto_Scan_Fail = 1,
        DC_Event_Interface_Added = 2,
        DCE_ADAPTER_ADDED = DC_Event_Interface_Added,
        DC_Event_Interface_Removed = 3,
        DCE_ADAPTER_REMOVED = DC_Event_Interface_Removed,
        DC_Event_Interface_Changed = 4,
        DC_Event_Device_IP_Found = 5,
        DCE_HOST_NETWORK_UP = 10,
        DCE_HOST_NETWORK_DOWN,
        DCE_HOST_STATION_MAC_JOINED,
        DCE_HOST_STATION_MAC_AUTHORIZED,
        DCE_HOST_START_SUCCESS,
        DCE_HOST_START_FAIL,
        DCE_HOST_STOP_SUCCESS,
        DCE_CLIENT_NETWORK_UP,
        DCE_CLIENT_NETWORK_DOWN,
        DCE_IHV_START,
        DCE_IHV_MESSAGE_RECEIVED,
        DCE_IHV_MESSAGE_SEND_COMPLETE,
        DCE_IHV_QUIT,
        DCE_IHV_STOP,
        DCE_P2P_DEVICE_DISCOVERED,
        DCE_P2P_CONNECTION_REQUEST,
        DCE_P2P_INVITATION_RECEIVED,
        DCE_P2P_INVITATION_RELAUNCH,
        DCE_P2P_INVITATION_RESULT,
        DCE_P2P_INVITATION_RESULT_NEW,
        DCE_P2P_PERSISTED_GROUP_INVITATION_RESULT,
        DCE_P2P_PERSISTENT_GROUP_RESULT,
        DCE_P2P_INVITE_PERSISTENT_GROUP,
        DCE_P2P_GROUP_STARTED,
        DCE_P2P_CLIENT_JOINED_A_GROUP,
        DCE_P2P_GROUP_REMOVED,
        DCE_P2P_CONNECT_SUCCESS,
        DCE_P2P_CONNECT_FAILED,
        DCE_P2P_RECONNNECT_SUCCESS,
        DCE_P2P_RECONNNECT_FAILED,
        DCE_PNP_DEVICE_ADDED
    }

    /// <summary>
    /// WPS primary device types. Member names are stored in the history XML, so they must not be
    /// renamed.
    /// </summary>
    public enum DCDeviceType
    {
        Unknown = 0,
        DC_Computer,
        DC_Notebook,
        DC_InputDevice,
        DC_Printer,
        DC_Camera,
        DC_Storage,
        DC_NetworkInfrastructure,
        DC_Display,
        DC_Multimedia,
        DC_Gaming,
        DC_Phone,
        DC_Audio
    }

    /// <summary>
    /// Role in a P2P group; both spellings name the same value.
    /// </summary>
    public enum DCMode
    {
        None = 0,
        P2P_GO = 1,
        P2PGroupOwner = P2P_GO,
        P2P_CLIENT = 2,
        P2PGroupClient = P2P_CLIENT
    }

    /// <summary>
    /// WPS config methods advertised by the P2P device; Default advertises all of them.
    /// </summary>
    public enum WPSMethod
    {
        Default = 0,
        PushButton,
        DisplayPin,
        KeypadPin
    }

    /// <summary>
    /// WPS device password IDs (0..5) as given by dev_passwd_id, plus the PIN roles of the
    /// provision discovery requests.
    /// </summary>
    public enum DCP2PDevicePasswordType
    {
        P2P_DEVICE_PASSWORDTYPE_DEFAULT = 0,
        P2P_DEVICE_PASSWORDTYPE_USER = 1,
        P2P_DEVICE_PASSWORDTYPE_MACHINE = 2,
        P2P_DEVICE_PASSWORDTYPE_REKEY = 3,
        P2P_DEVICE_PASSWORDTYPE_PBC = 4,
        P2P_DEVICE_PASSWORDTYPE_REGISTRAR = 5,
        P2P_DEVICE_PASSWORDTYPE_DISPLAY = 6,
        P2P_DEVICE_PASSWORDTYPE_KEYPAD = 7
    }

    public enum DCAuthMethod
    {
        DC_Auth_Unknown = 0,
        Open,
        Shared,
        WPA,
        WPAPSK,
        WPA2,
        WPA2PSK
    }

    public enum DCEncryptionMethod
    {
        DC_Encrypt_Unknown = 0,
        None,
        WEP,
        TKIP,
        AES,
        WPA2PSK_AES
    }

    public enum DCEapType
    {
        DC_EapUnknown = 0,
        DC_EapTLS,
        DC_EapPEAP
    }

    public enum DCProfileUserType
    {
        DC_AllUser = 0,
        User = 1
    }

    public enum DCPreamble
    {
        DC_LONG_SHORT_Preamble = 0,
        DC_LONG_Preamble,
        DC_SHORT_Preamble
    }

    public enum DCAPWirelessBand
    {
        Auto = 0,
        Band_2_4GHz,
        Band_5GHz
    }

    public enum DCWirelessBand
    {
        DC_Band_Unknown = 0,
        DC_Band_2_4GHz,
        DC_Band_5GHz
    }

    /// <summary>
    /// Consecutive levels 0..4: DCSignal divides the raw quality by 20 and casts.
    /// </summary>
    public enum DCSignalStrength
    {
        DC_Signal_None = 0,
        DC_Signal_Poor = 1,
        DC_Signal_Fair = 2,
        DC_Signal_Good = 3,
        DC_Signal_Excellant = 4
    }

    public enum DCNetworkType
    {
        DC_Infrastructure = 0,
        DC_Adhoc,
        DC_P2P
    }

    public enum DCRadioState
    {
        DC_Radio_Off = 0,
        DC_Radio_On
    }

    [Serializable]
    public struct DCIPRange
    {
        public int from;
        public int to;
    }

    public interface DCNetwork
    {
        DCSsid ssid { get; }
        Byte[] bssid { get; }
        bool securityEnabled { get; }
        DCAuthMethod authentication { get; }
        DCEncryptionMethod encryption { get; }
        ValueType signal { get; }
        DCWirelessBand band { get; }
        UInt32 channel { get; }
        Double[] rates_mbps { get; }
        bool wpsEnabled { get; }
        DCNetworkType type { get; }
        bool athSuperG { get; }
        bool athXR { get; }
        bool wpa { get; }
        bool dot11n { get; }
    }
}

/// <summary>
/// WLAN_NOTIFICATION_CALLBACK: notification data pointer and the registration context.
/// </summary>
delegate void NativeWlanEventHandler(IntPtr pNotificationData, IntPtr context);
