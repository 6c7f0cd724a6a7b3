/*
 * Event data for a change in the set of display devices. It carries the MAC address of the
 * affected device and the action taken (Add, Remove or Ignore, as DCDisplayManager raises it),
 * both fixed at construction.
 */
namespace DirectConnect
{
    using System;
    using System.Net.NetworkInformation;

    /// <summary>
    /// DCContextDevicesChangedEventArgs
    /// </summary>
    public class DCDisplayContextDeviceChangedEventArgs : EventArgs
    {
        internal DCDisplayContextDeviceChangedEventArgs(PhysicalAddress deviceMacAddress, DCDisplayContextDeviceChangedAction action)
        {
            this.DeviceMacAddress = deviceMacAddress;
            this.Action = action;
        }

        public DCDisplayContextDeviceChangedAction Action { get; private set; }

        public PhysicalAddress DeviceMacAddress { get; private set; }
    }

}
