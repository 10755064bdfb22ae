/*
 * Copies the current state of resource estimate domain objects onto their tracked database rows.
 * PersistAsync loads the rows whose ids match the given estimates, along with their discrete
 * values. It then takes a snapshot of each estimate and maps it onto its row through DataHelper,
 * without calling SaveChanges.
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
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services
{
    public class EstimateConstraintChangePersistenceService : BaseContextProvider, IEstimateConstraintChangePersistenceService
    {
        public EstimateConstraintChangePersistenceService(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual async Task PersistAsync(params ResourceEstimate[] estimates)
        {
            if (estimates == null)
                throw new ArgumentNullException(nameof(estimates));

            var ids = estimates.Select(t => t.Id.Value).ToList();
            var estimateDatas = await Context.ResourceEstimateSet
                .Include(re => re.DiscreteValues)
                .Where(d => ids.Any(id => id == d.Id))
                .ToArrayAsync();

            // This is built after the query, so duplicate estimate ids make ToDictionary throw
            // only once the rows are loaded. An estimate with no stored row gets a snapshot but is
            // never mapped.
            var snapshots = estimates.Select(t => t.GetSnapshot()).ToDictionary(t => t.Id);
            foreach (var data in estimateDatas)
            {
                DataHelper.Map(data, snapshots[data.Id]);
            }
        }
    }
}
