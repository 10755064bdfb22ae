/*
 * Stores task custom field definitions for proposals through the Entity Framework context
 * inherited from the base class, converting between domain definitions and data rows by way of
 * snapshots. Its queries combine saved rows with entries held in the change tracker, so
 * definitions added or deleted on the context but not yet saved are taken into account. Create,
 * CreateBatch, Update and Delete only stage changes on the context and take effect when the
 * context is saved. Update and Delete also stage removal of dependent field value rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class TaskCustomFieldRepository : BaseContextProvider, ITaskCustomFieldDefinitionRepository
    {
        public TaskCustomFieldRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        #region ITaskCustomFieldDefinitionRepository Members

        public async virtual Task<bool> ExistsAsync(EntityId proposal, TaskCustomFieldName name)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException("proposal");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Saved rows in the same proposal are checked first. If none matches, definitions
            // added to the context but not yet saved are checked, matched on name.
            if (await Context.TaskCustomFieldDefinitionSet
                .AnyAsync(f => f.Name.Equals(name.Value) && f.ProposalDataId.Equals(proposal.Value)))
            {
                return true;
            }
            return Context.ChangeTracker.Entries<TaskCustomFieldDefinitionData>()
                .Any(e =>
                    e.State == EntityState.Added &&
                    e.Entity.Name == name.Value);
        }

        public async virtual Task<bool> CanRenameAsync(EntityId proposal, EntityId id, TaskCustomFieldName name)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException("proposal");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // The row with the given id is excluded, so keeping a definition's current name is
            // allowed. Only saved rows are queried here, not pending additions.
            return !await Context.TaskCustomFieldDefinitionSet
                .AnyAsync(f => f.Name.Equals(name.Value) && f.ProposalDataId.Equals(proposal.Value) && !f.Id.Equals(id.Value));
        }

        public async virtual Task<byte> GetDefinitionCountAsync(EntityId proposal)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException("proposal");
            }
            // The saved count and the count of tracked Added definitions for the proposal are
            // summed, because unsaved additions are not returned by the database query.
            int count = await Context.TaskCustomFieldDefinitionSet
                .CountAsync(f => f.ProposalDataId.Equals(proposal.Value));
            int local = Context.ChangeTracker.Entries<TaskCustomFieldDefinitionData>()
                .Count(e =>
                    e.State == EntityState.Added &&
                    e.Entity.ProposalDataId.Equals(proposal.Value));
            // Convert.ToByte throws OverflowException above 255. For example, 250 saved plus 10
            // pending gives 260 and throws instead of returning a count.
            return Convert.ToByte(count + local);
        }

        public async virtual Task<TaskCustomFieldDefinition> FindByIdAsync(EntityId definition)
        {
            // ListValues is loaded so the snapshot carries the list values. SingleOrDefault
            // returns null when no row matches and throws if more than one row has the id.
            TaskCustomFieldDefinitionData data = await Context.TaskCustomFieldDefinitionSet
                .Include(d => d.ListValues)
                .SingleOrDefaultAsync(f => f.Id.Equals(definition.Value));
            if (data == null)
            {
                return null;
            }
            return TaskCustomFieldDefinition.Factory.CreateFrom(DataHelper.GetSnapshot(data));
        }

        public async virtual Task<IEnumerable<TaskCustomFieldDefinition>> FindAllAsync(EntityId proposal)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException("proposal");
            }
            // Definitions already marked for deletion are gathered first, so the queries below
            // leave them out even though they are still in the database.
            List<TaskCustomFieldDefinitionData> deleted = Context.ChangeTracker.Entries<TaskCustomFieldDefinitionData>()
                .Where(e => e.State == EntityState.Deleted && e.Entity.ProposalDataId.Equals(proposal.Value))
                .Select(e => e.Entity)
                .ToList();
            List<TaskCustomFieldDefinition> results = await Context.TaskCustomFieldDefinitionSet
                .Include(f => f.ListValues)
                .Where(f => f.ProposalDataId.Equals(proposal.Value) && !deleted.Contains(f))
                .OrderBy(f => f.Position)
                .Select(f => TaskCustomFieldDefinition.Factory.CreateFrom(DataHelper.GetSnapshot(f))).ToListAsync();
            // Tracked Added definitions are used only when the database returns none, as for a
            // proposal whose definitions are all unsaved. If any saved definition exists, pending
            // additions are not included in the result.
            if (results.Count == 0)
            {
                results = Context.ChangeTracker.Entries<TaskCustomFieldDefinitionData>()
                    .Where(f => f.State == EntityState.Added && f.Entity.ProposalDataId.Equals(proposal.Value) && !deleted.Contains(f.Entity))
                    .OrderBy(f => f.Entity.Position)
                    .Select(f => TaskCustomFieldDefinition.Factory.CreateFrom(DataHelper.GetSnapshot(f.Entity))).ToList();
            }
            return results;
        }

        public virtual void Create(TaskCustomFieldDefinition definition)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }
            Context.TaskCustomFieldDefinitionSet.Add(DataHelper.GetData(definition.GetSnapshot()));
        }

        public virtual void CreateBatch(IEnumerable<TaskCustomFieldDefinition> definitions)
        {
            if (definitions == null)
            {
                throw new ArgumentNullException("definitions");
            }
            // The Select is lazy. Each snapshot is converted when AddRange enumerates it.
            var data = definitions.Select(d => DataHelper.GetData(d.GetSnapshot()));
            Context.TaskCustomFieldDefinitionSet.AddRange(data);
        }

        public virtual void Update(TaskCustomFieldDefinition definition)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }
            // Single throws if no row has the id. FieldValues is loaded so that stale values can
            // be found before mapping.
            TaskCustomFieldDefinitionData data = Context.TaskCustomFieldDefinitionSet
                .Include(d => d.ListValues)
                .Include(f => f.FieldValues)
                .Single(d => d.Id.Equals(definition.Id.Value));
            var snapshot = definition.GetSnapshot();
            // Stale values are removed before the snapshot is mapped onto the row, using the row's
            // current field values against the snapshot's list values.
            RemoveDeletedTaskCustomFieldValues(data.FieldValues, snapshot.Values);
            DataHelper.Map(data, snapshot);
        }

        private void RemoveDeletedTaskCustomFieldValues(ICollection<TaskCustomFieldValueData> fieldValues, IList<TaskCustomFieldDefinitionListValueSnapshot> values)
        {
            // A field value is removed when its list value id matches no list value left in the
            // snapshot. For example, if the snapshot keeps list values 1 and 2, a value pointing
            // at list value 3 is removed.
            IEnumerable<TaskCustomFieldValueData> unusedvalues = fieldValues.Where(v => !values.Any(v2 => v2.Id == v.TaskCustomFieldDefinitionListValueId));
            Context.TaskCustomFieldValueSet.RemoveRange(unusedvalues);
        }
        #endregion

        public virtual void Delete(TaskCustomFieldDefinition definition)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }
            // Field values referencing the definition are staged for removal before the definition
            // itself. The following Single throws if the definition row does not exist.
            Context.TaskCustomFieldValueSet.RemoveRange(Context.TaskCustomFieldValueSet.Where(t => t.TaskCustomFieldDefinitionId == definition.Id.Value));
            var data = Context.TaskCustomFieldDefinitionSet.Single(d => d.Id == definition.Id.Value);
            Context.TaskCustomFieldDefinitionSet.Remove(data);
        }
    }
}
