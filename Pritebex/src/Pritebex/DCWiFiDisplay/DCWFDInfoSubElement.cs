using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Pritebex.DCWiFiDisplay
{
    /// <summary>
    /// One WFD subelement: ID (1 byte) | Length (2 bytes, big-endian) | Value. Subclasses parse
    /// and build the value; StartParse reads the header and picks the subclass.
    /// </summary>
    public abstract class DCWFDInfoSubElement
    {
        internal const int HeaderSize = 3;

        [return: MarshalAs(UnmanagedType.U1)]
        protected abstract bool InitObjectFromByteArray(byte[] displayIEs, int start, int len);

        protected abstract void Reset();

        internal abstract byte SubElementId();

        // Value bytes only, without the header.
        internal abstract byte[] ToByteArray();

        /// <summary>
        /// Value length of this subelement as fixed by the WFD specification.
        /// </summary>
        internal ushort FieldSize()
        {
            switch (SubElementId())
            {
                case 0: return 6;   // device information
                case 3: return 21;  // video formats
                default: return 0;
            }
        }

        /// <summary>
        /// Byte <paramref name="index"/> of a 32-bit value, most significant first: index 0 is
        /// bits 24 to 31.
        /// </summary>
        internal static byte GetByteOf(uint value, int index)
        {
            return (byte)(value >> ((3 - index) * 8));
        }

        /// <summary>
        /// Parses the subelement at <paramref name="offset"/> and moves the offset past it.
        /// Returns null for an unknown ID or an invalid value (the subelement is skipped), and
        /// leaves the offset unchanged when the header or value runs past the buffer.
        /// </summary>
        public static DCWFDInfoSubElement StartParse(byte[] ies, ref int offset)
        {
            if (ies == null || offset < 0 || offset + HeaderSize > ies.Length)
                return null;
            byte id = ies[offset];
            int len = (ies[offset + 1] << 8) | ies[offset + 2];
            if (offset + HeaderSize + len > ies.Length)
                return null;

            DCWFDInfoSubElement element;
            switch (id)
            {
                case 0: element = new DCWFDDeviceInfo(); break;
                case 3: element = new DCWFDVideoFormats(); break;
                default: element = null; break;
            }
            int start = offset + HeaderSize;
            offset = start + len;
            if (element == null || len < element.FieldSize() || !element.InitObjectFromByteArray(ies, start, len))
                return null;
            return element;
        }
    }

    /// <summary>
    /// WFD Device Information subelement (ID 0): 2-byte device bitmap, RTSP control port and
    /// maximum throughput in Mbps, all big-endian.
    /// </summary>
    public class DCWFDDeviceInfo : DCWFDInfoSubElement
    {
        public DCDisplayType type;
        public bool coupledSinkByWFDSource;
        public bool coupledSinkByWFDSink;
        public bool sessionAvailable;
        public bool supportWSD;
        public bool preferP2P;
        public bool supportHDCP;
        public bool supportSync;
        public bool primarySinkNoAudioSupport;
        public bool sourceAudioOnlySupport;
        public bool TDLSPersistentGroupIntended;
        public bool TDLSPersistentGroupRevoke;
        public int tcpPortNumber;
        public int maxAverageThroughput;

        public DCWFDDeviceInfo()
        {
            Reset();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool InitObjectFromByteArray(byte[] displayIEs, int start, int len)
        {
            if (displayIEs == null || len < 6 || displayIEs.Length < start + len)
            {
                Reset();
                return false;
            }
            int bitmap = (displayIEs[start] << 8) | displayIEs[start + 1];
            type = (DCDisplayType)(bitmap & 0x3);
            coupledSinkByWFDSource = (bitmap & 0x4) != 0;
            coupledSinkByWFDSink = (bitmap & 0x8) != 0;
            sessionAvailable = ((bitmap >> 4) & 0x3) == 1;
            supportWSD = (bitmap & 0x40) != 0;
            preferP2P = (bitmap & 0x80) == 0;
            supportHDCP = (bitmap & 0x100) != 0;
            supportSync = (bitmap & 0x200) != 0;
            primarySinkNoAudioSupport = (bitmap & 0x400) != 0;
            sourceAudioOnlySupport = (bitmap & 0x800) != 0;
            TDLSPersistentGroupIntended = (bitmap & 0x1000) != 0;
            TDLSPersistentGroupRevoke = (bitmap & 0x2000) != 0;
            tcpPortNumber = (displayIEs[start + 2] << 8) | displayIEs[start + 3];
            maxAverageThroughput = (displayIEs[start + 4] << 8) | displayIEs[start + 5];
            return true;
        }

        protected override void Reset()
        {
            type = DCDisplayType.Source;
            coupledSinkByWFDSource = false;
            coupledSinkByWFDSink = false;
            sessionAvailable = false;
            supportWSD = false;
            preferP2P = true;
            supportHDCP = false;
            supportSync = false;
            primarySinkNoAudioSupport = false;
            sourceAudioOnlySupport = false;
            TDLSPersistentGroupIntended = false;
            TDLSPersistentGroupRevoke = false;
            tcpPortNumber = 7236;
            maxAverageThroughput = 0;
        }

        internal override byte SubElementId()
        {
            return 0;
        }

        internal override byte[] ToByteArray()
        {
            int bitmap = (int)type & 0x3;
            if (coupledSinkByWFDSource) bitmap |= 0x4;
            if (coupledSinkByWFDSink) bitmap |= 0x8;
            if (sessionAvailable) bitmap |= 0x10;
            if (supportWSD) bitmap |= 0x40;
            // Bit 7 is the preferred connectivity: 0 = P2P, 1 = TDLS.
            if (!preferP2P) bitmap |= 0x80;
            if (supportHDCP) bitmap |= 0x100;
            if (supportSync) bitmap |= 0x200;
            if (primarySinkNoAudioSupport) bitmap |= 0x400;
            if (sourceAudioOnlySupport) bitmap |= 0x800;
            if (TDLSPersistentGroupIntended) bitmap |= 0x1000;
            if (TDLSPersistentGroupRevoke) bitmap |= 0x2000;

            byte[] buffer = new byte[(int)FieldSize()];
            buffer[0] = (byte)(bitmap >> 8);
            buffer[1] = (byte)bitmap;
            buffer[2] = (byte)(tcpPortNumber >> 8);
            buffer[3] = (byte)tcpPortNumber;
            buffer[4] = (byte)(maxAverageThroughput >> 8);
            buffer[5] = (byte)maxAverageThroughput;
            return buffer;
        }
    }

    /// <summary>
    /// The WFD information element: the subelements a device advertises. The device information
    /// subelement is always present.
    /// </summary>
    public class DCWFDInfo
    {
        private DCWFDDeviceInfo _deviceInfo;
        private DCWFDVideoFormats _videoFormats;

        public DCWFDInfo()
        {
            _deviceInfo = new DCWFDDeviceInfo();
        }

        /// <summary>
        /// Parses the concatenated subelements of a peer's WFD IE; unknown subelements are
        /// skipped and parsing stops at a truncated one.
        /// </summary>
        public static DCWFDInfo Parse(byte[] ies)
        {
            DCWFDInfo info = new DCWFDInfo();
            int offset = 0;
            while (ies != null && offset < ies.Length)
            {
                int before = offset;
                DCWFDInfoSubElement element = DCWFDInfoSubElement.StartParse(ies, ref offset);
                if (offset == before)
                    break;
                if (element is DCWFDDeviceInfo)
                    info._deviceInfo = (DCWFDDeviceInfo)element;
                else if (element is DCWFDVideoFormats)
                    info._videoFormats = (DCWFDVideoFormats)element;
            }
            return info;
        }

        public DCWFDDeviceInfo DCWFDDeviceInfoSub
        {
            get { return _deviceInfo; }
        }

        /// <summary>
        /// Null when the device did not advertise its video formats.
        /// </summary>
        public DCWFDVideoFormats DCWFDVideoFormatsSub
        {
            get { return _videoFormats; }
        }

        internal IEnumerable<DCWFDInfoSubElement> SubElements
        {
            get
            {
                yield return _deviceInfo;
                if (_videoFormats != null)
                    yield return _videoFormats;
            }
        }
    }
}
