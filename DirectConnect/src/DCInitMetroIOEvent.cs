/*
 * Links a Metro app's commands to Wi-Fi Display control. OnEnter installs a MetroAppHelper as the
 * context's FileIOHelper, listens on a background thread and routes commands to ProcessMetroEvent.
 * It then subscribes the display-event register and unregister handlers and fires
 * DCInitializeEvent. ProcessMetroEvent starts, stops, queries or connects the sink and posts error
 * codes through FileIOHelper.PostServerEvent. OnDDEvent turns display driver events into proxy
 * states and status posts. Both share m_currDisplayDeviceState, which decides whether a start
 * command opens a session or the stream and what status a query reports.
 */
namespace DirectConnect
{
    using System;
    using System.Net.NetworkInformation;
    using System.Threading;
    using System.Collections.Generic;
    using System.Linq;
    using Pritebex.DCWiFiDisplay;
    using Pritebex.DCWlan;
    using Pritebex.Toolkit;

    /// <summary>
    /// DCInitializeEvent Metro use only- detect remote IO access
    /// </summary>
    [DCStateRegistration(DCState.NotInitialized)]
    [DCStateRegistration(DCState.Initializing)]
    [DCStateRegistration(DCState.P2PEnabled)]
    [DCStateRegistration(DCState.P2PConnecting)]
    [DCStateRegistration(DCState.P2PDisabled)]
    public sealed class DCInitMetroIOEvent : DCEventBase<Nil>
    {
        /// <summary>
        /// Sink progress as tracked here: Disconnected, Connected (session requested),
        /// SessionStarted and PlayStarted. ProcessMetroEvent and OnDDEvent set it, and
        /// SetCurrentDisplayDevice reads it.
        /// </summary>
        private enum DDDeviceState
        {
            Disconnected,
            Connected,
            SessionStarted,
            PlayStarted
        }

        /// <summary>
        /// Error codes sent to the Metro app in the sink descriptor of an ERR_OCCURRED post; the
        /// values run from 1 to 4.
        /// </summary>
        private enum io_err_code
        {
            err_code_MacNotFound = 1,
            err_code_DeviceNotFound,
            err_code_P2PException,
            err_code_InvalidCommand
        }

        private const int err_code_MacNotFound = 1;
        private const int err_code_DeviceNotFound = 2;
        private const int err_code_P2PException = 3;
        private const int err_code_InvalidCommand = 4;

        /// <summary>
        /// Limit passed to NewDCP2PConnectingContext when CONNECT_DEVICE starts a connection.
        /// </summary>
        private const uint MAX_CONNECT_TIME = 120;

        private DDDeviceState m_currDisplayDeviceState = DDDeviceState.Disconnected;
        /// <summary>
        /// Device last chosen by CONNECT_DEVICE; SetCurrentDisplayDevice compares new devices with
        /// it by Address.
        /// </summary>
        private DCDisplayDevice m_currDisplaydevice = null;

        public override void OnEnter(Nil payload)
        {   

            Logging.Info("DCInitMetroIOEvent OnEnter");

            IDCContext context = this.Context;

            context.FileIOHelper = new DIoHelper.MetroAppHelper();
            // The listener thread is bound to this helper instance, and it is a background thread,
            // so it does not keep the process alive.
            Thread thread = new Thread(new ThreadStart(context.FileIOHelper.StartListening));
            thread.IsBackground = true;
            thread.Start();

            // Each command the helper receives is dispatched to ProcessMetroEvent.
            context.FileIOHelper.RegisterForMetroCmd(new DIoHelper.MetroAppHelper.MetroCmdEventHandler(ProcessMetroEvent), null);
            
            context.SubscribeWizardEvent<DCRegisterDisplayEventHandlerEvent>(OnRegisterDisplayEvent);

            //initialize
            context.FireEvent<DCInitializeEvent>();
            context.SubscribeWizardEvent<DCUnRegisterDisplayEventHandlerEvent>(OnUnRegisterDisplayEvent);
        }

        /// <summary>
        /// Removes OnDDEvent from DCDisplayConfig when the wizard's unregister event arrives;
        /// returns true.
        /// </summary>
        private bool OnUnRegisterDisplayEvent(object sender, object args)
        {
            DCDisplayConfig.UnRegisterDisplayEventHandler(new DDEventHandler(OnDDEvent));
            return true;
        }

