using System;
using System.Net.NetworkInformation;
using System.Net;
using Pritebex.DCWiFiDisplay;
using System.Collections.ObjectModel;
using Pritebex.DCWlan;
using System.Collections.Concurrent;

namespace DirectConnect
{
    /// <summary>
    /// Filled by IDisplayCapabilitiesAssessor.BuildSourceConfiguration; as a struct it is copied on
    /// every assignment.
    /// </summary>
    public struct DisplaySourceConfiguration
    {
        /// <summary>
        ///  Config.xml 文件路径, APP可自定义，设为null则使用缺省
        /// </summary>
        public String ServiceConfigurationPath;
            
        /// <summary>
        /// RTSP session management type
        /// </summary>
        public DDSessionMgmtType SessionMgmtType;

        /// <summary>
        /// Transport Protocol to use for UDP media streams
        /// </summary>
        public DDTransportType TransportType;

        /// <summary>
        /// Video encoder type to use
        /// </summary>
        public DDVideoEncoderType VideoEncoderType;

        /// <summary>
        /// Audio encoder type to be used for the source connection
        /// </summary>
        public DDAudioEncoderType AudioEncoderType;

        /// <summary>
        /// UIBC capability（UIBC）
        /// </summary>
        public bool UIBCEnabled;

        /// <summary>
        /// HW Acceleration
        /// </summary>
        public bool VideoEncoderHwAccelEnabled;
    }

    /// <summary>
    /// Represent resolution information
    /// </summary>
    public struct ResolutonInfor
    {
        /// <summary>
        /// Text shown for a resolution; Index identifies it in the supported list.
        /// </summary>
        public string Description;
        public int Index;
        public bool IsSupport;
    }

    /// <summary>
    /// Represent video display standard
    /// </summary>
    public enum tag_dds_videoDisplay
    {
        DDS_cea,
        DDS_vesa,
        DDS_hh,
    }

    #region DirectDisplay Context

    /// <summary>
    /// Represent Display Device State
    /// </summary>
    public enum DCDisplayDeviceState
    {
        /// <summary>
        /// Order follows a session's lifecycle from not initialised through streaming to ready.
        /// </summary>
        NotInited,
        CommandPending,
        SessionStarted,
        StreamStared,
        Ready,
        Unknonw = NotInited,
        Invalid = NotInited,
    }

    /// <summary>
    /// Represent Display device connect result state
    /// </summary>
    public enum DCDisplayConnectResultState
    {
        Unknown,
        Success,
        Timeout,
        Failed,
        DisplayNotInited,
        DisplaySessionFailed,
        DisplaySessionReady,
        DisplayStreaming,
    }

    /// <summary>
    /// Add and Remove change the device list; Ignore reports an event that leaves it as it is.
    /// </summary>
    public enum DCDisplayContextDeviceChangedAction
    {
        Add,
        Remove,
        Ignore,
        DeviceUpdated,
    }

    /// <summary>
    /// Struct defaults are false and 0; the "default TRUE" notes below are not applied by the
    /// reader of this struct.
    /// </summary>
    public struct DCDisplayWFDDeviceInfo
    {
        /// <summary>
        /// Define the WFD device types
        /// </summary>
        public int Type;

        /// <summary>
        /// Inidcates the device is part of coupled sink operation (i.am. the Sink), default FALSE
        /// </summary>
        public bool CoupledSinkByWFDSink;

        /// <summary>
        /// Inidcates the device is part of coupled sink operation (i.am. the Source), default FALSE
        /// </summary>
        public bool CoupledSinkByWFDSource;

        /// <summary>
        /// The device can accept an incoming session (i.am. the Sink), default FALSE
        /// </summary>
        public bool SessionAvailable;

        /// <summary>
        /// The device supports WSD implementation, default FALSE
        /// </summary>
        public bool SupportWSD;

        /// <summary>
        /// The device prefers to Miracast when multiple connectivity options available,
        /// default FALSE (Infrastructure-preferred)
        /// </summary>
        public bool PreferP2P;

