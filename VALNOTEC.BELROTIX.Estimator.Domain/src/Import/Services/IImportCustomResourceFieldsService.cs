/*
 * Imports custom resource fields from the full-proposal shared info for one proposal id, using a
 * ResourceFieldLibrary, and returns a sequence of LocalResourceCustomField.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportCustomResourceFieldsService
    {
        IEnumerable<LocalResourceCustomField> Import(ImportFullProposalSharedInfo sharedInfo,
            EntityId proposalId, ResourceFieldLibrary resourceFieldLibrary);
    }
}
