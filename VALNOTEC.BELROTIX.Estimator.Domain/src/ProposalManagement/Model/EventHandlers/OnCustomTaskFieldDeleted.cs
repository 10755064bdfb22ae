/*
 * Closes the gap left by a deleted custom task field definition. Every definition of its proposal
 * is reloaded, and ReorderPositionsOnDeleted decides which positions change given the deleted one.
 * Each definition it returns is marked as reordered, handed to the repository and included in the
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
    public sealed class OnCustomTaskFieldDeleted : IDomainEventHandler<CustomTaskFieldDefinitionDeleted>
    {
        private readonly IServiceProvider provider;

        public OnCustomTaskFieldDeleted(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        public async Task<DomainEventResponse> HandleAsync(CustomTaskFieldDefinitionDeleted @event, IDomainContext context)
        {
            var repository = provider.GetService<ITaskCustomFieldDefinitionRepository>();

            var definitions = await repository.FindAllAsync(@event.Definition.Proposal);

            var reOrderedDefinitions = new ReorderPositionService<TaskCustomFieldDefinition>()
                                            .ReorderPositionsOnDeleted(definitions, @event.Definition);

            foreach (var definition in reOrderedDefinitions)
            {
                definition.OnReOrdered();
                repository.Update(definition);
            }

            // The response carries the definitions the service returned, which is the same set
            // that was updated.
            return new DomainEventResponse(reOrderedDefinitions);
        }
    }
}
