using System.Diagnostics;
using DCWpaSupplicantLib;

namespace System.Ext
{
    /// <summary>
    /// Trace source for supplicant messages, which carry a wpa_supplicant trace level.
    /// </summary>
    public class MyTraceSource : TraceSource
    {
        public MyTraceSource(string name) : base(name)
        {
        }

        /// <summary>
        /// Traces a supplicant message at the event type matching its level.
        /// </summary>
        public void TraceWpaMessage(uint level, string msg)
        {
            TraceEventType type;
            switch ((tag_wpa_trace_level)level)
            {
                case tag_wpa_trace_level.MSG_ERROR: type = TraceEventType.Error; break;
                case tag_wpa_trace_level.MSG_WARNING: type = TraceEventType.Warning; break;
                case tag_wpa_trace_level.MSG_INFO: type = TraceEventType.Information; break;
                default: type = TraceEventType.Verbose; break;
            }
            TraceEvent(type, (int)level, msg);
        }
    }
}
