/*
 * Declares a synchronous contract that produces a Workflow for the proposal with the given id.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportWorkflowService
    {
        Workflow.Model.Workflow Import(EntityId proposalId);
    }
}
