/*
 * Declares a synchronous sync of a curve library against curve sync DTOs.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ISyncCurveService
    {
        /// <summary>
        /// Returns a CurveLibrary rather than a Task, so the result is ready when the call returns.
        /// </summary>
        CurveLibrary Sync(CurveLibrary library, IEnumerable<CurveSyncDTO> source);
    }
}
