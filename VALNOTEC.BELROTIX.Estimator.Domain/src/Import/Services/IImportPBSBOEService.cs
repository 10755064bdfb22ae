/*
 * Async import that builds a PBSBOE from a PBSInfo, with a TaskCustomFieldTextLink value passed
 * in.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportPBSBOEService
    {
        Task<PBSBOE> ImportAsync(PBSInfo pbsInfo, TaskCustomFieldTextLink textLinkType);
    }
}
