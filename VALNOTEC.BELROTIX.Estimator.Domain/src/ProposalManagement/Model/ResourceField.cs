/*
 * Models a proposal's resource field as a data type, a non-negative position and two sets of named
 * values keyed by id: the active ones and the conflicted ones. Sync matches the active values to
 * incoming sync data by case-insensitive name. It updates values that match, brings back
 * conflicted values of the same name under their old id, and moves active values the source no
 * longer lists into the conflicted set. Snapshots carry both sets out. The nested factory rebuilds
 * fields from snapshots, copies them with relocated ids, or creates them from sync data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{

    public sealed class ResourceField : DataBaseEntity
    {
        private StandardName dataType;
        private Position position;

        private IDictionary<EntityId, ResourceFieldValue> values;
        /// <summary>
        /// Holds values that a sync found no source entry for, so a later sync that lists the same
        /// name again can restore them under their original id.
        /// </summary>
        private IDictionary<EntityId, ResourceFieldValue> conflictedValues;

        /// <summary>
        /// Rejects a null data type and a negative position. Both value sets start empty; the
        /// factories fill them through object initializers after this constructor runs.
        /// </summary>
        private ResourceField(EntityId id, StandardName name, StandardName dataType, int position)
            :base(id, name)
        {
            this.dataType = dataType ?? throw new ArgumentNullException(nameof(dataType));
            if (position < 0) 
            {
                throw new IndexOutOfRangeException(nameof(position));
            }

            this.position = position;

            this.values = new Dictionary<EntityId, ResourceFieldValue>();
            this.conflictedValues = new Dictionary<EntityId, ResourceFieldValue>();
        }

        public StandardName DataType => this.dataType;

        public Position Position => this.position;

        /// <summary>
        /// Looks in the active values first, so a name present in both sets reports the active
        /// value with the conflict flag false. Returns null when neither set holds the name.
        /// </summary>
        public ResourceFieldInfo GetResourceFieldInfo(SpecialFieldValueName valueName)
        {
            var valueData = GetValueBy(valueName);
            if (valueData != null)
            {
                return ResourceFieldInfo.Create(id, valueData.Id, false);
            }

            valueData = GetConflictedValueBy(valueName);
            if (valueData != null)
            {
                return ResourceFieldInfo.Create(id, valueData.Id, true);
            }

            return null;
        }

        #region Values
        public bool HasValues => values.Count > 0;

        public IEnumerable<ResourceFieldValue> GetValues() => values.Values;
                
        public ResourceFieldValue GetValueBy(EntityId id) 
            => values.TryGetValue(id, out var value) ? value : null;

        /// <summary>
        /// Compares names ignoring case with the invariant culture, so "Total" and "TOTAL" find the
        /// same value; if several match, the first in dictionary order wins.
        /// </summary>
        public ResourceFieldValue GetValueBy(SpecialFieldValueName name)
            => values.Values.FirstOrDefault(e =>
                string.Equals(e.Name, name, StringComparison.InvariantCultureIgnoreCase));

        /// <summary>
        /// Replaces the whole active set; ToDictionary throws if two values share an id.
        /// </summary>
        public void Load(IEnumerable<ResourceFieldValue> values)
            => this.values = values.ToDictionary(e => e.Id);

        #endregion

        #region Conflicted Values
        public bool HasConflictedValues => conflictedValues.Count > 0;

        public IEnumerable<ResourceFieldValue> GetConflictedValues() => conflictedValues.Values;
        
        public ResourceFieldValue GetConflictedValueBy(EntityId id) 
            => conflictedValues.TryGetValue(id, out var value) ? value : null;

        /// <summary>
        /// This lookup compares through the ValueObject equality operator, not the case-insensitive
        /// string comparison used for active values.
        /// </summary>
        public ResourceFieldValue GetConflictedValueBy(SpecialFieldValueName name)
            => conflictedValues.Values.FirstOrDefault(e =>
                (ValueObject<SpecialFieldValueName>)e.Name == (ValueObject<SpecialFieldValueName>)name);

        /// <summary>
        /// Dictionary.Add throws if a value with this id is already in the conflicted set.
        /// </summary>
        public void AddConflictedValue(ResourceFieldValue data)
            => conflictedValues.Add(data.Id, data);

        /// <summary>
        /// Skips ids that are not in the conflicted set without any error.
        /// </summary>
        public void RemoveConflictedValues(IEnumerable<EntityId> unusedIds)
        {
            foreach(var id in unusedIds) 
            {
                conflictedValues.Remove(id);
            }
        }
        #endregion

        #region Sync
        public void Sync(StandardName dataType, 
            Position position, IEnumerable<ResourceFieldValueSyncDTO> sourceValueData)
        {
            // Both checks run before anything is assigned, so a rejected call leaves the field
            // unchanged.
            if ((int)position < 0) 
            {
                throw new IndexOutOfRangeException(nameof(position));
            }
            if (sourceValueData == null) 
            {
                throw new ArgumentNullException(nameof(sourceValueData));
            }

            ResourceFieldValue value;
            // The data type may change only while there are no active values; if values exist, a
            // different type throws before any state changes.
            if (this.dataType != (ValueObject<StandardName>)dataType && values.Any())
            {
                throw new InvalidOperationException("Values not empty");
            }
            this.dataType = dataType ?? throw new ArgumentNullException(nameof(dataType));
            this.position = position;

            // Works on a copy and removes each matched value from it, so a second source entry
            // with the same name cannot match that value again and falls through to the conflicted
            // or new branch.
            var currentDataValues = values.Values.OrderBy(v => v.Name.Value).ToList();
            var sortedSourceData = sourceValueData.OrderBy(sv => sv.Name.Value);
            foreach (var sourceValue in sortedSourceData) 
            {
                value = currentDataValues
                    .FirstOrDefault(cv => string.Equals(cv.Name, sourceValue.Name, StringComparison.InvariantCultureIgnoreCase));
                
                if (value != null)
                {
                    this.values[value.Id].Sync(sourceValue.Description);
                    currentDataValues.Remove(value);
                }
                else
                {
                    // A source name missing from the active set may belong to a value that an
                    // earlier sync moved aside. That value is rebuilt under its old id with the
                    // source's name and description, then removed from the conflicted set.
                    var valueOld = GetConflictedValueBy(sourceValue.Name);
                    if (valueOld != null)
                    {                        
                        this.values.Add(valueOld.Id, 
                            ResourceFieldValue.Factory.Create(valueOld.Id, 
                            sourceValue.Name, sourceValue.Description));

                        conflictedValues.Remove(valueOld.Id);
                    }
                    else 
                    {
                        var newValue = ResourceFieldValue.Factory.CreateFrom(sourceValue);
                        this.values.Add(newValue.Id, newValue);
                    }
                }
            }

            // Runs after the loop, so restored and newly created values count as present. For
            // example, with active A and B and source a and C, A is updated, C is added and B
            // moves to the conflicted values.
            var newConflictedData = GetNewConflictedData(sortedSourceData.ToList());
            foreach (var conflictedValue in newConflictedData)
            {
                conflictedValues.Add(conflictedValue.Id, conflictedValue);
                values.Remove(conflictedValue.Id);
            }
            
            RaiseOnChanged();
        }

        /// <summary>
        /// Pairs each active value with the first unused source entry of the same name, ignoring
        /// case. Each match is removed from the list so one entry covers only one value, and
        /// unmatched values are returned. The caller passes a fresh list, so these removals do not
        /// change its data.
        /// </summary>
        private List<ResourceFieldValue> GetNewConflictedData(IList<ResourceFieldValueSyncDTO> sourceData)
        {
            var result = new List<ResourceFieldValue>();

            var currentDataValues = values.Values.OrderBy(v => v.Name.Value).ToList();
            foreach (var value in currentDataValues)
            {
                var sourceValue = sourceData.FirstOrDefault(v => string.Equals(v.Name, value.Name, StringComparison.InvariantCultureIgnoreCase));
                if (sourceValue != null)
                {
                    sourceData.Remove(sourceValue);
                    continue;
                }

                result.Add(value);
            }

            return result;
        }
        #endregion

        #region Snapshot
        /// <summary>
        /// Includes both sets, so CreateFrom(snapshot) also restores the conflicted values.
        /// </summary>
        public ResourceFieldSnapshot GetSnapshot() => new ResourceFieldSnapshot
        {
            Id = id.Value,
            Name = Name.Value,
            DataType = dataType,
            Position = position,
            Values = values.Values
                .Select(r => r.GetSnapshot()).ToList(),
            ConflictedValues = conflictedValues.Values
                .Select(r => r.GetSnapshot()).ToList()
        };
        #endregion

        public static class Factory 
        {
            public static ResourceField Create(EntityId id, StandardName name, StandardName dataType, Position position) 
                => new ResourceField(id, name, dataType, (int)position);

            public static ResourceField CreateFrom(ResourceFieldSnapshot snapshot) => snapshot == null ? throw new ArgumentNullException(nameof(snapshot))
                : new ResourceField(snapshot.Id, snapshot.Name, snapshot.DataType, snapshot.Position)
                {
                    values = snapshot.Values
                        .Select(v => ResourceFieldValue.Factory.CreateFrom(v)).ToDictionary(v => v.Id),
                    conflictedValues = snapshot.ConflictedValues
                        .Select(v => ResourceFieldValue.Factory.CreateFrom(v)).ToDictionary(v => v.Id),
                };
            
            /// <summary>
            /// Gets the copy's id from the relocator's resource field mapping and copies every
            /// value through the relocator, keeping the split between active and conflicted values.
            /// </summary>
            public static ResourceField CopyFrom(ResourceField source, ProposalRelocator relocator)
            {
                if (source == null) 
                {
                    throw new ArgumentNullException(nameof(source));
                }
                if (relocator == null) 
                {
                    throw new ArgumentNullException(nameof(relocator));
                }

                var newId = relocator.SourceData.ResourceFields.Relocate(source.Id.Value);
                return new ResourceField(new EntityId(newId), source.Name, source.DataType, (int)source.Position)
                {
                    values = source.GetValues()
                        .Select(v => ResourceFieldValue.Factory.CopyFrom(v, relocator)).ToDictionary(v => v.Id),
                    conflictedValues = source.GetConflictedValues()
                        .Select(v => ResourceFieldValue.Factory.CopyFrom(v, relocator)).ToDictionary(v => v.Id)
                };
            }

            /// <summary>
            /// Uses a newly generated id and fills only the active values; the conflicted set stays
            /// empty as the constructor left it.
            /// </summary>
            public static ResourceField CreateFrom(ResourceFieldSyncDTO dto)
                => dto == null ? throw new ArgumentNullException(nameof(dto))
                    : new ResourceField(EntityId.NextId(), dto.Name, dto.DataType, (int)dto.Position)
                    {
                        values = dto.Values
                            .Select(v => ResourceFieldValue.Factory.CreateFrom(v)).ToDictionary(v => v.Id),
                    };
        }
    }
}
