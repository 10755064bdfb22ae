/*
 * Async import of one full-proposal package, using the shared info, a caller-supplied map from
 * ProposalBreakdownStructure to bool, the imported proposal data and an ImportReport;
 * includeEstimates chooses whether estimates are imported.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportFullProposalPackageService
    {
        Task<ImportFullProposalPackageResult> ImportAsync(ImportFullProposalPackage package,
            ImportFullProposalSharedInfo sharedInfo,
            IDictionary<ProposalBreakdownStructure, bool> totalPBSImported, ImportedProposalDataResult importedProposalData,
            ImportReport report,
            bool includeEstimates);
    }
}
