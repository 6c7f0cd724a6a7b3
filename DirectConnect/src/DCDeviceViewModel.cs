/*
 * Presents one connected peer device to the UI and drives its display session through bindable
 * commands. The constructor binds the device, the peer list of the current P2P connection and a
 * display proxy looked up for the device through the service locator, and it hooks their change
 * events. A state change on the proxy clears the message list and makes the display commands
 * re-check whether they are enabled. That check depends on the proxy state and, for the desktop
 * switches, on the screen count. When the bound device leaves the peer list, or a peer list that
 * was set goes away, Unload unhooks every subscription and drops all references.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Pritebex.DCWlan;
using Pritebex.Hardware;
using Pritebex.Toolkit;


namespace DirectConnect
{
    public class DCDeviceViewModel : ObservableObject, IUnloadable
    {

        // [former] Backing fields, are tied to a bound property.
        // Bind to property, not backing field
        DCDevice _device;
        /// <summary>
        /// Display proxy for the bound device, or null while the display context has none for it.
        /// All six display and desktop-switch commands are disabled while it is null.
        /// </summary>
        IDCDisplayDeviceProxy _displayDevice;
        // [completed] Backing fields, are tied to a bound property.

        // [former] Other Backing fields.
        // (Collection proxy)
        ReadOnlyObservableCollection<DCDevice> _connectedDevices;
        // [completed] Other Backing fields.

        // [former] command
        DelegateCommand<object> _startDisplayCommand;
        DelegateCommand<object> _stopDisplayCommand;
        DelegateCommand<object> _playCommand;
        DelegateCommand<object> _pauseCommand;
        DelegateCommand<object> _disconnectCommand;
        DelegateCommand<object> _showPropertiesCommand;
        DelegateCommand<object> _switchExtendedDesktopCommand;
        DelegateCommand<object> _switchPrimaryDesktopCommand;
        // [completed] command

        private readonly WindowViewModelManager _propertiesManager = new WindowViewModelManager();
        // [former] other view model properties
        private readonly ObservableCollection<Message> _messages = new ObservableCollection<Message>();
        // [completed] other view model properties

        public DCDeviceViewModel(DCDevice device)
        {
            if (device == null)
                throw new ArgumentNullException("device");

            // Assigning through the property hooks the device's PropertyChanged before anything
            // else reads the device.
            this.Device = device;

            IDCContext pDCContext = ServiceLocator.GetInstance<IDCContext>();
            // The subscription is made before the first query, so a status change from this point
            // on re-reads the peer list through DCContext_StatusChanged.
            pDCContext.StatusChanged += new DCStatusChangedEventHandler(DCContext_StatusChanged);

            var context = pDCContext.GetP2PConnectedContext();
            // When no P2P context exists here, the setter finds null equal to the still-null field
            // and returns, so the view model is not unloaded during construction.
            this.ConnectedDevices = context != null ? context.Devices : null;
            // [former] subscript display event
            IDCDisplayContext pDisplayContext = ServiceLocator.GetInstance<IDCDisplayContext>();
            // The DevicesChanged subscription comes before the proxy lookup, so a proxy that
            // appears later is picked up by DCDisplayContext_DevicesChanged.
            pDisplayContext.DevicesChanged += new DCDisplayContextDeviceChangedEventHandler(DCDisplayContext_DevicesChanged);
            this.DisplayDevice = pDisplayContext.GetDisplayProxy(this.Device);
            //[completed] subscript display event

            if (this.DisplayDevice != null)
                Logging.Info("initial DisplayDevice status is {0}", this.DisplayDevice.State);
            // [former] command initialize
            this.StartDisplayCommand = new DelegateCommand<object>(this.StartDisplay, this.CanStartDisplay);
            // Each command pairs an action with a predicate. The predicates are refreshed through
            // RaiseCanExecuteChanged calls in DisplayDevice_StateChanged, Pause and the two switch
            // actions.
            this.StopDisplayCommand = new DelegateCommand<object>(this.StopDisplay, this.CanStopDisplay);
            this.PlayCommand = new DelegateCommand<object>(this.Play, this.CanPlay);
            this.PauseCommand = new DelegateCommand<object>(this.Pause, this.CanPause);
            this.DisconnectCommand = new DelegateCommand<object>(this.Disconnect, this.CanDisconnect);
            this.ShowPropertiesCommand = new DelegateCommand<object>(this.ShowProperties, this.CanShowProperties);
            this.SwitchExtendedDesktopCommand = new DelegateCommand<object>(this.SwitchExtendedDesktop, this.CanSwitchExtendedDesktop);
            this.SwitchPrimaryDesktopCommand = new DelegateCommand<object>(this.SwitchPrimaryDesktop, this.CanSwitchPrimaryDesktop);
            // [completed] command initialize


        }

        /// <summary>
        /// Derives the desktop mode from the number of screens Windows Forms reports. For example,
        /// 1 screen gives Primary, and 2 or 3 screens give Extended.
        /// </summary>
        private DisplayMode GetDisplayMode()
        {
            var allScreens = System.Windows.Forms.Screen.AllScreens;
            if (allScreens.Count() == 1)
                return DisplayMode.Primary;
            else if (allScreens.Count() >= 2)
                return DisplayMode.Extended;
            // Zero screens gives Unknow, which matches neither mode, so both switch commands see
            // "not already in this mode".
            return DisplayMode.Unknow;
        }

        // [former] event handler
        private void DCDisplayContext_DevicesChanged(object sender, DCDisplayContextDeviceChangedEventArgs e)
        {
            // The sender is cast to IDCDisplayContext, so this handler expects the event to come
            // from a display context.
            IDCDisplayContext context = (IDCDisplayContext)sender;
            // Re-queries the proxy for the same device. The DisplayDevice setter moves the
            // StateChanged subscription when a different proxy object comes back, and it does
            // nothing when the same one does.
            this.DisplayDevice = context.GetDisplayProxy(this.Device);
            if (this.DisplayDevice != null)
                Logging.Info("DCDisplayContext_DevicesChanged DisplayDevice arrived");
            else
                Logging.Info("DCDisplayContext_DevicesChanged DisplayDevice removed");
        }

        /// <summary>
        /// Runs on every P2P status change. The DisplayDevice log lines only report the current
        /// proxy and do not change it.
        /// </summary>
        private void DCContext_StatusChanged(object sender, DCStatusChangedEventArgs e)
        {
            IDCContext context = (IDCContext)sender;
            var p2pContext = context.GetP2PConnectedContext();

            // If a peer list was set and the P2P context is now gone, the list becomes null and
            // the ConnectedDevices setter turns that into Unload.
            this.ConnectedDevices = p2pContext != null ? p2pContext.Devices : null;
            if (this.DisplayDevice != null)
                Logging.Info("DCContext_StatusChanged DisplayDevice arrived");
            else
                Logging.Info("DCContext_StatusChanged DisplayDevice removed");
        }
        // [completed] event handler


        // [former] device codes (except for vm_getter&setter)
        // Property chain
        internal ReadOnlyObservableCollection<DCDevice> ConnectedDevices
        {
            get { return _connectedDevices; }
            // Moves the CollectionChanged subscription from the old list to the new one. The
            // inequality check compares references.
            private set
            {
                if (_connectedDevices != value)
                {
                    var old = _connectedDevices as INotifyCollectionChanged;
                    if (old != null)
                        old.CollectionChanged -= ConnectedDevices_CollectionChanged;

                    // The field is assigned before Unload can run. Unload's own ConnectedDevices =
                    // null therefore finds the field already null and does not enter this setter's
                    // body again.
                    _connectedDevices = value;

                    var notify = _connectedDevices as INotifyCollectionChanged;
                    // A ReadOnlyObservableCollection implements INotifyCollectionChanged, so this
                    // test fails only for null, which means the connection's peer list is gone.
                    if (notify != null)
                        notify.CollectionChanged += ConnectedDevices_CollectionChanged;
                    else
                        // If no longer connected, then we must dismiss the window.
                        this.Unload();
                }
            }
        }
        /// <summary>
        /// Runs on any add, remove or reset of the peer list. It unloads the view model once the
        /// bound device object is no longer among the entries.
        /// </summary>
        private void ConnectedDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.DisplayDevice != null)
                Logging.Info("ConnectedDevices_CollectionChanged DisplayDevice arrived");
            else
                Logging.Info("ConnectedDevices_CollectionChanged DisplayDevice removed");
            // The result indicates whether the device is still
            // connected  after the change.
            var collection = (ICollection<DCDevice>)sender;
            // Matching is by reference, so a different DCDevice instance with the same data counts
            // as disconnected.
            DCDevice result = collection.FirstOrDefault(d => Object.ReferenceEquals(this.Device, d));

            if (result == null)
                // If no longer connected, then we must dismiss the window.
                this.Unload();
        }

        // Last emitted device onject
        DCDevice Device
        {
            get { return _device; }
            set
            {
                // The old device's PropertyChanged is unhooked before the new one is hooked, so at
                // most one device feeds this view model.
                if (_device != value)
                {
                    if (_device != null)
                        _device.PropertyChanged -= Device_PropertyChanged;
                    _device = value;

                    // After the swap, an empty property name is raised, which is the
                    // INotifyPropertyChanged convention for all properties. Bindings then re-read
                    // DeviceType, DeviceName, IPAddress and MacAddress, which fall back to
                    // defaults when the device is null.
                    if (_device != null)
                        _device.PropertyChanged += Device_PropertyChanged;

                    // If the device reference is changed, then
                    // the other essential properties requires updates.
                    // Please subscripte here.
                    this.RaisePropertyChanged(string.Empty);
                }
            }
        }

        /// <summary>
        /// Translates the device model's lowercase property names to this view model's names. Any
        /// other name raises nothing, so a MacAddress binding refreshes only through a device swap.
        /// </summary>
        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "type")
                this.RaisePropertyChanged("DeviceType");
            else if (e.PropertyName == "name")
                this.RaisePropertyChanged("DeviceName");
            else if (e.PropertyName == "ipAddress")
                this.RaisePropertyChanged("IPAddress");
        }

        // Last emitted displayer device
        IDCDisplayDeviceProxy DisplayDevice
        {
            get { return _displayDevice; }
            set
            {
                // Unlike Device, swapping the proxy raises no property change and calls no
                // RaiseCanExecuteChanged. The commands get refreshed by the new proxy's
                // StateChanged or by other RaiseCanExecuteChanged calls.
                if (_displayDevice != value)
                {
                    if (_displayDevice != null)
                        _displayDevice.StateChanged -= DisplayDevice_StateChanged;

                    _displayDevice = value;

                    if (_displayDevice != null)
                        _displayDevice.StateChanged += DisplayDevice_StateChanged;

                }
            }
        }

        /// <summary>
        /// Any state change of the proxy clears earlier failure messages and refreshes the six
        /// display-related commands. DisconnectCommand and ShowPropertiesCommand are left alone,
        /// and their predicates do not read the proxy.
        /// </summary>
        private void DisplayDevice_StateChanged(object sender, EventArgs e)
        {
            this.ClearMessages();
            if (this.DisplayDevice != null)
                Logging.Info("DisplayDevice_StateChanged DisplayDevice arrived, DisplayDevice_State is {0}", this.DisplayDevice.State);
            else
                Logging.Info("DisplayDevice_StateChanged DisplayDevice removed");
            // Update the status of commands.
            this.StartDisplayCommand.RaiseCanExecuteChanged();
            this.StopDisplayCommand.RaiseCanExecuteChanged();
            this.PlayCommand.RaiseCanExecuteChanged();
            this.PauseCommand.RaiseCanExecuteChanged();
            this.SwitchExtendedDesktopCommand.RaiseCanExecuteChanged();
            this.SwitchPrimaryDesktopCommand.RaiseCanExecuteChanged();
        }
        // [complete] device codes (except for vm_getter)

        // [former] Some exported view model properties
        public DCDeviceType DeviceType
        {
            // Each exported property reads the backing field and returns a default while no device
            // is bound, as after Unload: Unknown, null, null or PhysicalAddress.None.
            get { return _device != null ? _device.type : DCDeviceType.Unknown; }
        }
        public string DeviceName
        {
            get { return _device != null ? _device.name : null; }
        }
        public IPAddress IPAddress
        {
            get { return _device != null ? _device.ipAddress : null; }
        }
        public PhysicalAddress MacAddress
        {
            get { return _device != null ? _device.macAddress : PhysicalAddress.None; }
        }
        // [completed] Some exported view model properties


        public DelegateCommand<object> StartDisplayCommand
        {
            get { return _startDisplayCommand; }
            private set { _startDisplayCommand = value; }
        }
        /// <summary>
        /// Starts the display session asynchronously and reports failure through Messages, only
        /// from the completion callback.
        /// </summary>
        private void StartDisplay(object parameter)
        {
            // Clearing first means a message from an earlier attempt never sits next to the
            // outcome of this one.
            ClearMessages();

            if (this.DisplayDevice != null)
            {
                // The callback counts SessionStarted and StreamStared as success. Any other state
                // when it runs, such as Ready, adds an UnableStartDisplay message.
                DCDisplayDeviceProxyExtensions.StartAsync(
                    DisplayDevice,
                    3000,
                    () => {
                        // The callback reads DisplayDevice again; it is null by then when the
                        // proxy was removed or the view model unloaded, and nothing is reported.
                        if (DisplayDevice != null &&
                            DisplayDevice.State != DCDisplayDeviceState.SessionStarted &&
                            DisplayDevice.State != DCDisplayDeviceState.StreamStared)
                            ShowMessage(MessageCode.UnableStartDisplay);
                    });
            }
        }
        private bool CanStartDisplay(object parameter)
        {
            // Starting is allowed only from Ready, so the command is disabled once a session
            // exists.
            return DisplayDevice != null && DisplayDevice.State == DCDisplayDeviceState.Ready;
        }

        public DelegateCommand<object> StopDisplayCommand
        {
            get { return _stopDisplayCommand; }
            private set { _stopDisplayCommand = value; }
        }
        private void StopDisplay(object parameter)
        {
            ClearMessages();

            if (this.DisplayDevice != null)
            {
                // On completion, Ready or Invalid count as stopped. Any other state, such as
                // SessionStarted, adds an UnableStopDisplay message.
                DCDisplayDeviceProxyExtensions.StopAsync(
                    DisplayDevice,
                    3000,
                    () => { 
                        if (DisplayDevice != null && DisplayDevice.State != DCDisplayDeviceState.Ready && DisplayDevice.State != DCDisplayDeviceState.Invalid)
                            ShowMessage(MessageCode.UnableStopDisplay);
                    });
            }
        }
        private bool CanStopDisplay(object parameter)
        {
            // Stopping is allowed while a session exists, with or without a running stream.
            return DisplayDevice != null &&
                (DisplayDevice.State == DCDisplayDeviceState.SessionStarted || DisplayDevice.State == DCDisplayDeviceState.StreamStared);
        }

        public DelegateCommand<object> PlayCommand
        {
            get { return _playCommand; }
            private set { _playCommand = value; }
        }
        /// <summary>
        /// StartStream's result is ignored here. The command states change when the proxy raises
        /// StateChanged and DisplayDevice_StateChanged refreshes them.
        /// </summary>
        private void Play(object parameter)
        {
            if (DisplayDevice != null)
                DisplayDevice.StartStream();
        }
        private bool CanPlay(object parameter)
        {
            if (this.DisplayDevice != null)
                Logging.Info("CanPlay DisplayDevice is valuable, DisplayDevice_State is {0}", DisplayDevice.State);
            else
                Logging.Info("CanPlay DisplayDevice is null");
            // Play is allowed only in SessionStarted, that is, a session without a running stream.
            return DisplayDevice != null && this.DisplayDevice.State == DCDisplayDeviceState.SessionStarted;
        }

        public DelegateCommand<object> PauseCommand
        {
            get { return _pauseCommand; }
            private set { _pauseCommand = value; }
        }
        private void Pause(object parameter)
        {
            // A true result from StopStream refreshes PlayCommand at once. A false result changes
            // nothing here.
            if (DisplayDevice != null && DisplayDevice.StopStream() == true)
                PlayCommand.RaiseCanExecuteChanged(); // pause after play, diagram 2->3->4, 3->2               
        }
        private bool CanPause(object parameter)
        {
            if (this.DisplayDevice != null)
                Logging.Info("CanPause DisplayDevice is valuable, DisplayDevice_State is {0}", DisplayDevice.State);
            else
                Logging.Info("CanPause DisplayDevice is null");
            // Pause is allowed only while streaming, the mirror of CanPlay.
            return DisplayDevice != null && this.DisplayDevice.State == DCDisplayDeviceState.StreamStared;
        }

        public DelegateCommand<object> DisconnectCommand
        {
            get { return _disconnectCommand; }
            // Unlike most command setters here, this one raises PropertyChanged. In this class
            // only the constructor assigns it.
            private set
            {
                if (_disconnectCommand != value)
                {
                    _disconnectCommand = value;
                    RaisePropertyChanged("DisconnectCommand");
                }
            }
        }
        private void Disconnect(object parameter)
        {
            IDCContext pDCContext = ServiceLocator.GetInstance<IDCContext>();
            // The disconnect is requested by firing an event on the shared DC context, not through
            // the device.
            pDCContext.FireEvent<DCP2PDisconnectEvent>();

        }
        private bool CanDisconnect(object parameter)
        {
            IDCContext pDCContext = ServiceLocator.GetInstance<IDCContext>();
            // The context is asked on every query, so the answer is not cached here.
            return pDCContext.GetCanDisconnect();
        }

        public DelegateCommand<object> ShowPropertiesCommand
        {
            get { return _showPropertiesCommand; }
            private set
            {
                if (_showPropertiesCommand != value)
                {
                    _showPropertiesCommand = value;
                    RaisePropertyChanged("ShowPropertiesCommand");
                }
            }
        }

        private void ShowProperties(object parameter)
        {

            // The properties window is built for the current device only when the manager reports
            // it invalid. Otherwise Show is called on what was built before.
            if (this._propertiesManager.IsInvalid)
                this._propertiesManager.Build<DCDevicePropertiesWindow, DCDevicePropertiesWindowModel>(_device);

            this._propertiesManager.Show();
        }
        private bool CanShowProperties(object parameter)
        {
            // Needs only a bound device; the proxy state plays no part.
            return (_device != null);
        }

        public DelegateCommand<object> SwitchExtendedDesktopCommand
        {
            get { return _switchExtendedDesktopCommand; }
            private set { _switchExtendedDesktopCommand = value; }
        }
        /// <summary>
        /// Sets the system display mode and refreshes both switch commands, because each predicate
        /// depends on the mode.
        /// </summary>
        private void SwitchExtendedDesktop(object parameter)
        {
            SystemProperties.DisplayMode = DisplayMode.Extended;
            // Update the status of connected command.
            SwitchExtendedDesktopCommand.RaiseCanExecuteChanged();
            SwitchPrimaryDesktopCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// The predicate reads the screen count through GetDisplayMode, not the value written to
        /// SystemProperties.DisplayMode.
        /// </summary>
        private bool CanSwitchExtendedDesktop(object parameter)
        {
            // Example: with 1 screen GetDisplayMode gives Primary, so value is true and the
            // command is enabled if the proxy is in StreamStared. With 2 screens it is disabled.
            bool value = !(GetDisplayMode() == DisplayMode.Extended);
            if (this._displayDevice != null)
                Logging.Info("CanSwitchExtendedDesktop DisplayDevice is valuable, DisplayDevice_State is {0},GetDisplayMode() is {1}", this._displayDevice.State, GetDisplayMode());
            else
                Logging.Info("CanSwitchExtendedDesktop DisplayDevice is null");
            // Both switch commands require a running stream. They become disabled again when
            // streaming stops and DisplayDevice_StateChanged refreshes them.
            return value && _displayDevice != null && this._displayDevice.State == DCDisplayDeviceState.StreamStared;
        }

        public DelegateCommand<object> SwitchPrimaryDesktopCommand
        {
            get { return _switchPrimaryDesktopCommand; }
            private set { _switchPrimaryDesktopCommand = value; }
        }
        private void SwitchPrimaryDesktop(object parameter)
        {
            SystemProperties.DisplayMode = DisplayMode.Primary;
            // Update the status of connected command.
            SwitchExtendedDesktopCommand.RaiseCanExecuteChanged();
            SwitchPrimaryDesktopCommand.RaiseCanExecuteChanged();
        }
        private bool CanSwitchPrimaryDesktop(object parameter)
        {
            // With 2 screens GetDisplayMode gives Extended, so switching to Primary is offered
            // while streaming. With 1 screen it is not.
            bool value = !(GetDisplayMode() == DisplayMode.Primary);
            if (_displayDevice != null)
                Logging.Info("CanSwitchPrimaryDesktop DisplayDevice is valuable, DisplayDevice_State is {0},GetDisplayMode() is {1}", this._displayDevice.State, GetDisplayMode());
            else
                Logging.Info("CanSwitchPrimaryDesktop DisplayDevice is null");
            return value && _displayDevice != null && this._displayDevice.State == DCDisplayDeviceState.StreamStared;
        }

        /// <summary>
        /// One entry in Messages. ShowMessage sets Code and leaves Description null.
        /// </summary>
        public class Message
        {
            public MessageCode Code { get; set; }
            public string Description { get; set; }
        }
        /// <summary>
        /// Failure kinds the display commands report. UnknownError is not raised anywhere in this
        /// class.
        /// </summary>
        public enum MessageCode
        {
            UnableStartDisplay,
            UnableStopDisplay,
            UnknownError
        }
        /// <summary>
        /// The collection instance stays the same for the life of the view model; only its contents
        /// change.
        /// </summary>
        public ObservableCollection<Message> Messages
        {
            get { return _messages; }
        }

        /// <summary>
        /// Appends a message with only its code set. It also raises PropertyChanged for Messages,
        /// on top of the collection's own change event.
        /// </summary>
        private void ShowMessage( MessageCode code)
        {
            Message msg = new Message();
            msg.Code = code;
            _messages.Add(msg);
            RaisePropertyChanged("Messages");
        }
        /// <summary>
        /// Empties the list. StartDisplay, StopDisplay, DisplayDevice_StateChanged and Unload call
        /// it.
        /// </summary>
        private void ClearMessages()
        {
            this._messages.Clear();
            RaisePropertyChanged("Messages");
        }



        /// <summary>
        /// Tears the view model down. It unhooks from both contexts, closes the properties window,
        /// clears messages, then drops the list, device and proxy, whose setters unhook their own
        /// handlers. It is public through IUnloadable, and in this class the ConnectedDevices
        /// setter and the peer-list handler also call it.
        /// </summary>
        public void Unload()
        {
            if (this.DisplayDevice != null)
                Logging.Info("Unload DisplayDevice is valuable");
            else
                Logging.Info("Unload DisplayDevice is null");
            IDCDisplayContext displayContext = ServiceLocator.GetInstance<IDCDisplayContext>();
            displayContext.DevicesChanged -= DCDisplayContext_DevicesChanged;
            IDCContext context = ServiceLocator.GetInstance<IDCContext>();
            context.StatusChanged -= DCContext_StatusChanged;
            _propertiesManager.Close();
            ClearMessages();
            // When Unload is reached from ConnectedDevices_CollectionChanged, the field is still
            // set. This assignment then unhooks the list, and the setter calls Unload once more.
            // That nested call finishes the teardown, so the lines after this one find nothing
            // left to change.
            ConnectedDevices = null;
            // Setting Device to null raises the all-properties change, so bindings show the
            // default values.
            Device = null;
            DisplayDevice = null;
        }

    }
}
