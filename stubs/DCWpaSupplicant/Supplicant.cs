// Stand-in for DCWpaSupplicant.exe (off Windows): the supplicant's P2P state, sending wpa_supplicant control messages.
namespace DCWpaSupplicantLib
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// One supplicant per process, as the out-of-process server: every WpaAdapterClass commands it
    /// and every DCWpaCtlMsgClass hears it. Outcomes are worked out on its own thread, in order,
    /// and go out there as WpaCtlEvent(MSG_INFO, message).
    /// </summary>
    internal static class Supplicant
    {
        private class Peer
        {
            public SimulatedDevice Device;
            public long LastSeen;
            public tag_p2p_wps_method Request, Used;
            public bool Provision, Invited;
            public short ReqConfigMethods;
            public string EnteredPin;
        }

        private class Group
        {
            public string IfName, Ssid, Passphrase, GoDevAddr, WpsPin;
            public bool Go, Persistent, PbcActive;
            public int Freq;
            public List<SimulatedDevice> Members = new List<SimulatedDevice>();
        }

        private class Stored
        {
            public int Id;
            public string Ssid, Passphrase, GoDevAddr;
            public bool Go;
            public List<string> Clients = new List<string>();
        }

        internal static readonly object sync = new object();
        internal static readonly List<DCWpaCtlMsgClass> sinks = new List<DCWpaCtlMsgClass>();
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static readonly List<string> outbox = new List<string>();
        private static readonly Random random = new Random();
        private static readonly Dictionary<string, Peer> table = new Dictionary<string, Peer>();
        private static readonly List<Stored> stored = new List<Stored>();
        private static readonly SortedDictionary<byte, byte[]> pendingWfd = new SortedDictionary<byte, byte[]>();
        private static Group group;
        private static bool finding;
        private static int findSession, groupIndex, connectSeq;
        private static Timer findTimer;

        static Supplicant()
        {
            new Thread(Run) { IsBackground = true, Name = "DCWpaSupplicant" }.Start();
        }

        private static SimulatedDevice Local { get { return SimulatedAir.Local; } }

        internal static void Post(Action action)
        {
            queue.Add(action);
        }

        private static void Run()
        {
            foreach (Action action in queue.GetConsumingEnumerable())
            {
                string[] messages;
                DCWpaCtlMsgClass[] targets;
                lock (sync)
                {
                    try { action(); }
                    catch (Exception e) { Trace.WriteLine(e); }
                    messages = outbox.ToArray();
                    outbox.Clear();
                }
                lock (sinks) targets = sinks.ToArray();
                foreach (string msg in messages)
                {
                    foreach (DCWpaCtlMsgClass sink in targets)
                    {
                        // As over COM, a failing event sink does not stop the server.
                        try { sink.Raise((uint)tag_wpa_trace_level.MSG_INFO, msg); }
                        catch (Exception e) { Trace.WriteLine(e); }
                    }
                }
            }
        }

        private static void Emit(string format, params object[] args)
        {
            outbox.Add(string.Format(format, args));
        }

        // ---- discovery and the peer table ----

        private static Peer Heard(SimulatedDevice d)
        {
            Peer p;
            if (!table.TryGetValue(d.Address, out p))
            {
                table[d.Address] = p = new Peer();
            }
            p.Device = d;
            p.LastSeen = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return p;
        }

        private static SimulatedDevice InAir(string addr)
        {
            SimulatedDevice d;
            SimulatedAir.peers.TryGetValue(addr, out d);
            return d;
        }

        private static string Info(SimulatedDevice d)
        {
            return string.Format("p2p_dev_addr={0} pri_dev_type={1} name='{2}' config_methods=0x{3:x} dev_capab=0x{4:x} group_capab=0x{5:x}",
                d.Address, d.PriDevType, d.Name, d.ConfigMethods, d.DevCapab, d.GroupCapab);
        }

        private static void Found(SimulatedDevice d)
        {
            Heard(d);
            string wfd = WfdBody(d.WfdSubelems, 0);
            Emit("P2P-DEVICE-FOUND {0} {1}{2}", d.Address, Info(d), wfd == null ? "" : " wfd_dev_info=0x" + wfd);
        }

        internal static void PeerPlaced(SimulatedDevice d)
        {
            if (finding)
            {
                Found(d);
            }
        }

        internal static void PeerRemoved(SimulatedDevice d)
        {
            if (group != null && group.Go && group.Members.RemoveAll(m => m.Address == d.Address) > 0)
            {
                Emit("AP-STA-DISCONNECTED {0} p2p_dev_addr={1}", d.InterfaceAddress, d.Address);
            }
            else if (group != null && !group.Go && group.GoDevAddr == d.Address)
            {
                RemoveGroup("GO_ENDING_SESSION");
            }
            if (table.Remove(d.Address))
            {
                Emit("P2P-DEVICE-LOST p2p_dev_addr={0}", d.Address);
            }
        }

        internal static void Discover(uint timeout)
        {
            Post(() =>
            {
                finding = true;
                int session = ++findSession;
                foreach (SimulatedDevice d in SimulatedAir.peers.Values)
                {
                    Found(d);
                }
                if (findTimer != null) findTimer.Dispose();
                findTimer = timeout == 0 ? null : new Timer(_ => Post(() => { if (session == findSession) StopFind(); }), null, timeout * 1000L, Timeout.Infinite);
            });
        }

        internal static void StopFind()
        {
            if (finding)
            {
                finding = false;
                Emit("P2P-FIND-STOPPED");
            }
        }

        internal static void Flush()
        {
            StopFind();
            table.Clear();
        }

        internal static tag_p2p_device[] PeerList()
        {
            lock (sync)
            {
                return table.Values.Select(Record).ToArray();
            }
        }

        private static tag_p2p_device Record(Peer p)
        {
            SimulatedDevice d = p.Device;
            bool remoteGo = (d.GroupCapab & 1) != 0;
            bool ourClient = group != null && group.Go && group.Members.Any(m => m.Address == d.Address);
            bool ourGo = group != null && !group.Go && group.GoDevAddr == d.Address;
            // Every peer record gets a fixed listen_freq of 2437 MHz (channel 6) in this stub,
            // whatever channel the peer listens on; a Wi-Fi P2P supplicant reports the listen
            // frequency the peer advertised.
            return new tag_p2p_device
            {
                last_seen = p.LastSeen,
                listen_freq = 2437,
                wps_method = p.Used,
                p2p_device_addr = Bytes(d.Address),
                pri_dev_type = d.PriDevType,
                device_name = d.Name,
                config_methods = (short)d.ConfigMethods,
                dev_capab = d.DevCapab,
                group_capab = d.GroupCapab,
                interface_addr = Bytes(d.InterfaceAddress),
                intended_addr = Bytes(d.InterfaceAddress),
                go_state = remoteGo || ourGo ? tag_p2p_go_state.DC_REMOTE_GO : ourClient ? tag_p2p_go_state.DC_LOCAL_GO : tag_p2p_go_state.DC_UNKNOWN_GO,
                oper_freq = ourGo ? group.Freq : 0,
                oper_ssid = ourGo ? group.Ssid : "",
                req_config_methods = p.ReqConfigMethods,
                displayIEs = d.WfdSubelems,
            };
        }

        // ---- requests from peers ----

        internal static void PeerRequest(string addr, tag_p2p_wps_method method, bool provision)
        {
            Post(() =>
            {
                SimulatedDevice d = InAir(addr);
                if (d == null) return;
                Peer p = Heard(d);
                if (provision)
                {
                    Provision(p, method);
                    return;
                }
                p.Request = method;
                Emit("P2P-GO-NEG-REQUEST {0} dev_passwd_id={1}", addr,
                    method == tag_p2p_wps_method.DC_WPS_PBC ? 4 : method == tag_p2p_wps_method.DC_WPS_PIN_DISPLAY ? 5 : method == tag_p2p_wps_method.DC_WPS_PIN_KEYPAD ? 1 : 0);
            });
        }

        private static void Provision(Peer p, tag_p2p_wps_method method)
        {
            SimulatedDevice d = p.Device;
            p.Request = method;
            p.Provision = true;
            p.ReqConfigMethods = Bit(Complement(method));
            if (method == tag_p2p_wps_method.DC_WPS_PBC)
            {
                Emit("P2P-PROV-DISC-PBC-REQ {0} {1}", d.Address, Info(d));
            }
            else if (method == tag_p2p_wps_method.DC_WPS_PIN_DISPLAY)
            {
                Emit("P2P-PROV-DISC-ENTER-PIN {0} {1}", d.Address, Info(d));
            }
            else
            {
                p.EnteredPin = GeneratePin();
                Emit("P2P-PROV-DISC-SHOW-PIN {0} {1} {2}", d.Address, p.EnteredPin, Info(d));
            }
            AdmitJoiners();
        }

        internal static void PeerInvite(string addr)
        {
            Post(() =>
            {
                SimulatedDevice d = InAir(addr);
                if (d == null) return;
                Heard(d).Invited = true;
                Stored s = stored.LastOrDefault(x => x.GoDevAddr == addr || x.Clients.Contains(addr));
                if (s != null)
                {
                    Emit("P2P-INVITATION-RECEIVED sa={0} persistent={1}", addr, s.Id);
                    return;
                }
                d.GroupCapab |= 1;
                Emit("P2P-INVITATION-RECEIVED sa={0} go_dev_addr={0} bssid={1} unknown-network", addr, d.InterfaceAddress);
            });
        }

        // ---- our commands ----

        internal static int Connect(string addr, string pin, tag_p2p_wps_method method, bool join, bool persistent, out string newPin)
        {
            int seq;
            lock (sync)
            {
                seq = connectSeq;
                if (method == tag_p2p_wps_method.DC_WPS_PBC) pin = null;
                else if (string.IsNullOrEmpty(pin)) pin = GeneratePin();
            }
            newPin = pin;
            Post(() =>
            {
                if (seq == connectSeq) Negotiate(addr, method, pin, join, persistent);
            });
            return 0;
        }

        private static void Negotiate(string addr, tag_p2p_wps_method ours, string pin, bool join, bool persistent)
        {
            SimulatedDevice d = InAir(addr);
            Peer p = d == null ? null : Heard(d);
            if (join)
            {
                if (d == null || (d.GroupCapab & 1) == 0 || !Accepts(p, ours))
                {
                    Emit("P2P-GROUP-FORMATION-FAILURE");
                }
                else if (!PinMatches(p, ours, pin))
                {
                    WpsFail();
                }
                else
                {
                    p.Used = ours;
                    Emit("WPS-SUCCESS");
                    StartGroup(false, d, persistent, null, 0);
                }
                return;
            }
            if (d == null)
            {
                Emit("P2P-GO-NEG-FAILURE status=-1");
                return;
            }
            if (!Accepts(p, ours) || Local.GoIntent == 15 && d.GoIntent == 15)
            {
                Emit("P2P-GO-NEG-FAILURE status={0}", Accepts(p, ours) ? 9 : 10);
                return;
            }
            // When both GO intents are equal (and not both 15), this stub always makes the local
            // side the GO; in Wi-Fi P2P group owner negotiation, the tie breaker bit of the
            // request decides that case instead.
            bool go = Local.GoIntent >= d.GoIntent;
            p.Used = ours;
            p.Request = tag_p2p_wps_method.DC_WPS_NOT_READY;
            p.Provision = false;
            Emit("P2P-GO-NEG-SUCCESS role={0} freq={1} ht40={2} peer_dev={3} peer_iface={4} wps_method={5}",
                go ? "GO" : "client", Freq(), Local.Ht40 ? 1 : 0, d.Address, d.InterfaceAddress,
                ours == tag_p2p_wps_method.DC_WPS_PBC ? "PBC" : ours == tag_p2p_wps_method.DC_WPS_PIN_DISPLAY ? "Display" : "Keypad");
            if (!PinMatches(p, ours, pin))
            {
                WpsFail();
                return;
            }
            if (!go) Emit("WPS-SUCCESS");
            Emit("P2P-GROUP-FORMATION-SUCCESS");
            StartGroup(go, d, persistent, null, 0);
            if (go) Join(d);
        }

        private static void WpsFail()
        {
            Emit("WPS-FAIL msg=8 config_error=18");
            Emit("P2P-GROUP-FORMATION-FAILURE");
        }

        // The peer uses the complement of our method: PBC with PBC, it types the PIN we show, or shows the PIN we type.
        private static tag_p2p_wps_method Complement(tag_p2p_wps_method m)
        {
            return m == tag_p2p_wps_method.DC_WPS_PIN_DISPLAY ? tag_p2p_wps_method.DC_WPS_PIN_KEYPAD
                : m == tag_p2p_wps_method.DC_WPS_PIN_KEYPAD ? tag_p2p_wps_method.DC_WPS_PIN_DISPLAY
                : m == tag_p2p_wps_method.DC_WPS_PBC ? m : tag_p2p_wps_method.DC_WPS_NOT_READY;
        }

        // WPS config method bit of a device using m.
        private static short Bit(tag_p2p_wps_method m)
        {
            return (short)(m == tag_p2p_wps_method.DC_WPS_PBC ? 0x0080 : m == tag_p2p_wps_method.DC_WPS_PIN_DISPLAY ? 0x0008 : m == tag_p2p_wps_method.DC_WPS_PIN_KEYPAD ? 0x0100 : 0);
        }

        private static bool Accepts(Peer p, tag_p2p_wps_method ours)
        {
            tag_p2p_wps_method theirs = Complement(ours);
            return (p.Request == tag_p2p_wps_method.DC_WPS_NOT_READY || p.Request == theirs) && (p.Device.ConfigMethods & Bit(theirs)) != 0;
        }

        private static bool PinMatches(Peer p, tag_p2p_wps_method ours, string pin)
        {
            if (ours == tag_p2p_wps_method.DC_WPS_PIN_KEYPAD) return pin == p.Device.Pin;
            return ours != tag_p2p_wps_method.DC_WPS_PIN_DISPLAY || p.EnteredPin == null || p.EnteredPin == pin;
        }

        internal static void ProvisionRequest(string addr, tag_p2p_wps_method ours)
        {
            Post(() =>
            {
                SimulatedDevice d = InAir(addr);
                if (d == null || (d.ConfigMethods & Bit(Complement(ours))) == 0)
                {
                    Emit("P2P-PROV-DISC-FAILURE p2p_dev_addr={0} status={1}", addr, d == null ? 1 : 2);
                    return;
                }
                Peer p = Heard(d);
                if (ours == tag_p2p_wps_method.DC_WPS_PBC)
                {
                    Emit("P2P-PROV-DISC-PBC-RESP {0}", addr);
                }
                else if (ours == tag_p2p_wps_method.DC_WPS_PIN_DISPLAY)
                {
                    p.EnteredPin = GeneratePin();
                    Emit("P2P-PROV-DISC-SHOW-PIN {0} {1}", addr, p.EnteredPin);
                }
                else
                {
                    Emit("P2P-PROV-DISC-ENTER-PIN {0}", addr);
                }
            });
        }

        internal static void Cancel()
        {
            lock (sync) connectSeq++;
            Post(() =>
            {
                foreach (Peer p in table.Values)
                {
                    p.Request = tag_p2p_wps_method.DC_WPS_NOT_READY;
                    p.Provision = false;
                }
            });
        }

        // ---- groups ----

        internal static int Freq()
        {
            int ch = Local.OperChannel;
            return ch == 0 ? 2437 : ch > 14 ? 5000 + 5 * ch : 2407 + 5 * ch;
        }

        private static void StartGroup(bool go, SimulatedDevice peer, bool persistent, Stored s, int freq)
        {
            RemoveGroup("REQUESTED");
            group = new Group
            {
                IfName = "p2p-wlan0-" + groupIndex++,
                Go = go,
                Freq = freq > 0 ? freq : Freq(),
                GoDevAddr = go ? Local.Address : peer.Address,
                Persistent = persistent || s != null,
                Ssid = s != null ? s.Ssid : "DIRECT-" + RandomText(2) + (go ? Local.SsidPostfix : "-" + peer.Name),
                Passphrase = s != null ? s.Passphrase : RandomText(8),
            };
            Emit("P2P-GROUP-STARTED {0} {1} ssid=\"{2}\" freq={3} passphrase=\"{4}\" go_dev_addr={5}{6}",
                group.IfName, go ? "GO" : "client", group.Ssid, group.Freq, group.Passphrase, group.GoDevAddr, group.Persistent ? " [PERSISTENT]" : "");
            if (group.Persistent)
            {
                Store(group.Ssid, group.Passphrase, go, group.GoDevAddr, go && peer != null ? peer.Address : null);
            }
        }

        private static Stored Store(string ssid, string passphrase, bool go, string goDevAddr, string client)
        {
            Stored s = stored.FirstOrDefault(x => x.Ssid == ssid && x.GoDevAddr == goDevAddr);
            if (s == null)
            {
                stored.Add(s = new Stored { Id = stored.Count == 0 ? 0 : stored.Max(x => x.Id) + 1, Ssid = ssid, GoDevAddr = goDevAddr });
            }
            s.Passphrase = passphrase;
            s.Go = go;
            if (client != null && !s.Clients.Contains(client)) s.Clients.Add(client);
            return s;
        }

        private static void Join(SimulatedDevice d)
        {
            group.Members.Add(d);
            Emit("AP-STA-CONNECTED {0} p2p_dev_addr={1}", d.InterfaceAddress, d.Address);
            if (group.Persistent)
            {
                Store(group.Ssid, group.Passphrase, true, group.GoDevAddr, d.Address);
            }
        }

        internal static void RemoveGroup(string reason)
        {
            if (group == null) return;
            Group g = group;
            group = null;
            foreach (SimulatedDevice m in g.Members)
            {
                Emit("AP-STA-DISCONNECTED {0} p2p_dev_addr={1}", m.InterfaceAddress, m.Address);
            }
            Emit("P2P-GROUP-REMOVED {0} {1} reason={2}", g.IfName, g.Go ? "GO" : "client", reason);
        }

        internal static void AddGroup(bool persistent, int freq)
        {
            Post(() => StartGroup(true, null, persistent, null, freq));
        }

        internal static bool GoState(out string ssid, out byte[] devAddr)
        {
            lock (sync)
            {
                ssid = group == null ? null : group.Ssid;
                devAddr = group == null ? null : Bytes(group.GoDevAddr);
                return group != null && group.Go;
            }
        }

        internal static void WpsPbc()
        {
            Post(() =>
            {
                if (group == null || !group.Go) return;
                group.PbcActive = true;
                Emit("WPS-PBC-ACTIVE");
                AdmitJoiners();
            });
        }

        internal static string WpsPin(string pin)
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(pin)) pin = GeneratePin();
            }
            Post(() =>
            {
                if (group == null || !group.Go) return;
                group.WpsPin = pin;
                AdmitJoiners();
            });
            return pin;
        }

        // Peers that asked by provision discovery to join our group get in once WPS on the GO matches their method.
        private static void AdmitJoiners()
        {
            if (group == null || !group.Go) return;
            foreach (Peer p in table.Values.Where(x => x.Provision && InAir(x.Device.Address) != null).ToList())
            {
                bool pbc = p.Request == tag_p2p_wps_method.DC_WPS_PBC;
                if (pbc ? !group.PbcActive : group.WpsPin == null) continue;
                p.Provision = false;
                string expected = p.Request == tag_p2p_wps_method.DC_WPS_PIN_DISPLAY ? p.Device.Pin : p.EnteredPin;
                if (!pbc && expected != null && expected != group.WpsPin)
                {
                    Emit("WPS-FAIL msg=8 config_error=18");
                    continue;
                }
                group.PbcActive = false;
                group.WpsPin = null;
                Emit("WPS-SUCCESS");
                Join(p.Device);
            }
        }

        internal static void Invite(string addr)
        {
            Post(() =>
            {
                if (group == null || !group.Go) return;
                SimulatedDevice d = InAir(addr);
                // This stub reports the invitation result as soon as the peer is in the air
                // (status 0) or absent (-1), without waiting for a response from the peer; a Wi-Fi
                // P2P supplicant takes the status from the peer's invitation response.
                Emit("P2P-INVITATION-RESULT status={0}", d == null ? -1 : 0);
                if (d == null) return;
                Provision(Heard(d), (d.ConfigMethods & 0x0080) != 0 ? tag_p2p_wps_method.DC_WPS_PBC
                    : (d.ConfigMethods & 0x0008) != 0 ? tag_p2p_wps_method.DC_WPS_PIN_DISPLAY : tag_p2p_wps_method.DC_WPS_PIN_KEYPAD);
            });
        }

        // ---- persistent groups ----

        private static Stored FindStored(string name)
        {
            return stored.LastOrDefault(s => s.Ssid == name || s.Id.ToString() == name);
        }

        internal static void ConfigPersistent(string ssid, string psk, bool go, byte[] bssid)
        {
            lock (sync)
            {
                string addr = bssid == null ? null : Text(bssid);
                if (string.IsNullOrEmpty(psk))
                {
                    stored.RemoveAll(s => s.Ssid == ssid);
                }
                else if (go)
                {
                    Store(ssid, psk, true, Local.Address, addr == Local.Address ? null : addr);
                }
                else
                {
                    Store(ssid, psk, false, addr, null);
                }
            }
        }

        internal static bool StartPersistent(string name, int freq)
        {
            lock (sync)
            {
                Stored s = FindStored(name);
                if (s == null) return false;
                Post(() => StartStored(s, null, freq));
                return true;
            }
        }

        internal static bool InvitePersistent(string name, string addr)
        {
            lock (sync)
            {
                Stored s = FindStored(name);
                if (s == null) return false;
                Post(() =>
                {
                    SimulatedDevice d = InAir(addr);
                    Emit("P2P-INVITATION-RESULT status={0}", d == null ? -1 : 0);
                    if (d != null) StartStored(s, d, 0);
                });
                return true;
            }
        }

        private static void StartStored(Stored s, SimulatedDevice invitee, int freq)
        {
            if (s.Go)
            {
                StartGroup(true, null, true, s, freq);
                foreach (string addr in s.Clients.ToList())
                {
                    SimulatedDevice d = InAir(addr);
                    Peer p;
                    if (d != null && (d == invitee || table.TryGetValue(addr, out p) && p.Invited))
                    {
                        Heard(d).Invited = false;
                        Join(d);
                    }
                }
                return;
            }
            SimulatedDevice go = InAir(s.GoDevAddr);
            if (go == null)
            {
                Emit("P2P-GROUP-FORMATION-FAILURE");
                return;
            }
            Heard(go).Invited = false;
            StartGroup(false, go, true, s, freq);
        }

        // ---- Wi-Fi Display ----

        internal static void SetDisplayIE(byte subId, byte[] ie)
        {
            lock (sync) pendingWfd[subId] = ie;
        }

        internal static void UpdateDisplayIEs()
        {
            lock (sync)
            {
                Local.WfdSubelems = pendingWfd.SelectMany(e => new[] { e.Key, (byte)(e.Value.Length >> 8), (byte)e.Value.Length }.Concat(e.Value)).ToArray();
            }
        }

        private static string WfdBody(byte[] subelems, byte id)
        {
            for (int i = 0; subelems != null && i + 3 <= subelems.Length; i += 3 + (subelems[i + 1] << 8 | subelems[i + 2]))
            {
                if (subelems[i] == id)
                {
                    return string.Concat(subelems.Skip(i + 3).Take(subelems[i + 1] << 8 | subelems[i + 2]).Select(b => b.ToString("x2")));
                }
            }
            return null;
        }

        internal static void Stop()
        {
            Post(() =>
            {
                Local.Started = false;
                finding = false;
                group = null;
                table.Clear();
            });
        }

        // ---- helpers ----

        // 7 random digits and the WPS checksum digit.
        private static string GeneratePin()
        {
            int val = random.Next(10000000), accum = 0;
            for (int i = 0, v = val; i < 7; i++, v /= 10)
            {
                accum += (i % 2 == 0 ? 3 : 1) * (v % 10);
            }
            return (val * 10 + (10 - accum % 10) % 10).ToString("D8");
        }

        private static string RandomText(int length)
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Range(0, length).Select(_ => chars[random.Next(chars.Length)]).ToArray());
        }

        internal static string Norm(string address)
        {
            return Text(Hex(address.Replace(":", "").Replace("-", "")));
        }

        internal static string Text(byte[] address)
        {
            return string.Join(":", address.Select(b => b.ToString("x2")));
        }

        internal static byte[] Bytes(string address)
        {
            return Hex(address.Replace(":", ""));
        }

        internal static byte[] Hex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }
    }
}
