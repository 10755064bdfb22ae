/*
 * Repository for WorkflowStepAssignment records where every query also takes a WorkflowLinkType:
 * find one by source EntityId, many by a set of sources, or all in a proposal; writes are
 * synchronous, and Delete takes a sequence rather than one assignment.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public interface IWorkflowStepAssignmentRepository : IRepository
    {
        Task<WorkflowStepAssignment> FindBySourceIdAsync(EntityId source, WorkflowLinkType type);

        Task<IEnumerable<WorkflowStepAssignment>> FindBySourcesAsync(IEnumerable<EntityId> sources,
            WorkflowLinkType type);

        Task<IEnumerable<WorkflowStepAssignment>> FindByProposalAsync(EntityId proposa, WorkflowLinkType type);

        void Create(WorkflowStepAssignment stepAssignment);

        void Update(WorkflowStepAssignment stepAssignment);

        void Delete(IEnumerable<WorkflowStepAssignment> stepAssignments);
    }
}
