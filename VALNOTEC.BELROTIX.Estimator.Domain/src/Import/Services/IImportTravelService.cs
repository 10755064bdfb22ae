/*
 * Declares an asynchronous import of one TravelInfo into a Proposal. The caller also passes an
 * IList of travel Guids and an IList of existing PBS travels. Because both are lists, the caller
 * shares the same collections with the implementation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportTravelService
    {
        Task<ImportTravelResult> ImportAsync(TravelInfo travel, Proposal proposal, IList<Guid> travelIds,
            IList<Travel> pbsTravels);
    }
}
