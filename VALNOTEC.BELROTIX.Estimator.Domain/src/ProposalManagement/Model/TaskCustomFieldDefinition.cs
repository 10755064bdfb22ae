/*
 * Aggregate root for one proposal's custom task field: it holds a name, a Text or Date type, a
 * sort order, a byte position and a required flag, and, for Text fields, a list of named values.
 * Rename and the Update methods return early when nothing changes; otherwise they set state, may
 * record a domain event and call RaiseOnChanged. listValues is keyed by value id, while the
 * separate keys set enforces name uniqueness, so every add, rename or delete updates both. The
 * nested Factory's Create methods record a Created event, and the Import methods and CreateFrom
 * build without events, CreateFrom reading a snapshot like the one GetSnapshot produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model {
    public sealed class TaskCustomFieldDefinition : AggregateRoot, IPositionProvider {
        private EntityId proposal;
        private TaskCustomFieldName name;
        private TaskCustomFieldDataType dataType;
        /// <summary>
        /// Meaningful only for Text; the factory methods and UpdateDataType set Alphabetic for
        /// Date.
        /// </summary>
        private TaskCustomFieldSortOrder sortOrder;
        /// <summary>
        /// A byte, so positions run from 0 to 255; IPositionProvider exposes it as an int.
        /// </summary>
        private byte position;
        private bool required;
        private IDictionary<EntityId, TaskCustomFieldDefinitionListValue> listValues;
        private HashSet<SpecialFieldValueKeyName> keys;//listValues は名称の大文字小文字を区別したままになってしまうのでハッシュを作成して別で管理する必要がある

        private TaskCustomFieldDefinition(EntityId id, EntityId proposal, TaskCustomFieldName name, TaskCustomFieldDataType dataType, byte position, bool required) : base(id) {
            this.proposal = proposal;
            this.name = name;
            this.dataType = dataType;
            this.position = position;
            this.required = required;

            this.listValues = new Dictionary<EntityId, TaskCustomFieldDefinitionListValue>();
            this.keys = new HashSet<SpecialFieldValueKeyName>();
        }

        public EntityId Proposal { get { return this.proposal; } }
        public TaskCustomFieldName Name { get { return this.name; } }
        public TaskCustomFieldDataType DataType { get { return this.dataType; } }
        /// <summary>
        /// Throws for Date fields instead of returning the forced Alphabetic order.
        /// </summary>
        public TaskCustomFieldSortOrder SortOrder { get { this.ValidateTextSupport(); return this.sortOrder; } }
        public byte Position { get { return this.position; } }
        public bool Required { get { return this.required; } }

        public bool IsText { get { return this.dataType == TaskCustomFieldDataType.Text; } }
        public bool HasValues { get { return this.listValues.Count > 0; } }
        /// <summary>
        /// Throws for Date fields, while GetValues below returns the same collection without that
        /// check.
        /// </summary>
        public IEnumerable<TaskCustomFieldDefinitionListValue> Values { get { this.ValidateTextSupport(); return this.listValues.Values; } }

        public void Rename(TaskCustomFieldName newName) {
            if (newName == null) {throw new ArgumentNullException(nameof(newName)); }
            // Uses the name type's == operator; an equal name skips both the assignment and the
            // change notification.
            if (this.name == newName) return;

            this.name = newName;
            this.RaiseOnChanged();
        }
        public void UpdateSortOrder(TaskCustomFieldSortOrder newSortOrder) {
            // The guard runs first, so a Date field throws even when the requested order equals
            // the current one.
            this.ValidateTextSupport();
            if (this.sortOrder == newSortOrder) return;

            this.sortOrder = newSortOrder;
            this.RaiseOnChanged();
        }
        /// <summary>
        /// Switching type is refused while list values exist, so Date fields never keep values.
        /// Switching to Date forces Alphabetic; switching back to Text keeps Alphabetic until
        /// UpdateSortOrder is called.
        /// </summary>
        public void UpdateDataType(TaskCustomFieldDataType newDataType) {
            // An unchanged type returns before the values check, so setting the same type never
            // throws.
            if (this.dataType == newDataType) return;
            if (this.HasValues) {throw new CustomTaskFieldDataTypeHasValuesException(this); }

            this.dataType = newDataType;
            if (newDataType == TaskCustomFieldDataType.Date) {this.sortOrder = TaskCustomFieldSortOrder.Alphabetic;}

        this.RaiseOnChanged();
    }
        public void UpdatePosition(byte newPosition) {
            if (this.position == newPosition) return;

            // The previous position is saved before it is overwritten, because the event receives
            // the definition, which already holds the new position, together with this old value.
            byte oldPosition = this.position;
            this.position = newPosition;
            this.Record(new DomainEvents.CustomTaskFieldDefinitionPositionUpdated(this, oldPosition));
            this.RaiseOnChanged();
        }
        public void UpdateRequired(bool newRequired) {
            if (this.required == newRequired) return;

            this.required = newRequired;
            this.RaiseOnChanged();
        }
        
        /// <summary>
        /// Guard shared by SortOrder, Values, UpdateSortOrder and most of the value operations.
        /// </summary>
        private void ValidateTextSupport() { //DateTypeの場合は処理を行わない
            if (!this.IsText) {throw new InvalidCustomTaskFieldTextSupportException(this);}
        }
        public void AddValue(TaskCustomFieldDefinitionListValue value) {
            this.ValidateTextSupport();
            if (value == null) {throw new ArgumentNullException(nameof(value)); }

            // Adding to keys first both detects a duplicate name and reserves it; if this throws,
            // listValues is untouched.
            if (!this.keys.Add(value.Name)) {throw new DuplicatedCustomTaskFieldValueException(this, value.Name); }

            this.listValues.Add(value.Id, value);
            this.Record(new DomainEvents.CustomTaskFieldDefinitionValueAdded(this, value));
            this.RaiseOnChanged();
        }
        /// <summary>
        /// Same checks and bookkeeping as AddValue, but it records no event and does not call
        /// RaiseOnChanged.
        /// </summary>
        public void ImportValue(TaskCustomFieldDefinitionListValue value) {
            this.ValidateTextSupport();
            if (value == null) {throw new ArgumentNullException(nameof(value)); }

            if (!this.keys.Add(value.Name)) {throw new DuplicatedCustomTaskFieldValueException(this, value.Name); }

            this.listValues.Add(value.Id, value);
        }
        public void RenameValue(EntityId id, SpecialFieldValueName newName) { 
            TaskCustomFieldDefinitionListValue value = null;

            this.ValidateTextSupport();
            if (id == null) {throw new ArgumentNullException(nameof(id)); }
            if (newName == null) {throw new ArgumentNullException(nameof(newName)); }

            // The id is looked up before keys is touched, so an unknown id leaves both collections
            // unchanged.
            if (!this.listValues.TryGetValue(id, out value)) {
                throw new CustomTaskFieldValueNotFoundException(id);
            }
            // The new name is reserved before the old one is released, so a clash with another
            // value throws while keys and the value are still unchanged.
            if (!this.keys.Add(newName)) {throw new DuplicatedCustomTaskFieldValueException(this, newName); }

            this.keys.Remove(value.Name);

            value.Rename(newName);
            this.listValues[id] = value;
            this.Record(new DomainEvents.CustomTaskFieldDefinitionValueRenamed(this, value));
            this.RaiseOnChanged();
        }
        public void DeleteValue(EntityId id) {
            this.ValidateTextSupport();
            TaskCustomFieldDefinitionListValue value = null;

            if (id == null) {throw new ArgumentNullException(nameof(id)); }

            if (!this.listValues.TryGetValue(id, out value)) {
                throw new CustomTaskFieldValueNotFoundException(id);
            }
            // Both collections are updated together; no removal event is recorded here, that is
            // done by OnDeleteValue.
            this.listValues.Remove(id);
            this.keys.Remove(value.Name);
            this.RaiseOnChanged();
        }
        /// <summary>
        /// Only records the removal event; it neither checks nor changes listValues, so it can be
        /// called for a value that DeleteValue has already removed.
        /// </summary>
        public void OnDeleteValue(TaskCustomFieldDefinitionListValue value) { // adaptee氏に定義されたListValueを引数として、deleteイベント実行させる。
            this.Record(new DomainEvents.CustomTaskFieldDefinitionValueRemoved(this, value));
        }

        public TaskCustomFieldDefinitionListValue GetValueBy(EntityId id) {
            this.ValidateTextSupport();
            TaskCustomFieldDefinitionListValue value;
            // Unlike FindValue, a missing id throws CustomTaskFieldValueNotFoundException instead
            // of returning null.
            if (!this.listValues.TryGetValue(id, out value)) {
                throw new CustomTaskFieldValueNotFoundException(id);
            }
            return value;
        }
        public TaskCustomFieldDefinitionListValue FindValue(EntityId id) {
            this.ValidateTextSupport();
            TaskCustomFieldDefinitionListValue value = null;
            this.listValues.TryGetValue(id, out value);
            return value;
        }
        public TaskCustomFieldDefinitionListValue FindValue(SpecialFieldValueName name) {
            this.ValidateTextSupport();
            // A linear scan with invariant-culture, case-insensitive matching, so "phase" finds a
            // value stored as "PHASE"; it returns null when nothing matches.
            return this.listValues.Values.FirstOrDefault(v => v.Name.Value.Equals(name.Value, StringComparison.InvariantCultureIgnoreCase));
        }
        public IEnumerable<TaskCustomFieldDefinitionListValue> GetValues() {return this.listValues.Values; }

        #region flatterer

        /// <summary>
        /// Reads the sortOrder field directly, bypassing the Date check in the SortOrder property;
        /// list values are added only for Text fields.
        /// </summary>
        public TaskCustomFieldDefinitionSnapshot GetSnapshot() {
            var snapshot = new TaskCustomFieldDefinitionSnapshot();
            snapshot.Id = this.id;
            snapshot.Proposal = this.proposal;
            snapshot.Name = this.name.Value;
            snapshot.DataType = this.dataType;
            snapshot.Position = this.position;
            snapshot.Required = this.required;
            snapshot.SortOrder = this.sortOrder;

            if (this.IsText) {
                foreach (var value in this.listValues.Values) {
                    snapshot.Values.Add(value.GetSnapshot());
                }
            }

            return snapshot;
        }

        #region IPositionsProvider
        /// <summary>
        /// Explicit implementation, so these members are reachable only through an
        /// IPositionProvider reference; Increase and Decrease change position without any event or
        /// change notification.
        /// </summary>
        int IPositionProvider.Position { get { return this.position; } }
        void IPositionProvider.Increase() {
            // position is a byte, so ++ at 255 would wrap to 0; this check throws instead.
            if (this.position == 255) {throw new InvalidOperationException();}
            this.position++;
        }
        void IPositionProvider.Decrease() { this.position--; }



        #endregion IPositionsProvider

        /// <summary>
        /// Records the reorder event only and changes no state.
        /// </summary>
        public void OnReOrdered() {
            this.Record(new DomainEvents.CustomTaskFieldDefinitionReordered(this));
        }

        #endregion flatterer

        /// <summary>
        /// The callback runs before the Deleted event is recorded, so if it throws, no event is
        /// recorded; a null callback is skipped.
        /// </summary>
        public static void Delete(TaskCustomFieldDefinition definition, Action<TaskCustomFieldDefinition> onDelete) {
            if (definition == null) {throw new ArgumentNullException(nameof(definition)); }

            onDelete?.Invoke(definition);
            definition.Record(new DomainEvents.CustomTaskFieldDefinitionDeleted(definition));
        }

        #region Factory
        public static class Factory {
            public static TaskCustomFieldDefinition CreateTextDefinition(EntityId id, EntityId proposalId, TaskCustomFieldName name, TaskCustomFieldSortOrder sortOrder, byte position, bool required) {
                // The object initializer sets sortOrder after the constructor runs, because the
                // constructor does not take it.
                var definition = new TaskCustomFieldDefinition(id, proposalId, name, TaskCustomFieldDataType.Text,position, required) { sortOrder = sortOrder };
                definition.Record(new DomainEvents.CustomTaskFieldDefinitionCreated(definition));
                return definition;
            }
            public static TaskCustomFieldDefinition CreateDateDefinition(EntityId id, EntityId proposalId, TaskCustomFieldName name, byte position, bool required) {
                var definition = new TaskCustomFieldDefinition(id, proposalId, name, TaskCustomFieldDataType.Date,position, required) { sortOrder = TaskCustomFieldSortOrder.Alphabetic };
                definition.Record(new DomainEvents.CustomTaskFieldDefinitionCreated(definition));
                return definition;
            }

            /// <summary>
            /// For a Date snapshot, the stored sort order and any values are ignored and Alphabetic
            /// is forced. For Text, keys and listValues are filled directly, bypassing AddValue's
            /// duplicate check and events, and no Created event is recorded.
            /// </summary>
            public static TaskCustomFieldDefinition CreateFrom(TaskCustomFieldDefinitionSnapshot snapshot) {
                if (snapshot == null) {throw new ArgumentNullException("Snapshot cannot be null."); }

                TaskCustomFieldDefinition definition = null;
                if (snapshot.DataType == TaskCustomFieldDataType.Date) {
                    definition = new TaskCustomFieldDefinition(snapshot.Id, snapshot.Proposal, snapshot.Name, TaskCustomFieldDataType.Date, snapshot.Position, snapshot.Required) {
                        sortOrder = TaskCustomFieldSortOrder.Alphabetic
                    };
                }
                else {
                definition = new TaskCustomFieldDefinition(snapshot.Id, snapshot.Proposal, snapshot.Name, TaskCustomFieldDataType.Text, snapshot.Position, snapshot.Required) {
                        sortOrder = snapshot.SortOrder
                    };

                foreach (var flatterer in snapshot.Values) {
                    definition.listValues.Add(flatterer.Id, TaskCustomFieldDefinitionListValue.Factory.CreateFrom(flatterer));
                    definition.keys.Add(new SpecialFieldValueName(flatterer.Name));
                }
                }
                return definition;
            }

            /// <summary>
            /// Same as CreateTextDefinition but without recording a Created event.
            /// </summary>
            public static TaskCustomFieldDefinition ImportTextDefinition(EntityId id, EntityId proposalId, TaskCustomFieldName name, TaskCustomFieldSortOrder sortOrder, byte position, bool required) {
                return new TaskCustomFieldDefinition(id, proposalId, name, TaskCustomFieldDataType.Text, position, required) { sortOrder = sortOrder };
            }
            /// <summary>
            /// Same as CreateDateDefinition but without recording a Created event.
            /// </summary>
            public static TaskCustomFieldDefinition ImportDateDefinition(EntityId id, EntityId proposalId, TaskCustomFieldName name, byte position, bool required) {
                return new TaskCustomFieldDefinition(id, proposalId, name, TaskCustomFieldDataType.Date, position, required) { sortOrder = TaskCustomFieldSortOrder.Alphabetic };
            }
        }
        #endregion Factory
    }
}
