/*
 * Models the devices a Wi-Fi Direct connection works with. DCRawDevice keeps an address, a display
 * description and a category. Its two subclasses fill these differently. DCDeviceImpl, a group
 * member, derives them from its own name and type fields and raises PropertyChanged when assembly
 * code updates it. DCP2PDevice takes everything from the supplicant's peer record, decoding the
 * primary device type string and the WPS config method bits. The remaining classes carry a group's
 * credentials, an incoming request, and the peer and PIN for an outgoing connect.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using DCWpaSupplicantLib;
using Pritebex.DCWiFiDisplay;

namespace Pritebex.DCWlan
{
    /// <summary>
    /// A device known by its address, display name and category.
    /// </summary>
    public abstract class DCRawDevice
    {
        /// <summary>
        /// The base constructor turns a null address into PhysicalAddress.None, so the shown
        /// constructors never leave this null.
        /// </summary>
        protected PhysicalAddress _address;
        /// <summary>
        /// Starts empty; DCP2PDevice overwrites it with the peer name, while DCDeviceImpl leaves it
        /// unused and overrides Description instead.
        /// </summary>
        protected string _description;
        /// <summary>
        /// Stays at the enum default unless a subclass assigns it; DCDeviceImpl ignores it and
        /// returns its own _type from Category.
        /// </summary>
        protected DCDeviceType _category;

        protected DCRawDevice(PhysicalAddress address)
        {
            _address = address ?? PhysicalAddress.None;
            _description = "";
        }

        public virtual PhysicalAddress Address
        {
            get { return _address; }
        }

        public virtual string Description
        {
            get { return _description; }
        }

        public virtual DCDeviceType Category
        {
            get { return _category; }
        }

        /// <summary>
        /// Goes through the virtual Description and Address, so a group member with friendly name
        /// "Phone" prints as "Phone (001122AABBCC)", PhysicalAddress giving hex digits without
        /// separators.
        /// </summary>
        public override string ToString()
        {
            return Description + " (" + Address + ")";
        }
    }

    /// <summary>
    /// A member of the current P2P group.
    /// </summary>
    public interface DCDevice : INotifyPropertyChanged
    {
        string name { get; }
        string friendlyName { get; }
        DCDeviceType type { get; }
        PhysicalAddress macAddress { get; }
        PhysicalAddress Address { get; }
        IPAddress ipAddress { get; }
        DCP2PDevice p2pDevice { get; }
    }

    /// <summary>
    /// Every setter is internal, so only this assembly changes a member. Each setter raises
    /// PropertyChanged with the property name, even when the new value equals the old. The
    /// exception is p2pDevice, which raises nothing.
    /// </summary>
    internal class DCDeviceImpl : DCRawDevice, DCDevice
    {
        private string _name;
        private string _friendlyName;
        private DCDeviceType _type;
        private IPAddress _ipAddress;
        private DCP2PDevice _p2pDevice;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The address is the P2P device address of the group member, as the display lookups
        /// compare it.
        /// </summary>
        public DCDeviceImpl(PhysicalAddress mac) : base(mac)
        {
            _name = "";
            _friendlyName = "";
            _ipAddress = IPAddress.None;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first stops a handler that unsubscribes on another thread
            // between the check and the call from causing a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual string name
        {
            get { return _name; }
            internal set { _name = value; OnPropertyChanged("name"); }
        }

        public virtual string friendlyName
        {
            get { return _friendlyName; }
            internal set { _friendlyName = value; OnPropertyChanged("friendlyName"); }
        }

        public virtual DCDeviceType type
        {
            get { return _type; }
            internal set { _type = value; OnPropertyChanged("type"); }
        }

        public virtual PhysicalAddress macAddress
        {
            // Returns the base address, the same value as Address, not a separately stored
            // interface MAC.
            get { return _address; }
        }

        public virtual IPAddress ipAddress
        {
            get { return _ipAddress; }
            internal set { _ipAddress = value; OnPropertyChanged("ipAddress"); }
        }

        public virtual DCP2PDevice p2pDevice
        {
            get { return _p2pDevice; }
            // Unlike the other setters this raises no PropertyChanged, so bindings on p2pDevice do
            // not refresh when it is assigned.
            internal set { _p2pDevice = value; }
        }

        public override string Description
        {
            // Falls back to name when friendlyName is null or empty: name "TV" with friendlyName
            // "" gives "TV", while a non-empty friendlyName always wins.
            get { return string.IsNullOrEmpty(_friendlyName) ? _name : _friendlyName; }
        }

        public override DCDeviceType Category
        {
            // Backed by _type, so the type setter changes Category too, though PropertyChanged
            // reports only "type".
            get { return _type; }
        }
    }

    /// <summary>
    /// A Wi-Fi Direct peer as reported by the supplicant's peer table.
    /// </summary>
    public class DCP2PDevice : DCRawDevice
    {
        // WPS config method bits (WSC 2.0)
        internal const ushort WPS_CONFIG_DISPLAY = 0x0008;
        internal const ushort WPS_CONFIG_PUSHBUTTON = 0x0080;
        internal const ushort WPS_CONFIG_KEYPAD = 0x0100;

        /// <summary>
        /// Bitmask tested by the three properties below; the peer-record constructor narrows
        /// config_methods to 16 bits with its cast.
        /// </summary>
        private ushort _configMethods;
        private DCWFDInfo _wfdInfo;

        internal tag_p2p_go_state goState;

        internal DCP2PDevice(PhysicalAddress address, string name, DCDeviceType category, ushort configMethods)
            : base(address)
        {
            _description = name ?? "";
            _category = category;
            _configMethods = configMethods;
            _wfdInfo = null;
        }

        /// <summary>
        /// Builds the peer from the supplicant's peer record.
        /// </summary>
        internal DCP2PDevice(tag_p2p_device peer)
            : this(ToAddress(peer.p2p_device_addr), peer.device_name, DecodeDeviceType(peer.pri_dev_type), (ushort)peer.config_methods)
        {
            // ToAddress and DecodeDeviceType already ran in the chained call, so by this point a
            // malformed address or type has become None or Unknown.
            goState = peer.go_state;
            if (peer.displayIEs != null && peer.displayIEs.Length > 0)
            {
                _wfdInfo = DCWFDInfo.Parse(peer.displayIEs);
            }
        }

        public PhysicalAddress p2pDeviceAddress
        {
            get { return _address; }
        }

        public bool configMethodSupportPBC
        {
            // Example: config_methods 0x0188 has the pushbutton, keypad and display bits all set,
            // so all three properties return true; 0x0080 alone enables only push button.
            get { return (_configMethods & WPS_CONFIG_PUSHBUTTON) != 0; }
        }

        /// <summary>
        /// The peer has a keypad, so we display a PIN it enters.
        /// </summary>
        public bool configMethodSupportEnterPin
        {
            get { return (_configMethods & WPS_CONFIG_KEYPAD) != 0; }
        }

        /// <summary>
        /// The peer displays a PIN that we enter.
        /// </summary>
        public bool configMethodSupportDisplayPin
        {
            get { return (_configMethods & WPS_CONFIG_DISPLAY) != 0; }
        }

        /// <summary>
        /// Null when the peer sent no WFD information element.
        /// </summary>
        public DCWFDInfo DCWFDInfo
        {
            get { return _wfdInfo; }
        }

        internal static PhysicalAddress ToAddress(byte[] addr)
        {
            // Any length other than 6, null included, gives PhysicalAddress.None instead of
            // throwing. The clone gives the address its own bytes, so later writes to the record's
            // array do not reach it.
            if (addr == null || addr.Length != 6)
                return PhysicalAddress.None;
            return new PhysicalAddress((byte[])addr.Clone());
        }

        /// <summary>
        /// Decodes a primary device type "category-OUI-subcategory" (e.g. "1-0050F204-5").
        /// </summary>
        internal static DCDeviceType DecodeDeviceType(string priDevType)
        {
            // Null or empty input is Unknown. Trace for "1-0050F204-5": the parts are "1",
            // "0050F204" and "5", and category 1 with sub 5 gives DC_Notebook. "1-0050F204-1"
            // gives DC_Computer instead. The OUI part is never checked.
            if (string.IsNullOrEmpty(priDevType))
                return DCDeviceType.Unknown;
            string[] parts = priDevType.Split('-');
            int category, sub = 0;
            // Split always returns at least one part, so "7" with no dashes still decodes as
            // DC_Display; a non-numeric category such as "x-1" is Unknown.
            if (!int.TryParse(parts[0], out category))
                return DCDeviceType.Unknown;
            // With fewer than three parts, or a non-numeric subcategory (TryParse then writes 0),
            // sub stays 0, which only matters for category 1.
            if (parts.Length > 2)
                int.TryParse(parts[2], out sub);
            switch (category)
            {
                case 1: return sub == 5 ? DCDeviceType.DC_Notebook : DCDeviceType.DC_Computer;
                case 2: return DCDeviceType.DC_InputDevice;
                case 3: return DCDeviceType.DC_Printer;
                case 4: return DCDeviceType.DC_Camera;
                case 5: return DCDeviceType.DC_Storage;
                case 6: return DCDeviceType.DC_NetworkInfrastructure;
                case 7: return DCDeviceType.DC_Display;
                case 8: return DCDeviceType.DC_Multimedia;
                case 9: return DCDeviceType.DC_Gaming;
                case 10: return DCDeviceType.DC_Phone;
                case 11: return DCDeviceType.DC_Audio;
                default: return DCDeviceType.Unknown;
            }
        }

        /// <summary>
        /// Encodes a device type as the supplicant's device_type string (WPS OUI 0050F204).
        /// </summary>
        internal static string EncodeDeviceType(DCDeviceType type)
        {
            // Listed types round-trip through DecodeDeviceType: DC_Computer becomes "1-0050F204-1"
            // and DC_Printer becomes "3-0050F204-0". Unknown and any unlisted value fall to the
            // default and encode as "1-0050F204-5", which decodes as DC_Notebook, not Unknown.
            int category, sub = 0;
            switch (type)
            {
                case DCDeviceType.DC_Computer: category = 1; sub = 1; break;
                case DCDeviceType.DC_Notebook: category = 1; sub = 5; break;
                case DCDeviceType.DC_InputDevice: category = 2; break;
                case DCDeviceType.DC_Printer: category = 3; break;
                case DCDeviceType.DC_Camera: category = 4; break;
                case DCDeviceType.DC_Storage: category = 5; break;
                case DCDeviceType.DC_NetworkInfrastructure: category = 6; break;
                case DCDeviceType.DC_Display: category = 7; break;
                case DCDeviceType.DC_Multimedia: category = 8; break;
                case DCDeviceType.DC_Gaming: category = 9; break;
                case DCDeviceType.DC_Phone: category = 10; break;
                case DCDeviceType.DC_Audio: category = 11; break;
                default: category = 1; sub = 5; break;
            }
            return category + "-0050F204-" + sub;
        }
    }

    /// <summary>
    /// Credentials and role of a P2P group.
    /// </summary>
    public class P2PProfile
    {
        internal string _ssid;
        internal bool _goMode;
        internal string passphrase;
        internal string psk;
        internal int freq;
        internal PhysicalAddress goDeviceAddress;
        internal string interfaceName;
        internal bool persistent;

        /// <summary>
        /// A null SSID is stored as empty. The other internal fields keep their defaults (null
        /// strings, freq 0, persistent false), except goDeviceAddress.
        /// </summary>
        internal P2PProfile(string ssid, bool goMode)
        {
            _ssid = ssid ?? "";
            _goMode = goMode;
            goDeviceAddress = PhysicalAddress.None;
        }

        public string ssid
        {
            get { return _ssid; }
        }

        public bool goMode
        {
            get { return _goMode; }
        }

        public override string ToString()
        {
            return _ssid;
        }
    }

    /// <summary>
    /// An incoming connection or invitation request from a peer.
    /// </summary>
    public class DCP2PConnectionRequest
    {
        private PhysicalAddress _deviceAddr;
        private DCP2PDevicePasswordType _connMethod;

        /// <summary>
        /// Nothing is checked: a null address is stored as is and prints as an empty string in
        /// ToString, since string concatenation treats null as empty.
        /// </summary>
        internal DCP2PConnectionRequest(PhysicalAddress deviceAddr, DCP2PDevicePasswordType connMethod)
        {
            _deviceAddr = deviceAddr;
            _connMethod = connMethod;
        }

        public PhysicalAddress deviceAddr
        {
            get { return _deviceAddr; }
        }

        public DCP2PDevicePasswordType connMethod
        {
            get { return _connMethod; }
        }

        public override string ToString()
        {
            return _deviceAddr + " " + _connMethod;
        }
    }

    /// <summary>
    /// Peer and PIN of a connect request: a null PIN means push button, an empty one a random PIN.
    /// </summary>
    public class DCP2PConnectArgs
    {
        private DCP2PDevice _device;
        private string _pin;

        public DCP2PConnectArgs(DCP2PDevice device)
        {
            _device = device;
            _pin = null;
        }

        public DCP2PConnectArgs(DCP2PDevice device, string pin)
        {
            _device = device;
            _pin = pin;
        }

        public DCP2PDevice Device
        {
            get { return _device; }
        }

        public string Pin
        {
            get { return _pin; }
        }
    }
}
