/*
 * Holds the fields of a resource info map: the Resource entry first, then one entry per resource
 * field definition of the proposal. Entries are kept in insertion order in a deque with two
 * lookups alongside it, one by id and one by field definition. Add and Remove keep the deque and
 * both lookups aligned, while ResourceInfoMapField.SetId edits the id lookup directly when a
 * field's id changes. OnChanged mirrors changes in a field definition collection into this one,
 * creating or deleting entries as definitions come and go.
 */
using System.Collections;
using System.Collections.Generic;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a resource info map field collection.
    /// </summary>
    public sealed class ResourceInfoMapFieldCollection : CoreCollection<ResourceInfoMapField>
    {
        /// <summary>
        /// Key selector for itemById, reading each field's current id.
        /// </summary>
        private static readonly IMapper<ResourceInfoMapField, EntityId> IdMapper = Mappers.Select((ResourceInfoMapField source) => source.Id);

        private static readonly IMapper<ResourceInfoMapField, IResourceFieldDefinition> FieldMapper = Mappers.Select((ResourceInfoMapField source) => source.Field);

        internal DequeBuffer<ResourceInfoMapField> items;

        /// <summary>
        /// Holds only fields whose id is not Null.
        /// </summary>
        internal KeyedSetBuffer<EntityId, ResourceInfoMapField> itemById;

        /// <summary>
        /// Holds only entries that have a definition, so the Resource entry is never in it.
        /// </summary>
        internal KeyedSetBuffer<IResourceFieldDefinition, ResourceInfoMapField> itemByField;

        internal ResourceInfoMapFieldCollection(ResourceInfoMap parent)
        {
            this.Parent = parent;
            this.itemById = new KeyedSetBuffer<EntityId, ResourceInfoMapField>(ResourceInfoMapFieldCollection.IdMapper);
            this.itemByField = new KeyedSetBuffer<IResourceFieldDefinition, ResourceInfoMapField>(ResourceInfoMapFieldCollection.FieldMapper);
            // Entries added during initialization are added without change notifications.
            this.BeginInitialize();
            // Added first so that items[0] is the Resource entry, which the Resource property
            // relies on.
            this.Add(new ResourceInfoMapField(this, ResourceInfoMapFieldType.Resource), true);
            foreach (IResourceFieldDefinition field in this.ParentProposal.ResourceFields())
            {
                this.Add(field, true);
            }
            this.EndInitialize();
            this.SetStateFlags(StateFlags.Loaded, true);
        }

        protected override void OnDispose()
        {
            foreach (ResourceInfoMapField item in this.items)
            {
                item.Dispose();
            }
            // Empties the deque and both lookups once every field has been disposed.
            this.items.TrimToZero();
            this.itemById.TrimToZero();
            this.itemByField.TrimToZero();
            base.OnDispose();
        }

        public ResourceInfoMap Parent { get; }

        protected override CoreObject GetParentObject()
        {
            return this.Parent;
        }

        public Proposal ParentProposal => this.Parent.Parent;

        internal override int CoreCount => this.items.Count;

        /// <summary>
        /// Ignores both parameters and returns every entry.
        /// </summary>
        public override IEnumerable<ResourceInfoMapField> Items(bool unrestricted = false, bool includeHidden = false)
        {
            return this.items;
        }

        public ResourceInfoMapField Resource => this.items[0];

        /// <summary>
        /// Returns null when no entry exists for the definition.
        /// </summary>
        public ResourceInfoMapField Find(IResourceFieldDefinition field)
        {
            ResourceInfoMapField value;
            if (!this.itemByField.TryGetItem(field, out value))
            {
                return null;
            }
            return value;
        }

        public ResourceInfoMapField this[IResourceFieldDefinition field] => this.itemByField[field];

        internal ResourceInfoMapField Resolve(EntityId id)
        {
            return this.itemById[id];
        }

        /// <summary>
        /// A Resource row maps to the Resource entry. Otherwise a ResFieldId is resolved against
        /// the library's definitions; without one, PrpResFieldId is read and resolved against the
        /// proposal's definitions.
        /// </summary>
        internal ResourceInfoMapField Resolve(ResourceInfoMapData.Field dr)
        {
            if (dr.Type != ResourceInfoMapFieldType.Resource)
            {
                if (!dr.ResFieldId.HasValue)
                {
                    return this[this.ParentProposal.ResourceFieldDefinitions.Resolve(dr.PrpResFieldId.Value)];
                }
                return this[this.ParentProposal.Library.ResourceFieldDefinitions.Resolve(dr.ResFieldId.Value)];
            }
            return this.Resource;
        }

        /// <summary>
        /// A refresh is only forwarded. A reset reconciles the entries that belong to source, adds
        /// entries for new definitions, and then raises a single Reset. Item events add an entry
        /// for a new definition, report a change on the existing entry, or delete it with
        /// notification.
        /// </summary>
        internal void OnChanged(IResourceFieldDefinitionCollection<IResourceFieldDefinition> source, CoreCollectionChangedEventArgs e)
        {
            if (e.Reason.IsRefresh())
            {
                this.ContentChanged(CoreCollectionChangedEventArgs.Refresh);
                return;
            }
            if (e.Reason.IsReset())
            {
                // Walks backward because Delete removes the entry from items during the loop.
                for (int i = this.items.Count - 1; i >= 0; i--)
                {
                    ResourceInfoMapField resourceInformationField = this.items[i];
                    if (resourceInformationField.Field?.ParentCollection == source)
                    {
                        if (resourceInformationField.IsAccessible())
                        {
                            // Accessible entries are kept and only get their content version
                            // bumped. Inaccessible ones are deleted silently.
                            resourceInformationField.contentVersion++;
                        }
                        else
                        {
                            resourceInformationField.Delete(null, false);
                        }
                    }
                }
                foreach (IResourceFieldDefinition field in source.ItemsCore())
                {
                    ResourceInfoMapField dummy;
                    // Skips definitions that already have an entry, so none is added twice.
                    if (!this.itemByField.TryGetItem(field, out dummy))
                    {
                        this.Add(field, false);
                    }
                }
                this.ContentChanged(CoreCollectionChangedEventArgs.Reset);
                return;
            }
            IResourceFieldDefinition item = (IResourceFieldDefinition)e.Item;
            ResourceInfoMapField resourceInformationField2 = this.Find(item);
            if (resourceInformationField2 == null)
            {
                if (e.Reason.IsItemAdded())
                {
                    this.Add(item, true);
                }
            }
            else if (e.Reason.IsItemChanged())
            {
                resourceInformationField2.ContentChanged();
            }
            else if (e.Reason.IsItemRemoved())
            {
                resourceInformationField2.Delete(null, true);
            }
        }

        private void Add(IResourceFieldDefinition field, bool notify = true)
        {
            this.Add(new ResourceInfoMapField(this, ResourceInfoMapFieldType.Field, field), notify);
        }

        /// <summary>
        /// The id lookup gets the item only when it has an id, and the field lookup only when it
        /// has a definition. Notification is optional so that bulk changes can raise one event at
        /// the end.
        /// </summary>
        internal void Add(ResourceInfoMapField item, bool notify = true)
        {
            if (item.HasId)
            {
                this.itemById.Add(item);
            }
            if (item.Field != null)
            {
                this.itemByField.Add(item);
            }
            this.items.Add(item);
            if (notify)
            {
                this.ContentChanged(CoreCollectionChangedEventArgs.ItemAdded(item));
            }
        }

        /// <summary>
        /// Mirrors Add, dropping each lookup key only when that lookup could hold the item.
        /// </summary>
        internal void Remove(ResourceInfoMapField item, bool notify = true)
        {
            if (item.HasId)
            {
                this.itemById.Remove(item.Id);
            }
            if (item.Field != null)
            {
                this.itemByField.Remove(item.Field);
            }
            this.items.Remove(item);
            if (notify)
            {
                this.ContentChanged(CoreCollectionChangedEventArgs.ItemRemoved(item));
            }
        }
    }
}
