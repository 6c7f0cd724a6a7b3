// Stand-in for the network the Function Discovery providers see: the function instances placed on it and their property stores.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Interop.FctnDiscLib
{
    /// <summary>
    /// The function instances present, by provider category; running queries with a callback hear of each
    /// instance added, changed or removed in their category.
    /// </summary>
    public static class SimulatedNetwork
    {
        private static readonly object gate = new object();
        private static readonly List<FunctionInstance> instances = new List<FunctionInstance>();
        private static readonly List<InstanceCollectionQuery> listeners = new List<InstanceCollectionQuery>();

        public static void Add(FunctionInstance f)
        {
            lock (gate)
            {
                instances.Add(f);
                Notify(tagQueryUpdateAction.QUA_ADD, f);
            }
        }

        public static void Change(FunctionInstance f)
        {
            lock (gate)
            {
                Notify(tagQueryUpdateAction.QUA_CHANGE, f);
            }
        }

        public static void Remove(FunctionInstance f)
        {
            lock (gate)
            {
                if (instances.Remove(f))
                    Notify(tagQueryUpdateAction.QUA_REMOVE, f);
            }
        }

        /// <summary>Empties the network and forgets the running queries.</summary>
        public static void Reset()
        {
            lock (gate)
            {
                instances.Clear();
                listeners.Clear();
            }
        }

        public static List<FunctionInstance> Find(string category)
        {
            lock (gate)
            {
                return instances.FindAll(f => f.category == category);
            }
        }

        internal static void Listen(InstanceCollectionQuery q)
        {
            lock (gate)
            {
                if (!listeners.Contains(q))
                    listeners.Add(q);
            }
        }

        private static void Notify(tagQueryUpdateAction action, FunctionInstance f)
        {
            foreach (InstanceCollectionQuery q in listeners)
            {
                if (q.category == f.category)
                    q.Update(action, f);
            }
        }
    }

    /// <summary>
    /// One function instance with its properties; a WCN instance also carries the enrollee reached through it,
    /// and a NetBIOS server the names of its SMB shares.
    /// </summary>
    public class FunctionInstance : IFunctionInstance, PropertyStore
    {
        private static readonly Guid SID_WcnProvider = new Guid("C100BECA-D33A-4A4B-BF23-BBEF4663D017");
        private static readonly Guid IID_IWCNDevice = new Guid("C100BE9C-D33A-4A4B-BF23-BBEF4663D017");
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        public readonly string category;
        private readonly string providerInstanceId;
        private readonly Dictionary<_tagpropertykey, object> properties = new Dictionary<_tagpropertykey, object>();
        public DCWcnHelper.IWCNDevice wcnDevice;
        public readonly List<string> shares = new List<string>();

        public FunctionInstance(string category, string providerInstanceId)
        {
            this.category = category;
            this.providerInstanceId = providerInstanceId;
        }

        /// <summary>Sets a property: string, string[], byte[], bool or uint.</summary>
        public FunctionInstance Set(_tagpropertykey key, object value)
        {
            lock (properties)
            {
                properties[key] = value;
            }
            return this;
        }

        public object Get(_tagpropertykey key)
        {
            object value;
            lock (properties)
            {
                properties.TryGetValue(key, out value);
            }
            return value;
        }

        public string GetID()
        {
            return category + "/" + providerInstanceId;
        }

        public string GetProviderInstanceID()
        {
            return providerInstanceId;
        }

        /// <summary>
        /// This stub ignores dwStgAccess and returns the instance itself as its store, unlike
        /// Function Discovery, which opens the store with the requested STGM read or read-write
        /// access.
        /// </summary>
        public PropertyStore OpenPropertyStore(uint dwStgAccess)
        {
            return this;
        }

        public void RemoteQueryService(ref Guid guidService, ref Guid riid, out object ppvObject)
        {
            if (wcnDevice == null || guidService != SID_WcnProvider || riid != IID_IWCNDevice)
                throw new COMException("No such service.", E_NOINTERFACE);
            ppvObject = wcnDevice;
        }

        /// <summary>
        /// Fills the PROPVARIANT as the property system does, strings and vectors in CoTaskMem
        /// (VT_EMPTY for a property the instance lacks).
        /// </summary>
        public void GetValue(ref _tagpropertykey key, out tag_inner_PROPVARIANT pv)
        {
            pv = new tag_inner_PROPVARIANT();
            object o = Get(key);
            if (o is string)
            {
                pv.vt = 31; // VT_LPWSTR
                pv.value.pwszVal = Marshal.StringToCoTaskMemUni((string)o);
            }
            else if (o is string[])
            {
                string[] a = (string[])o;
                pv.vt = 0x1000 | 31; // VT_VECTOR | VT_LPWSTR
                pv.value.calpwstr.cElems = (uint)a.Length;
                pv.value.calpwstr.pElems = Marshal.AllocCoTaskMem(a.Length * IntPtr.Size);
                for (int i = 0; i < a.Length; i++)
                    Marshal.WriteIntPtr(pv.value.calpwstr.pElems, i * IntPtr.Size, Marshal.StringToCoTaskMemUni(a[i]));
            }
            else if (o is byte[])
            {
                byte[] b = (byte[])o;
                pv.vt = 0x1000 | 17; // VT_VECTOR | VT_UI1
                pv.value.caub.cElems = (uint)b.Length;
                pv.value.caub.pElems = Marshal.AllocCoTaskMem(b.Length);
                Marshal.Copy(b, 0, pv.value.caub.pElems, b.Length);
            }
            else if (o is bool)
            {
                pv.vt = 11; // VT_BOOL
                pv.value.boolVal = (short)((bool)o ? -1 : 0);
            }
            else if (o is uint)
            {
                pv.vt = 0x17; // VT_UINT
                pv.value.uintVal = (uint)o;
            }
        }
    }

    /// <summary>Property keys of the Windows SDK (functiondiscoverykeys, devpkey, propkey) that DCFDHelper reads.</summary>
    public static class PKEY
    {
        private static readonly Guid PNPX = new Guid(0x656A3BB3, 0xECC0, 0x43FD, 0x84, 0x77, 0x4A, 0xE0, 0x40, 0x4A, 0x96, 0xCD);
        private static readonly Guid WNET = new Guid(0xDEBDA43A, 0x37B3, 0x4383, 0x91, 0xE7, 0x44, 0x98, 0xDA, 0x29, 0x95, 0xAB);
        private static readonly Guid Device = new Guid(0x78C34FC8, 0x104A, 0x4ACA, 0x9E, 0xA4, 0x52, 0x4D, 0x52, 0x99, 0x6E, 0x57);

        public static readonly _tagpropertykey PNPX_GlobalIdentity = Key(PNPX, 0x1000);
        public static readonly _tagpropertykey PNPX_FriendlyName = Key(PNPX, 0x3000);
        public static readonly _tagpropertykey PNPX_DeviceCategory = Key(PNPX, 0x3004);
        public static readonly _tagpropertykey PNPX_PhysicalAddress = Key(PNPX, 0x3006);
        public static readonly _tagpropertykey PNPX_IpAddress = Key(PNPX, 0x3009);
        public static readonly _tagpropertykey Device_InstanceId = Key(Device, 256);
        public static readonly _tagpropertykey ItemNameDisplay = Key(new Guid(0xB725F130, 0x47EF, 0x101A, 0xA5, 0xF1, 0x02, 0x60, 0x8C, 0x9E, 0xEB, 0xAC), 10);
        public static readonly _tagpropertykey WiFiDirect_IsConnected = Key(new Guid(0x1506935D, 0xE3E7, 0x450F, 0x86, 0x37, 0x82, 0x23, 0x3E, 0xBE, 0x5F, 0x6E), 5);
        public static readonly _tagpropertykey WNET_DisplayType = Key(WNET, 3);
        public static readonly _tagpropertykey WNET_RemoteName = Key(WNET, 6);
        public static readonly _tagpropertykey ComputerName = Key(new Guid(0x28636AA6, 0x953D, 0x11D2, 0xB5, 0xD6, 0x00, 0xC0, 0x4F, 0xD9, 0x18, 0xD0), 5);

        private static _tagpropertykey Key(Guid fmtid, uint pid)
        {
            return new _tagpropertykey { fmtid = fmtid, pid = pid };
        }
    }
}
