/*
 * Wraps one DCRawDevice from the connection history as a bindable view model with three commands.
 * StartDisplay moves the shared IDCContext into the P2P connecting state, starts a wizard connect,
 * shows the connecting view, and then runs ConnectDisplay on a background thread. If that display
 * connect fails, the result page is posted back through the SynchronizationContext captured at
 * construction. CanStartDisplay allows a start only while the context is scanning or can start
 * scanning, and only if the device is not among the P2P-connected devices. The other commands
 * start a system process or place a desktop shortcut that carries the device's MAC address.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.IO;
using System.Windows;
using Pritebex.Toolkit;
using Pritebex.DCWlan;
using System.Runtime.InteropServices;
using IWshRuntimeLibrary;
using System.Reflection;
using System.Threading;

namespace DirectConnect
{
    class HistoryDeviceViewModel : ObservableObject
    {
        /// <summary>
        /// Handed to the connecting context that StartDisplay creates.
        /// </summary>
        const uint MAX_CONNECT_TIME = 120; //second for DirectConnect to connect

        readonly DCRawDevice _device;

        SynchronizationContext _sync;

        public HistoryDeviceViewModel(DCRawDevice device)
        {
            if (device == null)
                throw new ArgumentNullException("device");

            _device = device;

            // CanStartDisplay and CanRemoveHistoryDevice gate the first two commands;
            // CreateShortcutCommand is built without a can-execute predicate.
            this.StartDisplayCommand = new DelegateCommand<object>(this.StartDisplay, CanStartDisplay);
            this.RemoveHistoryDeviceCommand = new DelegateCommand<object>(this.RemoveHistoryDevice, CanRemoveHistoryDevice);
            this.CreateShortcutCommand = new DelegateCommand<object>(this.CreateShortcut);

            // This is captured on the constructing thread. ConnectDisplay posts its failure result
            // back through it, so if it is null a failed connection shows no result page.
            _sync = SynchronizationContext.Current;
        }

        public DCDeviceType DeviceType 
        {
            get { return _device.Category; }
        }

        public string DeviceName
        {
            get { return _device.Description; } 
        }

        public PhysicalAddress MacAddress
        {
            // Each read formats the raw address as text and parses it back, so every call gives a
            // new PhysicalAddress instance.
            get { return PhysicalAddress.Parse(PhysicalAddressFormatter.ToFriendlyString(_device.Address));  }
        }

        #region StartDisplayCommand

        DelegateCommand<object> _startDisplayCommand;
        public DelegateCommand<object> StartDisplayCommand
        {
            get { return _startDisplayCommand; }
            private set { _startDisplayCommand = value; }
        }

        private void StartDisplay(object parameter)
        {
            // This HistoryDevice is only the argument for the connecting view; both MAC fields get
            // the same formatted address.
            var device = new HistoryDevice
            {
                DeviceName = _device.Description,
                DeviceType = _device.Category,
                MacAddress = PhysicalAddressFormatter.ToFriendlyString(_device.Address),
                P2PMacAddress = PhysicalAddressFormatter.ToFriendlyString(_device.Address)
            };
            var service = ServiceLocator.GetInstance<IWizardService>();
            var context = ServiceLocator.GetInstance<IDCContext>();
            // Steps run on the calling thread in this order: the display-enabled event fires, the
            // context enters P2PConnecting with a connecting context that holds the timeout, the
            // wizard connect starts, and the UI moves to the connecting view. Only after all that
            // does the display connect begin.
            context.FireWizardEvent<DCWizardDisplayEnabledEvent>();
            var connectingContext = new NewDCP2PConnectingContext(_device, context, MAX_CONNECT_TIME);
            context.GoTo(DCState.P2PConnecting, connectingContext);
            context.WizardConnect(_device, true);
            service.GoTo("ConnectingView", device);
            // The display connect runs on its own thread, so the command returns at once; as a
            // background thread it does not keep the process alive at exit.
            ParameterizedThreadStart threadStart = new ParameterizedThreadStart(ConnectDisplay);
            Thread thread = new Thread(threadStart);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Runs on the captured context after a failed display connect: it returns the context to
        /// P2PEnabled and shows ConnectResultView with a Failed result for this device.
        /// </summary>
        private void GotoConnectResult()
        {
            var context = ServiceLocator.GetInstance<IDCContext>();
            context.GoTo(DCState.P2PEnabled);
            var service = ServiceLocator.GetInstance<IWizardService>();
            var result = new NewDCDisplayConnectResult(_device, DCDisplayConnectResultState.Failed);
            service.GoTo("ConnectResultView", result);
        }

        /// <summary>
        /// Runs on the thread that StartDisplay starts. A true return from
        /// WFDInterface.ConnectDisplay leads to no further step here. On false, GotoConnectResult
        /// is posted so that it runs on the context captured in the constructor rather than on this
        /// thread.
        /// </summary>
        public void ConnectDisplay(object parameter)
        {
            var context = ServiceLocator.GetInstance<IDCContext>();
            if (!context.WFDInterface.ConnectDisplay(_device))
            {
                if (_sync != null)
                {
                    _sync.Post(s =>
                    {
                        GotoConnectResult();
                    }, null);
                }
            }
        }

        /// <summary>
        /// The result is false when the context is neither scanning nor able to start scanning.
        /// Otherwise it is true when there is no P2P-connected context, and when there is one it is
        /// true only if this device's MAC is not found in it. For example, a device that is already
        /// connected over P2P disables the command.
        /// </summary>
        bool CanStartDisplay(object parameter)
        {
            var context = ServiceLocator.GetInstance<IDCContext>();
            if (context.GetIsScanning() || context.GetCanStartScanning())
            {
                var p2pContext = context.GetP2PConnectedContext();
                if (p2pContext != null)
                {
                    var macAddr = PhysicalAddress.Parse(PhysicalAddressFormatter.ToFriendlyString(_device.Address));
                    var device = p2pContext.GetDevice(macAddr);
                    return device == null;
                }
                return true;
            }
            return false;
        }
        #endregion

        #region RemoveHistoryDeviceCommand

        DelegateCommand<object> _removeHistoryDeviceCommand;
        public DelegateCommand<object> RemoveHistoryDeviceCommand
        {
            get { return _removeHistoryDeviceCommand; }
            private set { _removeHistoryDeviceCommand = value; }
        }

        /// <summary>
        /// Starts the "Control" executable with the single argument "Printers".
        /// </summary>
        private void RemoveHistoryDevice(object parameter)
        {
            System.Diagnostics.Process.Start("Control", "Printers");
        }

        /// <summary>
        /// Starts every file in dir whose text after the last '.' equals "cpl", ignoring case, so
        /// "DESK.CPL" matches. Any exception, such as one for a missing directory, is swallowed and
        /// ends the loop.
        /// </summary>
        public void StartCplFiles(string dir)
        {
            try
            {
                string[] filenames = Directory.GetFiles(dir);
                foreach (string filename in filenames)
                {
                    string ext = filename.Substring(filename.LastIndexOf(".") + 1);
                    if (string.Equals(ext, "cpl", StringComparison.OrdinalIgnoreCase))
                    {
                        System.Diagnostics.Process.Start(filename);
                    }
                }
            }
            catch
            {
            }
        }

        bool CanRemoveHistoryDevice(object parameter)
        {
            return true;
        }
        #endregion

        #region CreateShortcutCommand

        DelegateCommand<object> _createShortcutCommand;
        public DelegateCommand<object> CreateShortcutCommand
        {
            get
            {
                return _createShortcutCommand;
            }
            private set
            {
                _createShortcutCommand = value;
            }
        }

        private void CreateShortcut(object parameter)
        {
            // Uses the device description as the link name and the formatted MAC as the shortcut's
            // argument.
            CreateShortcut(_device.Description, PhysicalAddressFormatter.ToFriendlyString(_device.Address));
        }

        /// <summary>
        /// The desktop shortcut is named after the device, with characters not allowed in a file
        /// name replaced by '_'. It targets this executable and passes
        /// the formatted MAC address as its argument.
        /// </summary>
        private void CreateShortcut(string linkName, string macAddr)
        {
            // The shell COM object is created from its CLSID at run time and cast to the interop
            // WshShell interface.
            Type shellType = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
            WshShell shell = (WshShell)Activator.CreateInstance(shellType);

            string path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            // For example, "TV: Living/Room" splits at ':' and '/' and joins back as "TV_
            // Living_Room".
            linkName = string.Join("_", linkName.Split(Path.GetInvalidFileNameChars()));
            IWshShortcut sc = shell.CreateShortcut(path + "//" + linkName + ".lnk") as IWshShortcut;
            // The target is this assembly's location, and the working directory is whatever the
            // current directory is when the shortcut is created.
            sc.TargetPath = Assembly.GetExecutingAssembly().Location;
            sc.WorkingDirectory = Environment.CurrentDirectory;
            sc.WindowStyle = 7;
            sc.Arguments = macAddr;

            sc.Save();
        }

        #endregion
    }
}
