/*
 * Handler for MultipleUserDeleted that does no work of its own. It completes at once with a
 * response built from the event's recorders.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model.DomainEvents;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model.EventHandlers {
    public class OnMultipleUserDeleted : IDomainEventHandler<MultipleUserDeleted> {
        private readonly IServiceProvider provider;

        public OnMultipleUserDeleted(IServiceProvider provider) {
            if(provider == null) { throw new ArgumentNullException(nameof(provider)); }

            this.provider = provider;
        }

        /// <summary>
        /// Task.FromResult returns an already finished task, so callers never wait on this handler.
        /// </summary>
        public Task<DomainEventResponse> HandleAsync(MultipleUserDeleted @event, IDomainContext context) {
            return Task.FromResult(new DomainEventResponse(@event.GetRecorders()));
        }
    }
}
