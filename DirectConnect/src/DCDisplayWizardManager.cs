/*
 * Turns wizard events fired through IDCContext into wizard view changes, and keeps a list of
 * devices queued for display. The constructor resolves IDCContext and IDCDisplayContext from
 * ServiceLocator and subscribes to both. When a connect completes, a device that is not queued, or
 * a queued one that failed, is shown on the connect result view. A queued device that connected
 * goes on to the start-display view if the display context has a proxy for it. If it has none, the
 * whole queue is emptied. QueueDisplayDevice fills the queue, and both completion handlers and
 * TryToStartDisplayWizard read it and remove from it.
 */
using Pritebex.DCWlan;
using Pritebex.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq;
namespace DirectConnect
{
    /// <summary>
    /// Drives the wizard views from connect events. Queued devices that connect go on to the
    /// start-display view.
    /// </summary>
    public sealed class DCDisplayWizardManager : IDCDisplayWizardManager
    {
        /// <summary>
        /// Entries are added only by QueueDisplayDevice. They are removed when a queued connect
        /// fails or its display wizard starts, and the list is emptied when a connected device is
        /// not a display or by ClearQueuedDisplayDevices.
        /// </summary>
        private List<DCRawDevice> _queuedDisplayDevices = new List<DCRawDevice>();
        public DCDisplayWizardManager()
        {
            IDCContext context = ServiceLocator.GetInstance<IDCContext>();
            // Each wizard event type is bound to one handler here, so the handler's view change
            // runs whenever that event is fired through the context.
            context.SubscribeWizardEvent<DCWizardConnectStartedEvent>(OnWizardConnectStarted);
            context.SubscribeWizardEvent<DCWizardConnectCompletedEvent>(OnWizardConnectCompleted);
            context.SubscribeWizardEvent<DCWizardConnectEnterPinEvent>(OnWizardConnectEnterPin);
            context.SubscribeWizardEvent<DCWizardConnectInvitedEvent>(OnWizardConnectInvited);
            context.SubscribeWizardEvent<DCWizardConnectRequestEvent>(OnWizardConnectRequest);
            context.SubscribeWizardEvent<DCWizardConnectSetupEvent>(OnWizardConnectSetup);
            context.SubscribeWizardEvent<NewDCWizardConnectCompletedEvent>(OnNewWizardConnectCompleted);

            IDCDisplayContext displayContext = ServiceLocator.GetInstance<IDCDisplayContext>();
            // The handler casts the sender to IDCDisplayContext to look up the updated device.
            displayContext.DevicesChanged += DisplayContext_DevicesChanged;
        }

        private bool OnWizardConnectStarted(object sender, object args)
        {
            this.WizardService.WizardTo("ConnectingView");
            return true;
        }

        /// <summary>
        /// Compares by address. An all-zero address also counts as queued.
        /// </summary>
        private bool IsInQueuedDisplayDevices(DCRawDevice device)
        {
            // This is a linear scan comparing Address values, so two distinct device objects with
            // the same address still match.
            foreach(DCRawDevice d in _queuedDisplayDevices)
            {
                if(d.Address.Equals(device.Address))
                {
                    return true;
                }
            }
            // An all-zero address is sent down the queued path even if it was never queued.
            if (device.Address.ToString().Equals("000000000000"))
                return true;
            return false;
        }
        private bool OnNewWizardConnectCompleted(object sender, object result)
        {
            // The hard cast throws if the event carries anything other than a
            // NewDCP2PConnectResult.
            NewDCP2PConnectResult connectResult = (NewDCP2PConnectResult)result;

            DCRawDevice device = connectResult.RemoteDevice;
            DCP2PConnectResultState state = connectResult.ResultState;
            if (device == null)
            {
                // A missing remote device is the only case where a handler here returns false, and
                // no view is changed.
                return false;
            }
            // Example: device A was queued and connected. It skips this branch and the next one,
            // then reaches TryToStartDisplayWizard, which moves it to ConnectStartDisplayView.
            if (!IsInQueuedDisplayDevices(device))
            {                
                // The state is cast between enums, so DCP2PConnectResultState and
                // DCDisplayConnectResultState must share numeric values.
                NewDCDisplayConnectResult displayResult = new NewDCDisplayConnectResult(device, (DCDisplayConnectResultState)state);
                this.WizardService.GoTo("ConnectResultView", displayResult);
                return true;
            }
            // This checks the same value held in state. Any result other than Success counts as a
            // failure.
            if (connectResult.ResultState != DCP2PConnectResultState.Success)
            {
                // List.Remove uses Equals, so it can miss an entry that the address compare
                // matched.
                _queuedDisplayDevices.Remove(connectResult.RemoteDevice);

                NewDCDisplayConnectResult displayResult = new NewDCDisplayConnectResult(device, (DCDisplayConnectResultState)state);
                this.WizardService.GoTo("ConnectResultView", displayResult);
                return true;
            }

            // The display context is resolved again here rather than kept from the constructor.
            IDCDisplayContext context = ServiceLocator.GetInstance<IDCDisplayContext>();
            // If the device is not a display, the whole queue is cleared and the result is shown.
            if (!TryToStartDisplayWizard(context, device))
            {
                _queuedDisplayDevices.Clear();

                NewDCDisplayConnectResult displayResult = new NewDCDisplayConnectResult(device, (DCDisplayConnectResultState)state);
                this.WizardService.GoTo("ConnectResultView", displayResult);
            }

            return true;
        }

