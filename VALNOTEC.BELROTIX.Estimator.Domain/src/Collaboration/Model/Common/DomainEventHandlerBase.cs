using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common
{
    /// <summary>
    /// Shared base for handlers of single domain events. It holds the service provider used to
    /// resolve repositories and has helpers that package follow-up events into a response.
    /// </summary>
    public abstract class DomainEventHandlerBase
    {
        // // Fields

        private readonly IServiceProvider provider;

        // // Constructors

        public DomainEventHandlerBase(IServiceProvider provider)
        {
            // Checking here makes a missing provider fail at construction, not later at the first
            // service lookup inside a handler.
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            this.provider = provider;
        }

        // // Properties

        protected IServiceProvider Provider
        {
            get
            {
                return provider;
            }
        }

        // // Methods

        /// <summary>
        /// Wraps <see cref="DomainEvent"/> with an <see cref="EventRecorder"/>.
        /// </summary>
        /// <param name="event">The <see cref="DomainEvent"/>.</param>
        /// <returns>The <see cref="EventRecorder"/>.</returns>
        protected EventRecorder WrapEvent(DomainEvent @event)
        {
            var recorder = new EventRecorder();

            // Each call builds a fresh recorder holding just this event, so the response never
            // shares recorders between calls.
            recorder.Record(@event);

            return recorder;
        }

        /// <summary>
        /// Wraps a collection of <see cref="DomainEvent"/> with an <see cref="EventRecorder"/>.
        /// </summary>
        /// <param name="events">The collection of <see cref="DomainEvent"/>.</param>
        /// <returns>The <see cref="EventRecorder"/>.</returns>
        protected EventRecorder WrapEvents(IEnumerable<DomainEvent> events)
        {
            var recorder = new EventRecorder();

            // Events are recorded in the order the sequence yields them. An empty sequence gives
            // an empty recorder.
            foreach (var item in events)
            {
                recorder.Record(item);
            }

            return recorder;
        }

        /// <summary>
        /// Gets the response event recorders will record events.
        /// </summary>
        /// <param name="recorders">The response recorders.</param>
        /// <returns>The response events.</returns>
        protected DomainEventResponse GetResponse(params IDomainEventRecorder[] recorders)
        {
            // The recorders are passed through in the order given, so callers decide which
            // recorded events come first.
            return new DomainEventResponse(recorders);
        }

        protected UserInfo GetUserInfo(UserManagement.Model.User user)
        {
            // A missing user is rejected here because every recorded event info needs the acting
            // user.
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return new UserInfo(user.Id, user.Name);
        }
    }
}
