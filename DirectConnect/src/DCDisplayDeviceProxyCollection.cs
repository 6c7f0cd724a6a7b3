/*
 * Observable list of display device proxies, which DCDisplayManager owns and exposes read-only.
 */
namespace DirectConnect
{
    using System.Collections.ObjectModel;

    public class DCDisplayDeviceProxyCollection : ObservableCollection<IDCDisplayDeviceProxy>
    {
    }
}
