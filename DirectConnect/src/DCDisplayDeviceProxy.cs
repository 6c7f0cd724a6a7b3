/*
 * Adapts a DCDisplayDevice to IDCDisplayDeviceProxy: it maps the device's DDState to
 * DCDisplayDeviceState and forwards CurrentState and ipAddress changes as StateChanged. Session
 * and stream calls are checked against the device state first, so repeated or out-of-order calls
 * log and return without reaching the device. Before a session starts, it reads the settings XML
 * loaded at construction, which Bootstrapper creates if missing. That XML selects a video mode and
 * may override hardware encoding. It then builds a DCDisplayConfig from the configuration and the
 * capture rectangle of a chosen screen. The extension class retries starting or stopping at a
 * fixed interval through DispatcherHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Xml.Linq;
using System.IO;

using Pritebex.DCWiFiDisplay;
using Pritebex.DCWlan;
using Pritebex.Toolkit;
using Microsoft.Win32.SafeHandles;
using System.Timers;
using System.Windows.Threading;
using System.Windows.Automation.Peers;

namespace DirectConnect
{
    // Proxy of a display device.
    public class DCDisplayDeviceProxy : IDCDisplayDeviceProxy
    {
        /// <summary>
        /// The wrapped device; Clear unsubscribes from its PropertyChanged and stops its session.
        /// </summary>
        readonly DCDisplayDevice _device;

        /// <summary>
        /// the device will be shown in video device(back panel for Netflix)
        /// it must be set with 1080p
        /// </summary>
        IDCDisplayConfiguration _configuration;

        /// <summary>
        /// At present, we can display only one video device at one time,
        /// so we save the secondary device here, which maybe the audio device.
        /// </summary>
        IDCDisplayDeviceProxy _secondaryDevice;

        // Resolution
        const string BasicResolution = @"00000000000000000000000000000001";

        /// <summary>
        /// Resolution type numbers that AddResolutions turns into 32-character bit strings.
        /// </summary>
        int[] ResolutionType = { 5, 6, 7 };
        const string Root = @"Source_Config";
        const string H264CBPItemsName = @"H264CBP";
        const string CeaSupport = @"CeaSupport";
        const string VideoEncoderHwAccelEnabled = @"VideoEncoderHwAccelEnabled";
        const string Setting = @"Setting";
        const string VideoType = @"VideoType";
        const string CeaIndex = @"CeaIndex";
        const string VesaIndex = @"VesaIndex";
        const string HHIndex = @"HHIndex";

        /// <summary>
        /// Keyed by the bit string from GetResolutionValue, valued by the resolution type;
        /// AddResolutions fills it.
        /// </summary>
        Dictionary<string, int> _ResolutionCollection = new Dictionary<string, int>();

        public DCDisplayDeviceProxy(DCDisplayDevice device, IDCDisplayConfiguration configuration)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            _device = device;
            _device.PropertyChanged += Device_PropertyChanged;
            _configuration = configuration;

            // The settings file is read once here, so later edits to it are not seen by this
            // proxy.
            LoadConfigXML();
        }

        private XDocument _SourceXML;
        private void LoadConfigXML()
        {
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string settingsPath = Path.Combine(localAppData, @"Pritebex\DirectConnect\DirectDisplaySetting.xml");
            // If the file is absent, _SourceXML stays null and every XML lookup returns an empty
            // string. A malformed file makes XDocument.Load throw out of the constructor.
            if (File.Exists(settingsPath) == true)
            {
                _SourceXML = XDocument.Load(settingsPath);
            }
        }

        /// <summary>
        /// For types 5, 6 and 7 this adds keys whose bit 0 and bit 5, 6 or 7 are set; repeated
        /// calls overwrite the same keys.
        /// </summary>
        private void AddResolutions()
        {
            for (int iRes = 0; iRes < ResolutionType.Count(); iRes++)
            {
                _ResolutionCollection[this.GetResolutionValue(ResolutionType[iRes])] = ResolutionType[iRes];
            }
        }

        public IDCDisplayDeviceProxy SecondaryDevice
        {
            get { return _secondaryDevice; }
            set { _secondaryDevice = value; }
        }

        #region protected

        public DCDisplayDevice Target
        {
            get { return _device; }
        }
        #endregion

        #region IDCDisplayDeviceProxy Members

        public IPAddress IPAddress
        {
            get { return _device.ipAddress; }
        }

        public PhysicalAddress MacAddress
        {
            get { return _device.macAddress; }
        }

        public DCDeviceType DeviceType
        {
            get { return _device.type; }
        }

        public string DeviceName
        {
            get { return _device.name; }
        }

        public string FriendlyName
        {
            get { return _device.friendlyName; }
        }

        public PhysicalAddress P2PMacAddress
        {
            get
            {
                // A device without a P2P peer reports PhysicalAddress.None, never null.
                if (_device.p2pDevice == null)
                {
                    return PhysicalAddress.None;
                }
                else
                {
                    return _device.p2pDevice.p2pDeviceAddress;
                }
            }
        }

        public DCDisplayDeviceState State
        {
            get
            {
                // Idle is reported to callers as Ready. The other states map to their namesakes;
                // a stopping stream reads as NotInited.
                if (_device.CurrentState == DDState.Idle)
                {
                    return DCDisplayDeviceState.Ready;
                }
                switch (_device.CurrentState)
                {
                    case DDState.CommandPending:
                        return DCDisplayDeviceState.CommandPending;
                    case DDState.SessionStarted:
                        return DCDisplayDeviceState.SessionStarted;
                    case DDState.StreamStarted:
                        return DCDisplayDeviceState.StreamStared;
                }
                return DCDisplayDeviceState.NotInited;
            }
        }

        public event DCDisplayDeviceStateChangedEventHandler StateChanged;

        public void RaiseStateChanged(DCDisplayDeviceState state)
        {
            // The handler is copied to a local so an unsubscription between the null check and the
            // call cannot cause a NullReferenceException.
            var handle = StateChanged;
            if (handle != null)
            {
                handle(this, new DCDisplayDeviceStateChangedEventArgs(state));
            }
        }

        public bool StartSession()
        {
            if (_device.CurrentState == DDState.SessionStarted ||
                _device.CurrentState == DDState.StreamStarted)
            {
                Logging.Warn("DCDisplayDeviceProxy.StartSession: session has been started already.");
                return true;
            }
            // The video mode is pushed only when the setting is on, which is the default when it
            // is absent.
            if (Settings.Get<bool>("EnableResolutionSetting", true))
                SetVideoMode();

            // add session first, then stream
            var cfg = GetConfigurationInformation();

            var status = DDStatus.DDS_FAIL;
            // cfg is null after Clear, because the configuration is gone; status then stays
            // DDS_FAIL and the method returns false.
            if (cfg != null)
            {
                status = _device.StartSession(cfg);
            }
            if (status != DDStatus.DDS_SUCCESS)
            {
                Logging.Warn("DCDisplayDeviceProxy.StartSession: unable to start session {0}.", status);
                return false;
            }

            Logging.Info("DCDisplayDeviceProxy.StartSession: okay.");
            return true;
        }

        //for hardware encoder
        private string GetHardwareEncoderType()
        {
            // Empty when the value is not in the file. GetConfigurationInformation then uses the
            // configuration's value.
            return GetXmlValue(Root, Setting, VideoEncoderHwAccelEnabled, _SourceXML);
        }

        private void SetVideoMode()
        {
            // change the Encoding Scheme by dynamically changing it in the Device Info Frames
            string strVideoTypeIndex = GetVideoType();
            int preVideoType = 0;
            // Whether a VideoType is stored decides between a configured mode and the initial
            // SetVideoMode(0, 0, 0).
            if (string.IsNullOrEmpty(strVideoTypeIndex) == false)
            {
                // A non-numeric VideoType makes Convert.ToInt32 throw a FormatException.
                preVideoType = Convert.ToInt32(strVideoTypeIndex);

                string preIndex = "0";
                // A VideoType matching none of the three display kinds keeps the index "0" and
                // still calls SetVideoMode with it.
                if (preVideoType == (Int32)tag_dds_videoDisplay.DDS_cea)
                {
                    preIndex = GetIndex(CeaIndex);
                }
                else if (preVideoType == (Int32)tag_dds_videoDisplay.DDS_vesa)
                {
                    preIndex = GetIndex(VesaIndex);
                }
                else if (preVideoType == (Int32)tag_dds_videoDisplay.DDS_hh)
                {
                    preIndex = GetIndex(HHIndex);
                }

                // A known type whose index element is missing yields an empty string and skips
                // SetVideoMode. For example, a CEA VideoType without a CeaIndex element sends
                // nothing.
                if (string.IsNullOrEmpty(preIndex) == false)
                {
                    DCDisplayConfig.SetVideoMode(0, preVideoType, Convert.ToUInt32(preIndex));
                }
            }
            else
            {
                // according to IHV(IntelProvider.cs), the initial note(SetVideoMode(0,0,0)) must be given before start service, and only once
                DCDisplayConfig.SetVideoMode(0, 0, 0);
            }
        }

        private string GetIndex(string type)
        {
            return GetXmlValue(Root, Setting, type, _SourceXML);
        }

        private string GetVideoType()
        {
            return GetXmlValue(Root, Setting, VideoType, _SourceXML);
        }

        /// <summary>
        /// Returns the text of the first child named itemName under root/itemsName, or an empty
        /// string when the document, root, section or item is missing. With the default file,
        /// ("Source_Config", "Setting", "CeaIndex") returns "5".
        /// </summary>
        private string GetXmlValue(string root, string itemsName, string itemName, XDocument xml)
        {
            try
            {
                // A null document means the settings file did not exist when the proxy was built.
                if (xml == null)
                    return string.Empty;
                XElement top = xml.Element(root);
                if (top == null || top.Element(itemsName) == null)
                    return string.Empty;
                // Names compare as XName from the strings, so only elements without a namespace
                // match.
                IEnumerable<XElement> items = xml.Element(root).Element(itemsName).Elements().Where(item => item.Name == itemName);
                if (items.FirstOrDefault() != null)
                { return items.FirstOrDefault().Value; }
                else
                    return string.Empty;

            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message is the original
                // exception text.
                throw new Exception(ex.ToString());
            }
        }

        //For Resolution
        private string GetResolutionValue(int resolutionType)
        {
            // The type number selects one bit; type 5 gives 32.
            int typeBit = (int)Math.Pow(2, resolutionType);
            // BasicResolution is parsed as a decimal number, which is 1, so type 5 gives 1 | 32 =
            // 33.
            int value = Convert.ToInt32(BasicResolution) | typeBit;
            // The value is written in base 2, so 33 becomes "100001" and is then left-padded with
            // zeros to 32 characters.
            string result = string.Format("{0}", Convert.ToString(value, 2));
            if (result.Length < BasicResolution.Length)
            {
                int padding = BasicResolution.Length - result.Length;
                for (int i = 0; i < padding; i++)
                {
                    result = "0" + result;
                }
            }
            return result;
        }

        public bool StopSession()
        {
            // StreamStopping is accepted too, so a stream that is shutting down can still have its
            // session stopped.
            if (_device.CurrentState == DDState.SessionStarted ||
                _device.CurrentState == DDState.StreamStarted || _device.CurrentState == DDState.StreamStopping)
            {
                var status = _device.StopSession();
                if (status != DDStatus.DDS_SUCCESS)
                {
                    Logging.Warn("DCDisplayDeviceProxy.StopSession: unable to stop session {0}.", status);
                    return false;
                }
                Logging.Info("DCDisplayDeviceProxy.StopSession: Stop session okay.");
                return true;
            }

            // do nothing if session is not started yet.
            Logging.Warn("DCDisplayDeviceProxy.StopSession: Session is not started.");
            // The return is false both when nothing was started and when the device call fails.
            return false;
        }

        public bool StartStream()
        {
            if (_device.CurrentState == DDState.StreamStarted)
            {
                // ignore it.
                Logging.Warn("DCDisplayDeviceProxy.StartStream: Stream is stared already so ignore it.");
                return true;
            }
            // A stream can start only inside a started session; every other state, including Idle,
            // is refused.
            if (_device.CurrentState == DDState.SessionStarted)
            {
                var status = _device.StartStream();
                if (status != DDStatus.DDS_SUCCESS)
                {
                    Logging.Warn("DCDisplayDeviceProxy.StartStream: unable to start stream : {0}.", status);
                    return false;
                }
                Logging.Info("DCDisplayDeviceProxy.StartStream: okay.");
                return true;

            }
            Logging.Warn("DCDisplayDeviceProxy.StartStream: Unable to start stream.");
            return false;
        }

        public bool StopStream()
        {
            // A stream that is already stopping is stopped again instead of being ignored.
            if (_device.CurrentState == DDState.StreamStarted ||
                _device.CurrentState == DDState.StreamStopping)
            {
                var status = _device.StopStream();
                if (status != DDStatus.DDS_SUCCESS)
                {
                    Logging.Warn("DCDisplayDeviceProxy.StopStream: unable to stop stream.");
                    return false;
                }
                Logging.Info("DCDisplayDeviceProxy.StopStream: okay.");
                return true;
            }

            // ignore it.
            Logging.Info("DCDisplayDeviceProxy.StopStream: Stream is not stared so ignore it.");
            return false;
        }

        public bool OpenFilterGraphView()
        {
            var status = _device.OpenFilterGraphView();
            if (status != DDStatus.DDS_SUCCESS)
            {
                Logging.Warn("DCDisplayDeviceProxy: unable to open filter graph view.");
                return false;
            }
            return true;
        }

        public bool CloseFilterGraphView()
        {
            var status = _device.CloseFilterGraphView();
            if (status != DDStatus.DDS_SUCCESS)
            {
                Logging.Warn("DCDisplayDeviceProxy: unable to close filter graph view.");
                return false;
            }
            return true;
        }

        //when screen mode changed from "only 1 screen" to "duplicate screen" in smartphone mode issue
        public bool ResetCaptureRect()
        {
            // Recomputes the rectangle from the current screen set, so a change in the monitor
            // layout is picked up. With no screens, null is passed on.
            var status = _device.SetCaptureRect(GetCaptureRect());
            if (status != DDStatus.DDS_SUCCESS)
            {
                Logging.Warn("DCDisplayDeviceProxy: unable to reset the capture rect.");
                return false;
            }
            return true;
        }

        public void Clear()
        {
            // The handler is detached and StateChanged cleared before StopSession, so the stop
            // raises no StateChanged through this proxy.
            _device.PropertyChanged -= Device_PropertyChanged;
            _configuration = null;
            StateChanged = null;

            // With _configuration now null, any later StartSession on this proxy fails.
            this.StopSession();
        }

        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both properties raise the current mapped state, so a listener may get the same state
            // more than once.
            if (e.PropertyName == "CurrentState")
            {
                RaiseStateChanged(this.State);
            }
            else if (e.PropertyName == "ipAddress")
            {
                RaiseStateChanged(this.State);
            }
        }

        private void OnDisplayDeviceEvent(DDEventArgs e)
        {
            // the device may be in diffrent state but with same interface State, so just check it whether has been changed.
            RaiseStateChanged(this.State);
        }

        #endregion

        private DCDisplayConfig GetConfigurationInformation()
        {
            var source = _device.ipAddress;
            IDCContext context = ServiceLocator.GetInstance<IDCContext>();
            context.GetSourceIPAddress(source);

            // Checked after the source address lookup; null here makes StartSession fail.
            if (_configuration == null)
            {
                return null;
            }

            // The configured TCP port number is cast to uint for DCDisplayConfig.
            uint port = (uint)_configuration.DisplayWFDDeviceInfo.TcpPortNumber;

            var setting = _configuration.SourceConfiguration;
            var captureRect = GetCaptureRect();

            //We translate our own configurations to DCWiFiDisplay lib
            var info = new DCDisplayConfig()
            {
                ConfigPath = setting.ServiceConfigurationPath,
                Port = port
            };

            string HardwareEncoderType = GetHardwareEncoderType();
            // A HW acceleration value stored in the settings file takes precedence over the
            // configuration's value.
            if (string.IsNullOrEmpty(HardwareEncoderType))
            {
                info.VideoEncoderHwAccelEnable = setting.VideoEncoderHwAccelEnabled;
            }
            else
            {
                // Convert.ToBoolean accepts "True" or "False" in any case; any other text throws a
                // FormatException.
                info.VideoEncoderHwAccelEnable = Convert.ToBoolean(HardwareEncoderType);
            }

            info.UIBCEnabled = setting.UIBCEnabled;

            // only required for DirectMirror mode whether display capability has received or not.
            info.DisplayCaptureRect = captureRect;

            Logging.Info("DirectDisplay Configuration Information:");
            Logging.Info("cfgPath: {0}", setting.ServiceConfigurationPath);
            Logging.Info("port Number: {0}", port);
            Logging.Info("Session Type: {0}", info.SessionMgmtType);
            Logging.Info("Video Encode: {0}", info.VideoEncoderType);
            Logging.Info("Audio Encode: {0}", info.AudioEncoderType);
            Logging.Info("Transp Type: {0}", info.TransportType);
            Logging.Info("UIBC Enabled: {0}", setting.UIBCEnabled);
            Logging.Info("Video Encoder HwAccel Enabled: {0}", setting.VideoEncoderHwAccelEnabled);
            Logging.Info("Rect, LRUB: {0}/{1}/{2}/{3}", captureRect.Left, captureRect.Right, captureRect.Top, captureRect.Bottom);

            return info;
        }

        /// <summary>
        /// Check whether screen A is larger than screen B in width or height.
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        private bool isScreenLarger(System.Windows.Forms.Screen A, System.Windows.Forms.Screen B)
        {
            if (A.Bounds.Right - A.Bounds.Left > B.Bounds.Right - B.Bounds.Left ||
                A.Bounds.Bottom - A.Bounds.Top > B.Bounds.Bottom - B.Bounds.Top)
            {
                return true;
            }
            return false;
        }
        private DCDisplayCapRect GetCaptureRect()
        {
            var screens = System.Windows.Forms.Screen.AllScreens;
            System.Windows.Forms.Screen screen = null;

            // Picks the first non-primary screen. If every screen is primary, the last one is
            // used. With [primary, second] the second is captured; with only [primary] the primary
            // is.
            foreach (var item in screens)
            {
                screen = item;
                if (item.Primary == false)
                    break;
            }

            // Null only when AllScreens returned no screens.
            if (screen == null)
            {
                return null;
            }

            var captureRect = new DCDisplayCapRect()
            {
                Left = screen.Bounds.Left,
                Top = screen.Bounds.Top,
                Right = screen.Bounds.Right,
                Bottom = screen.Bounds.Bottom
            };
            return captureRect;
        }
    }

    /// <summary>
    /// Extension methods for Display Device.
    /// </summary>
    public static class DCDisplayDeviceProxyExtensions
    {
        /// <summary>
        /// Interval between attempts passed to DispatcherHelper; a timeout is given in the same
        /// unit.
        /// </summary>
        const int REPEAT_INTERVAL = 500;
        public static void StartAsync(this IDCDisplayDeviceProxy device, int timeout, Action exitAction)
        {
            // Integer division sets the attempt count; a timeout of 1200 gives 2, and anything
            // below 500 gives 0.
            var count = timeout / REPEAT_INTERVAL;

            // try to start it again invoking start session later 
            DispatcherHelper.Repeat(REPEAT_INTERVAL, () => TryStartDisplayDevice(device), count, exitAction);
        }

        //when stream stopping(W board powered off or display release the connection), we should try
        //to build connection again without starting session. 
        private static bool TryStartDisplayDevice(IDCDisplayDeviceProxy device)
        {
            // A session is started only from Ready, and a failed start returns true at once.
            if (device.State == DCDisplayDeviceState.Ready)
            {
                if (!device.StartSession())
                {
                    return true;
                }
            }

            // Reaching a session or stream state also returns true; any other state, such as Ready
            // after a start that has not yet changed state, returns false.
            if (device.State == DCDisplayDeviceState.SessionStarted || 
                device.State == DCDisplayDeviceState.StreamStared)
            {
                return true;
            }

            return false;
        }
        public static void StopAndWait(this IDCDisplayDeviceProxy device, int timeout)
        {
            var count = timeout / REPEAT_INTERVAL;
            DispatcherHelper.RepeatAndWait(REPEAT_INTERVAL, () => TryStopDisplayDevice(device), count);
        }

        /// <summary>
        /// Passes a timeout of 0, which gives a repeat count of 0.
        /// </summary>
        public static void StopAndWait(this IDCDisplayDeviceProxy device)
        {
            StopAndWait(device, 0);
        }

        public static DispatcherRepeatOperation StopAsync(this IDCDisplayDeviceProxy device, int timeout)
        {
            // Same as the three-argument overload with no exit action.
            return StopAsync(device, timeout, null);
        }

        public static DispatcherRepeatOperation StopAsync(this IDCDisplayDeviceProxy device, int timeout, Action exitAction)
        {
            var count = timeout / REPEAT_INTERVAL;

            // try to stop it again after sometime.
            return DispatcherHelper.Repeat(REPEAT_INTERVAL, () => TryStopDisplayDevice(device), count, exitAction);
        }

        

        private static bool TryStopDisplayDevice(IDCDisplayDeviceProxy device)
        {
            // Tears down in order, stream first and then session; a failed stop returns true at
            // once.
            if (device.State == DCDisplayDeviceState.StreamStared)
            {
                if (!device.StopStream())
                {
                    return true;
                }
            }

            if (device.State == DCDisplayDeviceState.SessionStarted)
            {
                if (!device.StopSession())
                {
                    return true;
                }
            }

            // Ready or Unknonw returns true; other states, such as CommandPending or NotInited,
            // return false.
            if (device.State == DCDisplayDeviceState.Ready 
                || device.State == DCDisplayDeviceState.Unknonw)
            {
                return true;
            }

            return false;
        }
    }
}
