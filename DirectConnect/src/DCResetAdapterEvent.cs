using Pritebex.DCWlan;
using DirectConnect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Pritebex.Toolkit;
using Pritebex.DCWiFiDisplay;
using System.Configuration;
using System.Xml.Linq;
using System.IO;
using Microsoft.Win32;
using System.Security.Principal;
using System.Threading;
using DMIoComm;

namespace DirectConnect
{
    [DCStateRegistration(DCState.P2PReinvoking)]
    [DCStateRegistration(DCState.P2PHosted)]
    [DCStateRegistration(DCState.P2PScanning)]
    [DCStateRegistration(DCState.P2PJoining)]
    [DCStateRegistration(DCState.P2PConnected)]
    [DCStateRegistration(DCState.P2PHostedConnecting)]
    [DCStateRegistration(DCState.P2PInviting)]
    [DCStateRegistration(DCState.P2PDisabled)]
    [DCStateRegistration(DCState.P2PEnabled)]
    [DCStateRegistration(DCState.P2PConnecting)]
    [DCStateRegistration(DCState.P2PConnectedScanning)]
    [DCStateRegistration(DCState.P2PHostedScanning)]
    public sealed class DCResetAdapterEvent : DCEventBase<DCAdapter>
    {
        const uint MAX_CONNECT_TIME = 120;
        private const string Root = "Source_Config";
        private const string OperationChannel = "Is2gChannel";
        private const string Setting = "Setting";

        public override void OnEnter(DCAdapter adapter)
        {
            var dc = Context;

            Logging.Info("display2012 onResetadapter enter");
            if (dc.Adapter == adapter)
            {
                return;
            }
            Logging.Info("display2012 onResetadapter dc.Adapter != adapter");

            if (dc.P2PVInterface != null)
            {
                dc.P2PVInterface.StopDiscovery();
                dc.P2PVInterface = null;
            }
            if (dc.WFDInterface != null)
            {
                dc.WFDInterface = null;
            }
            if (dc.WlanVInterface != null)
            {
                var hostInterface = dc.WlanVInterface.hostInterface;
                if (hostInterface != null)
                {
                    dc.FireWizardEvent<DCWizardDisconnectingEvent>();
                    hostInterface.DisconnectNetwork();
                }
                dc.WlanVInterface.ProcessEvent -= DCWlanInterface_ProcessEvent;
                dc.WlanVInterface.Dispose();
                dc.WlanVInterface = null;
            }

            dc.Adapter = null;
            if (adapter == null)
            {
                dc.FireWizardEvent<DCUnRegisterDisplayEventHandlerEvent>();
                var displayDevice = GetDCDisplayDevice();
                if (displayDevice != null)
                {
                    displayDevice.StopSession();
                }
                dc.GoTo(DCState.P2PDisabled);
                Logging.Info("display2012 adapter is null, go to P2PDisabled");
                return;
            }
            var wlanInterface = adapter.wlanInterface;
            if (wlanInterface == null)
            {
                Logging.Info("display2012 adapter.wlanInterface is null, adapter is{0}", adapter.ToString());
                return;
            }

            wlanInterface.ProcessEvent += DCWlanInterface_ProcessEvent;
            try
            {
                Pritebex.DCWlan.DCHostProfile hostProfile = wlanInterface.GetOrCreateHostProfile();
                Pritebex.DCWlan.DCP2PConfig p2pConfig = hostProfile.p2pSettings;
                Pritebex.DCWlan.DCP2PVInterface p2pVInterface = wlanInterface.EnableP2PMode(true, p2pConfig);

                WFD_DISPLAY_OPERBAND opband = WFD_DISPLAY_OPERBAND.WFD_2G;
                dc.Adapter = adapter;
                dc.WlanVInterface = wlanInterface;
                dc.P2PVInterface = p2pVInterface;
                var wfdInterface = wlanInterface.EnableDisplay(true);
                dc.WFDInterface = wfdInterface;
                if (wfdInterface != null)
                {
                    dc.FireWizardEvent<DCWizardDisplayEnabledEvent>();
                    dc.FireWizardEvent<DCRegisterDisplayEventHandlerEvent>();
                    if (!IsGeneralChannel() && dc.WFDInterface.IsSupport5GMode())
                        opband = WFD_DISPLAY_OPERBAND.WFD_5G;
                    if (Settings.Get<bool>("EnableChannelSetting", true))
                    {
                        dc.WFDInterface.SetWFDGOBand(opband);
                    }
                }
                else
                {
                    Logging.Error("Unable to enable WIFI display.");
                }

                Logging.Info("startup, sync with metro");
                DMIoComm.SinkDevice selectedDevice = new DMIoComm.SinkDevice("00-00-00-00-00-00", "Dummy", 0);
                dc.FileIOHelper.PostServerEvent(selectedDevice, DMIoComm.DisplayStatus.DSC);
                DMIoComm.SinkDevice dummyDevice = new DMIoComm.SinkDevice("00-00-00-00-00-00", "Dummy", 0);
                dc.FileIOHelper.PostServerEvent(dummyDevice, DMIoComm.DisplayStatus.DSC);
            }
            catch (Exception ex)
            {
                Logging.Warn("Unable to enable P2P, Error: {0}.", ex);
                // Not stored in the context, so no later reset would detach the handler.
                if (dc.WlanVInterface != wlanInterface)
                    wlanInterface.ProcessEvent -= DCWlanInterface_ProcessEvent;
            }
            finally
            {
                // P2P is enabled only once its interface is stored; a failure before that leaves
                // P2P disabled.
                dc.GoTo(dc.P2PVInterface != null ? DCState.P2PEnabled : DCState.P2PDisabled);
                Logging.Info("display2012 go to {0}", dc.State);
            }
        }

