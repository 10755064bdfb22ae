/*
 * Reacts to a new activity feed on a proposal breakdown structure by looking up that structure's
 * lock and, if the structure supports estimates, its workflow step assignment. Whichever of these
 * exists is recorded again as an event. Both lookups use services resolved from the injected
 * provider, and all events go into one recorder that is returned in the response.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    public sealed class OnProposalBreakdownStructureActivityFeedCreated : IDomainEventHandler<ProposalBreakdownStructureActivityFeedCreated>
    {
        private readonly IServiceProvider provider;

        public OnProposalBreakdownStructureActivityFeedCreated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureActivityFeedCreated @event, IDomainContext context)
        {
            EntityLock @lock = await provider.GetService<ILockRepository>().FindByRootAsync(@event.PBS.Id, VALNOTEC.BELROTIX.Estimator.Data.Lock.LockAggregateType.PBS);

            EventRecorder recorder = new EventRecorder();

            // Without a lock no lock event is recorded, so the response can come back with no
            // events.
            if (@lock != null)
            {
                recorder.Record(new ProposalBreakdownStructureLocked(@lock.Root.Source, @lock));
            }

            // The assignment is looked up only for structures that support estimates, and the lock
            // event, if any, is always recorded before it.
            if (@event.PBS.SupportsEstimates)
            {
                WorkflowStepAssignment workflow = await provider.GetService<IWorkflowStepAssignmentRepository>().FindBySourceIdAsync(@event.PBS.Id, VALNOTEC.BELROTIX.Estimator.Data.Workflow.WorkflowLinkType.PBS);

                if (workflow != null)
                {
                    recorder.Record(new WorkflowPBSStepAssignmentCreated(workflow));
                }
            }

            return new DomainEventResponse(recorder);
        }
    }
}
