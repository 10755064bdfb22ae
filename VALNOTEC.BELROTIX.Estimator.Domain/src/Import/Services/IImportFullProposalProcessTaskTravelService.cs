/*
 * Processes one full-proposal travel entry against the caller's lists of travel Guids and Travel
 * objects, and returns a result object.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportFullProposalProcessTaskTravelService
    {
        ImportFullProposalProcessTaskTravelResult Process(ImportFullProposalTravelInfo travelInfo, IList<Guid> travelIds,
            IList<Travel> pbsTravels);
    }
}
