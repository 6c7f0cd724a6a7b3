using System;
using System.Linq;

namespace DMIoComm
{
    public enum DisplayStatus
    {
        NotRunning,
        Opened,
        Playing,
        Stopped,
        Closed,
        Error,
        Timeout,

        // The names the desktop app uses; each goes out as the word of the status it aliases.
        SESSION_CONNECTED = Opened,
        SESSION_ESTABLISHED = Opened,
        PLAY_STARTED = Playing,
        SESSION_ERROR = Error,
        ERR_OCCURRED = Error,
        DSC = Closed,
        DSF = Error
    };

    // Server Status is saved in a string formatted as follwing:
    // TimeStamp (separated by '\t') Status (separated by '\t')
    // example: 635213452902953713<tab>Playing<tab>00-00-00-00-00-01<tab>LG15UB99 <tab>0
    // the recipiant might need to append time stamp

    /*
     * index 0, time stamp
     * index 1,  NotRunning, Stopped, Playing, Error, Closed
     * index 2,  displayName
     * index 3,  interfaceAddress
     */
    public class DeskServerStatus
    {
        /// <summary>
        /// Builds "&lt;ticks&gt;\tStatus\tMAC\tName\tErr". With no sink, or a status not in the
        /// switch, a fixed NotRunning record with a zero MAC is sent.
        /// </summary>
        public static string FormatServerStatusString(SinkDevice sink,DisplayStatus status)
        {
            string ServerStr = IOComm.statusNotRunning;
            if (sink != null)
            {
                switch (status)
                {
                    case DisplayStatus.Closed:
                        ServerStr = IOComm.statusClosed;
                        break;
                    case DisplayStatus.Error:
                        ServerStr = IOComm.statusError;
                        break;
                    case DisplayStatus.Opened:
                        ServerStr = IOComm.statusOpened;
                        break;
                    case DisplayStatus.Playing:
                        ServerStr = IOComm.statusPlaying;
                        break;
                    case DisplayStatus.Stopped:
                        ServerStr = IOComm.statusStopped;
                        break;
                }
                // Timeout and NotRunning fall through the switch unchanged and end up in the
                // placeholder branch.
                if (ServerStr != IOComm.statusNotRunning)
                {
                    ServerStr = ServerStr + "\t"
                        + sink.sinkMACStr + "\t" 
                        + sink.sinkName + "\t"
                        + sink.errCode;
                }
                else
                {
                    ServerStr = "NotRunning\t00-00-00-00-00-00\tDummy\t0";
                }
            }
            else
            {
                ServerStr = "NotRunning\t00-00-00-00-00-00\tDummy\t0";
            }
            string msg = DateTime.Now.Ticks.ToString() + "\t";
            return msg + ServerStr;
        }

        /// <summary>
        /// Returns the first tab field; Split always yields at least one element, so the empty
        /// fallback is not reached for non-null input.
        /// </summary>
        public static string GetTimeStamp(string serverString)
        {


            string[] strArray = serverString.Split(new char[] { '\t' });
            if (strArray.Length > 0)
            {
                return strArray[0];
            }
            return "";
        }

        /*
         * index 1, NotRunning, Stopped, Playing, Error, Closed
         */
        public static DisplayStatus GetDisplayStatus(string serverString)
        {
            DisplayStatus ret = DisplayStatus.NotRunning;
            // Only the status field is matched, so a sink name holding a status word cannot decide it.
            string[] strArray = serverString.Split(new char[] { '\t' });
            string status = strArray.Length > 1 ? strArray[1] : serverString;
            if (status.Contains(IOComm.statusPlaying))
            {
                ret = DisplayStatus.Playing;
            }
            else if (status.Contains(IOComm.statusError))
            {
                ret = DisplayStatus.Error;
            }
            else if (status.Contains(IOComm.statusClosed))
            {
                ret = DisplayStatus.Closed;
            }
            else if (status.Contains(IOComm.statusOpened))
            {
                ret = DisplayStatus.Opened;
            }
            else if (status.Contains(IOComm.statusNotRunning))
            {
                ret = DisplayStatus.NotRunning;
            }
            else
            {
                ret = DisplayStatus.Stopped;
            }
            return ret;
        }
        
        /*
         * index 1, NotRunning, Stopped, Playing, Error, Closed
         * index 2, Sink MAC address
         * index 3, Sink friendly name
         */
        public static SinkDevice ParsingServerStatus(string serverString)
        {
            if (!string.IsNullOrEmpty(serverString))
            {
                string[] strArray = serverString.Split(new char[] { '\t' });
                if (strArray.Count() >= 4)
                {
                    int err = 0;
                    if (strArray.Count() > 4)
                    {
                        try
                        {
                            err = Int32.Parse(strArray[4]);
                        }
                        catch
                        { 
                            //do nothing
                        }
                    }
                    return new SinkDevice(strArray[2], strArray[3],err);
                }
            }
            return null;
        }
    }
}
