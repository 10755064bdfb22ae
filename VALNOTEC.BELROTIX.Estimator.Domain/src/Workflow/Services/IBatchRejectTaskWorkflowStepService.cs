/*
 * Takes an array of RejectInnerBatchTaskStepData plus one Model.Workflow and yields a single
 * BatchDomainResult covering the batch.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface IBatchRejectTaskWorkflowStepService
    {
        Task<BatchDomainResult> RejectBatchAsync(RejectInnerBatchTaskStepData[] rejectData, Model.Workflow workflow);
    }
}
