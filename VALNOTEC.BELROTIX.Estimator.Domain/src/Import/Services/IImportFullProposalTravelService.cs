/*
 * Imports one travel entry into a Proposal, with the imported proposal data and the caller's lists
 * of travel Guids and Travel objects.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportFullProposalTravelService
    {
        ImportFullProposalTravelResult Import(ImportFullProposalTravelInfo travel,
            Proposal proposal, ImportedProposalDataResult importedData, IList<Guid> travelIds, IList<Travel> pbsTravels);
    }
}