        /// <summary>
        /// Determine if the 2.4G channel is configured
        /// </summary>
        private bool IsGeneralChannel()
        {
            string localdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string settingFilePath = System.IO.Path.Combine(localdata, @"Pritebex\DirectConnect\DirectDisplaySetting.xml");

            if (!File.Exists(settingFilePath))
                return true;
            XDocument xmlDoc = XDocument.Load(settingFilePath);
            string xmlSetting = GetXmlValue(Root, Setting, OperationChannel, xmlDoc);
            if (xmlSetting != "0")
                return true;
            return false;
        }
        private string GetXmlValue(string root, string itemsName, string itemName, XDocument xml)
        {
            try
            {
                if (xml == null)
                {
                    return string.Empty;
                }

                XElement rootElement = xml.Element(root);
                if (rootElement == null || rootElement.Element(itemsName) == null)
                {
                    return string.Empty;
                }
                IEnumerable<XElement> elements = xml.Element(root).Element(itemsName).Elements().Where
                 (item => item.Name == itemName);
                if (elements.FirstOrDefault() != null)
                {
                    return elements.FirstOrDefault().Value;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        private DCDisplayDeviceProxy GetDCDisplayDevice()
        {
            var displayContext = ServiceLocator.GetInstance<IDCDisplayContext>();
            if (displayContext.Devices.Count() == 0)
            {
                return null;
            }
            var device = displayContext.Devices.FirstOrDefault();
            PhysicalAddress pa = device.MacAddress;
            IDCDisplayDeviceProxy dcDisplayDevice = displayContext.GetDisplayProxy(pa);
            return dcDisplayDevice as DCDisplayDeviceProxy;
        }
        void DCWlanInterface_ProcessEvent(object sender, DCEventArgs e)
        {
            if (Context.P2PVInterface == null)
            {
                Logging.Warn("The p2pVInterface is invalid.");
            }
            var dc = Context;
            DCP2PDevice p2pDevice;
            DMIoComm.SinkDevice selectedDevice = new DMIoComm.SinkDevice("00-00-00-00-00-00", "Dummy", 0);
            switch (e.type)
            {
                case DCEventType.DCE_HOST_NETWORK_UP:
                    Context.FireEvent<DCConnectedToNetworkEvent>();
                    Logging.Info("DCWlanInterface_ProcessEvent: {0} is handled.", e.type);
                    break;
                case DCEventType.DCE_HOST_NETWORK_DOWN:
                    Logging.Error("DCWlanInterface_ProcessEvent: {0} not handled.", e.type);
                    break;
                case DCEventType.DCE_HOST_STATION_MAC_JOINED:
                    Context.FireEvent<DCDeviceLeft>((string)e.eventObj);
                    Logging.Info("DCWlanInterface_ProcessEvent: {0} is handled.", e.type);
                    break;
                case DCEventType.DCE_HOST_STATION_MAC_AUTHORIZED:
                    Context.FireEvent<DCDeviceAuthenticated>((string)e.eventObj);
                    Logging.Info("DCWlanInterface_ProcessEvent: {0} is handled.", e.type);
                    break;
                case DCEventType.DCE_CLIENT_NETWORK_DOWN:
                    Context.FireEvent<DCDisconnectedFromNetworkEvent>();
                    Logging.Info("DCWlanInterface_ProcessEvent: {0} is handled.", e.type);
                    break;
                case DCEventType.DCE_CLIENT_NETWORK_UP:
                    Logging.Warn("DCWlanInterface_ProcessEvent: {0} not handled.", e.type);
                    break;
                case DCEventType.DCE_IHV_START:
                case DCEventType.DCE_IHV_MESSAGE_RECEIVED:
                case DCEventType.DCE_IHV_MESSAGE_SEND_COMPLETE:
                    Logging.Warn("DCWlanInterface_ProcessEvent: {0} not handled.", e.type);
                    break;
                case DCEventType.DCE_IHV_QUIT:
                    Logging.Error("DCWlanInterface_ProcessEvent: {0} not handled.", e.type);
                    break;
                case DCEventType.DCE_IHV_STOP:
                    Logging.Warn("DCWlanInterface_ProcessEvent: {0} not handled.", e.type);
                    break;
                case DCEventType.DCE_ADAPTER_ADDED:
                case DCEventType.DCE_ADAPTER_REMOVED:
                    Context.FireEvent<DCResetAdapterEvent>();
                    break;
                case DCEventType.DCE_P2P_DEVICE_DISCOVERED:
                    p2pDevice = e.eventObj as DCP2PDevice;
                    Context.FireEvent<DCP2PDeviceDiscoveredEvent>(p2pDevice);
                    Logging.Info("Device discovered.");
                    break;
                case DCEventType.DCE_P2P_CONNECTION_REQUEST:
                    var request = e.eventObj as DCP2PConnectionRequest;
                    var connectRequest = new DCP2PConnectionRequestArgs(request, DCP2PConnectionRequestType.P2PConnect);

                    Context.FireEvent<DCP2PConnectionRequestEvent>(connectRequest);
                    break;
                case DCEventType.DCE_P2P_INVITATION_RELAUNCH:
                    var relaunchedInvitation = e.eventObj as DCP2PConnectionRequest;
                    var inviteRequest = new DCP2PConnectionRequestArgs(relaunchedInvitation, DCP2PConnectionRequestType.P2PJoin);

                    Context.FireEvent<DCP2PConnectionRequestEvent>(inviteRequest);
                    break;
                case DCEventType.DCE_P2P_INVITATION_RECEIVED:
                    var receivedInvitation = e.eventObj as DCP2PConnectionRequest;
                    var receivedInviteRequest = new DCP2PConnectionRequestArgs(receivedInvitation, DCP2PConnectionRequestType.P2PJoin);
                    Context.FireEvent<DCP2PConnectionRequestEvent>(receivedInviteRequest);
                    break;
                case DCEventType.DCE_P2P_PERSISTENT_GROUP_RESULT:
                    Logging.Error("DCWlanInterface_ProcessEvent: {0} not handled.", e.type);
                    break;
                case DCEventType.DCE_P2P_INVITE_PERSISTENT_GROUP:
                    Logging.Warn("DCWlanInterface_ProcessEvent: {0} not handled.", e.type);
                    break;
                case DCEventType.DCE_P2P_INVITATION_RESULT:
                    var invitationResult = e.eventObj as DCP2PConnectionRequest;
                    var invitationResultRequest = new DCP2PConnectionRequestArgs(invitationResult, DCP2PConnectionRequestType.P2PInvite);
                    Context.FireEvent<DCP2PConnectionRequestEvent>(invitationResultRequest);
                    Logging.Info("DCWlanInterface_ProcessEvent: {0} is handled.", e.type);
                    break;
                case DCEventType.DCE_P2P_PERSISTED_GROUP_INVITATION_RESULT:
                    var persistedGroupInvitation = e.eventObj as DCP2PConnectionRequest;
                    var persistedGroupRequest = new DCP2PConnectionRequestArgs(persistedGroupInvitation, DCP2PConnectionRequestType.P2PInvitePersistedGroup);
                    Context.FireEvent<DCP2PConnectionRequestEvent>(persistedGroupRequest);
                    Logging.Info("DCWlanInterface_ProcessEvent: {0} is handled.", e.type);
                    break;
                case DCEventType.DCE_P2P_INVITATION_RESULT_NEW:
                    Context.FireEvent<DCP2PInvitationResultEvent>(e.eventObj);
                    Logging.Info("DCWlanInterface_ProcessEvent: {0} is handled.", e.type);
                    break;
                case DCEventType.DCE_P2P_GROUP_STARTED:
                    var hostProfile = (P2PProfile)e.eventObj;
                    Context.FireEvent<DCP2PGroupStartedEvent>(hostProfile);
                    Logging.Info("Hosting Network SSID = {0}.", hostProfile.ssid);
                    break;
                case DCEventType.DCE_P2P_CLIENT_JOINED_A_GROUP:
                    var clientProfile = (P2PProfile)e.eventObj;
                    Context.FireEvent<DCP2PGroupStartedEvent>(clientProfile);
                    Logging.Info("Connected to Network SSID = " + clientProfile.ssid);
                    break;
                case DCEventType.DCE_P2P_GROUP_REMOVED:
                    Logging.Info("DCWlanInterface_ProcessEvent: {0} is handling.", e.type);
                    Context.FireEvent<DCP2PGroupRemovedEvent>();
                    break;
                case DCEventType.DCE_P2P_CONNECT_FAILED:
                    var connectResult = (DCP2PVInterface.P2PConnectionResult)e.eventObj;
                    Context.FireEvent<DCP2PConnectCompletedEvent>(connectResult);
                    Logging.Warn("Connection establishment failed, error code = " + connectResult);
                    break;
                case DCEventType.DCE_P2P_CONNECT_SUCCESS:
                    Context.FireEvent<DCP2PConnectCompletedEvent>(DCP2PVInterface.P2PConnectionResult.Success);
                    Logging.Info("DCWlanInterface_ProcessEvent: {0}", e.type);
                    break;
                case DCEventType.DCE_P2P_RECONNNECT_SUCCESS:
                    {
                        var session = (DCWlanVInterface)sender;
                        var device = session.hostInterface.neighbors.FirstOrDefault();
                        Context.FireEvent<DCP2PReconnnectSucessEvent>(device);
                        break;
                    }
                case DCEventType.DCE_P2P_RECONNNECT_FAILED:
                    {
                        var connectContext = Context.GetStateContext<NewDCP2PConnectingContext>();
                        DCRawDevice remoteRawDevice = null;
                        if (connectContext != null)
                        {
                            remoteRawDevice = connectContext.RemoteDevice;
                        }

                        Context.GoTo(DCState.P2PEnabled);
                        var reconnectResult = new NewDCP2PConnectResult(remoteRawDevice, DCP2PConnectResultState.Failed);
                        Context.FireWizardEvent<NewDCWizardConnectCompletedEvent>(reconnectResult);
                        if (remoteRawDevice != null && remoteRawDevice.Address != null)
                        {
                            var pa = remoteRawDevice.Address;
                            string p2pMacAddr = pa.ToFriendlyString();
                            selectedDevice = new DMIoComm.SinkDevice(p2pMacAddr, remoteRawDevice.Description, 0);
                        }
                        dc.FileIOHelper.PostServerEvent(selectedDevice, DMIoComm.DisplayStatus.DSF);
                        break;
                    }
                case DCEventType.DCE_PNP_DEVICE_ADDED:
                    OnPnpDeviceAdded(e.eventObj);
                    break;
                case DCEventType.DCE_HOST_START_SUCCESS:
                case DCEventType.DCE_HOST_START_FAIL:
                case DCEventType.DCE_HOST_STOP_SUCCESS:
                    break;
                default:
                    Logging.Warn("DCWlanInterface_ProcessEvent: {0} not handled.", e.type);
                    break;
            }
        }

        private void OnPnpDeviceAdded(object obj)
        {
            Context.FireWizardEvent<DCWizardDisplayEnabledEvent>();

            var wfdDevice = (DCDevice)obj;
            var displayDevices = Context.WFDInterface.GetDisplayDevices();
            var result = displayDevices.Where(d => d.Address.Equals(((DCRawDevice)wfdDevice).Address));
            var rawDevice = result.FirstOrDefault();
            HistoryDevice historyDevice = new HistoryDevice();
            if (rawDevice != null)
            {
                historyDevice.DeviceName = rawDevice.Description;
                historyDevice.DeviceType = rawDevice.Category;
                historyDevice.MacAddress = rawDevice.Address.ToFriendlyString();
                historyDevice.P2PMacAddress = rawDevice.Address.ToFriendlyString();
            }
#if !DCUAC
            var wizardService = ServiceLocator.GetInstance<IWizardService>();
            var dc = ServiceLocator.GetInstance<IDCContext>();
            if (rawDevice != null)
            {
                dc.FireWizardEvent<DCWizardDisplayEnabledEvent>();
                var stateContext = new NewDCP2PConnectingContext(rawDevice, dc, MAX_CONNECT_TIME);
                dc.GoTo(DCState.P2PConnecting, stateContext);

                dc.WizardConnect(rawDevice, true);

                wizardService.GoTo("ConnectingView", historyDevice);
            }
#endif

            ParameterizedThreadStart threadStart = new ParameterizedThreadStart(ConnectDisplay);
            Thread thread = new Thread(threadStart);
            thread.Start(rawDevice);
        }

        private void ConnectDisplay(object parameter)
        {
            var device = parameter as DCRawDevice;
            if (device != null)
            {
                Context.WFDInterface.ConnectDisplay(device);
            }
        }

    }
}