        /// <summary>
        /// Adds OnDDEvent to DCDisplayConfig when the wizard's register event arrives; returns
        /// true.
        /// </summary>
        private bool OnRegisterDisplayEvent(object sender, object args)
        {
            DCDisplayConfig.RegisterDisplayEventHandler(new DDEventHandler(OnDDEvent));
            return true;
        }

        /// <summary>
        /// Maps driver events to a proxy state, a tracked state and a Metro status.
        /// SessionEstablished gives SessionStarted and SESSION_CONNECTED; DataPathStarted gives
        /// SessionStarted and SESSION_ESTABLISHED. UIBCDataPathStarted gives StreamStared,
        /// PlayStarted and PLAY_STARTED; SessionError gives Disconnected and SESSION_ERROR. Only
        /// the display context's first proxy is used, and with none the event is dropped.
        /// </summary>
        void OnDDEvent(DDEventArgs e)
        {
            Logging.Info("WI-FI Display event:" + e.Type.ToString());

            IDCContext context = this.Context;
            DCDisplayDeviceProxy device = GetDCDisplayDevice();
            Logging.Info(e.Data.GetType().ToString());
            // Unboxes e.Data as uint and then converts it to int, so values with the top bit set
            // become negative: 0xFFFFFFFF becomes -1. A boxed value of any other type throws
            // InvalidCastException.
            int nErr = (int)(uint)e.Data;

            if(device == null)
            {
                Logging.Info("OnDDEvent , DCDisplayDevice is null");
                return;
            }

            DMIoComm.SinkDevice sinkDevice = new DMIoComm.SinkDevice(device.MacAddress.ToFriendlyString(), device.DeviceName, 0);

            switch (e.Type)
            {
                case DDEventType.SessionEstablished:
                    {
                        // A negative code leaves the tracked state, the proxy and the Metro app
                        // unchanged.
                        if (nErr < 0)
                        {
                            break;
                        }
                        if (device != null)
                        {
                            Logging.Info("OnDDEvent , ddDevice.RaiseStateChanged(DCDisplayDeviceState.SessionStarted)");
                            device.RaiseStateChanged(DCDisplayDeviceState.SessionStarted);
                        }
                        m_currDisplayDeviceState = DDDeviceState.SessionStarted;

                        context.FileIOHelper.PostServerEvent(sinkDevice, DMIoComm.DisplayStatus.SESSION_CONNECTED);
                    }
                    break;
                case DDEventType.DataPathStarted:
                    {
                        if (nErr < 0)
                        {
                            break;
                        }
                        if (device != null)
                        {
                            device.RaiseStateChanged(DCDisplayDeviceState.SessionStarted);
                        }
                        m_currDisplayDeviceState = DDDeviceState.SessionStarted;

                        context.FileIOHelper.PostServerEvent(sinkDevice, DMIoComm.DisplayStatus.SESSION_ESTABLISHED);
                    }
                    break;
                case DDEventType.UIBCDataPathStarted:
                    {
                        if (nErr < 0)
                        {
                            break;
                        }
                        if (device != null)
                        {
                            Logging.Info("OnDDEvent , ddDevice.RaiseStateChanged(DCDisplayDeviceState.StreamStared)");
                            device.RaiseStateChanged(DCDisplayDeviceState.StreamStared);
                        }
                        m_currDisplayDeviceState = DDDeviceState.PlayStarted;

                        context.FileIOHelper.PostServerEvent(sinkDevice, DMIoComm.DisplayStatus.PLAY_STARTED);
                    }
                    break;
                case DDEventType.SessionError:
                    {
                        if (nErr < 0)
                        {
                            break;
                        }

                        // No proxy state is raised for a session error; only the tracked state and
                        // the Metro app hear of it.
                        m_currDisplayDeviceState = DDDeviceState.Disconnected;

                        context.FileIOHelper.PostServerEvent(sinkDevice, DMIoComm.DisplayStatus.SESSION_ERROR);
                    }
                    break;
                // Unlike the cases above, this one does not check the error code.
                case DDEventType.SessionClosed:
                    {
                        // The stream is stopped before the session, and only if playback had
                        // started; the sink is then tracked as Disconnected and P2P disconnect is
                        // fired.
                        if (m_currDisplayDeviceState == DDDeviceState.PlayStarted)
                        {
                            device.StopStream();
                        }
                        device.StopSession();
                        m_currDisplayDeviceState = DDDeviceState.Disconnected;
                        context.FireEvent<DCP2PDisconnectEvent>();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adopts ddevice as the current device and returns whether CONNECT_DEVICE should run its
        /// full connect flow. It returns true for the first device and for a different address
        /// (after stopping the old session if one was open). For the same address it returns true
        /// only while Disconnected, so the same MAC at SessionStarted returns false. The tracked
        /// state is not reset here.
        /// </summary>
        private bool SetCurrentDisplayDevice(DCDisplayDevice ddevice)
        {
            bool shouldConfigProp = false;
            if (m_currDisplaydevice == null)
            {
                m_currDisplaydevice = ddevice;
                shouldConfigProp = true;
            }
            else if (!object.Equals(m_currDisplaydevice.Address, ddevice.Address))
            {
                // 如果previous device正在打开session或已打开session，则先停止session，再连接当前device，属性配置，这个时候previous device的数据通道将被关闭
                // 如果previous device已经建立了数据通道，则connect成功后，数据通道将自动创建。
                if (m_currDisplayDeviceState == DDDeviceState.PlayStarted ||
                        m_currDisplayDeviceState == DDDeviceState.SessionStarted)
                {
                    UpdateWFDDeviceInfo(true);
                    m_currDisplaydevice.StopSession();
                }
                m_currDisplaydevice = ddevice;

                shouldConfigProp = true;
            }
            else
            {   // 连接当前ddevice ， 如果当前device已经打开session，则不需要重新配置force-ip
                // The new instance replaces the stored one even when nothing else changes.
                m_currDisplaydevice = ddevice;
                if (m_currDisplayDeviceState == DDDeviceState.Disconnected)
                {
                    shouldConfigProp = true;
                }
            }
            return shouldConfigProp;
        }

        private void UpdateWFDDeviceInfo(bool sessionAvailable)
        {
        }

        /// <summary>
        /// Returns the display context's first proxy cast to DCDisplayDeviceProxy, or null when
        /// there are none. A proxy of another implementing type would throw InvalidCastException.
        /// </summary>
        private DCDisplayDeviceProxy GetDCDisplayDevice()
        {
            IDCDisplayContext displayContext = ServiceLocator.GetInstance<IDCDisplayContext>();
            if (displayContext.Devices.Count() == 0)
            {
                return null;
            }            

            IDCDisplayDeviceProxy deviceProxy = displayContext.Devices.FirstOrDefault<IDCDisplayDeviceProxy>();
            return (DCDisplayDeviceProxy)deviceProxy;
        }


        /// <summary>
        /// Handles one Metro command. isOk stays true unless a branch records an error code, and
        /// only then is ERR_OCCURRED posted. A null command, an empty device list for the display
        /// commands and every successful command post nothing here.
        /// </summary>
        private void ProcessMetroEvent(object sender, EventArgs e)
        {
            IDCContext context = this.Context;

            // handle the setting...
            bool isOk = true;
            int errCode = 0;

            IDCDisplayContext displayContext = ServiceLocator.GetInstance<IDCDisplayContext>();
            DIoHelper.MetroEventArgs args = e as DIoHelper.MetroEventArgs;
            Logging.Info("Metro Event : {0}", args.cmdObj.cmd);
            // set the PC monitor IO commands. NOTE: only defined for display use.
            DMIoComm.MetroCmd cmd = args.cmdObj;
            if (cmd != null)
            {
                // START acts only while P2P is connected, and it always targets the first proxy.
                if (cmd.cmd == DMIoComm.UserCommand.CMD_DISPLAY_START)
                {
                    if (displayContext.Devices.Count == 0)
                    {
                        return;
                    }
                    // start to capture the screen...
                    // check the DC status, only when DC status is P2PConnected.
                    PhysicalAddress macAddress = displayContext.Devices[0].MacAddress;
                    if (context.State == DCState.P2PConnected)
                    {    
                        IDCDisplayDeviceProxy deviceProxy = displayContext.GetDisplayProxy(macAddress);

                        if (deviceProxy == null)
                        {
                            return;
                        }

                        // Connected starts a session, SessionStarted starts the stream. P2P is
                        // connected here, so a sink still tracked as Disconnected (a fresh connect)
                        // becomes Connected and starts a session. During play the command does
                        // nothing.
                        if (m_currDisplayDeviceState == DDDeviceState.SessionStarted)
                        {
                            deviceProxy.StartStream();
                        }
                        else if (m_currDisplayDeviceState == DDDeviceState.Connected || m_currDisplayDeviceState == DDDeviceState.Disconnected)
                        {
                            m_currDisplayDeviceState = DDDeviceState.Connected;
                            deviceProxy.StartSession();
                        }
                    }
                    else if (context.State == DCState.P2PEnabled)
                    {
                    }
                }
                else if (cmd.cmd == DMIoComm.UserCommand.CMD_DISPLAY_STOP)
                {
                    // STOP ends the stream and STOP_GRACEFUL ends the session, both on the first
                    // proxy. Neither changes m_currDisplayDeviceState here; OnDDEvent updates it
                    // when the session closes.
                    if (displayContext.Devices.Count == 0)
                    {
                        return;
                    }
                    PhysicalAddress macAddress = displayContext.Devices[0].MacAddress;
                    IDCDisplayDeviceProxy deviceProxy = displayContext.GetDisplayProxy(macAddress);

                    if (deviceProxy != null)
                    {
                        deviceProxy.StopStream();
                    }
                }
                else if (cmd.cmd == DMIoComm.UserCommand.CMD_DISPLAY_STOP_GRACEFUL)
                {
                    if (displayContext.Devices.Count == 0)
                    {
                        return;
                    }
                    PhysicalAddress macAddress = displayContext.Devices[0].MacAddress;
                    IDCDisplayDeviceProxy deviceProxy = displayContext.GetDisplayProxy(macAddress);

                    if (deviceProxy != null)
                    {
                        deviceProxy.StopSession();
                    }
                }
                else if (cmd.cmd == DMIoComm.UserCommand.CMD_DISPLAY_GET_STATUS)
                {
                    //query the current status....
                    DMIoComm.SinkDevice sinkDevice = null;
                    // With no proxy, the reply carries a fixed sink descriptor named Dummy.
                    DCDisplayDeviceProxy device = GetDCDisplayDevice();
                    if (device == null)
                    {
                        sinkDevice = new DMIoComm.SinkDevice("00-00-00-00-00-00", "Dummy", 0);
                    }
                    else
                    {
                        sinkDevice = new DMIoComm.SinkDevice(device.MacAddress.ToFriendlyString(), device.DeviceName, 0);
                    }
                    // Connected has no case here, so it falls to the default and reports
                    // SESSION_ESTABLISHED.
                    switch (m_currDisplayDeviceState)
                    {
                        case DDDeviceState.SessionStarted:
                            context.FileIOHelper.PostServerEvent(sinkDevice, DMIoComm.DisplayStatus.SESSION_CONNECTED);
                            break;
                        case DDDeviceState.PlayStarted:
                            context.FileIOHelper.PostServerEvent(sinkDevice, DMIoComm.DisplayStatus.PLAY_STARTED);
                            break;
                        case DDDeviceState.Disconnected:
                            context.FileIOHelper.PostServerEvent(sinkDevice, DMIoComm.DisplayStatus.SESSION_ERROR);
                            break;
                        default:
                            context.FileIOHelper.PostServerEvent(sinkDevice, DMIoComm.DisplayStatus.SESSION_ESTABLISHED);
                            break;
                    }
                }
                else if (cmd.cmd == DMIoComm.UserCommand.CMD_CONNECT_PROXIMITY)
                {
                    // sinkMAC is read as name@mac, so "Sink@aa:bb:cc:dd:ee:ff" gives the name Sink
                    // and AA-BB-CC-DD-EE-FF. Without exactly one @, the name is the text before
                    // the first @ (all of it if there is none) and the address stays all zeros. A
                    // MAC that fails to parse is silently left at zeros too.
                    if (!string.IsNullOrEmpty(cmd.sinkMAC))
                    {
                        try
                        {
                            string[] deviceInfo = cmd.sinkMAC.Split('@');
                            PhysicalAddress MACAddr = PhysicalAddress.Parse("00-00-00-00-00-00");
                            if (deviceInfo.Length == 2)
                            {
                                try
                                {
                                    MACAddr = PhysicalAddress.Parse(deviceInfo[1].ToUpper().Replace(':', '-'));
                                }
                                catch (System.Exception ex)
                                {
                                }
                            }

                            // A false result maps to DeviceNotFound (2); an exception anywhere in
                            // the block maps to P2PException (3).
                            if (context.WFDInterface.ConnectProximityDisplay(deviceInfo[0], MACAddr))
                            {
                                isOk = true;
                            }
                            else
                            {
                                isOk = false;
                                errCode = (int)io_err_code.err_code_DeviceNotFound;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            isOk = false;
                            errCode = (int)io_err_code.err_code_P2PException;
                        }
                    }
                    else
                    {
                        isOk = false;
                        errCode = (int)io_err_code.err_code_MacNotFound;
                    }
                }
                else if (cmd.cmd == DMIoComm.UserCommand.CMD_CONNECT_DEVICE)
                {

                    // Connects to a sink by MAC. Colon-separated input is upper-cased and
                    // hyphenated before parsing, so aa:bb:cc:dd:ee:ff becomes AA-BB-CC-DD-EE-FF.
                    // Any exception, including a parse failure, is reported as P2PException (3).
                    if (!string.IsNullOrEmpty(cmd.sinkMAC))
                    {
                        try
                        {
                            PhysicalAddress macAddress = PhysicalAddress.Parse(cmd.sinkMAC.ToUpper().Replace(':', '-'));
                            if (macAddress != null)
                            {
                                // convert mac address to DC device..
                                DCDisplayDevice ddevice = null;
                                DCRawDevice deviceItem = null;
                                // The MAC must match a device that the WFD interface reports, and
                                // that device must be a DCDisplayDevice; otherwise DeviceNotFound
                                // (2) is posted.
                                List<DCRawDevice> deviceList = context.WFDInterface.GetDisplayDevices();
                                foreach (DCRawDevice device in deviceList)
                                {
                                    if (object.Equals(device.Address, macAddress))
                                    {
                                        ddevice = device as DCDisplayDevice;
                                        deviceItem = device;
                                        break;
                                    }
                                }

                                if (ddevice != null)
                                {
                                    // on C Sharp side, simulate only connect straight to the peer in one step.
                                    // not going through discover states....
                                    bool shouldConfigProp = SetCurrentDisplayDevice(ddevice);
                                    // If SetCurrentDisplayDevice returns false (same sink, session
                                    // already open), nothing happens and no error is posted.
                                    if (shouldConfigProp)
                                    {
                                        // DCDisplayManager rebuilds and pushes the WFD device info
                                        // on this event, which fires here before the state moves
                                        // to P2PConnecting.
                                        context.FireWizardEvent<DCWizardDisplayEnabledEvent>();

                                        NewDCP2PConnectingContext payload = new NewDCP2PConnectingContext(deviceItem, context, MAX_CONNECT_TIME);
                                        context.GoTo(DCState.P2PConnecting, payload);

                                        //Intel 4230 does not pop a alert, connectdisplay will not work 
                                        context.WizardConnect(deviceItem, true);

                                        context.WFDInterface.ConnectDisplay(deviceItem);

                                        // Both MAC fields take the same device Address, for the
                                        // ConnectingView page.
                                        HistoryDevice device = new HistoryDevice
                                        {
                                            DeviceName = deviceItem.Description,
                                            DeviceType = deviceItem.Category,
                                            MacAddress = deviceItem.Address.ToFriendlyString(),
                                            P2PMacAddress = deviceItem.Address.ToFriendlyString()
                                        };

                                        IWizardService wizardService = ServiceLocator.GetInstance<IWizardService>();

                                        wizardService.GoTo("ConnectingView", device);
                                    }
                                }
                                else
                                {
                                    isOk = false;
                                    errCode = (int)io_err_code.err_code_DeviceNotFound;
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            isOk = false;
                            errCode = (int)io_err_code.err_code_P2PException;
                        }
                    }
                    else
                    {
                        isOk = false;
                        errCode = (int)io_err_code.err_code_MacNotFound;
                    }
                }
                else
                {
                    // Any other command is answered with InvalidCommand (4).
                    isOk = false;
                    errCode = (int)io_err_code.err_code_InvalidCommand;
                }
            }

            if (!isOk)
            {
                // The error code travels as the third argument of the sink descriptor.
                DMIoComm.SinkDevice sinkDevice = new DMIoComm.SinkDevice("00-00-00-00-00-00", "Dummy", errCode);
                context.FileIOHelper.PostServerEvent(sinkDevice, DMIoComm.DisplayStatus.ERR_OCCURRED);
            }
            return;
        }
    }
}
