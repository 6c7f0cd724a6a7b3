/*
 * Converts the value part of a Wi-Fi Display video formats subelement to and from a fixed 21-byte
 * layout. The layout is held as public fields: one bool per resolution and refresh rate, per H.264
 * profile and per level, plus integers for latency, minimum slice size, slice encoding and frame
 * rate control. InitObjectFromByteArray reads the bytes in order from start, tests each packed
 * bitmap against the private enum masks and stores the results in the fields. ToByteArray walks
 * the same fields in the same order and ORs the same enum values back into offsets 0 to 20. Both
 * directions share the private bitmap enums, so changing a mask in one enum changes reading and
 * writing together. A rejected buffer goes through Reset, which returns every field to false, zero
 * or the CEA index.
 */
using System;
using System.Runtime.InteropServices;

/* 
 * WFD Information subelements
 * WFD IE contains one or more subelements
 * WFD Subelement formt :
 * -----------------------------------------
 * |SubElement ID |Length    | Value        |
 * -----------------------------------------
 * |(1 byte)      |(2 bytes) |(Length Bytes)|
 * -----------------------------------------
 * The StartParse funtion checks what subelement
 * is stored in the byte stream and which object
 * we need to parse it in. Each subclass has its
 * own class and inherits DCWFDInfoSubElement.
 * The subclasses takes the parsed bytestream
 * and stores the fields in it. Then the subclass
 * can also come back and build the byte stream
 * seen above depending on the state of its fields.
 * Each subelement is looked at as a WFD capability
 * attribute which is spelled out in the specs.
 */


namespace Pritebex.DCWiFiDisplay
{
    /// <summary>
    /// Holds one decoded video formats subelement. Its fields are public and may be set directly
    /// before ToByteArray, and each successful InitObjectFromByteArray call overwrites all of them.
    /// </summary>
    public class DCWFDVideoFormats : DCWFDInfoSubElement
    {
        // supported CEA resolutions
        // these refresh rates are ORed together to determine support of multiple resolutions
        // for capability exchange
        private enum CEABitMaps
        {
            /// <summary>
            /// These members cover bits 0 to 16 of the four-byte CEA bitmap at offsets 0 to 3. Bits
            /// 17 to 31 have no member, so InitObjectFromByteArray drops them and ToByteArray
            /// leaves them zero.
            /// </summary>
            CEAResolutionRefreshRate640x480P60 = 0x1,
            CEAResolutionRefreshRate720x480P60 = 0x2,
            CEAResolutionRefreshRate720x480I60 = 0x4,
            CEAResolutionRefreshRate720x576P50 = 0x8,
            CEAResolutionRefreshRate720x576I50 = 0x10,
            CEAResolutionRefreshRate1280x720P30 = 0x20,
            CEAResolutionRefreshRate1280x720P60 = 0x40,
            CEAResolutionRefreshRate1920x1080P30 = 0x80,
            CEAResolutionRefreshRate1920x1080P60 = 0x100,
            CEAResolutionRefreshRate1920x1080I60 = 0x200,
            CEAResolutionRefreshRate1280x720P25 = 0x400,
            CEAResolutionRefreshRate1280x720P50 = 0x800,
            CEAResolutionRefreshRate1920x1080P25 = 0x1000,
            CEAResolutionRefreshRate1920x1080P50 = 0x2000,
            CEAResolutionRefreshRate1920x1080I50 = 0x4000,
            CEAResolutionRefreshRate1280x720P24 = 0x8000,
            /// <summary>
            /// Bit 16 is the highest CEA bit in use. A bitmap of 0x00020000 therefore decodes with
            /// every CEA flag false.
            /// </summary>
            CEAResolutionRefreshRate1920x1080P24 = 0x10000
        }

        // different refresh rates that a VESA resolution can be at
        // these refresh rates are ORed together to determine support of multiple resolutions
        // for capability exchange
        private enum VESABitMaps
        {
            /// <summary>
            /// Thirty members cover bits 0 to 29 of the VESA bitmap at offsets 4 to 7, as a 30 Hz
            /// bit followed by a 60 Hz bit for each resolution. Bits 30 and 31 are never tested on
            /// read and never set on write.
            /// </summary>
            VESAResolutionRefreshRate800x600P30 = 0x1,
            VESAResolutionRefreshRate800x600P60 = 0x2,
            VESAResolutionRefreshRate1024x768P30 = 0x4,
            VESAResolutionRefreshRate1024x768P60 = 0x8,
            VESAResolutionRefreshRate1152x864P30 = 0x10,
            VESAResolutionRefreshRate1152x864P60 = 0x20,
            VESAResolutionRefreshRate1280x768P30 = 0x40,
            VESAResolutionRefreshRate1280x768P60 = 0x80,
            VESAResolutionRefreshRate1280x800P30 = 0x100,
            VESAResolutionRefreshRate1280x800P60 = 0x200,
            VESAResolutionRefreshRate1360x768P30 = 0x400,
            VESAResolutionRefreshRate1360x768P60 = 0x800,
            VESAResolutionRefreshRate1366x768P30 = 0x1000,
            VESAResolutionRefreshRate1366x768P60 = 0x2000,
            VESAResolutionRefreshRate1280x1024P30 = 0x4000,
            VESAResolutionRefreshRate1280x1024P60 = 0x8000,
            VESAResolutionRefreshRate1400x1050P30 = 0x10000,
            VESAResolutionRefreshRate1400x1050P60 = 0x20000,
            VESAResolutionRefreshRate1440x900P30 = 0x40000,
            VESAResolutionRefreshRate1440x900P60 = 0x80000,
            VESAResolutionRefreshRate1600x900P30 = 0x100000,
            VESAResolutionRefreshRate1600x900P60 = 0x200000,
            VESAResolutionRefreshRate1600x1200P30 = 0x400000,
            VESAResolutionRefreshRate1600x1200P60 = 0x800000,
            VESAResolutionRefreshRate1680x1024P30 = 0x1000000,
            VESAResolutionRefreshRate1680x1024P60 = 0x2000000,
            VESAResolutionRefreshRate1680x1050P30 = 0x4000000,
            VESAResolutionRefreshRate1680x1050P60 = 0x8000000,
            VESAResolutionRefreshRate1920x1200P30 = 0x10000000,
            VESAResolutionRefreshRate1920x1200P60 = 0x20000000
        }

