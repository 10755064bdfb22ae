/*
 * Records a collaboration event when a workflow is disabled, for the proposal that workflow
 * belongs to. The proposal is loaded by the workflow's proposal reference, and an event with no
 * matching proposal is marked to be skipped. Otherwise the data holds the proposal's name and
 * version, and a collaboration-side WorkflowDisabled event is built.
 */
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using WorkflowDisabled = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents.WorkflowDisabled;
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnWorkflowDisabled : ProposalDomainEventHandlerBase<WorkflowDisabled, WorkflowDisabledData>, IDomainEventHandler<WorkflowDisabled>
    {
        /// <summary>
        /// Resolved once in the constructor and reused for every event this instance handles.
        /// </summary>
        private IProposalRepository proposalRepository;

        public OnWorkflowDisabled(IServiceProvider provider) : base(provider)
        {
            this.proposalRepository = provider.GetService<IProposalRepository>();
        }

        /// <summary>
        /// Returns true when the repository found no proposal for the workflow. GetData reads
        /// source.Name, so it needs a proposal that was found.
        /// </summary>
        protected override bool Skip(WorkflowDisabled @event, Proposal proposal)
        {
            return proposal == null;
        }

        protected override async Task<Proposal> GetSourceAsync(WorkflowDisabled @event)
        {
            // The lookup key is the proposal reference held on the disabled workflow.
            return await proposalRepository.FindByAsync(@event.Workflow.Proposal);
        }

        protected override Task<WorkflowDisabledData> GetData(Proposal source, WorkflowDisabled @event)
        {
            return Task.FromResult(new WorkflowDisabledData() { 
                Proposal = new ProposalNameData() {
                    Name = source.Name.Name,
                    Version = source.Name.Version
                }
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Fully qualified because the WorkflowDisabled alias above names the workflow event
            // being handled, not this collaboration event.
            return new Domain.Collaboration.Model.DomainEvents.WorkflowDisabled(args.Source, args.User.Name, args.EventInfo);
        }
    }
}
