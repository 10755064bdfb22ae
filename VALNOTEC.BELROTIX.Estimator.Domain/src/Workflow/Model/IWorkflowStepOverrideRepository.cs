/*
 * Repository for WorkflowStepOverride records; every lookup takes a WorkflowLinkType, one override
 * is found by step plus source, and the FindAll queries widen to a source, a proposal or a step.
 * Unlike the step and assignment repositories, its writes are asynchronous, and DeleteAsync
 * accepts either one override or a sequence.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public interface IWorkflowStepOverrideRepository : IRepository
    {
        Task<WorkflowStepOverride> FindBySourceAsync(EntityId step, EntityId source, WorkflowLinkType type);

        Task<IEnumerable<WorkflowStepOverride>> FindAllBySourceAsync(EntityId source, WorkflowLinkType type);

        Task<IEnumerable<WorkflowStepOverride>> FindAllByProposalAsync(EntityId proposal, WorkflowLinkType type);

        Task<IEnumerable<WorkflowStepOverride>> FindAllByStepAsync(EntityId step, WorkflowLinkType type);

        Task CreateAsync(WorkflowStepOverride stepOverride);

        Task UpdateAsync(WorkflowStepOverride stepOverride);

        Task DeleteAsync(WorkflowStepOverride stepOverride);

        Task DeleteAsync(IEnumerable<WorkflowStepOverride> stepOverrides);
    }
}
