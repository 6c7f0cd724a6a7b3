/*
 * Exposes a COM connection point as the .NET event DirectDisplayEvent. Adding a handler creates a
 * sink helper and advises it on the container's connection point; removing a handler unadvises the
 * matching helper. The connection point is found on the first add and released once the last
 * helper is removed, so the cycle can start over. Add and remove are serialized by locking on the
 * instance.
 */
#pragma warning disable 1591

namespace DirectDisplayServerLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    internal sealed partial class _IDirectDisplaySourceEvents_EventProvider : _IDirectDisplaySourceEvents_Event, IDisposable
    {
        /// <summary>
        /// A weak reference, so the provider does not keep the COM container alive on its own; Init
        /// reads it back through Target.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        
        /// <summary>
        /// Sink helpers in the order their handlers were added; null before the first add and after
        /// the last remove.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null before the first add and after the last remove; add checks this to decide whether
        /// to call Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        
        private void Init()
        {
            Guid connectionPointGuid = new Guid(new byte[] {
                        29,
                        194,
                        168,
                        192,
                        28,
                        134,
                        29,
                        72,
                        134,
                        109,
                        219,
                        223,
                        12,
                        154,
                        205,
                        61});
            IConnectionPointContainer container = ((IConnectionPointContainer)(this.m_wkConnectionPointContainer.Target));
            // The connection point arrives through the out parameter, which is how
            // m_ConnectionPoint gets set.
            container.FindConnectionPoint(ref connectionPointGuid, out m_ConnectionPoint);
            m_aEventSinkHelpers = new ArrayList();
        }
        
        /// <summary>
        /// DirectDisplay event
        /// </summary>
        public event _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler DirectDisplayEvent
        {
            add
            {
                lock (this)
                {
                    if ((m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    // A new helper for every add, so adding the same delegate twice gives two
                    // advised helpers and takes two removes to undo.
                    _IDirectDisplaySourceEvents_SinkHelper eventHelper = new _IDirectDisplaySourceEvents_SinkHelper();
                    // The cookie Advise returns lands in the helper's field and is what remove
                    // hands to Unadvise.
                    m_ConnectionPoint.Advise(eventHelper, out eventHelper.m_dwCookie);
                    eventHelper.m_DirectDisplayEventDelegate = value;
                    m_aEventSinkHelpers.Add(eventHelper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((m_aEventSinkHelpers != null))
                    {
                        // Read before removal; a value of 1 means the matching helper is the last
                        // one.
                        int eventCount = m_aEventSinkHelpers.Count;
                        int index = 0;
                        for (
                        ; (index < eventCount);
                        index = (index + 1))
                        {
                            _IDirectDisplaySourceEvents_SinkHelper eventHelper = ((_IDirectDisplaySourceEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            // Stops at the first helper whose delegate equals value; a null or
                            // unknown value removes nothing.
                            if (((eventHelper.m_DirectDisplayEventDelegate != null) 
                                        && eventHelper.m_DirectDisplayEventDelegate.Equals(value)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(eventHelper.m_dwCookie);
                                // Example: three helpers give eventCount 3, so the loop stops with
                                // two still advised; one helper gives 1 and the connection point
                                // is released below.
                                if ((eventCount > 1))
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                // Both fields go back to null so a later add rebuilds them through
                                // Init.
                                m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        public _IDirectDisplaySourceEvents_EventProvider(object container)
        {
            m_wkConnectionPointContainer = new WeakReference(((IConnectionPointContainer)(container)), false);
        }
        
        public void Dispose()
        {
            // Calls the class's Finalize explicitly, then suppresses the garbage collector's own
            // finalizer call.
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
