using Pritebex.DCWlan;

namespace DirectConnect
{
    /// <summary>
    /// Represent display wizard manager. Provision of the interfaces related to Display wizard 
    /// </summary>
    public interface IDCDisplayWizardManager
    {
        /// <summary>
        /// Returns whether the device was queued, so a duplicate may be refused.
        /// </summary>
        bool QueueDisplayDevice(DCRawDevice device);

        void ClearQueuedDisplayDevices();
    }
}
