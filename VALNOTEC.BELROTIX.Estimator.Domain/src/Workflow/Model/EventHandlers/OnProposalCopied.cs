/*
 * When a proposal is copied, the handler looks up the proposal's workflow and, unless its link
 * type is Disabled, loads that proposal's step assignments for the same link type. It records one
 * creation event per assignment: the PBS event when the link type is PBS, and the task event
 * otherwise. The recorded events go back in the response, and a Disabled workflow yields the empty
 * response.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    using ProposalManagement.Model.DomainEvents;

    public sealed class OnProposalCopied : IDomainEventHandler<ProposalCopied>
    {
        private readonly IServiceProvider provider;

        public OnProposalCopied(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalCopied @event, IDomainContext context)
        {
            var workflowRepository = provider.GetService<IWorkflowRepository>();
            var workflow = await workflowRepository.FindByProposalAsync(@event.Proposal.Id);

            if (workflow.LinkType != WorkflowLinkType.Disabled)
            {
                var assignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();
                // Passing the workflow's link type limits the lookup to assignments of the kind
                // this workflow currently uses.
                var assignments = await assignmentRepository.FindByProposalAsync(@event.Proposal.Id, workflow.LinkType);
                var recorder = new EventRecorder();

                if (workflow.LinkType == WorkflowLinkType.PBS)
                {
                    foreach (var assignment in assignments)
                    {
                        recorder.Record(new WorkflowPBSStepAssignmentCreated(assignment));
                    }
                }
                else
                {
                    // Any link type that is neither Disabled nor PBS, such as Task, lands in this
                    // branch.
                    foreach (var assignment in assignments)
                    {
                        recorder.Record(new WorkflowTaskStepAssignmentCreated(assignment));
                    }
                }

                // Even when no assignments are found, the response wraps the empty recorder
                // instead of returning DomainEventResponse.Empty.
                return new DomainEventResponse(recorder);
            }

            return DomainEventResponse.Empty;
        }
    }
}
