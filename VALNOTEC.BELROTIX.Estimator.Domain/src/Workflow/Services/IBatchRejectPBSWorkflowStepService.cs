/*
 * Takes an array of RejectInnerBatchPBSStepData plus one Model.Workflow and yields a single
 * BatchDomainResult covering the batch.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface IBatchRejectPBSWorkflowStepService
    {
        Task<BatchDomainResult> RejectBatchAsync(RejectInnerBatchPBSStepData[] rejectData, Model.Workflow workflow);
    }
}