        // different refresh rates that a HH resolution can be at
        // these refresh rates are ORed together to determine support of multiple resolutions
        // for capability exchange
        private enum HHBitMaps
        {
            /// <summary>
            /// Twelve members use bits 0 to 11 of the HH bitmap at offsets 8 to 11, again in 30/60
            /// pairs. The upper 20 bits of that bitmap are ignored on read and zero on write.
            /// </summary>
            HHResolutionRefreshRate800x480P30 = 0x1,
            HHResolutionRefreshRate800x480P60 = 0x2,
            HHResolutionRefreshRate854x480P30 = 0x4,
            HHResolutionRefreshRate854x480P60 = 0x8,
            HHResolutionRefreshRate864x480P30 = 0x10,
            HHResolutionRefreshRate864x480P60 = 0x20,
            HHResolutionRefreshRate640x360P30 = 0x40,
            HHResolutionRefreshRate640x360P60 = 0x80,
            HHResolutionRefreshRate960x540P30 = 0x100,
            HHResolutionRefreshRate960x540P60 = 0x200,
            HHResolutionRefreshRate848x480P30 = 0x400,
            HHResolutionRefreshRate848x480P60 = 0x800
        }

        /// <summary>
        /// These numeric values are only the in-memory choice. The byte at offset 12 is produced by
        /// the switch in ToByteArray and decoded by bit tests in InitObjectFromByteArray; it is
        /// never produced by casting this enum.
        /// </summary>
        public enum NativeResolutionRefreshRateIndexes
        {
            /// <summary>
            /// This is the zero member, so a new object and Reset both leave the native index here.
            /// </summary>
            IndexToCEA = 0,
            IndexToVESA = 1,
            IndexToHH = 2
        }

        /// <summary>
        /// Each flag pairs with the CEABitMaps member of the same name. The pairing is written out
        /// by hand, so adding a resolution needs a member in the enum, a flag here, a test in
        /// InitObjectFromByteArray, an OR in ToByteArray and a line in Reset.
        /// </summary>
        public bool CEAResolutionRefreshRate640x480P60; 					
        public bool CEAResolutionRefreshRate720x480P60; 				
        public bool CEAResolutionRefreshRate720x480I60; 				
        public bool CEAResolutionRefreshRate720x576P50; 				
        public bool CEAResolutionRefreshRate720x576I50; 				
        public bool CEAResolutionRefreshRate1280x720P30; 				
        public bool CEAResolutionRefreshRate1280x720P60; 				
        public bool CEAResolutionRefreshRate1920x1080P30; 				
        public bool CEAResolutionRefreshRate1920x1080P60; 				
        public bool CEAResolutionRefreshRate1920x1080I60; 			
        public bool CEAResolutionRefreshRate1280x720P25; 			
        public bool CEAResolutionRefreshRate1280x720P50; 			
        public bool CEAResolutionRefreshRate1920x1080P25; 			
        public bool CEAResolutionRefreshRate1920x1080P50; 			
        public bool CEAResolutionRefreshRate1920x1080I50; 			
        public bool CEAResolutionRefreshRate1280x720P24; 			
        public bool CEAResolutionRefreshRate1920x1080P24; 			
                                                                                                                        
        /// <summary>
        /// Each VESA flag mirrors the VESABitMaps member of the same name. True means the bit was
        /// set in offsets 4 to 7 when the buffer was parsed, or that it will be set when
        /// ToByteArray runs.
        /// </summary>
        public bool VESAResolutionRefreshRate800x600P30; 			
        public bool VESAResolutionRefreshRate800x600P60; 			
        public bool VESAResolutionRefreshRate1024x768P30; 			
        public bool VESAResolutionRefreshRate1024x768P60; 			
        public bool VESAResolutionRefreshRate1152x864P30; 			
        public bool VESAResolutionRefreshRate1152x864P60; 			
        public bool VESAResolutionRefreshRate1280x768P30; 			
        public bool VESAResolutionRefreshRate1280x768P60; 			
        public bool VESAResolutionRefreshRate1280x800P30; 			
        public bool VESAResolutionRefreshRate1280x800P60; 			
        public bool VESAResolutionRefreshRate1360x768P30; 			
        public bool VESAResolutionRefreshRate1360x768P60; 			
        public bool VESAResolutionRefreshRate1366x768P30; 			
        public bool VESAResolutionRefreshRate1366x768P60; 			
        public bool VESAResolutionRefreshRate1280x1024P30; 			
        public bool VESAResolutionRefreshRate1280x1024P60; 			
        public bool VESAResolutionRefreshRate1400x1050P30; 			
        public bool VESAResolutionRefreshRate1400x1050P60; 			
        public bool VESAResolutionRefreshRate1440x900P30; 			
        public bool VESAResolutionRefreshRate1440x900P60;				
        public bool VESAResolutionRefreshRate1600x900P30;				
        public bool VESAResolutionRefreshRate1600x900P60;				
        public bool VESAResolutionRefreshRate1600x1200P30;			
        public bool VESAResolutionRefreshRate1600x1200P60;			
        public bool VESAResolutionRefreshRate1680x1024P30;			
        public bool VESAResolutionRefreshRate1680x1024P60;			
        public bool VESAResolutionRefreshRate1680x1050P30;			
        public bool VESAResolutionRefreshRate1680x1050P60; 			
        public bool VESAResolutionRefreshRate1920x1200P30; 			
        public bool VESAResolutionRefreshRate1920x1200P60; 			
                                                                                                                        
        /// <summary>
        /// These HH flags map one to one onto HHBitMaps and onto offsets 8 to 11, in the same way
        /// as the CEA and VESA flags.
        /// </summary>
        public bool HHResolutionRefreshRate800x480P30; 				
        public bool HHResolutionRefreshRate800x480P60; 				
        public bool HHResolutionRefreshRate854x480P30; 				
        public bool HHResolutionRefreshRate854x480P60; 				
        public bool HHResolutionRefreshRate864x480P30; 				
        public bool HHResolutionRefreshRate864x480P60; 				
        public bool HHResolutionRefreshRate640x360P30; 				
        public bool HHResolutionRefreshRate640x360P60; 				
        public bool HHResolutionRefreshRate960x540P30; 				
        public bool HHResolutionRefreshRate960x540P60; 				
        public bool HHResolutionRefreshRate848x480P30; 				
        public bool HHResolutionRefreshRate848x480P60; 
        /// <summary>
        /// Decoded from offset 12. Any value outside the three enum members matches no case in the
        /// ToByteArray switch and is sent as 0x00.
        /// </summary>
        public NativeResolutionRefreshRateIndexes nativeResolutionRefreshRateIndex;
        // different profiles that are supported for streaming
        // these doesn't need to be ORed together as one one will apply at a time

