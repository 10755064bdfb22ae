using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    /// <summary>
    /// An event handler for the ProposalTemplateCreated event.
    /// </summary>
    public sealed class OnProposalTemplateCreated : IDomainEventHandler<ProposalTemplateCreated>
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnProposalTemplateCreated"/> type.
        /// </summary>
        /// <param name="provider">The application service provider</param>
        public OnProposalTemplateCreated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Executes the actions related to the ProposalTemplateCreated event.
        /// </summary>
        /// <param name="event">The event received as true notification</param>
        /// <param name="context">The context on which the event was performed</param>
        public async Task<DomainEventResponse> HandleAsync(ProposalTemplateCreated @event, IDomainContext context)
        {
            // Templates made from a proposal are skipped here, so this handler never creates a
            // second workflow for them.
            if (!@event.FromProposal)
            {
                var repository = provider.GetService<IWorkflowRepository>();
                // A template workflow starts unlinked and with no admins, because no user is tied
                // to it yet.
                var workflow = Workflow.Factory.Create(EntityId.NextId(), @event.Template.Id, WorkflowLinkType.Disabled, Enumerable.Empty<WorkflowAdmin>());

                repository.Create(workflow);
            }
            
            return await Task.FromResult(DomainEventResponse.Empty);
        }
    }
}
