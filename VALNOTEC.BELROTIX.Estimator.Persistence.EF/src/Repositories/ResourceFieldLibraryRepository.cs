/*
 * Persists resource field libraries, their resource fields and each field's values through an
 * Entity Framework Core context, converting between domain objects and data rows by way of
 * snapshots. Reads load the library row, then its fields with their values, and split the values
 * into ordinary and conflicted lists by the Conflicted flag before the domain factory builds the
 * aggregate. Writes only stage changes on the shared context: Create adds everything, Update
 * reconciles stored fields and values against the snapshot by Id, and Delete removes the library
 * row; nothing here calls SaveChanges. Lookups fall back to entities the change tracker holds in
 * the Added state, so rows staged earlier in the same context are found before they are saved.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

#endregion

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Repository for the library aggregate; all work goes through the Context supplied by
    /// BaseContextProvider, so every change made here is saved or discarded together with the rest
    /// of that context's unit of work.
    /// </summary>
    public class ResourceFieldLibraryRepository : BaseContextProvider, IResourceFieldLibraryRepository
    {
        public ResourceFieldLibraryRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Looks the library up by its own Id in the database only, so a library that is merely
        /// staged by Create is not found here; returns null when no row matches and throws if more
        /// than one matches.
        /// </summary>
        public virtual async Task<ResourceFieldLibrary> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new System.ArgumentNullException(nameof(id));
            }

            var resourceFieldLibrary =
                await Context.ResourceFieldLibrarySet.SingleOrDefaultAsync(rf => rf.Id == id.Value);

            if (resourceFieldLibrary == null)
            {
                return null;
            }

            return ResourceFieldLibrary.Factory.CreateFrom(CreateResourceFieldLibraryDataSnapshot(resourceFieldLibrary));
        }

        /// <summary>
        /// Looks the library up by the proposal it belongs to, expecting at most one library per
        /// proposal, since SingleOrDefault throws on a second match.
        /// </summary>
        public virtual async Task<ResourceFieldLibrary> FindByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null)
            {
                throw new System.ArgumentNullException(nameof(proposalId));
            }

            var resourceFieldLibrary =
                await Context.ResourceFieldLibrarySet.SingleOrDefaultAsync(rf => rf.ProposalId == proposalId.Value);

            // When the database has no row, the change tracker is searched for a library added but
            // not yet saved for this proposal, so a caller that created a library and then looks
            // it up again in the same unit of work still gets it.
            if (resourceFieldLibrary == null)
            {
                resourceFieldLibrary = Context.ChangeTracker.Entries<ResourceFieldLibraryData>()
                    .SingleOrDefault(rf => rf.State == EntityState.Added &&
                                           rf.Entity.ProposalId == proposalId.Value)?.Entity;

                if (resourceFieldLibrary == null)
                {
                    return null;
                }
            }

            return ResourceFieldLibrary.Factory.CreateFrom(CreateResourceFieldLibraryDataSnapshot(resourceFieldLibrary));
        }

        /// <summary>
        /// Stages a new library and all of its fields and values as Added; the caller must save the
        /// context for them to be written.
        /// </summary>
        public virtual void Create(ResourceFieldLibrary data)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException(nameof(data));
            }

            var snapshot = data.GetSnapshot();

            Context.ResourceFieldLibrarySet.Add(snapshot.GetData());
            // Each field receives the domain library Id as its parent key, and its values are
            // attached through the field's Values collection, so they are staged together with the
            // field.
            CreateResourceFields(data.Id, snapshot);
        }

        /// <summary>
        /// Reconciles the stored fields and values with the aggregate's snapshot, then copies
        /// LastSync onto the library row.
        /// </summary>
        public virtual void Update(ResourceFieldLibrary data)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException(nameof(data));
            }

            // Checks the database first and then Added entries in the change tracker, so Update
            // also works on a library staged by Create and not yet saved.
            var resourceFieldLibrary = GetResourceFieldLibraryData(data.Id);

            // A library cannot be moved to another proposal; a snapshot whose proposal differs
            // from the stored one is rejected.
            if (resourceFieldLibrary.ProposalId != data.Proposal.Value)
            {
                throw new System.ArgumentException("Invalid argument", nameof(data.Proposal));
            }

            var snapshot = data.GetSnapshot();
            UpdateResourceFields(data.Id, snapshot);


            resourceFieldLibrary.LastSync = snapshot.LastSync;
            // A library still pending insertion is left in the Added state; calling Update on it
            // would mark it Modified, and it would no longer be inserted.
            if (Context.Entry(resourceFieldLibrary).State != EntityState.Added)
            {
                Context.ResourceFieldLibrarySet.Update(resourceFieldLibrary);
            }
        }

        /// <summary>
        /// Stages removal of the library row only after confirming the proposal matches; fields and
        /// values are not removed explicitly here.
        /// </summary>
        public virtual void Delete(ResourceFieldLibrary data)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException(nameof(data));
            }

            // Single throws when the library is not in the database, so a library that is only
            // staged cannot be deleted through this path.
            var resourceFieldLibrary = Context.ResourceFieldLibrarySet.Single(rf => rf.Id == data.Id.Value);

            if (resourceFieldLibrary.ProposalId != data.Proposal.Value)
            {
                throw new System.ArgumentException("Invalid argument", nameof(data.Proposal));
            }

            Context.ResourceFieldLibrarySet.Remove(resourceFieldLibrary);
        }

        /// <summary>
        /// Returns null when neither the database nor the Added entries hold a library with this
        /// Id.
        /// </summary>
        private ResourceFieldLibraryData GetResourceFieldLibraryData(System.Guid libraryId)
        {
            //FIRST from the db
            var resourceFieldLibrary = Context.ResourceFieldLibrarySet.SingleOrDefault(rf => rf.Id == libraryId);

            if (resourceFieldLibrary == null)
            {
                //SECOND from the ChangeTracker
                resourceFieldLibrary = Context.ChangeTracker.Entries<ResourceFieldLibraryData>()
                    .SingleOrDefault(rf => rf.State == EntityState.Added && rf.Entity.Id == libraryId)?.Entity;
            }

            return resourceFieldLibrary;
        }

        /// <summary>
        /// Builds the snapshot the domain factory consumes, adding every field with its values
        /// partitioned by the stored Conflicted flag.
        /// </summary>
        private ResourceFieldLibrarySnapshot CreateResourceFieldLibraryDataSnapshot(
            ResourceFieldLibraryData resourceFieldLibrary)
        {
            var snapshot = resourceFieldLibrary.GetSnapshot();

            var resourceFields = this.GetResourceFields(resourceFieldLibrary.Id);

            snapshot.ResourceFields = resourceFields.Select(rf =>
            {
                var resourceFieldSnapshot = rf.GetSnapshot();

                // Each value goes into exactly one list: Conflicted false goes to Values and true
                // goes to ConflictedValues, which mirrors how CreateResourceFieldValues and
                // UpdateResourceFieldValues write the flag.
                resourceFieldSnapshot.Values = rf.Values
                    .Where(v => !v.Conflicted)
                    .Select(v => v.GetSnapshot()).ToList();

                resourceFieldSnapshot.ConflictedValues = rf.Values
                    .Where(v => v.Conflicted)
                    .Select(v => v.GetSnapshot()).ToList();

                return resourceFieldSnapshot;
            }).ToList();

            return snapshot;
        }

        /// <summary>
        /// Returns the fields of a library with their values eagerly loaded; the result is a
        /// deferred query that the caller enumerates.
        /// </summary>
        private IEnumerable<ResourceFieldData> GetResourceFields(System.Guid resourceFieldLibraryId)
        {
            var query = Context.ResourceFieldSet
                .Include(rf => rf.Values)
                .Where(rf => rf.ResourceFieldLibraryId == resourceFieldLibraryId);

            // The fallback to tracked Added fields is used only when the database holds no field
            // for this library, so a library with saved fields never mixes in staged ones here.
            if (query == null || !query.Any())
            {
                query = Context.ChangeTracker.Entries<ResourceFieldData>()
                    .Where(rf => rf.State == EntityState.Added &&
                                 rf.Entity.ResourceFieldLibraryId == resourceFieldLibraryId)
                    .Select(rf => rf.Entity).AsQueryable();
            }

            return query;
        }

        /// <summary>
        /// A snapshot with no field list stages no fields; an empty list stages an empty range.
        /// </summary>
        private void CreateResourceFields(EntityId resourceFieldLibraryId, ResourceFieldLibrarySnapshot snapshot)
        {
            if (snapshot.ResourceFields == null)
            {
                return;
            }

            var resourceFields = snapshot.ResourceFields.Select(rf =>
            {
                var resourceFieldData = rf.GetData();

                resourceFieldData.ResourceFieldLibraryId = resourceFieldLibraryId;

                resourceFieldData.Values = CreateResourceFieldValues(rf);

                return resourceFieldData;
            }).ToList();

            Context.ResourceFieldSet.AddRange(resourceFields);
        }

        /// <summary>
        /// Builds value rows for one field, ordinary values first and then conflicted ones, each
        /// pointing at the field's Id.
        /// </summary>
        private IList<ResourceFieldValueData> CreateResourceFieldValues(ResourceFieldSnapshot snapshot)
        {
            var values = new List<ResourceFieldValueData>();

            values.AddRange(snapshot.Values.Select(v =>
            {
                var valueData = v.GetData();

                valueData.ResourceFieldId = snapshot.Id;

                return valueData;
            }));

            // Conflicted values are forced to Conflicted true; ordinary values keep whatever flag
            // GetData produced.
            values.AddRange(snapshot.ConflictedValues.Select(v =>
            {
                var valueData = v.GetData();

                valueData.ResourceFieldId = snapshot.Id;

                valueData.Conflicted = true;

                return valueData;
            }));

            return values;
        }

        /// <summary>
        /// Three-way reconciliation by Id. Example: stored fields A, B and C with snapshot fields A
        /// and D give A mapped and its values reconciled, D added with its values, and B and C
        /// deleted.
        /// </summary>
        private void UpdateResourceFields(EntityId libraryId, ResourceFieldLibrarySnapshot snapshot)
        {
            // Tracked fields, including ones that are Added and not yet in the database, are
            // combined with database rows; the resulting dictionary is keyed by field Id and
            // shrinks as snapshot fields are matched.
            var resourceFields = Context.ResourceFieldSet.Local.Where(v => v.ResourceFieldLibraryId == libraryId.Value)
                .Union(Context.ResourceFieldSet.Where(v => v.ResourceFieldLibraryId == libraryId.Value),
                    new ResourceFieldDataComparer())
                .ToDictionary(v => v.Id);

            var resourceFielsToAdd = new List<ResourceFieldData>();
            var resourceFieldsToUpdate = new List<ResourceFieldData>();

            foreach (var rfs in snapshot.ResourceFields)
            {
                ResourceFieldData resourceField;
                if (resourceFields.TryGetValue(rfs.Id, out resourceField))
                {
                    // The field is queued for an update only when Map returns true; its values are
                    // reconciled either way.
                    if (resourceField.Map(rfs))
                    {
                        resourceFieldsToUpdate.Add(resourceField);
                    }

                    this.UpdateResourceFieldValues(resourceField.Id, rfs);
                    // Removing the matched Id leaves in the dictionary only fields absent from the
                    // snapshot, which are deleted below.
                    resourceFields.Remove(rfs.Id);
                }
                else
                {
                    resourceField = rfs.GetData();

                    resourceField.ResourceFieldLibraryId = libraryId.Value;
                    resourceField.Values = CreateResourceFieldValues(rfs);

                    resourceFielsToAdd.Add(resourceField);
                }
            }

            if (resourceFielsToAdd.Count > 0)
            {
                Context.ResourceFieldSet.AddRange(resourceFielsToAdd);
            }

            if (resourceFieldsToUpdate.Count > 0)
            {
                // Fields still pending insertion are skipped, so they stay Added instead of being
                // marked Modified.
                Context.ResourceFieldSet.UpdateRange(resourceFieldsToUpdate.Where(f => Context.Entry(f).State != EntityState.Added));
            }

            // Info rows in the six related sets that reference a removed field's Id are staged for
            // removal along with the fields themselves.
            if (resourceFields.Count > 0)
            {
                this.Context.DefaultResourceFieldInfoSet.RemoveRange(
                    this.Context.DefaultResourceFieldInfoSet.Where(drf =>
                        resourceFields.Keys.Any(k => k == drf.ResourceFieldId)));

                this.Context.DefaultTravelResourceFieldInfoSet.RemoveRange(
                    this.Context.DefaultTravelResourceFieldInfoSet.Where(drf =>
                        resourceFields.Keys.Any(k => k == drf.ResourceFieldId)));

                this.Context.DefaultTravelExpenseResourceFieldInfoSet.RemoveRange(
                    this.Context.DefaultTravelExpenseResourceFieldInfoSet.Where(drf =>
                        resourceFields.Keys.Any(k => k == drf.ResourceFieldId)));

                this.Context.AliasResourceFieldInfoSet.RemoveRange(
                    this.Context.AliasResourceFieldInfoSet.Where(rfi =>
                        resourceFields.Keys.Any(k => k == rfi.ResourceFieldId)));

                this.Context.TravelResourceFieldInfoSet.RemoveRange(
                    this.Context.TravelResourceFieldInfoSet.Where(rfi =>
                        resourceFields.Keys.Any(k => k == rfi.ResourceFieldId)));

                this.Context.TravelExpenseResourceFieldInfoSet.RemoveRange(
                    this.Context.TravelExpenseResourceFieldInfoSet.Where(rfi =>
                        resourceFields.Keys.Any(k => k == rfi.ResourceFieldId)));

                Context.ResourceFieldSet.RemoveRange(resourceFields.Values);
            }
        }

        /// <summary>
        /// Same reconciliation as for fields, applied to one field's values, and it also moves
        /// values between the ordinary and conflicted states.
        /// </summary>
        private void UpdateResourceFieldValues(EntityId resourceFieldId, ResourceFieldSnapshot snapshot)
        {
            // Tracked values, including Added ones, are combined with database rows into a
            // dictionary keyed by value Id.
            var values = Context.ResourceFieldValueSet.Local.Where(v => v.ResourceFieldId == resourceFieldId.Value)
                .Union(Context.ResourceFieldValueSet.Where(v => v.ResourceFieldId == resourceFieldId.Value),
                    new ResourceFieldValueDataComparer())
                .ToDictionary(v => v.Id);

            var valuesToAdd = new List<ResourceFieldValueData>();
            var valuesToUpdate = new List<ResourceFieldValueData>();

            foreach (var rfvs in snapshot.Values)
            {
                ResourceFieldValueData resourceFieldValue;
                if (values.TryGetValue(rfvs.Id, out resourceFieldValue))
                {
                    // A stored value is rewritten when its data changed or it was conflicted
                    // before. Example: a value stored with Conflicted true that arrives in the
                    // ordinary list with unchanged data has Map return false, yet it is still
                    // cleared and queued.
                    if (resourceFieldValue.Map(rfvs) || resourceFieldValue.Conflicted)
                    {
                        resourceFieldValue.Conflicted = false;
                        valuesToUpdate.Add(resourceFieldValue);
                    }

                    values.Remove(rfvs.Id);
                }
                else
                {
                    resourceFieldValue = rfvs.GetData();

                    resourceFieldValue.ResourceFieldId = resourceFieldId.Value;

                    valuesToAdd.Add(resourceFieldValue);
                }
            }

            // Conflicted values are matched against the values the ordinary loop has not already
            // claimed.
            foreach (var rfvss in snapshot.ConflictedValues)
            {
                ResourceFieldValueData resourceField;
                if (values.TryGetValue(rfvss.Id, out resourceField))
                {
                    // The reverse move: a value that changed, or was not conflicted before, is
                    // flagged Conflicted and queued.
                    if (resourceField.Map(rfvss) || !resourceField.Conflicted)
                    {
                        resourceField.Conflicted = true;
                        valuesToUpdate.Add(resourceField);
                    }

                    values.Remove(rfvss.Id);
                }
                else
                {
                    resourceField = rfvss.GetData();

                    resourceField.ResourceFieldId = resourceFieldId.Value;

                    resourceField.Conflicted = true;

                    valuesToAdd.Add(resourceField);
                }
            }

            if (valuesToAdd.Count > 0)
            {
                Context.ResourceFieldValueSet.AddRange(valuesToAdd);
            }

            if (valuesToUpdate.Count > 0)
            {
                // Values still pending insertion are left Added instead of being marked Modified.
                Context.ResourceFieldValueSet.UpdateRange(valuesToUpdate.Where(v => Context.Entry(v).State != EntityState.Added));
            }

            // Values absent from both snapshot lists are deleted together with the info rows in
            // the six related sets that reference them by value Id.
            if (values.Count > 0)
            {
                this.Context.DefaultResourceFieldInfoSet.RemoveRange(
                    this.Context.DefaultResourceFieldInfoSet.Where(drf =>
                        values.Keys.Any(k => k == drf.ResourceFieldValueId)));

                this.Context.DefaultTravelResourceFieldInfoSet.RemoveRange(
                    this.Context.DefaultTravelResourceFieldInfoSet.Where(drf =>
                        values.Keys.Any(k => k == drf.ResourceFieldValueId)));

                this.Context.DefaultTravelExpenseResourceFieldInfoSet.RemoveRange(
                    this.Context.DefaultTravelExpenseResourceFieldInfoSet.Where(drf =>
                        values.Keys.Any(k => k == drf.ResourceFieldValueId)));

                this.Context.AliasResourceFieldInfoSet.RemoveRange(
                    this.Context.AliasResourceFieldInfoSet.Where(rfi =>
                        values.Keys.Any(k => k == rfi.ResourceFieldValueId)));

                this.Context.TravelResourceFieldInfoSet.RemoveRange(
                    this.Context.TravelResourceFieldInfoSet.Where(rfi =>
                        values.Keys.Any(k => k == rfi.ResourceFieldValueId)));

                this.Context.TravelExpenseResourceFieldInfoSet.RemoveRange(
                    this.Context.TravelExpenseResourceFieldInfoSet.Where(rfi =>
                        values.Keys.Any(k => k == rfi.ResourceFieldValueId)));

                Context.ResourceFieldValueSet.RemoveRange(values.Values);
            }
        }

        /// <summary>
        /// Equality used by Union to merge tracked fields with database fields: two entries are
        /// equal when they are the same reference or share both Id and library Id, and a null never
        /// equals a non-null.
        /// </summary>
        private class ResourceFieldDataComparer : IEqualityComparer<ResourceFieldData>
        {
            public bool Equals(ResourceFieldData x, ResourceFieldData y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                {
                    return false;
                }

                return x.Id == y.Id && x.ResourceFieldLibraryId == y.ResourceFieldLibraryId;
            }

            /// <summary>
            /// The hash comes from the entity's own GetHashCode, which Union checks before it calls
            /// Equals.
            /// </summary>
            public int GetHashCode(ResourceFieldData obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Matches values the same way, by reference or by Id plus owning field Id; the hash again
        /// comes from the entity's own GetHashCode.
        /// </summary>
        private class ResourceFieldValueDataComparer : IEqualityComparer<ResourceFieldValueData>
        {
            public bool Equals(ResourceFieldValueData x, ResourceFieldValueData y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                {
                    return false;
                }

                return x.Id == y.Id && x.ResourceFieldId == y.ResourceFieldId;
            }

            public int GetHashCode(ResourceFieldValueData obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
