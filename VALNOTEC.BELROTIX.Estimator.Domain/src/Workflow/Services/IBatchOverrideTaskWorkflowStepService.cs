/*
 * Takes an array of OverrideInnerBatchTaskStepData plus one Model.Workflow and yields a single
 * BatchDomainResult covering the batch.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface IBatchOverrideTaskWorkflowStepService
    {
        Task<BatchDomainResult> OverrideBatchAsync(OverrideInnerBatchTaskStepData[] overrideData, Model.Workflow workflow);
    }
}
