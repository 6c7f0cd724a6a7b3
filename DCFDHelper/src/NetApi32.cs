/*
 * P/Invoke declarations for the netapi32 share enumeration and for freeing the buffer that
 * enumeration allocates; a buffer from a successful NetShareEnum goes to NetApiBufferFree.
 */
using System;
using System.Runtime.InteropServices;

namespace DCFDHelper
{
    internal static class NetApi32
    {
        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int NetShareEnum(string servername, int level, out IntPtr bufptr, int prefmaxlen,
                                                out int entriesread, out int totalentries, ref int resume_handle);

        [DllImport("netapi32.dll")]
        internal static extern int NetApiBufferFree(IntPtr buffer);
    }
}
