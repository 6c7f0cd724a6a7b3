using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Pritebex.DCWlan;

namespace Pritebex.DCWiFiDisplay
{
    /// <summary>
    /// Result of a display call. The DDS_* names used by the application are the same values.
    /// </summary>
    public enum DDStatus
    {
        DD_Success = 0,
        DDS_SUCCESS = DD_Success,
        DD_Error = 1,
        DDS_FAIL = DD_Error,
        DD_ServerNotFound = 2,
        DD_ConnectWithOtherDevice = 3
    }

    /// <summary>
    /// Session state. Idle is the state of every device without a session (NotInited);
    /// StreamStopping is the wind-down after the peer terminated (SessionClosing).
    /// </summary>
    public enum DDState
    {
        NotInited = 0,
        Idle = NotInited,
        CommandPending = 1,
        SessionStarted = 2,
        StreamStarted = 3,
        StreamStared = StreamStarted,
        SessionClosing = 4,
        StreamStopping = SessionClosing
    }

    public enum DDServerState
    {
        DD_ServerState_NotInited = 0,
        DD_ServerState_ServerInited = 1
    }

    /// <summary>
    /// Display events. Each application name shares the value of the event it reacts to;
    /// DD_Event_Unknown (also the timeout signal) has no application name.
    /// </summary>
    public enum DDEventType
    {
        DD_Event_Unknown = 0,
        DD_Event_Open_Complete = 1,
        SessionEstablished = DD_Event_Open_Complete,
        DD_Event_Close_Complete = 2,
        SessionError = DD_Event_Close_Complete,
        DD_Event_Play_Complete = 3,
        UIBCDataPathStarted = DD_Event_Play_Complete,
        DD_Event_Stop_Complete = 4,
        DataPathStarted = DD_Event_Stop_Complete,
        DD_Event_Closing = 5,
        SessionClosed = DD_Event_Closing
    }

    public delegate void DDEventHandler(DDEventArgs args);

    /// <summary>
    /// WFD device type bits 1:0 of the device information subelement; Undefined is outside them.
    /// </summary>
    public enum DCDisplayType
    {
        Source = 0,
        PrimarySink = 1,
        SecondarySink = 2,
        SourceAndSink = 3,
        Undefined = 4
    }

    public enum WFD_DISPLAY_OPERBAND
    {
        OPERBAND_2G = 0,
        WFD_2G = OPERBAND_2G,
        OPERBAND_5G = 1,
        WFD_5G = OPERBAND_5G
    }

    // The values below match the tag_dds_* enums of DirectDisplayServerLib, to which they are cast.
    public enum DDSessionMgmtType
    {
        DDSessionMgmtRTSP = 1
    }

    public enum DDVideoEncoderType
    {
        EMO_NONE = 0,
        DDVideoNecoderAVC = 1,
        MPEG4_AVC = DDVideoNecoderAVC
    }

    public enum DDAudioEncoderType
    {
        EAO_NONE = 0,
        MPEG4_AAC = 1,
        LPCM = 2,
        DDAudioEncoderAUTO = 3
    }

    public enum DDTransportType
    {
        DD_TRANSPORTTYPE_MPEG2TS = 0,
        DD_TRANSPORTTYPE_RTP = 1,
        DDTransportRTP = DD_TRANSPORTTYPE_RTP,
        DD_TRANSPORTTYPE_NONE = 2,
        DD_TRANSPORTTYPE_JETICO = 3
    }

    /// <summary>
    /// A group member that is a Wi-Fi Display sink.
    /// </summary>
    public interface DCDisplayDevice : DCDevice
    {
        DDStatus StartSession(DCDisplayConfig config);
        DDStatus StopSession();
        DDStatus StartStream();
        DDStatus StopStream();
        DDStatus SetCaptureRect(DCDisplayCapRect capRect);
        DDStatus OpenFilterGraphView();
        DDStatus CloseFilterGraphView();
        DDState CurrentState { get; }
    }

    /// <summary>
    /// The Wi-Fi Display side of a WLAN interface: local WFD IEs and display connections.
    /// </summary>
    public interface DCWFDInterface
    {
        DCWFDInfo displayIEs { get; }
        bool UpdateDisplayIEs();
        List<DCRawDevice> GetDisplayDevices();
        bool ConnectDisplay(DCRawDevice device);
        bool ConnectProximityDisplay(string name, PhysicalAddress mac);
        void CancelConnectDisplay();
        void ResetWfdBand();
        bool IsSupport5GMode();
        bool SetWFDGOBand(WFD_DISPLAY_OPERBAND band);
    }
}
