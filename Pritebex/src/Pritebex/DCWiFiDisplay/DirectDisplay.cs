/*
 * Describes the settings for a display session and the screen rectangle to capture.
 * DCDisplayConfig gives every setting a default in its constructor; port, hardware acceleration,
 * UIBC, config path and capture rectangle can be changed, while session management, encoders and
 * transport keep their constructor values. Its static helpers forward event registration and the
 * video mode to the shared DDSourceVInterface and do nothing when there is no instance.
 */
using System;
using System.Net.NetworkInformation;
using System.Net;
using Pritebex.DCWlan;
using DirectDisplayServerLib;
using Microsoft.Win32;
using DirectDisplayAdapter = Pritebex.DCWiFiDisplay;

namespace Pritebex.DCWiFiDisplay
{
	public class DCDisplayCapRect
	{
		public Int32 Left;
		public Int32 Right;
		public Int32 Top;
		public Int32 Bottom;
		
		/// <summary>
		/// Mind the argument order: left, right, top, bottom, not left, top, right, bottom.
		/// </summary>
		public DCDisplayCapRect(Int32 left, Int32 right, Int32 top, Int32 bottom)
		{
			Left = left;
			Right = right;
			Top = top;
			Bottom = bottom;
		}
		
		public DCDisplayCapRect()
		{
		}
	}
	
    public class DCDisplayConfig 
    {
        private string          _configPath;
		private UInt32          _port;
		private DDSessionMgmtType _sessionMgmtType;
		private DDVideoEncoderType _videoEncodeType;
		private bool			_videoEncoderHwAccelEnable;
		private bool			_uibcEnabled;
		private DDAudioEncoderType _audioEncodeType;
		private DDTransportType _transportType;
		private DCDisplayCapRect _capRect;

        /// <summary>
        /// The addresses are internal, so only this assembly sets them; source and destination
        /// start as IPAddress.Any, the secondary destination as null.
        /// </summary>
        internal System.Net.IPAddress _destIp;
        internal System.Net.IPAddress _sourceIp;
        internal System.Net.IPAddress _secDestIp;

        public DCDisplayConfig()
        {
            this._configPath = "";
            this._destIp = System.Net.IPAddress.Any;
            this._sourceIp = System.Net.IPAddress.Any;
            this._secDestIp = null;
            this._port = 7236;
            this._sessionMgmtType = DDSessionMgmtType.DDSessionMgmtRTSP;
            this._videoEncodeType = DDVideoEncoderType.DDVideoNecoderAVC;
            this._videoEncoderHwAccelEnable = true;
            this._uibcEnabled = false;
            this._audioEncodeType = DDAudioEncoderType.DDAudioEncoderAUTO;
            this._transportType = DDTransportType.DDTransportRTP;
			// Stays null until DisplayCaptureRect is assigned.
			this._capRect = null;
        }

        public string ConfigPath
        {
            get { return this._configPath; }
            set { this._configPath = value; }
        }

		public UInt32 Port
		{
			get { return _port; }
			set { _port = value; }
		}
		
		/// <summary>
		/// This and the other getter-only settings always hold the constructor's value, since
		/// nothing in the class writes them again.
		/// </summary>
		public DDSessionMgmtType SessionMgmtType
		{
			get { return _sessionMgmtType; }
		}
		
		public DDVideoEncoderType VideoEncoderType
		{
			get { return _videoEncodeType; }
		}
		
		public bool VideoEncoderHwAccelEnable
		{
			get { return _videoEncoderHwAccelEnable; }
			set { _videoEncoderHwAccelEnable = value; }
		}
		
		public bool UIBCEnabled
		{
			get { return _uibcEnabled; }
			set { _uibcEnabled = value; }
		}
		
		public DDAudioEncoderType AudioEncoderType
		{
			get { return _audioEncodeType; }
		}
		
		public DDTransportType TransportType
		{
			get { return _transportType; }
		}
		
		public DCDisplayCapRect DisplayCaptureRect
		{
			get { return _capRect ; }
			set { _capRect = value; }
		}

        /// <summary>
        /// With no instance the handler is dropped, not queued, so registration only takes effect
        /// once the display server instance exists.
        /// </summary>
        public static void RegisterDisplayEventHandler(DDEventHandler handler)
        {
            if (DirectDisplayAdapter.DDSourceVInterface.Instance != null)
                DirectDisplayAdapter.DDSourceVInterface.Instance.ProcessDDEvent += handler;
        }
        public static void UnRegisterDisplayEventHandler(DDEventHandler handler)
        {
            if (DirectDisplayAdapter.DDSourceVInterface.Instance != null)
                DirectDisplayAdapter.DDSourceVInterface.Instance.ProcessDDEvent -= handler;
        }

        public static void SetVideoMode(int AutoSelect, int type, UInt32 iResolution)
        {
            if (DirectDisplayAdapter.DDSourceVInterface.Instance != null)
            {
                // The int type is cast directly to tag_dds_videoDisplay, while AutoSelect and
                // iResolution pass through unchanged; with no instance the call does nothing.
                DirectDisplayAdapter.DDSourceVInterface.Instance.SetVideoMode(AutoSelect, (DirectDisplayServerLib.tag_dds_videoDisplay)(type), iResolution);
            }
        }
    }
}
