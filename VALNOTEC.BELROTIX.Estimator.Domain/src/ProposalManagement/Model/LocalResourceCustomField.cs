/*
 * Aggregate for one custom resource field defined on a proposal. It holds the field's name, sort
 * order and byte position, plus its values, kept both by id and as a set of name keys. Each
 * mutating method updates state and calls RaiseOnChanged. UpdatePosition, AddValue and RenameValue
 * also record a domain event, while Rename, UpdateSortOrder, ImportValue, DeleteValue and the
 * IPositionProvider members record none; OnDeleteValue and OnReOrdered record the removal and
 * reorder events on their own. State round-trips through GetSnapshot and Factory.CreateFrom, and
 * only Factory.Create and the static Delete record lifecycle events.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class LocalResourceCustomField : AggregateRoot, IPositionProvider
    {
        private EntityId proposal;
        private LocalResourceCustomFieldName name;
        private LocalResourceCustomFieldSortOrder sortOrder;
        /// <summary>
        /// Position is a byte, so its range is 0 to 255; IPositionProvider.Increase guards the
        /// upper end.
        /// </summary>
        private byte position;

        /// <summary>
        /// listValues maps value id to value, and keys holds the value names. Add, import, rename
        /// and delete update both, which lets keys.Add reject a name already used in this field.
        /// </summary>
        private IDictionary<EntityId, LocalResourceCustomFieldValue> listValues;
        private HashSet<SpecialFieldValueKeyName> keys;

        private LocalResourceCustomField(EntityId id, EntityId proposal, LocalResourceCustomFieldName name, LocalResourceCustomFieldSortOrder sortOrder, byte position) : base(id)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.sortOrder = sortOrder;
            this.position = position;

            this.listValues = new Dictionary<EntityId, LocalResourceCustomFieldValue>();
            this.keys = new HashSet<SpecialFieldValueKeyName>();
        }

        public EntityId Proposal => this.proposal;
        public LocalResourceCustomFieldName Name => this.name;
        public LocalResourceCustomFieldSortOrder SortOrder => this.sortOrder;
        public byte Position => this.position;

        public IEnumerable<LocalResourceCustomFieldValue> Values => this.listValues.Values;

        public void Rename(LocalResourceCustomFieldName newName)
        {
            if (newName == null)
            {
                throw new ArgumentNullException(nameof(newName));
            }

            // If the new name is == to the current one, the method returns before RaiseOnChanged,
            // so no change is reported.
            if (this.name == newName)
            {
                return;
            }

            this.name = newName;

            this.RaiseOnChanged();
        }

        public void UpdateSortOrder(LocalResourceCustomFieldSortOrder sortOrder)
        {
            if (this.sortOrder == sortOrder)
            {
                return;
            }

            this.sortOrder = sortOrder;
            this.RaiseOnChanged();
        }

        public void UpdatePosition(byte position)
        {
            if (this.position == position)
            {
                return;
            }

            // The old position is captured before it is overwritten so the event can carry both.
            // Moving from 3 to 5 records an event built with previousPosition 3 while Position
            // already reads 5.
            var previousPosition = this.position;
            this.position = position;

            this.Record(new CustomResourceFieldPositionUpdated(this, previousPosition));
            this.RaiseOnChanged();
        }

        public void AddValue(LocalResourceCustomFieldValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // HashSet.Add returns false for a name already present, so a duplicate throws before
            // the dictionary or the events are touched.
            if (!this.keys.Add(value.Name))
            {
                throw new DuplicatedCustomResourceFieldValueException(this, value.Name);
            }

            this.listValues.Add(value.Id, value);
            this.Record(new CustomLocalResourceFieldValueAdded(this, value));
            this.RaiseOnChanged();
        }

        /// <summary>
        /// Makes the same checks and collection updates as AddValue but records no added event,
        /// only the change notification.
        /// </summary>
        public void ImportValue(LocalResourceCustomFieldValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (!this.keys.Add(value.Name))
            {
                throw new DuplicatedCustomResourceFieldValueException(this, value.Name);
            }

            this.listValues.Add(value.Id, value);
            this.RaiseOnChanged();
        }

        public void RenameValue(EntityId id, SpecialFieldValueName newName)
        {
            LocalResourceCustomFieldValue value = null;
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (newName == null)
            {
                throw new ArgumentNullException(nameof(newName));
            }

            if (!this.listValues.TryGetValue(id, out value))
            {
                throw new CustomResourceFieldValueNotFoundException(id);
            }

            // The new name is reserved before the old one is released, so a clash with an existing
            // name throws and leaves both collections and the value unchanged.
            if (!this.keys.Add(newName))
            {
                throw new DuplicatedCustomResourceFieldValueException(this, newName);
            }

            this.keys.Remove(value.Name);

            value.Rename(newName);
            this.listValues[id] = value;

            this.Record(new CustomLocalResourceFieldValueRenamed(this, value));
            this.RaiseOnChanged();
        }

        public void DeleteValue(EntityId id)
        {
            LocalResourceCustomFieldValue value = null;
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (!this.listValues.TryGetValue(id, out value))
            {
                throw new CustomResourceFieldValueNotFoundException(id);
            }

            // Both collections are cleared of the value so its name can be reused. No removal
            // event is recorded here; OnDeleteValue records it.
            this.listValues.Remove(id);
            this.keys.Remove(value.Name);
            this.RaiseOnChanged();
        }

        /// <summary>
        /// Records the removal event for a value without touching the collections.
        /// </summary>
        public void OnDeleteValue(LocalResourceCustomFieldValue value)
        {
            this.Record(new CustomLocalResourceFieldValueRemoved(this, value));
        }

        /// <summary>
        /// Strict lookup that throws for a null or unknown id, whereas FindValue returns null when
        /// the id is absent.
        /// </summary>
        public LocalResourceCustomFieldValue GetValueBy(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (!this.listValues.TryGetValue(id, out var value))
            {
                throw new CustomResourceFieldValueNotFoundException(id);
            }

            return value;
        }

        /// <summary>
        /// Returns null for an unknown id, but a null id still makes Dictionary.TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public LocalResourceCustomFieldValue FindValue(EntityId id)
        {
            this.listValues.TryGetValue(id, out var value);
            return value;
        }

        /// <summary>
        /// Scans the values in a linear pass and compares names case-insensitively under the
        /// invariant culture, returning the first match or null.
        /// </summary>
        public LocalResourceCustomFieldValue FindValue(SpecialFieldValueName name)
            => this.listValues.Values.FirstOrDefault(v => v.Name.Value.Equals(name.Value, StringComparison.InvariantCultureIgnoreCase));

        public IEnumerable<LocalResourceCustomFieldValue> GetValues() => this.listValues.Values;

        /// <summary>
        /// Builds a persistence snapshot holding the plain name string and one snapshot per value;
        /// Factory.CreateFrom turns it back into an aggregate.
        /// </summary>
        public LocalResourceCustomFieldSnapshot GetSnapshot()
        {
            var snapshot = new LocalResourceCustomFieldSnapshot();

            // id is inherited from the base class.
            snapshot.Id = id;
            snapshot.Proposal = proposal;

            snapshot.Name = this.name.Value;
            snapshot.SortOrder = this.sortOrder;

            snapshot.Position = this.position;

            foreach (var value in this.listValues.Values)
            {
                snapshot.Values.Add(value.GetSnapshot());
            }

            return snapshot;
        }

        /// <summary>
        /// Through IPositionProvider, callers can shift the position by one in either direction.
        /// These shifts raise neither an event nor a change notification; OnReOrdered records the
        /// reorder event separately.
        /// </summary>
        int IPositionProvider.Position => this.position;

        void IPositionProvider.Increase()
        {
            // Incrementing 255 would wrap a byte to 0, so the maximum throws instead.
            if (this.position == byte.MaxValue)
            {
                throw new InvalidOperationException();
            }

            this.position++;
        }

        void IPositionProvider.Decrease() => this.position--;

        public void OnReOrdered() => this.Record(new CustomResourceFieldDefinitionReordered(this));

        /// <summary>
        /// Runs the caller's onDelete callback, skipped when null, before recording the deleted
        /// event on the definition. It removes nothing itself.
        /// </summary>
        public static void Delete(LocalResourceCustomField definition, Action<LocalResourceCustomField> onDelete)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            onDelete?.Invoke(definition);
            definition.Record(new CustomResourceFieldDeleted(definition));
        }

        public static class Factory
        {
            /// <summary>
            /// The only factory that records a created event.
            /// </summary>
            public static LocalResourceCustomField Create(EntityId id, EntityId proposal, LocalResourceCustomFieldName name, LocalResourceCustomFieldSortOrder sortOrder, byte position)
            {
                var newDefinition = new LocalResourceCustomField(id, proposal, name, sortOrder, position);
                newDefinition.Record(new LocalResourceCustomFieldCreated(newDefinition));

                return newDefinition;
            }

            /// <summary>
            /// Rehydrates from a snapshot without recording events. It fills listValues and keys
            /// directly instead of calling AddValue. snapshot.Name, a string, becomes a
            /// LocalResourceCustomFieldName through its implicit conversion, which runs the name
            /// validation.
            /// </summary>
            public static LocalResourceCustomField CreateFrom(LocalResourceCustomFieldSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException("Snapshot cannot be null.");
                }

                var newDefinition = new LocalResourceCustomField(snapshot.Id, snapshot.Proposal, snapshot.Name, snapshot.SortOrder, snapshot.Position);

                foreach (var value in snapshot.Values)
                {
                    newDefinition.listValues.Add(value.Id, LocalResourceCustomFieldValue.Factory.CreateFrom(value));
                    newDefinition.keys.Add(new SpecialFieldValueName(value.Name));
                }

                return newDefinition;
            }

            /// <summary>
            /// Same construction as Create, but it records no created event.
            /// </summary>
            public static LocalResourceCustomField Import(EntityId id, EntityId proposal, LocalResourceCustomFieldName name, LocalResourceCustomFieldSortOrder sortOrder, byte position)
            {
                return new LocalResourceCustomField(id, proposal, name, sortOrder, position);
            }
        }
    }
}