        /// <summary>
        /// The device supports HDCP implementation, default TRUE
        /// </summary>
        public bool SupportHDCP;

        /// <summary>
        /// The Sink operates as a display for UIBC only (i.e. audio/video out not supported),
        /// default FALSE
        /// </summary>
        public bool SupportSync;

        /// <summary>
        /// Lip sync for video and audio streams, default TRUE
        /// </summary>
        public bool PrimarySinkNoAudioSupport;

        /// <summary>
        /// The Source supports audio-only streaming to the Sink, default FALSE
        /// </summary>
        public bool SourceAudioOnlySupport;

        /// <summary>
        /// Indicates the device support TDLS direct link with Persist link, default FALSE
        /// </summary>
        public bool TDLSPersistentGroupIntended;

        /// <summary>
        /// Allow the device A request to revoke to remove TDLS direct link with Persist link.
        /// default FALSE
        /// </summary>
        public bool TDLSPersistentGroupRevoke;

        /// <summary>
        /// The TCP port number that the Sink is using to listen for RTSP connection
        /// over the Miracast Discovery Link, default is 0x0000
        /// </summary>
        public int TcpPortNumber;


        /// <summary>
        /// The maximum average throughput capability which supported by the Sink device.
        /// default is 0x0000
        /// </summary>
        public int MaxAverageThroughput;
    };

    #endregion

    public delegate void DCDisplayDeviceStateChangedEventHandler(object sender, DCDisplayDeviceStateChangedEventArgs e);
    /// <summary>
    /// Controls one display device: session, stream and output view, with state change
    /// notifications.
    /// </summary>
    public interface IDCDisplayDeviceProxy
    {
        /// <summary>
        /// Display Target
        /// </summary>
        DCDisplayDevice Target { get; }

        #region Display device type

        IPAddress IPAddress { get; }
        PhysicalAddress MacAddress { get; }
        PhysicalAddress P2PMacAddress { get; }
        DCDeviceType DeviceType { get; }
        string DeviceName { get; }
        string FriendlyName { get; }

        #endregion

        /// <summary>
        /// Settable link to another proxy for a paired device.
        /// </summary>
        IDCDisplayDeviceProxy SecondaryDevice { get; set; }
        #region State manager

        DCDisplayDeviceState State { get; }

        event DCDisplayDeviceStateChangedEventHandler StateChanged;

        #endregion

        #region Session manager

        /// <summary>
        /// Returns false on failure instead of throwing; a session must exist before StartStream.
        /// </summary>
        bool StartSession();
        bool StopSession();

        #endregion

        #region Stream Manager


        bool StartStream();
        bool StopStream();


        #endregion

        #region Output manager

        bool OpenFilterGraphView();
        bool CloseFilterGraphView();
        bool ResetCaptureRect();

        /// <summary>
        /// Releases the proxy's state after a session ends.
        /// </summary>
        void Clear();
        #endregion
    }


    /// <summary>
    /// Represent Display Context
    /// </summary>
    public delegate void DCDisplayContextDeviceChangedEventHandler(object sender, DCDisplayContextDeviceChangedEventArgs e);
    /// <summary>
    /// The collection is read-only to callers; changes are reported through DevicesChanged.
    /// </summary>
    public interface IDCDisplayContext
    {
        ReadOnlyObservableCollection<IDCDisplayDeviceProxy> Devices { get; }

        event DCDisplayContextDeviceChangedEventHandler DevicesChanged;

        /// <summary>
        /// Looks up a proxy by device, address or peer-to-peer device.
        /// </summary>
        IDCDisplayDeviceProxy GetDisplayProxy(DCDevice device);
        IDCDisplayDeviceProxy GetDisplayProxy(PhysicalAddress address);
        IDCDisplayDeviceProxy GetDisplayProxy(DCP2PDevice device);
        void StopAll();
    }

    public interface IDCDisplayConfiguration
    {
        DisplaySourceConfiguration SourceConfiguration { get; }
        DCDisplayWFDDeviceInfo DisplayWFDDeviceInfo { get; }
    }
}
