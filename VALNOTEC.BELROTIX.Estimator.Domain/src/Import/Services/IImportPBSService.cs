/*
 * Imports one PBSInfo, together with the whole PBSInfoCollection it belongs to, into a Proposal,
 * updating a caller-supplied map from ProposalBreakdownStructure to bool; it comes in an async
 * form and a synchronous form.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportPBSService
    {
        /// <summary>
        /// Async form; validExistingPBSByTags is an optional map from string tag to bool that
        /// defaults to null.
        /// </summary>
        Task<ImportPBSResultCollection> ImportAsync(PBSInfo pbs, PBSInfoCollection pbsCollection,
            IDictionary<ProposalBreakdownStructure, bool> totalPBSImported,
            Proposal proposal,
            TaskCustomFieldTextLink textLinkType, IDictionary<string, bool> validExistingPBSByTags = null);

        /// <summary>
        /// Synchronous form; it has no tag map parameter.
        /// </summary>
        ImportPBSResultCollection Import(PBSInfo pbs, PBSInfoCollection pbsCollection,
            IDictionary<ProposalBreakdownStructure, bool> totalPBSImported,
            Proposal proposal, TaskCustomFieldTextLink textLinkType);
    }
}
