/*
 * Device wrapper holding an adapter Guid and a native handle that starts at -1; Dispose(true)
 * closes the handle through CloseDeviceHandle.
 */
using System;

partial class PritebexDevice : IDisposable
{
    protected Guid m_deviceId;
    unsafe private void* m_handle;

    public unsafe PritebexDevice(Guid id)
    {
        m_handle = (void*)(-1);
        m_deviceId = id;
    }

    public unsafe PritebexDevice()
    {
        m_handle = (void*)(-1);
    }

    //4.0not used
    public unsafe PritebexDevice(string name)
    {
        // The name is ignored, and m_deviceId stays Guid.Empty.
        m_handle = (void*)(-1);
    }

    #region IDisposable Members

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.CloseDeviceHandle();;
           
        }
    }

    // Implement IDisposable
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
