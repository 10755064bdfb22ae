/*
 * Async import of the proposal-level package and integration info, returning the
 * ImportedProposalDataResult.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportProposalInfoPackageService
    {
        Task<ImportedProposalDataResult> ImportAsync(ProposalInfoPackage proposalPackage, IntegrationInfo integrationInfo, ImportFullProposalSharedInfo sharedInfo);
    }
}
