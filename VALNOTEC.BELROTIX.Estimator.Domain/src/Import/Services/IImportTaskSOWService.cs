/*
 * Declares an asynchronous import that builds a single TaskSOW from an imported TaskInfo. The
 * caller supplies the TaskCustomFieldTextLink type to use.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportTaskSOWService
    {
        Task<TaskSOW> ImportAsync(TaskInfo task, TaskCustomFieldTextLink textLinkType);
    }
}
