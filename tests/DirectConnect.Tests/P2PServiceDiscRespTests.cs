/*
 * Builds DCP2PServiceDiscResp from the text that follows the event name: a peer address, an update
 * indicator and hex TLVs. The tests check the fields it fills; malformed input leaves serviceDesc
 * as an empty string.
 */
using System.Net.NetworkInformation;
using Pritebex.DCWlan;
using Xunit;

namespace DirectConnect.Tests
{
    /// <summary>
    /// The payload of a supplicant P2P-SERV-DISC-RESP line: address, update indicator, TLVs.
    /// </summary>
    public class P2PServiceDiscRespTests
    {
        [Fact]
        public void ParsesUpnpResponse()
        {
            // len 0x0C, UPnP, trans 1, status 0, version 0x10, "uuid:abc"
            var resp = new DCP2PServiceDiscResp("02:40:61:c2:f3:b7 1 0c0002010010757569643a616263");

            Assert.Equal(PhysicalAddress.Parse("02-40-61-C2-F3-B7"), resp.peerAddr);
            Assert.Equal(1, resp.updated);
            Assert.Equal(DCP2PVInterface.P2PServiceType.Service_Upnp, resp.serviceType);
            Assert.Equal("uuid:abc", resp.serviceDesc);
        }

        [Fact]
        public void ParsesDnsSdResponseKeepingTheRecordData()
        {
            // query "_ipp" + C00C, type PTR, version 1; response "MyPrinter" + pointer
            var resp = new DCP2PServiceDiscResp("02:40:61:c2:f3:b7 2 19000101" + "00" + "045f697070c00c000c01" + "094d795072696e746572c027");

            Assert.Equal(DCP2PVInterface.P2PServiceType.Service_DnsSD, resp.serviceType);
            Assert.Equal("MyPrinter", resp.serviceDesc);
        }

        [Theory]
        [InlineData("02:40:61:c2:f3:b7 0c0002010010757569643a616263")]
        [InlineData("02:40:61:c2:f3:b7 1 0300020100")]
        [InlineData("02:40:61:c2:f3:b7 1 0c0002010010")]
        public void RejectsMalformedResponse(string desc)
        {
            // The first case lacks the update indicator; the third is the UPnP TLV above with its
            // description bytes cut off.
            var resp = new DCP2PServiceDiscResp(desc);

            Assert.Equal("", resp.serviceDesc);
        }
    }
}