        private enum ProfileBitMaps
        {
            /// <summary>
            /// These are bit 0 and bit 1 of offset 13. InitObjectFromByteArray sets the two flags
            /// independently, so a byte of 0x03 makes both true.
            /// </summary>
            ProfileCBP = 0x1,
            ProfileCHP = 0x2
        }

        /// <summary>
        /// Written back as 0x01, 0x02 or 0x03 depending on which flags are true. Both false gives
        /// 0x00.
        /// </summary>
        public bool profileCBP;
        public bool profileCHP;

        // different levels of H264 coding that are supported for streaming
        // these must be ORed together as they cover different protocol level
        // for data allowed to be streamed
        private enum LevelBitMaps
        {
            /// <summary>
            /// Bits 0 to 4 of offset 14, one per level. Bits 5 to 7 have no member and are dropped
            /// on read.
            /// </summary>
            Level3_1 = 0x1,
            level3_2 = 0x2,
            Level4 = 0x4,
            Level4_1 = 0x8,
            Level4_2 = 0x10
        }

        /// <summary>
        /// Each flag is decoded separately from its own bit, so any combination of the five levels
        /// can be true at once.
        /// </summary>
        public bool LevelsH264L3_1;
        public bool LevelsH264L3_2;
        public bool LevelsH264L4;
        public bool LevelsH264L4_1;
        public bool LevelsH264L4_2;

        // application specific latency field
        // in milliseconds
        public int latencyField;

        // application specific slice size length
        // in bytes
        public int minSliceSizeField;

        // different encoding parmeters that the slice size
        // determines
        private enum SliceEncodingBitMaps
        {
            /// <summary>
            /// MaxSlicesPerPicture covers bits 0 to 9 (values 0 to 1023) and RatioMaxMin covers
            /// bits 10 to 12 (values 0 to 7) of the two-byte word at offsets 18 and 19. Bits 13 to
            /// 15 belong to neither mask.
            /// </summary>
            MaxSlicesPerPicture = 0x003FF,
            RatioMaxMin = 0x01C00
        }

        /// <summary>
        /// These fields hold values that have already been masked and shifted. ToByteArray masks
        /// them again, so a count above 1023 or a ratio above 7 loses its high bits when sent.
        /// </summary>
        public int sliceEncodingParAllowedNumberSlicesPerPictureMinus1;
        public int sliceEncodingParRatioOfMaxMinSliceSize;

        // different values that frame rate supports
        private enum VideoFrameControlBitMaps
        {
            /// <summary>
            /// These masks are bit 0, bits 1 to 3 and bit 4 of offset 20. AllowedTimeInterval is a
            /// three-bit number, so after the shift right by one it ranges from 0 to 7.
            /// </summary>
            VideoFrameSupporte = 0x01,
            AllowedTimeInterval = 0x0E,
            SupportFrameRateChange = 0x10
        }
        
        // bool that states if video frame rate control is supported
        public bool videoFrameRateControlSupported;

        // Int that states what the minimum amount of time between frames is
        // for frame control to be applied
        public int videoFrameRateControlAllowedTimeInterval;

        // bool that states if the transmitter supports changing
        // the video frame rate midstream
        public bool videoFrameRateControlChangeSupported;

        #region Input And Output Operations

