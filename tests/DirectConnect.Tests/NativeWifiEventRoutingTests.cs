/*
 * Checks where NativeWifi.RaiseDCEvent delivers an event: to the interface registered under the
 * adapter GUID, to the hosted-network interface, or to the adapters manager. The manager is the
 * static one in TestAdapters, so each test unsubscribes and disposes its interfaces in finally,
 * leaving no handler behind for later tests.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Pritebex.DCWiFiDisplay;
using Pritebex.DCWlan;
using Xunit;

namespace DirectConnect.Tests
{
    /// <summary>
    /// NativeWifi.RaiseDCEvent routing to registered interfaces, the hosted-network interface
    /// and the adapters manager. It shares the hosted-network slot with WifiDirectTests.
    /// </summary>
    [Collection("SimulatedNetwork")]
    public class NativeWifiEventRoutingTests
    {
        [Fact]
        public void RoutesByInterfaceGuidHostedNetworkAndInterfaceRange()
        {
            var first = new DCWlanVInterface(Guid.NewGuid());
            var second = new DCWlanVInterface(Guid.NewGuid());
            var firstEvents = new List<DCEventType>();
            var secondEvents = new List<DCEventType>();
            first.ProcessEvent += (s, e) => { Assert.Same(first, s); firstEvents.Add(e.type); };
            second.ProcessEvent += (s, e) => secondEvents.Add(e.type);
            var manager = TestAdapters.Manager;
            var managerEvents = new List<DCEventType>();
            EventHandler<DCAdapterEventArgs> onAdapterEvent = (s, e) => managerEvents.Add(e.type);
            manager.AdapterEvent += onAdapterEvent;
            try
            {
                // Expected routing, as the asserts trace it: the group event goes to first, and
                // the empty-GUID IP event goes to second, now the hosted-network interface.
                // Interface_Added goes to the manager, which adds first to its adapters and sends
                // first DCE_ADAPTER_ADDED. The scan failure shows in no list.
                NativeWifi.RaiseDCEvent(first.dcAdapterGuid, DCEventType.DCE_P2P_GROUP_REMOVED, "group");
                NativeWifi.RegisterAdapterHostedNetworkEvents(second);
                NativeWifi.RaiseDCEvent(Guid.Empty, DCEventType.DC_Event_Device_IP_Found,
                    new ConnectedIpAddress(PhysicalAddress.Parse("02-00-00-00-00-01"), IPAddress.Loopback));
                NativeWifi.RaiseDCEvent(first.dcAdapterGuid, DCEventType.DC_Event_Interface_Added, "added");
                NativeWifi.RaiseDCEvent(first.dcAdapterGuid, DCEventType.DC_Event_Auto_Scan_Fail, "scan");

                Assert.Equal(new[] { DCEventType.DCE_P2P_GROUP_REMOVED, DCEventType.DCE_ADAPTER_ADDED }, firstEvents.ToArray());
                Assert.Equal(new[] { DCEventType.DC_Event_Device_IP_Found }, secondEvents.ToArray());
                Assert.Equal(new[] { DCEventType.DC_Event_Interface_Added }, managerEvents.ToArray());
                Assert.Contains(manager.adapters, a => a.adapterGuid == first.dcAdapterGuid);
            }
            finally
            {
                manager.AdapterEvent -= onAdapterEvent;
                first.Dispose();
                second.Dispose();
            }
        }

        [Fact]
        public void HandlerThatThrowsDoesNotBlockDispatchOnOtherThreads()
        {
            var adapter = new DCWlanVInterface(Guid.NewGuid());
            adapter.ProcessEvent += (s, e) => { throw new InvalidOperationException("handler"); };
            try
            {
                // The handler's exception reaches the caller. A later raise from another thread
                // must then finish within 2 s, so the failed dispatch held nothing that blocks the
                // next one.
                Assert.Throws<InvalidOperationException>(() => NativeWifi.RaiseDCEvent(adapter.dcAdapterGuid, DCEventType.DCE_P2P_GROUP_REMOVED, "group"));

                var other = new Thread(() => NativeWifi.RaiseDCEvent(Guid.NewGuid(), DCEventType.DCE_P2P_GROUP_REMOVED, "group")) { IsBackground = true };
                other.Start();
                Assert.True(other.Join(2000));
            }
            finally
            {
                adapter.Dispose();
            }
        }
    }
}
