/*
 * Extension that removes from a DbSet every entity matching an optional predicate, or all of them
 * when no predicate is given.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF
{
    using Microsoft.EntityFrameworkCore;
    using System;
    using System.Linq;

    public static class ProcessHelpers
    {
        public static void Delete<TEntity>(this DbSet<TEntity> set, Func<TEntity, bool> filter = null)
            where TEntity : class
        {
            // A null filter becomes a match-all predicate, so Delete() with no argument marks the
            // whole set for removal; because the filter is a Func, not an expression, the rows are
            // read and filtered in memory.
            filter = filter ?? (_ => true);

            set.RemoveRange(set.Where(filter));
        }
    }
}
