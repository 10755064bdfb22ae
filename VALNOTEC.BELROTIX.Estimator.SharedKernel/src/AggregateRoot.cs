/*
 * Provides an aggregate root that collects domain events in memory until they are cleared. Events
 * can be recorded and cleared either by subclasses or by outside code through
 * IDomainEventRecorder.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel
{
	using System.Collections.Generic;

    using Events;

	public abstract class AggregateRoot<TId> : Entity<TId>, IAggregateRoot, IDomainEventRecorder
	{
		/// <summary>
		/// Holds events in the order they were recorded; duplicates are kept.
		/// </summary>
		private readonly IList<DomainEvent> recordedEvents;

        protected AggregateRoot(TId id)
            : base(id)
        {
			this.recordedEvents = new List<DomainEvent>();
        }

		protected virtual void Record(DomainEvent @event)
		{
			this.recordedEvents.Add(@event);
		}

		/// <summary>
		/// Returns the live list itself, so callers see later records and clears, and changing the
		/// list while enumerating it throws.
		/// </summary>
		public virtual IEnumerable<DomainEvent> GetEvents()
		{
			return this.recordedEvents;
		}

		protected virtual void ClearEvents()
		{
			this.recordedEvents.Clear();
			// Runs after the list is emptied, so the hook always sees no events.
			this.OnClearEvents();
		}

		protected virtual void OnClearEvents()
		{
		}

		/// <summary>
		/// Explicit implementations let outside code record through the interface while the class
		/// members stay protected.
		/// </summary>
		void IDomainEventRecorder.Record(DomainEvent @event)
		{
			this.Record(@event);
		}

		void IDomainEventRecorder.Clear()
		{
			this.ClearEvents();
		}
	}
}
