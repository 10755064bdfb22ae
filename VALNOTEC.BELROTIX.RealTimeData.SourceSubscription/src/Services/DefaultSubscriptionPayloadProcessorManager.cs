/*
 * Keeps the payload processors that Subscribe applies. The list is filled on construction by
 * scanning the entry assembly, and later by LoadFrom or Add for other sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services
{
    public class DefaultSubscriptionPayloadProcessorManager : ISubscriptionPayloadProcessorManager
    {
        private List<ISubscriptionPayloadProcessor> processors;
        private IServiceProvider provider;

        public DefaultSubscriptionPayloadProcessorManager(IServiceProvider provider)
        {
            this.processors = new List<ISubscriptionPayloadProcessor>();
            this.provider = provider;
            LoadFrom(Assembly.GetEntryAssembly());
        }

        public void Add(ISubscriptionPayloadProcessor item)
        {
            // Names act as keys: a processor whose name matches one already held is dropped, so
            // the first one added wins.
            if (processors.Any(p => StringUtils.IsMatch(p.Name, item.Name)))
                return;
            processors.Add(item);
        }

        public IEnumerable<ISubscriptionPayloadProcessor> GetProcessors()
            => processors.OrderByDescending(p => p.Priority);

        public void LoadFrom(Assembly source)
        {
            var types = source.GetTypes()
                .Where(t => t.GetTypeInfo().GetInterfaces().Contains(typeof(ISubscriptionPayloadProcessor)) && !t.GetTypeInfo().IsAbstract);

            foreach (var item in types)
            {
                // Each processor type needs a public constructor that takes the service provider;
                // otherwise Activator throws MissingMethodException.
                var processor = Activator.CreateInstance(item, provider) as ISubscriptionPayloadProcessor;
                if (processor != null)
                    Add(processor);
            }
        }
    }
}
