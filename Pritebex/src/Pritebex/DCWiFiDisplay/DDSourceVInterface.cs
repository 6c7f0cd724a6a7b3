/*
 * Wraps the DirectDisplay source server, and an optional sink, in one process-wide instance that
 * the rest of the program drives through calls that return a DDStatus. Session and stream commands
 * save the current state, set it to CommandPending and call the server. The server's events later
 * move the state forward on success or roll it back on failure. Stream commands also arm a
 * one-second timer that rolls back when no completion event arrives. Each server event becomes a
 * DDEventArgs, which is posted to the creating thread's dispatcher (or handled inline without
 * one), where the affected devices are refreshed and ProcessDDEvent subscribers are called.
 * CreateDisplayServer must run before Instance is non-null, and ReleaseDisplayServer disposes the
 * instance and clears it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Pritebex;
using Pritebex.DCWlan;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using DirectDisplayServerLib;

namespace Pritebex.DCWiFiDisplay
{
    // Callback wrapper virtual interface
    class DDSourceVInterface : IDisposable
    {
        // Event handler callback
        private DDEventHandler _ddEventCallback;
        // wrapper virtual interface instance
        private static DDSourceVInterface _me;
        //Instance of 'Host virtual interface'
        private static DCHostVInterfaceImpl _host;

        /// <summary>
        /// Null when the creating thread had no dispatcher; this decides whether server events are
        /// posted to that thread or handled on the thread that raised them.
        /// </summary>
        private Dispatcher _dispatcher;
        private DirectDisplaySourceClass _displayServer;
        /// <summary>
        /// Created lazily by CreateSinkServer and needed before StartSinkRTSPSession can do
        /// anything.
        /// </summary>
        private DirectDisplaySinkClass _sink;
        /// <summary>
        /// Becomes ServerInited only when the server object was created and subscribed; every
        /// source command checks it first.
        /// </summary>
        private DDServerState _serverState;
        /// <summary>
        /// Device holding the session: set by StartSession and cleared by StopSession, a failed
        /// start or a failed open event. CurrentState reports NotInited for any other device.
        /// </summary>
        private DCDisplayDevice _currentDevice;

        /// <summary>
        /// Moves through NotInited, CommandPending, SessionStarted, StreamStared and
        /// SessionClosing, driven by the commands below and by DirectDisplayEventHandler.
        /// </summary>
        private DDState _state;
        /// <summary>
        /// State to restore when a session or stream command fails or a stream command times out.
        /// </summary>
        private DDState _previouslyState;
        /// <summary>
        /// Set by StopSession so that the SESSION_TERMINATE that follows a requested stop is not
        /// reported as a remote close; both CLOSE and SESSION_TERMINATE clear it.
        /// </summary>
        private bool _closePending;

        /// <summary>
        /// Holds each posted delegate from the moment it is queued until _ddEventHandler runs and
        /// removes it.
        /// </summary>
        private Dictionary<DDEventArgs, DDEventHandler> handlers;

        /// <summary>
        /// Armed only by SetCommandPending, so only StartStream and StopStream get a timeout;
        /// session commands wait for their events without one.
        /// </summary>
        private DispatcherTimer _timeoutTimer;
        /// <summary>
        /// The handler instances are kept so ReleaseManagedResources can unsubscribe exactly the
        /// delegates that were added.
        /// </summary>
        private _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler _displayEventHandler;
        private EventHandler _timeoutEventHandler;
        /// <summary>
        /// The device whose CurrentState was last made visible; it is told again when it loses
        /// the session.
        /// </summary>
        private DCDisplayDeviceImpl _shownDevice;

        /// <summary>
        /// Binds to the creating thread's dispatcher (none on a thread without one) and creates
        /// the display server; the server state stays not-inited when it cannot be created.
        /// </summary>
        private DDSourceVInterface()
        {
            // Dispatcher.FromThread returns null rather than creating a dispatcher, so a thread
            // without one leaves _dispatcher null.
            _dispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);
            handlers = new Dictionary<DDEventArgs, DDEventHandler>();
            _state = DDState.NotInited;
            _previouslyState = DDState.NotInited;
            _serverState = DDServerState.DD_ServerState_NotInited;
            // With a dispatcher, the timer ticks on the same thread that runs the posted events.
            // Otherwise the timer uses the current thread's default dispatcher.
            _timeoutTimer = _dispatcher != null
                ? new DispatcherTimer(DispatcherPriority.Normal, _dispatcher)
                : new DispatcherTimer(DispatcherPriority.Normal);
            // Shorter than the 3 s in which the application polls a start or stop, so it sees a rollback.
            _timeoutTimer.Interval = TimeSpan.FromSeconds(1);
            _timeoutEventHandler = new EventHandler(TimeoutTimer_Tick);
            _timeoutTimer.Tick += _timeoutEventHandler;
            // Failure here is only traced: the instance still exists with server state NotInited,
            // so source commands return DD_ServerNotFound or DD_Error instead of throwing.
            try
            {
                _displayServer = new DirectDisplaySourceClass();
                _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler handler = new _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler(DirectDisplayEventHandler);
                _displayServer.DirectDisplayEvent += handler;
                // Stored only after the subscription succeeded, so cleanup never removes a handler
                // that was never added.
                _displayEventHandler = handler;
                // Set last, so an exception at any earlier step leaves the state NotInited.
                _serverState = DDServerState.DD_ServerState_ServerInited;
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, "DirectDisplayServer not available: " + exp.Message);
            }
        }

        /// <summary>
        /// Creates the sink server on first use; false when it cannot be created.
        /// </summary>
        internal bool CreateSinkServer()
        {
            // A created sink is reused; a failed attempt leaves _sink null, and the next call
            // tries again.
            if (_sink == null)
            {
                try
                {
                    _sink = new DirectDisplaySinkClass();
                }
                catch (Exception exp)
                {
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, "DirectDisplay sink not available: " + exp.Message);
                }
            }
            return _sink != null;
        }
        // accesor to instances
        public static DDSourceVInterface Instance
        {
            // Null before the first CreateDisplayServer and again after ReleaseDisplayServer.
            get { return _me; }
        }

        // create instance only
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool CreateDisplayServer(DCHostVInterfaceImpl host)
        {
            // The instance is built once; later calls only replace the host. This returns true
            // whenever construction returns, even if the server could not be created, so callers
            // must check ServerState.
            if (_me == null) _me = new DDSourceVInterface();
            _host = host;
            return (_me != null);
        }

        /// <summary>
        /// Gives a group's host to the display server, if one was created.
        /// </summary>
        internal static void SetHost(DCHostVInterfaceImpl host)
        {
            // Without an instance the host is not stored, so CreateDisplayServer must supply it
            // later.
            if (_me != null)
                _host = host;
        }

        /// <summary>
        /// Disposes the display server when display is turned off; the next CreateDisplayServer
        /// creates a new one.
        /// </summary>
        internal static void ReleaseDisplayServer()
        {
            // The static is cleared before disposal, so Instance is null from this point and the
            // next CreateDisplayServer builds a fresh instance.
            DDSourceVInterface me = _me;
            _me = null;
            _host = null;
            if (me != null)
                me.Dispose();
        }

        /// <summary>
        /// Lets the device that had the session and the current one raise CurrentState when it
        /// changed. Runs on the dispatcher thread, or the caller's when there is no dispatcher.
        /// </summary>
        private void NotifyStateChanged()
        {
            // When a session moves away, the device that last had it is refreshed once more. For
            // example, after StopSession clears _currentDevice, _shownDevice becomes null and the
            // old device is refreshed so its CurrentState, now NotInited, is reported.
            DCDisplayDeviceImpl previous = _shownDevice;
            _shownDevice = _currentDevice as DCDisplayDeviceImpl;
            if (previous != null && previous != _shownDevice)
                previous.RefreshCurrentState();
            if (_shownDevice != null)
                _shownDevice.RefreshCurrentState();
        }

        // Int.
        public DDStatus SetSessionConfig(DCDisplayConfig config)
        {
            DDStatus ddStatus = DDStatus.DD_Success;
            NetworkInterface[] nics = null;
            IPAddress localIP = null;
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "DDSourceVInterface::SetSessionConfig");

            // Without a created server nothing is applied, and the result is DD_ServerNotFound.
            if (_serverState == DDServerState.DD_ServerState_ServerInited && _displayServer != null)
            {
                try
                {
                    _displayServer.ConfigFilePath = config.ConfigPath;
                    _displayServer.UIBCFeatureEnable = config.UIBCEnabled ? 1 : 0;
                    // The source IP is set only when a host is known; without one the server keeps
                    // its earlier address.
                    if (_host != null)
                    {
                        // Loopback is the fallback when no adapter matches the host's NIC or that
                        // adapter has no usable IPv4 address.
                        localIP = IPAddress.Loopback;
                        
                        nics = NetworkInterface.GetAllNetworkInterfaces();
                        NetworkInterface hostNic = _host.GetNicInfo();
                        foreach (NetworkInterface adapter in nics)
                        {
                            // Adapters are matched by Id against the host's NIC; a null host NIC
                            // matches nothing, so loopback is kept.
                            if (hostNic != null && adapter.Id.Equals(hostNic.Id))
                            {
                                IPInterfaceProperties adapterProperties = adapter.GetIPProperties();

                                if (null == adapterProperties)
                                {
                                    break;
                                }
                                UnicastIPAddressInformationCollection unicastCollection = adapterProperties.UnicastAddresses;
                                foreach (UnicastIPAddressInformation ipAddress in unicastCollection)
                                {
                                    if (ipAddress.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                    {
                                        byte[] tempIp = ipAddress.Address.GetAddressBytes();
                                        if (tempIp[0] == 169 && tempIp[1] == 254)
                                            continue;

                                        localIP = ipAddress.Address;
                                        break;
                                    }
                                }
                                // Only the matching adapter is examined; the outer loop stops
                                // after it whether or not an address was found.
                                break;
                            }
                        }
                        _displayServer.SourceIpAddress = localIP.ToString();
                        NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "DDSourceVInterface::SetSessionConfig: sourc ip {0}", localIP);
                    }
                    _displayServer.RtspPort = config.Port;
                    // Each enum-typed setting is applied only when it lies between the first valid
                    // member and the LAST marker; an out-of-range value leaves the server's
                    // current setting unchanged.
                    if ((tag_dds_session_mgmt_type)config.SessionMgmtType >= tag_dds_session_mgmt_type.DDS_SESSION_MGMT_RTSP_SERVER && 
                        (tag_dds_session_mgmt_type)config.SessionMgmtType < tag_dds_session_mgmt_type.DDS_SESSION_MGMT_LAST)
                    {
                        _displayServer.SessionManagementType = (tag_dds_session_mgmt_type)config.SessionMgmtType;
                    }
                    if ((tag_dds_video_encoder_type)config.VideoEncoderType >= tag_dds_video_encoder_type.DDS_VIDEO_ENCODER_X264 && (tag_dds_video_encoder_type)config.VideoEncoderType < tag_dds_video_encoder_type.DDS_VIDEO_ENCODER_LAST)
                    {
                        _displayServer.VideoEncoderType = (tag_dds_video_encoder_type)config.VideoEncoderType;
                    }
                    if (config.VideoEncoderHwAccelEnable)
                        _displayServer.VideoEncoderHwAccelEnable = 1;
                    else
                        _displayServer.VideoEncoderHwAccelEnable = 0;
                    if ((tag_dds_audio_encoder_type)config.AudioEncoderType >= tag_dds_audio_encoder_type.DDS_AUDIO_ENCODER_AAC && (tag_dds_audio_encoder_type)config.AudioEncoderType < tag_dds_audio_encoder_type.DDS_AUDIO_ENCODER_LAST)
                    {
                        _displayServer.AudioEncoderType = (tag_dds_audio_encoder_type)config.AudioEncoderType;
                    }
                    // Transport is range-checked as a raw number from 0, not from a named first
                    // member.
                    if (config.TransportType >= 0 && (tag_dds_transport_type)config.TransportType < tag_dds_transport_type.DDS_TRANSPORT_LAST)
                    {
                        _displayServer.TransportType = (tag_dds_transport_type)config.TransportType;
                    }
                    // The capture rectangle is copied field by field into the server's own struct,
                    // as SetCapRect also does.
                    tag_dds_rect captureRect = new tag_dds_rect();
                    captureRect.top = config.DisplayCaptureRect.Top;
                    captureRect.left = config.DisplayCaptureRect.Left;
                    captureRect.right = config.DisplayCaptureRect.Right;
                    captureRect.bottom = config.DisplayCaptureRect.Bottom;
                    _displayServer.CaptureRect = captureRect;
                }
                catch (Exception exp)
                {
                    // A failing setter stops the sequence; settings applied before it stay
                    // applied.
                    ddStatus = DDStatus.DD_Error;
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }

                return ddStatus;
            }

            return DDStatus.DD_ServerNotFound;
        }

        public DDStatus StartSessionWithCoupledSink(DCDisplayDevice dev, DCDisplayDevice sec)
        {
            DDStatus ddStatus = DDStatus.DD_Success;

            try
            {
                // A secondary device with no address, or with IPAddress.None, disables the coupled
                // sink. A null secondary device or a missing server throws here and is reported as
                // DD_Error.
                if (sec.ipAddress != null && sec.ipAddress != IPAddress.None)
                {
                    _displayServer.CoupledSinkEnable = 1;
                    _displayServer.DestIpAddress2 = sec.ipAddress.ToString();
                }
                else
                {
                    _displayServer.CoupledSinkEnable = 0;
                }

                // The coupled-sink settings must be in place before StartSession, which starts the
                // session using them.
                ddStatus = StartSession(dev);
            }
            catch (Exception exp)
            {
                ddStatus = DDStatus.DD_Error;
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }
            
            return ddStatus;
        }
        public DDStatus StartSession(DCDisplayDevice dev)
        {
            // The array feeds the three placeholders of the trace format string.
            object[] param = new object[3];
            param[0] = dev.name;
            param[1] = dev.Address;
            param[2] = dev.ipAddress;
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "Start session called from API {0}, {1}, {2}", param);

            if (_serverState == DDServerState.DD_ServerState_ServerInited && _displayServer != null)
            {
                DCDisplayDevice currentDevice = _currentDevice;
                // Here the device is compared by Address, while the other commands compare
                // references. Starting again for the same address proceeds.
                if (currentDevice != null && !(dev.Address.Equals(currentDevice.Address)) && _serverState == DDServerState.DD_ServerState_ServerInited)
                {
                    return DDStatus.DD_ConnectWithOtherDevice;
                }
                DDStatus status = DDStatus.DD_Success;
                DDState historyState = _state;

                try
                {
                    // The device is made current before the server call, so the OPEN event and the
                    // setup notification can find it.
                    _currentDevice = dev;
                    _displayServer.DestIpAddress = dev.ipAddress.ToString();
                    // Saved so a failed OPEN event can restore it; no timer is armed, so the state
                    // stays CommandPending until that event arrives.
                    _previouslyState = historyState;
                    _state = DDState.CommandPending;
                    // This only begins the session; completion arrives asynchronously as
                    // DDS_EVENT_OPEN in DirectDisplayEventHandler.
                    _displayServer.StartSession();
                }
                catch (Exception exp)
                {
                    status = DDStatus.DD_Error;
                    // A synchronous failure, including a null IP address on the device, restores
                    // the prior state and releases the device.
                    _state = historyState;
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                    _currentDevice = null;
                }

                // Refreshes the device in either outcome, so its CurrentState shows
                // CommandPending, or the restored state after a failure.
                NotifyStateChanged();
                return status;
            }

            return DDStatus.DD_ServerNotFound;
        }

        public DDStatus StopSession(DCDisplayDevice dev)
        {
            DDStatus ddStatus = DDStatus.DD_Success;
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "Stop session called from API");
            // Captured before the guard so a failing stop can restore it.
            DDState historyState = _state;
            if (_serverState == DDServerState.DD_ServerState_ServerInited && _displayServer != null)
            {
                DCDisplayDevice currentDevice = _currentDevice;
                // A null current device passes, so stopping with no session still calls the
                // server.
                if (currentDevice != null && (dev != currentDevice))
                {
                    return DDStatus.DD_ConnectWithOtherDevice;
                }

                try
                {
                    // The device is released before the call, so CurrentState for it reads
                    // NotInited at once, even while the stop is pending.
                    _currentDevice = null;
                    _previouslyState = historyState;
                    _state = DDState.CommandPending;
                    // Marks the coming SESSION_TERMINATE as expected, so it is not turned into a
                    // Closing event.
                    _closePending = true;
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "Stop session call begain, wait to end.");
                    _displayServer.StopSession();
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "Stop session call end");
                }
                catch (Exception exp)
                {
                    // On failure the state is restored, but _currentDevice stays null and
                    // _closePending stays set.
                    _state = historyState;
                    ddStatus = DDStatus.DD_Error;
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }

                NotifyStateChanged();
                return ddStatus;
            }

            return DDStatus.DD_ServerNotFound;
        }

        public DDStatus StartStream(DCDisplayDevice dev)
        {
            DDStatus ddStatus = DDStatus.DD_Success;
            DDState historyState = _state;
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "Start stream called from API");
            if (_serverState == DDServerState.DD_ServerState_ServerInited && _displayServer != null)
            {
                DCDisplayDevice currentDevice = _currentDevice;
                if (currentDevice != null && (dev != currentDevice))
                {
                    return DDStatus.DD_ConnectWithOtherDevice;
                }

                try
                {
                    // Saves the state, sets CommandPending and starts the one-second timer; a PLAY
                    // or REPLAY event, or the timer tick, ends the pending state.
                    SetCommandPending();
                    _displayServer.Play();
                }
                catch (Exception exp)
                {
                    ddStatus = DDStatus.DD_Error;
                    _state = historyState;
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }

                NotifyStateChanged();
                return ddStatus;
            }
            
            // Without a server this returns DD_Error, not DD_ServerNotFound as the session methods
            // do.
            return DDStatus.DD_Error;
        }

        public DDStatus StopStream(DCDisplayDevice dev)
        {
            DDStatus ddStatus = DDStatus.DD_Success;
            DDState historyState = _state;
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "Stop stream called from API");
            if (_serverState == DDServerState.DD_ServerState_ServerInited && _displayServer != null)
            {
                DCDisplayDevice currentDevice = _currentDevice;
                if (currentDevice != null && (dev != currentDevice))
                {
                    return DDStatus.DD_ConnectWithOtherDevice;
                }

                try
                {
                    // The STOP or PAUSE event, or the timeout, ends the pending state started
                    // here.
                    SetCommandPending();
                    _displayServer.Stop();
                }
                catch (Exception exp)
                {
                    ddStatus = DDStatus.DD_Error;
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                    _state = historyState;
                }

                NotifyStateChanged();
                return ddStatus;
            }

            return DDStatus.DD_Error;
        }

        public DDStatus SetCapRect(DCDisplayCapRect rect, DCDisplayDevice dev)
        {
            DDStatus ddStatus = DDStatus.DD_Success;
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "SetCapRect called from API");
            // Only the capture area changes; the state is untouched, so no device is refreshed.
            if (_serverState == DDServerState.DD_ServerState_ServerInited && _displayServer != null)
            {
                DCDisplayDevice currentDevice = _currentDevice;
                if (currentDevice != null && (dev != currentDevice))
                {
                    return DDStatus.DD_ConnectWithOtherDevice;
                }

                try
                {
                    tag_dds_rect captureRect = new tag_dds_rect();
                    captureRect.top = rect.Top;
                    captureRect.left = rect.Left;
                    captureRect.right = rect.Right;
                    captureRect.bottom = rect.Bottom;
                    _displayServer.CaptureRect = captureRect;
                }
                catch (Exception exp)
                {
                    ddStatus = DDStatus.DD_Error;
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }

                return ddStatus;
            }

            return DDStatus.DD_ServerNotFound;
        }

        public DDStatus OpenFilterGraphView()
        {
            DirectDisplaySourceClass displayServer;
            try
            {
                // An existing view is deleted first; exceptions from that step are swallowed, so
                // creation is still attempted.
                if (_serverState == DDServerState.DD_ServerState_ServerInited)
                {
                    displayServer = _displayServer;
                    if (displayServer != null)
                    {                        
                        _displayServer.DeleteFilterGraphView();                    
                    }
                    else
                    {
                        return DDStatus.DD_ServerNotFound;
                    }
                }
                else
                {
                    return DDStatus.DD_ServerNotFound;
                }
            }
            catch (Exception)
            { }
            try
            {
                // A failed creation is only traced; the method still returns DD_Success.
                _displayServer.CreateFilterGraphView();
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }
            return DDStatus.DD_Success;
        }

        public DDStatus CloseFilterGraphView()
        {
            DirectDisplaySourceClass displayServer;
            try
            {
                if (_serverState == DDServerState.DD_ServerState_ServerInited)
                {
                    displayServer = _displayServer;
                    if (displayServer != null)
                    {
                        // Any exception from the delete is ignored, and DD_Success is returned.
                        _displayServer.DeleteFilterGraphView();                        
                    }
                    else
                    {
                        return DDStatus.DD_ServerNotFound;
                    }
                }
                else
                {
                    return DDStatus.DD_ServerNotFound;
                }
            }
            catch (Exception)
            { }
            return DDStatus.DD_Success;
        }

        public DDServerState ServerState
        {
            get { return _serverState; }
        }

        public DDState CurrentState(DCDisplayDevice dev)
        {
            // Any device other than the current one reads NotInited; with no session, a null
            // argument matches and gets the current state.
            if (dev != _currentDevice)
            {
                return DDState.NotInited;
            }
            return _state;
        }

        public DDStatus StartSinkRTSPSession(DCDisplayDevice source, uint rtpPort)
        {
            DDStatus ddStatus = DDStatus.DD_Error;
            // Only a source backed by a P2P device can be used; otherwise the result is DD_Error.
            if (source.p2pDevice != null)
            {
                DCP2PDevice realDevice = source.p2pDevice;
                // The peer must advertise an available session and a source role; otherwise the
                // result is DD_ConnectWithOtherDevice.
                if (realDevice.DCWFDInfo.DCWFDDeviceInfoSub.sessionAvailable &&
                    (realDevice.DCWFDInfo.DCWFDDeviceInfoSub.type == DCDisplayType.Source ||
                    realDevice.DCWFDInfo.DCWFDDeviceInfoSub.type == DCDisplayType.SourceAndSink))
                {
                    // The peer's advertised TCP port becomes the RTSP port that the sink pulls
                    // from.
                    uint tcpPort = (uint)realDevice.DCWFDInfo.DCWFDDeviceInfoSub.tcpPortNumber;
                    // Without a sink created by CreateSinkServer nothing is started, and DD_Error
                    // is returned.
                    if (_sink != null)
                    {
                        try
                        {
                            // The sink runs as a WFD RTSP client over UDP, in pull mode, with an
                            // external renderer and UIBC off. No event handler is attached to it,
                            // so its progress is not reflected in _state.
                            _sink.UIBCFeatureEnable = 0;
                            _sink.UseExternalRenderer = 1;
                            _sink.RtpPort = rtpPort;
                            _sink.SessionManagementType = tag_dds_session_mgmt_type.DDS_SESSION_MGMT_WFD_14_RTSP_CLIENT;
                            _sink.TransportType = tag_dds_transport_type.DDS_TRANSPORT_UDP;
                            _sink.RtspMode = tag_dds_rtsp_mode.DDS_MODE_PULL;
                            _sink.RtspPort = tcpPort;
                            _sink.SourceIpAddress = source.ipAddress.ToString();
                            _sink.StartSession();
                            ddStatus = DDStatus.DD_Success;
                        }
                        catch (Exception exp)
                        {
                            ddStatus = DDStatus.DD_Error;
                            NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                        }
                    }
                }
                else
                {
                    return DDStatus.DD_ConnectWithOtherDevice;
                }

                return ddStatus;
            }
            return DDStatus.DD_Error;
        }

        public DDStatus StopSinkSession()
        {
            DDStatus ddStatus = DDStatus.DD_Error;
            // With no sink this returns DD_Error.
            if (_sink != null)
            {
                try
                {
                    _sink.StopSession();
                    ddStatus = DDStatus.DD_Success;
                }
                catch (Exception exp)
                {
                    ddStatus = DDStatus.DD_Error;
                    NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
                }
            }
            return ddStatus;
        }

        public void SetVideoMode(int AutoSelect ,tag_dds_videoDisplay type , uint iResolution)
        {
            DirectDisplaySourceClass displayServer = _displayServer;
            // No server-state check is made, and exceptions from these setters reach the caller.
            if (displayServer != null)
            {
                displayServer.VideoModeAutoSelect = AutoSelect;
                _displayServer.VideoModeType = type;
                _displayServer.VideoModeIndex = iResolution;
            }
        }

        #region Interface wrapper event handler

        // class wrapper event handler
        private void DirectDisplayEventHandler(string sessionId, tag_dds_event evnt, uint hresult)
        {
            // Events without a mapping below are still forwarded to subscribers with
            // DD_Event_Unknown.
            DDEventType eventType = DDEventType.DD_Event_Unknown;
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "DirectDisplayEventHandler:" + evnt.ToString());

            switch (evnt)
            {
                case tag_dds_event.DDS_EVENT_OPEN:
                    eventType = DDEventType.DD_Event_Open_Complete;
                    // The hresult is read as a signed HRESULT: values of 0x80000000 and above
                    // become negative and count as failure.
                    if ((int)hresult >= 0)
                    {
                        _state = DDState.SessionStarted;
                    }
                    else if (_state == DDState.CommandPending)
                    {
                        // A failed open rolls back as a failed StartSession call does: the
                        // earlier state returns and the device is no longer current.
                        _state = _previouslyState;
                        _currentDevice = null;
                    }

                    break;
                case tag_dds_event.DDS_EVENT_CLOSE:
                    eventType = DDEventType.DD_Event_Close_Complete;
                    // The close completes the requested stop, so the flag is dropped here even
                    // when no SESSION_TERMINATE arrives.
                    _closePending = false;
                    if ((int)hresult >= 0)
                    {
                        // On success the session is fully gone; StopSession already cleared the
                        // current device.
                        _state = DDState.NotInited;
                    }
                    else if (_state == DDState.CommandPending)
                    {
                        _state = _previouslyState;
                    }

                    break;
                case tag_dds_event.DDS_EVENT_PLAY:
                case tag_dds_event.DDS_EVENT_REPLAY:
                    eventType = DDEventType.DD_Event_Play_Complete;
                    if ((int)hresult >= 0)
                    {
                        _state = DDState.StreamStared;
                    }
                    // After a success the state is no longer CommandPending, so only the timer
                    // stops. After a failure, CancelCommandPending restores the state saved by
                    // SetCommandPending.
                    CancelCommandPending();
                    break;
                case tag_dds_event.DDS_EVENT_STOP:
                case tag_dds_event.DDS_EVENT_PAUSE:
                    eventType = DDEventType.DD_Event_Stop_Complete;
                    if ((int)hresult >= 0)
                    {
                        _state = DDState.SessionStarted;
                    }
                    CancelCommandPending();
                    break;
                case tag_dds_event.DDS_EVENT_TIMEOUT:
                    break;
                case tag_dds_event.DDS_EVENT_UIBC_PACKET_DROP:
                    break;
                case tag_dds_event.DDS_EVENT_TEARDOWN:
                    break;
                case tag_dds_event.DDS_EVENT_INIT_COMPLETE:
                    // Reported as open complete, but the state is left unchanged.
                    eventType = DDEventType.DD_Event_Open_Complete;
                    break;
                case tag_dds_event.DDS_EVENT_PLAY_COMPLETE:
                    break;
                case tag_dds_event.DDS_EVENT_PAUSE_COMPLETE:
                    break;
                case tag_dds_event.DDS_EVENT_SETUP_NOTIFICATION:
                    // Without a dispatcher no IP-found event is raised at all; the event is still
                    // forwarded below as Unknown.
                    if (_dispatcher != null)
                    {
                        object[] param = new object[]{ this, EventArgs.Empty };
                        // Runs on the dispatcher thread at Send priority, because the handler
                        // reads the current device and raises the IP-found event there.
                        // The (priority, delegate, arg) form: Mono's WindowsBase does not implement
                        // BeginInvoke(Delegate, DispatcherPriority, object[]).
                        _dispatcher.BeginInvoke(DispatcherPriority.Send, new Action<object[]>(p => _ddSetupEventHandler(p[0], (EventArgs)p[1])), param);
                    }
                    break;
                case tag_dds_event.DDS_EVENT_RESTART_PLAYBACK_REQUEST:
                    break;
                case tag_dds_event.DDS_EVENT_PIN_CODE_REQUEST:
                    break;
                case tag_dds_event.DDS_EVENT_BUFFER_UNDERRUN:
                    break;
                case tag_dds_event.DDS_EVENT_SESSION_TERMINATE:
                    // Only an unrequested termination becomes Closing. After StopSession the state
                    // is left for the CLOSE event to settle.
                    if (!_closePending)
                    {
                        eventType = DDEventType.DD_Event_Closing;
                        _state = DDState.SessionClosing;
                    }
                    _closePending = false;
                    break;
                default:
                    break;
            }
            // The state was already changed on this thread; subscribers read it later, when the
            // posted handler runs.
            DDEventArgs eventArgs = new DDEventArgs(eventType, hresult);
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "create new DDEventArgs DirectDisplayEventHandler :" + evnt.ToString());

            if (_dispatcher != null)
            {
                DDEventHandler handle = new DDEventHandler(_ddEventHandler);
                // Keyed by this args instance, which is new for each event. The entry holds the
                // delegate until the dispatcher runs it, and _ddEventHandler then removes it.
                // The two run on different threads, so both lock the dictionary.
                lock (handlers) handlers.Add(eventArgs, handle);
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "_dispatcher->BeginInvoke DirectDisplayEventHandler :" + evnt.ToString());
                // BeginInvoke queues the call and returns at once, so the server's event thread
                // does not wait for subscribers.
                _dispatcher.BeginInvoke(DispatcherPriority.Send, handle, eventArgs);
            }
            else
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "ProcessDDEvent DirectDisplayEventHandler0000000 :" + evnt.ToString());

                // Without a dispatcher, refresh and callbacks run synchronously on the thread that
                // raised the server event.
                NotifyStateChanged();
                if (_ddEventCallback != null)
                    _ddEventCallback(eventArgs);
            }
        }

        private void _ddEventHandler(DDEventArgs args)
        {
            if (args != null)
            {
                // Drops the entry added when the event was posted; a null argument skips the
                // removal but still notifies.
                lock (handlers) handlers.Remove(args);
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "ProcessDDEvent DirectDisplayEventHandler11111 :" + args.Type);
            }

            NotifyStateChanged();
            if (_ddEventCallback != null)
                _ddEventCallback(args);
        }

        private void _ddSetupEventHandler(object sender, EventArgs e)
        {
            IPAddress ipAddress = null;
            PhysicalAddress macAddress = null;
            string ipAddressSt = null;
            try
            {
                // Reads back the destination address that StartSession set on the server.
                ipAddressSt = _displayServer.DestIpAddress;
                ipAddress = IPAddress.Parse(ipAddressSt);
                // A null current device, such as after a stop, throws here; the exception is
                // traced and no event is raised.
                macAddress = _currentDevice.macAddress;
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "DDS_EVENT_SETUP_NOTIFICATION, ipaddress: " + ipAddress + " mac address:" + macAddress);
                NativeWifi.RaiseDCEvent(Guid.Empty, DCEventType.DC_Event_Device_IP_Found, new ConnectedIpAddress(macAddress, ipAddress));
            }
            catch (Exception exp)
            {
                NativeWifi.traceSrc.TraceEvent(TraceEventType.Error, 0, exp.Message);
            }
        }
        #endregion

        #region Support command event publish
        private void SetCommandPending()
        {
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, " ");
            // Saves the state for both the timeout and CancelCommandPending to restore.
            _previouslyState = _state;
            _state = DDState.CommandPending;
            _timeoutTimer.Start();
        }

        private void TimeoutTimer_Tick(object sender, EventArgs e)
        {
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "SetCommandPending TimeoutTimer_Tick");
            // Acts only if no completion event ended the pending state first. For example,
            // StopStream from StreamStared gets no STOP event within 1 s, so the state returns to
            // StreamStared and subscribers get an Unknown event with hresult 0, called directly on
            // the timer's thread.
            if (_state == DDState.CommandPending)
            {
                _state = _previouslyState;
                NotifyStateChanged();
                DDEventHandler handle;
                DDEventArgs eventArgs = new DDEventArgs(DDEventType.DD_Event_Unknown, 0u);
                handle = _ddEventCallback;
                if (handle != null)
                {
                    handle(eventArgs);
                }
            }
            // Stopping here makes the timer one-shot per command.
            _timeoutTimer.Stop();
        }
        private void CancelCommandPending()
        {
            NativeWifi.traceSrc.TraceEvent(TraceEventType.Information, 0, "CancelCommandPending");
            // Restores only while still pending, so a state already set by a successful event is
            // kept.
            if (_state == DDState.CommandPending)
            {
                _state = _previouslyState;
            }
            _timeoutTimer.Stop();
        }
        #endregion

        // dispose managed data
        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup exists, so a call with false does nothing.
            if (disposing) ReleaseManagedResources();
        }

        // dispose managed data
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // dispose managed data
        private void ReleaseManagedResources()
        {
            // stop and release timer resource
            IDisposable resourceFree;
            DirectDisplaySourceClass displayServer = _displayServer;
            if (displayServer != null)
            {
                // Each server object is disposed only if it implements IDisposable.
                resourceFree = displayServer as IDisposable;
                if (resourceFree != null)
                    resourceFree.Dispose();
            }
            DirectDisplaySinkClass sink = _sink;
            if (sink != null)
            {
                resourceFree = sink as IDisposable;
                if (resourceFree != null)
                    resourceFree.Dispose();
            }
            if (_timeoutTimer != null)
            {
                // The tick handler is removed and the timer stopped, so no rollback can run after
                // disposal.
                _timeoutTimer.Tick -= _timeoutEventHandler;
                _timeoutTimer.Stop();
                resourceFree = _timeoutTimer as IDisposable;
                if (resourceFree != null)
                    resourceFree.Dispose();
                _timeoutTimer = null;
            }

            if (_displayEventHandler != null)
            {
                // Removes the handler added in the constructor, so server events stop reaching
                // this instance.
                _displayServer.DirectDisplayEvent -= _displayEventHandler;
            }
        }

        //  event forwarding
        public event DDEventHandler ProcessDDEvent
        {
            // Synchronized locks on the instance while adding or removing subscribers; the raising
            // code reads _ddEventCallback without that lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _ddEventCallback = (DDEventHandler)Delegate.Combine(_ddEventCallback, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _ddEventCallback = (DDEventHandler)Delegate.Remove(_ddEventCallback, value); }
        }
    }
}
