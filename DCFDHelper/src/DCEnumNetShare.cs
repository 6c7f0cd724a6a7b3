/*
 * Lists the disk shares of remote servers through NetShareEnum and caches them per server name,
 * ignoring case. GetSharedFolders answers from the cache, or on a miss enumerates at once on the
 * caller's thread. Every server it is asked about is remembered, so StartEnumeratingSharedFolders
 * can later refresh them all on a pool thread. Both paths end in EnumerateShares, which overwrites
 * the cache entry and raises the found event. One lock guards both the cache and the server set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace DCFDHelper
{
    /// <summary>
    /// The SMB shared folders of servers (disk shares, not the administrative $ ones), cached per server.
    /// Enumerations report EVENT_SMB_SHARES_FOUND with the server name, or EVENT_SMB_ERROR.
    /// </summary>
    public class DCEnumNetShare
    {
        private const int NERR_Success = 0;
        /// <summary>
        /// Passed as prefmaxlen so NetShareEnum sizes the buffer itself for all entries; that is
        /// why one call is made and the resume handle is never looped on.
        /// </summary>
        private const int MAX_PREFERRED_LENGTH = -1;
        private const uint STYPE_DISKTREE = 0;
        /// <summary>
        /// High bit of shi1_type; any share carrying it is skipped in EnumerateShares.
        /// </summary>
        private const uint STYPE_SPECIAL = 0x80000000;

        private DCFDEventHandler DCFDEvent;
        private Dictionary<string, List<string>> shares = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private HashSet<string> servers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private object sharesLock = new object(); //used for shares and servers

        public event DCFDEventHandler fdEventHandler
        {
            add { DCFDEvent += value; }
            remove { DCFDEvent -= value; }
        }

        public List<string> GetSharedFolders(string serverName)
        {
            List<string> l;
            lock (sharesLock)
            {
                // The server is recorded even on a cache hit, so a later
                // StartEnumeratingSharedFolders refreshes it; the HashSet ignores repeats.
                servers.Add(serverName);
                // A copy is handed out so callers can't change the cached list that other threads
                // also read.
                if (shares.TryGetValue(serverName, out l))
                    return new List<string>(l);
            }
            // On an error the returned list is empty and nothing is cached, so the next call tries
            // again.
            return new List<string>(EnumerateShares(serverName));
        }

        public void ClearAllShares()
        {
            lock (sharesLock)
            {
                // Only the cached lists go; the server set stays, so StartEnumeratingSharedFolders
                // still refreshes every server asked for before.
                shares.Clear();
            }
        }

        /// <summary>
        /// Enumerates again, on a pool thread, every server asked for so far.
        /// </summary>
        public void StartEnumeratingSharedFolders()
        {
            List<string> l;
            lock (sharesLock)
            {
                // The set is copied under the lock so the pool thread walks a snapshot while
                // GetSharedFolders keeps adding servers.
                l = new List<string>(servers);
            }
            ThreadPool.QueueUserWorkItem(s =>
            {
                foreach (string server in l)
                    EnumerateShares(server);
            });
        }

        private List<string> EnumerateShares(string serverName)
        {
            List<string> l = new List<string>();
            IntPtr buf;
            int read, total, resume = 0;
            // Level 1 asks for SHARE_INFO_1 records; resume starts at 0 for a first call.
            int err = NetApi32.NetShareEnum(serverName, 1, out buf, MAX_PREFERRED_LENGTH, out read, out total, ref resume);
            if (err != NERR_Success)
            {
                // The cache entry is left untouched here, so an older list for this server
                // survives the error.
                RaiseFDEvent(DCFDEventType.EVENT_SMB_ERROR, String.Format("NetShareEnum error {0} from {1}", err, serverName));
                return l;
            }
            // Records lie back to back in buf: with a 24-byte record on 64-bit, record i = 2
            // starts at offset 48.
            int size = Marshal.SizeOf(typeof(SHARE_INFO_1));
            for (int i = 0; i < read; i++)
            {
                SHARE_INFO_1 si = (SHARE_INFO_1)Marshal.PtrToStructure(new IntPtr(buf.ToInt64() + i * size), typeof(SHARE_INFO_1));
                // Keeps a share only when the special bit is clear and the low byte, the base
                // share type, is the disk type; printer, device and IPC shares fail the second
                // test.
                if ((si.shi1_type & STYPE_SPECIAL) == 0 && (si.shi1_type & 0xFF) == STYPE_DISKTREE)
                    l.Add(si.shi1_netname);
            }
            // PtrToStructure has already copied the strings into managed ones, so the native
            // buffer can be freed before the list is used.
            NetApi32.NetApiBufferFree(buf);
            lock (sharesLock)
            {
                // Replaces any earlier list for the server, even with an empty one.
                shares[serverName] = l;
            }
            // Raised outside the lock, on whatever thread enumerated: the caller's for
            // GetSharedFolders, a pool thread for StartEnumeratingSharedFolders.
            RaiseFDEvent(DCFDEventType.EVENT_SMB_SHARES_FOUND, serverName);
            return l;
        }

        private void RaiseFDEvent(DCFDEventType t, string desc)
        {
            // Copying the delegate first means an unsubscribe on another thread can't null it
            // between the check and the call.
            DCFDEventHandler h = DCFDEvent;
            if (h != null)
            {
                h(this, new DCFDEventArgs(t, desc));
            }
        }
    }

    /// <summary>
    /// Sequential Unicode layout matches the native record, so PtrToStructure turns each string
    /// pointer into a managed string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct SHARE_INFO_1
    {
        public string shi1_netname;
        public uint shi1_type;
        public string shi1_remark;
    }
}
