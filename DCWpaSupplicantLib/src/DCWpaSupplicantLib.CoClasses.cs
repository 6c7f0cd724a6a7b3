/*
 * Maps a COM object's outgoing event interface onto ordinary .NET events. Creating through the
 * coclass interfaces gives callers WpaCtlEvent and WpaTraceEvent. On each add, the event provider
 * finds the connection point if none is held, advises a new sink helper and stores the handler in
 * it. On each remove, it unadvises the first helper holding that handler. The connection point is
 * released when the last helper goes or on Dispose. All of this runs under a lock on the provider.
 */
namespace DCWpaSupplicantLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// Coclass interface of WpaAdapterClass: `new WpaAdapter()` creates the coclass.
    /// </summary>
    [ComImport, Guid("DFE0D9C6-4CE2-4580-8337-61A2D5A53760"), CoClass(typeof(WpaAdapterClass))]
    public interface WpaAdapter : IWpaAdapter
    {
    }

    /// <summary>
    /// Coclass interface of DCWpaCtlMsgClass, with its source events.
    /// </summary>
    [ComImport, Guid("CFDE104A-36AC-4ACE-93BD-6DF65B925118"), CoClass(typeof(DCWpaCtlMsgClass))]
    public interface DCWpaCtlMsg : IDCWpaCtlMsg, _IDCWpaCtlMsgEvents_Event
    {
    }

    /// <summary>
    /// The events of _IDCWpaCtlMsgEvents as .NET events; the provider below joins them to the
    /// object's connection point.
    /// </summary>
    [ComEventInterface(typeof(_IDCWpaCtlMsgEvents), typeof(_IDCWpaCtlMsgEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _IDCWpaCtlMsgEvents_Event
    {
        event _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler WpaCtlEvent;
        event _IDCWpaCtlMsgEvents_WpaTraceEventEventHandler WpaTraceEvent;
    }

    /// <summary>
    /// Advises one sink helper per added handler on the connection point of _IDCWpaCtlMsgEvents.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    internal sealed class _IDCWpaCtlMsgEvents_EventProvider : _IDCWpaCtlMsgEvents_Event, IDisposable
    {
        /// <summary>
        /// Weak, so the provider alone does not keep the COM object alive.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null until the first handler is added and again after the last is removed; a null here
        /// is what makes Add call Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        public _IDCWpaCtlMsgEvents_EventProvider(object container)
        {
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)container, false);
        }

        private void Init()
        {
            // Interface ID of the event interface whose connection point is looked up.
            Guid connectionPointGuid = new Guid("D239C895-2015-41B6-95C9-55D5BEF01071");
            IConnectionPointContainer container = (IConnectionPointContainer)m_wkConnectionPointContainer.Target;
            // Init runs again after every full unsubscribe, so the point is looked up afresh and a
            // new helper list is started.
            container.FindConnectionPoint(ref connectionPointGuid, out m_ConnectionPoint);
            m_aEventSinkHelpers = new ArrayList();
        }

        private void Add(Action<_IDCWpaCtlMsgEvents_SinkHelper> assign)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IDCWpaCtlMsgEvents_SinkHelper eventHelper = new _IDCWpaCtlMsgEvents_SinkHelper();
                // The cookie Advise writes into the helper is the only key Unadvise accepts later,
                // in Remove or Dispose.
                m_ConnectionPoint.Advise(eventHelper, out eventHelper.m_dwCookie);
                assign(eventHelper);
                m_aEventSinkHelpers.Add(eventHelper);
            }
        }

        /// <summary>
        /// Ends only the first matching subscription, so a handler added twice needs two removes;
        /// an unknown handler, or no subscriptions at all, changes nothing.
        /// </summary>
        private void Remove(Func<_IDCWpaCtlMsgEvents_SinkHelper, bool> matches)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                for (int index = 0; index < m_aEventSinkHelpers.Count; index++)
                {
                    _IDCWpaCtlMsgEvents_SinkHelper eventHelper = (_IDCWpaCtlMsgEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (matches(eventHelper))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(eventHelper.m_dwCookie);
                        // The last removal releases the connection point and nulls both fields,
                        // returning the provider to its state before the first add.
                        if (m_aEventSinkHelpers.Count == 0)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        // Leaving right after RemoveAt means shifted indexes are never walked.
                        break;
                    }
                }
            }
        }

        public event _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler WpaCtlEvent
        {
            add { Add(h => h.m_WpaCtlEventDelegate = value); }
            // Matches by delegate equality; the null check passes over helpers that carry only the
            // other event's handler.
            remove { Remove(h => h.m_WpaCtlEventDelegate != null && h.m_WpaCtlEventDelegate.Equals(value)); }
        }

        public event _IDCWpaCtlMsgEvents_WpaTraceEventEventHandler WpaTraceEvent
        {
            add { Add(h => h.m_WpaTraceEventDelegate = value); }
            remove { Remove(h => h.m_WpaTraceEventDelegate != null && h.m_WpaTraceEventDelegate.Equals(value)); }
        }

        public void Dispose()
        {
            lock (this)
            {
                // Failures while unadvising or releasing are swallowed and both fields are cleared
                // regardless, so afterward the provider is empty and a later add starts again from
                // Init.
                try
                {
                    if (m_ConnectionPoint != null)
                    {
                        foreach (_IDCWpaCtlMsgEvents_SinkHelper eventHelper in m_aEventSinkHelpers)
                        {
                            m_ConnectionPoint.Unadvise(eventHelper.m_dwCookie);
                        }
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                    }
                }
                catch (Exception)
                {
                }
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
