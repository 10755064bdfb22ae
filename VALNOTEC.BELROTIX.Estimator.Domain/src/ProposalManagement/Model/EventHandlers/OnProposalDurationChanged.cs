/*
 * Propagates a change of a proposal's duration to its tasks. Every task of the proposal is loaded
 * and told about the change through OnConstraintChanged with the proposal and the event's
 * adjustment. The whole batch is then persisted together, and the tasks are returned in the
 * response.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnProposalDurationChanged : IDomainEventHandler<ProposalDurationChanged>
    {
        private readonly IServiceProvider provider;

        public OnProposalDurationChanged(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        public async Task<DomainEventResponse> HandleAsync(ProposalDurationChanged @event, IDomainContext context)
        {
            var tasks = await provider.GetService<ITaskRepository>()
                                      .FindAllAsync(@event.Proposal.Id);

            foreach (var task in tasks)
            {
                // All tasks are adjusted in memory first and saved afterwards in one call, so
                // persistence receives the full set of changes at once.
                task.OnConstraintChanged(@event.Proposal, @event.Adjustment);
            }

            // Persist Changes
            await provider.GetService<ITaskConstraintChangePersistenceService>()
                          .PersistAsync(tasks.ToArray());

            return new DomainEventResponse(tasks);
        }
    }
}
