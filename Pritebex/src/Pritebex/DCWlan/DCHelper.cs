/*
 * Defines the data objects used by the wireless layer: an SSID wrapper capped at 32 characters, an
 * exception carrying a numeric error code, network records, event arguments, key holders, and
 * client and host profiles with their DHCP, file-sharing, ICS and P2P settings. Profiles store
 * every SSID through DCSsid, so SSIDs set on any profile are truncated the same way. DCHostProfile
 * extends DCProfile: its constructors build their own sub-configurations, and it reuses the base
 * name, SSID and passphrase to render a WLAN profile XML document. Validation lives in setters
 * that throw DCException, so bad key or passphrase lengths fail at the moment of assignment rather
 * than later.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Net.NetworkInformation;
using AR_NDUIO;
using WLAN = Wlan.NativeMethods;

using System.Xml.Schema;
using System.Xml.Serialization;

namespace Pritebex.DCWlan
{
    [Serializable]
    [Description("This is a helper class for construct a 802.11 SSID string object")]
    public class DCSsid
    {
        private string _ssid;
        /// <summary>
        /// Copies s one character at a time and stops after its last character or after 32,
        /// whichever comes first: "abc" gives "abc", and a 40-character string gives its first 32.
        /// An empty s still makes one pass, because the break test i &gt;= -1 is then true, so the
        /// result is a single NUL character rather than an empty string. s must not be null, since
        /// s.Length is read on the first pass.
        /// </summary>
        [Description("Public constructor. Initialize the DCSsid object using a string.")]
        public DCSsid(string s)
        {
            _ssid = "";
            char c;
            for (int i = 0; ; i++)
            {
                if (i < 32)
                {
                    if (s.Length > 0)
                        c = s[i];
                    else
                        c = (char)0;
                    _ssid += c; 
                    if (i >= s.Length - 1)
                        break;
                }
                else
                    break;
            }
        }

        /// <summary>
        /// Read-only, so a DCSsid never changes after construction; profiles can therefore share
        /// one instance without affecting each other.
        /// </summary>
        public string ssidStr
        {
            get { return _ssid; }
        }
    }

    /// <summary>
    /// Each constructor decides the HResult that GetErrorCode later reports: the WLAN error code,
    /// -1 for a plain message, or the Exception default for the wrapping and parameterless forms.
    /// </summary>
    public class DCException : Exception
    {
        public DCException(StringWlanError wlanError)
            : base(wlanError.errorMsg)
        {
            this.HResult = (int)wlanError.dwWlanErrorCode;
        }

        public DCException(string errMsg)
            : base(errMsg)
        {
            this.HResult = -1;
        }

        /// <summary>
        /// Keeps e as InnerException; the message is fixed, so details must be read from the inner
        /// exception.
        /// </summary>
        public DCException(Exception e)
            : base("Caught system exception", e)
        {
        }

        public DCException()
            : base()
        {
        }

        public int GetErrorCode()
        {
            return this.HResult;
        }
    }


/*
     * DCWlan Public Classes (Type definition).
     */

    internal class DCNetworkImpl : DCNetwork
    {
        /// <summary>
        /// Fields are public so code in this assembly can fill a record directly, while the virtual
        /// getters below expose the same values read-only.
        /// </summary>
        public DCSsid _ssid;
        /// <summary>
        /// The getter hands back this array itself, so a caller that edits it changes the record
        /// too.
        /// </summary>
        public Byte[] _bssid;
        public bool _securityEnabled;
        public DCAuthMethod _authentication;
        public DCEncryptionMethod _encryption;
        /// <summary>
        /// Typed ValueType, so any boxed value type can be stored; readers must know the actual
        /// type to unbox it.
        /// </summary>
        public ValueType _signal;
        public DCWirelessBand _band;
        public UInt32 _channel;
        public Double[] _rates_mbps;
        public bool _wpsEnabled;
        public DCNetworkType _type;
        public bool _athSuperG;
        public bool _athXR;
        public bool _wpa;
        public bool _dot11n;

        public virtual DCSsid ssid
        {
            get
            {
                return _ssid;
            }
        }

        public virtual Byte[] bssid
        {
            get
            {
                return _bssid;
            }
        }
        public virtual bool securityEnabled
        {
            get
            {
                return _securityEnabled;
            }
        }
        public virtual DCAuthMethod authentication
        {
            get
            {
                return _authentication;
            }
        }
        public virtual DCEncryptionMethod encryption
        {
            get
            {
                return _encryption;
            }
        }
        public virtual ValueType signal
        {
            get
            {
                return _signal;
            }
        }
        public virtual DCWirelessBand band
        {
            get
            {
                return _band;
            }
        }
        public virtual UInt32 channel
        {
            get
            {
                return _channel;
            }
        }
        public virtual Double[] rates_mbps
        {
            get
            {
                return _rates_mbps;
            }
        }

        public virtual bool wpsEnabled
        {
            get
            {
                return _wpsEnabled;
            }
        }
        public virtual DCNetworkType type
        {
            get
            {
                return _type;
            }
        }

        public virtual bool athSuperG
        {
            get
            {
                return _athSuperG;
            }
        }

        public virtual bool athXR
        {
            get
            {
                return _athXR;
            }
        }

        public virtual bool wpa
        {
            get
            {
                return _wpa;
            }
        }
        public virtual bool dot11n
        {
            get
            {
                return _dot11n;
            }
        }
    }

    public class DCEventArgs : EventArgs
    {
        /// <summary>
        /// Kept as object so an event can carry any payload: description gives its ToString text
        /// and eventObj gives the object itself.
        /// </summary>
        protected object _description;
        protected DCEventType _type;
        public DCEventArgs(DCEventType type, object description)
        {
            _type = type;
            _description = description;
        }

        public string description
        {
            // ToString is called on every read, so a null payload makes this getter throw.
            get { return _description.ToString(); }
        }
        public DCEventType type
        {
            get { return _type; }
        }
        public object eventObj
        {
            get { return _description; }
        }
    }

    public class DCAdapterEventArgs : DCEventArgs
    {
        Guid _guid;
        /// <summary>
        /// Passes a.description, the string form, to the base constructor, so eventObj on these
        /// arguments returns that string and not the original payload object of a.
        /// </summary>
        internal DCAdapterEventArgs(Guid id, DCEventArgs a)
            : base(a.type, a.description)
        {
            _guid = id;
        }
        public Guid adapterId { get { return _guid; } }
    }

    [Serializable]
    public class DCEncryptionKey
    {
        private byte[] _key;
        private int _len;
        /// <summary>
        /// Starts with a zeroed 16-byte buffer and a reported length of 16. The setter below
        /// accepts only 5 or 13, so 16 cannot be assigned back once it is changed.
        /// </summary>
        public DCEncryptionKey()
        {
            _key = new byte[16];
            _len = 16;
        }

        public byte[] key
        {
            get { return _key; }
            // Not checked against len; the array and the length stay in step only if callers keep
            // them so.
            set { _key = value; }
        }
        public uint len
        {
            get { return (uint)_len; }
            // For example, len = 13 stores 13, while len = 16 throws DCException with HResult -1.
            set
            {
                if (value == 5 || value == 13)
                    _len = (int)value;
                else
                    throw new DCException("Invalid key length");
            }
        }
    }

    [Serializable]
    public class DCProfile : IDisposable
    {

        protected string name;
        protected DCSsid _ssid;
        protected bool bBroadcast;
        protected DCAuthMethod _authentication;
        protected DCEncryptionKey[] keyEncryptions;
        protected int keyindex;
        protected DCEncryptionMethod _encryption;
      
        protected bool bHostProfile;

        protected string _psk;
        protected string _bssidStr;

        string clientName;
        bool bAutoConnect;
        DCNetworkType type;
        DCWirelessBand band;
        DCEapType _eap;
        DCProfileUserType _userType;

        /// <summary>
        /// Sets client defaults: empty names, an SSID built from an empty string (one NUL
        /// character, as DCSsid shows), auto-connect on, all-user scope, unknown authentication,
        /// encryption and EAP, four fresh keys and a random passphrase. bBroadcast, type and band
        /// keep their field defaults.
        /// </summary>
        public DCProfile()
        {
            string e = "";

            name = e;
            clientName = e;
            _ssid = new DCSsid(e);

            bAutoConnect = true;
            _eap = DCEapType.DC_EapUnknown;
            _userType = DCProfileUserType.DC_AllUser;
            _authentication = DCAuthMethod.DC_Auth_Unknown;
            _encryption = DCEncryptionMethod.DC_Encrypt_Unknown;
            keyEncryptions = new DCEncryptionKey[4] { new DCEncryptionKey(), new DCEncryptionKey(), new DCEncryptionKey(), new DCEncryptionKey() };
            keyindex = 0;
            // Each profile gets its own random passphrase (16 hex digits) until wpapsk sets one.
            byte[] pskBytes = new byte[8];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(pskBytes);
            // BitConverter writes uppercase hex pairs joined by dashes, such as "0A-1B-...";
            // removing the dashes leaves exactly 16 characters, which is within the 8–64 range
            // that wpapsk enforces.
            _psk = BitConverter.ToString(pskBytes).Replace("-", "");  //default preshared key in WPA mode

            _bssidStr = e;
            bHostProfile = false;
        }


        /// <summary>
        /// MemberwiseClone copies references, so the clone shares the keys array and its
        /// DCEncryptionKey objects with the original, and a key changed through one is seen by the
        /// other. Sharing the DCSsid has no such effect because it cannot change after
        /// construction.
        /// </summary>
        public DCProfile ShallowClone()
        {
            return (DCProfile)this.MemberwiseClone() ;
        }

        public bool hostMode
        {
            get { return bHostProfile; }
            set { bHostProfile = value; }
        }

        public DCProfileUserType userType
        {
            get { return _userType; }
            set { _userType = value; }
        }

        /// <summary>
        /// Falls back to the SSID when the name is null or empty, so a new profile with SSID "Home"
        /// reports "Home" as its name.
        /// </summary>
        public String profileName
        {
            get
            {
                string p;
                if (String.IsNullOrEmpty(name)) {
                    p = _ssid.ssidStr;
                } else {
                    p = name;
                }

                return p;
            }
            set { name = value; }
        }

        public String ssid
        {
            get { return _ssid.ssidStr; }
            // Goes through DCSsid, so values longer than 32 characters are cut to 32 and an empty
            // value becomes one NUL character.
            set { _ssid = new DCSsid(value); }
        }

        /// <summary>
        /// Stored as the text PhysicalAddress.ToString produces (hex digits with no separators) and
        /// parsed again on every read, so each read returns a new object. The setter needs a
        /// non-null value.
        /// </summary>
        public PhysicalAddress bssid
        {
            get { return PhysicalAddress.Parse(_bssidStr); }
            set { _bssidStr = value.ToString(); }
        }

        public DCAuthMethod authentication
        {
            get { return _authentication; }
            set { _authentication = value; }
        }

        public DCEncryptionMethod encryption
        {
            get { return _encryption; }
            set { _encryption = value; }
        }

        public DCEncryptionKey[] keys
        {
            // The setter replaces the whole array with no check on its length or contents.
            get { return keyEncryptions; }
            set { keyEncryptions = value; }
        }

        public String wpapsk
        {
            get { return _psk; }
            set {
                // Both bounds are inclusive: 8 and 64 characters are accepted, while 7 or 65 throw
                // DCException.
                if ((value.Length >= 8) && (value.Length <= 64))
                    _psk = value;
                else
                    throw new DCException("Invalid Key Phrase Length.");
            }
        }

        public DCEapType eap
        {
            get { return _eap; }
            set { _eap = value; }
        }

        public DCWirelessBand preferedBand
        {
            get { return band; }
            set { band = value; }
        }

        public bool autoConnect
        {
            get { return bAutoConnect; }
            set { bAutoConnect = value; }
        }

        public DCNetworkType networkType
        {
            get { return type; }
            set { type = value; }
        }

        public bool enableBroadcast
        {
            get { return bBroadcast; }
            set { bBroadcast = value; }
        }


        #region IDisposable Members

        /// <summary>
        /// Empty here; DCHostProfile overrides it, and Dispose() below always passes true.
        /// </summary>
        virtual protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
        #endregion
    }

    [Serializable]
    public class DCDhcpConfig
    {
        public System.Net.IPAddress subnet, gateway, mask;
        public DCIPRange range;
        public UInt32 leaseTime;
        public bool enabled, autoIPAddress;
        public DCDhcpConfig()
        {
            byte[] masks = { 255, 255, 255, 0 };
            byte[] subnets = { 192, 168, 13, 1 };

            subnet = new System.Net.IPAddress(subnets);
            mask = new System.Net.IPAddress(masks);
            gateway = new System.Net.IPAddress(0L);

            range.from = 2;
            range.to = 101;
            enabled = true;
            autoIPAddress = true;
        }
    }

    [Serializable]
    public class DCFileSharingConfig
    {
        /// <summary>
        /// The @ lets the field be named readonly, which is a C# keyword.
        /// </summary>
        public bool enabled, @readonly;
        public string folderName, folderPath;
        public UInt32 port;
        public int maxUploadFileSize;
        public string subFolderPathForUpload;

        /// <summary>
        /// Sharing starts off and read-only, using the fixed folder name under the user's Personal
        /// folder, port 80 and an empty upload subfolder path.
        /// </summary>
        public DCFileSharingConfig()
        {
            enabled = false;
            @readonly = true;
            folderName = "DirectConnect";
            folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            port = 80;
            maxUploadFileSize = 10;
            subFolderPathForUpload = "";
        }
    }

    [Serializable]
    public class DCICSConfig
    {
        public bool enabled;
        public string wanInterfaceId;

        public DCICSConfig()
        {
            enabled = false;
            // No WAN interface is chosen until a caller sets one.
            wanInterfaceId = null;
        }
    }

    [Serializable]
    public class DCP2PConfig
    {
         private bool _enabled;
        private string _devName; 
        /// <summary>
        /// Typed System.Enum so any enum value can be stored; the constructor puts
        /// DCDeviceType.DC_Notebook here.
        /// </summary>
        private System.Enum _type;
        private int _go_intent;
        private int _listen_channel;
        private int _op_channel;
        private int _listen_class;
        private int _op_class;
        private string _ssidPostfix;
        private string _manufacturer;
        private string _modelNum;        
        private string _model;
        private string _SerialNum;
        private WPSMethod _wps_method;

        /// <summary>
        /// Fills fixed defaults, then asks WMI for this machine's Win32_ComputerSystem instance to
        /// read Model and Manufacturer; for a machine named PC1 the object path is
        /// Win32_ComputerSystem.Name="PC1".
        /// </summary>
        public DCP2PConfig()
        {
            _enabled = true;
            _devName = System.Environment.MachineName;
            _type = DCDeviceType.DC_Notebook;
            _go_intent = 0;
            _listen_channel = 0;
            _op_channel = 0;
            _listen_class = 81;
            _op_class = 81;
            _ssidPostfix = "-DC3x";

            System.Management.ManagementObject System_device = null;
            string machine_name = System.Environment.MachineName;
            string Device_ID = @"Win32_ComputerSystem.Name=""" + machine_name + "\"";
            // Any failure is swallowed, including a missing property whose Value.ToString throws.
            // Both fields then stay null, or only model is set if the second read fails. modelNum
            // and SerialNum are never filled here.
            try
            {
                System_device = new System.Management.ManagementObject(Device_ID);
                this._model = System_device.Properties["Model"].Value.ToString();
                this._manufacturer = System_device.Properties["Manufacturer"].Value.ToString();
            }
            catch(Exception )
            {
            }
            finally
            {
                // Releases the ManagementObject whether or not the reads succeeded.
                if (System_device != null)
                    System_device.Dispose();
            }
        }
   

        /// <summary>
        /// Has no setter and only the constructor writes _enabled, so it stays true for the
        /// object's life.
        /// </summary>
        public bool enabled
        {
            get { return _enabled; }
        }

        public string devName
        {
            get { return _devName; }
            set { _devName = value; }
        }

        public Enum type
        {
            get { return _type; }
            set { _type = value; }
        }

        public int go_intent
        {
            get { return _go_intent; }
            set { _go_intent = value; }
        }

        public int listen_channel
        {
            get { return _listen_channel; }
            set { _listen_channel = value; }
        }

        public int op_channel
        {
            get { return _op_channel; }
            set { _op_channel = value; }
        }

        public int listen_class
        {
            get { return _listen_class; }
            set { _listen_class = value; }
        }

        public int op_class
        {
            get { return _op_class; }
            set { _op_class = value; }
        }

        public string ssidPostfix
        {
            get { return _ssidPostfix; }
            set { _ssidPostfix = value; }
        }

        public string manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }

        public string model
        {
            get { return _model; }
            set { _model = value; }
        }

        public string modelNum
        {
            get { return _modelNum; }
            set { _modelNum = value; }
        }

        public string SerialNum
        {
            get { return _SerialNum; }
            set { _SerialNum = value; }
        }

        /// <summary>
        /// Nothing in this class assigns _wps_method, so this returns the default value of
        /// WPSMethod.
        /// </summary>
        public WPSMethod wps_method
        {
            get { return _wps_method; }
        }
    }

   // 4.0 New class
        #region class DCHostProfile
        [Serializable]
        public class DCHostProfile : DCProfile
        {
            DCAPWirelessBand apband;
            UInt32 channel;
            DCPreamble preamble;
            int BeaconInterval;
            int DTIM;

            int maxClients;

            DCDhcpConfig dhcp;
            DCFileSharingConfig fileSharing;
            DCICSConfig ics;
            DCP2PConfig p2p;

            /// <summary>
            /// Copies only the name and the SSID from p. The name comes through profileName, so an
            /// unnamed p yields its SSID. The base constructor has already run, so authentication,
            /// keys and passphrase are fresh defaults, not those of p. maxClients is not set here
            /// and stays 0, unlike the 20 set by the parameterless constructor. When p is null,
            /// only base defaults apply, and dhcp, fileSharing, ics and p2p stay null.
            /// </summary>
            public DCHostProfile(  DCProfile p)
            {
                try
                {
                    if (p != null)
                    {
                        name = p.profileName;

                        _ssid = new DCSsid(p.ssid);
                        BeaconInterval = 100;
                        DTIM = 1;
                        preamble = DCPreamble.DC_LONG_SHORT_Preamble;
                        bHostProfile = true;
                        dhcp = new DCDhcpConfig();
                        fileSharing = new DCFileSharingConfig();
                        ics = new DCICSConfig();
                        p2p = new DCP2PConfig();
                    }
                }
                catch
                {
                    // On any failure the base cleanup runs, and then the same exception is
                    // rethrown unchanged.
                    base.Dispose(true);
                    throw;
                }

        }

            /// <summary>
            /// Sets beacon interval 100, DTIM 1, 20 clients and fresh sub-configurations; the name
            /// and SSID keep the empty base defaults.
            /// </summary>
            public DCHostProfile()
            {
                   try
                   {
                BeaconInterval = 100;
                DTIM = 1;
                preamble = DCPreamble.DC_LONG_SHORT_Preamble;
                bHostProfile = true;

                maxClients = 20;
                dhcp = new DCDhcpConfig();
                fileSharing = new DCFileSharingConfig();
                ics = new DCICSConfig();
                p2p = new DCP2PConfig();
                   }
                    catch
                    {
                        base.Dispose(true);
                        throw;
                    }
            }

            //soft-AP configs//
            public int hostKeyindex
            {
                // Exposes the base keyindex with no range check against the four keys.
                get { return keyindex; }
                set { keyindex = value; }
            }

            public bool enableWPS
            {
                // Always reports false, and assigning any value throws DCException; wpsPin below
                // behaves the same way with 0.
                get { return false; }
                set { throw new DCException("Not Implemented."); }
            }

            public UInt32 wpsPin
            {
                get { return 0; }
                set { throw new DCException("Not Implemented."); }
            }

            public UInt32 hostChannel
            {
                get { return channel; }
                set { channel = value; }
            }

            public DCAPWirelessBand hostapBand
            {
                get { return apband; }
                set { apband = value; }
            }

            public DCPreamble hostpreamble
            {
                get { return preamble; }
                set { preamble = value; }
            }

            public int hostBeaconInterval
            {
                get { return BeaconInterval; }
                set { BeaconInterval = value; }
            }

            public int hostDTIM
            {
                get { return DTIM; }
                set { DTIM = value; }
            }

            //new in 4.0
            public bool enableDHCP
            {
                // Forwards to the DHCP object, so dhcp must be non-null; the same holds for the
                // two properties that follow.
                get { return dhcp.enabled; }
                set { dhcp.enabled = value; }
            }

            //new in 4.0
            public bool enableFileSharing
            {
                get { return fileSharing.enabled; }
                set { fileSharing.enabled = value; }
            }

            //new in 4.0
            public bool enableICS
            {
                get { return ics.enabled; }
                set { ics.enabled = value; }
            }

            public DCDhcpConfig dhcpSettings
            {
                // Returns the live object, not a copy, so edits made through it change this
                // profile.
                get { return dhcp; }
            }

            public DCFileSharingConfig fileSharingSettings
            {
                get { return fileSharing; }
            }

            public DCICSConfig icsSettings
            {
                get { return ics; }
            }

            public DCP2PConfig p2pSettings
            {
                get { return p2p; }
            }

            public UInt32 hostMaxNumPeers
            {
                // In an unchecked context the casts round-trip: storing 3000000000 makes
                // maxClients negative, yet the getter returns 3000000000 again.
                get { return (UInt32)maxClients; }
                set { maxClients = (int)value; }
            }

            public String hostXmlProfile
            {
                // Rebuilt on every read from profileName, the SSID and the passphrase only.
                // Authentication, encryption, keys and network type are ignored, and the document
                // always declares WPA2PSK with AES, ESS, automatic connection and an unprotected
                // passphrase. Each value is XML-escaped, so an SSID of A&B is written as A&amp;B.
                // The tab runs are part of the string and appear in the output.
                get
                {
                    string key, ssid;

                    key = _psk;
                    ssid = _ssid.ssidStr;

                    return String.Format("<?xml version=\"1.0\"?>" +
                                  "\t\t\t\t\t\t\t  <WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" +
                                  "\t\t\t\t\t\t\t        <name>{0}</name>" +
                                  "\t\t\t\t\t\t\t\t\t<SSIDConfig>" +
                                  "\t\t\t\t\t\t\t\t\t\t<SSID>" +
                                  "\t\t\t\t\t\t\t\t\t\t<name>{1}</name>" +
                                  "\t\t\t\t\t\t\t\t\t\t</SSID>" +
                                  "\t\t\t\t\t\t\t\t\t</SSIDConfig>" +
                                  "\t\t\t\t\t\t\t\t\t<connectionType>ESS</connectionType>" +
                                  "\t\t\t\t\t\t\t\t\t<connectionMode>auto</connectionMode>" +
                                  "\t\t\t\t\t\t\t\t\t<MSM>" +
                                  "\t\t\t\t\t\t\t\t\t\t<security>" +
                                  "\t\t\t\t\t\t\t\t\t\t\t<authEncryption>" +
                                  "\t\t\t\t\t\t\t\t\t\t\t\t<authentication>WPA2PSK</authentication>"
                                       + "\t\t\t\t\t\t\t\t\t\t\t\t<encryption>AES</encryption>" +
                                  "\t\t\t\t\t\t\t\t\t\t\t\t<useOneX>false</useOneX>" +
                                  "\t\t\t\t\t\t\t\t\t\t\t</authEncryption>" +
                                  "\t\t\t\t\t\t\t\t\t\t\t<sharedKey>" +
                                  "\t\t\t\t\t\t\t\t\t\t\t\t<keyType>passPhrase</keyType>" +
                                  "\t\t\t\t\t\t\t\t\t\t\t\t<protected>false</protected>" +
                                  "\t\t\t\t\t\t\t\t\t\t\t\t<keyMaterial>{2}</keyMaterial>" +
                                  "\t\t\t\t\t\t\t\t\t\t\t</sharedKey>" +
                                  "\t\t\t\t\t\t\t\t\t\t</security>" +
                                  "\t\t\t\t\t\t\t\t\t</MSM>" +
                                  "\t\t\t\t\t\t\t\t\t</WLANProfile>\n",
                                  System.Security.SecurityElement.Escape(profileName),
                                  System.Security.SecurityElement.Escape(ssid),
                                  System.Security.SecurityElement.Escape(key));
                }
            }

            [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
            protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                // Both branches end in the base method with the same flag, and the base version is
                // empty, so disposing does nothing further.
                if (disposing)
                {
                    try
                    {
                    }
                    finally
                    {
                        base.Dispose(true);
                    }
                }
                else
                {
                    base.Dispose(false);
                }
            }
        }

        #endregion // class DCHostProfile

}
