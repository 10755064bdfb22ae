/*
 * Matches one incoming task travel to an existing travel on the breakdown structure by exact name.
 * When a match is found, the travel is rebound to that travel's id and flagged as imported. A
 * travel whose id already appeared in the same task is rejected. travelIds is the caller's running
 * list for the task and is appended only when a travel is accepted.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportFullProposalProcessTaskTravelService : IImportFullProposalProcessTaskTravelService
    {
        private readonly IServiceProvider provider;

        public ImportFullProposalProcessTaskTravelService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public ImportFullProposalProcessTaskTravelResult Process(
            ImportFullProposalTravelInfo travelInfo,
            IList<Guid> travelIds,
            IList<Travel> pbsTravels)
        {
            // Already imported
            bool imported = false;
            foreach (Travel pbsTravel in pbsTravels)
            {
                // String == is an ordinal, case-sensitive comparison; the first matching travel
                // wins and the loop stops.
                if ((string)pbsTravel.Name == travelInfo.Name)
                {
                    travelInfo.Update(pbsTravel.Id);
                    imported = true;
                    break;
                }
            }
            // A duplicate returns an error result without touching travelIds, so the list holds
            // only accepted ids.
            if (travelIds.Contains(travelInfo.Id))
            {
                return new ImportFullProposalProcessTaskTravelResult("Duplicated travel Id found in same task");
            }
            travelIds.Add(travelInfo.Id);
            return new ImportFullProposalProcessTaskTravelResult(travelInfo, imported);

        }
    }
}
