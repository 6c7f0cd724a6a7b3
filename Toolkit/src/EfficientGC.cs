using System;

namespace Pritebex.Toolkit
{
    /// <summary>
    /// Reclaims what a closed window left behind: a full collection, its finalizers, and a second
    /// collection for the objects the finalizers released.
    /// </summary>
    public static class EfficientGC
    {
        public static void Collect()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
