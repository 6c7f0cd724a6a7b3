/*
 * Bridges a COM connection point to a .NET event. Each handler added to DirectDisplayEvent gets
 * its own sink helper, which is advised on the container's connection point, and removing the
 * handler unadvises that helper. The connection point is looked up on the first add and released
 * when the last helper goes. Both accessors lock on the instance.
 */
#pragma warning disable 1591

namespace DirectDisplayServerLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    internal sealed partial class _IDirectDisplaySinkEvents_EventProvider : _IDirectDisplaySinkEvents_Event, IDisposable
    {
        /// <summary>
        /// Held weakly, so this provider does not by itself keep the COM container alive; Init
        /// reads it back through Target.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        
        /// <summary>
        /// One sink helper per added handler, in add order; null until the first add and again
        /// after the last remove.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null before the first add and after the last remove; that null is what makes add call
        /// Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        
        private void Init()
        {
            Guid connectionPointGuid = new Guid(new byte[] {
                        143,
                        23,
                        129,
                        95,
                        224,
                        174,
                        252,
                        70,
                        139,
                        128,
                        242,
                        193,
                        145,
                        174,
                        115,
                        226});
            IConnectionPointContainer container = ((IConnectionPointContainer)(this.m_wkConnectionPointContainer.Target));
            // FindConnectionPoint fills m_ConnectionPoint through its out parameter, so the field
            // is set here rather than by assignment.
            container.FindConnectionPoint(ref connectionPointGuid, out m_ConnectionPoint);
            m_aEventSinkHelpers = new ArrayList();
        }
        
        /// <summary>
        /// DirectDisplay event
        /// </summary>
        public event _IDirectDisplaySinkEvents_DirectDisplayEventEventHandler DirectDisplayEvent
        {
            add
            {
                lock (this)
                {
                    if ((m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    // Every add makes a fresh helper, even for a delegate already added, so a
                    // handler added twice is advised twice and needs two removes.
                    _IDirectDisplaySinkEvents_SinkHelper eventHelper = new _IDirectDisplaySinkEvents_SinkHelper();
                    // Advise writes the cookie into the helper's field; remove later passes that
                    // cookie to Unadvise to detach exactly this helper.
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
                        // Count taken before any removal, so a value of 1 means the match found is
                        // the only helper.
                        int eventCount = m_aEventSinkHelpers.Count;
                        int index = 0;
                        for (
                        ; (index < eventCount);
                        index = (index + 1))
                        {
                            _IDirectDisplaySinkEvents_SinkHelper eventHelper = ((_IDirectDisplaySinkEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                            // Only the first helper whose delegate equals value is removed; an
                            // unknown or null value leaves everything unchanged.
                            if (((eventHelper.m_DirectDisplayEventDelegate != null) 
                                        && eventHelper.m_DirectDisplayEventDelegate.Equals(value)))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(eventHelper.m_dwCookie);
                                // With two helpers, eventCount is 2 and removal stops here,
                                // leaving one advised; with one helper, the code falls through and
                                // releases the connection point.
                                if ((eventCount > 1))
                                {
                                    break;
                                }
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                // Nulling both fields returns the provider to its starting state,
                                // so the next add runs Init again.
                                m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        public _IDirectDisplaySinkEvents_EventProvider(object container)
        {
            m_wkConnectionPointContainer = new WeakReference(((IConnectionPointContainer)(container)), false);
        }
        
        public void Dispose()
        {
            // Runs the class's Finalize directly, then tells the garbage collector not to run it a
            // second time.
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
