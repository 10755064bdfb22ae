/*
 * Takes an array of AdvanceInnerBatchTaskStepData plus one Model.Workflow and yields a single
 * BatchDomainResult covering the batch.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface IBatchAdvanceTaskWorkflowStepService
    {
        Task<BatchDomainResult> AdvanceBatchAsync(AdvanceInnerBatchTaskStepData[] advanceData, Model.Workflow workflow);
    }
}
