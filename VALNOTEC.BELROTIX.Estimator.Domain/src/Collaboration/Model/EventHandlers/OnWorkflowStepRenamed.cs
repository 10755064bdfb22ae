/*
 * Records a collaboration event when a workflow step is renamed, for the proposal that step
 * belongs to. The proposal is loaded by the step's proposal reference, and an event without a
 * matching proposal is marked to be skipped. Otherwise the data holds the proposal's name and
 * version along with the step's new and previous names, and a collaboration-side
 * WorkflowStepRenamed event is built.
 */
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using WorkflowStepRenamed = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents.WorkflowStepRenamed;
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnWorkflowStepRenamed : ProposalDomainEventHandlerBase<WorkflowStepRenamed, WorkflowStepRenamedData>, 
        IDomainEventHandler<WorkflowStepRenamed>
    {
        /// <summary>
        /// Resolved once in the constructor and used by GetSourceAsync for every event.
        /// </summary>
        private IProposalRepository proposalRepository;

        public OnWorkflowStepRenamed(IServiceProvider provider) 
            : base(provider)
        {
            this.proposalRepository = provider.GetService<IProposalRepository>();
        }

        /// <summary>
        /// Returns true when no proposal was found for the step. GetData reads source.Name, so it
        /// needs one.
        /// </summary>
        protected override bool Skip(WorkflowStepRenamed @event, Proposal proposal)
        {
            return proposal == null;
        }

        protected override async Task<Proposal> GetSourceAsync(WorkflowStepRenamed @event)
        {
            return await proposalRepository.FindByAsync(@event.WorkflowStep.Proposal);
        }

        /// <summary>
        /// Name is the step's current name after the rename and PreviousName is the one it
        /// replaced, both taken from the event. Proposal name and version come from the loaded
        /// proposal.
        /// </summary>
        protected override Task<WorkflowStepRenamedData> GetData(Proposal source, WorkflowStepRenamed @event)
        {
            return Task.FromResult(new WorkflowStepRenamedData()
            {
                Proposal = new ProposalNameData()
                {
                    Name = source.Name.Name,
                    Version = source.Name.Version
                },
                Name = @event.WorkflowStep.Name.Value,
                PreviousName = @event.Previous.Value
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Fully qualified because the WorkflowStepRenamed alias above refers to the workflow
            // event this handler receives.
            return new Domain.Collaboration.Model.DomainEvents.WorkflowStepRenamed(args.Source, args.User.Name, args.EventInfo);
        }
    }
}
