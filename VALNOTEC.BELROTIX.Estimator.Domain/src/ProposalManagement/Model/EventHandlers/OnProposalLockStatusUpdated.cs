/*
 * Clears lock records when a proposal's lock status changes: if the proposal is now locked, it
 * fetches the locks the lock repository holds for that proposal's id and deletes them one at a
 * time, awaiting each deletion. An unlocked proposal is left alone, and the handler returns an
 * empty response in both cases.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnProposalLockStatusUpdated : IDomainEventHandler<ProposalLockStatusUpdated>
    {
        private readonly IServiceProvider provider;
        public OnProposalLockStatusUpdated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalLockStatusUpdated @event, IDomainContext context)
        {
            if (!@event.Proposal.IsLocked)
                return DomainEventResponse.Empty;

            // The repository is resolved from the provider on each call rather than once in the
            // constructor.
            var repository = provider.GetService<ILockRepository>();
            var locks = await repository.FindByProposalAsync(@event.Proposal.Id);

            foreach (var l in locks)
                await repository.DeleteAsync(l);

            return DomainEventResponse.Empty;
        }
    }
}
