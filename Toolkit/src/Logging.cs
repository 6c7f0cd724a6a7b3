/*
 * Writes log messages, each tagged with a LogCategory, through the ILogger interface; FileLogger
 * appends them to a file as timestamped lines. One lock orders writes and disposal, so lines from
 * several threads never interleave and a message logged after Dispose is dropped.
 */
using System;
using System.IO;
using System.Text;

namespace Pritebex.Toolkit
{
    public enum LogCategory
    {
        Info,
        Warn,
        Error
    }

    public interface ILogger
    {
        void Log(LogCategory category, string message);
    }

    /// <summary>
    /// Appends one line per message to a file, creating its folder when missing. The file stays
    /// open, shared for reading, until Dispose.
    /// </summary>
    public class FileLogger : ILogger, IDisposable
    {
        private readonly object _sync = new object();
        private StreamWriter _writer;

        public FileLogger(string filePath)
        {
            // The path is made full first, because a bare file name such as "app.log" would give
            // an empty directory name.
            new DirectoryInfo(Path.GetDirectoryName(Path.GetFullPath(filePath))).CreateRecursively();
            var stream = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            // AutoFlush puts each line into the file at once, so readers sharing the file see it
            // immediately.
            _writer = new StreamWriter(stream, Encoding.UTF8) { AutoFlush = true };
        }

        public void Log(LogCategory category, string message)
        {
            lock (_sync)
            {
                if (_writer != null)
                {
                    _writer.WriteLine("[{0}] {1}: {2}", DateTime.Now, category, message);
                }
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_writer != null)
                {
                    _writer.Dispose();
                    _writer = null;
                }
            }
        }
    }
}