        // Process identified WFD Video formats subelement given as a byte stream into an object
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool InitObjectFromByteArray([In] byte[] displayIEs,
           [In] Int32 start, [In] Int32 len)
        {
            // The three 32-bit bitmaps are built here. Each starts at zero and is filled by four
            // shift-and-OR steps.
            UInt32 ceaTemp = 0;
            UInt32 vesaTemp = 0;
            UInt32 hhTemp = 0;

            // This holds the result of a single mask test. Only whether it is zero matters.
            int currentByte;
            // This is the offset of the next unread byte, counted from start. It grows by one for
            // each byte read and stands at 21 when decoding ends.
            int tempIndex;
            // temp containers Needed for 2 byte values returned from byte array
            byte fiveBits;
            // This holds the single unsigned byte at offset 15 before it is widened into
            // latencyField.
            byte latencyByte;
            // This is reused for offsets 12 and 13. Each byte is read in full, and only the bits
            // named by the masks are examined.
            byte threeBits;
            // This is reused for the big-endian pairs at offsets 16–17 and 18–19, and also holds
            // the single byte at offset 20.
            UInt16 twoBytes;

            // A null array, or a start at or past the end of the array, is rejected without
            // reading anything. Reset then clears the fields and false is returned.
            if (displayIEs != null && displayIEs.Length > start)
            {
                // The declared range from start to start+len-1 must lie inside the array. The
                // reads below consume 21 bytes from start, at offsets 0 to 20.
                if (displayIEs.Length >= start + len)
                {
                    //going to inkove start pointer to parse values,
                    //for speed we'll be using bitwise operations
                    //masks and bit shifts from the spec

                    //first need to set ceaTemp equal to values in
                    //first four bytes of video formats subelement's value

                    tempIndex = 0;
                    // Bytes are combined most significant first: each new byte shifts the earlier
                    // ones up 8 bits. For example, bytes 00 00 01 01 give 0x00000101, which sets
                    // the 640x480P60 and 1920x1080P60 flags.
                    ceaTemp = displayIEs[start + tempIndex];
                    tempIndex = tempIndex + 1;
                    // After the fourth step the first byte sits in bits 24 to 31 and is shifted no
                    // further, so nothing overflows the UInt32.
                    ceaTemp = ((UInt32)displayIEs[start + tempIndex]) | ceaTemp << 8;
                    tempIndex = tempIndex + 1;
                    ceaTemp = ((UInt32)displayIEs[start + tempIndex]) | ceaTemp << 8;
                    tempIndex = tempIndex + 1;
                    ceaTemp = ((UInt32)displayIEs[start + tempIndex]) | ceaTemp << 8;
                    tempIndex = tempIndex + 1;

                    // now process CEA resolution refresh rate support
                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate640x480P60;
                    // A flag is true when its mask bit is non-zero. The same test repeats for
                    // every member, and bits without a member are never looked at.
                    CEAResolutionRefreshRate640x480P60 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate720x480P60;
                    CEAResolutionRefreshRate720x480P60 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate720x480I60;
                    CEAResolutionRefreshRate720x480I60 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate720x576P50;
                    CEAResolutionRefreshRate720x576P50 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate720x576I50;
                    CEAResolutionRefreshRate720x576I50 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1280x720P30;
                    CEAResolutionRefreshRate1280x720P30 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1280x720P60;
                    CEAResolutionRefreshRate1280x720P60 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1920x1080P30;
                    CEAResolutionRefreshRate1920x1080P30 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1920x1080P60;
                    // Bit 8 (0x100) sets 1920x1080P60. This is the second bit of the 0x101 example
                    // above.
                    CEAResolutionRefreshRate1920x1080P60 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1920x1080I60;
                    CEAResolutionRefreshRate1920x1080I60 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1280x720P25;
                    CEAResolutionRefreshRate1280x720P25 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1280x720P50;
                    CEAResolutionRefreshRate1280x720P50 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1920x1080P25;
                    CEAResolutionRefreshRate1920x1080P25 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1920x1080P50;
                    CEAResolutionRefreshRate1920x1080P50 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1920x1080I50;
                    CEAResolutionRefreshRate1920x1080I50 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1280x720P24;
                    CEAResolutionRefreshRate1280x720P24 = currentByte != 0;

                    currentByte = (int)ceaTemp & (int)CEABitMaps.CEAResolutionRefreshRate1920x1080P24;
                    CEAResolutionRefreshRate1920x1080P24 = currentByte != 0;

                    // Offsets 4 to 7 hold the VESA bitmap in the same most-significant-first
                    // order. tempIndex is already 4 here because the CEA block advanced it four
                    // times.
                    vesaTemp = displayIEs[start + tempIndex];
                    tempIndex = tempIndex + 1;
                    vesaTemp = ((UInt32)displayIEs[start + tempIndex]) | vesaTemp << 8;
                    tempIndex = tempIndex + 1;
                    vesaTemp = ((UInt32)displayIEs[start + tempIndex]) | vesaTemp << 8;
                    tempIndex = tempIndex + 1;
                    vesaTemp = ((UInt32)displayIEs[start + tempIndex]) | vesaTemp << 8;
                    tempIndex = tempIndex + 1;
                    
                    // now process VESA resolution refresh rate support
                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate800x600P30;
                    // Example: bytes 00 00 00 0A give vesaTemp 0x0A. That makes 800x600P60 (0x2)
                    // and 1024x768P60 (0x8) true and every other VESA flag false.
                    VESAResolutionRefreshRate800x600P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate800x600P60;
                    VESAResolutionRefreshRate800x600P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1024x768P30;
                    VESAResolutionRefreshRate1024x768P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1024x768P60;
                    VESAResolutionRefreshRate1024x768P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1152x864P30;
                    VESAResolutionRefreshRate1152x864P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1152x864P60;
                    VESAResolutionRefreshRate1152x864P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1280x768P30;
                    VESAResolutionRefreshRate1280x768P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1280x768P60;
                    VESAResolutionRefreshRate1280x768P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1280x800P30;
                    VESAResolutionRefreshRate1280x800P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1280x800P60;
                    VESAResolutionRefreshRate1280x800P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1360x768P30;
                    VESAResolutionRefreshRate1360x768P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1360x768P60;
                    VESAResolutionRefreshRate1360x768P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1366x768P30;
                    VESAResolutionRefreshRate1366x768P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1366x768P60;
                    VESAResolutionRefreshRate1366x768P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1280x1024P30;
                    VESAResolutionRefreshRate1280x1024P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1280x1024P60;
                    VESAResolutionRefreshRate1280x1024P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1400x1050P30;
                    VESAResolutionRefreshRate1400x1050P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1400x1050P60;
                    VESAResolutionRefreshRate1400x1050P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1440x900P30;
                    VESAResolutionRefreshRate1440x900P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1440x900P60;
                    VESAResolutionRefreshRate1440x900P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1600x900P30;
                    VESAResolutionRefreshRate1600x900P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1600x900P60;
                    VESAResolutionRefreshRate1600x900P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1600x1200P30;
                    VESAResolutionRefreshRate1600x1200P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1600x1200P60;
                    VESAResolutionRefreshRate1600x1200P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1680x1024P30;
                    VESAResolutionRefreshRate1680x1024P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1680x1024P60;
                    VESAResolutionRefreshRate1680x1024P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1680x1050P30;
                    VESAResolutionRefreshRate1680x1050P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1680x1050P60;
                    VESAResolutionRefreshRate1680x1050P60 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1920x1200P30;
                    VESAResolutionRefreshRate1920x1200P30 = currentByte != 0;

                    currentByte = (int)vesaTemp & (int)VESABitMaps.VESAResolutionRefreshRate1920x1200P60;
                    // This is the last VESA test, at bit 29. Bits 30 and 31 of vesaTemp are
                    // discarded.
                    VESAResolutionRefreshRate1920x1200P60 = currentByte != 0;

                    // Offsets 8 to 11 hold the HH bitmap, assembled the same way. tempIndex is 8
                    // on entry.
                    hhTemp = displayIEs[start + tempIndex];
                    tempIndex = tempIndex + 1;
                    hhTemp = ((UInt32)displayIEs[start + tempIndex]) | hhTemp << 8;
                    tempIndex = tempIndex + 1;
                    hhTemp = ((UInt32)displayIEs[start + tempIndex]) | hhTemp << 8;
                    tempIndex = tempIndex + 1;
                    hhTemp = ((UInt32)displayIEs[start + tempIndex]) | hhTemp << 8;
                    tempIndex = tempIndex + 1;

                    // now process HH resolution refresh rate support
                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate800x480P30;
                    // Example: bytes 00 00 0C 00 give hhTemp 0x0C00. Only 848x480P30 (0x400) and
                    // 848x480P60 (0x800) come out true.
                    HHResolutionRefreshRate800x480P30 = currentByte != 0;

                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate800x480P60;
                    HHResolutionRefreshRate800x480P60 = currentByte != 0;

                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate854x480P30;
                    HHResolutionRefreshRate854x480P30 = currentByte != 0;

                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate854x480P60;
                    HHResolutionRefreshRate854x480P60 = currentByte != 0;

                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate864x480P30;
                    HHResolutionRefreshRate864x480P30 = currentByte != 0;

                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate864x480P60;
                    HHResolutionRefreshRate864x480P60 = currentByte != 0;

                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate640x360P30;
                    HHResolutionRefreshRate640x360P30 = currentByte != 0;

                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate640x360P60;
                    HHResolutionRefreshRate640x360P60 = currentByte != 0;

                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate960x540P30;
                    HHResolutionRefreshRate960x540P30 = currentByte != 0;

                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate960x540P60;
                    HHResolutionRefreshRate960x540P60 = currentByte != 0;

                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate848x480P30;
                    HHResolutionRefreshRate848x480P30 = currentByte != 0;

                    currentByte = (int)hhTemp & (int)HHBitMaps.HHResolutionRefreshRate848x480P60;
                    // Bit 11 is the last HH test. hhTemp bits 12 to 31 are dropped, and tempIndex
                    // now points at offset 12.
                    HHResolutionRefreshRate848x480P60 = currentByte != 0;

                    // reset temp for native resolution refresh index and
                    // advance start pointer
                    threeBits = 0x00;

                    // NOTE: by the spec the index to VESA would be 0x00,
                    // but it arrives with a value of 0x01
                    threeBits = displayIEs[start + tempIndex];
                    tempIndex = tempIndex + 1;
                    // Bit 0 is tested before bit 1, so 0x03 decodes as VESA. A byte with neither
                    // bit set, such as 0x00 or 0x04, decodes as CEA, and bits above bit 1 are not
                    // examined. This mapping undoes the switch in ToByteArray.
                    if ( (byte)(threeBits & 0x01) != 0)
                    {
                        nativeResolutionRefreshRateIndex = NativeResolutionRefreshRateIndexes.IndexToVESA;
                    }
                    else if ((byte)(threeBits & 0x02) != 0)
                    {
                        nativeResolutionRefreshRateIndex = NativeResolutionRefreshRateIndexes.IndexToHH;
                    }
                    else
                    {
                        // This fallback also handles the 0x00 that ToByteArray writes for
                        // IndexToCEA.
                        nativeResolutionRefreshRateIndex = NativeResolutionRefreshRateIndexes.IndexToCEA;
                    }

                    // reset temp for profile and advance start pointer
                    threeBits = 0x00;
                    // Offset 13 is the profile byte. threeBits is overwritten with it only after
                    // the native index has been decided.
                    threeBits = displayIEs[start + tempIndex];
                    tempIndex = tempIndex + 1;

                    // now process profile

                    currentByte = (int)threeBits & (int)ProfileBitMaps.ProfileCBP;
                    // Both profile bits are tested on their own, so 0x03 sets profileCBP and
                    // profileCHP together. Bits 2 to 7 are ignored.
                    profileCBP = currentByte != 0;

                    currentByte = (int)threeBits & (int)ProfileBitMaps.ProfileCHP;
                    profileCHP = currentByte != 0;

                    // reset temp for levels and advance start pointer
                    fiveBits = 0x00;
                    // Offset 14 is the H.264 level byte.
                    fiveBits = displayIEs[start + tempIndex];
                    tempIndex = tempIndex + 1;

                    // now process levels

                    currentByte = (int)fiveBits & (int)LevelBitMaps.Level3_1;
                    // Each of bits 0 to 4 sets one level flag. For example, 0x0D gives L3_1, L4
                    // and L4_1 true, and L3_2 and L4_2 false.
                    LevelsH264L3_1 = currentByte != 0;

                    currentByte = (int)fiveBits & (int)LevelBitMaps.level3_2;
                    LevelsH264L3_2 = currentByte != 0;

                    currentByte = (int)fiveBits & (int)LevelBitMaps.Level4;
                    LevelsH264L4 = currentByte != 0;

                    currentByte = (int)fiveBits & (int)LevelBitMaps.Level4_1;
                    LevelsH264L4_1 = currentByte != 0;

                    currentByte = (int)fiveBits & (int)LevelBitMaps.Level4_2;
                    // Bits 5 to 7 of the level byte are not tested.
                    LevelsH264L4_2 = currentByte != 0;

                    // reset temp for latency and advance start pointer
                    latencyByte = 0x00;
                    
                    // advances start pointer 1 byte
                    latencyByte = displayIEs[start + tempIndex];
                    tempIndex = tempIndex + 1;

                    // Offset 15 is copied as an unsigned byte, so after a parse latencyField lies
                    // between 0 and 255.
                    latencyField = latencyByte;

                    // reset temp for slice and advance start pointer
                    twoBytes = 0x00;

                    // to advance start pointer 2 bytes
                    twoBytes = displayIEs[start + tempIndex];
                    // Offset 16 is the high byte of the minimum slice size. It is shifted up 8
                    // bits when the low byte at offset 17 is ORed in below.
                    tempIndex = tempIndex + 1;
                    
                    // to advance start pointer 2 bytes
                    twoBytes = (UInt16)((UInt16)(displayIEs[start + tempIndex]) | (twoBytes << 8));
                    tempIndex = tempIndex + 1;
                    // After a parse this field lies between 0 and 65535. For example, bytes 01 2C
                    // at offsets 16 and 17 give 0x012C, which is 300.
                    minSliceSizeField = (int)twoBytes;

                    // reset temp for encoding parameters and advance start pointer
                    twoBytes = 0x00;

                    // Offsets 18 and 19 form the slice encoding word, high byte first, before it
                    // is split by the two masks.
                    twoBytes = displayIEs[start + tempIndex];
                    tempIndex = tempIndex + 1;
                    twoBytes = (UInt16)((UInt16)(displayIEs[start + tempIndex]) | (twoBytes << 8));
                    tempIndex = tempIndex + 1;

                    // the first byte is the high byte of the two byte field
                    // masks are MaxSlicesPerPicture = 0x003FF 
                    // and RatioMaxMin = 0x01C00, the masks and the shift
                    // pull out the fields
                    sliceEncodingParAllowedNumberSlicesPerPictureMinus1 = (twoBytes & ((int)SliceEncodingBitMaps.MaxSlicesPerPicture));
                    // Worked example: bytes 0C 05 give 0x0C05. Then 0x0C05 & 0x03FF = 5 for the
                    // slices-minus-one count, and (0x0C05 & 0x1C00) >> 10 = 3 for the ratio. Bits
                    // 13 to 15 fall outside both masks and are lost.
                    sliceEncodingParRatioOfMaxMinSliceSize = (((twoBytes & ((int)SliceEncodingBitMaps.RatioMaxMin))) >> 10);

                    // reset temp for frame rate control and advance start pointer
                    twoBytes = 0x00;

                    // Offset 20 is the last byte read and leaves tempIndex at 21. It is held in
                    // the UInt16 temp, but only its 8 bits are used.
                    twoBytes = displayIEs[start + tempIndex];
                    tempIndex = tempIndex + 1;

                    // Convert.ToBoolean on the int result of the mask is true for any non-zero
                    // value, so only bit 0 decides.
                    videoFrameRateControlSupported = Convert.ToBoolean(twoBytes & (byte)(VideoFrameControlBitMaps.VideoFrameSupporte));

                    // Bits 1 to 3 are shifted down one place. For byte 0x17, 0x17 & 0x0E = 0x06
                    // and 0x06 >> 1 = 3, so the interval is 3; the same byte also sets both
                    // booleans through bits 0 and 4.
                    videoFrameRateControlAllowedTimeInterval = (((byte)twoBytes & (byte)VideoFrameControlBitMaps.AllowedTimeInterval)) >> 1;

                    // Bit 4 decides this flag. Bits 5 to 7 of offset 20 are not tested.
                    videoFrameRateControlChangeSupported = Convert.ToBoolean(twoBytes & (byte)(VideoFrameControlBitMaps.SupportFrameRateChange));

                    // Success is reported only after all 21 bytes are decoded. Every field has
                    // then been assigned, so no value from an earlier parse survives.
                    return true;
                }
                else
                {
                    // The buffer is shorter than start+len. Clearing every field makes a rejected
                    // buffer leave the object in the same state as a fresh Reset.
                    Reset();
                }
            }
            else
            {
                // The array is null or start lies beyond its end. This is handled like the
                // short-buffer case above.
                Reset();
            }
            // This line is reached only through one of the two Reset branches.
            return false;
        }
        #endregion
        #region Reset
        // Reset
        protected override void Reset()
        {
            // Every public field is set back to its zero value. The list has to match the fields
            // declared above, because InitObjectFromByteArray relies on this method to leave no
            // stale value behind when it returns false.
            this.CEAResolutionRefreshRate640x480P60 = false;
            this.CEAResolutionRefreshRate720x480P60 = false;
            this.CEAResolutionRefreshRate720x480I60 = false;
            this.CEAResolutionRefreshRate720x576P50 = false;
            this.CEAResolutionRefreshRate720x576I50 = false;
            this.CEAResolutionRefreshRate1280x720P30 = false;
            this.CEAResolutionRefreshRate1280x720P60 = false;
            this.CEAResolutionRefreshRate1920x1080P30 = false;
            this.CEAResolutionRefreshRate1920x1080P60 = false;
            this.CEAResolutionRefreshRate1920x1080I60 = false;
            this.CEAResolutionRefreshRate1280x720P25 = false;
            this.CEAResolutionRefreshRate1280x720P50 = false;
            this.CEAResolutionRefreshRate1920x1080P25 = false;
            this.CEAResolutionRefreshRate1920x1080P50 = false;
            this.CEAResolutionRefreshRate1920x1080I50 = false;
            this.CEAResolutionRefreshRate1280x720P24 = false;
            this.CEAResolutionRefreshRate1920x1080P24 = false;

            this.VESAResolutionRefreshRate800x600P30 = false;
            this.VESAResolutionRefreshRate800x600P60 = false;
            this.VESAResolutionRefreshRate1024x768P30 = false;
            this.VESAResolutionRefreshRate1024x768P60 = false;
            this.VESAResolutionRefreshRate1152x864P30 = false;
            this.VESAResolutionRefreshRate1152x864P60 = false;
            this.VESAResolutionRefreshRate1280x768P30 = false;
            this.VESAResolutionRefreshRate1280x768P60 = false;
            this.VESAResolutionRefreshRate1280x800P30 = false;
            this.VESAResolutionRefreshRate1280x800P60 = false;
            this.VESAResolutionRefreshRate1360x768P30 = false;
            this.VESAResolutionRefreshRate1360x768P60 = false;
            this.VESAResolutionRefreshRate1366x768P30 = false;
            this.VESAResolutionRefreshRate1366x768P60 = false;
            this.VESAResolutionRefreshRate1280x1024P30 = false;
            this.VESAResolutionRefreshRate1280x1024P60 = false;
            this.VESAResolutionRefreshRate1400x1050P30 = false;
            this.VESAResolutionRefreshRate1400x1050P60 = false;
            this.VESAResolutionRefreshRate1440x900P30 = false;
            this.VESAResolutionRefreshRate1440x900P60 = false;
            this.VESAResolutionRefreshRate1600x900P30 = false;
            this.VESAResolutionRefreshRate1600x900P60 = false;
            this.VESAResolutionRefreshRate1600x1200P30 = false;
            this.VESAResolutionRefreshRate1600x1200P60 = false;
            this.VESAResolutionRefreshRate1680x1024P30 = false;
            this.VESAResolutionRefreshRate1680x1024P60 = false;
            this.VESAResolutionRefreshRate1680x1050P30 = false;
            this.VESAResolutionRefreshRate1680x1050P60 = false;
            this.VESAResolutionRefreshRate1920x1200P30 = false;
            this.VESAResolutionRefreshRate1920x1200P60 = false;

            this.HHResolutionRefreshRate800x480P30 = false;
            this.HHResolutionRefreshRate800x480P60 = false;
            this.HHResolutionRefreshRate854x480P30 = false;
            this.HHResolutionRefreshRate854x480P60 = false;
            this.HHResolutionRefreshRate864x480P30 = false;
            this.HHResolutionRefreshRate864x480P60 = false;
            this.HHResolutionRefreshRate640x360P30 = false;
            this.HHResolutionRefreshRate640x360P60 = false;
            this.HHResolutionRefreshRate960x540P30 = false;
            this.HHResolutionRefreshRate960x540P60 = false;
            this.HHResolutionRefreshRate848x480P30 = false;
            this.HHResolutionRefreshRate848x480P60 = false;

            // IndexToCEA is the zero member, so this matches a field that was never assigned.
            this.nativeResolutionRefreshRateIndex = NativeResolutionRefreshRateIndexes.IndexToCEA;

            this.profileCBP = false;
            this.profileCHP = false;

            this.LevelsH264L3_1 = false;
            this.LevelsH264L3_2 = false;
            this.LevelsH264L4 = false;
            this.LevelsH264L4_1 = false;
            this.LevelsH264L4_2 = false;

            // With every flag false, the index at CEA and these integers at 0, a following
            // ToByteArray writes zero into each of offsets 0 to 20.
            this.latencyField = 0;
            this.minSliceSizeField = 0;
            this.sliceEncodingParAllowedNumberSlicesPerPictureMinus1 = 0;
            this.sliceEncodingParRatioOfMaxMinSliceSize = 0;
            
            this.videoFrameRateControlSupported = false;
            this.videoFrameRateControlAllowedTimeInterval = 0;
            this.videoFrameRateControlChangeSupported = false;

        }
        #endregion

