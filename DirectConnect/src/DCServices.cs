/*
 * Holds one MEF container that exports the current device holder and the display proxy holder,
 * each a plain settable property. Code that resolves them from Container gets one shared instance
 * under MEF's default creation policy, so a value set by one part is seen by all.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Pritebex.DCWlan;

namespace DirectConnect
{
    /// <summary>
    /// MEF container holding the shared current-device holders.
    /// </summary>
    public static class DCServices
    {
        private static readonly CompositionContainer _container =
            new CompositionContainer(new TypeCatalog(typeof(GlobalWfdDevice), typeof(GlobalDisplayProxy)));

        public static CompositionContainer Container
        {
            get { return _container; }
        }
    }

    [Export]
    public sealed class GlobalWfdDevice
    {
        public DCRawDevice Device { get; set; }
    }

    [Export]
    public class GlobalDisplayProxy
    {
        public IDCDisplayDeviceProxy Proxy { get; set; }
    }
}
