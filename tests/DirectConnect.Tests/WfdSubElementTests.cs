/*
 * Covers both directions of the WFD subelement code. DCWFDInfoSubElement.StartParse reads one
 * subelement at an offset and advances it, ToByteArray encodes a subelement's value, and
 * DCWFDInfo.Parse walks a whole IE. Round trips compare ToByteArray with the bytes the parse
 * started from.
 */
using System;
using Pritebex.DCWiFiDisplay;
using Xunit;

namespace DirectConnect.Tests
{
    /// <summary>
    /// WFD subelements as a peer's IE is read (StartParse) and as the local IE is built
    /// (ToByteArray).
    /// </summary>
    public class WfdSubElementTests
    {
        /// <summary>
        /// Prefixes a subelement value with its 3-byte header: the id, then the value length as two
        /// big-endian bytes. A 6-byte value gives 0x00, 0x06.
        /// </summary>
        private static byte[] WithHeader(byte id, byte[] value)
        {
            byte[] ie = new byte[value.Length + 3];
            ie[0] = id;
            ie[1] = (byte)(value.Length >> 8);
            ie[2] = (byte)value.Length;
            Array.Copy(value, 0, ie, 3, value.Length);
            return ie;
        }

        [Fact]
        public void DeviceInfoRoundTripsThroughStartParse()
        {
            // Primary sink, session available, RTSP port 7236, 50 Mbps.
            byte[] value = { 0x00, 0x11, 0x1C, 0x44, 0x00, 0x32 };
            int offset = 0;
            var info = Assert.IsType<DCWFDDeviceInfo>(DCWFDInfoSubElement.StartParse(WithHeader(0, value), ref offset));

            // StartParse moves the offset past header and value: 3 + 6 = 9.
            Assert.Equal(9, offset);
            Assert.Equal(DCDisplayType.PrimarySink, info.type);
            Assert.True(info.sessionAvailable);
            Assert.True(info.preferP2P);
            Assert.False(info.supportHDCP);
            Assert.Equal(7236, info.tcpPortNumber);
            Assert.Equal(50, info.maxAverageThroughput);
            Assert.Equal(value, info.ToByteArray());
        }

        [Fact]
        public void VideoFormatsRoundTripThroughStartParse()
        {
            var formats = new DCWFDVideoFormats();
            formats.CEAResolutionRefreshRate1920x1080P60 = true;
            formats.VESAResolutionRefreshRate1366x768P60 = true;
            formats.HHResolutionRefreshRate848x480P60 = true;
            formats.nativeResolutionRefreshRateIndex = DCWFDVideoFormats.NativeResolutionRefreshRateIndexes.IndexToVESA;
            formats.profileCHP = true;
            formats.LevelsH264L4_1 = true;
            formats.latencyField = 3;
            formats.minSliceSizeField = 1500;
            formats.sliceEncodingParAllowedNumberSlicesPerPictureMinus1 = 5;
            formats.sliceEncodingParRatioOfMaxMinSliceSize = 3;
            formats.videoFrameRateControlSupported = true;
            formats.videoFrameRateControlAllowedTimeInterval = 3;
            byte[] value = formats.ToByteArray();

            int offset = 0;
            // Offset 24 is the 3 header bytes plus 21 value bytes, so ToByteArray must produce
            // that length.
            var parsed = Assert.IsType<DCWFDVideoFormats>(DCWFDInfoSubElement.StartParse(WithHeader(3, value), ref offset));

            Assert.Equal(24, offset);
            Assert.True(parsed.CEAResolutionRefreshRate1920x1080P60);
            // A flag left unset must parse as false, not only the set ones as true.
            Assert.False(parsed.CEAResolutionRefreshRate1280x720P60);
            Assert.True(parsed.VESAResolutionRefreshRate1366x768P60);
            Assert.True(parsed.HHResolutionRefreshRate848x480P60);
            Assert.Equal(DCWFDVideoFormats.NativeResolutionRefreshRateIndexes.IndexToVESA, parsed.nativeResolutionRefreshRateIndex);
            Assert.Equal(1500, parsed.minSliceSizeField);
            Assert.Equal(value, parsed.ToByteArray());
        }

        [Fact]
        public void PeerIeSkipsUnknownSubelementsAndStopsAtTruncatedOne()
        {
            byte[] unknown = WithHeader(7, new byte[] { 0x01, 0x02 });
            byte[] device = WithHeader(0, new byte[] { 0x00, 0x13, 0x1C, 0x44, 0x00, 0x0A });
            // Declares id 3 with length 0x0015 (21) but supplies one byte, so parsing stops there
            // and no video formats subelement is kept.
            byte[] truncated = { 3, 0x00, 0x15, 0x00 };
            byte[] ies = new byte[unknown.Length + device.Length + truncated.Length];
            unknown.CopyTo(ies, 0);
            device.CopyTo(ies, unknown.Length);
            truncated.CopyTo(ies, unknown.Length + device.Length);

            // Parse skips the unknown id 7 by its declared length of 2 and still reads the device
            // info after it.
            DCWFDInfo info = DCWFDInfo.Parse(ies);

            Assert.Equal(DCDisplayType.SourceAndSink, info.DCWFDDeviceInfoSub.type);
            Assert.Equal(10, info.DCWFDDeviceInfoSub.maxAverageThroughput);
            Assert.Null(info.DCWFDVideoFormatsSub);
        }
    }
}
