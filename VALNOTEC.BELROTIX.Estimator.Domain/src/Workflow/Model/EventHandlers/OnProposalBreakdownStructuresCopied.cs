/*
 * When PBS records are copied into a proposal whose workflow is linked by PBS, this handler looks
 * up the step assignments that already exist for the new copies. It records an assignment-created
 * event for each one, so the copies' assignments are announced. It creates no assignments itself.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    public sealed class OnProposalBreakdownStructuresCopied : IDomainEventHandler<ProposalBreakdownStructuresCopied>
    {
        private readonly IServiceProvider provider;

        public OnProposalBreakdownStructuresCopied(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructuresCopied @event, IDomainContext context)
        {
            var workflow = await provider.GetService<IWorkflowRepository>().FindByProposalAsync(@event.Proposal);

            if (workflow.LinkType == WorkflowLinkType.PBS)
            {
                // Only copy results of type PBS are reported; other result types are left out.
                var changedPBSes = @event.CopiedResults
                                        .Where(c => c.ResultType == CopyResultType.PBS)
                                        .ToList();

                if (changedPBSes.Any())
                {
                    // The NewId of each PBS copy result is wrapped as an EntityId, so the lookup
                    // uses the copies' ids, not the originals'. Two copied PBS records give two
                    // ids and one event per assignment found.
                    var stepAssignmentRecords = await provider.GetService<IWorkflowStepAssignmentRepository>().FindBySourcesAsync(changedPBSes.Select(e => new EntityId(e.NewId)), WorkflowLinkType.PBS);

                    var recorder = new EventRecorder();

                    foreach (var item in stepAssignmentRecords)
                    {
                        recorder.Record(new WorkflowPBSStepAssignmentCreated(item));
                    }

                    return new DomainEventResponse(recorder);
                }
            }

            // Reached when the workflow is not linked by PBS or when no copy result is of type
            // PBS.
            return DomainEventResponse.Empty;
        }
    }
}
