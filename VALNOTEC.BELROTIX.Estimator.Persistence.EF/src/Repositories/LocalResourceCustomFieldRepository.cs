using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Represents local resource custom field repository.
    /// </summary>
    public class LocalResourceCustomFieldRepository : BaseContextProvider, ILocalResourceCustomFieldRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalResourceCustomFieldRepository"/> class.
        /// </summary>
        /// <param name="context">An Estimator database context.</param>
        public LocalResourceCustomFieldRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// Gets count of all local resource custom fields available for specified proposal. Note that this method takes into account not yet
        /// committed changes.
        /// </summary>
        /// <param name="proposal">A proposal id.</param>
        /// <returns>The count of local resource custom fields available within proposal having specified identifier.</returns>
        public virtual async Task<byte> GetResourceCountAsync(EntityId proposal)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            var dbCount = await Context
                .LocalResourceCustomFieldSet
                .CountAsync(r => r.ProposalDataId == proposal.Value);

            // Added entries are not yet in the database, so they are counted separately and added
            // to the stored count.
            var localCount = Context
                .ChangeTracker
                .Entries<LocalResourceCustomFieldData>()
                .Where(e => e.State == Microsoft.EntityFrameworkCore.EntityState.Added && e.Entity.ProposalDataId == proposal.Value)
                .Count();

            // Convert.ToByte throws OverflowException when the combined count exceeds 255, so a
            // proposal holds at most 255 fields here.
            return Convert.ToByte(dbCount + localCount);
        }

        /// <summary>
        /// Checks whether custom field having specified name exists within proposal having specified identifier.
        /// </summary>
        /// <param name="proposal">A proposal identifier.</param>
        /// <param name="name">A local resource custom field name.</param>
        /// <returns>True if custom field having specified name exists within proposal having specified identifier, false otherwise.</returns>
        public virtual async Task<bool> ExistsAsync(EntityId proposal, LocalResourceCustomFieldName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // The database query runs first; the change tracker is consulted only when no stored
            // field matches.
            if (await Context
                .LocalResourceCustomFieldSet
                .AnyAsync(r => r.Name == name.Value && r.ProposalDataId == proposal.Value))
            {
                return true;
            }

            // Unsaved added fields are matched by name and proposal.
            return Context
                .ChangeTracker
                .Entries<LocalResourceCustomFieldData>()
                .Any(e => e.State == Microsoft.EntityFrameworkCore.EntityState.Added && e.Entity.Name == name.Value && e.Entity.ProposalDataId == proposal.Value);
        }

        /// <summary>
        /// Checks whether local resource custom field can be renamed.
        /// </summary>
        /// <param name="proposal">A proposal id.</param>
        /// <param name="id">A local resource custom field id.</param>
        /// <param name="name">A name to check.</param>
        /// <returns>True if local resource custom field can be renamed, false otherwise.</returns>
        public virtual async Task<bool> CanRenameAsync(EntityId proposal, EntityId id, LocalResourceCustomFieldName name)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Only saved rows are checked; a field with the same name that is added but not yet
            // saved does not block a rename. Excluding the field's own id lets it keep its current
            // name.
            return !await Context.LocalResourceCustomFieldSet.AnyAsync(r => r.Name == name.Value && 
                r.ProposalDataId == proposal.Value && r.Id != id.Value);
        }

        /// <summary>
        /// Finds local resource custom field by id.
        /// </summary>
        /// <param name="id">A local resource custom field id.</param>
        /// <returns>Local resource custom field instance matching criteria or null if such instance does not exist.</returns>
        public virtual async Task<LocalResourceCustomField> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            var customField = await Context
                .LocalResourceCustomFieldSet
                .Include(p => p.Values)
                .SingleOrDefaultAsync(p => p.Id == id.Value);

            if (customField == null)
            {
                // Falls back to a field added in this context but not yet saved, which the
                // database query cannot see.
                customField = (from e in Context.ChangeTracker.Entries<LocalResourceCustomFieldData>()
                               where e.State == Microsoft.EntityFrameworkCore.EntityState.Added && e.Entity.Id == id.Value
                               select e.Entity).SingleOrDefault();
            }

            if (customField == null)
            {
                return null;
            }

            return LocalResourceCustomField.Factory.CreateFrom(DataHelper.GetSnapshot(customField));
        }
        
        /// <summary>
        /// Finds all local resource custom fields available for specified proposal.
        /// </summary>
        /// <param name="proposal">A proposal id.</param>
        /// <returns>The local resource custom fields available within proposal having specified identifier.</returns>
        public virtual async Task<IEnumerable<LocalResourceCustomField>> FindAllAsync(EntityId proposal)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // Fields marked for deletion but not yet saved are still in the database, so they are
            // collected first and filtered out of both result sets below.
            var deleted = (from e in Context.ChangeTracker.Entries<LocalResourceCustomFieldData>()
                           where e.State == Microsoft.EntityFrameworkCore.EntityState.Deleted && e.Entity.ProposalDataId == proposal.Value
                           select e.Entity).ToList();

            var fields = await Context
                .LocalResourceCustomFieldSet
                .Include(r => r.Values)
                .Where(r => r.ProposalDataId == proposal.Value && !deleted.Contains(r))
                .OrderBy(r => r.Position)
                .Select(r => LocalResourceCustomField.Factory.CreateFrom(DataHelper.GetSnapshot(r)))
                .ToListAsync();

            // Unsaved added fields are appended to the fields the database yields for the
            // proposal.
            if (fields != null)
            {
                // Fields from the change tracker keep tracking order, unlike the database results,
                // which are sorted by Position.
                fields.AddRange(from e in Context.ChangeTracker.Entries<LocalResourceCustomFieldData>()
                          where e.State == Microsoft.EntityFrameworkCore.EntityState.Added && e.Entity.ProposalDataId == proposal.Value && !deleted.Contains(e.Entity)
                          select LocalResourceCustomField.Factory.CreateFrom(DataHelper.GetSnapshot(e.Entity)));
            }

            return fields;
        }

        /// <summary>
        /// Creates a local resource custom field.
        /// </summary>
        /// <param name="customField">A local resource custom field.</param>
        public virtual void Create(LocalResourceCustomField customField)
        {
            if (customField == null)
            {
                throw new ArgumentNullException(nameof(customField));
            }

            Context.LocalResourceCustomFieldSet.Add(DataHelper.GetData(customField.GetSnapshot()));
        }

        /// <summary>
        /// Creates a batch of custom fields.
        /// </summary>
        /// <param name="customFields">A batch of local resource custom fields.</param>
        public virtual void CreateBatch(IEnumerable<LocalResourceCustomField> customFields)
        {
            if (customFields == null)
            {
                throw new ArgumentNullException(nameof(customFields));
            }

            // The projection is lazy; AddRange enumerates it once, which is when the snapshots are
            // taken.
            var batch = customFields.Select(f => DataHelper.GetData(f.GetSnapshot()));

            Context.LocalResourceCustomFieldSet.AddRange(batch);
        }

        /// <summary>
        /// Updates a local resource custom field.
        /// </summary>
        /// <param name="customField">A (modified) local resource custom field to update.</param>
        public virtual void Update(LocalResourceCustomField customField)
        {
            if (customField == null)
            {
                throw new ArgumentNullException(nameof(customField));
            }
            
            // Single throws when no saved field has this id, so only a field already in the
            // database can be updated; the changes are written on the next save.
            var customFieldData = Context.LocalResourceCustomFieldSet.Include(r => r.Values).Single(r => r.Id == customField.Id.Value);

            DataHelper.Map(customFieldData, customField.GetSnapshot());
        }

        /// <summary>
        /// Throws when no stored row has this id, or when it belongs to another proposal.
        /// </summary>
        public virtual void Delete(LocalResourceCustomField resource)
        {
            if (resource == null)
            {
                throw new ArgumentNullException(nameof(resource));
            }

            var data = Context.LocalResourceCustomFieldSet.Single(i => i.Id == resource.Id.Value);
            if (data.ProposalDataId != resource.Proposal.Value)
            {
                throw new ArgumentException("Invalid argument", nameof(resource.Proposal));
            }

            Context.LocalResourceCustomFieldSet.Remove(data);
        }
    }
}
