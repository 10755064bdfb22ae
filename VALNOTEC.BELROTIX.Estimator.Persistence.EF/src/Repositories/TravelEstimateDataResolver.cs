/*
 * Loads travel estimate lock rows for the given ids, with their lock data and user, and maps each
 * one to an ILockInfo using the stored source id and lock data.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using VALNOTEC.BELROTIX.Estimator.Data.Lock;
    using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
    using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
    using Microsoft.EntityFrameworkCore;
    using NodaTime;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public sealed class TravelEstimateDataResolver : LockInfoCreator, ILockDataResolver
    {
        public async Task<ILockInfo[]> ResolveLocksAsync(Guid[] entities, EstimatorDatabaseContext context)
        {
            // An empty id list still sends a query that matches nothing; ids without a lock row
            // are left out, and results follow query order.
            var locks = await context
                .TravelEstimateLockSet
                .AsNoTracking()
                .Include(p => p.LockData)
                .ThenInclude(l => l.User)
                .Where(r => entities.Contains(r.SourceId))
                .ToArrayAsync();

            var lockInfoSet = new ILockInfo[locks.Length];

            for (int i = 0; i < lockInfoSet.Length; i += 1)
            {
                lockInfoSet[i] = this.CreateInfo(
                    locks[i].SourceId,
                    locks[i].LockData);
            }

            return lockInfoSet;
        }
    }
}
