/*
 * Tests that drive Wi-Fi Display sessions end to end over the simulated air, supplicant and
 * display server, with every step running on one dispatcher thread. UiThread.Run starts a new
 * thread, runs the test body there and rethrows any failure on the xUnit thread; UiThread.WaitFor
 * pumps that thread's dispatcher until an asynchronous result shows up. WithDisplay resets the
 * air, places a sink, enables P2P and display, and connects the sink unless told not to. It then
 * runs the body and, in a finally block, stops the session, turns display off, disposes the
 * interface and shuts the dispatcher down. The instance fields record display events, WLAN event
 * types, state changes and changed property names; xUnit builds a new test class instance for each
 * test, so these lists start empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Threading;
using DCWpaSupplicantLib;
using DirectDisplayServerLib;
using Pritebex.DCWiFiDisplay;
using Pritebex.DCWlan;
using Xunit;

namespace DirectConnect.Tests
{
    /// <summary>
    /// A thread with a Dispatcher, as the application's UI thread: the display server created on
    /// it marshals its events and runs its timeout there while the test pumps it.
    /// </summary>
    internal static class UiThread
    {
        public static void Run(Action body)
        {
            // The body's exception is kept here, because an exception left unhandled on a worker
            // thread would end the process instead of failing the test.
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    // CurrentDispatcher creates a Dispatcher for this new thread, so objects
                    // created in the body bind to it and their events are marshalled back here.
                    Dispatcher.CurrentDispatcher.VerifyAccess();
                    body();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            thread.Start();
            // Join blocks the test thread until the body and every finally block inside it have
            // finished, so the failure field is set before it is read.
            thread.Join();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>Pumps the dispatcher until the condition holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 1000)
        {
            // A nested frame pumps the dispatcher, so queued events and timers still run while the
            // test waits.
            var frame = new DispatcherFrame();
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(milliseconds);
            // The timer polls every 5 ms at Background priority, so higher-priority work queued by
            // the code under test runs before each check. The frame ends when the condition holds
            // or the deadline has passed.
            var timer = new DispatcherTimer(TimeSpan.FromMilliseconds(5), DispatcherPriority.Background,
                (s, e) => { if (condition() || DateTime.UtcNow > deadline) frame.Continue = false; }, Dispatcher.CurrentDispatcher);
            timer.Start();
            // If the condition already holds, no frame is pushed. The final re-check returns false
            // on a timeout: with the default 1000 ms and a condition that never holds, the frame
            // exits about 1005 ms later and false is returned.
            if (!condition())
                Dispatcher.PushFrame(frame);
            timer.Stop();
            return condition();
        }
    }

    /// <summary>
    /// Display sessions of a Wi-Fi Display sink connected as the program connects one: the
    /// adapters manager's adapter, EnableP2PMode, EnableDisplay, ConnectDisplay; the sink is then
    /// a display device among the group's neighbours. Over the supplicant and DirectDisplayServer
    /// stand-ins, which are one per process, hence the shared collection.
    /// </summary>
    [Collection("SimulatedNetwork")]
    public class DisplaySessionTests
    {
        // Device info subelement: primary sink, session available, RTSP port 7236, 300 Mbps.
        private static readonly byte[] SinkIE = { 0, 0, 6, 0x00, 0x11, 0x1C, 0x44, 0x01, 0x2C };
        /// <summary>
        /// Every display event, in order; tests clear it before waiting for a second event of a
        /// type already raised.
        /// </summary>
        private readonly List<DDEventArgs> events = new List<DDEventArgs>();
        private readonly List<DCEventType> wlanEvents = new List<DCEventType>();
        /// <summary>
        /// The device's CurrentState is captured whenever it reports that property changed, so
        /// changes.Last() is the last state that was notified.
        /// </summary>
        private readonly List<DDState> changes = new List<DDState>();
        /// <summary>
        /// The name of every property the connected device reports as changed, such as ipAddress.
        /// </summary>
        private readonly List<string> properties = new List<string>();
        private DCWlanVInterface wlan;
        private DCWFDInterface wfd;
        private DCDisplayDevice device;

        private static DCDisplayConfig Config()
        {
            // The capture rectangle that every session in these tests is opened with.
            return new DCDisplayConfig { DisplayCaptureRect = new DCDisplayCapRect(0, 1920, 0, 1080) };
        }

        /// <summary>Enables display on the adapter, as DCResetAdapterEvent does.</summary>
        private void EnableDisplay()
        {
            wlan = TestAdapters.Manager.adapters.First().wlanInterface;
            // The handler is attached before P2P mode is enabled, so WLAN events raised while
            // enabling are recorded too.
            wlan.ProcessEvent += (s, e) => wlanEvents.Add(e.type);
            // A group owner intent of 15 is the highest Wi-Fi P2P value, so the PC becomes group
            // owner; channel 6 is the 2.4 GHz channel the band test expects after a reset.
            wlan.EnableP2PMode(true, new DCP2PConfig { devName = "Test PC", go_intent = 15, op_channel = 6 });
            wfd = wlan.EnableDisplay(true);
            DCDisplayConfig.RegisterDisplayEventHandler(e => events.Add(e));
        }

        /// <summary>Connects the sink placed at this address and returns its display device.</summary>
        private DCDisplayDevice Connect(string address)
        {
            // Turns "02:44:00:00:00:07" into "02-44-00-00-00-07", the dash-separated upper-case
            // form that PhysicalAddress.Parse accepts.
            PhysicalAddress mac = PhysicalAddress.Parse(address.Replace(':', '-').ToUpper());
            wlan.p2pInterface.StartDiscovery(10);
            DCRawDevice sink = null;
            // The lambda assigns sink as a side effect, so once the wait succeeds sink holds the
            // discovered display with this MAC.
            Assert.True(UiThread.WaitFor(() => (sink = wfd.GetDisplayDevices().FirstOrDefault(d => d.Address.Equals(mac))) != null));
            wlan.p2pInterface.StopDiscovery();
            // Cleared so that the reconnect success awaited next comes from this connection, not
            // from earlier activity.
            wlanEvents.Clear();
            Assert.True(wfd.ConnectDisplay(sink));
            Assert.True(UiThread.WaitFor(() => wlanEvents.Contains(DCEventType.DCE_P2P_RECONNNECT_SUCCESS)));
            // Single throws unless exactly one display device among the group's neighbours has
            // this address, so the connected sink must appear once.
            return wlan.hostInterface.neighbors.OfType<DCDisplayDevice>().Single(d => d.Address.Equals(mac));
        }

        /// <summary>
        /// Runs a test on a UI thread with display enabled and, unless told not to, a connected
        /// sink; display is turned off after.
        /// </summary>
        private void WithDisplay(Action body, bool connect = true)
        {
            UiThread.Run(() =>
            {
                // The air is shared by the whole process, so clearing it removes devices placed by
                // earlier tests.
                SimulatedAir.Clear();
                SimulatedAir.Place("02:44:00:00:00:07", "Living room TV", wfdSubelems: SinkIE);
                try
                {
                    EnableDisplay();
                    if (connect)
                        device = Connect("02:44:00:00:00:07");
                    // device stays null when connect is false, so the handler and the StopSession
                    // call in finally are skipped.
                    if (device != null)
                        device.PropertyChanged += (s, e) =>
                    {
                        properties.Add(e.PropertyName);
                        if (e.PropertyName == "CurrentState")
                            changes.Add(device.CurrentState);
                    };
                    body();
                }
                finally
                {
                    // The finally block runs even when an assertion fails, so the one-per-process
                    // display server and supplicant are released for the next test.
                    if (device != null)
                        device.StopSession();
                    if (wlan != null)
                    {
                        wlan.EnableDisplay(false);
                        wlan.Dispose();
                    }
                    // Shutting down the dispatcher lets this thread end after its body.
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                }
            });
        }

        private DCDisplayDevice NewSink(string address)
        {
            SimulatedAir.Place(address, "Second TV", wfdSubelems: SinkIE);
            // The second sink joins the same group through the normal discovery and connect path.
            return Connect(address);
        }

        private bool Raised(DDEventType type)
        {
            // The events list is not cleared here, so an event of this type raised earlier makes
            // the wait succeed at once.
            return UiThread.WaitFor(() => events.Any(e => e.Type == type));
        }

        private void StartSession()
        {
            // StartSession reports success synchronously; the open itself completes later through
            // Open_Complete.
            Assert.Equal(DDStatus.DD_Success, device.StartSession(Config()));
            Assert.True(Raised(DDEventType.DD_Event_Open_Complete));
        }

        [Fact]
        public void ConnectedSinkStartsASession()
        {
            WithDisplay(() =>
            {
                Assert.Equal(DDStatus.DD_Success, device.StartSession(Config()));
                Assert.True(Raised(DDEventType.DD_Event_Open_Complete));

                Assert.Equal(DDState.SessionStarted, device.CurrentState);
                // Data 0 on Open_Complete means the open succeeded; the failed-open test expects
                // E_FAIL, 0x80004005, there instead.
                Assert.Equal(0u, (uint)events.First(e => e.Type == DDEventType.DD_Event_Open_Complete).Data);
                Assert.Equal(DDState.SessionStarted, changes.Last());
                // The server's setup notification gives the device its address.
                Assert.True(UiThread.WaitFor(() => properties.Contains("ipAddress")));
            });
        }

        [Fact]
        public void StreamStartsAndStops()
        {
            WithDisplay(() =>
            {
                StartSession();
                Assert.Equal(DDStatus.DD_Success, device.StartStream());
                Assert.True(Raised(DDEventType.DD_Event_Play_Complete));
                Assert.Equal(DDState.StreamStarted, device.CurrentState);

                Assert.Equal(DDStatus.DD_Success, device.StopStream());
                Assert.True(Raised(DDEventType.DD_Event_Stop_Complete));
                Assert.Equal(DDState.SessionStarted, device.CurrentState);
            });
        }

        [Fact]
        public void StopSessionReturnsToNotInited()
        {
            WithDisplay(() =>
            {
                StartSession();
                Assert.Equal(DDStatus.DD_Success, device.StopSession());
                Assert.True(Raised(DDEventType.DD_Event_Close_Complete));

                Assert.Equal(DDState.NotInited, device.CurrentState);
                Assert.Equal(DDState.NotInited, changes.Last());
                // The server is free again: the same sink opens a new session.
                events.Clear();
                StartSession();
                Assert.Equal(DDState.SessionStarted, device.CurrentState);
            });
        }

        [Fact]
        public void SecondDeviceIsRefusedWhileASessionRuns()
        {
            WithDisplay(() =>
            {
                StartSession();
                var other = NewSink("02:44:00:00:00:08");

                // While the first device holds a session, every session, stream and
                // capture-rectangle call on the second device returns DD_ConnectWithOtherDevice
                // and leaves both states as they were.
                Assert.Equal(DDStatus.DD_ConnectWithOtherDevice, other.StartSession(Config()));
                Assert.Equal(DDStatus.DD_ConnectWithOtherDevice, other.StartStream());
                Assert.Equal(DDStatus.DD_ConnectWithOtherDevice, other.SetCaptureRect(new DCDisplayCapRect(0, 800, 0, 600)));
                Assert.Equal(DDState.NotInited, other.CurrentState);
                Assert.Equal(DDState.SessionStarted, device.CurrentState);
            });
        }

        [Fact]
        public void UnansweredPlayTimesOutToTheEarlierState()
        {
            WithDisplay(() =>
            {
                StartSession();
                // From here the simulated server at this address receives requests but sends no
                // answers.
                DirectDisplaySourceClass.PeerStopsAnswering(device.ipAddress.ToString());

                Assert.Equal(DDStatus.DD_Success, device.StartStream());
                // The play request leaves the device in CommandPending until an answer or the
                // device's own timeout.
                Assert.Equal(DDState.CommandPending, device.CurrentState);
                // 1900 ms bounds how long the test allows the device's timeout to take; the
                // timeout returns the device to the state it had before the command, with a
                // DD_Event_Unknown event carrying 0.
                Assert.True(UiThread.WaitFor(() => device.CurrentState != DDState.CommandPending, 1900));

                Assert.Equal(DDState.SessionStarted, device.CurrentState);
                DDEventArgs timeout = events.Last();
                Assert.Equal(DDEventType.DD_Event_Unknown, timeout.Type);
                Assert.Equal(0u, (uint)timeout.Data);
                Assert.DoesNotContain(events, e => e.Type == DDEventType.DD_Event_Play_Complete);
            });
        }

        [Fact]
        public void PeerEndingTheSessionRaisesClosing()
        {
            WithDisplay(() =>
            {
                StartSession();
                // The server ends the session from the sink's side, without the application
                // asking.
                DirectDisplaySourceClass.PeerEndsSession(device.ipAddress.ToString());

                Assert.True(Raised(DDEventType.DD_Event_Closing));
                // Both values are pinned: CurrentState reads StreamStopping, while the last
                // notified state is SessionClosing.
                Assert.Equal(DDState.StreamStopping, device.CurrentState);
                Assert.Equal(DDState.SessionClosing, changes.Last());
                // The application then stops the ended session.
                Assert.Equal(DDStatus.DD_Success, device.StopSession());
                Assert.True(Raised(DDEventType.DD_Event_Close_Complete));
                Assert.Equal(DDState.NotInited, device.CurrentState);
            });
        }

        [Fact]
        public void FailedOpenLeavesTheDeviceNoLongerPending()
        {
            WithDisplay(() =>
            {
                StartSession();
                DirectDisplaySourceClass.PeerEndsSession(device.ipAddress.ToString());
                Assert.True(Raised(DDEventType.DD_Event_Closing));
                // Cleared so that First below finds the new open's Open_Complete, not the first
                // one.
                events.Clear();

                // The server still holds the ended session, so it refuses a new one.
                Assert.Equal(DDStatus.DD_Success, device.StartSession(Config()));
                Assert.True(Raised(DDEventType.DD_Event_Open_Complete));
                // The call itself succeeds, but the completion carries E_FAIL and the device falls
                // back to NotInited instead of staying pending.
                Assert.Equal(0x80004005u, (uint)events.First(e => e.Type == DDEventType.DD_Event_Open_Complete).Data);
                Assert.Equal(DDState.NotInited, device.CurrentState);
            });
        }
    
        [Fact]
        public void DeviceOutlivingItsInterfaceIsNotInitedAndStopsWithoutAServer()
        {
            WithDisplay(() =>
            {
                StartSession();
                // Disposing the interface while a session is open leaves the device without a
                // server, so StopSession returns DD_ServerNotFound.
                wlan.Dispose();
                Assert.Equal(DDState.NotInited, device.CurrentState);
                Assert.Equal(DDStatus.DD_ServerNotFound, device.StopSession());
            });
        }

        [Fact]
        public void DeviceInfoSetThroughDisplayIEsReachesTheSupplicant()
        {
            WithDisplay(() =>
            {
                // Changes the live device-info subelement that UpdateDisplayIEs sends to the
                // supplicant.
                DCWFDDeviceInfo info = wfd.displayIEs.DCWFDDeviceInfoSub;
                info.type = DCDisplayType.Source;
                info.sessionAvailable = true;
                info.supportHDCP = true;
                info.tcpPortNumber = 7236;
                info.maxAverageThroughput = 50;

                Assert.True(wfd.UpdateDisplayIEs());
                // After ID 0 and length 6 come the big-endian fields: a bitmap built from type,
                // session availability and HDCP support, then port 7236 as 0x1C44 and throughput
                // 50 as 0x0032.
                byte[] expected = { 0, 0, 6, 0x01, 0x10, 0x1C, 0x44, 0x00, 0x32 };
                // The ?? fallback keeps the comparison from throwing before the supplicant has
                // received any subelements.
                Assert.True(UiThread.WaitFor(() => expected.SequenceEqual(SimulatedAir.Local.WfdSubelems ?? new byte[0])));
            }, false);
        }
    
        [Fact]
        public void ProximityConnectFindsTheSinkByNameWhenTheMacIsUnknown()
        {
            WithDisplay(() =>
            {
                wlan.p2pInterface.StartDiscovery(10);
                Assert.True(UiThread.WaitFor(() => wlan.p2pInterface.GetPeers().Count > 0));
                wlanEvents.Clear();

                // This MAC matches no placed device, so only the friendly name can find the sink:
                // a name no device was placed with gives false, and the placed one connects.
                Assert.False(wfd.ConnectProximityDisplay("Kitchen TV", PhysicalAddress.Parse("00-00-00-00-00-00")));
                Assert.True(wfd.ConnectProximityDisplay("Living room TV", PhysicalAddress.Parse("00-00-00-00-00-00")));
                Assert.True(UiThread.WaitFor(() => wlanEvents.Contains(DCEventType.DCE_P2P_RECONNNECT_SUCCESS)));
                Assert.Single(wlan.hostInterface.neighbors.OfType<DCDisplayDevice>());
            }, false);
        }

        [Fact]
        public void FiveGHzBandPutsTheGroupOwnerOnChannel149AndResetReturnsTo24GHz()
        {
            WithDisplay(() =>
            {
                // The simulated adapter lists 5 GHz PHY types, so 5G mode is reported as
                // supported.
                Assert.True(wfd.IsSupport5GMode());
                Assert.True(wfd.SetWFDGOBand(WFD_DISPLAY_OPERBAND.WFD_5G));
                Assert.Equal(149, SimulatedAir.Local.OperChannel);

                wfd.ResetWfdBand();
                // The reset returns to channel 6, the op_channel given in EnableP2PMode.
                Assert.Equal(6, SimulatedAir.Local.OperChannel);
            }, false);
        }
    }
}
