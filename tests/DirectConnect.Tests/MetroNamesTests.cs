/*
 * Checks that each desktop command and display status is written as its Metro wire word. Each
 * command is formatted, its word field is compared, and it is then parsed back to confirm the
 * round trip. Each status is formatted into a tab-separated line whose fields 1 to 4 are compared.
 */
using DMIoComm;
using Xunit;

namespace DirectConnect.Tests
{
    /// <summary>
    /// The command and status names the desktop app uses go over the Metro link as the words DMIoComm
    /// has always written.
    /// </summary>
    [Collection("MetroCmd")]
    public class MetroNamesTests
    {
        [Fact]
        public void DesktopNamesTravelAsTheWireWords()
        {
            var commands = new[]
            {
                new { Cmd = UserCommand.CMD_DISPLAY_START, Word = "Play" },
                new { Cmd = UserCommand.CMD_DISPLAY_STOP, Word = "Stop" },
                new { Cmd = UserCommand.CMD_CONNECT_DEVICE, Word = "StartSession" },
                new { Cmd = UserCommand.CMD_DISPLAY_STOP_GRACEFUL, Word = "StopSession" },
                new { Cmd = UserCommand.CMD_DISPLAY_GET_STATUS, Word = "GetStatus" },
                new { Cmd = UserCommand.CMD_CONNECT_PROXIMITY, Word = "ProximitySession" },
            };
            long stamp = 7001;
            foreach (var c in commands)
            {
                // Trailing CR and LF are trimmed so the last field compares cleanly; field 1 holds
                // the command word and field 2 the target.
                string[] fields = MetroCmd.FormatMetroCmd(c.Cmd, "TV@00-11-22-33-44-55").TrimEnd('\r', '\n').Split(' ');
                Assert.Equal(c.Word, fields[1]);
                // Rebuilds a line as stamp, word and target for the parser; the stamp rises per
                // command, 7001 then 7002 and on.
                MetroCmd parsed = MetroCmd.ParsingMetroCmd((stamp++) + " " + fields[1] + " " + fields[2]);
                Assert.Equal(c.Cmd, parsed.cmd);
            }

            // Several statuses share one word (SESSION_CONNECTED and SESSION_ESTABLISHED both give
            // "Opened"), so these are checked only in the formatting direction.
            var statuses = new[]
            {
                new { Status = DisplayStatus.SESSION_CONNECTED, Word = "Opened" },
                new { Status = DisplayStatus.SESSION_ESTABLISHED, Word = "Opened" },
                new { Status = DisplayStatus.PLAY_STARTED, Word = "Playing" },
                new { Status = DisplayStatus.SESSION_ERROR, Word = "Error" },
                new { Status = DisplayStatus.ERR_OCCURRED, Word = "Error" },
                new { Status = DisplayStatus.DSC, Word = "Closed" },
                new { Status = DisplayStatus.DSF, Word = "Error" },
            };
            foreach (var s in statuses)
            {
                string[] fields = DeskServerStatus.FormatServerStatusString(new SinkDevice("00:11:22:33:44:55", "Dummy", 3), s.Status).Split('\t');
                // Colons in the address come back as hyphens, and field 0 is not checked.
                Assert.Equal(new[] { s.Word, "00-11-22-33-44-55", "Dummy", "3" }, new[] { fields[1], fields[2], fields[3], fields[4] });
            }
        }
    }
}
