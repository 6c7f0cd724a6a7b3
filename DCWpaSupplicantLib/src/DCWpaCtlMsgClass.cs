/*
 * Wraps a creatable COM class whose EnableTrace takes a trace file path as a BSTR, and whose
 * WpaCtlEvent and WpaTraceEvent carry notifications from its outgoing events interface.
 */
namespace DCWpaSupplicantLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FCanCreate), ComSourceInterfaces("DCWpaSupplicantLib._IDCWpaCtlMsgEvents\0\0"), ClassInterface(ClassInterfaceType.None), Guid("435BAD2D-B660-4ECC-8B47-1889D5ED1F70")]
    [ComImport]
    public class DCWpaCtlMsgClass : IDCWpaCtlMsg, DCWpaCtlMsg, _IDCWpaCtlMsgEvents_Event
    {
        /// <summary>
        /// Returns the uint reported by the COM method; a null path is sent as a null BSTR.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern uint EnableTrace([In, MarshalAs(UnmanagedType.BStr)] string traceFilepath);

        public virtual extern event _IDCWpaCtlMsgEvents_WpaCtlEventEventHandler WpaCtlEvent;

        public virtual extern event _IDCWpaCtlMsgEvents_WpaTraceEventEventHandler WpaTraceEvent;
    }
}
