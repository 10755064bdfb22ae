/*
 * Turns stored travel rows into Travel domain objects, one per row, by building a snapshot from
 * each row and passing it to the Travel factory.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using TravelData = VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel.TravelData;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public partial class TravelRepository : BaseContextProvider,
        ITravelRepository
    {
        
        /// <summary>
        /// Deferred through yield return: no row is converted until the result is enumerated, and
        /// enumerating it twice converts the rows twice.
        /// </summary>
        private IEnumerable<Travel> ConvertToTravels(IEnumerable<TravelData> dtoSet)
        {
            foreach (var data in dtoSet)
            {
                yield return Travel.Factory.CreateFrom(DataHelper.GetSnapshot(data));
            }
        }
    }
}
