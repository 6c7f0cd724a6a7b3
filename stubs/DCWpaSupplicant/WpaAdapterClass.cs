// Stand-in for the WpaAdapterClass COM coclass of DCWpaSupplicant.exe (off Windows): the supplicant's commands.
namespace DCWpaSupplicantLib
{
    using System.Collections.Generic;

    /// <summary>
    /// Commands the one in-process supplicant (Supplicant). Calls return at once; their outcomes
    /// come later as control messages through DCWpaCtlMsgClass.
    /// </summary>
    public class WpaAdapterClass : IWpaAdapter, WpaAdapter
    {
        private readonly List<string> upnpServices = new List<string>();
        private int serviceRequests;

        private static SimulatedDevice Local { get { return SimulatedAir.Local; } }

        public virtual uint Start(tag_wpa_trace_level trace_level)
        {
            Local.Started = true;
            return 0;
        }

        public virtual void Stop()
        {
            Supplicant.Stop();
        }

        public virtual void ConfigFile(string filePath) { }

        public virtual void Scan() { }

        public virtual void ConnectNetwork(uint id) { }

        public virtual void ConfigNetwork0_PSK(string ssid, string psk) { }

        /// <summary>Leaves the current P2P group (P2P-GROUP-REMOVED ... reason=REQUESTED).</summary>
        public virtual void Disconnect()
        {
            Supplicant.Post(() => Supplicant.RemoveGroup("REQUESTED"));
        }

        public virtual void StartWPSPushButtonControl(byte[] bssid)
        {
            Supplicant.WpsPbc();
        }

        public virtual int P2PConnectPeer(byte[] peerAddr, string pin, tag_p2p_wps_method pinMethod, bool skipNegotiation, bool persistent, out string pNewPin)
        {
            return Supplicant.Connect(Supplicant.Text(peerAddr), pin, pinMethod, skipNegotiation, persistent, out pNewPin);
        }

        public virtual void P2PDiscover(uint timeout, tag_p2p_discovery_type type)
        {
            Supplicant.Discover(timeout);
        }

        public virtual void P2PStopDiscover()
        {
            Supplicant.Post(Supplicant.StopFind);
        }

        public virtual tag_p2p_device[] get_p2pPeerList(bool discovered)
        {
            return Supplicant.PeerList();
        }

        public virtual bool P2PGetGOState(out string ssid, out byte[] devAddr)
        {
            return Supplicant.GoState(out ssid, out devAddr);
        }

        public virtual void P2PConfig(string devName, string devType, string manufacturer, string model, string modelNum, string serialNum, string ssidPosix, string wps_method)
        {
            lock (Supplicant.sync)
            {
                Local.Name = devName;
                Local.DeviceType = devType;
                Local.Manufacturer = manufacturer;
                Local.ModelName = model;
                Local.ModelNumber = modelNum;
                Local.SerialNumber = serialNum;
                Local.SsidPostfix = ssidPosix;
                Local.WpsMethod = wps_method;
            }
        }

        public virtual void P2PAddGroup(bool persistent, int freq)
        {
            Supplicant.AddGroup(persistent, freq);
        }

        public virtual void P2PInvite(string groupIntf, byte[] peerAddr, byte[] goDevAddr)
        {
            Supplicant.Invite(Supplicant.Text(peerAddr));
        }

        public virtual void P2PSendProvReq(byte[] peer, tag_p2p_wps_method provMethod)
        {
            Supplicant.ProvisionRequest(Supplicant.Text(peer), provMethod);
        }

        public virtual string StartWPSPinMethod(byte[] bssid, string pin)
        {
            return Supplicant.WpsPin(pin);
        }

        public virtual void P2PListen(uint timeout) { }

        public virtual void P2PCancelConnecting()
        {
            Supplicant.Cancel();
        }

        public virtual bool P2PStartPersitedGroup(string groupName, int freq)
        {
            return Supplicant.StartPersistent(groupName, freq);
        }

        public virtual void P2PConfigPersistedGroup(string ssid, string psk, bool go, byte[] bssid)
        {
            Supplicant.ConfigPersistent(ssid, psk, go, bssid);
        }

        public virtual bool P2PInivtePersistedGroup(string groupName, byte[] peerAddr)
        {
            return Supplicant.InvitePersistent(groupName, Supplicant.Text(peerAddr));
        }

        public virtual string[] P2PServiceListUpnp()
        {
            return upnpServices.ToArray();
        }

        public virtual void P2PServiceFlush()
        {
            upnpServices.Clear();
        }

        public virtual int P2PServiceAddUpnp(byte version, string service)
        {
            upnpServices.Add(service);
            return 0;
        }

        public virtual int P2PServiceDelUpnp(byte version, string service)
        {
            return upnpServices.Remove(service) ? 0 : -1;
        }

        public virtual int P2PServiceDiscoveryUpnp(byte[] peerAddr, byte version, string service)
        {
            return ++serviceRequests;
        }

        public virtual int P2PServiceDiscoveryCancel(int reqId)
        {
            return 0;
        }

        public virtual void P2PConfigOperation(int goIntent, int listenChannel, int opChannel, int listenClass, int opClass)
        {
            lock (Supplicant.sync)
            {
                Local.GoIntent = goIntent;
                Local.ListenChannel = listenChannel;
                Local.OperChannel = opChannel;
                Local.ListenClass = listenClass;
                Local.OperClass = opClass;
            }
        }

        public virtual void EnableHT40Mode(bool enable)
        {
            Local.Ht40 = enable;
        }

        /// <summary>wpa_supplicant's "wfd_subelem_set id hex", hex being length then body.</summary>
        public virtual int SetDisplayIEsCmd(string iesCmd)
        {
            string[] words = iesCmd.Split(' ');
            byte[] bytes = Supplicant.Hex(words[words.Length - 1]);
            return SetDisplayIEs(byte.Parse(words[words.Length - 2]), new List<byte>(bytes).GetRange(2, bytes.Length - 2).ToArray());
        }

        public virtual int P2PServiceAddDnsSD(byte[] query, byte[] response)
        {
            return 0;
        }

        public virtual int P2PServiceDelDnsSD(byte[] query)
        {
            return 0;
        }

        public virtual int P2PServiceDiscoveryRaw(byte[] peerAddr, byte[] tlvs)
        {
            return ++serviceRequests;
        }

        /// <summary>Stages one WFD subelement body; the supplicant adds its id and length.</summary>
        public virtual int SetDisplayIEs(byte subId, byte[] ie)
        {
            Supplicant.SetDisplayIE(subId, ie);
            return 0;
        }

        /// <summary>Advertises the staged subelements (SimulatedAir.Local.WfdSubelems).</summary>
        public virtual int UpdateDisplayIEs()
        {
            Supplicant.UpdateDisplayIEs();
            return 0;
        }

        public virtual void EnableDisplay(bool enable)
        {
            Local.DisplayEnabled = enable;
        }

        public virtual void P2PFlushDeviceList()
        {
            Supplicant.Post(Supplicant.Flush);
        }
    }
}
