/*
 * Applies a set of curve DTOs to a curve library in place and returns the same library instance.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;

    public sealed class SyncCurveService : ISyncCurveService
    {
        public CurveLibrary Sync(CurveLibrary library, IEnumerable<CurveSyncDTO> source)
        {
            // Only the library is checked here, and the source is passed on to library.Sync as
            // given.
            if (library == null) throw new ArgumentNullException(nameof(library));

            library.Sync(source);
            return library;
        }
    }
}
