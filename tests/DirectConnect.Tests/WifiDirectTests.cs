/*
 * Runs the Wi-Fi Direct control plane end to end over SimulatedAir and SimulatedNetwork. Run
 * starts a thread per test. On it, Session clears the air, takes the first adapter's wlanInterface
 * from the shared TestAdapters manager, subscribes to its events and calls EnableP2PMode. Test
 * bodies then place peers, call the P2P, host or display interface, and wait in Session.Next,
 * which pumps the thread's dispatcher so queued events are delivered. Run disposes the interface,
 * shuts the dispatcher down and rethrows any failure on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Threading;
using DCWpaSupplicantLib;
using Interop.FctnDiscLib;
using Pritebex.DCWiFiDisplay;
using Pritebex.DCWlan;
using Xunit;

namespace DirectConnect.Tests
{
    /// <summary>
    /// The one adapters manager of the process, as DCManager makes it: NativeWifi keeps only the
    /// first manager registered.
    /// </summary>
    internal static class TestAdapters
    {
        /// <summary>
        /// Created on first use of TestAdapters and kept for the life of the process; every test
        /// that needs the manager goes through this field.
        /// </summary>
        internal static readonly DCAdaptersManager Manager = new DCAdaptersManager();
    }

    /// <summary>
    /// The Wi-Fi Direct control plane over the supplicant stand-in, started as the program starts
    /// it: the adapters manager's first adapter, its wlanInterface, EnableP2PMode. Each test runs on
    /// its own thread with a Dispatcher, which it pumps while waiting for events. The supplicant and
    /// the simulated network are one per process, hence the shared collection.
    /// </summary>
    [Collection("SimulatedNetwork")]
    public class WifiDirectTests
    {
        // Device info subelement: primary sink, session available, RTSP port 7236, 300 Mbps.
        private static readonly byte[] SinkIE = { 0, 0, 6, 0x00, 0x11, 0x1C, 0x44, 0x01, 0x2C };

        private class Session
        {
            public DCWlanVInterface Wlan;
            public DCP2PVInterface P2P;
            /// <summary>
            /// Events in arrival order, each raised on the session's thread; Next removes what it
            /// consumes.
            /// </summary>
            private readonly List<DCEventArgs> events = new List<DCEventArgs>();
            /// <summary>
            /// Set only while Next pumps, so the handler can end that pump as soon as an event
            /// arrives.
            /// </summary>
            private DispatcherFrame frame;

            public Session(int goIntent)
            {
                SimulatedAir.Clear();
                // The interface binds to the dispatcher of the thread that creates it.
                Dispatcher.CurrentDispatcher.VerifyAccess();
                Wlan = TestAdapters.Manager.adapters.First().wlanInterface;
                Thread owner = Thread.CurrentThread;
                // Checks that each event comes from Wlan on the creating thread, stores it, and
                // ends any running pump so Next looks again.
                Wlan.ProcessEvent += (s, e) =>
                {
                    Assert.Same(Wlan, s);
                    Assert.Same(owner, Thread.CurrentThread);
                    events.Add(e);
                    if (frame != null)
                        frame.Continue = false;
                };
                DCP2PConfig cfg = new DCP2PConfig();
                cfg.devName = "Test PC";
                cfg.go_intent = goIntent;
                // The go intent decides the role: with 11 the tests expect the local side to own
                // the group, with 0 to join as client.
                P2P = Wlan.EnableP2PMode(true, cfg);
            }

            /// <summary>
            /// The next event of this type, pumping the dispatcher for up to 2 s.
            /// </summary>
            public DCEventArgs Next(DCEventType type)
            {
                // One 2 s deadline covers the whole wait, not each pump.
                DateTime deadline = DateTime.UtcNow.AddSeconds(2);
                while (true)
                {
                    DCEventArgs e = events.FirstOrDefault(x => x.type == type);
                    if (e != null)
                    {
                        // Drops the found event and every earlier one of any type; later events
                        // stay for the next call.
                        events.RemoveRange(0, events.IndexOf(e) + 1);
                        return e;
                    }
                    TimeSpan left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        throw new TimeoutException(type.ToString());
                    // The timer fires on a pool thread, so it posts the stop to this thread's
                    // dispatcher. f ties the stop to this frame, so a late tick cannot end a later
                    // one.
                    frame = new DispatcherFrame();
                    DispatcherFrame f = frame;
                    Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                    // An infinite period makes the timer fire once, after the time left; a tick
                    // that lands after the pump only stops a frame already ended.
                    using (new Timer(_ => dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => f.Continue = false)), null, left, Timeout.InfiniteTimeSpan))
                    {
                        Dispatcher.PushFrame(f);
                    }
                    // Cleared so an event arriving between pumps does not touch a finished frame.
                    frame = null;
                }
            }

            public DCP2PDevice Discover(SimulatedDevice peer)
            {
                P2P.StartDiscovery(10);
                // SimulatedDevice addresses are colon-separated and may be lower case; they are
                // turned into the upper-case dash form given to PhysicalAddress.Parse throughout
                // these tests.
                PhysicalAddress addr = PhysicalAddress.Parse(peer.Address.ToUpper().Replace(':', '-'));
                while (true)
                {
                    // Discovered events for other peers are skipped; if the wanted one never
                    // comes, Next times out.
                    DCP2PDevice d = (DCP2PDevice)Next(DCEventType.DCE_P2P_DEVICE_DISCOVERED).eventObj;
                    if (d.Address.Equals(addr))
                    {
                        P2P.StopDiscovery();
                        return d;
                    }
                }
            }

            /// <summary>
            /// Connects by push button and waits until the peer is in the group.
            /// </summary>
            public P2PProfile Group(DCP2PDevice device)
            {
                P2P.Connect(new DCP2PConnectArgs(device));
                P2PProfile profile = (P2PProfile)Next(DCEventType.DCE_P2P_GROUP_STARTED).eventObj;
                // As owner, the peer counts as in the group only once its station is authorized;
                // as client, group start is enough.
                if (profile.goMode)
                    Next(DCEventType.DCE_HOST_STATION_MAC_AUTHORIZED);
                return profile;
            }
        }

        /// <summary>
        /// A thread per test gives each session its own dispatcher for the owner-thread check.
        /// Failures are captured and rethrown after Join through ExceptionDispatchInfo, keeping the
        /// original stack.
        /// </summary>
        private static void Run(int goIntent, Action<Session> body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                Session session = null;
                try
                {
                    session = new Session(goIntent);
                    body(session);
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    // session is null only if the Session constructor threw; the dispatcher is
                    // shut down in every case.
                    if (session != null)
                        session.Wlan.Dispose();
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                }
            });
            thread.Start();
            thread.Join();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        [Fact]
        public void EachHostProfileHasItsOwnPassphrase()
        {
            var first = new DCHostProfile();
            var second = new DCHostProfile();

            // Two new profiles must not share a passphrase, and the XML profile carries the
            // passphrase as its key material.
            Assert.NotEqual(first.wpapsk, second.wpapsk);
            Assert.Contains("<keyMaterial>" + first.wpapsk + "</keyMaterial>", first.hostXmlProfile);
        }

        [Fact]
        public void HostProfileCopiesNameAndSsidOfAClientProfile()
        {
            // Copies name and SSID from the client profile and marks the result as a host profile.
            var host = new DCHostProfile(new DCProfile { profileName = "Office", ssid = "OfficeNet" });

            Assert.Equal("Office", host.profileName);
            Assert.Equal("OfficeNet", host.ssid);
            Assert.True(host.hostMode);
        }

        [Fact]
        public void EnablingP2PConfiguresAndStartsTheSupplicant()
        {
            // Checks what EnableP2PMode gave the supplicant: device name and go intent from
            // DCP2PConfig, plus a fixed device type, SSID postfix and operating class.
            Run(11, s =>
            {
                Assert.NotNull(s.P2P);
                Assert.True(SimulatedAir.Local.Started);
                Assert.Equal("Test PC", SimulatedAir.Local.Name);
                Assert.Equal("1-0050F204-5", SimulatedAir.Local.DeviceType);
                Assert.Equal("-DC3x", SimulatedAir.Local.SsidPostfix);
                Assert.Equal(11, SimulatedAir.Local.GoIntent);
                Assert.Equal(81, SimulatedAir.Local.OperClass);
            });
        }

        [Fact]
        public void DiscoveryReportsAPlacedPeerWithItsNameTypeAndDisplayInfo()
        {
            Run(11, s =>
            {
                // The peer carries SinkIE, so its parsed WFD info reports a primary sink on port
                // 7236. GetPeerInfo must return the very object the discovery event carried.
                SimulatedDevice tv = SimulatedAir.Place("02:11:00:00:00:01", "Living Room TV", "7-0050F204-1", 0x0188, SinkIE);
                DCP2PDevice d = s.Discover(tv);
                Assert.Equal("Living Room TV", d.Description);
                Assert.Equal(DCDeviceType.DC_Display, d.Category);
                Assert.True(d.configMethodSupportPBC);
                Assert.Equal(DCDisplayType.PrimarySink, d.DCWFDInfo.DCWFDDeviceInfoSub.type);
                Assert.Equal(7236, d.DCWFDInfo.DCWFDDeviceInfoSub.tcpPortNumber);
                Assert.Same(d, s.P2P.GetPeerInfo(d.Address));
            });
        }

        [Fact]
        public void PushButtonGroupHasThePeerAsNeighborUntilRemoved()
        {
            Run(11, s =>
            {
                // With intent 11 the local side owns the group and the SSID starts with DIRECT-.
                // The host interface exposes that profile and one neighbor built from the peer's
                // discovery data.
                DCP2PDevice d = s.Discover(SimulatedAir.Place("02:11:00:00:00:02", "Phone", "10-0050F204-5"));
                P2PProfile profile = s.Group(d);
                Assert.True(profile.goMode);
                Assert.StartsWith("DIRECT-", profile.ssid);
                DCHostVInterface host = s.Wlan.hostInterface;
                Assert.Equal(DCMode.P2PGroupOwner, host.p2pMode);
                Assert.Same(profile, host.p2pProfile);
                var neighbors = host.neighbors;
                DCDevice member = neighbors.Single();
                Assert.Equal(d.Address, member.Address);
                Assert.Equal("Phone", member.name);
                Assert.Equal(DCDeviceType.DC_Phone, member.type);
                // Subscribed after the group formed, so only changes caused by the removal are
                // counted.
                var changes = new List<NotifyCollectionChangedAction>();
                ((INotifyCollectionChanged)neighbors).CollectionChanged += (o, e) => changes.Add(e.Action);

                // Removing the group sets hostInterface back to null and empties the neighbors
                // list held here, raising change notifications.
                host.DisconnectNetwork();
                s.Next(DCEventType.DCE_P2P_GROUP_REMOVED);
                Assert.Null(s.Wlan.hostInterface);
                Assert.Empty(neighbors);
                Assert.NotEmpty(changes);
            });
        }

        [Fact]
        public void PinConnectAsClientPutsTheGroupOwnerInNeighbors()
        {
            // Intent 0 makes the local side a client; Connect returns the PIN it used, and the
            // group owner becomes the single neighbor.
            Run(0, s =>
            {
                DCP2PDevice d = s.Discover(SimulatedAir.Place("02:11:00:00:00:03", "Printer", "3-0050F204-1", 0x0008));
                Assert.Equal("12345670", s.P2P.Connect(new DCP2PConnectArgs(d, "12345670")));
                P2PProfile profile = (P2PProfile)s.Next(DCEventType.DCE_P2P_GROUP_STARTED).eventObj;
                Assert.False(profile.goMode);
                Assert.Equal(DCMode.P2PGroupClient, s.Wlan.hostInterface.p2pMode);
                Assert.Equal(d.Address, s.Wlan.hostInterface.neighbors.Single().Address);
            });
        }

        [Fact]
        public void WrongPinAndAbsentPeerFailTheConnect()
        {
            Run(11, s =>
            {
                SimulatedDevice peer = SimulatedAir.Place("02:11:00:00:00:04", "Camera", "4-0050F204-1", 0x0008);
                DCP2PDevice d = s.Discover(peer);
                // A PIN unlike the peer's fails in WPS. Once the peer is removed from the air, the
                // push-button connect fails in GO negotiation and no host interface is left.
                s.P2P.Connect(new DCP2PConnectArgs(d, "11111116"));
                Assert.Equal(DCP2PVInterface.P2PConnectionResult.P2P_WPS_CONNECT_FAILED, s.Next(DCEventType.DCE_P2P_CONNECT_FAILED).eventObj);

                SimulatedAir.Remove(peer.Address);
                s.P2P.Connect(new DCP2PConnectArgs(d));
                Assert.Equal(DCP2PVInterface.P2PConnectionResult.P2P_GO_NEGOTIATION_FAILED, s.Next(DCEventType.DCE_P2P_CONNECT_FAILED).eventObj);
                Assert.Null(s.Wlan.hostInterface);
            });
        }

        [Fact]
        public void IncomingRequestsCarryTheirPasswordType()
        {
            Run(11, s =>
            {
                SimulatedDevice peer = SimulatedAir.Place("02:11:00:00:00:05", "Tablet");
                // The peer displays its PIN, so the request comes in with the registrar password
                // type, and GetPeerInfo already knows the peer's name.
                SimulatedAir.RequestConnect(peer.Address, tag_p2p_wps_method.DC_WPS_PIN_DISPLAY);
                var request = (DCP2PConnectionRequest)s.Next(DCEventType.DCE_P2P_CONNECTION_REQUEST).eventObj;
                Assert.Equal(PhysicalAddress.Parse("02-11-00-00-00-05"), request.deviceAddr);
                Assert.Equal(DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_REGISTRAR, request.connMethod);
                Assert.Equal("Tablet", s.P2P.GetPeerInfo(request.deviceAddr).Description);

                // We enter the PIN the peer shows; once we own the group, another peer's provision
                // request asks to join it.
                s.P2P.Connect(new DCP2PConnectArgs(s.P2P.GetPeerInfo(request.deviceAddr), peer.Pin));
                Assert.True(((P2PProfile)s.Next(DCEventType.DCE_P2P_GROUP_STARTED).eventObj).goMode);
                s.Next(DCEventType.DCE_HOST_STATION_MAC_AUTHORIZED);
                SimulatedDevice other = SimulatedAir.Place("02:11:00:00:00:06", "Laptop");
                // A provision request while we own the group arrives as an invitation carrying
                // PBC. Push-button mode on the host then admits the peer, giving two neighbors.
                SimulatedAir.RequestProvision(other.Address, tag_p2p_wps_method.DC_WPS_PBC);
                request = (DCP2PConnectionRequest)s.Next(DCEventType.DCE_P2P_INVITATION_RECEIVED).eventObj;
                Assert.Equal(DCP2PDevicePasswordType.P2P_DEVICE_PASSWORDTYPE_PBC, request.connMethod);
                s.Wlan.hostInterface.StartWPSPushButtonMode();
                s.Next(DCEventType.DCE_HOST_STATION_MAC_AUTHORIZED);
                Assert.Equal(2, s.Wlan.hostInterface.neighbors.Count);
            });
        }

        [Fact]
        public void SavedGroupIsReconnectableUntilRemoved()
        {
            Run(11, s =>
            {
                DCP2PDevice d = s.Discover(SimulatedAir.Place("02:11:00:00:00:07", "Speaker", "11-0050F204-1"));
                // IsReconnectable returns the saved SSID, or an empty string when none is saved.
                Assert.Equal("", s.P2P.IsReconnectable(d));
                P2PProfile profile = s.Group(d);
                Assert.True(s.Wlan.hostInterface.SaveDeviceNetworkInfo(s.Wlan.hostInterface.neighbors.Single()));
                Assert.Equal(profile.ssid, s.P2P.IsReconnectable(d));

                s.Wlan.hostInterface.DisconnectNetwork();
                s.Next(DCEventType.DCE_P2P_GROUP_REMOVED);
                // Reconnect returns the saved profile at once, and the group then starts again
                // with the same SSID. After RemoveReconnectable the returned profile's SSID is
                // empty.
                Assert.Equal(profile.ssid, s.P2P.Reconnect(d).ssid);
                Assert.Equal(profile.ssid, ((P2PProfile)s.Next(DCEventType.DCE_P2P_GROUP_STARTED).eventObj).ssid);

                Assert.True(s.P2P.RemoveReconnectable(d));
                Assert.Equal("", s.P2P.IsReconnectable(d));
                Assert.Equal("", s.P2P.Reconnect(d).ssid);
            });
        }

        [Fact]
        public void DisplayConnectToAnAbsentSinkReportsReconnectFailed()
        {
            // The successful display connect is DisplaySessionTests' setup.
            Run(11, s =>
            {
                // The sink is discovered, then removed before the connect, so the display connect
                // ends in DCE_P2P_RECONNNECT_FAILED.
                DCWFDInterface wfd = s.Wlan.EnableDisplay(true);
                DCP2PDevice sink = s.Discover(SimulatedAir.Place("02:11:00:00:00:09", "Projector", "7-0050F204-1", 0x0188, SinkIE));
                SimulatedAir.Remove(sink.Address.ToString());
                wfd.ConnectDisplay(sink);
                s.Next(DCEventType.DCE_P2P_RECONNNECT_FAILED);
            });
        }

        [Fact]
        public void PairedSinkIsListedAndConnectedWithoutAScan()
        {
            Run(11, s =>
            {
                // The PnP record below goes on the static SimulatedNetwork, so it is reset first.
                SimulatedNetwork.Reset();
                DCWFDInterface wfd = s.Wlan.EnableDisplay(true);
                SimulatedAir.Place("02:11:00:00:00:0b", "Hall TV", "7-0050F204-1", 0x0188, SinkIE);
                string id = "SWD\\WIFIDIRECT\\02:11:00:00:00:0b";
                SimulatedNetwork.Add(new FunctionInstance("Provider\\Microsoft.Base.PnP", id)
                    .Set(PKEY.Device_InstanceId, id)
                    .Set(PKEY.ItemNameDisplay, "Hall TV"));

                // The paired sink is listed from the PnP record alone, as a DCDisplayDevice with
                // its display name, and ConnectDisplay takes it without StartDiscovery.
                DCRawDevice listed = wfd.GetDisplayDevices().Single();
                Assert.IsAssignableFrom<DCDisplayDevice>(listed);
                Assert.Equal("Hall TV", listed.Description);
                Assert.True(wfd.ConnectDisplay(listed));
                s.Next(DCEventType.DCE_P2P_RECONNNECT_SUCCESS);
                // The neighbor is again a display device, and its Address and macAddress agree.
                DCDevice member = s.Wlan.hostInterface.neighbors.Single();
                Assert.IsAssignableFrom<DCDisplayDevice>(member);
                Assert.Equal(listed.Address, member.Address);
                Assert.Equal(member.Address, member.macAddress);
            });
        }

        [Fact]
        public void CancellingADisplayConnectStillSearchingReportsReconnectFailed()
        {
            Run(11, s =>
            {
                DCWFDInterface wfd = s.Wlan.EnableDisplay(true);
                // A proximity connect to a sink not on the air still starts and returns true;
                // cancelling while it searches raises DCE_P2P_RECONNNECT_FAILED.
                Assert.True(wfd.ConnectProximityDisplay("Absent TV", PhysicalAddress.Parse("02-11-00-00-00-0C")));
                wfd.CancelConnectDisplay();
                s.Next(DCEventType.DCE_P2P_RECONNNECT_FAILED);
            });
        }

        [Fact]
        public void PlugAndPlayWiFiDirectDisplayBecomesPnpDeviceAdded()
        {
            Run(11, s =>
            {
                SimulatedNetwork.Reset();
                s.Wlan.EnableDisplay(true);
                // A PnP Wi-Fi Direct record that is not connected, added after EnableDisplay, must
                // arrive as DCE_PNP_DEVICE_ADDED. Its payload is both a DCDevice with the display
                // name and a DCRawDevice whose address matches the MAC in the instance id.
                string id = "SWD\\WIFIDIRECT\\02:11:00:00:00:0a";
                SimulatedNetwork.Add(new FunctionInstance("Provider\\Microsoft.Base.PnP", id)
                    .Set(PKEY.Device_InstanceId, id)
                    .Set(PKEY.ItemNameDisplay, "Meeting Room TV")
                    .Set(PKEY.WiFiDirect_IsConnected, false));

                object payload = s.Next(DCEventType.DCE_PNP_DEVICE_ADDED).eventObj;
                Assert.Equal("Meeting Room TV", ((DCDevice)payload).name);
                Assert.Equal(PhysicalAddress.Parse("02-11-00-00-00-0A"), ((DCRawDevice)payload).Address);
            });
        }
    }
}
