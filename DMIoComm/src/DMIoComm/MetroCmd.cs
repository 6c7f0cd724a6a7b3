/*
 * Converts between command lines and MetroCmd objects. ParsingMetroCmd splits a line on spaces
 * into a timestamp, a command word and an optional device address. It drops a line whose nonzero
 * timestamp equals the last one seen, then maps the word to a UserCommand. The FormatMetroCmd
 * overloads write the same layout with the current ticks and a CRLF terminator. The last timestamp
 * is a static field shared by every caller, including the socket read callbacks that parse lines
 * after splitting off the terminator.
 */
using System;

namespace DMIoComm
{
    /// <summary>
    /// The aliased names share values with the first six members, so a switch or ToString cannot
    /// tell them apart; CommandWord therefore maps by value.
    /// </summary>
    public enum UserCommand
    {
        Play = 0,
        Stop,
        StartSession,
        StopSession,        
        GetStatus,
        ProximitySession,

        // The names the desktop app uses; they carry the same wire words.
        CMD_DISPLAY_START = Play,
        CMD_DISPLAY_STOP = Stop,
        CMD_CONNECT_DEVICE = StartSession,
        CMD_DISPLAY_STOP_GRACEFUL = StopSession,
        CMD_DISPLAY_GET_STATUS = GetStatus,
        CMD_CONNECT_PROXIMITY = ProximitySession
    };

    public class MetroCmd
    {
        public UserCommand cmd;
        public string sinkMAC;

        public MetroCmd(UserCommand command)
        {
            cmd = command;
            sinkMAC = null;
        }

        /// <summary>
        /// Taking only an address always yields StartSession.
        /// </summary>
        public MetroCmd(string mac)
        {
            sinkMAC = mac;
            cmd = UserCommand.StartSession;
        }

        public MetroCmd( UserCommand command,string mac)
        {
            sinkMAC = mac;
            cmd = command;
        }

        /// <summary>
        /// This is shared across all connections; a line whose timestamp fails to parse stores 0,
        /// and 0 never counts as a duplicate.
        /// </summary>
        static long lastCmdTimeStamp = 0;
        /*
         * 0
         * 1 'Command'
         * 2 optional mac address if command is StartSession or ProximitySession
         */
        public static MetroCmd ParsingMetroCmd(string cmdStr)
        {
            MetroCmd metroCmd = null;
            
            // Splits on single spaces, so "100 Play" gives "100" and "Play"; two spaces in a row
            // leave an empty command word and the line yields null.
            string[] subStr = cmdStr.Split(' ');
            if (subStr.Length < 2)
            {
                return null;
            }
            string cmdWord = subStr[1];
            long cmdTimeStamp = 0;
            try
            {
                // A non-numeric first field leaves the timestamp at 0 instead of rejecting the
                // line.
                cmdTimeStamp = Int64.Parse(subStr[0]);
            }
            catch (Exception)
            {
            }            
            if (cmdTimeStamp != 0 && cmdTimeStamp == lastCmdTimeStamp)
            {
                //duplicated command caused by metro bug
                return null;
            }
            // This is set before the word is checked, so an unknown word or a StartSession without
            // its address still takes over the timestamp.
            lastCmdTimeStamp = cmdTimeStamp;
            // Words match case-sensitively, so "play" yields null.
            if (String.Compare(cmdWord,IOComm.cmdStop) == 0)
            {
                return new MetroCmd(UserCommand.Stop);
            }
            else if (String.Compare(cmdWord,IOComm.cmdPlay) == 0)
            {
                return new MetroCmd(UserCommand.Play);
            }
            else if (String.Compare(cmdWord,IOComm.cmdStartSession) == 0)
            {
                // "100 StartSession" with no third field returns null; any fields after the third
                // are ignored.
                if (subStr.Length < 3)
                {
                    return null;
                }
                metroCmd = new MetroCmd(subStr[2]);
            }
            else if (String.Compare(cmdWord,IOComm.cmdProximitySession) == 0)
            {
                if (subStr.Length < 3)
                {
                    return null;
                }
                metroCmd = new MetroCmd(UserCommand.ProximitySession,subStr[2]);
            }
            else if (String.Compare(cmdWord,IOComm.cmdStopSession) == 0)
            {
                return new MetroCmd(UserCommand.StopSession);
            }
            else if (String.Compare(cmdWord,IOComm.cmdGetStatus) == 0)
            {
                return new MetroCmd(UserCommand.GetStatus);
            }
            // Only StartSession, ProximitySession or an unknown word reach this line; an unknown
            // word returns null.
            return metroCmd;
        }

        /// <summary>
        /// Builds "&lt;ticks&gt; &lt;Command&gt;\r\n", the same layout ParsingMetroCmd reads, with the
        /// IOComm command word of the value.
        /// </summary>
        public static string FormatMetroCmd(UserCommand command)
        {
            // With ticks 100 and Stop, the result is "100 Stop\r\n".
            string Cmdstr = DateTime.Now.Ticks.ToString() + " ";
            Cmdstr += CommandWord(command);
            return Cmdstr+"\r\n";
        }

        public static string FormatMetroCmd(UserCommand command, string displayName)
        {
            string Cmdstr = DateTime.Now.Ticks.ToString() + " ";
            // displayName is appended as is; if it holds a space, ParsingMetroCmd keeps only the
            // part before it.
            Cmdstr += CommandWord(command) + " " + displayName;
            return Cmdstr+"\r\n";
        }

        /// <summary>
        /// The wire word of a command; aliased enum names make ToString ambiguous.
        /// </summary>
        static string CommandWord(UserCommand command)
        {
            switch (command)
            {
                case UserCommand.Play:
                    return IOComm.cmdPlay;
                case UserCommand.Stop:
                    return IOComm.cmdStop;
                case UserCommand.StartSession:
                    return IOComm.cmdStartSession;
                case UserCommand.StopSession:
                    return IOComm.cmdStopSession;
                case UserCommand.GetStatus:
                    return IOComm.cmdGetStatus;
                case UserCommand.ProximitySession:
                    return IOComm.cmdProximitySession;
            }
            // Used only for values outside the named members, so (UserCommand)9 gives "9".
            return command.ToString();
        }

        /*for start session*/
        public static string FormatMetroCmd(string deviceId)
        {
            // Produces the same line as the two-argument overload with StartSession.
            string Cmdstr = DateTime.Now.Ticks.ToString() + " ";
            Cmdstr += IOComm.cmdStartSession + " " + deviceId;
            return Cmdstr+"\r\n";
        }
    }


}
