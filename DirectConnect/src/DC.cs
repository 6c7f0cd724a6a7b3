using System;

namespace DirectConnect
{
    public static class DC
    {
        /// <summary>
        /// Folder holding the support files (settings files) shipped with the application.
        /// </summary>
        public static string GetSupportPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }

    /// <summary>
    /// Tagged debug messages, written through Logging.
    /// </summary>
    public static class DebugLog
    {
        public const string TAG_WFD = "WFD";

        public static void Write(string tag, string msg)
        {
            Logging.Info("[{0}] {1}", tag, msg);
        }

        public static void Write(string tag, bool isError, string format, params object[] args)
        {
            string msg = string.Format(format, args);
            if (isError)
            {
                Logging.Error("[{0}] {1}", tag, msg);
            }
            else
            {
                Logging.Info("[{0}] {1}", tag, msg);
            }
        }
    }
}
