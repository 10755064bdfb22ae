/*
 * Re-announces the workflow state of PBS records whose activity feeds were imported. For each PBS
 * among the inner events that supports estimates, it loads the PBS locks and PBS step assignments
 * that already exist. It records one Locked event per lock, then one assignment-created event per
 * assignment, and returns them all in one response. It creates no locks or assignments itself.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    public sealed class OnProposalBreakdownStructureActivityFeedsImported : IDomainEventHandler<ProposalBreakdownStructureActivityFeedsImported>
    {
        private readonly IServiceProvider provider;

        public OnProposalBreakdownStructureActivityFeedsImported(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityFeedsImported @event, IDomainContext context)
        {
            // An event with no inner events skips all repository queries.
            if (@event.InnerEvents.Any())
            {
                // Each inner event is read as a ProposalBreakdownStructureActivityFeedImported,
                // and PBS records whose SupportsEstimates is false are dropped, so three inner
                // events of which one supports estimates give a one-element id array.
                var pbsArray = @event.InnerEvents.Select(p => (p as ProposalBreakdownStructureActivityFeedImported).PBS)
                                        .Where(p => p.SupportsEstimates)
                                        .Select(p => p.Id).ToArray();

                var locks = await provider.GetService<ILockRepository>().FindByRootAsync(LockAggregateType.PBS, pbsArray);

                var recorder = new EventRecorder();

                foreach (var item in locks)
                {
                    recorder.Record(new ProposalBreakdownStructureLocked(item.Root.Source, item));
                }

                var stepAssignmentRecords = await provider.GetService<IWorkflowStepAssignmentRepository>().FindBySourcesAsync(pbsArray, WorkflowLinkType.PBS);
                foreach (var item in stepAssignmentRecords)
                {
                    recorder.Record(new WorkflowPBSStepAssignmentCreated(item));
                }

                // If every PBS was filtered out, both queries still run with an empty array, and
                // the result is a response with an empty recorder rather than
                // DomainEventResponse.Empty.
                return new DomainEventResponse(recorder);
            }

            return DomainEventResponse.Empty;
        }
    }
}
