/*
 * Loads task lock rows for the given ids, with their lock data and user, and builds one ILockInfo
 * per row through the shared base class.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
    using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
    using Microsoft.EntityFrameworkCore;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public sealed class TaskDataResolver : LockInfoCreator, ILockDataResolver
    {
        public async Task<ILockInfo[]> ResolveLocksAsync(Guid[] entities, EstimatorDatabaseContext context)
        {
            // Ids with no lock row produce nothing, so the result can be shorter than the input,
            // and it follows query order.
            var locks = await context
               .TaskLockSet
               .AsNoTracking()
               .Include(p => p.LockData)
               .ThenInclude(l => l.User)
               .Where(t => entities.Contains(t.SourceId))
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
