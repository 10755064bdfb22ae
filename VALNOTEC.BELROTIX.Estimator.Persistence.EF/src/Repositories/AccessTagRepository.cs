/*
 * Maps AccessTag domain objects to AccessTagData rows in the EF context. Reads load rows and
 * rebuild domain objects from their snapshots through AccessTag.Factory. Writes only stage changes
 * in the context and call no SaveChanges, so they take effect when the caller saves the context.
 * Name lookups also look at added rows that are not yet saved.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class AccessTagRepository : BaseContextProvider, IAccessTagRepository
    {
        public AccessTagRepository(EstimatorDatabaseContext context) : base(context) { }

        /// <inheritdoc/>
        public virtual async Task<AccessTag> FindByIdAsync(EntityId id, IAccessTagCache cache = null)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            // Without a caller-supplied cache, each call builds a new one and nothing is reused;
            // passing the same cache across calls returns the cached instance for an id already
            // loaded.
            cache ??= new AccessTagCache();

            if (cache.Exists(id))
            {
                return cache[id];
            }

            AccessTagData dto = await Context.AccessTagDataSet
                    .SingleOrDefaultAsync(a => a.Id == id.Value);

            // A missing id gives null here, whereas FindAllByIdAsync throws for a missing id.
            if (dto == null)
            {
                return null;
            }

            cache.Add(id, AccessTag.Factory.CreateFrom(dto.GetSnapshot()));

            return cache[id];
        }

        /// <inheritdoc/>
        public virtual async Task<IEnumerable<AccessTag>> FindAllByIdAsync(IEnumerable<EntityId> tags)
        {
            if (tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }

            // Empty input returns an empty list without querying the database.
            if (tags.Count() == 0)
            {
                return new List<AccessTag>();
            }

            IEnumerable<Guid> ids = tags.Select(t => t.Value);

            List<AccessTagData> dtos = await Context.AccessTagDataSet
                    .Where(a => ids.Contains(a.Id))
                        .ToListAsync();

            // Example: tags {A, B} with only A stored gives 1 row against 2 ids, and the Except
            // leaves B, so the exception reports B.
            if (dtos.Count != tags.Count())
            {
                throw new Domain.AccessTags.Model.AccessTagNotFoundException((EntityId)ids.Except(dtos.Select(d => d.Id)).First());
            }

            return dtos
                .Select(dto => AccessTag.Factory.CreateFrom(dto.GetSnapshot()))
                    .ToList();
        }

        /// <inheritdoc/>
        public virtual async Task<bool> ExistsAsync(StandardName tagName)
        {
            if (tagName == null)
            {
                throw new ArgumentNullException(nameof(tagName));
            }

            // Запрашиваем данные из разных источников
            if (await Context.AccessTagDataSet
                    .AnyAsync(a => a.Name == tagName.Value))
            {
                return true;
            }

            // Rows added in this context but not yet saved are not returned by the database query,
            // so tracked Added entries are checked too, ignoring case.
            return Context.ChangeTracker.Entries<AccessTagData>().Any(e =>
                e.State == EntityState.Added && e.Entity.Name.Equals(tagName.Value, StringComparison.OrdinalIgnoreCase));
        }

        /// <inheritdoc/>
        public virtual async Task<bool> ExistsAsync(IEnumerable<EntityId> tags)
        {
            // Преобразование EntityId в коллекцию GUID
            List<Guid> ids = tags.Select(t => t.Value).ToList();

            var count = await Context.AccessTagDataSet
                        .CountAsync(t => ids.Contains(t.Id));

            // The result is true only when every id is stored; for example, 3 ids with 2 stored
            // gives a count of 2 against 3, so false.
            return count == tags.Count();
        }

        /// <inheritdoc/>
        public virtual async Task<bool> IsInUseAsync(EntityId id)
        {
            // ProposalTags is loaded with the tag, and the tag counts as in use when it has any
            // linked proposal tag.
            return (await Context.AccessTagDataSet
                .Include(a => a.ProposalTags)
                    .SingleOrDefaultAsync(a => a.Id == id.Value)).ProposalTags.Any();
        }

        /// <inheritdoc/>
        public virtual void Create(AccessTag accessTag)
        {
            if (accessTag == null)
            {
                throw new ArgumentNullException(nameof(accessTag));
            }

            Context.AccessTagDataSet.Add(DataHelper.GetData(accessTag.GetSnapshot()));
        }

        /// <inheritdoc/>
        public virtual void Update(AccessTag accessTag)
        {
            if (accessTag == null)
            {
                throw new ArgumentNullException(nameof(accessTag));
            }

            // Single loads the tracked row, throwing unless exactly one matches, and the snapshot
            // is copied onto it so the change tracker picks up the update.
            DataHelper.Map(Context.AccessTagDataSet.Single(a => a.Id == accessTag.Id.Value), accessTag.GetSnapshot());
        }

        /// <inheritdoc/>
        public virtual void Delete(AccessTag accessTag)
        {
            if (accessTag == null)
            {
                throw new ArgumentNullException(nameof(accessTag));
            }

            AccessTagData dto = Context.AccessTagDataSet.Single(a => a.Id == accessTag.Id.Value);
            // Remove only marks the row as deleted; the row is removed when the context is saved.
            Context.AccessTagDataSet.Remove(dto);
        }
    }
}
