/*
 * Takes an array of UpdateInnerBatchWorkflowStepData for one Model.Workflow and yields a single
 * BatchDomainResult for the batch.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface IUpdateBatchWorkflowStepsService
    {
        Task<BatchDomainResult> UpdateBatchAsync(UpdateInnerBatchWorkflowStepData[] steps, Model.Workflow workflow);
    }
}
