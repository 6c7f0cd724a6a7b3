// Stand-in, off Windows, for the DirectDisplayServer.exe COM server behind the DirectDisplayServerLib coclasses DirectDisplaySourceClass and DirectDisplaySinkClass.
namespace DirectDisplayServerLib
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Threading;

	/// <summary>
	/// One server session: its state, its peer, and the server's own thread that raises the
	/// events in the order the calls queued them. Nothing is sent on a network.
	/// </summary>
	internal sealed class DirectDisplayServerSession
	{
		internal const uint S_OK = 0;
		internal const uint E_FAIL = 0x80004005;

		// Terminated: the peer ended the session; only StopSession is still accepted.
		private enum State { Closed, Open, Playing, Terminated }

		private static readonly List<DirectDisplayServerSession> all = new List<DirectDisplayServerSession>();
		private static int lastSessionId;
		private readonly BlockingCollection<Action> events = new BlockingCollection<Action>();
		private readonly Action<string, tag_dds_event, uint> raise;
		private State state;
		private string sessionId;
		private string peer;
		private bool peerSilent;

		internal DirectDisplayServerSession(Action<string, tag_dds_event, uint> raise)
		{
			this.raise = raise;
			Thread thread = new Thread(this.Run);
			thread.IsBackground = true;
			thread.Name = "DirectDisplayServer";
			thread.Start();
			lock (all) all.Add(this);
		}

		private void Run()
		{
			foreach (Action report in this.events.GetConsumingEnumerable())
			{
				try
				{
					report();
				}
				catch (Exception)
				{
					// As with the COM event, a handler's exception goes back to the server, which drops it.
				}
			}
		}

		private void Report(tag_dds_event eventType, uint hresult)
		{
			string id = this.sessionId;
			this.events.Add(() => this.raise(id, eventType, hresult));
		}

		internal bool Open(string peerAddress)
		{
			lock (this)
			{
				if (this.state != State.Closed || string.IsNullOrEmpty(peerAddress))
				{
					this.Report(tag_dds_event.DDS_EVENT_OPEN, E_FAIL);
					return false;
				}
				this.state = State.Open;
				this.peer = peerAddress;
				this.peerSilent = false;
				this.sessionId = Interlocked.Increment(ref lastSessionId).ToString();
				this.Report(tag_dds_event.DDS_EVENT_OPEN, S_OK);
				return true;
			}
		}

		internal void Notify(tag_dds_event eventType)
		{
			lock (this) this.Report(eventType, S_OK);
		}

		internal void Close()
		{
			lock (this)
			{
				if (this.state == State.Closed)
				{
					this.Report(tag_dds_event.DDS_EVENT_CLOSE, E_FAIL);
					return;
				}
				this.Report(tag_dds_event.DDS_EVENT_CLOSE, S_OK);
				this.state = State.Closed;
				this.peer = null;
				this.sessionId = null;
			}
		}

		/// <summary>Play (playing) or Stop (not playing); a silent peer leaves the request unanswered.</summary>
		internal void SetPlaying(bool playing)
		{
			tag_dds_event eventType = playing ? tag_dds_event.DDS_EVENT_PLAY : tag_dds_event.DDS_EVENT_STOP;
			lock (this)
			{
				if (this.state != State.Open && this.state != State.Playing)
				{
					this.Report(eventType, E_FAIL);
					return;
				}
				if (this.peerSilent)
					return;
				this.state = playing ? State.Playing : State.Open;
				this.Report(eventType, S_OK);
			}
		}

		/// <summary>What the peer at an address does to the open sessions with it.</summary>
		internal static void PeerAction(string peerAddress, bool terminate)
		{
			DirectDisplayServerSession[] sessions;
			lock (all) sessions = all.ToArray();
			foreach (DirectDisplayServerSession session in sessions)
			{
				lock (session)
				{
					if ((session.state != State.Open && session.state != State.Playing) || session.peer != peerAddress)
						continue;
					if (terminate)
					{
						session.state = State.Terminated;
						session.Report(tag_dds_event.DDS_EVENT_SESSION_TERMINATE, S_OK);
					}
					else
					{
						session.peerSilent = true;
					}
				}
			}
		}
	}

	public class DirectDisplaySourceClass : IDirectDisplaySource, DirectDisplaySource, _IDirectDisplaySourceEvents_Event
	{
		private readonly DirectDisplayServerSession session;
		private int uibcSetting;

		public DirectDisplaySourceClass()
		{
			this.session = new DirectDisplayServerSession(this.Raise);
		}

		/// <summary>Test hook: the sink at this address ends its session (the server reports SESSION_TERMINATE).</summary>
		public static void PeerEndsSession(string ipAddress)
		{
			DirectDisplayServerSession.PeerAction(ipAddress, true);
		}

		/// <summary>Test hook: the sink at this address stops answering, so Play and Stop get no event.</summary>
		public static void PeerStopsAnswering(string ipAddress)
		{
			DirectDisplayServerSession.PeerAction(ipAddress, false);
		}

		private void Raise(string sessionId, tag_dds_event eventType, uint hresult)
		{
			_IDirectDisplaySourceEvents_DirectDisplayEventEventHandler handler = this.DirectDisplayEvent;
			if (handler != null)
				handler(sessionId, eventType, hresult);
		}

		public virtual void StartSession()
		{
			if (this.session.Open(this.DestIpAddress))
				this.session.Notify(tag_dds_event.DDS_EVENT_SETUP_NOTIFICATION);
		}

		public virtual void StopSession() { this.session.Close(); }
		public virtual void Play() { this.session.SetPlaying(true); }
		public virtual void Stop() { this.session.SetPlaying(false); }

		public virtual void ChangeVideoMode(tag_dds_videoDisplay displayType, int videoMode)
		{
			this.VideoModeType = displayType;
			this.VideoModeIndex = (uint)videoMode;
		}

		public virtual void GetUIBCCapable(out int pUIBCCapable) { pUIBCCapable = this.UIBCFeatureEnable; }
		public virtual void GetUIBCSetting(out int pUIBCSetting) { pUIBCSetting = this.uibcSetting; }
		public virtual void ChangeUIBCSetting(int UIBCSetting) { this.uibcSetting = UIBCSetting; }
		public virtual void CreateFilterGraphView() { this.FilterGraphViewOpen = true; }
		public virtual void DeleteFilterGraphView() { this.FilterGraphViewOpen = false; }

		public bool FilterGraphViewOpen { get; private set; }
		public virtual string ConfigFilePath { get; set; }
		public virtual int UIBCFeatureEnable { get; set; }
		public virtual string SourceIpAddress { get; set; }
		public virtual string DestIpAddress { get; set; }
		public virtual string DestIpAddress2 { get; set; }
		public virtual uint RtspPort { get; set; }
		public virtual tag_dds_session_mgmt_type SessionManagementType { get; set; }
		public virtual tag_dds_video_encoder_type VideoEncoderType { get; set; }
		public virtual int VideoEncoderHwAccelEnable { get; set; }
		public virtual tag_dds_audio_encoder_type AudioEncoderType { get; set; }
		public virtual tag_dds_transport_type TransportType { get; set; }
		public virtual tag_dds_rect CaptureRect { get; set; }
		public virtual int CoupledSinkEnable { get; set; }
		public virtual int VideoModeAutoSelect { get; set; }
		public virtual tag_dds_videoDisplay VideoModeType { get; set; }
		public virtual uint VideoModeIndex { get; set; }
		public virtual event _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler DirectDisplayEvent;
	}

	public class DirectDisplaySinkClass : IDirectDisplaySink, DirectDisplaySink, _IDirectDisplaySinkEvents_Event
	{
		private readonly DirectDisplayServerSession session;
		private int uibcSetting;

		public DirectDisplaySinkClass()
		{
			this.session = new DirectDisplayServerSession(this.Raise);
		}

		private void Raise(string sessionId, tag_dds_event eventType, uint hresult)
		{
			_IDirectDisplaySinkEvents_DirectDisplayEventEventHandler handler = this.DirectDisplayEvent;
			if (handler != null)
				handler(sessionId, eventType, hresult);
		}

		// The sink's session is with the source it pulls from.
		public virtual void StartSession() { this.session.Open(this.SourceIpAddress); }
		public virtual void StopSession() { this.session.Close(); }
		public virtual void Play() { this.session.SetPlaying(true); }
		public virtual void Stop() { this.session.SetPlaying(false); }
		public virtual void CreateFilterGraphView() { this.FilterGraphViewOpen = true; }
		public virtual void DeleteFilterGraphView() { this.FilterGraphViewOpen = false; }
		public virtual void GetUIBCCapable(out int pUIBCCapable) { pUIBCCapable = this.UIBCFeatureEnable; }
		public virtual void GetUIBCSetting(out int pUIBCSetting) { pUIBCSetting = this.uibcSetting; }
		public virtual void ChangeUIBCSetting(int UIBCSetting) { this.uibcSetting = UIBCSetting; }

		public bool FilterGraphViewOpen { get; private set; }
		public virtual int UIBCFeatureEnable { get; set; }
		public virtual int UseExternalRenderer { get; set; }
		public virtual uint RtpPort { get; set; }
		public virtual tag_dds_session_mgmt_type SessionManagementType { get; set; }
		public virtual tag_dds_transport_type TransportType { get; set; }
		public virtual tag_dds_rtsp_mode RtspMode { get; set; }
		public virtual uint RtspPort { get; set; }
		public virtual string SourceIpAddress { get; set; }
		public virtual event _IDirectDisplaySinkEvents_DirectDisplayEventEventHandler DirectDisplayEvent;
	}
}
