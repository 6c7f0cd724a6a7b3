// Stand-in for the Function Discovery COM object (CLSID_FunctionDiscovery) and its instance collection queries.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Interop.FctnDiscLib
{
    public class FunctionDiscoveryClass
    {
        public IFunctionInstanceCollectionQuery CreateInstanceCollectionQuery(string pszCategory, string pszSubCategory,
            int fIncludeAllSubCategories, IFunctionDiscoveryNotification pIFunctionDiscoveryNotification, ref ulong pfdqcQueryContext)
        {
            return new InstanceCollectionQuery(pszCategory, pIFunctionDiscoveryNotification, pfdqcQueryContext);
        }
    }

    internal class InstanceCollectionQuery : IFunctionInstanceCollectionQuery
    {
        private const uint FD_EVENTID_SEARCHCOMPLETE = 1000;
        private const int E_PENDING = unchecked((int)0x8000000A);

        internal readonly string category;
        private readonly IFunctionDiscoveryNotification notify;
        private readonly ulong context;
        private readonly Dictionary<string, string> constraints = new Dictionary<string, string>();
        private Task callbacks = Task.FromResult(0);

        public InstanceCollectionQuery(string category, IFunctionDiscoveryNotification notify, ulong context)
        {
            this.category = category;
            this.notify = notify;
            this.context = context;
        }

        public void AddQueryConstraint(string name, string value)
        {
            constraints[name] = value;
        }

        /// <summary>
        /// Without a callback the instances come back at once; with one the query stays registered for changes,
        /// reports what the network holds through OnUpdate then search-complete (unless NotifyOnly), and
        /// Execute fails with E_PENDING as the interop makes of that HRESULT.
        /// </summary>
        public void Execute(out FunctionInstanceCollection collection)
        {
            collection = null;
            if (notify == null)
            {
                collection = new InstanceCollection(SimulatedNetwork.Find(category));
                return;
            }
            SimulatedNetwork.Listen(this);
            string notifyOnly;
            if (!constraints.TryGetValue("NotifyOnly", out notifyOnly) || notifyOnly != "TRUE")
            {
                List<FunctionInstance> found = SimulatedNetwork.Find(category);
                Post(() =>
                {
                    foreach (FunctionInstance f in found)
                        notify.OnUpdate(tagQueryUpdateAction.QUA_ADD, context, f);
                    notify.OnEvent(FD_EVENTID_SEARCHCOMPLETE, context, category);
                });
            }
            throw new COMException("The query is pending.", E_PENDING);
        }

        internal void Update(tagQueryUpdateAction action, FunctionInstance f)
        {
            Post(() => notify.OnUpdate(action, context, f));
        }

        // Callbacks of one query run in order on a pool thread, as FD calls back from its own threads.
        private void Post(Action a)
        {
            lock (constraints)
            {
                callbacks = callbacks.ContinueWith(t => a());
            }
        }
    }

    internal class InstanceCollection : FunctionInstanceCollection
    {
        private readonly List<FunctionInstance> items;

        public InstanceCollection(List<FunctionInstance> items)
        {
            this.items = items;
        }

        public uint GetCount()
        {
            return (uint)items.Count;
        }

        public IFunctionInstance Item(uint dwIndex)
        {
            return items[(int)dwIndex];
        }
    }
}
