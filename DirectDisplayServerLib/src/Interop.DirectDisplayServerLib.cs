/*
 * Declares the managed COM interop surface for a direct display server: two dual interfaces, one
 * for a source and one for a sink, plus the enums and the rectangle struct their members take.
 * Callers configure either object through set-only properties and drive it through methods such as
 * StartSession, Play, Stop and StopSession. Results come back through a dispatch event interface
 * with a single DirectDisplayEvent method carrying a session id, an event kind and a uint status
 * code. The two sink helper classes implement those event interfaces and are the only executable
 * code here; they forward each incoming call to a delegate field.
 */
namespace DirectDisplayServerLib
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System;

	/// <summary>Wrapper object for event _IDirectDisplaySourceEvents</summary>
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class _IDirectDisplaySourceEvents_SinkHelper : _IDirectDisplaySourceEvents
	{
		/// <summary>
		/// The constructor is internal, so only code in this assembly can create a helper; the zero
		/// and null it assigns are also the fields' default values.
		/// </summary>
		internal _IDirectDisplaySourceEvents_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_DirectDisplayEventDelegate = null;
		}

		/// <summary>
		/// Starts at 0, and nothing in this code changes or reads it afterwards.
		/// </summary>
		public int m_dwCookie;
		/// <summary>
		/// While this is null, incoming events are dropped without error.
		/// </summary>
		public _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler m_DirectDisplayEventDelegate;

		/// <summary>
		/// Called through _IDirectDisplaySourceEvents and passes all three arguments unchanged to
		/// the delegate; if several handlers are combined, each runs in order, and an exception
		/// from one of them propagates back to the caller of this method.
		/// </summary>
		public void DirectDisplayEvent(string bstrSessionId, tag_dds_event eventType, uint hresult)
		{
			// The check is needed because invoking a null delegate throws NullReferenceException.
			if ((this.m_DirectDisplayEventDelegate != null))
			{
				this.m_DirectDisplayEventDelegate(bstrSessionId, eventType, hresult);
				return;
			}
		}
	}

	/// <summary>Wrapper object for event _IDirectDisplaySinkEvents</summary>
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class _IDirectDisplaySinkEvents_SinkHelper : _IDirectDisplaySinkEvents
	{
		/// <summary>
		/// Works the same way as the source helper, but for _IDirectDisplaySinkEvents.
		/// </summary>
		internal _IDirectDisplaySinkEvents_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_DirectDisplayEventDelegate = null;
		}

		public int m_dwCookie;
		public _IDirectDisplaySinkEvents_DirectDisplayEventEventHandler m_DirectDisplayEventDelegate;

		/// <summary>
		/// Forwards the call to m_DirectDisplayEventDelegate unchanged, or does nothing while that
		/// field is null.
		/// </summary>
		public void DirectDisplayEvent(string bstrSessionId, tag_dds_event eventType, uint hresult)
		{
			if ((this.m_DirectDisplayEventDelegate != null))
			{
				this.m_DirectDisplayEventDelegate(bstrSessionId, eventType, hresult);
				return;
			}
		}
	}

	/// <summary>
	/// With sequential layout and four int fields, the struct marshals as 16 bytes without padding;
	/// the field order left, top, right, bottom sets the native layout, so reordering the fields
	/// changes what the native side reads.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[Guid("6509F3A1-3B1A-4A06-8889-9D0891456D92")]
	public struct tag_dds_rect
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	/// <summary>
	/// This interface is dispatch-only, so calls arrive by DispId, and DirectDisplayEvent must keep
	/// DispId 1 to be matched.
	/// </summary>
	[ComImport, Guid("5F81178F-AEE0-46FC-8B80-F2C191AE73E2"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _IDirectDisplaySinkEvents
	{
		/// <summary>
		/// InternalCall with runtime code type means the body is provided by the runtime's COM
		/// interop, not by managed code.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
		void DirectDisplayEvent([MarshalAs(UnmanagedType.BStr), In] string bstrSessionId, [In] tag_dds_event eventType, [In] UInt32 hresult);
	}

	/// <summary>
	/// It has the same parameters as the event method, which lets the sink helper forward arguments
	/// directly; ComVisible(false) keeps it out of COM.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IDirectDisplaySinkEvents_DirectDisplayEventEventHandler([MarshalAs(UnmanagedType.BStr), In] string bstrSessionId, [In] tag_dds_event eventType, [In] UInt32 hresult);

	/// <summary>
	/// The values form two ranges, 0 to 17 and 100 to 114, so code handling eventType cannot assume
	/// the values are contiguous.
	/// </summary>
	public enum tag_dds_event
	{
		DDS_EVENT_START_SESSION_COMPLETE = 0,
		DDS_EVENT_STOP_SESSION_COMPLETE = 1,
		DDS_EVENT_PLAY_COMPLETE = 2,
		DDS_EVENT_STOP_COMPLETE = 3,
		DDS_EVENT_CHANGE_VIDEO_MODE_COMPLETE = 4,
		DDS_EVENT_CHANGE_UIBC_SETTING_COMPLETE = 5,
		DDS_EVENT_OPEN_NOTIFICATION = 6,
		DDS_EVENT_GET_NOTIFICATION = 7,
		DDS_EVENT_INTERSECT_NOTIFICATION = 8,
		DDS_EVENT_SET_NOTIFICATION = 9,
		DDS_EVENT_SETUP_NOTIFICATION = 10,
		DDS_EVENT_PLAY_NOTIFICATION = 11,
		DDS_EVENT_STOP_NOTIFICATION = 12,
		DDS_EVENT_VIDEO_MODE_NOTIFICATION = 13,
		DDS_EVENT_UIBC_SETTING_NOTIFICATION = 14,
		DDS_EVENT_TEARDOWN_NOTIFICATION = 15,
		DDS_EVENT_CLOSE_NOTIFICATION = 16,
		/// <summary>
		/// A loop or range check bounded by this value never reaches the values from 100 upward.
		/// </summary>
		DDS_EVENT_MAX = 17,
		// The events of the newer server, which numbers them apart from the ones above.
		DDS_EVENT_OPEN = 100,
		DDS_EVENT_CLOSE = 101,
		DDS_EVENT_PLAY = 102,
		DDS_EVENT_REPLAY = 103,
		DDS_EVENT_STOP = 104,
		DDS_EVENT_PAUSE = 105,
		DDS_EVENT_TIMEOUT = 106,
		DDS_EVENT_UIBC_PACKET_DROP = 107,
		DDS_EVENT_TEARDOWN = 108,
		DDS_EVENT_INIT_COMPLETE = 109,
		DDS_EVENT_PAUSE_COMPLETE = 110,
		DDS_EVENT_RESTART_PLAYBACK_REQUEST = 111,
		DDS_EVENT_PIN_CODE_REQUEST = 112,
		DDS_EVENT_BUFFER_UNDERRUN = 113,
		DDS_EVENT_SESSION_TERMINATE = 114,
	}

	/// <summary>
	/// ChangeVideoMode and VideoModeType take this value beside a plain integer mode; its three
	/// member prefixes match the three resolution enums below.
	/// </summary>
	public enum tag_dds_videoDisplay
	{
		DDS_cea = 0,
		DDS_vesa = 1,
		DDS_hh = 2,
	}

	/// <summary>
	/// Without an InterfaceType attribute, a ComImport interface defaults to dual, so callers use
	/// the vtable and the member order must match the native layout; reordering members calls the
	/// wrong slot.
	/// </summary>
	[ComImport, Guid("590CCA83-58C5-4A77-B28C-34F9927CAE36"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface IDirectDisplaySink
	{
		/// <summary>
		/// Without PreserveSig, a failing HRESULT from any of these calls surfaces as an exception
		/// rather than a return value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
		void StartSession();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
		void StopSession();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
		void CreateFilterGraphView();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
		void DeleteFilterGraphView();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(5)]
		void Play();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(6)]
		void Stop();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(7)]
		void GetUIBCCapable(out Int32 pUIBCCapable);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(8)]
		void GetUIBCSetting(out Int32 pUIBCSetting);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(9)]
		void ChangeUIBCSetting([In] Int32 UIBCSetting);

		/// <summary>
		/// This and the other properties on this interface have setters only, so managed code
		/// cannot read a setting back.
		/// </summary>
		[DispId(10)]
		int UIBCFeatureEnable { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(11)]
		int UseExternalRenderer { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		/// <summary>
		/// Unsigned, so a negative int has to be cast explicitly before it can be assigned.
		/// </summary>
		[DispId(12)]
		uint RtpPort { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(13)]
		tag_dds_session_mgmt_type SessionManagementType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(14)]
		tag_dds_transport_type TransportType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(15)]
		tag_dds_rtsp_mode RtspMode { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(16)]
		uint RtspPort { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		/// <summary>
		/// Marshalled as a BSTR, like every string on these interfaces.
		/// </summary>
		[DispId(17)]
		string SourceIpAddress { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [param: MarshalAs(UnmanagedType.BStr)] set; }
	}

	/// <summary>
	/// MAX and LAST are both 2 and name no transport; only 0 and 1 are real choices.
	/// </summary>
	public enum tag_dds_transport_type
	{
		DDS_TRANSPORT_UDP = 0,
		DDS_TRANSPORT_RTP = 1,
		DDS_TRANSPORT_MAX = 2,
		DDS_TRANSPORT_LAST = DDS_TRANSPORT_MAX,
	}

	[ComVisible(false)]
	public delegate void _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler([MarshalAs(UnmanagedType.BStr), In] string bstrSessionId, [In] tag_dds_event eventType, [In] UInt32 hresult);

	/// <summary>
	/// This is the source's event interface; its layout is the same as the sink's, and its method
	/// also uses DispId 1.
	/// </summary>
	[ComImport, Guid("C0A8C21D-861C-481D-866D-DBDF0C9ACD3D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
	public interface _IDirectDisplaySourceEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
		void DirectDisplayEvent([MarshalAs(UnmanagedType.BStr), In] string bstrSessionId, [In] tag_dds_event eventType, [In] UInt32 hresult);
	}

	/// <summary>
	/// X264 and AVC are both 1, so a switch cannot list both as case labels, and ToString on 1 may
	/// return either name.
	/// </summary>
	public enum tag_dds_video_encoder_type
	{
		DDS_VIDEO_ENCODER_MPEG2 = 0,
		DDS_VIDEO_ENCODER_AVC = 1,
		DDS_VIDEO_ENCODER_MAX = 2,
		DDS_VIDEO_ENCODER_X264 = DDS_VIDEO_ENCODER_AVC,
		DDS_VIDEO_ENCODER_LAST = DDS_VIDEO_ENCODER_MAX,
	}

	/// <summary>
	/// AUTO (3) sits below MAX (4), so a check of value &lt; MAX accepts it.
	/// </summary>
	public enum tag_dds_audio_encoder_type
	{
		DDS_AUDIO_ENCODER_MPEG = 0,
		DDS_AUDIO_ENCODER_AAC = 1,
		DDS_AUDIO_ENCODER_LPCM = 2,
		DDS_AUDIO_ENCODER_AUTO = 3,
		DDS_AUDIO_ENCODER_MAX = 4,
		DDS_AUDIO_ENCODER_LAST = DDS_AUDIO_ENCODER_MAX,
	}

	/// <summary>
	/// The numbering does not follow size or rate; for example, 9 is 1920x1080i60 and 10 is
	/// 1280x720p25, so comparing numbers does not rank modes.
	/// </summary>
	public enum tag_dds_ceaResolution
	{
		DDS_cea_640x480p60 = 0,
		DDS_cea_720x480p60 = 1,
		DDS_cea_720x480i60 = 2,
		DDS_cea_720x576p50 = 3,
		DDS_cea_720x576i50 = 4,
		DDS_cea_1280x720p30 = 5,
		DDS_cea_1280x720p60 = 6,
		DDS_cea_1920x1080p30 = 7,
		DDS_cea_1920x1080p60 = 8,
		DDS_cea_1920x1080i60 = 9,
		DDS_cea_1280x720p25 = 10,
		DDS_cea_1280x720p50 = 11,
		DDS_cea_1920x1080p25 = 12,
		DDS_cea_1920x1080p50 = 13,
		DDS_cea_1920x1080i50 = 14,
		DDS_cea_1280x720p24 = 15,
		DDS_cea_1920x1080p24 = 16,
	}

	/// <summary>
	/// The values come in pairs: even values are 30 Hz and odd values are 60 Hz of the same size,
	/// for example 10 is 848x480p30 and 11 is 848x480p60.
	/// </summary>
	public enum tag_dds_hhResolution
	{
		DDS_hh_800x480p30 = 0,
		DDS_hh_800x480p60 = 1,
		DDS_hh_854x480p30 = 2,
		DDS_hh_854x480p60 = 3,
		DDS_hh_864x480p30 = 4,
		DDS_hh_864x480p60 = 5,
		DDS_hh_640x360p30 = 6,
		DDS_hh_640x360p60 = 7,
		DDS_hh_960x540p30 = 8,
		DDS_hh_960x540p60 = 9,
		DDS_hh_848x480p30 = 10,
		DDS_hh_848x480p60 = 11,
	}

	/// <summary>
	/// This is also a dual interface by default, so its vtable order is fixed in the same way as
	/// the sink's.
	/// </summary>
	[ComImport, Guid("AC9D8922-9855-4AFF-B132-F51AA82A5FA5"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface IDirectDisplaySource
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
		void StartSession();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
		void StopSession();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
		void Play();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
		void Stop();

		/// <summary>
		/// The mode is a plain Int32, so values from any of the three resolution enums must be cast
		/// to it.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(5)]
		void ChangeVideoMode([In] tag_dds_videoDisplay displayType, [In] Int32 videoMode);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(6)]
		void GetUIBCCapable(out Int32 pUIBCCapable);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(7)]
		void GetUIBCSetting(out Int32 pUIBCSetting);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(8)]
		void ChangeUIBCSetting([In] Int32 UIBCSetting);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(9)]
		void CreateFilterGraphView();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(10)]
		void DeleteFilterGraphView();

		[DispId(11)]
		string ConfigFilePath { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(12)]
		int UIBCFeatureEnable { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(13)]
		string SourceIpAddress { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [param: MarshalAs(UnmanagedType.BStr)] set; }

		/// <summary>
		/// This is the only property on either interface that also has a getter.
		/// </summary>
		[DispId(14)]
		string DestIpAddress { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(15)]
		string DestIpAddress2 { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [param: MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(16)]
		uint RtspPort { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(17)]
		tag_dds_session_mgmt_type SessionManagementType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(18)]
		tag_dds_video_encoder_type VideoEncoderType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(19)]
		int VideoEncoderHwAccelEnable { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(20)]
		tag_dds_audio_encoder_type AudioEncoderType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(21)]
		tag_dds_transport_type TransportType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		/// <summary>
		/// The rect is passed by value, so changing the struct after assigning it does not affect
		/// the value that was sent.
		/// </summary>
		[DispId(22)]
		tag_dds_rect CaptureRect { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(23)]
		int CoupledSinkEnable { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(24)]
		int VideoModeAutoSelect { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(25)]
		tag_dds_videoDisplay VideoModeType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

		[DispId(26)]
		uint VideoModeIndex { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
	}

	/// <summary>
	/// DDS_MODE_PULL (5) lies above MAX (4), so a check of value &lt; MAX rejects it.
	/// </summary>
	public enum tag_dds_rtsp_mode
	{
		DDS_RTSP_MODE_SOURCE = 0,
		DDS_RTSP_MODE_SINK = 1,
		DDS_RTSP_MODE_COUPLED_PRIMARY_SINK = 2,
		DDS_RTSP_MODE_COUPLED_SECONDARY_SINK = 3,
		DDS_RTSP_MODE_MAX = 4,
		// The sink connects out to the source's RTSP port.
		DDS_MODE_PULL = 5,
	}

	/// <summary>
	/// RTSP_SERVER is the same value as RTSP (1); WFD_14_RTSP_CLIENT (3) lies above MAX (2) but
	/// below LAST (4).
	/// </summary>
	public enum tag_dds_session_mgmt_type
	{
		DDS_SESSION_MGMT_SDP = 0,
		DDS_SESSION_MGMT_RTSP = 1,
		DDS_SESSION_MGMT_MAX = 2,
		DDS_SESSION_MGMT_RTSP_SERVER = DDS_SESSION_MGMT_RTSP,
		DDS_SESSION_MGMT_WFD_14_RTSP_CLIENT = 3,
		DDS_SESSION_MGMT_LAST = 4,
	}

	/// <summary>
	/// These values are also paired by parity: even values are p30 and odd values are p60, for
	/// example 14 is 1280x1024p30 and 15 is 1280x1024p60.
	/// </summary>
	public enum tag_dds_vesaResolution
	{
		DDS_vesa_800x600p30 = 0,
		DDS_vesa_800x600p60 = 1,
		DDS_vesa_1024x768p30 = 2,
		DDS_vesa_1024x768p60 = 3,
		DDS_vesa_1152x864p30 = 4,
		DDS_vesa_1152x864p60 = 5,
		DDS_vesa_1280x768p30 = 6,
		DDS_vesa_1280x768p60 = 7,
		DDS_vesa_1280x800p30 = 8,
		DDS_vesa_1280x800p60 = 9,
		DDS_vesa_1360x768p30 = 10,
		DDS_vesa_1360x768p60 = 11,
		DDS_vesa_1366x768p30 = 12,
		DDS_vesa_1366x768p60 = 13,
		DDS_vesa_1280x1024p30 = 14,
		DDS_vesa_1280x1024p60 = 15,
		DDS_vesa_1400x1050p30 = 16,
		DDS_vesa_1400x1050p60 = 17,
		DDS_vesa_1440x900p30 = 18,
		DDS_vesa_1440x900p60 = 19,
		DDS_vesa_1600x900p30 = 20,
		DDS_vesa_1600x900p60 = 21,
		DDS_vesa_1600x1200p30 = 22,
		DDS_vesa_1600x1200p60 = 23,
		DDS_vesa_1680x1024p30 = 24,
		DDS_vesa_1680x1024p60 = 25,
		DDS_vesa_1680x1050p30 = 26,
		DDS_vesa_1680x1050p60 = 27,
		DDS_vesa_1920x1200p30 = 28,
		DDS_vesa_1920x1200p60 = 29,
	}
}
