/*
 * Async import that builds a PBSSOW from a PBSInfo, with a TaskCustomFieldTextLink value passed
 * in.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportPBSSOWService
    {
        Task<PBSSOW> ImportAsync(PBSInfo pbsInfo, TaskCustomFieldTextLink textLinkType);
    }
}
