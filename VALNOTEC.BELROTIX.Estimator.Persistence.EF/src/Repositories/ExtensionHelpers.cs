/*
 * Finds, among the entities this context already tracks, the first one of a given type that is
 * waiting to be inserted, deleted or modified and that matches a caller's predicate. The three
 * methods differ only in which entity state they match. None of them queries the database, so they
 * see only changes that have not been saved yet.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.ChangeTracking;
    using System;
    using System.Linq;

    public static class ExtensionHelpers
    {
        /// <summary>
        /// Entries&lt;TData&gt;() lists tracked entries in memory, so the filter runs as ordinary
        /// .NET code against each entity. The method returns null when no Added entry matches.
        /// </summary>
        public static EntityEntry<TData> GetLocalAddedEntry<TData>(this DbContext context, Func<TData, bool> filter)
            where TData : class
        {
            return context
                .ChangeTracker
                .Entries<TData>()
                .FirstOrDefault(e =>
                    e.State == EntityState.Added
                    && filter(e.Entity));

        }
        public static EntityEntry<TData> GetLocalDeletedEntry<TData>(this DbContext context, Func<TData, bool> filter)
            where TData : class
        {
            return context
                .ChangeTracker
                .Entries<TData>()
                .FirstOrDefault(e =>
                    e.State == EntityState.Deleted
                    && filter(e.Entity));

        }
        /// <summary>
        /// An entity that was added and then changed stays in the Added state, so only
        /// GetLocalAddedEntry finds it. This method matches only entities that were loaded or
        /// attached and then changed.
        /// </summary>
        public static EntityEntry<TData> GetLocalUpdatedEntry<TData>(this DbContext context, Func<TData, bool> filter)
            where TData : class
        {
            return context
                .ChangeTracker
                .Entries<TData>()
                .FirstOrDefault(e =>
                    e.State == EntityState.Modified
                    && filter(e.Entity));

        }
    }
}