        private bool OnWizardConnectCompleted(object sender, object result)
        {
            // The cast throws unless the result is a DCP2PConnectResult. Unlike the new-result
            // path, there is no null check on the remote device.
            DCP2PConnectResult connectResult = (DCP2PConnectResult)result;

            DCP2PDevice device = connectResult.RemoteDevice;
            DCP2PConnectResultState state = connectResult.ResultState;
            // Unlike the new-result path, this checks membership with Contains, that is Equals,
            // not by address.
            if (!_queuedDisplayDevices.Contains(device))
            {
                NewDCDisplayConnectResult displayResult = new NewDCDisplayConnectResult(device, (DCDisplayConnectResultState)state);
                this.WizardService.GoTo("ConnectResultView", displayResult);
                return true;
            }

            // The order matches OnNewWizardConnectCompleted: a failure dequeues the device and
            // shows the result, and success tries the display wizard.
            if (connectResult.ResultState != DCP2PConnectResultState.Success)
            {
                _queuedDisplayDevices.Remove(connectResult.RemoteDevice);

                NewDCDisplayConnectResult displayResult = new NewDCDisplayConnectResult(device, (DCDisplayConnectResultState)state);
                this.WizardService.GoTo("ConnectResultView", displayResult);
                return true;
            }


            IDCDisplayContext context = ServiceLocator.GetInstance<IDCDisplayContext>();
            if (!TryToStartDisplayWizard(context, device))
            {
                _queuedDisplayDevices.Clear();

                NewDCDisplayConnectResult displayResult = new NewDCDisplayConnectResult(device, (DCDisplayConnectResultState)state);
                this.WizardService.GoTo("ConnectResultView", displayResult);
            }
            
            return true;
        }

        private bool OnWizardConnectEnterPin(object sender, object device)
        {
            // The device object from the event is passed through unchanged as the view argument.
            // ConnectInvitingView and ConnectSetupView get theirs the same way.
            this.WizardService.WizardTo("ConnectEnterPinView", device);
            return true;
        }

        private bool OnWizardConnectInvited(object sender, object device)
        {
            this.WizardService.WizardTo("ConnectInvitingView", device);
            return true;
        }

        private bool OnWizardConnectRequest(object sender, object args)
        {
            var wizardService = this.WizardService;
            string popUpViewName = "ConnectionRequestView";
            // Only one connection-request popup is shown at a time; later requests are logged and
            // dropped.
            var prevPopUp = wizardService.GetPopup(popUpViewName).FirstOrDefault();
            if (prevPopUp != null)
            {
                Logging.Warn("DCWizardConnectRequestEventHandler: Ignore the event since we have a pop up the reqeust view already.");
            }
            else
            {
                // The request arguments become the popup's argument, and the handler returns true
                // whether or not a popup was shown.
                wizardService.PopUp(popUpViewName, args);
            }
            return true;
        }

