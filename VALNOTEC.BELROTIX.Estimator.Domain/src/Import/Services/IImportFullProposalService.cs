/*
 * Top-level async full-proposal import: it takes proposal info, integration info, the package
 * collection and shared info, with includeEstimates choosing whether estimates come along.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportFullProposalService
    {
        Task<ImportFullProposalResult> ImportAsync(ProposalInfoPackage proposalInfo,
            IntegrationInfo integrationInfo, ImportFullProposalPackageCollection packages,
            ImportFullProposalSharedInfo sharedInfo,
            bool includeEstimates);
    }
}