        #region Reads And Sends The WFD Subelement Value Into A Byte Array
        // Reads And Sends The WFD Subelement Value Into A Byte Array
        internal override Byte SubElementId()
        {
            // The ID is a constant for this class and does not depend on any field.
            return 3;
        }

        // Takes the attribute fields and returns a byte stream of values (not the header).
        // The 32 bit bitmaps are written out byte by byte through GetByteOf.
        // operations with 2 byte bitmaps get formatted big endian then copied to byte array.
        internal override Byte[] ToByteArray()
        {
            // Each 32-bit bitmap is built in its own local and then split into four bytes through
            // GetByteOf.
            UInt32 ceaTemp;
            UInt32 vesaTemp;
            UInt32 hhTemp;

            // Indices 0 to 20 are written below, so FieldSize must give at least 21. Any further
            // bytes stay zero, because a new byte array starts zero-filled.
            Byte[] totalBuffer = new Byte[(int)FieldSize()];

            // CEA values are ORed together for support of multiple resolutions
            ceaTemp = 0x00000000;
            // Each true flag ORs in the bit of its CEABitMaps member, the mask the reader tests.
            // For example, only 640x480P60 and 1920x1080P60 set gives 0x101.
            if (CEAResolutionRefreshRate640x480P60) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate640x480P60;
            if (CEAResolutionRefreshRate720x480P60) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate720x480P60;
            if (CEAResolutionRefreshRate720x480I60) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate720x480I60;
            if (CEAResolutionRefreshRate720x576P50) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate720x576P50;
            if (CEAResolutionRefreshRate720x576I50) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate720x576I50;
            if (CEAResolutionRefreshRate1280x720P30) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1280x720P30;
            if (CEAResolutionRefreshRate1280x720P60) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1280x720P60;
            if (CEAResolutionRefreshRate1920x1080P30) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1920x1080P30;
            if (CEAResolutionRefreshRate1920x1080P60) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1920x1080P60;
            if (CEAResolutionRefreshRate1920x1080I60) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1920x1080I60;
            if (CEAResolutionRefreshRate1280x720P25) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1280x720P25;
            if (CEAResolutionRefreshRate1280x720P50) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1280x720P50;
            if (CEAResolutionRefreshRate1920x1080P25) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1920x1080P25;
            if (CEAResolutionRefreshRate1920x1080P50) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1920x1080P50;
            if (CEAResolutionRefreshRate1920x1080I50) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1920x1080I50;
            if (CEAResolutionRefreshRate1280x720P24) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1280x720P24;
            if (CEAResolutionRefreshRate1920x1080P24) ceaTemp |= (UInt32)CEABitMaps.CEAResolutionRefreshRate1920x1080P24;

            // GetByteOf picks one byte of the 32-bit value by index. The four calls fill offsets 0
            // to 3, where InitObjectFromByteArray reads the CEA bitmap.
            totalBuffer[0] = DCWFDInfoSubElement.GetByteOf(ceaTemp, 0);
            totalBuffer[1] = DCWFDInfoSubElement.GetByteOf(ceaTemp, 1);
            totalBuffer[2] = DCWFDInfoSubElement.GetByteOf(ceaTemp, 2);
            totalBuffer[3] = DCWFDInfoSubElement.GetByteOf(ceaTemp, 3);

            // vesa values are ORed together for support of multiple resolutions
            vesaTemp = 0x00000000;
            // Same scheme for VESA. For example, only 1024x768P60 and 1920x1200P60 true gives 0x8
            // | 0x20000000 = 0x20000008.
            if (VESAResolutionRefreshRate800x600P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate800x600P30;
            if (VESAResolutionRefreshRate800x600P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate800x600P60;
            if (VESAResolutionRefreshRate1024x768P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1024x768P30;
            if (VESAResolutionRefreshRate1024x768P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1024x768P60;
            if (VESAResolutionRefreshRate1152x864P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1152x864P30;
            if (VESAResolutionRefreshRate1152x864P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1152x864P60;
            if (VESAResolutionRefreshRate1280x768P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1280x768P30;
            if (VESAResolutionRefreshRate1280x768P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1280x768P60;
            if (VESAResolutionRefreshRate1280x800P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1280x800P30;
            if (VESAResolutionRefreshRate1280x800P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1280x800P60;
            if (VESAResolutionRefreshRate1360x768P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1360x768P30;
            if (VESAResolutionRefreshRate1360x768P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1360x768P60;
            if (VESAResolutionRefreshRate1366x768P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1366x768P30;
            if (VESAResolutionRefreshRate1366x768P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1366x768P60;
            if (VESAResolutionRefreshRate1280x1024P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1280x1024P30;
            if (VESAResolutionRefreshRate1280x1024P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1280x1024P60;
            if (VESAResolutionRefreshRate1400x1050P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1400x1050P30;
            if (VESAResolutionRefreshRate1400x1050P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1400x1050P60;
            if (VESAResolutionRefreshRate1440x900P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1440x900P30;
            if (VESAResolutionRefreshRate1440x900P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1440x900P60;
            if (VESAResolutionRefreshRate1600x900P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1600x900P30;
            if (VESAResolutionRefreshRate1600x900P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1600x900P60;
            if (VESAResolutionRefreshRate1600x1200P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1600x1200P30;
            if (VESAResolutionRefreshRate1600x1200P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1600x1200P60;
            if (VESAResolutionRefreshRate1680x1024P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1680x1024P30;
            if (VESAResolutionRefreshRate1680x1024P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1680x1024P60;
            if (VESAResolutionRefreshRate1680x1050P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1680x1050P30;
            if (VESAResolutionRefreshRate1680x1050P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1680x1050P60;
            if (VESAResolutionRefreshRate1920x1200P30) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1920x1200P30;
            if (VESAResolutionRefreshRate1920x1200P60) vesaTemp |= (UInt32)VESABitMaps.VESAResolutionRefreshRate1920x1200P60;
            
            // These calls fill offsets 4 to 7, the VESA block that the parser reads second.
            totalBuffer[4] = DCWFDInfoSubElement.GetByteOf(vesaTemp, 0);
            totalBuffer[5] = DCWFDInfoSubElement.GetByteOf(vesaTemp, 1);
            totalBuffer[6] = DCWFDInfoSubElement.GetByteOf(vesaTemp, 2);
            totalBuffer[7] = DCWFDInfoSubElement.GetByteOf(vesaTemp, 3);

            // HH values are ORed together for support of multiple resolutions
            hhTemp = 0x00000000;
            // Example: only 640x360P30 and 960x540P60 true gives 0x40 | 0x200 = 0x240.
            if (HHResolutionRefreshRate800x480P30) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate800x480P30;
            if (HHResolutionRefreshRate800x480P60) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate800x480P60;
            if (HHResolutionRefreshRate854x480P30) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate854x480P30;
            if (HHResolutionRefreshRate854x480P60) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate854x480P60;
            if (HHResolutionRefreshRate864x480P30) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate864x480P30;
            if (HHResolutionRefreshRate864x480P60) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate864x480P60;
            if (HHResolutionRefreshRate640x360P30) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate640x360P30;
            if (HHResolutionRefreshRate640x360P60) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate640x360P60;
            if (HHResolutionRefreshRate960x540P30) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate960x540P30;
            if (HHResolutionRefreshRate960x540P60) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate960x540P60;
            if (HHResolutionRefreshRate848x480P30) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate848x480P30;
            if (HHResolutionRefreshRate848x480P60) hhTemp |= (UInt32)HHBitMaps.HHResolutionRefreshRate848x480P60;
            
            // These calls fill offsets 8 to 11, the HH block.
            totalBuffer[8] = DCWFDInfoSubElement.GetByteOf(hhTemp, 0);
            totalBuffer[9] = DCWFDInfoSubElement.GetByteOf(hhTemp, 1);
            totalBuffer[10] = DCWFDInfoSubElement.GetByteOf(hhTemp, 2);
            totalBuffer[11] = DCWFDInfoSubElement.GetByteOf(hhTemp, 3);

            // native resolution refresh index
            byte threeBits = 0x00;

            // The three members map to 0x00, 0x01 and 0x02. InitObjectFromByteArray tests bit 0
            // first and then bit 1, so each of these bytes decodes back to the member it came
            // from. An enum value outside the three cases matches nothing and leaves 0x00.
            switch (nativeResolutionRefreshRateIndex)
            {
                case NativeResolutionRefreshRateIndexes.IndexToCEA:
                    threeBits = 0x00;
                    break;
                case NativeResolutionRefreshRateIndexes.IndexToVESA:
                    // note this should be 0x00 according
                    // to the specs, but this is actually 0x01
                    // because of a bug in hardware.
                    threeBits = 0x01;
                    break;
                case NativeResolutionRefreshRateIndexes.IndexToHH:
                    threeBits = 0x02;
                    break;

            }

            // processed into byte 12
            totalBuffer[12] = threeBits;

            // threeBits is cleared before reuse for the profile byte; otherwise a native index of
            // 0x01 or 0x02 would be ORed into offset 13.
            threeBits = 0x00;
            // process profile and advance start pointer
            if (this.profileCBP) threeBits |= (byte)ProfileBitMaps.ProfileCBP;
            // With both profile flags true the byte is 0x03, and InitObjectFromByteArray would
            // report both again.
            if (this.profileCHP) threeBits |= (byte)ProfileBitMaps.ProfileCHP;

            // processed in byte 13
            totalBuffer[13] = threeBits;

            // Example: only L3_1 and L4_2 true gives 0x01 | 0x10 = 0x11 at offset 14.
            byte fiveBits = 0x00;
            // process levels

            if (LevelsH264L3_1) fiveBits |= (byte)LevelBitMaps.Level3_1;
            if (LevelsH264L3_2) fiveBits |= (byte)LevelBitMaps.level3_2;
            if (LevelsH264L4) fiveBits |= (byte)LevelBitMaps.Level4;
            if (LevelsH264L4_1) fiveBits |= (byte)LevelBitMaps.Level4_1;
            // Only bits 0 to 4 can be set here, so bits 5 to 7 of offset 14 always go out as zero.
            if (LevelsH264L4_2) fiveBits |= (byte)LevelBitMaps.Level4_2;

            // processed in byte 14
            totalBuffer[14] = fiveBits;

            // process latency and advance start pointer
            totalBuffer[15] = (byte)latencyField;

            // process slicing and advance start pointer.
            // this is the minimum slice size, this is a two byte
            // field so it goes from 0x[?][?]
            totalBuffer[16] = (byte)(((UInt16)minSliceSizeField) >> 8);
            // The cast to UInt16 keeps the low 16 bits. The high byte goes to offset 16 and the
            // low byte (% 256) to offset 17, so 300 is sent as 01 2C, and InitObjectFromByteArray
            // turns that back into 300.
            totalBuffer[17] = (byte)(((UInt16)minSliceSizeField) % 256);

            // process encoding parameters and advance start
            // pointer
            UInt16 twoBytes;
            // The ratio is shifted into bits 10 to 12 and then masked with 0x1C00, so only its low
            // three bits survive. A ratio of 9 gives 9 << 10 = 0x2400, which & 0x1C00 = 0x0400 and
            // reads back as 1.
            twoBytes = (UInt16)((sliceEncodingParRatioOfMaxMinSliceSize << 10));
            // The count is masked to 10 bits before the OR, so the two parts cannot overlap. Ratio
            // 3 and count 5 give 0x0C05, the word that InitObjectFromByteArray splits back into 3
            // and 5.
            twoBytes = (UInt16)((twoBytes & 0x1C00) | (sliceEncodingParAllowedNumberSlicesPerPictureMinus1 & 0x03FF)); 

            // processed here in the big endian version
            // highest bits are set to zero by masking
            // with other bits being or'ed together from software settings
            totalBuffer[18] = (byte)((twoBytes) >> 8);
            // High byte goes to offset 18 and low byte to offset 19, the order
            // InitObjectFromByteArray expects.
            totalBuffer[19] = (byte)(twoBytes % 256);

            // process video frame control and advance start
            // pointer
            fiveBits = 0x00;
            // here we need to process the values of videoFrameRateControlSupported
            // videoFrameRateControlAllowedTimeInterval and videoFrameRateControlChangeSupported
            fiveBits = (videoFrameRateControlSupported != true) ? (byte)((fiveBits | 0x00)) : (byte)(fiveBits | (byte)0x01);

           // The interval is shifted into bits 1 to 3 and masked with 0x0E, keeping only its low
           // three bits. Interval 3 gives 0x06, and with both booleans true the finished byte is
           // 0x17.
           fiveBits = (byte)(((videoFrameRateControlAllowedTimeInterval << 1) & 0x0E) | fiveBits);

            // Bit 4 is ORed in last. The three parts occupy separate bits, so the order of these
            // steps does not change the result.
            fiveBits = (videoFrameRateControlChangeSupported != true) ? (byte)((fiveBits | 0x00)) : (byte)(fiveBits | (byte)0x10);

            // process in last byte
            totalBuffer[20] = fiveBits;

            // A new array is built on each call, so a caller can keep or change it without
            // affecting this object's fields.
            return totalBuffer;

        }
        #endregion
    }
}
