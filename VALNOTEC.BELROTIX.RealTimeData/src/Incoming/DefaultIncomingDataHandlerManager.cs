using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    /// <summary>
    /// Handler catalogue discovered at construction from the entry assembly. The list is not
    /// synchronized, so it is only safe to add to before concurrent use.
    /// </summary>
    public class DefaultIncomingDataHandlerManager : IIncomingDataHandlerManager
    {
        List<IncomingDataHandlerInfo> items;

        public DefaultIncomingDataHandlerManager()
        {
            this.items = new List<IncomingDataHandlerInfo>();
            LoadHandlers();
        }

        private void LoadHandlers()
        {
            LoadFrom(Assembly.GetEntryAssembly());
        }

        public IncomingDataHandlerInfo GetHandlerInfo(string handler)
        {
            // Case-insensitive match on the type's short name. If two types share a name, the
            // first one loaded wins.
            return this.items.FirstOrDefault(i => i.Name.Equals(handler, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<IncomingDataHandlerInfo> GetOnDisconnectHandlers()
        {
            return this.items.Where(i => i.InvokeOnDisconnect);
        }

        public void LoadFrom(Assembly source)
        {
            // Only types that implement IIncomingDataHandler directly or through inheritance and
            // are not abstract are included.
            var all = source.GetTypes().Where(t => t.GetTypeInfo().GetInterfaces().Contains(typeof(IIncomingDataHandler)) && !t.GetTypeInfo().IsAbstract);
            foreach (var type in all)
            {
                var invokeOnDisconnect = type.GetTypeInfo().GetCustomAttribute<OnDisconnectHandlerAttribute>() != null;
                var handler = new IncomingDataHandlerInfo(type.Name, type) { InvokeOnDisconnect = invokeOnDisconnect };
                AddHandler(handler);
            }
        }

        public void AddHandler(IncomingDataHandlerInfo handler)
        {
            // Contains uses IncomingDataHandlerInfo equality to avoid duplicates.
            if (!this.items.Contains(handler))
            {
                this.items.Add(handler);
            }
        }
    }
}
