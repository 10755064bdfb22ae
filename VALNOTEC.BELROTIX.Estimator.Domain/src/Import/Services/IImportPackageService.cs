/*
 * Async import of one Package into the target described by ImportTargetInfo, recording into an
 * ImportReport and a caller-supplied PBS map; the tag map is optional and defaults to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportPackageService
    {
        Task<ImportPackageResult> ImportAsync(Package package, SharedInfo sharedInfo,
            ImportTargetInfo targetInfo, ImportReport report,
            IDictionary<ProposalBreakdownStructure, bool> totalPBSImported, IDictionary<string, bool> validExistingPBSByTags = null);
    }
}
