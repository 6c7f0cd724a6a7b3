// Stand-in for the called interop surface of functiondiscoveryapi.idl and propsys (Interop.FctnDiscLib).
using System;
using System.Runtime.InteropServices;

namespace Interop.FctnDiscLib
{
    public enum tagQueryUpdateAction
    {
        QUA_ADD,
        QUA_REMOVE,
        QUA_CHANGE,
    }

    public struct _tagpropertykey
    {
        public Guid fmtid;
        public uint pid;
    }

    public struct tagCALPWSTR
    {
        public uint cElems;
        public IntPtr pElems;
    }

    public struct tagCAUB
    {
        public uint cElems;
        public IntPtr pElems;
    }

    /// <summary>
    /// PROPVARIANT: the type tag at offset 0 and the value union at offset 8 (16 bytes on x86, 24 on x64).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tag_inner_PROPVARIANT
    {
        public ushort vt;
        public byte wReserved1;
        public byte wReserved2;
        public uint wReserved3;
        public tag_inner_PROPVARIANT_value value;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct tag_inner_PROPVARIANT_value
    {
        [FieldOffset(0)] public IntPtr pwszVal;
        [FieldOffset(0)] public long hVal;
        [FieldOffset(0)] public short boolVal;
        [FieldOffset(0)] public uint uintVal;
        [FieldOffset(0)] public tagCALPWSTR calpwstr;
        [FieldOffset(0)] public tagCAUB caub;
    }

    /// <summary>
    /// This declares only GetValue, whereas the propsys interface also has GetCount, GetAt,
    /// SetValue and Commit. Like the other interfaces here, it has no ComImport or Guid attribute,
    /// so a real COM object will not cast to it.
    /// </summary>
    public interface PropertyStore
    {
        void GetValue(ref _tagpropertykey key, out tag_inner_PROPVARIANT pv);
    }

    public interface IFunctionInstance
    {
        string GetID();
        string GetProviderInstanceID();
        PropertyStore OpenPropertyStore(uint dwStgAccess);
        void RemoteQueryService(ref Guid guidService, ref Guid riid, out object ppvObject);
    }

    public interface FunctionInstanceCollection
    {
        uint GetCount();
        IFunctionInstance Item(uint dwIndex);
    }

    public interface IFunctionInstanceCollectionQuery
    {
        void AddQueryConstraint(string pszConstraintName, string pszConstraintValue);
        void Execute(out FunctionInstanceCollection ppIFunctionInstanceCollection);
    }

    public interface IFunctionDiscoveryNotification
    {
        void OnUpdate(tagQueryUpdateAction enumQueryUpdateAction, ulong fdqcQueryContext, IFunctionInstance pIFunctionInstance);
        void OnError(int hr, ulong fdqcQueryContext, string pszProvider);
        void OnEvent(uint dwEventID, ulong fdqcQueryContext, string pszProvider);
    }
}
