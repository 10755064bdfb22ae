/*
 * Reacts to a custom task field definition changing position by reloading every definition of the
 * same proposal and letting ReorderPositionService work out which positions shift from the
 * definition's previous position. It then marks each definition the service hands back, updates it
 * and returns it in the response.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnCustomTaskFieldDefinitionPositionUpdated : IDomainEventHandler<CustomTaskFieldDefinitionPositionUpdated>
    {
        private readonly IServiceProvider provider;

        public OnCustomTaskFieldDefinitionPositionUpdated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        public async Task<DomainEventResponse> HandleAsync(CustomTaskFieldDefinitionPositionUpdated @event, IDomainContext context)
        {
            var repository = provider.GetService<ITaskCustomFieldDefinitionRepository>();

            // All definitions of the proposal are loaded so the service can see every neighbour
            // whose position may move, not only the one that changed.
            var definitions = await repository.FindAllAsync(@event.Definition.Proposal);

            var reOrderedDefinitions = new ReorderPositionService<TaskCustomFieldDefinition>()
                                            .ReorderPositionsOnChanged(definitions, @event.Definition, @event.PreviousPosition);

            foreach (var definition in reOrderedDefinitions)
            {
                // OnReOrdered runs before Update so the repository receives each definition in its
                // reordered state.
                definition.OnReOrdered();
                repository.Update(definition);
            }

            return new DomainEventResponse(reOrderedDefinitions);
        }
    }
}
