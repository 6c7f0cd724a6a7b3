// Stand-in for the DCWpaCtlMsgClass COM coclass of DCWpaSupplicant.exe (off Windows): the supplicant's control messages.
namespace DCWpaSupplicantLib
{
    /// <summary>
    /// Hears the one in-process supplicant (Supplicant): while a WpaCtlEvent handler is attached,
    /// each control message arrives on the supplicant's thread as WpaCtlEvent(level, msg).
    /// </summary>
    public class DCWpaCtlMsgClass : IDCWpaCtlMsg, DCWpaCtlMsg, _IDCWpaCtlMsgEvents_Event
    {
        private _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler ctlEvent;

        public virtual uint EnableTrace(string traceFilepath)
        {
            return 0;
        }

        public virtual event _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler WpaCtlEvent
        {
            add
            {
                lock (Supplicant.sinks)
                {
                    ctlEvent += value;
                    if (!Supplicant.sinks.Contains(this)) Supplicant.sinks.Add(this);
                }
            }
            remove
            {
                lock (Supplicant.sinks)
                {
                    ctlEvent -= value;
                    if (ctlEvent == null) Supplicant.sinks.Remove(this);
                }
            }
        }

        public virtual event _IDCWpaCtlMsgEvents_WpaTraceEventEventHandler WpaTraceEvent;

        internal void Raise(uint level, string msg)
        {
            _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler handler = ctlEvent;
            if (handler != null) handler(level, msg);
        }
    }
}
