/*
 * Exercises DCFunctionDiscovery against SimulatedNetwork. Each test places FunctionInstance
 * records on the static network and creates a discovery object through Start. It then reads a
 * method's return value or waits in Next for the event raised through fdEventHandler. Device,
 * Server and Enrollee build instances with the PKEY properties or WCNDevice the lookups need. The
 * constructor clears the network first, since xUnit builds a new instance for each test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using DCFDHelper;
using DCWcnHelper;
using Interop.FctnDiscLib;
using Xunit;

namespace DirectConnect.Tests
{
    /// <summary>
    /// DCFunctionDiscovery over the Function Discovery / WCN stand-in: devices are placed on its simulated
    /// network (documentation addresses) and reported through fdEventHandler. Classes that place devices on
    /// that static network join the "SimulatedNetwork" collection, so they never run at the same time.
    /// </summary>
    [Collection("SimulatedNetwork")]
    public class FunctionDiscoveryTests
    {
        private const string SSDP = "Provider\\Microsoft.Networking.SSDP";
        private const string WSD = "Provider\\Microsoft.Networking.WSD";
        private const string Netbios = "Provider\\Microsoft.Networking.Netbios";
        /// <summary>
        /// Filled from fdEventHandler, which may fire on another thread; the blocking collection
        /// lets Next wait for it.
        /// </summary>
        private readonly BlockingCollection<DCFDEventArgs> events = new BlockingCollection<DCFDEventArgs>();

        public FunctionDiscoveryTests()
        {
            SimulatedNetwork.Reset();
        }

        /// <summary>
        /// Subscribes before returning, so no event raised by a later call on the returned object
        /// is missed. usingWCN is true only in the WPS tests.
        /// </summary>
        private DCFunctionDiscovery Start(string id, bool usingWCN)
        {
            var fd = new DCFunctionDiscovery(id, usingWCN);
            fd.fdEventHandler += (s, e) => events.Add(e);
            return fd;
        }

        /// <summary>
        /// Takes events in arrival order and discards those of other types until one of the asked
        /// type comes, then returns its event_obj. Each take waits up to 5 s, so the
        /// TimeoutException, named after the type, comes only after 5 s with no event at all.
        /// </summary>
        private object Next(DCFDEventType type)
        {
            DCFDEventArgs e;
            while (events.TryTake(out e, 5000))
            {
                if (e.type == type)
                    return e.event_obj;
            }
            throw new TimeoutException(type.ToString());
        }

        /// <summary>
        /// A display device with category, identity, an address list and the MAC stored as the raw
        /// bytes of PhysicalAddress.GetAddressBytes.
        /// </summary>
        private static FunctionInstance Device(string provider, string uuid, string ip, string mac)
        {
            return new FunctionInstance(provider, uuid)
                .Set(PKEY.PNPX_DeviceCategory, new[] { "Displays" })
                .Set(PKEY.PNPX_GlobalIdentity, uuid)
                .Set(PKEY.PNPX_IpAddress, new[] { ip })
                .Set(PKEY.PNPX_PhysicalAddress, PhysicalAddress.Parse(mac).GetAddressBytes());
        }

        /// <summary>
        /// Adds a Netbios computer whose name and remote name carry a leading double backslash. It
        /// returns the instance so a test can fill its shares list.
        /// </summary>
        private static FunctionInstance Server(string name)
        {
            var server = new FunctionInstance(Netbios, name)
                .Set(PKEY.PNPX_DeviceCategory, new[] { "Computers" })
                .Set(PKEY.WNET_DisplayType, 2u)
                .Set(PKEY.ComputerName, "\\\\" + name)
                .Set(PKEY.WNET_RemoteName, "\\\\" + name);
            SimulatedNetwork.Add(server);
            return server;
        }

        [Fact]
        public void GetDevicePropertiesFindsDevicesByMacAndIpAndReportsLaterOnes()
        {
            PhysicalAddress mac = PhysicalAddress.Parse("00-00-5E-00-53-01");
            SimulatedNetwork.Add(Device(SSDP, "uuid:sink", "192.0.2.10", "00-00-5E-00-53-01"));
            SimulatedNetwork.Add(Device(WSD, "uuid:printer", "192.0.2.11", "00-00-5E-00-53-02"));
            SimulatedNetwork.Add(Device(SSDP, "uuid:other", "192.0.2.12", "00-00-5E-00-53-03"));
            DCFunctionDiscovery fd = Start(null, false);

            // The first call answers through events: the device with the given MAC and the one
            // with the given IP are reported, in no fixed order, hence the list.
            fd.GetDeviceProperties(mac, IPAddress.Parse("192.0.2.11"));
            var added = new List<string> { ((DCFDDevice)Next(DCFDEventType.EVENT_DEVICE_ADDED)).uuid,
                                           ((DCFDDevice)Next(DCFDEventType.EVENT_DEVICE_ADDED)).uuid };
            Assert.Contains("uuid:sink", added);
            Assert.Contains("uuid:printer", added);

            // The same query now returns both at once: the MAC match and the IP match. The third
            // device matches neither.
            List<DCFDDevice> found = fd.GetDeviceProperties(mac, IPAddress.Parse("192.0.2.11"));
            Assert.Equal(2, found.Count);
            Assert.Contains(found, d => d.mac.Equals(mac) && d.ipAddress == "192.0.2.10");
            Assert.Contains(found, d => d.uuid == "uuid:printer");

            SimulatedNetwork.Add(Device(WSD, "uuid:sink-wsd", "192.0.2.10", "00-00-5E-00-53-01"));
            Assert.Equal("uuid:sink-wsd", ((DCFDDevice)Next(DCFDEventType.EVENT_DEVICE_ADDED)).uuid);
        }

        [Fact]
        public void EqualDevicesWithOtherMacsAreOneInAHashSet()
        {
            // Two devices that differ only in MAC must collapse to one entry, so equality and
            // hashing leave mac out.
            var set = new HashSet<DCFDDevice> {
                new DCFDDevice { uuid = "uuid:sink", ipAddress = "192.0.2.10", mac = PhysicalAddress.Parse("00-00-5E-00-53-01") },
                new DCFDDevice { uuid = "uuid:sink", ipAddress = "192.0.2.10", mac = PhysicalAddress.Parse("00-00-5E-00-53-02") } };
            Assert.Single(set);
        }

        [Fact]
        public void RegisterPNPEventReportsAddedWiFiDirectDevice()
        {
            DCFunctionDiscovery fd = Start(null, false);
            fd.RegisterPNPEvent();
            // The test expects the MAC written in the instance id, with colons and in lower case,
            // to come back as the device's PhysicalAddress.
            string id = "SWD\\WIFIDIRECT\\00:00:5e:00:53:21";
            SimulatedNetwork.Add(new FunctionInstance("Provider\\Microsoft.Base.PnP", id)
                .Set(PKEY.Device_InstanceId, id)
                .Set(PKEY.ItemNameDisplay, "Living Room TV")
                .Set(PKEY.WiFiDirect_IsConnected, true));

            var device = (DCFD_WFDDevice)Next(DCFDEventType.EVENT_PNP_WFD_DEVICE_ADDED);
            Assert.Equal(PhysicalAddress.Parse("00-00-5E-00-53-21"), device.mac);
            Assert.Equal("Living Room TV", device.name);
            Assert.True(device.isConnected);
        }

        [Fact]
        public void EveryHandlerHearsAnAddedWiFiDirectDevice()
        {
            DCFunctionDiscovery fd = Start(null, false);
            // A second subscriber with its own queue: the added event must reach it too, not only
            // the first handler.
            var second = new BlockingCollection<DCFDEventArgs>();
            fd.fdEventHandler += (s, e) => second.Add(e);
            fd.RegisterPNPEvent();
            string id = "SWD\\WIFIDIRECT\\00:00:5e:00:53:22";
            SimulatedNetwork.Add(new FunctionInstance("Provider\\Microsoft.Base.PnP", id).Set(PKEY.Device_InstanceId, id));

            Next(DCFDEventType.EVENT_PNP_WFD_DEVICE_ADDED);
            DCFDEventArgs e2;
            Assert.True(second.TryTake(out e2, 5000));
            Assert.Equal(DCFDEventType.EVENT_PNP_WFD_DEVICE_ADDED, e2.type);
        }

        private static WCNDevice Enrollee()
        {
            // The enrollee's PIN is 12345670; the wrong-PIN test passes another one.
            var enrollee = new WCNDevice("Printer", "12345670");
            var instance = new FunctionInstance("Provider\\Microsoft.Networking.WCN", "enrollee") { wcnDevice = enrollee };
            SimulatedNetwork.Add(instance.Set(PKEY.PNPX_FriendlyName, "Printer"));
            return enrollee;
        }

        [Fact]
        public void PushButtonSessionSucceedsAndASecondSessionMeanwhileIsBusy()
        {
            WCNDevice enrollee = Enrollee();
            DCFunctionDiscovery fd = Start("wlan", true);

            // The first session starts and reports the enrollee's friendly name. A second start
            // while it waits for the button press returns false and raises EVENT_WCN_BUSY.
            Assert.True(fd.StartWPSSession(DCFunctionDiscovery.WPSPinType.WPS_PBT, null, "<WLANProfile/>"));
            Assert.Equal("Printer", Next(DCFDEventType.EVENT_WCN_WPSPROVISION));
            Assert.False(fd.StartWPSSession(DCFunctionDiscovery.WPSPinType.WPS_PBT, null, "<WLANProfile/>"));
            Next(DCFDEventType.EVENT_WCN_BUSY);

            // Only after the button press does the session succeed and hand the profile XML to the
            // enrollee.
            enrollee.PushButton();
            Next(DCFDEventType.EVENT_WCN_WPSSUCCEED);
            Assert.Equal("<WLANProfile/>", enrollee.networkProfile);
        }

        [Fact]
        public void PinSessionWithWrongPinFails()
        {
            WCNDevice enrollee = Enrollee();
            DCFunctionDiscovery fd = Start("wlan", true);

            // With a PIN other than the enrollee's, the failure event names the device and no
            // profile is handed over.
            Assert.True(fd.StartWPSSession(DCFunctionDiscovery.WPSPinType.WPS_Enrollee, "11112222", "<WLANProfile/>"));
            Assert.Contains("Printer", (string)Next(DCFDEventType.EVENT_WCN_WPSFAILED));
            Assert.Null(enrollee.networkProfile);
        }

        [Fact]
        public void GetWNetResourceFindsNetbiosServerByName()
        {
            Server("MEDIASRV");
            DCFunctionDiscovery fd = Start(null, false);

            // The first call answers through EVENT_DEVICE_ADDED, and the second returns the device
            // directly. The lower-case query finds the upper-case server name, with the URI in
            // double-backslash form.
            fd.GetWNetResource("mediasrv");
            Next(DCFDEventType.EVENT_DEVICE_ADDED);
            DCFDDevice d = fd.GetWNetResource("mediasrv");
            Assert.Equal("MEDIASRV", d.name);
            Assert.Equal("\\\\MEDIASRV", d.deviceUri);
        }

        [Fact]
        public void GetSMBSharedFoldersListsDiskSharesOfServer()
        {
            // ADMIN$ must be left out while the other shares keep their order. An unknown server
            // gives an empty list plus an EVENT_SMB_ERROR naming it.
            Server("FILESRV").shares.AddRange(new[] { "Public", "Music", "ADMIN$" });
            DCFunctionDiscovery fd = Start(null, false);

            Assert.Equal(new[] { "Public", "Music" }, fd.GetSMBSharedFolders("FILESRV"));
            Assert.Empty(fd.GetSMBSharedFolders("NOSUCHSRV"));
            Assert.Contains("NOSUCHSRV", (string)Next(DCFDEventType.EVENT_SMB_ERROR));
        }
    }
}
