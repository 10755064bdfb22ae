/*
 * Reports locks for proposals, which are read from a flag on the proposal row rather than from a
 * lock table. Each locked proposal becomes an ILockInfo with itself as both root and source.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using VALNOTEC.BELROTIX.Estimator.Data.Lock;
    using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
    using Microsoft.EntityFrameworkCore;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public sealed class ProposalDataResolver : LockInfoCreator, ILockDataResolver
    {
        public async Task<ILockInfo[]> ResolveLocksAsync(Guid[] entities, EstimatorDatabaseContext context)
        {
            if (entities.Length == 0)
            {
                return new ILockInfo[0];
            }

            // Only proposals whose IsLocked flag is set are returned; ids that are unknown or
            // unlocked are left out.
            var proposalSet = await context
                .ProposalSet
                .AsNoTracking()
                .Where(p => entities.Contains(p.Id) && p.IsLocked)
                .ToArrayAsync();

            if (proposalSet.Length == 0)
            {
                return new ILockInfo[0];
            }

            var lockInfoSet = new ILockInfo[proposalSet.Length];

            for (int i = 0; i < proposalSet.Length; i += 1)
            {
                // The proposal row holds no holder or lock time, so the name is the fixed text
                // "Unknown User" and the time is the default-zone timestamp.
                lockInfoSet[i] = this.CreateInfo(
                    proposalSet[i].Id,
                    proposalSet[i].Id,
                    LockAggregateType.Proposal,
                    "Unknown User",
                    this.GetDefaultZoneTimestamp());
            }

            return lockInfoSet;
        }
    }
}
