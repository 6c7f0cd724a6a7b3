// Stand-in for DCWpaSupplicant.exe (off Windows): the radio neighbourhood its P2P commands reach.
namespace DCWpaSupplicantLib
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// A P2P device: a peer in the simulated air, or (SimulatedAir.Local) this machine as the
    /// supplicant was configured. Addresses are "aa:bb:cc:dd:ee:ff" strings.
    /// </summary>
    public class SimulatedDevice
    {
        public string Address;
        /// <summary>Interface address used inside a group (AP-STA-CONNECTED, peer_iface=).</summary>
        public string InterfaceAddress;
        public string Name;
        /// <summary>WPS primary device type as wpa_supplicant prints it: category-OUI-subcategory.</summary>
        public string PriDevType = "7-0050F204-1";
        /// <summary>WPS config methods: 0x0080 push button, 0x0100 keypad, 0x0008 display.</summary>
        public ushort ConfigMethods = 0x0188;
        public byte DevCapab = 0x25;
        /// <summary>0x01: the peer is a group owner now (join instead of negotiate).</summary>
        public byte GroupCapab;
        /// <summary>WFD subelements as sent in the WFD IE: id(1) length(2, big endian) body, repeated.</summary>
        public byte[] WfdSubelems;
        public int GoIntent = 7;
        /// <summary>The PIN this device shows when it displays one.</summary>
        public string Pin = "12345670";

        // Local only: what P2PConfig, P2PConfigOperation, EnableHT40Mode and EnableDisplay set.
        public string DeviceType, Manufacturer, ModelName, ModelNumber, SerialNumber, SsidPostfix, WpsMethod;
        public int ListenChannel, OperChannel, ListenClass, OperClass;
        public bool Ht40, DisplayEnabled, Started;

        public SimulatedDevice(string address, string name)
        {
            Address = Supplicant.Norm(address);
            byte[] iface = Supplicant.Bytes(Address);
            iface[0] = (byte)((iface[0] | 0x02) ^ 0x04);
            InterfaceAddress = Supplicant.Text(iface);
            Name = name;
        }
    }

    /// <summary>
    /// The air around the simulated supplicant: peers placed here answer P2P find, negotiation,
    /// provision discovery, invitation and WPS; a peer may also start a request itself.
    /// A file DCWpaSupplicant.air next to the assembly, if present, is loaded at first use.
    /// </summary>
    public static class SimulatedAir
    {
        internal static readonly Dictionary<string, SimulatedDevice> peers = new Dictionary<string, SimulatedDevice>();

        /// <summary>This machine's P2P device, as the supplicant advertises it.</summary>
        public static readonly SimulatedDevice Local = new SimulatedDevice("02:dc:00:00:00:01", "DirectConnect");

        static SimulatedAir()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DCWpaSupplicant.air");
            if (File.Exists(file))
            {
                Load(file);
            }
        }

        public static SimulatedDevice Place(string address, string name, string priDevType = "7-0050F204-1", ushort configMethods = 0x0188, byte[] wfdSubelems = null, byte groupCapab = 0)
        {
            SimulatedDevice peer = new SimulatedDevice(address, name) { PriDevType = priDevType, ConfigMethods = configMethods, WfdSubelems = wfdSubelems, GroupCapab = groupCapab };
            Place(peer);
            return peer;
        }

        /// <summary>Puts a peer in the air (replacing one of the same address); a running find reports it.</summary>
        public static void Place(SimulatedDevice peer)
        {
            Supplicant.Post(() =>
            {
                peers[peer.Address] = peer;
                Supplicant.PeerPlaced(peer);
            });
        }

        /// <summary>Takes a peer out of the air: P2P-DEVICE-LOST, and it leaves any group with us.</summary>
        public static void Remove(string address)
        {
            string addr = Supplicant.Norm(address);
            Supplicant.Post(() =>
            {
                SimulatedDevice peer;
                if (peers.TryGetValue(addr, out peer))
                {
                    peers.Remove(addr);
                    Supplicant.PeerRemoved(peer);
                }
            });
        }

        public static void Clear()
        {
            Supplicant.Post(() =>
            {
                foreach (SimulatedDevice peer in peers.Values.ToList())
                {
                    peers.Remove(peer.Address);
                    Supplicant.PeerRemoved(peer);
                }
            });
        }

        /// <summary>
        /// The peer starts GO negotiation with us using its own method (PBC, PIN_DISPLAY: it shows
        /// its Pin, PIN_KEYPAD: it will type ours): P2P-GO-NEG-REQUEST addr dev_passwd_id=4|5|1.
        /// </summary>
        public static void RequestConnect(string address, tag_p2p_wps_method method)
        {
            Supplicant.PeerRequest(Supplicant.Norm(address), method, false);
        }

        /// <summary>
        /// The peer sends a provision discovery request (how a client asks to join our group):
        /// P2P-PROV-DISC-PBC-REQ, P2P-PROV-DISC-ENTER-PIN (it displays) or P2P-PROV-DISC-SHOW-PIN (it types).
        /// </summary>
        public static void RequestProvision(string address, tag_p2p_wps_method method)
        {
            Supplicant.PeerRequest(Supplicant.Norm(address), method, true);
        }

        /// <summary>
        /// The peer invites us: P2P-INVITATION-RECEIVED sa=addr persistent=id when we keep a
        /// persistent group with it, else sa=addr go_dev_addr=addr bssid=iface unknown-network.
        /// </summary>
        public static void Invite(string address)
        {
            Supplicant.PeerInvite(Supplicant.Norm(address));
        }

        /// <summary>
        /// Places the peers of a settings file, one a line (# starts a comment):
        /// addr name='TV' pri_dev_type=7-0050F204-1 config_methods=0x188 group_capab=0x0 wfd_subelems=000006...
        /// </summary>
        public static void Load(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                string text = line.Trim();
                if (text.Length == 0 || text[0] == '#')
                {
                    continue;
                }
                Dictionary<string, string> values = Regex.Matches(text, @"(\w+)=('([^']*)'|\S+)").Cast<Match>()
                    .ToDictionary(m => m.Groups[1].Value, m => m.Groups[3].Success ? m.Groups[3].Value : m.Groups[2].Value);
                SimulatedDevice peer = new SimulatedDevice(text.Split(' ')[0], values["name"]);
                string value;
                if (values.TryGetValue("pri_dev_type", out value)) peer.PriDevType = value;
                if (values.TryGetValue("config_methods", out value)) peer.ConfigMethods = Convert.ToUInt16(value, 16);
                if (values.TryGetValue("group_capab", out value)) peer.GroupCapab = Convert.ToByte(value, 16);
                if (values.TryGetValue("wfd_subelems", out value)) peer.WfdSubelems = Supplicant.Hex(value);
                Place(peer);
            }
        }
    }
}
