/*
 * Copies the events of one or more recorders into a list owned by the response, so clearing the
 * response leaves the recorders unchanged and events recorded later are not seen.
 */
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Events
{
    public sealed class DomainEventResponse
    {
        public static readonly DomainEventResponse Empty = new DomainEventResponse();

        private IList<DomainEvent> events;

        public DomainEventResponse(IDomainEventRecorder recorder) : this()
        {
            foreach (var evt in recorder.GetEvents())
                events.Add(evt);
        }

        public DomainEventResponse(IEnumerable<IDomainEventRecorder> recorders) : this()
        {
            foreach (var recorder in recorders)
                foreach (var evt in recorder.GetEvents())
                    events.Add(evt);
        }

        /// <summary>
        /// The cast selects the IEnumerable overload; without it this constructor would bind to
        /// itself.
        /// </summary>
        public DomainEventResponse(params IDomainEventRecorder[] recorders) : this((IEnumerable<IDomainEventRecorder>)recorders) { }

        /// <summary>
        /// Every public constructor chains here first so the list exists before events are added.
        /// </summary>
        private DomainEventResponse()
        {
            events = new List<DomainEvent>();
        }

        /// <summary>
        /// Indicates if the response has any event
        /// </summary>
        public bool HasEvents => events.Any();

        /// <summary>
        /// Get all events recorded
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DomainEvent> GetEvents() => events;

        /// <summary>
        /// Clear all recored events
        /// </summary>
        public void Clear() => events.Clear();
    }
}
