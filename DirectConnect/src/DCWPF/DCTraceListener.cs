/*
 * Writes trace output to a rolling log file, with each line prefixed by a timestamp and the
 * writing thread's id. DisplayTrace builds its TraceSource on first use of traceSrc. Init looks up
 * the listener named "DisplayTraceListener" on that source. If that listener is exactly a
 * DCTraceListener, Init first renames an existing log of at least maxlogFileSize bytes, then
 * points the listener's Writer at the log file. Errors from the rename and from opening the file
 * are swallowed.
 */
using System.Diagnostics;
using System.Threading;
using System;

namespace DCWPF
{

    public class DCTraceListener : TextWriterTraceListener
    {
        public DCTraceListener(string fileName) : base()
        {
        }

        /// <summary>
        /// The prefix goes out through Write before base.WriteLine, so timestamp, thread id and
        /// message land on one line. The timestamp is month/day/year with a 24-hour clock and
        /// milliseconds, followed by " [id] ".
        /// </summary>
        public override void WriteLine(string message)
        {

            Write(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff"));
            Write(string.Format(" [{0}] ", Thread.CurrentThread.ManagedThreadId));
            base.WriteLine(message);
        }
    }

    public static class DisplayTrace
    {
        public static TraceSource traceSrc
        {
            get
            {
                // Init runs on the first read only; later reads return the same source.
                if (_traceSource == null)
                {
                    Init();
                }

                return _traceSource;
            }
        }


        static private TraceSource _traceSource = null;
        private static string logName = "DisplayTrace";
        private static string logFileName = "";

        private static long maxlogFileSize = 1000000;
        public static void Init()
        {
            _traceSource = new TraceSource("DisplayTrace");

            // All lets every event level through the switch, so the listeners' own filters decide
            // what is written.
            _traceSource.Switch.Level = SourceLevels.All;

            //get log file
            TraceListener fileListener = _traceSource.Listeners["DisplayTraceListener"];
            // The indexer returns null when no listener has that name, and then no log file is set
            // up.
            if (fileListener != null)
            {
                string logFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Pritebex\DirectConnect";
                if (!System.IO.Directory.Exists(logFilePath))
                {
                    System.IO.Directory.CreateDirectory(logFilePath);
                }
                logFileName = logFilePath + @"\" + logName + ".log";
                // The full type names must match exactly, so a subclass of DCTraceListener is not
                // given a writer.
                if (fileListener.GetType().FullName == typeof(DCTraceListener).FullName)
                {
                    if (System.IO.File.Exists(logFileName))
                    {
                        BackupLogFile();
                    }
                    var dcTraceListener = fileListener as DCTraceListener;
                    try
                    {
                        // Append mode keeps earlier lines when the existing file was under the
                        // size limit and was not renamed. If the open fails, the listener keeps
                        // whatever writer it had.
                        dcTraceListener.Writer = new System.IO.StreamWriter(logFileName, true);
                    }
                    catch (System.Exception)
                    {
                    }
                }

            }
        }


        private static void BackupLogFile()
        {
            try
            {
                System.IO.FileInfo logFileInfo = new System.IO.FileInfo(logFileName);
                long iLogFileSize = logFileInfo.Length;

                // A file of 1,000,000 bytes or more is moved aside, and the StreamWriter then
                // starts a new file under the old name.
                if (iLogFileSize >= maxlogFileSize)
                {
                    //rename
                    logFileInfo.MoveTo(BackupFileName());

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the backup name as the log path plus "." and the time in the pattern
        /// yy-MM-dd-HH-mm.
        /// </summary>
        private static string BackupFileName()
        {
            DateTime now = DateTime.Now;
            // "HH" is the 24-hour clock, so morning and afternoon names differ. If the target name
            // already exists, MoveTo throws and the catch leaves the log unrenamed.
            string strTime = now.ToString("yy-MM-dd-HH-mm");

            return logFileName + "." + strTime;
        }
    }
}