        private bool OnWizardConnectSetup(object sender, object device)
        {
            this.WizardService.WizardTo("ConnectSetupView", device);
            return true;
        }

        private IWizardService WizardService
        {
            get
            {
                // The service is resolved on every access, so each handler uses whatever instance
                // ServiceLocator returns at that moment.
                return ServiceLocator.GetInstance<IWizardService>();
            }
        }

       

        public bool QueueDisplayDevice(DCRawDevice device)
        {
            // Duplicates, judged by Equals, are refused and return false.
            if (_queuedDisplayDevices.Contains(device))
            {
                return false;
            }
            // A new device goes to the end of the queue. Order does not matter to the lookups,
            // which scan the whole list.
            _queuedDisplayDevices.Add(device);

            Logging.Info("DCDisplayWizardManager: The device {0} is queued for display.", device.Description);

            return true;
        }

        public void ClearQueuedDisplayDevices()
        {
            // Clearing the queue only affects later completions, which then take the non-queued
            // path. The current view is left as it is.
            _queuedDisplayDevices.Clear();
        }

        private bool SaveDisplayDeviceNetworkInfo(IDCDisplayDeviceProxy displayDevice)
        {
            IDCContext context = ServiceLocator.GetInstance<IDCContext>();
            // This returns false when the context has no WLAN or host interface. The result is
            // only logged and returned.
            bool ret = context.SaveDeviceNetworkInfo(displayDevice.Target);
            Logging.Info("DCDisplayWizardManager: Save disaplay device network info {0}.", ret);
            return ret;
        }

        private void UpdateHistoryDevice(IDCDisplayDeviceProxy device)
        {
            IExperienceTracker expTracker = ServiceLocator.GetInstance<IExperienceTracker>();
            // FriendlyName falls back to DeviceName when it is null. Both MAC addresses go through
            // PhysicalAddressFormatter before they are recorded.
            HistoryDevice historyDevice = new HistoryDevice
            {
                DeviceName = device.DeviceName,
                FriendlyName = device.FriendlyName ?? device.DeviceName,
                DeviceType = device.DeviceType,
                MacAddress = PhysicalAddressFormatter.ToFriendlyString(device.MacAddress),
                P2PMacAddress = PhysicalAddressFormatter.ToFriendlyString(device.P2PMacAddress)
            };
            expTracker.AddHistoryDevice(historyDevice);
        }

        private void DisplayContext_DevicesChanged(object sender, DCDisplayContextDeviceChangedEventArgs e)
        {
            var displayContext = (IDCDisplayContext)sender;
            // Device change actions other than DeviceUpdated are ignored.
            if (e.Action == DCDisplayContextDeviceChangedAction.DeviceUpdated)
            {
                // The proxy is looked up by the MAC address in the event args. A null result skips
                // the save.
                var displayDevice = displayContext.GetDisplayProxy(e.DeviceMacAddress);
                // Network info is saved only when the persistent-save setting is on, and only for
                // updated devices.
                if (displayDevice != null && Settings.Get<bool>("DirectDisplaySavePersistent", false))
                {
                    SaveDisplayDeviceNetworkInfo(displayDevice);
                }
            }
        }

        private bool TryToStartDisplayWizard(IDCDisplayContext displayContext, DCRawDevice device)
        {
            // A device that is not a DCDevice is passed on as null to GetDisplayProxy.
            DCDevice dcDevice = device as DCDevice;
            var displayDevice = displayContext.GetDisplayProxy(dcDevice);
            if (displayDevice != null)
            {
                // Dequeued before the wizard moves on, so later completions for this device take
                // the non-queued path.
                _queuedDisplayDevices.Remove(device);

                // This is the only path that reaches ConnectStartDisplayView, and it returns true
                // so the callers skip clearing the queue.
                Logging.Info("DCDisplayWizardManager: The display device {0} wizard to display.", displayDevice.DeviceName);
                this.WizardService.GoTo("ConnectStartDisplayView", device);
                return true;
            }
            Logging.Warn("DCDisplayWizardManager: The device {0} is not a display device.", device.Description);
            // Returning false makes both completion handlers empty the whole queue and show the
            // connect result view.
            return false;
        }
    }
}
