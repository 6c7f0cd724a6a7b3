/*
 * Gathers hardware and system facts on Windows and reads or changes the display topology. CPU,
 * operating-system, video-adapter, WinSAT-score and network-adapter data come from WMI queries.
 * Each query catches every exception, prints its message to the console and returns whatever was
 * filled in before the failure. The current topology is read with QueryDisplayConfig after
 * GetDisplayConfigBufferSizes gives the buffer counts; it is changed by launching
 * DisplaySwitch.exe through ShellExecute, and monitor rectangles come from EnumDisplayMonitors. No
 * state is kept between calls: each property read runs its query again and returns a new object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using System.Security;

namespace Pritebex.Hardware
{
    /// <summary>
    /// Two reads of the same property run two separate queries and can return different values,
    /// such as free memory or the current topology.
    /// </summary>
    public static class SystemProperties
    {
        /// <summary>
        /// Each read builds a new CPUInfo, so keep the result when several fields are needed
        /// instead of reading this property again.
        /// </summary>
        public static CPUInfo CPUInfo
        {
            get { return GetCPUInfo(); }
        }
        /// <summary>
        /// Copies fields from each Win32_Processor instance. When there are several instances, the
        /// loop overwrites the fields and the last instance's values remain.
        /// </summary>
        private static CPUInfo GetCPUInfo()
        {
            CPUInfo info = new CPUInfo();
            // Set before the try, so the logical processor count is present even when the WMI
            // query fails.
            info.CPUProcessorCount = Environment.ProcessorCount;

            try
            {
                using (ManagementClass wmiClass = new ManagementClass("Win32_Processor"))
                {
                    using (ManagementObjectCollection moc = wmiClass.GetInstances())
                    {
                        foreach (ManagementObject mo in moc)
                        {
                            // ToString on a property that WMI returns as null throws. Control then
                            // jumps to the catch below, and fields later in this block keep their
                            // defaults.
                            info.CPUName = mo["Name"].ToString();
                            info.CPUID = mo["ProcessorId"].ToString();
                            info.CPUManufacturer = mo["Manufacturer"].ToString();
                            // These casts unbox the WMI value. A null or differently typed value
                            // throws, and the fields assigned before it keep the values already
                            // copied.
                            info.CPUCurrentClockSpeed = (uint)mo["CurrentClockSpeed"];
                            info.CPUMaxClockSpeed = (uint)mo["MaxClockSpeed"];

                            // Disposes each instance as soon as its fields are copied; the
                            // enclosing using disposes the collection.
                            mo.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is only written to the console. Callers get the partly filled object,
                // and the result does not show that the query failed.
                Console.WriteLine("WMI get Class Win32_Processor Exception:" + e.Message);
            }

            return info;
        }



        //get display mode enum
        public static DisplayMode DisplayMode
        {
            // Casts the native topology value straight to DisplayMode, which works because the
            // four topology values equal its members numerically: EXTEND, 4, reads as Extend. A -1
            // from a failed query becomes Unknow, and a 0 from a failed buffer-size call becomes
            // an unnamed DisplayMode value.
            get
            {
                return (DisplayMode)SafeNativeMethods.GetDisplayMode();
            }
            set
            {
                // Extend (4) is cast to the native value 4 and so selects the /extend argument.
                // The bool from SetDisplayMode is dropped. ShellExecute starts a separate process
                // and does not wait for it, so reading the getter right away may still show the
                // old mode.
                SafeNativeMethods.SetDisplayMode((SafeNativeMethods.DISPLAYCONFIG_TOPOLOGY_ID)value);
            }
        }



        //get all display region
        public static List<RECT> DisplayRegion
        {
            get
            {
                // Each read enumerates the monitors again and returns a new list.
                return SafeNativeMethods.GetDisplayRegion();
            }
            private set { }
        }

        public static SystemInfo SystemInfo
        {
            get { return GetSystemInfo(); }
        }

        /// <summary>
        /// OSVersion comes from the runtime before the WMI query, so it is set even if
        /// Win32_OperatingSystem cannot be read. With several instances, the last one's values
        /// remain.
        /// </summary>
        public static SystemInfo GetSystemInfo()
        {
            SystemInfo info = new SystemInfo();
            info.OSVersion = Environment.OSVersion.ToString();
            try
            {
                using (ManagementClass wmiClass = new ManagementClass("Win32_OperatingSystem"))
                {
                    using (ManagementObjectCollection moc = wmiClass.GetInstances())
                    {
                        foreach (ManagementObject mo in moc)
                        {
                            info.OSName = mo["Caption"].ToString();
                            // Unboxing to ulong needs the WMI value to be a UInt64. A null or
                            // other type throws, leaving this field and the later ones unset. The
                            // memory figures are stored without unit conversion.
                            info.TotalPhysicalMemory = (ulong)mo["TotalVisibleMemorySize"];
                            info.FreePhysicalMemory = (ulong)mo["FreePhysicalMemory"];
                            // No memory type is queried. Each successful pass sets this fixed
                            // text, so it stays null only when the query fails before this line.
                            info.PhysicalMemoryType = "unknown";

                            mo.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("WMI get Class Win32_OperatingSystem Exception:" + e.Message);
            }
            return info;
        }



        /// <summary>
        /// Builds one VideoAdapterInfo per Win32_VideoController instance, in the order WMI
        /// enumerates them. An empty list means either no instances or a failure before the first
        /// one was added.
        /// </summary>
        public static List<VideoAdapterInfo> GetVideoAdapterInfoList()
        {
            List<VideoAdapterInfo> result = new List<VideoAdapterInfo>();
            try
            {

                using (ManagementClass wmiClass = new ManagementClass("Win32_VideoController"))
                {
                    using (ManagementObjectCollection moc = wmiClass.GetInstances())
                    {
                        foreach (ManagementObject mo in moc)
                        {
                            VideoAdapterInfo OneInfo = new VideoAdapterInfo();

                            // If filling throws, this adapter is never added, and the catch
                            // returns the adapters collected so far.
                            FillVideoAdapterInfo(OneInfo, mo);

                            result.Add(OneInfo);
                            // Disposing after Add is fine because the VideoAdapterInfo holds only
                            // copied strings, not the ManagementObject.
                            mo.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("WMI get Class Win32_VideoController Exception:" + e.Message);
            }
            return result;
        }


        /// <summary>
        /// Same result as GetVideoAdapterInfoList; every read runs the query again.
        /// </summary>
        public static List<VideoAdapterInfo> VideoAdapterInfoList
        {
            get
            {
                return GetVideoAdapterInfoList();
            }
        }



        /// <summary>
        /// Runs the full adapter query on each read, so two field reads through this property query
        /// WMI twice.
        /// </summary>
        public static VideoAdapterInfo videoAdapterInfo
        {
            get
            {
                List<VideoAdapterInfo> videoAdapterInfos = GetVideoAdapterInfoList();

                // The first adapter, or null when the WMI query returns no adapters or fails,
                // since that yields an empty list.
                return videoAdapterInfos.Count > 0 ? videoAdapterInfos[0] : null;
            }
        }

        /// <summary>
        /// Copies each named property of one Win32_VideoController object into the matching string
        /// property. A null value becomes an empty string, so "" marks a WMI null and null marks a
        /// field never filled. Every value becomes its ToString text: numbers in decimal form, and
        /// an array value as its .NET type name rather than its elements. Each name is looked up
        /// twice, once for the test and once for the value. The Properties indexer throws for a
        /// name the class lacks, which stops the fill partway.
        /// </summary>
        public static void FillVideoAdapterInfo(
            VideoAdapterInfo OneInfo, ManagementObject mo)
        {
            OneInfo.AcceleratorCapabilities =
                mo.Properties["AcceleratorCapabilities"].Value != null ?
                mo.Properties["AcceleratorCapabilities"].Value.ToString() : "";
            OneInfo.AdapterCompatibility =
                mo.Properties["AdapterCompatibility"].Value != null ?
                mo.Properties["AdapterCompatibility"].Value.ToString() : "";
            OneInfo.AdapterDACType =
                mo.Properties["AdapterDACType"].Value != null ?
                mo.Properties["AdapterDACType"].Value.ToString() : "";
            // Kept as text, like every field here; parse it before doing arithmetic.
            OneInfo.AdapterRAM =
                mo.Properties["AdapterRAM"].Value != null ?
                mo.Properties["AdapterRAM"].Value.ToString() : "";
            OneInfo.Availability =
                mo.Properties["Availability"].Value != null ?
                mo.Properties["Availability"].Value.ToString() : "";
            OneInfo.CapabilityDescriptions =
                mo.Properties["CapabilityDescriptions"].Value != null ?
                mo.Properties["CapabilityDescriptions"].Value.ToString() : "";
            OneInfo.Caption =
                mo.Properties["Caption"].Value != null ?
                mo.Properties["Caption"].Value.ToString() : "";
            OneInfo.ColorTableEntries =
                mo.Properties["ColorTableEntries"].Value != null ?
                mo.Properties["ColorTableEntries"].Value.ToString() : "";
            OneInfo.ConfigManagerErrorCode =
                mo.Properties["ConfigManagerErrorCode"].Value != null ?
                mo.Properties["ConfigManagerErrorCode"].Value.ToString() : "";
            OneInfo.ConfigManagerUserConfig =
                mo.Properties["ConfigManagerUserConfig"].Value != null ?
                mo.Properties["ConfigManagerUserConfig"].Value.ToString() : "";
            OneInfo.CreationClassName =
                mo.Properties["CreationClassName"].Value != null ?
                mo.Properties["CreationClassName"].Value.ToString() : "";
            OneInfo.CurrentBitsPerPixel =
                mo.Properties["CurrentBitsPerPixel"].Value != null ?
                mo.Properties["CurrentBitsPerPixel"].Value.ToString() : "";
            OneInfo.CurrentHorizontalResolution =
                mo.Properties["CurrentHorizontalResolution"].Value != null ?
                mo.Properties["CurrentHorizontalResolution"].Value.ToString() : "";
            OneInfo.CurrentNumberOfColors =
                mo.Properties["CurrentNumberOfColors"].Value != null
                ? mo.Properties["CurrentNumberOfColors"].Value.ToString() : "";
            OneInfo.CurrentNumberOfColumns =
                mo.Properties["CurrentNumberOfColumns"].Value != null ?
                mo.Properties["CurrentNumberOfColumns"].Value.ToString() : "";
            OneInfo.CurrentNumberOfRows =
                mo.Properties["CurrentNumberOfRows"].Value != null ?
                mo.Properties["CurrentNumberOfRows"].Value.ToString() : "";
            OneInfo.CurrentRefreshRate =
                mo.Properties["CurrentRefreshRate"].Value != null ?
                mo.Properties["CurrentRefreshRate"].Value.ToString() : "";
            OneInfo.CurrentScanMode =
                mo.Properties["CurrentScanMode"].Value != null ?
                mo.Properties["CurrentScanMode"].Value.ToString() : "";
            OneInfo.CurrentVerticalResolution =
                mo.Properties["CurrentVerticalResolution"].Value != null ?
                mo.Properties["CurrentVerticalResolution"].Value.ToString() : "";
            OneInfo.Description =
                mo.Properties["Description"].Value != null ?
                mo.Properties["Description"].Value.ToString() : "";
            OneInfo.DeviceID =
                mo.Properties["DeviceID"].Value != null ?
                mo.Properties["DeviceID"].Value.ToString() : "";
            OneInfo.DeviceSpecificPens =
                mo.Properties["DeviceSpecificPens"].Value != null ?
                mo.Properties["DeviceSpecificPens"].Value.ToString() : "";
            OneInfo.DitherType =
                mo.Properties["DitherType"].Value != null ?
                mo.Properties["DitherType"].Value.ToString() : "";
            // DriverDate, InstallDate and TimeOfLastReset stay in the text form WMI returns;
            // nothing parses them into DateTime.
            OneInfo.DriverDate =
                mo.Properties["DriverDate"].Value != null ?
                mo.Properties["DriverDate"].Value.ToString() : "";
            OneInfo.DriverVersion =
                mo.Properties["DriverVersion"].Value != null ?
                mo.Properties["DriverVersion"].Value.ToString() : "";
            OneInfo.ErrorCleared =
                mo.Properties["ErrorCleared"].Value != null ?
                mo.Properties["ErrorCleared"].Value.ToString() : "";
            OneInfo.ErrorDescription =
                mo.Properties["ErrorDescription"].Value != null ?
                mo.Properties["ErrorDescription"].Value.ToString() : "";
            OneInfo.ICMIntent =
                mo.Properties["ICMIntent"].Value != null ?
                mo.Properties["ICMIntent"].Value.ToString() : "";
            OneInfo.ICMMethod =
                mo.Properties["ICMMethod"].Value != null ?
                mo.Properties["ICMMethod"].Value.ToString() : "";
            OneInfo.InfFilename =
                mo.Properties["InfFilename"].Value != null ?
                mo.Properties["InfFilename"].Value.ToString() : "";
            OneInfo.InfSection =
                mo.Properties["InfSection"].Value != null ?
                mo.Properties["InfSection"].Value.ToString() : "";
            OneInfo.InstallDate =
                mo.Properties["InstallDate"].Value != null ?
                mo.Properties["InstallDate"].Value.ToString() : "";
            OneInfo.InstalledDisplayDrivers =
                mo.Properties["InstalledDisplayDrivers"].Value != null ?
                mo.Properties["InstalledDisplayDrivers"].Value.ToString() : "";
            OneInfo.LastErrorCode =
                mo.Properties["LastErrorCode"].Value != null ?
                mo.Properties["LastErrorCode"].Value.ToString() : "";
            OneInfo.MaxMemorySupported =
                mo.Properties["MaxMemorySupported"].Value != null ?
                mo.Properties["MaxMemorySupported"].Value.ToString() : "";
            OneInfo.MaxNumberControlled =
                mo.Properties["MaxNumberControlled"].Value != null ?
                mo.Properties["MaxNumberControlled"].Value.ToString() : "";
            OneInfo.MaxRefreshRate =
                mo.Properties["MaxRefreshRate"].Value != null ?
                mo.Properties["MaxRefreshRate"].Value.ToString() : "";
            OneInfo.MinRefreshRate =
                mo.Properties["MinRefreshRate"].Value != null ?
                mo.Properties["MinRefreshRate"].Value.ToString() : "";
            OneInfo.Monochrome =
                mo.Properties["Monochrome"].Value != null ?
                mo.Properties["Monochrome"].Value.ToString() : "";
            OneInfo.Name =
                mo.Properties["Name"].Value != null ?
                mo.Properties["Name"].Value.ToString() : "";
            OneInfo.NumberOfColorPlanes =
                mo.Properties["NumberOfColorPlanes"].Value != null ?
                mo.Properties["NumberOfColorPlanes"].Value.ToString() : "";
            OneInfo.NumberOfVideoPages =
                mo.Properties["NumberOfVideoPages"].Value != null ?
                mo.Properties["NumberOfVideoPages"].Value.ToString() : "";
            OneInfo.PNPDeviceID =
                mo.Properties["PNPDeviceID"].Value != null ?
                mo.Properties["PNPDeviceID"].Value.ToString() : "";
            OneInfo.PowerManagementCapabilities =
                mo.Properties["PowerManagementCapabilities"].Value != null ?
                mo.Properties["PowerManagementCapabilities"].Value.ToString() : "";
            OneInfo.PowerManagementSupported =
                mo.Properties["PowerManagementSupported"].Value != null ?
                mo.Properties["PowerManagementSupported"].Value.ToString() : "";
            OneInfo.ProtocolSupported =
                mo.Properties["ProtocolSupported"].Value != null ?
                mo.Properties["ProtocolSupported"].Value.ToString() : "";
            OneInfo.ReservedSystemPaletteEntries =
                mo.Properties["ReservedSystemPaletteEntries"].Value != null ?
                mo.Properties["ReservedSystemPaletteEntries"].Value.ToString() : "";
            OneInfo.SpecificationVersion =
                mo.Properties["SpecificationVersion"].Value != null ?
                mo.Properties["SpecificationVersion"].Value.ToString() : "";
            OneInfo.Status =
                mo.Properties["Status"].Value != null ?
                mo.Properties["Status"].Value.ToString() : "";
            OneInfo.StatusInfo =
                mo.Properties["StatusInfo"].Value != null ?
                mo.Properties["StatusInfo"].Value.ToString() : "";
            OneInfo.SystemCreationClassName =
                mo.Properties["SystemCreationClassName"].Value != null ?
                mo.Properties["SystemCreationClassName"].Value.ToString() : "";
            OneInfo.SystemName =
                mo.Properties["SystemName"].Value != null ?
                mo.Properties["SystemName"].Value.ToString() : "";
            OneInfo.SystemPaletteEntries =
                mo.Properties["SystemPaletteEntries"].Value != null ?
                mo.Properties["SystemPaletteEntries"].Value.ToString() : "";
            OneInfo.TimeOfLastReset =
                mo.Properties["TimeOfLastReset"].Value != null ?
                mo.Properties["TimeOfLastReset"].Value.ToString() : "";
            OneInfo.VideoArchitecture =
                mo.Properties["VideoArchitecture"].Value != null ?
                mo.Properties["VideoArchitecture"].Value.ToString() : "";
            OneInfo.VideoMemoryType =
                mo.Properties["VideoMemoryType"].Value != null ?
                mo.Properties["VideoMemoryType"].Value.ToString() : "";
            OneInfo.VideoMode =
                mo.Properties["VideoMode"].Value != null ?
                mo.Properties["VideoMode"].Value.ToString() : "";
            OneInfo.VideoModeDescription =
                mo.Properties["VideoModeDescription"].Value != null ?
                mo.Properties["VideoModeDescription"].Value.ToString() : "";
            OneInfo.VideoProcessor =
                mo.Properties["VideoProcessor"].Value != null ?
                mo.Properties["VideoProcessor"].Value.ToString() : "";
        }

        /// <summary>
        /// Reads only the first Win32_WinSat instance, through an explicit enumerator. When there
        /// is none, every field stays null; when the instance has a null property, that field
        /// becomes an empty string.
        /// </summary>
        public static WEIInfo GetWEIInfo()
        {
            WEIInfo info = new WEIInfo();
            try
            {

                using (ManagementClass wmiClass = new ManagementClass("Win32_WinSat"))
                {
                    using (ManagementObjectCollection moc = wmiClass.GetInstances())
                    {
                        IEnumerator enumerator = moc.GetEnumerator();

                        if (enumerator.MoveNext())
                        {
                            // The as cast gives null for an element that is not a
                            // ManagementObject. The next line then throws, and the catch returns
                            // the info unfilled.
                            ManagementObject mo = enumerator.Current as ManagementObject;
                            info.CPUScore =
                                mo.Properties["CPUScore"].Value != null ?
                                mo.Properties["CPUScore"].Value.ToString() : "";

                            info.D3DScore =
                                mo.Properties["D3DScore"].Value != null ?
                                mo.Properties["D3DScore"].Value.ToString() : "";

                            info.DiskScore =
                                mo.Properties["DiskScore"].Value != null ?
                                mo.Properties["DiskScore"].Value.ToString() : "";

                            info.GraphicsScore =
                                mo.Properties["GraphicsScore"].Value != null ?
                                mo.Properties["GraphicsScore"].Value.ToString() : "";

                            info.MemoryScore =
                                mo.Properties["MemoryScore"].Value != null ?
                                mo.Properties["MemoryScore"].Value.ToString() : "";

                            info.TimeTaken =
                                mo.Properties["TimeTaken"].Value != null ?
                                mo.Properties["TimeTaken"].Value.ToString() : "";

                            info.WinSATAssessmentState =
                                mo.Properties["WinSATAssessmentState"].Value != null ?
                                mo.Properties["WinSATAssessmentState"].Value.ToString() : "";

                            info.WinSPRLevel =
                                mo.Properties["WinSPRLevel"].Value != null ?
                                mo.Properties["WinSPRLevel"].Value.ToString() : "";

                            // Only this first instance is disposed here; the collection is
                            // disposed by its using block.
                            mo.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {

                Console.WriteLine("WMI get Class Win32_WinSat Exception:" + e.Message);
            }
            return info;
        }

        /// <summary>
        /// Runs the WinSat query on every read.
        /// </summary>
        public static WEIInfo WEIInfo
        {
            get { return GetWEIInfo(); }
        }

        /// <summary>
        /// Runs the network-adapter query on every read.
        /// </summary>
        public static WifiAdapterInfo WifiAdapterInfo
        {
            get { return GetWifiAdapterInfo(); }
        }

        /// <summary>
        /// Selects physical adapters with AdapterTypeID 0 whose Name contains the text between the
        /// % signs. When several match, the loop overwrites the fields and the last one remains.
        /// When none match, AdapterName stays null and Speed stays 0.
        /// </summary>
        public static WifiAdapterInfo GetWifiAdapterInfo()
        {
            WifiAdapterInfo info = new WifiAdapterInfo();
            try
            {
                SelectQuery query = new SelectQuery(
                    "SELECT * FROM Win32_NetworkAdapter WHERE (PhysicalAdapter=true AND AdapterTypeID=0 AND Name LIKE '%pritebex%')");
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    using (ManagementObjectCollection queryCollection = searcher.Get())
                    {
                        foreach (ManagementObject adapter in queryCollection)
                        {
                            // Speed is unboxed as ulong. A null or non-UInt64 value throws before
                            // AdapterName is set, so both fields keep their earlier values.
                            info.Speed = (ulong)adapter["Speed"];
                            info.AdapterName = adapter["Name"].ToString();

                            // Disposed inside the loop; the searcher and the collection are
                            // disposed by their using blocks.
                            adapter.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("WMI get Class Win32_NetworkAdapter Exception:" + e.Message);
            }
            return info;
        }



        //consts , vars, structs, methods, etc. you have use when quering the APIs
        [SuppressUnmanagedCodeSecurity]
        internal static class SafeNativeMethods
        {
            //size
            private const UInt32 SIZE_OF_DISPLAYCONFIG_PATH_INFO = 72;
            /// <summary>
            /// Bytes per element, used to size the unmanaged buffers. With 2 paths and 4 modes, the
            /// buffers are 2 × 72 = 144 and 4 × 64 = 256 bytes.
            /// </summary>
            private const UInt32 SIZE_OF_DISPLAYCONFIG_MODE_INFO = 64;


            //flags
            private const UInt32 QDC_ALL_PATHS = 0x00000001;
            /// <summary>
            /// QDC_ALL_PATHS is used for the size query and QDC_DATABASE_CURRENT for the topology
            /// query. The counts from the first call serve as the buffer capacities for the second.
            /// </summary>
            private const UInt32 QDC_DATABASE_CURRENT = 0x00000004;

            //topology
            public enum DISPLAYCONFIG_TOPOLOGY_ID
            {
                /// <summary>
                /// These values equal the DisplayMode members one for one: 1 Computer, 2 Duplicate,
                /// 4 Extend, 8 Projector. The casts in the DisplayMode property rely on this.
                /// </summary>
                DISPLAYCONFIG_TOPOLOGY_INTERNAL = 0x00000001,
                DISPLAYCONFIG_TOPOLOGY_CLONE = 0x00000002,
                DISPLAYCONFIG_TOPOLOGY_EXTEND = 0x00000004,
                DISPLAYCONFIG_TOPOLOGY_EXTERNAL = 0x00000008,
                /// <summary>
                /// Serves in this class as the failure marker. It equals -1, which DisplayMode
                /// names Unknow.
                /// </summary>
                DISPLAYCONFIG_TOPOLOGY_FORCE_UINT32 = -1
            }



            #region "get current display mode"

            /// <summary>
            /// Returns 0 on success and writes the two element counts, which the caller multiplies
            /// by the sizes above.
            /// </summary>
            [DllImport("user32.dll", EntryPoint = "GetDisplayConfigBufferSizes", CharSet = CharSet.Unicode)]
            private static extern Int32 GetDisplayConfigBufferSizes(
                [In()] UInt32 flags,
                out UInt32 numPathArrayElements,
                out UInt32 numModeArrayElements);


            /// <summary>
            /// The arrays are raw IntPtr buffers, so the caller must allocate enough bytes. Only
            /// the topology id is read afterwards; the buffer contents are never parsed.
            /// </summary>
            [DllImport("user32.dll", EntryPoint = "QueryDisplayConfig", CharSet = CharSet.Unicode)]

            private static extern Int32 QueryDisplayConfig(
                [In()] UInt32 flags,
                ref UInt32 numPathArrayElements,
                IntPtr pathArray,
                ref UInt32 numModeArrayElements,
                IntPtr modeArray,
                ref DISPLAYCONFIG_TOPOLOGY_ID currentTopologyId);


            #endregion "get current display mode"

            #region "set current display mode"
            [DllImport("user32.dll", EntryPoint = "SetDisplayConfig", CharSet = CharSet.Unicode)]
            static extern Int32 SetDisplayConfig(
               UInt32 numPathArrayElements,
               IntPtr pathArray,
               UInt32 numModeArrayElements,
               IntPtr modeArray,
               UInt32 flags
              );


            /// <summary>
            /// ShellExecute returns a value above 32 on success, which SetDisplayMode tests.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("shell32.dll ", EntryPoint = "ShellExecute")]
            public static extern int ShellExecute(System.IntPtr hwnd, string lpszOp, string lpszFile, string lpszParams, string lpszDir, int FsShowCmd);

            #endregion "set current display mode"


            #region "Get all display position"
            /// <summary>
            /// The callback runs once per monitor before this call returns, so a delegate created
            /// for the call stays reachable for as long as it is used.
            /// </summary>
            [DllImport("user32.dll")]
            private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);
            #endregion



            /// <summary>
            /// Sizes, allocates and fills the display-config buffers only to obtain the current
            /// topology id. Returns the topology on success. Returns FORCE_UINT32 (-1) when
            /// QueryDisplayConfig fails or an exception occurs before it writes the id. Returns 0
            /// when the buffer sizes cannot be read.
            /// </summary>
            public static DISPLAYCONFIG_TOPOLOGY_ID GetDisplayMode()
            {

                Int32 result;
                UInt32 numPathArrayElements = 0;
                UInt32 numModeArrayElements = 0;
                IntPtr p_PathInfoArray = IntPtr.Zero;
                IntPtr p_ModeInfoArray = IntPtr.Zero;
                // Starts at the failure marker, so any exit through the empty catch reports -1.
                DISPLAYCONFIG_TOPOLOGY_ID currentTopologyId = DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_FORCE_UINT32;
                try
                {

                    // Get Buffer
                    result = GetDisplayConfigBufferSizes(QDC_ALL_PATHS, out numPathArrayElements, out numModeArrayElements);

                    // If the buffer sizes cannot be read, the result is 0, which matches no
                    // DisplayMode member. If only the query fails, the result is FORCE_UINT32
                    // (-1), which DisplayMode reports as Unknow. Callers can tell these two cases
                    // apart.
                    if (result != 0)
                        return (DISPLAYCONFIG_TOPOLOGY_ID)(0);

                    //alloc buffer
                    p_PathInfoArray = Marshal.AllocHGlobal((int)numPathArrayElements * (int)SIZE_OF_DISPLAYCONFIG_PATH_INFO);
                    // The counts are cast to int before multiplying, so the byte count is computed
                    // in int.
                    p_ModeInfoArray = Marshal.AllocHGlobal((int)numModeArrayElements * (int)SIZE_OF_DISPLAYCONFIG_MODE_INFO);

                    // The counts are passed by ref, so the call can update them with the numbers
                    // it actually wrote.
                    result = QueryDisplayConfig(QDC_DATABASE_CURRENT, ref numPathArrayElements, p_PathInfoArray,
                                                       ref numModeArrayElements, p_ModeInfoArray, ref currentTopologyId);


                    // A nonzero return discards whatever id was written, so a failed query never
                    // reports a topology.
                    if (result != 0)
                        currentTopologyId = DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_FORCE_UINT32;


                    // Only the id is needed, and it is already copied into a managed variable, so
                    // the buffers can be released here.
                    Marshal.FreeHGlobal(p_PathInfoArray);
                    Marshal.FreeHGlobal(p_ModeInfoArray);
                }
                catch (Exception)
                {


                }
                return currentTopologyId;
            }



            /// <summary>
            /// Maps the topology to a DisplaySwitch.exe argument and launches the program from the
            /// system folder with show command 0. Returns true when ShellExecute reports a value
            /// above 32, otherwise false. True means only that the program started, not that the
            /// topology changed.
            /// </summary>
            public static bool SetDisplayMode(DISPLAYCONFIG_TOPOLOGY_ID mode)
            {
                int result = 0;
                string lpszParams = "";

                // Environment.SpecialFolder.System gives a path without a trailing backslash,
                // which is why one is added before the file name.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.System);
                path += @"\DisplaySwitch.exe";


                // Any other value, such as FORCE_UINT32 or 0, leaves the arguments empty, so
                // DisplaySwitch.exe runs with none.
                switch (mode)
                {
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_INTERNAL:
                        lpszParams = "/internal";
                        break;
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_CLONE:
                        lpszParams = "/clone";
                        break;
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_EXTEND:
                        lpszParams = "/extend";
                        break;
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_EXTERNAL:
                        lpszParams = "/external";
                        break;
                }

                try
                {
                    result = ShellExecute(IntPtr.Zero, "open", path, lpszParams, null, 0);
                    // An exception from the call, or a result of 32 or less, falls through to
                    // return false.
                    if (result > 32) return true;
                }
                catch (Exception)
                {

                }
                return false;
            }

            /// <summary>
            /// Collects each monitor's rectangle in the order EnumDisplayMonitors reports them. The
            /// Boolean result of the call is not checked, so a failed enumeration yields an empty
            /// or partial list.
            /// </summary>
            public static List<RECT> GetDisplayRegion()
            {
                List<RECT> regions = new List<RECT>();
                EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (IntPtr hMonitor,
                        IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData) =>
                        {
                            // RECT is a struct, so Add stores a copy, and the list does not depend
                            // on native memory after the callback returns.
                            regions.Add(lprcMonitor);
                            // Returning true asks for the next monitor; false would stop the
                            // enumeration early.
                            return true;
                        }, IntPtr.Zero);
                return regions;
            }

            // 委托方法
            private delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData);
        }

        /// <summary>
        /// A plain holder for Win32_VideoController fields, all stored as strings. Only
        /// FillVideoAdapterInfo sets them, through the internal setters.
        /// </summary>
        public class VideoAdapterInfo
        {
            public string AcceleratorCapabilities { get; internal set; }
            public string AdapterCompatibility { get; internal set; }
            public string AdapterDACType { get; internal set; }
            public string AdapterRAM { get; internal set; }
            public string Availability { get; internal set; }
            public string CapabilityDescriptions { get; internal set; }
            public string Caption { get; internal set; }
            public string ColorTableEntries { get; internal set; }
            public string ConfigManagerErrorCode { get; internal set; }
            public string ConfigManagerUserConfig { get; internal set; }
            public string CreationClassName { get; internal set; }
            public string CurrentBitsPerPixel { get; internal set; }
            public string CurrentHorizontalResolution { get; internal set; }
            public string CurrentNumberOfColors { get; internal set; }
            public string CurrentNumberOfColumns { get; internal set; }
            public string CurrentNumberOfRows { get; internal set; }
            public string CurrentRefreshRate { get; internal set; }
            public string CurrentScanMode { get; internal set; }
            public string CurrentVerticalResolution { get; internal set; }
            public string Description { get; internal set; }
            public string DeviceID { get; internal set; }
            public string DeviceSpecificPens { get; internal set; }
            public string DitherType { get; internal set; }
            public string DriverDate { get; internal set; }
            public string DriverVersion { get; internal set; }
            public string ErrorCleared { get; internal set; }
            public string ErrorDescription { get; internal set; }
            public string ICMIntent { get; internal set; }
            public string ICMMethod { get; internal set; }
            public string InfFilename { get; internal set; }
            public string InfSection { get; internal set; }
            public string InstallDate { get; internal set; }
            public string InstalledDisplayDrivers { get; internal set; }
            public string LastErrorCode { get; internal set; }
            public string MaxMemorySupported { get; internal set; }
            public string MaxNumberControlled { get; internal set; }
            public string MaxRefreshRate { get; internal set; }
            public string MinRefreshRate { get; internal set; }
            public string Monochrome { get; internal set; }
            public string Name { get; internal set; }
            public string NumberOfColorPlanes { get; internal set; }
            public string NumberOfVideoPages { get; internal set; }
            public string PNPDeviceID { get; internal set; }
            public string PowerManagementCapabilities { get; internal set; }
            public string PowerManagementSupported { get; internal set; }
            public string ProtocolSupported { get; internal set; }
            public string ReservedSystemPaletteEntries { get; internal set; }
            public string SpecificationVersion { get; internal set; }
            public string Status { get; internal set; }
            public string StatusInfo { get; internal set; }
            public string SystemCreationClassName { get; internal set; }
            public string SystemName { get; internal set; }
            public string SystemPaletteEntries { get; internal set; }
            public string TimeOfLastReset { get; internal set; }
            public string VideoArchitecture { get; internal set; }
            public string VideoMemoryType { get; internal set; }
            public string VideoMode { get; internal set; }
            public string VideoModeDescription { get; internal set; }
            public string VideoProcessor { get; internal set; }
        }

    }




    /// <summary>
    /// Result of GetCPUInfo. The setters are internal, so code outside the assembly can only read
    /// the values.
    /// </summary>
    public class CPUInfo
    {
        public string CPUName { get; internal set; }           //CPU NAMEs : including CPU Frequency
        public string CPUID { get; internal set; }
        /// <summary>
        /// Filled from Environment.ProcessorCount rather than WMI, so it is set even when the other
        /// fields are not.
        /// </summary>
        public int CPUProcessorCount { get; internal set; }
        public string CPUManufacturer { get; internal set; }
        /// <summary>
        /// Clock speeds are copied from WMI without conversion; both are 0 when the query fails
        /// before reaching them.
        /// </summary>
        public UInt32 CPUCurrentClockSpeed { get; internal set; }
        public UInt32 CPUMaxClockSpeed { get; internal set; }
    }


    /// <summary>
    /// Result of GetSystemInfo; a field is null or 0 when the query failed before setting it.
    /// </summary>
    public class SystemInfo
    {
        public string OSName { get; internal set; }
        public string OSVersion { get; internal set; }
        /// <summary>
        /// Raw WMI values from TotalVisibleMemorySize and FreePhysicalMemory, both in the unit WMI
        /// reports.
        /// </summary>
        public UInt64 TotalPhysicalMemory { get; internal set; }
        public UInt64 FreePhysicalMemory { get; internal set; }
        public string PhysicalMemoryType { get; internal set; }
    }

    /// <summary>
    /// The numbers mirror the native topology ids, so casts in both directions keep their meaning.
    /// </summary>
    public enum DisplayMode
    {
        Computer = 0x0001,
        Duplicate = 0x0002,
        Extend = 0x0004,
        Projector = 0x0008,
        /// <summary>
        /// Matches the -1 failure marker from GetDisplayMode.
        /// </summary>
        Unknow = -1,

        // The names the desktop app uses: the primary desktop mirrored, or the desktop extended.
        Primary = Duplicate,
        /// <summary>
        /// These aliases share numbers with Duplicate and Extend. A switch cannot list both names
        /// of a pair, and ToString on such a value may give either name.
        /// </summary>
        Extended = Extend
    }

    /// <summary>
    /// Result of GetWEIInfo; every score is the text of a WMI value.
    /// </summary>
    public class WEIInfo
    {
        public string CPUScore { get; internal set; }
        public string D3DScore { get; internal set; }
        public string DiskScore { get; internal set; }
        public string GraphicsScore { get; internal set; }
        public string MemoryScore { get; internal set; }
        public string TimeTaken { get; internal set; }
        public string WinSATAssessmentState { get; internal set; }
        public string WinSPRLevel { get; internal set; }
    }


    //display position struct
    public struct RECT
    {
        /// <summary>
        /// EnumDisplayMonitors fills this through a ref parameter, so the field order and the Int32
        /// size must match the native rectangle layout.
        /// </summary>
        public Int32 Left;
        public Int32 Top;
        public Int32 Right;
        public Int32 Bottom;
    }


    /// <summary>
    /// Result of GetWifiAdapterInfo; it holds the values of the last matching adapter at most.
    /// </summary>
    public class WifiAdapterInfo
    {
        public string AdapterName { get;  internal set; }
        /// <summary>
        /// Unboxed from the WMI Speed property; it stays 0 when no adapter matched or the read
        /// failed.
        /// </summary>
        public UInt64 Speed { get;  internal set; }
    }
}
