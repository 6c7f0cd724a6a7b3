/*
 * Provides a static logging facade that writes each Error, Info or Warn message twice. The first
 * copy goes to the ILogger taken from the service locator, when there is one. The second always
 * goes to Trace as "[time] tag: text". The public overloads only attach a category and forward to
 * the private Log overload with the same arguments, which formats the text. A call with a single
 * string selects the message overload, whose text is not parsed for placeholders.
 */
using System;
using System.Diagnostics;
using Pritebex.Toolkit;

namespace DirectConnect
{
    internal static class Logging
    {
        /// <summary>
        /// Fetched once; when it is null, only the Trace output is written.
        /// </summary>
        private static ILogger _logger;

        /// <summary>
        /// Runs once, before the first use of any Logging member.
        /// </summary>
        static Logging()
        {
            _logger = ServiceLocator.GetInstance<ILogger>();
        }

        public static void Error(string format, params object[] args)
        {
            Log(LogCategory.Error, format, args);
        }

        /// <summary>
        /// The text is passed through unformatted, so braces such as "{0}" are logged literally
        /// rather than raising a FormatException.
        /// </summary>
        public static void Error(string message)
        {
            Log(LogCategory.Error, message);
        }

        public static void Error(string format, object arg0)
        {
            Log(LogCategory.Error, format, arg0);
        }

        public static void Error(string format, object arg0, object arg1)
        {
            Log(LogCategory.Error, format, arg0, arg1);
        }

        public static void Error(string format, object arg0, object arg1, object arg2)
        {
            Log(LogCategory.Error, format, arg0, arg1, arg2);
        }

        /// <summary>
        /// Example: Info("{0} of {1}", 3, 5) writes "3 of 5" to the logger and a line such as
        /// "[time] &lt;---Info---&gt;: 3 of 5" to Trace.
        /// </summary>
        public static void Info(string format, params object[] args)
        {
            Log(LogCategory.Info, format, args);
        }

        public static void Info(string message)
        {
            Log(LogCategory.Info, message);
        }

        public static void Info(string format, object arg0)
        {
            Log(LogCategory.Info, format, arg0);
        }

        public static void Info(string format, object arg0, object arg1)
        {
            Log(LogCategory.Info, format, arg0, arg1);
        }

        public static void Info(string format, object arg0, object arg1, object arg2)
        {
            Log(LogCategory.Info, format, arg0, arg1, arg2);
        }

        public static void Warn(string format, params object[] args)
        {
            Log(LogCategory.Warn, format, args);
        }

        public static void Warn(string message)
        {
            Log(LogCategory.Warn, message);
        }

        public static void Warn(string format, object arg0)
        {
            Log(LogCategory.Warn, format, arg0);
        }

        public static void Warn(string format, object arg0, object arg1)
        {
            Log(LogCategory.Warn, format, arg0, arg1);
        }

        public static void Warn(string format, object arg0, object arg1, object arg2)
        {
            Log(LogCategory.Warn, format, arg0, arg1, arg2);
        }

        /// <summary>
        /// The params overload takes four or more arguments or an argument array, and writes to
        /// Trace like the fixed-arity overloads.
        /// </summary>
        private static void Log(LogCategory category, string format, params object[] args)
        {
            if (_logger != null)
            {
                // string.Format throws when the format refers to more arguments than were given,
                // and that happens before either output is written.
                _logger.Log(category, string.Format(format, args));
            }

            // Trace works everywhere
            var message = string.Format(format, args);
            // DateTime.Now is formatted with the current culture's default date and time pattern.
            var message2 = string.Format("[{0}] {1}: {2}", DateTime.Now,
                                         ToFlag(category), message);
            Trace.WriteLine(message2);
        }

        /// <summary>
        /// Unlike the other overloads, this one tags the Trace line with the category's enum name
        /// (for example "Info"), not the ToFlag marker.
        /// </summary>
        private static void Log(LogCategory category, string message)
        {
            if (_logger != null)
            {
                _logger.Log(category, message);
            }

            // Trace works everywhere
            var message2 = string.Format("[{0}] {1}: {2}", DateTime.Now, category, message);
            Trace.WriteLine(message2);
        }

        private static void Log(LogCategory category, string format, object arg0)
        {
            // Formats the text separately for the logger and for Trace, so each call formats it
            // twice.
            if (_logger != null)
            {
                _logger.Log(category, string.Format(format, arg0));
            }

            // Trace works everywhere
            var message = string.Format(format, arg0);
            var message2 = string.Format("[{0}] {1}: {2}", DateTime.Now,
                                         ToFlag(category), message);
            Trace.WriteLine(message2);
        }

        private static void Log(LogCategory category, string format, object arg0, object arg1)
        {
            if (_logger != null)
            {
                _logger.Log(category, string.Format(format, arg0, arg1));
            }

            // Trace works everywhere
            var message = string.Format(format, arg0, arg1);
            var message2 = string.Format("[{0}] {1}: {2}", DateTime.Now,
                                         ToFlag(category), message);
            Trace.WriteLine(message2);
        }

        private static void Log(LogCategory category, string format, object arg0, object arg1, object arg2)
        {
            if (_logger != null)
            {
                _logger.Log(category, string.Format(format, arg0, arg1, arg2));
            }

            // Trace works everywhere
            var message = string.Format(format, arg0, arg1, arg2);
            var message2 = string.Format("[{0}] {1}: {2}", DateTime.Now,
                                         ToFlag(category), message);
            Trace.WriteLine(message2);
        }

        /// <summary>
        /// Maps each category to a fixed marker; any value other than the three known ones gets the
        /// unknown marker.
        /// </summary>
        private static string ToFlag(LogCategory category)
        {
            switch (category)
            {
                case LogCategory.Info:
                    return "<---Info--->";
                case LogCategory.Warn:
                    return "<+++Warn+++>";
                case LogCategory.Error:
                    return "<***Error***>";
                default:
                    return "<***Unknwn***>";
            }
        }
    }
}
