using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher
{
    public static class DispatcherHelpers
    {
        /// <summary>
        /// Dispatch all events for the given event recorders
        /// </summary>
        /// <param name="dispatcher">Event dispatcher</param>
        /// <param name="recorders">Collection of event recorders</param>
        /// <returns></returns>
        public static async Task DispatchEventRecordersAsync(
            this IDomainDispatcher dispatcher,
            System.IServiceProvider provider,
            params IDomainEventRecorder[] recorders)
        {
            foreach (var recorder in recorders)
            {
                foreach (var @event in recorder.GetEvents())
                {
                    await dispatcher.DispatchAsync(@event, provider);
                }
            }
        }
    }
}
