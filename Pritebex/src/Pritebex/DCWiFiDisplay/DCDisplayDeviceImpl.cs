/*
 * Wraps a discovered Wi-Fi display peer as a device that starts and stops display sessions,
 * streams and sink RTSP sessions through the shared DDSourceVInterface, and reports its session
 * state for data binding. CreateGroupMember uses a peer's WFD information to decide whether a
 * group member becomes a display device or a plain device, and copies the peer's description,
 * category and record onto it. DDEventArgs carries an event type and payload, and
 * ConnectedIpAddress pairs a MAC address with an IP address.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Pritebex.DCWlan;
using System.Net.Sockets;

using DirectDisplayServerLib;

namespace Pritebex.DCWiFiDisplay
{
    /// <summary>
    /// Forwards every session, stream and sink call for this device to the shared
    /// DDSourceVInterface instance; without one (display off) the device is NotInited and its
    /// calls return DD_ServerNotFound.
    /// </summary>
    internal class DCDisplayDeviceImpl : DCDeviceImpl, DCDisplayDevice
    {
        public virtual DDStatus StartSession(DCDisplayConfig config)
        {
            if (DDSourceVInterface.Instance == null)
                return DDStatus.DD_ServerNotFound;
            // The session configuration is applied first; if that fails, its status is returned
            // and no session is started.
            DDStatus ret = DDSourceVInterface.Instance.SetSessionConfig(config);
            if (ret == DDStatus.DD_Success)
            {
                ret = DDSourceVInterface.Instance.StartSession(this);
            }
            return ret;
        }
        public virtual DDStatus StartSessionWithCoupledSink(DCDisplayConfig config, DCDisplayDevice coupledSink)
        {
            if (DDSourceVInterface.Instance == null)
                return DDStatus.DD_ServerNotFound;
            // Both this device and the coupled sink need a concrete address: null or IPAddress.Any
            // on either side returns DD_Error before any configuration is sent.
            if (this.ipAddress == null || this.ipAddress.Equals(IPAddress.Any))
            {
                return DDStatus.DD_Error;
            }

            if (coupledSink.ipAddress == null || coupledSink.ipAddress.Equals(IPAddress.Any))
            {
                return DDStatus.DD_Error;
            }

            // Same order as StartSession: configure first, then start only on DD_Success.
            DDStatus ret = DDSourceVInterface.Instance.SetSessionConfig(config);
            if (ret == DDStatus.DD_Success)
            {
                ret = DDSourceVInterface.Instance.StartSessionWithCoupledSink(this, coupledSink);
            }
            return ret;
        }

        public virtual DDStatus StopSession()
        {
            if (DDSourceVInterface.Instance == null)
                return DDStatus.DD_ServerNotFound;
            return DDSourceVInterface.Instance.StopSession(this);
        }

        public virtual DDStatus StartStream()
        {
            if (DDSourceVInterface.Instance == null)
                return DDStatus.DD_ServerNotFound;
            return DDSourceVInterface.Instance.StartStream(this);
        }

        public virtual DDStatus StopStream()
        {
            if (DDSourceVInterface.Instance == null)
                return DDStatus.DD_ServerNotFound;
            return DDSourceVInterface.Instance.StopStream(this);
        }


        public virtual DDStatus SetCaptureRect(DCDisplayCapRect capRect)
        {
            if (DDSourceVInterface.Instance == null)
                return DDStatus.DD_ServerNotFound;
            return DDSourceVInterface.Instance.SetCapRect(capRect, this);
        }

        public virtual DDStatus OpenFilterGraphView()
        {
            if (DDSourceVInterface.Instance == null)
                return DDStatus.DD_ServerNotFound;
            return DDSourceVInterface.Instance.OpenFilterGraphView();
        }

        public virtual DDStatus CloseFilterGraphView()
        {
            if (DDSourceVInterface.Instance == null)
                return DDStatus.DD_ServerNotFound;
            return DDSourceVInterface.Instance.CloseFilterGraphView();
        }

        #region DDSink
        public virtual DDState CurrentState
        {
            // Queried from the shared instance on every read, so the value can change without any
            // write to this object.
            get { return DDSourceVInterface.Instance == null ? DDState.NotInited : DDSourceVInterface.Instance.CurrentState(this); }
        }

        public virtual DDStatus StartSinkRTSPSession(UInt32 rtpPort)
        {
            if (DDSourceVInterface.Instance == null)
                return DDStatus.DD_ServerNotFound;
            // Besides null and IPAddress.Any, this path also turns away IPAddress.None.
            if (this.ipAddress == null
                || this.ipAddress.Equals(IPAddress.Any)
                || this.ipAddress.Equals(IPAddress.None)
                )
            {
                return DDStatus.DD_Error;
            }

            // The sink server has to exist before the RTSP session starts; if creating it fails,
            // the session is not attempted and DD_Error is returned.
            if (!DDSourceVInterface.Instance.CreateSinkServer())
            {
                return DDStatus.DD_Error;
            }

            return DDSourceVInterface.Instance.StartSinkRTSPSession(this, rtpPort);
        }

        public virtual DDStatus StopSinkRTSPSession()
        {
            if (DDSourceVInterface.Instance == null)
                return DDStatus.DD_ServerNotFound;
            // StopSinkSession is called without passing this device, unlike the other forwarding
            // calls here.
            return DDSourceVInterface.Instance.StopSinkSession();
        }
        #endregion        

        public virtual DCDisplayType displayType
        {
            get
            {
                // Needs both the peer record and its WFD information; a device missing either
                // reports Undefined.
                if (p2pDevice != null && p2pDevice.DCWFDInfo != null)
                {
                    return p2pDevice.DCWFDInfo.DCWFDDeviceInfoSub.type;
                }
                    
                return DCDisplayType.Undefined;
            }
        }

        /// <summary>
        /// Builds a display view of an existing device with the same MAC address, name, friendly
        /// name and type; p2pDevice is not copied here.
        /// </summary>
        public DCDisplayDeviceImpl(DCDevice dcd) : base(dcd.macAddress)
        {
            name = dcd.name;
            friendlyName = dcd.friendlyName;
            type = dcd.type;
        }

        public DCDisplayDeviceImpl(PhysicalAddress address) : base(address)
        {}

        /// <summary>
        /// CurrentState as last announced through PropertyChanged.
        /// </summary>
        private DDState _shownState;

        /// <summary>
        /// Raises PropertyChanged("CurrentState") when the session state seen by this device changed.
        /// </summary>
        internal void RefreshCurrentState()
        {
            // Read once so the comparison and the stored value use the same snapshot; _shownState
            // starts at the enum's default value, so the first call raises the event only if the
            // state differs from that default.
            DDState state = CurrentState;
            if (state != _shownState)
            {
                _shownState = state;
                OnPropertyChanged("CurrentState");
            }
        }

        /// <summary>
        /// The group member for a peer (by its P2P device address): a display device when the peer
        /// advertises a sink role in its WFD IE, otherwise a plain device.
        /// </summary>
        internal static DCDeviceImpl CreateGroupMember(PhysicalAddress address, DCP2PDevice peer)
        {
            // Any WFD type other than Source counts as a sink, Undefined included; a null peer or
            // one without WFD information yields a plain DCDeviceImpl.
            bool sink = peer != null && peer.DCWFDInfo != null
                && peer.DCWFDInfo.DCWFDDeviceInfoSub.type != DCDisplayType.Source;
            DCDeviceImpl device = sink ? new DCDisplayDeviceImpl(address) : new DCDeviceImpl(address);
            // A null peer leaves the device with only its address; otherwise p2pDevice is set, and
            // displayType reads from it.
            if (peer != null)
            {
                device.name = peer.Description;
                device.type = peer.Category;
                device.p2pDevice = peer;
            }
            return device;
        }
    }

    public class DDEventArgs : EventArgs
    {
        private DDEventType _type;
        private Object _data;
        private Object _result;

        public DDEventType Type
        {
            get { return _type; }
        }

        public Object Data
        {
            get { return _data; }
        }

        internal DDEventArgs(DDEventType type, Object data)
        {
            _type = type;
            _data = data;
        }
        
        /// <summary>
        /// Internal only: handlers outside the assembly see Type and Data, while Result can be set
        /// and read only within this assembly.
        /// </summary>
        internal Object Result
        {
            get { return _result; }
            set { _result = value; }
        }
    }

    /// <summary>
    /// Plain holder pairing a MAC address with an IP address; both fields are public and unchecked,
    /// so either may be null.
    /// </summary>
    public class ConnectedIpAddress
    {
        public PhysicalAddress _mac;
        public IPAddress _ip;

        public ConnectedIpAddress(PhysicalAddress mac, IPAddress ip)
        {
            _mac = mac;
            _ip = ip;
        }
    }
}
