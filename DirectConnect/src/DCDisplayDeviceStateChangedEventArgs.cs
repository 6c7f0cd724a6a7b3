/*
 * Event data carrying a display device's new state, fixed at construction. The constructor is
 * internal, so only this assembly creates it.
 */
namespace DirectConnect
{
    using System;
    using Pritebex.DCWlan;

    /// <summary>
    /// Command Result event Arguments
    /// </summary>
    public class DCDisplayDeviceStateChangedEventArgs : EventArgs
    {
        internal DCDisplayDeviceStateChangedEventArgs(DCDisplayDeviceState state)
        {
            this.State = state;            
        }

        public DCDisplayDeviceState State { get; private set; }
    }
}
