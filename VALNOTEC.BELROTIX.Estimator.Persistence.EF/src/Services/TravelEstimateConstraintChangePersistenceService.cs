/*
 * Copies the current state of travel estimate domain objects onto their tracked database rows.
 * PersistAsync loads the rows for the given ids with their discrete values, snapshots each
 * estimate and maps each snapshot onto its row through DataHelper, without calling SaveChanges.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories;
using System;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services
{
    public class TravelEstimateConstraintChangePersistenceService : BaseContextProvider, ITravelEstimateConstraintChangePersistenceService
    {
        public TravelEstimateConstraintChangePersistenceService(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual async Task PersistAsync(params TravelEstimate[] estimates)
        {
            if (estimates == null)
                throw new ArgumentNullException(nameof(estimates));

            var ids = estimates.Select(t => t.Id.Value).ToList();
            var estimateDatas = await Context.TravelEstimateSet
                .Include(re => re.DiscreteValues)
                .Where(d => ids.Any(id => id == d.Id))
                .ToArrayAsync();

            // Duplicate ids make ToDictionary throw after the query. An empty array loads no rows
            // and maps nothing.
            var snapshots = estimates.Select(t => t.GetSnapshot()).ToDictionary(t => t.Id);
            foreach (var data in estimateDatas)
            {
                DataHelper.Map(data, snapshots[data.Id]);
            }
        }
    }
}
