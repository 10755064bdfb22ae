/*
 * Declares an asynchronous import of one TaskInfo into an existing Proposal. The caller supplies a
 * SharedInfo, and the call returns an ImportTaskResult.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportTaskService
    {
        Task<ImportTaskResult> ImportAsync(TaskInfo task, Proposal proposal, SharedInfo sharedInfo);
    }
}
