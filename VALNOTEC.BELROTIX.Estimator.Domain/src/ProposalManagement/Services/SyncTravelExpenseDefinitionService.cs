/*
 * Updates a travel expense library from source definitions. It requires a library, lets the
 * library itself apply the source, and returns the same instance it received, changed in place
 * rather than copied.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class SyncTravelExpenseDefinitionService : ISyncTravelExpenseDefinitionService
    {
        #region Public Methods

        public TravelExpenseLibrary Sync(TravelExpenseLibrary library,
                                         IEnumerable<TravelExpenseDefinitionSyncDTO> source)
        {
            if (library == null)
            {
                throw new ArgumentNullException(nameof(library));
            }

            library.Sync(source);

            return library;
        }

        #endregion
    }
}
