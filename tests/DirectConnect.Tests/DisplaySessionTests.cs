using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Threading;
using DirectDisplayServerLib;
using Pritebex.DCWiFiDisplay;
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
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    Dispatcher.CurrentDispatcher.VerifyAccess();
                    body();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            thread.Start();
            thread.Join();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>Pumps the dispatcher until the condition holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 1000)
        {
            var frame = new DispatcherFrame();
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(milliseconds);
            var timer = new DispatcherTimer(TimeSpan.FromMilliseconds(5), DispatcherPriority.Background,
                (s, e) => { if (condition() || DateTime.UtcNow > deadline) frame.Continue = false; }, Dispatcher.CurrentDispatcher);
            timer.Start();
            if (!condition())
                Dispatcher.PushFrame(frame);
            timer.Stop();
            return condition();
        }
    }

    /// <summary>
    /// Display sessions of a connected Wi-Fi Display sink, against the DirectDisplayServer stand-in.
    /// </summary>
    [Collection("DisplayServer")]
    public class DisplaySessionTests
    {
        private static int lastHost = 10;
        private readonly List<DDEventArgs> events = new List<DDEventArgs>();
        private readonly List<DDState> changes = new List<DDState>();
        private DCDisplayDeviceImpl device;

        private static DCDisplayConfig Config()
        {
            return new DCDisplayConfig { DisplayCaptureRect = new DCDisplayCapRect(0, 1920, 0, 1080) };
        }

        private static DCDisplayDeviceImpl NewSink()
        {
            int host = Interlocked.Increment(ref lastHost);
            var sink = new DCDisplayDeviceImpl(new PhysicalAddress(new byte[] { 2, 0, 0, 0, 0, (byte)host }));
            sink.ipAddress = IPAddress.Parse("192.168.173." + host);
            return sink;
        }

        /// <summary>Runs a test on the UI thread with display enabled and a connected sink.</summary>
        private void WithDisplay(Action body)
        {
            UiThread.Run(() =>
            {
                DDSourceVInterface.CreateDisplayServer(null);
                DDEventHandler handler = e => events.Add(e);
                DCDisplayConfig.RegisterDisplayEventHandler(handler);
                device = NewSink();
                device.PropertyChanged += (s, e) => { if (e.PropertyName == "CurrentState") changes.Add(device.CurrentState); };
                try
                {
                    body();
                }
                finally
                {
                    device.StopSession();
                    DDSourceVInterface.ReleaseDisplayServer();
                }
            });
        }

        private bool Raised(DDEventType type)
        {
            return UiThread.WaitFor(() => events.Any(e => e.Type == type));
        }

        private void StartSession()
        {
            Assert.Equal(DDStatus.DD_Success, device.StartSession(Config()));
            Assert.True(Raised(DDEventType.DD_Event_Open_Complete));
        }

        [Fact]
        public void ConnectedSinkStartsASession()
        {
            WithDisplay(() =>
            {
                Assert.Equal(DDStatus.DD_Success, device.StartSession(Config()));
                Assert.Equal(DDState.CommandPending, device.CurrentState);
                Assert.True(Raised(DDEventType.DD_Event_Open_Complete));

                Assert.Equal(DDState.SessionStarted, device.CurrentState);
                Assert.Equal(0u, (uint)events.First(e => e.Type == DDEventType.DD_Event_Open_Complete).Data);
                Assert.Equal(new[] { DDState.CommandPending, DDState.SessionStarted }, changes.ToArray());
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
                var other = NewSink();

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
                DirectDisplaySourceClass.PeerStopsAnswering(device.ipAddress.ToString());

                Assert.Equal(DDStatus.DD_Success, device.StartStream());
                Assert.Equal(DDState.CommandPending, device.CurrentState);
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
                DirectDisplaySourceClass.PeerEndsSession(device.ipAddress.ToString());

                Assert.True(Raised(DDEventType.DD_Event_Closing));
                Assert.Equal(DDState.StreamStopping, device.CurrentState);
                Assert.Equal(DDState.SessionClosing, changes.Last());
                // The application then stops the ended session.
                Assert.Equal(DDStatus.DD_Success, device.StopSession());
                Assert.True(Raised(DDEventType.DD_Event_Close_Complete));
                Assert.Equal(DDState.NotInited, device.CurrentState);
            });
        }
    }
}
