/*
 * Recalculates custom task field definition positions after several definitions of one proposal
 * were deleted at once. The event supplies only the proposal, so the remaining definitions are
 * loaded and ReorderPositionsOnMultipleDeleted works from that list alone. Each definition it
 * returns is marked with OnReOrdered, passed to the repository's Update and included in the
 * response.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnMultipleCustomTaskFieldDeleted : IDomainEventHandler<MultipleCustomTaskFieldDeleted>
    {
        private readonly IServiceProvider provider;

        public OnMultipleCustomTaskFieldDeleted(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        public async Task<DomainEventResponse> HandleAsync(MultipleCustomTaskFieldDeleted @event, IDomainContext context)
        {
            var repository = provider.GetService<ITaskCustomFieldDefinitionRepository>();

            var definitions = await repository.FindAllAsync(@event.Proposal);

            var reOrderedDefinitions = new ReorderPositionService<TaskCustomFieldDefinition>()
                                            .ReorderPositionsOnMultipleDeleted(definitions);

            foreach (var definition in reOrderedDefinitions)
            {
                // Each definition is marked before Update so the stored state reflects the
                // reordering.
                definition.OnReOrdered();
                repository.Update(definition);
            }

            return new DomainEventResponse(reOrderedDefinitions);
        }
    }
}
