/*
 * Holds payload processors, loads them from an assembly, and returns them in the order Subscribe
 * applies them.
 */
using System.Collections.Generic;
using System.Reflection;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services
{
    public interface ISubscriptionPayloadProcessorManager
    {
        void Add(ISubscriptionPayloadProcessor item);
        IEnumerable<ISubscriptionPayloadProcessor> GetProcessors();
        void LoadFrom(Assembly source);
    }
}
