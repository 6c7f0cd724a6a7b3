/*
 * Pairs each streaming COM class with the interface callers code against. CoClass lets `new
 * DirectDisplaySource()` create DirectDisplaySourceClass, and inheriting the event interface puts
 * DirectDisplayEvent on it. ComEventInterface names the provider that wires each event to the
 * connection point. The partial providers here add Finalize, which unadvises every sink helper,
 * releases the connection point and clears both fields, whatever fails on the way.
 */
namespace DirectDisplayServerLib
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>Coclass interface of DirectDisplaySourceClass, with its source events.</summary>
	[ComImport, Guid("AC9D8922-9855-4AFF-B132-F51AA82A5FA5"), CoClass(typeof(DirectDisplaySourceClass))]
	public interface DirectDisplaySource : IDirectDisplaySource, _IDirectDisplaySourceEvents_Event
	{
	}

	/// <summary>Coclass interface of DirectDisplaySinkClass, with its source events.</summary>
	[ComImport, Guid("590CCA83-58C5-4A77-B28C-34F9927CAE36"), CoClass(typeof(DirectDisplaySinkClass))]
	public interface DirectDisplaySink : IDirectDisplaySink, _IDirectDisplaySinkEvents_Event
	{
	}

	/// <summary>
	/// Hidden in the type library and not COM-visible, so this interface exists only on the managed
	/// side.
	/// </summary>
	[ComEventInterface(typeof(_IDirectDisplaySourceEvents), typeof(_IDirectDisplaySourceEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
	public interface _IDirectDisplaySourceEvents_Event
	{
		event _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler DirectDisplayEvent;
	}

	[ComEventInterface(typeof(_IDirectDisplaySinkEvents), typeof(_IDirectDisplaySinkEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
	public interface _IDirectDisplaySinkEvents_Event
	{
		event _IDirectDisplaySinkEvents_DirectDisplayEventEventHandler DirectDisplayEvent;
	}

	internal sealed partial class _IDirectDisplaySourceEvents_EventProvider
	{
		/// <summary>Ends every subscription still open and releases the connection point.</summary>
		public void Finalize()
		{
			// Holds the provider's lock, so teardown can't interleave with an add or remove of a
			// handler.
			lock (this)
			{
				// Errors from Unadvise or the release are dropped so the fields below are always
				// reset.
				try
				{
					if (m_ConnectionPoint != null)
					{
						foreach (_IDirectDisplaySourceEvents_SinkHelper eventHelper in m_aEventSinkHelpers)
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
		}
	}

	internal sealed partial class _IDirectDisplaySinkEvents_EventProvider
	{
		/// <summary>Ends every subscription still open and releases the connection point.</summary>
		public void Finalize()
		{
			// Same teardown for the sink provider, under its own lock.
			lock (this)
			{
				try
				{
					if (m_ConnectionPoint != null)
					{
						foreach (_IDirectDisplaySinkEvents_SinkHelper eventHelper in m_aEventSinkHelpers)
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
		}
	}
}
