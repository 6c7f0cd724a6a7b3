/*
 * Backs the tray menu. It exposes the connection state, the host name, the devices of the active
 * peer-to-peer network and a list of previously seen display devices. It also offers commands to
 * scan, disconnect, and show help, options, about, settings and exit. Most values are read on
 * demand from the IDCContext that ServiceLocator returns, so bindings refresh only when a
 * property-changed notification is raised, mostly from the context's StatusChanged handler.
 * Exiting takes two steps: CloseApplication sets _closeApplicationCommand to null as a marker, and
 * later the status handler shuts down once P2P is off, or OnAppExitAfterConnection resets the
 * adapter when a DCAppExitEvent arrives.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Runtime.InteropServices;
using System.Collections.Specialized;

using Pritebex.DCWlan;
using Pritebex.Toolkit;
using DirectConnect.Wizard.Pages;

namespace DirectConnect
{
    public class TrayViewModel : ObservableObject
    {
        /// <summary>
        /// Win32 ShowWindow. Help uses it with SW_RESTORE to bring back the window of a help viewer
        /// that is already running, including a minimized one.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        private const uint DEFAULT_DISCOVERY_TIME = 300;
        private const int SW_RESTORE = 9;
        /// <summary>
        /// Subscribes to context status changes, then creates the commands. Every command except
        /// ViewActivatedCommand gets a CanExecute predicate. The status handler is not detached
        /// anywhere in this class.
        /// </summary>
        public TrayViewModel()
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            ctx.StatusChanged += DCContext_StatusChanged;

            ScanDevicesCommand = new DelegateCommand<object>(ScanDevices, CanScanDevices);
            DisconnectCommand = new DelegateCommand<object>(Disconnect, CanDisconnect);
            HelpCommand = new DelegateCommand<object>(Help, CanHelp);
            ShowAboutCommand = new DelegateCommand<object>(ShowAbout, CanShowAbout);
            ShowOptionsCommand = new DelegateCommand<object>(ShowOptions, CanShowOptions);
            CloseApplicationCommand = new DelegateCommand<object>(CloseApplication, CanCloseApplication);
            ViewActivatedCommand = new DelegateCommand<object>(ViewActivated);
            ShowSettingsCommand = new DelegateCommand<object>(ShowSettings, CanShowSettings);
            // DCAppExitEvent goes to OnAppExitAfterConnection, which completes an exit that
            // CloseApplication started.
            ctx.SubscribeWizardEvent<DCAppExitEvent>(OnAppExitAfterConnection);
        }

        /// <summary>
        /// Acts only while an exit is in progress, which CloseApplication marks by setting
        /// _closeApplicationCommand to null. In that case it fires DCResetAdapterEvent. It returns
        /// true in every case.
        /// </summary>
        bool OnAppExitAfterConnection(object sender, object args)
        {
            IDCContext dc = ServiceLocator.GetInstance<IDCContext>();
            if (_closeApplicationCommand == null)
                dc.FireEvent<DCResetAdapterEvent>();
            return true;
        }
        /// <summary>
        /// Read live from the context. DCContext_StatusChanged raises its notification on the UI
        /// dispatcher, and only when the state actually changes.
        /// </summary>
        public DCState State
        {
            get
            {
                IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
                return ctx.State;
            }
        }

        public string HostName
        {
            get
            {
                return Environment.MachineName.Trim();
            }
        }

        /// <summary>
        /// Null while there is no connected P2P context.
        /// </summary>
        public string NetworkName
        {
            get
            {
                if (_connectedContext != null)
                {
                    return _connectedContext.NetworkName;
                }
                return null;
            }
        }

        public ReadOnlyObservableCollection<DCDevice> NetworkDevices
        {
            get { return _networkDevices; }
            // Moves the CollectionChanged subscription from the old collection to the new one, so
            // only the current network's device list forwards changes. The notification is raised
            // even when the same instance is assigned again.
            private set
            {
                if (_networkDevices != value)
                {
                    if (_networkDevices != null)
                    {
                        ((INotifyCollectionChanged)_networkDevices).CollectionChanged -= NetworkDevices_CollectionChanged;
                    }
                    _networkDevices = value;
                    if (_networkDevices != null)
                    {
                        ((INotifyCollectionChanged)_networkDevices).CollectionChanged += NetworkDevices_CollectionChanged;
                    }
                }
                RaisePropertyChanged("NetworkDevices");
            }
        }
        
        #region ConnectedContext
        /// <summary>
        /// Setting this also swaps NetworkDevices to the new context's Devices, or to null, which
        /// raises its own notification. NetworkName is announced afterwards because it is derived
        /// from this context.
        /// </summary>
        DCP2PConnectedContext ConnectedContext
        {
            get { return _connectedContext; }
            set
            {
                if (_connectedContext != value)
                {
                    _connectedContext = value;
                    if (_connectedContext != null)
                        NetworkDevices = _connectedContext.Devices;
                    else NetworkDevices = null;
                    RaisePropertyChanged("NetworkName");
                }
            }
        }
        #endregion

        /// <summary>
        /// Rebuilt on every read. It takes the adapter's display devices from WFDInterface and
        /// keeps those whose Address matches no MacAddress among the display context's current
        /// devices. It returns null when WFDInterface is unavailable, and filters nothing out when
        /// there is no display context. Each read yields a view over a fresh collection, so raising
        /// HistoryDevices is how bound views pick up an updated list.
        /// </summary>
        public ICollectionView HistoryDevices
        {
            get
            {
                var rawDevices = new ObservableCollection<DCRawDevice>();
                rawDevices.Clear();
                IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
                if(ctx.WFDInterface == null)
                    return null;

                List<DCRawDevice> displayDevices = ctx.WFDInterface.GetDisplayDevices();
                
                IDCDisplayContext displayContext = ServiceLocator.GetInstance<IDCDisplayContext>();
                foreach (DCRawDevice rawDevice in displayDevices)
                {
                    bool isFound = false;
                    if (displayContext != null)
                    {
                        ReadOnlyObservableCollection<IDCDisplayDeviceProxy> devices = displayContext.Devices;
                        foreach (var item in devices)
                        {
                            // The first matching MAC is enough to leave this device out of the
                            // history.
                            if (item.MacAddress.Equals(rawDevice.Address))
                            {
                                isFound = true;
                                break;
                            }
                        }
                    }

                    if (!isFound)
                    {
                        HistoryDevice device = new HistoryDevice();
                        device.DeviceName = rawDevice.Description;
                        device.DeviceType = rawDevice.Category;
                        device.MacAddress = Pritebex.Toolkit.PhysicalAddressFormatter.ToFriendlyString(rawDevice.Address);
                        device.P2PMacAddress = Pritebex.Toolkit.PhysicalAddressFormatter.ToFriendlyString(rawDevice.Address);
                        rawDevices.Add(rawDevice);
                    }
                }

                // GetDefaultView of a new collection gives a new view each time. The latest one is
                // also stored in _historyDevicesView.
                _historyDevicesView = CollectionViewSource.GetDefaultView(rawDevices);
                return _historyDevicesView;
            }
        }
        /// <summary>
        /// Any change inside the current device list is reported as a change of the whole
        /// NetworkDevices property.
        /// </summary>
        void NetworkDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("NetworkDevices");
        }

        /// <summary>
        /// Runs for every status change the context reports. It reloads the connected context and
        /// announces both device lists. It ends the application if P2P is off and an exit was
        /// requested. Only when the state really changed does it post the State notification and
        /// the scan command's CanExecute requery to the UI dispatcher at ContextIdle priority, so
        /// they run after pending UI work.
        /// </summary>
        void DCContext_StatusChanged(object sender, DCStatusChangedEventArgs e)
        {
            IDCContext ctx = (IDCContext)sender;
            ConnectedContext = ctx.GetP2PConnectedContext();

            RaisePropertyChanged("NetworkDevices");
            RaisePropertyChanged("HistoryDevices");
            Logging.Info("DCContext_StatusChanged state: {0}\n", ctx.State);

            // Second half of an exit: after CloseApplication has nulled _closeApplicationCommand,
            // the first status change that reports P2P disabled ends the process here.
            if (ctx.GetIsP2PEnabled() == false && _closeApplicationCommand == null)
            {
                ShutdownApplication();
            }

            if (e.State != e.PreviousState)
            {
                Application.Current.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.ContextIdle,
                    new Action(delegate() {
                        RaisePropertyChanged("State");
                        ScanDevicesCommand.RaiseCanExecuteChanged();
                    }
                    ));
            }
        }

        public DelegateCommand<object> ScanDevicesCommand
        {
            get { return _scanDevicesCommand; }
            private set { if(_scanDevicesCommand != value) { _scanDevicesCommand = value; RaisePropertyChanged("ScanDevicesCommand"); } }
        }
        /// <summary>
        /// Tells the wizard that display mode is enabled, then starts DevicePairingWizard.exe as a
        /// separate process.
        /// </summary>
        private void ScanDevices(object parameter)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            ctx.FireWizardEvent<DCWizardDisplayEnabledEvent>();
            Process.Start("DevicePairingWizard.exe");
        }
        /// <summary>
        /// Two cases enable scanning: the context can start a scan and the scanning page is not the
        /// current wizard, or a scan is already running and no wizard is open at all. Example: a
        /// scan is running while ScanningView is shown, so WizardName is not null and the result is
        /// false. Any other state returns false.
        /// </summary>
        private bool CanScanDevices(object parameter)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            if (ctx.GetCanStartScanning())
            {
                IWizardService service = ServiceLocator.GetInstance<IWizardService>();
                return service.WizardName != typeof(ScanningView).Name;
            }
            else if (ctx.GetIsScanning())
            {
                IWizardService service = ServiceLocator.GetInstance<IWizardService>();
                return service.WizardName == null;
            }
            return false;
        }

        public DelegateCommand<object> DisconnectCommand
        {
            get { return _disconnectCommand; }
            private set { if(_disconnectCommand != value) { _disconnectCommand = value; RaisePropertyChanged("DisconnectCommand"); } }
        }
        private void Disconnect(object parameter)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            ctx.FireEvent<DCP2PDisconnectEvent>();
        }
        private bool CanDisconnect(object parameter)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();
            return ctx.GetCanDisconnect();
        }

        public DelegateCommand<object> HelpCommand
        {
            get { return _helpCommand; }
            private set
            {
                if (_helpCommand != value) { _helpCommand = value; RaisePropertyChanged("HelpCommand"); }
            }

        }

        /// <summary>
        /// Process opened for the help file. It is kept so that a second Help request restores its
        /// window instead of opening another copy.
        /// </summary>
        private Process _helpProc;
        /// <summary>
        /// If the earlier help process is still running, its main window is restored and nothing
        /// new starts. Otherwise the culture-specific .chm in the Help folder beside the executing
        /// assembly is started. Any exception, including one from GetHelpFileName, is shown in a
        /// message box.
        /// </summary>
        private void Help(object parameter)
        {
            
            if (_helpProc != null && !_helpProc.HasExited)
            {
                ShowWindow(_helpProc.MainWindowHandle, SW_RESTORE);
                return;
            }
                
            try
            {
                string appFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string helpFileName = GetHelpFileName();
                string strHelpFileFullName = System.IO.Path.Combine(appFolder, "Help\\" + helpFileName);
                _helpProc = System.Diagnostics.Process.Start(strHelpFileFullName);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }
        /// <summary>
        /// Builds ADDHelp.&lt;culture&gt;.chm from the resource manager's current culture; for
        /// example, culture de-DE gives ADDHelp.de-DE.chm. A null or empty culture name falls back
        /// to ADDHelp.en-US.chm. The cast throws InvalidCastException if the registered
        /// IResourceLoader is not a ResourceManager, and Help catches it.
        /// </summary>
        private string GetHelpFileName()
        {
            IResourceLoader resLoader = ServiceLocator.GetInstance<IResourceLoader>();
            var resManager = (ResourceManager)resLoader;

            string cultureName = resManager.CurrentCulture.Name;
            string fileName = "ADDHelp.en-US.chm";
            if (!string.IsNullOrEmpty(cultureName))
            {
                fileName = string.Format("ADDHelp.{0}.chm", cultureName);
            }
            return fileName;
        }
        private bool CanHelp(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Unlike the other command properties, this setter raises no change notification. It is
        /// assigned only once, in the constructor.
        /// </summary>
        public DelegateCommand<object> ShowOptionsCommand
        {
            get
            {
                return _showOptionsCommand;
            }
            private set
            {
                _showOptionsCommand = value;
            }
        }
        private void ShowOptions(object parameter)
        {
            IOptionsService service = ServiceLocator.GetInstance<IOptionsService>();
            service.Show();
        }
        private bool CanShowOptions(object parameter)
        {
            return true;
        }

        public DelegateCommand<object> ShowAboutCommand
        {
            get { return _showAboutCommand; }
            private set { if(_showAboutCommand != value) { _showAboutCommand = value; RaisePropertyChanged("ShowAboutCommand"); } }
        }
        /// <summary>
        /// Owns the About window. ShowAbout rebuilds it only when the manager reports it invalid,
        /// so one instance is reused until then.
        /// </summary>
        private readonly WindowViewModelManager _aboutBoxManager = new WindowViewModelManager();

        private void ShowAbout(object parameter)
        {

            if (_aboutBoxManager.IsInvalid)
                _aboutBoxManager.Build<AboutBox, AboutBoxModel>();
            _aboutBoxManager.Show();
        }
        private bool CanShowAbout(object parameter)
        {
            return true;
        }

        public DelegateCommand<object> CloseApplicationCommand
        {
            get { return _closeApplicationCommand; }
            private set { if(_closeApplicationCommand != value) { _closeApplicationCommand = value; RaisePropertyChanged("CloseApplicationCommand"); } }
        }
        /// <summary>
        /// Starts an exit. The WFD band is reset first if the EnableChannelSetting option is on,
        /// which is the default. If P2P is already disabled, the application shuts down at once.
        /// Otherwise the exit is marked, and DCContext_StatusChanged or OnAppExitAfterConnection
        /// finishes it later.
        /// </summary>
        private void CloseApplication(object parameter)
        {
            IDCContext ctx = ServiceLocator.GetInstance<IDCContext>();

            if (ctx.WFDInterface != null && Settings.Get<bool>("EnableChannelSetting", true))
            {
                ctx.WFDInterface.ResetWfdBand();
            }
            if (ctx.State == DCState.P2PDisabled)
            {
                ShutdownApplication();
                return;
            }
            // Writes the field directly and skips the setter, so no property change is raised.
            // This null is the exit marker that DCContext_StatusChanged and
            // OnAppExitAfterConnection check, and CloseApplicationCommand returns null from now
            // on.
            _closeApplicationCommand = null;

            // A pending connection is cancelled instead of resetting the adapter. The reset then
            // comes from OnAppExitAfterConnection.
            if (ctx.State != DCState.P2PConnecting)
            {
                ctx.FireEvent<DCResetAdapterEvent>();
            }
            else
            {
                ctx.WFDInterface.CancelConnectDisplay();
            }
        }

        private bool CanCloseApplication(object parameter)
        {
            return true;
        }

        private void ShutdownApplication()
        {
            Application.Current.Shutdown();
        }
        public DelegateCommand<object> ViewActivatedCommand
        {
            get { return _viewActivatedCommand; }
            private set {
                if (_viewActivatedCommand != value)
                {
                    _viewActivatedCommand = value;
                    RaisePropertyChanged("ViewActivatedCommand");
                }
            }
        }
        /// <summary>
        /// Runs when the tray view is activated, so both lists are read again; HistoryDevices is
        /// rebuilt on each read.
        /// </summary>
        private void ViewActivated(object parameter)
        {
            RaisePropertyChanged("HistoryDevices");
            RaisePropertyChanged("NetworkDevices");
        }

        public DelegateCommand<object> ShowSettingsCommand
        {
            get { return _showSettingsCommand; }
            private set { if (_showSettingsCommand != value) { _showSettingsCommand = value; RaisePropertyChanged("ShowSettingsCommand"); } }
        }

        /// <summary>
        /// Same reuse pattern as _aboutBoxManager, for the Settings window.
        /// </summary>
        private readonly WindowViewModelManager _settingsBoxManager = new WindowViewModelManager();

        private void ShowSettings(object parameter)
        {
            if (_settingsBoxManager.IsInvalid)
                _settingsBoxManager.Build<SettingsBox, SettingsBoxModel>();
            _settingsBoxManager.Show();
        }
        private bool CanShowSettings(object parameter)
        {
            return true;
        }

        #region Private Fields
        private DCP2PConnectedContext _connectedContext;
        private ReadOnlyObservableCollection<DCDevice> _networkDevices;
        private ICollectionView _historyDevicesView;
        private DelegateCommand<object> _scanDevicesCommand;
        private DelegateCommand<object> _disconnectCommand;
        private DelegateCommand<object> _helpCommand;
        private DelegateCommand<object> _showOptionsCommand;
        private DelegateCommand<object> _showAboutCommand;
        private DelegateCommand<object> _closeApplicationCommand;
        private DelegateCommand<object> _viewActivatedCommand;
        private DelegateCommand<object> _showSettingsCommand;
        #endregion
    }
}
