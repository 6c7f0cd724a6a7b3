/*
 * Declares the two creatable COM classes for the streaming source and the streaming sink. No
 * member has a managed body: each extern with InternalCall and the Runtime code type is routed by
 * the runtime to the COM object. Each class also exposes DirectDisplayEvent through the event
 * interface named in ComSourceInterfaces. Most settings are write-only; DestIpAddress on the
 * source is the only one that can be read back.
 */
namespace DirectDisplayServerLib
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System;

	/// <summary>
	/// With no class interface, the object is reached only through the interfaces it implements;
	/// the GUID is the class ID that new uses to create it.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[Guid("3EEEE389-0065-4158-9A00-CC42D70F6A91")]
	[ComSourceInterfaces("DirectDisplayServerLib._IDirectDisplaySourceEvents\0\0")]
	public class DirectDisplaySourceClass : IDirectDisplaySource, DirectDisplaySource, _IDirectDisplaySourceEvents_Event
	{
		/// <summary>
		/// Each dispatch ID here must equal the one on the same method in IDirectDisplaySource,
		/// because calls are routed by ID and not by name.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
		public virtual extern void StartSession();
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
		public virtual extern void StopSession();
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
		public virtual extern void Play();
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
		public virtual extern void Stop();
		/// <summary>
		/// Enum and Int32 both travel as [In] values, marshaled straight through.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(5)]
		public virtual extern void ChangeVideoMode([In] tag_dds_videoDisplay displayType, [In] Int32 videoMode);
		/// <summary>
		/// Results come back in out parameters; under COM interop a failing HRESULT surfaces as a
		/// COMException rather than a return code.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(6)]
		public virtual extern void GetUIBCCapable(out Int32 pUIBCCapable);
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(7)]
		public virtual extern void GetUIBCSetting(out Int32 pUIBCSetting);
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(8)]
		public virtual extern void ChangeUIBCSetting([In] Int32 UIBCSetting);
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(9)]
		public virtual extern void CreateFilterGraphView();
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(10)]
		public virtual extern void DeleteFilterGraphView();
		/// <summary>
		/// Write-only properties declare just a setter with its DispId, so reading them from
		/// managed code won't compile.
		/// </summary>
		public virtual extern string ConfigFilePath { [DispId(11)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern int UIBCFeatureEnable { [DispId(12)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern string SourceIpAddress { [DispId(13)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		/// <summary>
		/// Getter and setter share DispId 14 as the property's get and put pair.
		/// </summary>
		public virtual extern string DestIpAddress { [DispId(14)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; [DispId(14)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern string DestIpAddress2 { [DispId(15)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern uint RtspPort { [DispId(16)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern tag_dds_session_mgmt_type SessionManagementType { [DispId(17)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern tag_dds_video_encoder_type VideoEncoderType { [DispId(18)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern int VideoEncoderHwAccelEnable { [DispId(19)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern tag_dds_audio_encoder_type AudioEncoderType { [DispId(20)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern tag_dds_transport_type TransportType { [DispId(21)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		/// <summary>
		/// tag_dds_rect is a struct passed by value through the setter.
		/// </summary>
		public virtual extern tag_dds_rect CaptureRect { [DispId(22)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern int CoupledSinkEnable { [DispId(23)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern int VideoModeAutoSelect { [DispId(24)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern tag_dds_videoDisplay VideoModeType { [DispId(25)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern uint VideoModeIndex { [DispId(26)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		/// <summary>
		/// Subscribing goes through the provider named by the event interface, which advises on the
		/// object's connection point.
		/// </summary>
		public virtual extern event _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler DirectDisplayEvent;
	}

	/// <summary>
	/// The receiving side follows the same pattern, with its own class ID and event interface.
	/// </summary>
	[ComImport]
	[Guid("5E3ABCEE-6CDC-43FA-AD30-F98470842BF7")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ComSourceInterfaces("DirectDisplayServerLib._IDirectDisplaySinkEvents\0\0")]
	[ClassInterface(ClassInterfaceType.None)]
	public class DirectDisplaySinkClass : IDirectDisplaySink, DirectDisplaySink, _IDirectDisplaySinkEvents_Event
	{
		/// <summary>
		/// Each dispatch ID here must equal the one on the same method in IDirectDisplaySink. This
		/// order differs from DirectDisplaySourceClass.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
		public virtual extern void StartSession();
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
		public virtual extern void StopSession();
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
		public virtual extern void CreateFilterGraphView();
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
		public virtual extern void DeleteFilterGraphView();
		/// <summary>
		/// Play is DispId 5 here but 3 on the source, so a member copied between the two classes
		/// needs its ID changed.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(5)]
		public virtual extern void Play();
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(6)]
		public virtual extern void Stop();
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(7)]
		public virtual extern void GetUIBCCapable(out Int32 pUIBCCapable);
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(8)]
		public virtual extern void GetUIBCSetting(out Int32 pUIBCSetting);
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(9)]
		public virtual extern void ChangeUIBCSetting([In] Int32 UIBCSetting);
		public virtual extern int UIBCFeatureEnable { [DispId(10)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		/// <summary>
		/// Flags such as this and UIBCFeatureEnable are passed as 32-bit integers, not booleans.
		/// </summary>
		public virtual extern int UseExternalRenderer { [DispId(11)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		/// <summary>
		/// The sink sets an RTP port and an RTSP port separately, while the source sets only an
		/// RTSP port.
		/// </summary>
		public virtual extern uint RtpPort { [DispId(12)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern tag_dds_session_mgmt_type SessionManagementType { [DispId(13)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern tag_dds_transport_type TransportType { [DispId(14)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern tag_dds_rtsp_mode RtspMode { [DispId(15)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern uint RtspPort { [DispId(16)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		/// <summary>
		/// SourceIpAddress exists on both classes under different IDs: 13 on the source, 17 here.
		/// </summary>
		public virtual extern string SourceIpAddress { [DispId(17)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
		public virtual extern event _IDirectDisplaySinkEvents_DirectDisplayEventEventHandler DirectDisplayEvent;
	}
}
