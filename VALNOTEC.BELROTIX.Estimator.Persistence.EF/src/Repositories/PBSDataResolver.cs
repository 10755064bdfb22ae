/*
 * Loads the lock rows for the given PBS ids and turns each one into an ILockInfo through the
 * shared base class. The user is loaded with each row so that the holder name can be read.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
    using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
    using Microsoft.EntityFrameworkCore;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public sealed class PBSDataResolver : LockInfoCreator, ILockDataResolver
    {
        public async Task<ILockInfo[]> ResolveLocksAsync(Guid[] entities, EstimatorDatabaseContext context)
        {
            // An empty id list returns an empty array without querying the database.
            if (entities.Length == 0)
            {
                return new ILockInfo[0];
            }

            // Only ids that have a lock row come back, in query order, not input order; a
            // duplicate id in the input still yields one result per row.
            var pbsSet = await context
                .PBSLockSet
                .AsNoTracking()
                .Include(p => p.LockData)
                .ThenInclude(l => l.User)
                .Where(p => entities.Contains(p.SourceId))
                .ToArrayAsync();

            var lockInfoSet = new ILockInfo[pbsSet.Length];

            for (int i = 0; i < lockInfoSet.Length; i += 1)
            {
                lockInfoSet[i] = this.CreateInfo(
                    pbsSet[i].SourceId,
                    pbsSet[i].LockData);
            }

            return lockInfoSet;
        }
    }
}
