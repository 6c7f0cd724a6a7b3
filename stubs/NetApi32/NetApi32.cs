// Stand-in for netapi32's NetShareEnum (level 1) and NetApiBufferFree: the shares of the NetBIOS servers on the simulated network.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Interop.FctnDiscLib;

namespace DCFDHelper
{
    internal static class NetApi32
    {
        private const int ERROR_BAD_NETPATH = 53;
        private const int ERROR_INVALID_LEVEL = 124;
        private const uint STYPE_SPECIAL = 0x80000000;

        /// <summary>
        /// One buffer like netapi32's: the SHARE_INFO_1 entries, then their names; names ending in $ are special.
        /// </summary>
        internal static int NetShareEnum(string servername, int level, out IntPtr bufptr, int prefmaxlen,
                                         out int entriesread, out int totalentries, ref int resume_handle)
        {
            // This stub ignores prefmaxlen and resume_handle and returns every share in one
            // buffer, unlike netapi32, which honours the size preference and can return
            // ERROR_MORE_DATA with a resume handle for the remaining shares.
            bufptr = IntPtr.Zero;
            entriesread = totalentries = 0;
            if (level != 1)
                return ERROR_INVALID_LEVEL;
            string name = servername.TrimStart('\\');
            FunctionInstance server = SimulatedNetwork.Find("Provider\\Microsoft.Networking.Netbios").Find(f =>
                String.Equals(((f.Get(PKEY.ComputerName) as string) ?? "").TrimStart('\\'), name, StringComparison.OrdinalIgnoreCase));
            if (server == null)
                return ERROR_BAD_NETPATH;
            List<string> shares;
            lock (server.shares)
            {
                shares = new List<string>(server.shares);
            }
            int entry = Marshal.SizeOf(typeof(SHARE_INFO_1));
            int textBytes = 0;
            foreach (string s in shares)
                textBytes += (s.Length + 1) * 2;
            bufptr = Marshal.AllocHGlobal(entry * shares.Count + textBytes);
            IntPtr text = new IntPtr(bufptr.ToInt64() + entry * shares.Count);
            for (int i = 0; i < shares.Count; i++)
            {
                IntPtr e = new IntPtr(bufptr.ToInt64() + entry * i);
                char[] chars = (shares[i] + "\0").ToCharArray();
                Marshal.Copy(chars, 0, text, chars.Length);
                Marshal.WriteIntPtr(e, 0, text);
                Marshal.WriteInt32(e, IntPtr.Size, shares[i].EndsWith("$") ? unchecked((int)STYPE_SPECIAL) : 0);
                Marshal.WriteIntPtr(e, 2 * IntPtr.Size, IntPtr.Zero);
                text = new IntPtr(text.ToInt64() + chars.Length * 2);
            }
            entriesread = totalentries = shares.Count;
            return 0;
        }

        internal static int NetApiBufferFree(IntPtr buffer)
        {
            Marshal.FreeHGlobal(buffer);
            return 0;
        }
    }
}
