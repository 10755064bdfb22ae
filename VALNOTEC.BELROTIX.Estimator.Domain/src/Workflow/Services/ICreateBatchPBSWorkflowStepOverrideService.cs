/*
 * Two async overloads: one takes a single PBS EntityId with CreatePBSWorkflowOverride items, the
 * other a proposal, an ElementName-to-EntityId map of created PBS elements and
 * CreateMultiplePBSWorkflowOverride items.
 */
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface ICreateBatchPBSWorkflowStepOverrideService
    {
        Task CreateBatchAsync(EntityId pbs, CreatePBSWorkflowOverride[] overrides);

        Task CreateBatchAsync(EntityId proposal, System.Collections.Generic.IDictionary<ElementName, EntityId> pbsCreated,
            CreateMultiplePBSWorkflowOverride[] overrides);
    }
}
