/*
 * Declares an asynchronous step that processes one TravelInfo. It receives the caller's IList of
 * travel Guids and its list of PBS travels, and it returns a ProcessTaskTravelResult.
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
    public interface IProcessTaskTravelService
    {
        Task<ProcessTaskTravelResult> Process(TravelInfo travelInfo, IList<Guid> travelIds, IList<Travel> pbsTravels);
    }
}
