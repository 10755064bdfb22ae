using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common
{
    /// <summary>
    /// Counterpart of DomainEventHandlerBase for batch events. It has the same provider handling
    /// and helpers but no single event wrapper.
    /// </summary>
    public abstract class BatchDomainEventHandlerBase
    {
        // // Fields

        private readonly IServiceProvider provider;

        // // Constructors

        public BatchDomainEventHandlerBase(IServiceProvider provider)
        {
            // Checking here makes a missing provider fail at construction, not later at the first
            // service lookup.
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
