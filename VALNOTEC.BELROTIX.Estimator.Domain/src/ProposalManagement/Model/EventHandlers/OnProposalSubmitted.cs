/*
 * Reacts to a proposal submission exactly as the lock status handler does: if the submitted
 * proposal is locked, every lock the lock repository finds for its id is deleted, each deletion
 * awaited in turn. An unlocked proposal causes no repository calls, and the handler returns an
 * empty response either way.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnProposalSubmitted : IDomainEventHandler<ProposalSubmitted>
    {
        private readonly IServiceProvider provider;
        public OnProposalSubmitted(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalSubmitted @event, IDomainContext context)
        {
            if (!@event.Proposal.IsLocked)
                return DomainEventResponse.Empty;

            var repository = provider.GetService<ILockRepository>();
            var locks = await repository.FindByProposalAsync(@event.Proposal.Id);

            foreach (var l in locks)
                await repository.DeleteAsync(l);

            return DomainEventResponse.Empty;
        }
    }
}
