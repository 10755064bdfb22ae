/*
 * Loads resource alias lock rows for the given ids, with their data and user, and maps each one to
 * an ILockInfo using the stored source id and lock data.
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

    public sealed class ResourceAliasDataResolver : LockInfoCreator, ILockDataResolver
    {
        public async Task<ILockInfo[]> ResolveLocksAsync(Guid[] entities, EstimatorDatabaseContext context)
        {
            // With an empty id list the query still runs and matches nothing, giving an empty
            // array; each result follows query order, and ids without a lock row are absent.
            var locks = await context
                .ResourceAliasLockSet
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
