using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    /// <summary>
    /// An event handler for the ProposalCreated event.
    /// </summary>
    public sealed class OnProposalCreated : IDomainEventHandler<ProposalCreated>
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnProposalCreated"/> type.
        /// </summary>
        /// <param name="provider">The application service provider</param>
        public OnProposalCreated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Executes the actions related to the ProposalCreated event.
        /// </summary>
        /// <param name="event">The event received as true notification</param>
        /// <param name="context">The context on which the event was performed</param>
        public Task<DomainEventResponse> HandleAsync(ProposalCreated @event, IDomainContext context)
        {
            // Proposals built from a template are skipped here, so this handler never creates a
            // second workflow for them.
            if (!@event.FromTemplate)
            {
                var repository = provider.GetService<IWorkflowRepository>();
                // The user who created the proposal becomes the only admin of its workflow.
                var admin = new WorkflowAdmin(context.UserId);
                // Every new workflow starts unlinked, so no step assignments exist until the link
                // type changes.
                var workflow = Workflow.Factory.Create(EntityId.NextId(), @event.Proposal.Id, WorkflowLinkType.Disabled, new[] { admin });

                repository.Create(workflow);
            }

            return Task.FromResult(DomainEventResponse.Empty);
        }
    }
}
