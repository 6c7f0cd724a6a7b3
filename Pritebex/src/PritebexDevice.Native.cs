using System;
using System.Runtime.InteropServices;

/// <summary>
/// Native half of PritebexDevice: the driver device handle.
/// </summary>
partial class PritebexDevice
{
    public unsafe void CloseDeviceHandle()
    {
        if (m_handle != (void*)(-1) && m_handle != null)
        {
            AR_NDUIO.NativeMethods.CloseHandle((IntPtr)m_handle);
        }
        m_handle = (void*)(-1);
    }
}

namespace AR_NDUIO
{
    /// <summary>
    /// kernel32 calls on the NDIS user-mode I/O device handle.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr hObject);
    }
}
