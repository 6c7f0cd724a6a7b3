/*
 * Exposes a process-wide current device and current display proxy as static properties that read
 * and write the shared instances exported by DCServices.Container, so every caller sees whatever
 * the container holds.
 */
using System;
using Pritebex.DCWlan;

namespace DirectConnect
{
    /// <summary>
    /// Represent Global Current Device
    /// </summary>
    public static class CurrentDevice
    {
        public static DCRawDevice Device
        {
            get
            {
                // Any exception from the container lookup or the property read yields null, so a
                // caller cannot tell a missing export from an unset device.
                try
                {
                    return DCServices.Container.GetExportedValue<GlobalWfdDevice>().Device;
                }
                catch (Exception)
                {
                    return null;
                }

            }

            set
            {
                // Failures here are swallowed, and the assignment then has no effect.
                try
                {
                    DCServices.Container.GetExportedValue<GlobalWfdDevice>().Device = value as DCRawDevice;
                }
                catch (Exception)
                {
                    
                }
               

            }
        }
    }

    public static class CurrentProxy
    {
        public static IDCDisplayDeviceProxy Proxy
        {
            get
            {
                // Same fallback as the device getter: any failure returns null.
                try
                {
                    return DCServices.Container.GetExportedValue<GlobalDisplayProxy>().Proxy;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            set
            {
                try
                {
                    DCServices.Container.GetExportedValue<GlobalDisplayProxy>().Proxy = value;
                }
                catch (Exception)
                {

                }


            }
        }
    }

}
